/*
 * Keeps its object only if enough conditions vote for survival. Each DestroyBySwitch that does not
 * want destruction adds one vote, and so does reaching levelNeeded outside New Game Plus. The
 * object is destroyed or deactivated when the votes fall below neededToSurvive.
 */
using UnityEngine;

public class DestroyMultiOption : MonoBehaviour {
	public DestroyBySwitch[] allDestroyers;
	public bool destroyGob = true;
	public int neededToSurvive = 1, levelNeeded = 0;

	PersistentData pData;

	void Start (){
		pData = PersistentData.FindPersistenData();
		CheckDestroyers();
	}
	
	private void CheckDestroyers () {
		if(ValueTriggered()) {
			DestroyThis();
		}
	}
	
	public bool ValueTriggered() {
		int dontShouldBeDestroyed = 0;
		foreach(DestroyBySwitch destroyer in allDestroyers) {
			if(!destroyer.WantsToBeDestroyed()) {
				dontShouldBeDestroyed++;
			}
		}
		if(levelNeeded > 0) {
			// The level vote is only counted in a normal game, never in New Game Plus.
			if(!pData.IsNewGamePlus) {
				if(pData.GetPlayerLevel() >= levelNeeded) {
					dontShouldBeDestroyed++;
				}
			}
		}
		// For example, with three destroyers where only one does not want destruction,
		// neededToSurvive 1 keeps the object (1 < 1 is false) and 2 removes it.
		return dontShouldBeDestroyed < neededToSurvive;
	}
	
	void DestroyThis (){
		if(destroyGob) {
			Destroy(gameObject);
		} else {
			gameObject.SetActive(false);
		}
	}
	
	public void ActivateGob() {
		gameObject.SetActive(true);
	}
	
	public void ReactivateIfNoSwitch() {
		// The object is shown when the vote is too low, which is the same condition that removes
		// it in Start.
		if(ValueTriggered()) {
			gameObject.SetActive(true);
		} else {
			gameObject.SetActive(false);
		}
	}
	
	public void ReactivateIfSwitch() {
		if(!ValueTriggered()) {
			gameObject.SetActive(true);
		} else {
			gameObject.SetActive(false);
		}
	}
}
