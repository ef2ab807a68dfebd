using UnityEngine;

/// <summary>
/// Forwards NGUI's OnSelect: when this object is selected, functionName is sent to target with
/// this object as argument (ShopManager.OnSelectItem on the shop rows).
/// </summary>
public class UIOnSelectNotify : MonoBehaviour {

	public GameObject target;
	public string functionName = "OnSelectItem";

	void OnSelect(bool isSelected) {
		if (isSelected)
			target.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}
