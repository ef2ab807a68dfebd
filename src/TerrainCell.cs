/*
 * Value struct pairing a height and 2D position with an isAdded flag; a new instance has zeros and
 * false.
 */
using UnityEngine;

[ExecuteInEditMode]
public struct TerrainCell
{
	public float heightAtCell;
	public Vector2 position;
	public bool isAdded;
}
