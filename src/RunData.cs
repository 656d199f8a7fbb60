using UnityEngine;
using System;

/// <summary>A 1000 m section of the run: its lane count and the extra spacing of its rows.</summary>
[Serializable]
public class AnyMapAtPos
{
	public int lineNum = 3;
	public float bubbleInterval;

	public AnyMapAtPos() { }
	public AnyMapAtPos(int lineNum, float bubbleInterval)
	{
		this.lineNum = lineNum;
		this.bubbleInterval = bubbleInterval;
	}
}

/// <summary>How the track bends (side, up and down).</summary>
[Serializable]
public class MapCurve
{
	public float side;
	public float updown;
}

/// <summary>A fever phase: the combos that start it and the rows it lasts.</summary>
[Serializable]
public class FeverOptByPhase
{
	public int needComboMax = 10;
	public int feverMax = 5;
}

/// <summary>Up to a player level (0: any), how many colours a row needs, by lane count from 3.</summary>
[Serializable]
public class BubbleLvNum
{
	public int limitedLv;
	public int[] bubbleNum = { 2, 2, 3, 3, 4 };
}

/// <summary>Below a player level, extra spacing between rows.</summary>
[Serializable]
public class ComboBubbleInterval
{
	public int limitedLv = 3;
	public float moreDistance = 10f;
}

/// <summary>An effect's prefabs (by kind or colour), how long it stays, and what it follows.</summary>
[Serializable]
public class FxPrefs
{
	public Transform[] fxPrefabs;
	public float despawnTime = 1f;
	public WHO_PARENT whoParent;
}

/// <summary>A character's prefab in each costume.</summary>
[Serializable]
public class PlayerObjectsInfo
{
	public Transform[] obj = new Transform[5];
}

/// <summary>A map theme's long planes, by lane count from 3.</summary>
[Serializable]
public class LongMap
{
	public Transform[] longMap = new Transform[5];
}

/// <summary>Checkpoint pieces, by lane count from 3.</summary>
[Serializable]
public class ShortMap
{
	public Transform[] shortMap = new Transform[5];
}

public static class Extensions
{
	public static bool Contains(int[] array, int value)
	{
		return Array.IndexOf(array, value) >= 0;
	}
}
