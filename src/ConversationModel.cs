/*
 * Serializable data for one model prefab plus the local position, rotation and scale its instance
 * is given.
 */
using UnityEngine;

[System.Serializable]
public class ConversationModel  {

	public GameObject model;
	public Vector3 localPos, eulerRot, localScale;
}
