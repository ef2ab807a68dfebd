using UnityEngine;

public class SoundUpdater : MonoBehaviour {
    public PlaySound[] soundsAfected;   //Referencias a los objetos que sufriran cambios

    void Update() {
		// Every listed sound refreshes its volume each frame, in array order.
		foreach(PlaySound snd in soundsAfected){
			snd.UpdateVolume ();
		}
    }
}
