using UnityEngine;

/// <summary>
/// Forwards NGUI's OnHover: when the pointer or keyboard hover reaches this object, functionName
/// is sent to target with this object as argument (ShopManager.OnHoverItem on the shop rows).
/// </summary>
public class UIOnHoverNotify : MonoBehaviour {

	public GameObject target;
	public string functionName = "OnHoverItem";

	void OnHover(bool isOver) {
		if (isOver)
			target.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}
