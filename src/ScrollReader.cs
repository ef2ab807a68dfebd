using UnityEngine;

/// <summary>
/// This script must be attached to the object that has a UIScrollBar so that the Inventory Manager can read the data
/// and act according to its value to change the scene on loading.
/// </summary>
public class ScrollReader : MonoBehaviour {

	public InventoryManager invMgr;
	public UIScrollBar scroll;

	void OnEnable()
	{
		// Registers the scroll bar only while visible, and clears it on disable so no hidden bar
		// is read.
		invMgr.SetScroll(scroll);
	}

	void OnDisable()
	{
		invMgr.SetScroll(null);
	}
}
