/*
 * Reports the player entering and leaving this trigger to a MalekithSearcher, so the player counts
 * as sheltered while inside. Once the MAP_GRAVEN switch exceeds 7, the component removes itself in
 * Awake.
 */
using UnityEngine;

public class MalekithSearchSafeZone : MonoBehaviour {

	public MalekithSearcher malekithSearch;
	
	private bool disabled;

	void Awake()
	{
		PersistentData pData = PersistentData.FindPersistenData();
		if (pData.Switchs.GreaterThan(E_PSwitchs.MAP_GRAVEN, 7))
		{
			this.disabled = true;
			Destroy(this);
		}
	}

	void OnTriggerEnter(Collider other)
	{
		if (other.tag == "Player" && this.malekithSearch != null && !this.disabled)
		{
			this.malekithSearch.Enter(this);
		}
	}
	void OnTriggerExit(Collider other)
	{
		if (other.tag == "Player" && this.malekithSearch != null && !this.disabled)
		{
			this.malekithSearch.Exit(this);
		}
	}
}
