using UnityEngine;

/// <summary>
// Attaching this script to a popup list will make it be populated with languages when it starts.
/// </summary>
[RequireComponent(typeof(UIPopupList))]
[AddComponentMenu("NGUI/Interaction/Language Selection")]
public class LanguageSelection : MonoBehaviour
{
	UIPopupList mList;

	void Awake()
	{
		mList = GetComponent<UIPopupList>();
		// Filled in Awake so the list already holds languages before any Start reads it.
		Refresh();
	}

	/// <summary>
	/// Subscribed in Start, after the list is filled, so writing the value during Refresh does not
	/// change the language.
	/// </summary>
	void Start() { EventDelegate.Add(mList.onChange, () => Localization.language = UIPopupList.current.value); }

	public void Refresh ()
	{
		// With no known languages the list is left untouched.
		if (mList != null && Localization.knownLanguages != null)
		{
			mList.Clear();
			for (int i = 0, imax = Localization.knownLanguages.Length; i < imax; ++i)
				mList.items.Add(Localization.knownLanguages[i]);
			mList.value = Localization.language;
		}
	}
}
