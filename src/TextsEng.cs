using UnityEngine;

public partial class TextsEng : MonoBehaviour {
	// The English words are not in the project, so each entry is its key.
	public static string[] eng = (string[])AllTexts.stringCode.Clone();
}
