using UnityEngine;

/// <summary>
/// The run's UI root.
/// </summary>
public class UIManager : MonoBehaviour
{
}
