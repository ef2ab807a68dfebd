using UnityEngine;

public class PlayerInsider : MonoBehaviour {
	
	public string nameExactly; // opcional, si queres que sigui un objecte exacte dins del trigger
	public string tag = "Player"; // tipus d'altres objectes que fa saltar el trigger
	
	bool playerInside;
	
	void OnTriggerEnter(Collider other) {
		// If nameExactly is set, only an object with that exact name counts; otherwise any object
		// with the tag.
		if(string.IsNullOrEmpty(nameExactly)? other.tag == tag : other.name == nameExactly){ // nomes pel personatge principal
			playerInside = true;
		}
	}
	
	void OnTriggerExit(Collider other) {
		if(string.IsNullOrEmpty(nameExactly)? other.tag == tag : other.name == nameExactly){// nomes pel personatge principal
			playerInside = false;
		}	
	}
	
	public bool IsInside(){
		return playerInside;
	}

	/// <summary>
	/// Sets the flag with no matching exit, so it stays true until the next qualifying
	/// OnTriggerExit.
	/// </summary>
	public void ForceInside(){
		playerInside = true;
	}
}
