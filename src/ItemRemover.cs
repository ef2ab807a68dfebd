/*
 * Removes an item from the persistent inventory one unit at a time, by default using the
 * configured itemId and amount.
 */
using UnityEngine;

public class ItemRemover : MonoBehaviour {
	public int itemId = -1;
	public int amount = 0;
	PersistentData pData;
	// Use this for initialization
	void Start () {
		pData = PersistentData.FindPersistenData ();
	}

	public void RemoveItem()
	{
		RemoveItem(itemId, amount);
	}

	public void RemoveItem(int item, int toDecrease)
	{	
		// A zero or negative count removes nothing; pData is set in Start, so calls made before
		// Start has run have no inventory to use.
		for(int i = 0; i < toDecrease; i++)
			pData.DecreaseFromInventory (item);
	}
}
