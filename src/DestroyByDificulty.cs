/*
 * Removes or hides its object at start by comparing the saved difficulty level with dificulty,
 * using the stateToDestroy operator. WantsToBeDestroyed turns the comparison into a decision
 * through destroyIfTrue, and DestroyThis either destroys the object or only deactivates it. The
 * Reactivate methods apply the same comparison again so the object can be shown or hidden later.
 */
using UnityEngine;

public class DestroyByDificulty : MonoBehaviour {
	public SwitchValue stateToDestroy;
	public E_DLevel dificulty = E_DLevel.EASY;
	public bool destroyGob = true, destroyIfTrue = true;
	
	PersistentData pData;

	void Start (){
		pData = PersistentData.FindPersistenData();
		CheckSwitchs();
	}
	
	public bool ValueTriggered() {
		// Looks the data up again here because this method can be called before Start has run.
		if(pData == null) {
			pData = PersistentData.FindPersistenData();
		}
		switch(stateToDestroy) {
		case SwitchValue.GreaterOrEqual:
			return pData.getDificultyLevel() >= dificulty;
		case SwitchValue.LesserOrEqual:
			return pData.getDificultyLevel() <= dificulty;
		case SwitchValue.Equal:
			return (pData.getDificultyLevel() == dificulty);
		case SwitchValue.Different:
			return (pData.getDificultyLevel() != dificulty);
		default:
			// Any other SwitchValue makes the comparison false, so with destroyIfTrue false the
			// object is removed.
			return false;
		}
	}
	
	public void CheckSwitchs (){
		if(WantsToBeDestroyed()) {
			DestroyThis();
		}
	}
	
	public bool WantsToBeDestroyed (){
		if(ValueTriggered()) {
			if(destroyIfTrue) {
				return true;
			}
		} else {
			if(!destroyIfTrue) {
				return true;
			}
		}
		return false;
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
	
	public void DeactivateGob() {
		gameObject.SetActive(false);
	}
	
	public void ReactivateIfNoSwitch() {
		// Shows the object exactly when the comparison holds; destroyIfTrue plays no part here.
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
