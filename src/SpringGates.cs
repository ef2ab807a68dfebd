/*
 * Runs a door-order puzzle. The Door1 to Door4 receivers pass a number to Door, which checks it
 * against correctDoors at the current step nextDoor. A wrong press restarts the sequence, and
 * reaching the last index with no mistakes raises the saved puzzle switch, shows the reward and
 * starts the cutscene. ActivateEffect shows the effect for the current step, and Start shows the
 * final one when the puzzle is already solved.
 */
using UnityEngine;

public class SpringGates : MonoBehaviour {
	public GameObject[] doorEffects;
	public GameObject[] correctDoorEffects;
	public E_PSwitchs puzzleCompleted = E_PSwitchs.PS_NULL;
	public int switchValue = 1;
	public int alteredEntranceAt = -1;
	public GameObject memoryReward;
	public InteractArea rewardCamera;
	public GameObject[] alterEntrance;
	public int[] correctDoors = new int[4];
	
	private PersistentSwitchs switchs;
	private bool correctPattern = true;
	private int nextDoor = -1;
	
	void Start (){
		switchs = PersistentData.FindPersistenData().Switchs;
		if(switchs.GreaterThan(puzzleCompleted, switchValue)) {
			ActivateEffect(correctDoors.Length-1, true);
		}
	}
	
	void Door (int doorNum){
		if(!switchs.GreaterThan(puzzleCompleted, switchValue)) {
			// nextDoor starts at -1, so the first press is checked against index 0.
			nextDoor++;
			bool isDoorCorrect = nextDoor < correctDoors.Length && doorNum == correctDoors[nextDoor];
			// Restarts at step 0 after an overrun, a wrong door, or a press that follows a
			// mistake. For [2,4,1,3], the presses 2, 4, 3 reset at the 3 and mark a mistake, and
			// the next press of 2 then restarts cleanly at step 0.
			if(nextDoor >= correctDoors.Length || !isDoorCorrect || !correctPattern) {
				nextDoor = 0;
				isDoorCorrect = doorNum == correctDoors[nextDoor];
				correctPattern = true;
			}
			ActivateEffect(nextDoor, isDoorCorrect);
			if(!isDoorCorrect) {
				correctPattern = false;
			}
			
			// At step alteredEntranceAt, the first entrance is hidden and the second is shown; the
			// second one is never hidden again here.
			alterEntrance[0].SetActive(nextDoor != alteredEntranceAt);
			if(nextDoor == alteredEntranceAt) {
				alterEntrance[1].SetActive(true);
			}
			
			if(nextDoor == correctDoors.Length-1 && correctPattern) {
				switchs.IncreaseUpTo(puzzleCompleted, switchValue);
				if(memoryReward) {
					memoryReward.SetActive(true); // Release memory here
				}
				if(rewardCamera) {
					rewardCamera.ActivateCutscene(); // Play camera here
				}
			}
		}
	}
	
	/// <summary>
	/// Uses the indices of doorEffects for correctDoorEffects as well, so it needs at least as many
	/// entries as doorEffects.
	/// </summary>
	void ActivateEffect (int doorIndex, bool activateCorrect){
		for(int i = 0; i < doorEffects.Length; i++) {
			if(doorEffects[i] != null) {
				doorEffects[i].SetActive(i == doorIndex);
			}
			// I don't know if the correct door will have a different effect, so anyway, I can control when and how it will appear
			if(correctDoorEffects[i] != null) {
				correctDoorEffects[i].SetActive(i == doorIndex && activateCorrect);
			}
		}
	}
	
	void Door1 (){
		Door(1);
	}
	
	void Door2 (){
		Door(2);
	}
	
	void Door3 (){
		Door(3);
	}
	
	void Door4 (){
		Door(4);
	}
}
