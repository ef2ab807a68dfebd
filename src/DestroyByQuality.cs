/*
 * Removes or hides its object at start when the current Unity quality level meets the
 * stateToDestroy comparison against quality. The decision through destroyIfTrue, the
 * destroy-or-deactivate choice and the show/hide helpers work in the same way as the other Destroy
 * components.
 */
using UnityEngine;

public class DestroyByQuality : MonoBehaviour {
	public QualityLevel quality;
	public SwitchValue stateToDestroy;
	public bool destroyGob = true, destroyIfTrue = true;

	void Start (){
		CheckSwitchs();
	}
	
	public bool ValueTriggered() {
		switch(stateToDestroy) {
		case SwitchValue.GreaterOrEqual:
			// Compares in QualityLevel enum order. For example, LesserOrEqual with quality set to
			// Simple holds at the Fastest, Fast and Simple levels.
			return QualitySettings.currentLevel >= quality;
		case SwitchValue.LesserOrEqual:
			return QualitySettings.currentLevel <= quality;
		case SwitchValue.Equal:
			return (QualitySettings.currentLevel == quality);
		case SwitchValue.Different:
			return (QualitySettings.currentLevel != quality);
		default:
			return false;
		}
	}
	
	public void CheckSwitchs (){
		if(WantsToBeDestroyed()) {
			DestroyThis();
		}
	}
	
	public bool WantsToBeDestroyed (){
		// The object should go when ValueTriggered equals destroyIfTrue, so a false destroyIfTrue
		// inverts the condition.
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
		if(ValueTriggered()) {
			gameObject.SetActive(true);
		} else {
			gameObject.SetActive(false);
		}
	}
	
	public void ReactivateIfSwitch() {
		// The reverse of ReactivateIfNoSwitch: the object is visible while the comparison fails.
		if(!ValueTriggered()) {
			gameObject.SetActive(true);
		} else {
			gameObject.SetActive(false);
		}
	}
}
