/*
 * Sets the frame-rate and vsync popups from the current settings each time the menu is shown.
 */
using UnityEngine;

public class GraphicMenu : MonoBehaviour {

	public UIPopupList frameRateList;
	public UIPopupList vSyncList;
	
	void OnEnable () {
		// Any target other than 60 or 30 leaves the popup as it was.
		if(Application.targetFrameRate == 60) {
			frameRateList.value = frameRateList.items[1];
		}
		else if(Application.targetFrameRate == 30) {
			frameRateList.value = frameRateList.items[2];
		}
		
		// vSyncCount is used directly as an index, so item order must match counts 0, 1, 2.
		vSyncList.value = vSyncList.items[QualitySettings.vSyncCount];
	}
}
