/*
 * Removes or hides its object according to the saved switches, in one of three modes. With
 * switchValue at -1, it compares refSwitch's active flag with switchStateToDestroy. With
 * switchValue set and byActiveCount filled, it counts the listed switches whose flag matches and
 * compares that count. Otherwise it compares refSwitch's stored value with switchValue. The check
 * runs at Start only when triggerMode is Start.
 */
using UnityEngine;

public class DestroyBySwitch : MonoBehaviour {
	public TriggerMode triggerMode = TriggerMode.Start;
	public E_PSwitchs refSwitch = E_PSwitchs.PS_NULL;
	public int switchValue = -1;
	public bool switchStateToDestroy = true;
	public SwitchValue switchValueStateToDestroy;
	public bool destroyGob = true, destroyIfTrue = true;
	public E_PSwitchs[] byActiveCount;
	
	PersistentData pData;

	void Start (){
		pData = PersistentData.FindPersistenData();
		TryToTrigger(TriggerMode.Start);
	}
	
	/// <summary>
	/// Start passes TriggerMode.Start, so with any other triggerMode nothing is checked at start.
	/// </summary>
	void TryToTrigger (TriggerMode triggeredAs){
		if(triggeredAs == triggerMode) {
			CheckSwitchs();
		}
	}
	
	public bool ValueTriggered() {
		if(pData == null) {
			pData = PersistentData.FindPersistenData();
		}
		if(switchValue > -1) {
			if(byActiveCount.Length > 0) {
				int activeCount = 0;
				foreach(E_PSwitchs switchRef in byActiveCount) {
					// Counts the switches whose active flag equals switchStateToDestroy, so false
					// counts the inactive ones. For example, with three switches of which two are
					// active, true and GreaterOrEqual 2 gives 2 >= 2, which is true.
					if(pData.Switchs.IsActive(switchRef) == switchStateToDestroy) {
						activeCount++;
					}
				}
				switch(switchValueStateToDestroy) {
				case SwitchValue.GreaterOrEqual:
					return activeCount >= switchValue;
				case SwitchValue.LesserOrEqual:
					return activeCount <= switchValue;
				case SwitchValue.Equal:
					return (activeCount == switchValue);
				default:
					// Different, and any other operator, falls through to inequality.
					return (activeCount != switchValue);
				}
			}
			switch(switchValueStateToDestroy) {
			case SwitchValue.GreaterOrEqual:
				// Relies on PersistentSwitchs' own GreaterThan, LesserThan and EqualValue
				// comparisons for the stored value.
				return pData.Switchs.GreaterThan(refSwitch, switchValue);
			case SwitchValue.LesserOrEqual:
				return pData.Switchs.LesserThan(refSwitch, switchValue);
			case SwitchValue.Equal:
				return pData.Switchs.EqualValue(refSwitch, switchValue);
			default:
				return (!pData.Switchs.EqualValue(refSwitch, switchValue));
			}
		}
		return (pData.Switchs.IsActive(refSwitch) == switchStateToDestroy);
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
