/*
 * Sets the font and font size of an NGUI popup list or label to match PersistentData.language, and
 * for a label also replaces its text with TextManager's translation of key. Awake takes any
 * missing defaults from the component's current font and size, so they must be read before
 * Translate changes them. OnEnable applies the language each time the object is enabled, and
 * Translate is public so it can be run again.
 */
using UnityEngine;
using System.Collections.Generic;

public class UITranslate : MonoBehaviour
{
	public UILabel label; // the label that gets translated
	public UIPopupList popup; // the popup that gets translated
	public string key; // the key to translate
	
	public UIFont defaultFont; // the default label font
	public int defaultSize; // the default label size
	public UIFont chineseFont; // label font for simplified chinese
	public int chineseSize; // label font size for simplified chinese
	public UIFont traditionalChineseFont; // label font for traditional chinese
	public UIFont koreanFont; // label font for korean
	public UIFont japaneseFont; // label font for japanese
	
	private static Dictionary<string, int> rz = null;
	private static Dictionary<string, int> sa = null;
	
	void Awake()
	{
		// Falls back to a UILabel on the same GameObject when none is assigned in the inspector.
		if (label == null)
		label = GetComponent<UILabel>();
		
		if (popup != null)
		{
			if (defaultFont == null)
			defaultFont = popup.bitmapFont;
			// A defaultSize of 0 counts as unset, so 0 can never be kept as the default size.
			if (defaultSize == 0)
			defaultSize = popup.fontSize;
		}
		else
		{
			if (defaultFont == null)
			defaultFont = label.bitmapFont;
			if (defaultSize == 0)
			defaultSize = label.fontSize;
		}
	}
	
	void OnEnable()
	{
		Translate();
	}
	
	public void Translate()
	{
		if (popup != null)
		{
			// The language code must match exactly; any other value, null included, falls to the
			// default font and size.
			switch (PersistentData.language)
			{
            case "CHI":
			    if (popup.bitmapFont != chineseFont)
			    popup.bitmapFont = chineseFont;
			    // chineseSize is shared by all four CJK cases; for example, chineseSize 0 with
			    // defaultSize 20 gives 20.
			    popup.fontSize = chineseSize > 0 ? chineseSize : defaultSize;
			    break;
			case "TCH":
			    if (popup.bitmapFont != traditionalChineseFont)
			    popup.bitmapFont = traditionalChineseFont;
			    popup.fontSize = chineseSize > 0 ? chineseSize : defaultSize;
			    break;
			case "KOR":
			    if (popup.bitmapFont != koreanFont)
			    popup.bitmapFont = koreanFont;
			    popup.fontSize = chineseSize > 0 ? chineseSize : defaultSize;
			    break;
			case "JAP":
			    if (popup.bitmapFont != japaneseFont)
			    popup.bitmapFont = japaneseFont;
			    popup.fontSize = chineseSize > 0 ? chineseSize : defaultSize;
			    break;
			default:
			    if (popup.bitmapFont != defaultFont)
			    popup.bitmapFont = defaultFont;
			    popup.fontSize = defaultSize;
			    break;
			}
		}
		else
		{
			switch (PersistentData.language)
			{
			case "CHI":
			    if (label.bitmapFont != chineseFont)
			    label.bitmapFont = chineseFont;
			    label.fontSize = chineseSize > 0 ? chineseSize : defaultSize;
			    break;
			case "TCH":
			    if (label.bitmapFont != traditionalChineseFont)
			    label.bitmapFont = traditionalChineseFont;
			    label.fontSize = chineseSize > 0 ? chineseSize : defaultSize;
			    break;
			case "KOR":
			    if (label.bitmapFont != koreanFont)
			    label.bitmapFont = koreanFont;
			    label.fontSize = chineseSize > 0 ? chineseSize : defaultSize;
			    break;
			case "JAP":
			    if (label.bitmapFont != japaneseFont)
			    label.bitmapFont = japaneseFont;
			    label.fontSize = chineseSize > 0 ? chineseSize : defaultSize;
			    break;
			default:
			    if (label.bitmapFont != defaultFont)
			    label.bitmapFont = defaultFont;
			    label.fontSize = defaultSize;
			    break;
			}
			
			// Text is replaced only in the label branch and only when key is set; a popup only
			// gets its font changed.
			if (!string.IsNullOrEmpty(key))
			label.text = TextManager.Translate(key);
		}
	}
}
