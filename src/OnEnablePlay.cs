using UnityEngine;


/// <summary>
/// Counterpart of OnEnableSelect script. It is applied to groups of menu items or other NGUI parts with more than
///  one element that must be played when started.
/// </summary>
public class OnEnablePlay : MonoBehaviour {

    public AnimatedAlpha fondo;

    public GameObject[] toEnable;
    

	void OnEnable()
    {
        // The background restarts from fully transparent each time this is enabled.
        if (fondo != null)
            fondo.alpha = 0.0f;
		foreach (GameObject go in toEnable)
		{
            go.SetActive(true);
            // Every UIPlayAnimation on each object plays forward, not just the first.
            foreach(UIPlayAnimation play in go.GetComponents<UIPlayAnimation>())
                play.Play(true);
		}
	}
}
