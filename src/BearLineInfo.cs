using UnityEngine;

/// <summary>
/// One row coming at the bears: per lane its object (a bubble, a coin or a gogo), its colour and,
/// for generated rows, the bubble's transform; and the row's place along z.
/// </summary>
public class BearLineInfo
{
	public GameObject[] bears;
	public Transform[] bubbles;
	public PUZZLERUN_COLOR[] myColors;
	public float bearNumPosZ;

	public BearLineInfo(int count)
	{
		bears = new GameObject[count];
		bubbles = new Transform[count];
		myColors = new PUZZLERUN_COLOR[count];
		for (int i = 0; i < count; i++)
			myColors[i] = PUZZLERUN_COLOR.NONE;
	}
}
