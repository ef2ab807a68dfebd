/*
 * On Start, enters the next scene, first asking it to wait when LogoState is 0. Once wait seconds
 * have counted down, it calls WaitDone on every frame.
 */
using UnityEngine;

public class FirstTimeLogos : MonoBehaviour {

	public ChangeScene nextLevel;
	public float wait = 17.5f;

	private PersistentData pData;

	void Start () {
		pData = PersistentData.FindPersistenData();
		if (pData.LogoState == 0) {
			nextLevel.WaitForMe();
		}
		nextLevel.ForceEnter();
	}
	
	void Update () {
		wait -= Time.deltaTime;

		if (wait <= 0f) {
			nextLevel.WaitDone();
		}
	}
}
