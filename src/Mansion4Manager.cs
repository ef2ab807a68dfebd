/*
 * Tracks freed wanderers through persistent switches. On load it destroys each wanderer whose
 * paired switch is already set, and each numbered FreeWanderer method frees one wanderer by index.
 * wandererSwitchs and wanderers are paired by index, so the switch array must be at least as long
 * as the wanderer array.
 */
using UnityEngine;

public class Mansion4Manager : MonoBehaviour
{
	public E_PSwitchs[] wandererSwitchs;
	public GameObject[] wanderers;
	public InteractArea freeWanderersCut;

	private PersistentData pData;

	private void Awake ()
	{
		this.pData = PersistentData.FindPersistenData ();
		for (int i = 0; i < this.wanderers.Length; i++) {
			if (this.pData.Switchs.IsActive (this.wandererSwitchs [i])) {
				Destroy (this.wanderers [i]);
			}
		}
	}

	private void FreeWanderer1 ()
	{
		this.FreeWanderer (0);
	}

	private void FreeWanderer2 ()
	{
		this.FreeWanderer (1);
	}

	private void FreeWanderer3 ()
	{
		this.FreeWanderer (2);
	}

	private void FreeWanderer4 ()
	{
		this.FreeWanderer (3);
	}

	private void FreeWanderer5 ()
	{
		this.FreeWanderer (4);
	}

	private void FreeWanderer6 ()
	{
		this.FreeWanderer (5);
	}

	private void FreeWanderer7 ()
	{
		this.FreeWanderer (6);
	}

	private void FreeWanderer8 ()
	{
		this.FreeWanderer (7);
	}

	private void FreeWanderer (int arrayNum)
	{
		// Freeing uses up one of gear entry 64, sets the paired switch, disables every collider
		// under the wanderer and plays the shared cutscene.
		this.pData.allGear [64].amount--;
		this.pData.Switchs.Active (this.wandererSwitchs [arrayNum]);
		foreach (Collider wandererCollider in this.wanderers [arrayNum].GetComponentsInChildren<Collider> ()) {
			wandererCollider.enabled = false;
		}
		this.freeWanderersCut.ActivateCutscene ();
	}
}
