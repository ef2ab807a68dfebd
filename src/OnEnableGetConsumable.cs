using UnityEngine;

/// <summary>
/// OnEnable for components inside of the MenuItemDescripton group. 
/// It finds the consumables that are being used and assigns its correct name according to the language.
/// </summary>
public class OnEnableGetConsumable : MonoBehaviour {

	void OnEnable () {
        // Nothing happens when no bar manager exists.
        BarManager barMgr = BarManager.FindBarManager();
        if (barMgr != null)
            barMgr.SetConsumableName();	
	}
}
