/*
 * Plain class with empty Start and Update methods and no data.
 */
using UnityEngine;

public class ItemInfo
{

	void Start()
	{

	}
	
	void Update()
	{
	
	}
}
