/*
 * At start, clones the attachedLight object twice. One copy goes under the bearer and one under
 * the ergo object from the shared level object, each placed at offsetAltura in local space and
 * switched on.
 */
using System;
using UnityEngine;

public class LightBringer : MonoBehaviour
{
	public Light attachedLight;
	public Vector3 offsetAltura;
	private LevelEnemies lvlEnemies;

	// Use this for initialization
	private void Start ()
	{
		this.lvlEnemies = LevelEnemies.GetLevelEnemies ();
		this.AttachLight (this.lvlEnemies.GetBearer ().transform);
		this.AttachLight (this.lvlEnemies.GetErgo ().transform);
	}

	private void AttachLight (Transform parent)
	{
		GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate (this.attachedLight.gameObject);
		gameObject.transform.parent = parent;
		// Set after reparenting, so the offset is measured from the new parent.
		gameObject.transform.localPosition = this.offsetAltura;
		gameObject.name = "LightBringed";
		gameObject.SetActive (true);
	}
}
