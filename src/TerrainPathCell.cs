/*
 * Same three fields as TerrainCell; a new instance has zero height and position and isAdded false.
 */
using UnityEngine;

public struct TerrainPathCell
{
	public float heightAtCell;
	public Vector2 position;
	public bool isAdded;
}
