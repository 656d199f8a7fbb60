using UnityEngine;

public partial class GameManager : MonoBehaviour
{
	/// <summary>
	/// Seconds a tutorial line that waits for nothing (TIME_OVER) stays up.
	/// </summary>
	private const float TUTO_MENT_TIME = 2f;

	/// <summary>
	/// Plays an animation on every bear at the given speed, from the given time.
	/// </summary>
	void PlayAni(string aniName, float speed, float time = 0f)
	{
		PlayAni(aniName);
		for (int i = lineNumStart; i < lineNumMax; i++)
		{
			if (lineObjs[i] == null)
			{
				continue;
			}
			lineObjs[i].animation[aniName].speed = speed;
			lineObjs[i].animation[aniName].time = time;
		}
	}
}
