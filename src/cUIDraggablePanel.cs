using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// A scrolling list: Init makes one item from itemPrefab per entry under Grid and hands each to the
/// callback, which fills it.
/// </summary>
public class cUIDraggablePanel : MonoBehaviour
{
	public UIGrid Grid;
	public GameObject itemPrefab;

	List<cUIListItem> items = new List<cUIListItem>();

	public void Init(int count, Action<cUIListItem, int> callback)
	{
		foreach (cUIListItem old in items)
			Destroy(old.Target);
		items.Clear();
		for (int i = 0; i < count; i++)
		{
			GameObject go = NGUITools.AddChild(Grid.gameObject, itemPrefab);
			go.name = name + "[" + i + "]";
			cUIListItem item = new cUIListItem();
			item.Target = go;
			items.Add(item);
			callback(item, i);
		}
	}

	public void ResetPosition()
	{
		Grid.Reposition();
	}
}

/// <summary>
/// One item of a cUIDraggablePanel.
/// </summary>
public class cUIListItem
{
	public GameObject Target;
}
