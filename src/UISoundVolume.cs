/*
 * Binds a slider to NGUI's global sound volume: it starts at the stored volume and writes each
 * change back.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Interaction/Sound Volume")]
[RequireComponent(typeof(UISlider))]
public class UISoundVolume : MonoBehaviour
{
	void Awake ()
	{
		UISlider sb = GetComponent<UISlider>();
		sb.value = NGUITools.soundVolume;
		EventDelegate.Add(sb.onChange, OnChange);
	}

	void OnChange ()
    {
		NGUITools.soundVolume = UIProgressBar.current.value;
	}
}
