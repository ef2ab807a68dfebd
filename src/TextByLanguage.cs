/*
 * Sets a UILabel to language-specific text each time the object is enabled. The text is picked by
 * the PersistentData.language code, and defaultText is the fallback, which Awake copies from the
 * label when left blank.
 */
using UnityEngine;
using System.Collections.Generic ;

public class TextByLanguage : MonoBehaviour {

	public UILabel label ;
	public string defaultText = string.Empty ;
	public string chinesseText = string.Empty ;
	public string traditionalChinesseText = string.Empty ;
	public string japaneseText = string.Empty ;
	public string koreanText = string.Empty ;

	private static Dictionary<string, int> sz ;

	void Awake()
	{
		if( label == null )
			label = GetComponent< UILabel >() ;
		
		if( string.IsNullOrEmpty(defaultText ) )
			defaultText = label.text ;
	}
	
	void OnEnable()
	{
		label.text = GetText() ;
	}

	string GetText()
	{	
		switch( PersistentData.language )
		{	
		case "CHI":
			return chinesseText ;
		case "JAP":
			return japaneseText ;
		case "TCH":
			return traditionalChinesseText ;
		case "KOR":
			return koreanText ;
		}
		
		// Unknown or null codes reach this line; a matched language with an empty field gives an
		// empty label.
		return defaultText ;
	}
}
