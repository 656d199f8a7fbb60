// Stand-ins for HUDText and ScoreFlash (floating-text store assets): they keep what was pushed last.
using UnityEngine;

public class HUDText : MonoBehaviour
{
	public string last { get; private set; }
	public void Add(object obj, Color c, float stayDuration) { last = obj == null ? "" : obj.ToString(); }
}

public class ScoreFlash : MonoBehaviour
{
	public string last { get; private set; }
	public void PushLocal(string msg) { last = msg; }
}
