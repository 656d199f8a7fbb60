using UnityEngine;

/// <summary>
/// The camera following the bears at a fixed offset behind and above them.
/// </summary>
public class CameraMove : MonoBehaviour
{
	public Vector3 offset = new Vector3(0f, 12f, -18f);

	void LateUpdate()
	{
		if (GameManager.Instance != null)
			transform.position = new Vector3(0f, 0f, GameManager.Instance.playerController.position.z) + offset;
	}

	/// <summary>Back to the start of the run.</summary>
	public void Reset()
	{
		transform.position = offset;
	}
}
