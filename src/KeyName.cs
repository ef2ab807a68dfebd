using UnityEngine;

/// <summary>
/// Stores the name of the key. This script parent must have a button trigger. 
/// This script allows the saving of the key.
/// </summary>
public class KeyName : MonoBehaviour {

	/// <summary>
	/// Stored per key trigger so the binding can be saved under this name.
	/// </summary>
	public string keyName;
}
