/*
 * Erases all saved PlayerPrefs data when the component starts.
 */
using UnityEngine;

public class SaveClearer : MonoBehaviour 
{
	void Start () 
	{
		PlayerPrefs.DeleteAll ();
	}
}
