/*
 * Manages columns that each cost one memory item to activate, with their state kept in persistent
 * switches. Awake replays the columns already set without charging items, and plays the building
 * animation while fewer than three are active. ActivateMemory1 to ActivateMemory6 map to column
 * indices 0 to 5.
 */
using UnityEngine;

public class PreBossRoomManager : MonoBehaviour
{
	public Animation[] columnAnimations;
	public E_PSwitchs[] columnSwitchs;
	public InteractArea[] columnInteracts;
	public Animation buildingAnims;
	public InteractArea buildingRises;

	private PersistentData pData;
	private int currentlyActive;
	public int memoryItemId = 65;

	private void Awake ()
	{
		this.pData = PersistentData.FindPersistenData ();
		for (int i = 0; i < this.columnSwitchs.Length; i++) {
			if (this.pData.Switchs.IsActive (this.columnSwitchs [i])) {
				this.ForceActivation (i, false);
			}
		}
		if (this.currentlyActive < 3) {
			this.buildingAnims.Play ();
		}
	}
	
	private void ActivateMemory (int index)
	{
		// Skipped when the column is already active or no item with id memoryItemId is held.
		if (!this.pData.Switchs.IsActive (this.columnSwitchs [index]) && this.pData.allGear [this.memoryItemId].amount > 0) {
			this.ForceActivation (index, true);
		}
	}

	private void ForceActivation (int index, bool firstActivation)
	{
		// Counted both on load and in play. With two columns restored in Awake, the next first
		// activation makes three and starts the buildingRises cutscene.
		this.currentlyActive++;
		if (firstActivation) {
			this.pData.Switchs.Active (this.columnSwitchs [index]);
			this.pData.allGear [this.memoryItemId].amount--;
			if (this.currentlyActive == 3) {
				this.buildingRises.ActivateCutscene ();
			}
		}
		// Disabling the collider and forcing an exit stop this column from being offered for
		// interaction again.
		this.columnInteracts [index].gameObject.GetComponent<Collider> ().enabled = false;
		this.columnInteracts [index].ForceExit ();
		this.columnAnimations [index].Play ();
		this.columnAnimations [index].GetComponent<PlaySound> ().enabled = true;
	}

	private void ActivateMemory1 ()
	{
		this.ActivateMemory (0);
	}

	private void ActivateMemory2 ()
	{
		this.ActivateMemory (1);
	}

	private void ActivateMemory3 ()
	{
		this.ActivateMemory (2);
	}

	private void ActivateMemory4 ()
	{
		this.ActivateMemory (3);
	}

	private void ActivateMemory5 ()
	{
		this.ActivateMemory (4);
	}

	private void ActivateMemory6 ()
	{
		this.ActivateMemory (5);
	}
}
