/*
 * Names layers with explicit integers 9 through 24 in sequence, so a cast gives those numbers;
 * nothing is named 0.
 */
using UnityEngine;

public enum CollisionLayers
{
	Intangible = 9,
	Tangible = 10,
	Always = 11,
	Player = 12,
	TangibleEnemiesWall = 13,
	AllEnemiesWall = 14,
	MissileToEnemies = 15,
	MissileToPlayer = 16,
	PlayerWall = 17,
	PlayerIgnoreEnemies = 18,
	ClosedZone = 19,
	PlayerIgnoreMissiles = 20,
	IgnoreMissiles = 21,
	None = 22,
	IgnoreCamera = 23,
	Ghost = 24
}
