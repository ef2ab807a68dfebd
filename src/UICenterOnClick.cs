using UnityEngine;

/// <summary>
/// Attaching this script to a child of the UICenterOnChild ensures that clicking on the object will center it.
/// </summary>

[AddComponentMenu("NGUI/Interaction/Center Scroll View on Click")]
public class UICenterOnClick : MonoBehaviour
{
	void OnClick ()
	{
		UICenterOnChild centerOnChild = NGUITools.FindInParents<UICenterOnChild>(gameObject);
		UIPanel panel = NGUITools.FindInParents<UIPanel>(gameObject);
		// A UICenterOnChild in the parents takes priority; otherwise a clipped panel is sprung
		// directly. Unclipped panels are left alone.
		if(centerOnChild != null){
			// center on selected item
			if (centerOnChild.enabled)
				centerOnChild.CenterOn(transform);
			
		}else if (panel != null && panel.clipping != UIDrawCall.Clipping.None){
	UIScrollView scrollView = panel.GetComponent<UIScrollView>();
			// Negating the item's position in panel space gives the panel offset that brings the
			// item to the panel's origin.
			Vector3 offset = -panel.cachedTransform.InverseTransformPoint(transform.position);
			// Axes the scroll view cannot move on keep the panel's current position.
			if (!scrollView.canMoveHorizontally) offset.x = panel.cachedTransform.localPosition.x;
			if (!scrollView.canMoveVertically) offset.y = panel.cachedTransform.localPosition.y;
			SpringPanel.Begin(panel.cachedGameObject, offset, 6f);
			}
	}
}
