/*
 * A door that opens when the most recent symbols, in order, match correctSymbols. NewSymbol shifts
 * the history left, appends the new value, then opens or closes the door based on the match. When
 * platformActivator is set, the result starts or stops the magic platforms instead of swapping the
 * door objects. If the persistent doorSwitch is past switchValue at start, the door opens and is
 * locked against later changes.
 */
using System;
using UnityEngine;

public class PuertaCatedral : MonoBehaviour
{
	public GameObject openDoor;
	public GameObject closedDoor;
	public Animator puerta;
	public InteractArea camera;
	public int[] correctSymbols = new int[3];
	private int[] lastSymbols = new int[]{ -1, -1, -1};
	public AudioClip closeDoorSound;
	public float soundVolume = 0.3f;
	public E_PSwitchs doorSwitch = E_PSwitchs.PS_NULL;
	public int switchValue = 1;
	public MagicPlatformActivator platformActivator;

	private bool locked;
	private bool init;
	private bool wasOpen = false;

	// Use this for initialization
	private void Start ()
	{
		// The history is sized to correctSymbols and filled with -1 as an empty marker.
		Array.Resize<int> (ref this.lastSymbols, this.correctSymbols.Length);
		for (int i = 0; i < this.lastSymbols.Length; i++) {
			this.lastSymbols [i] = -1;
		}
		if (doorSwitch != E_PSwitchs.PS_NULL && PersistentData.FindPersistenData ().Switchs.GreaterThan (this.doorSwitch, this.switchValue)) {
			this.OpenDoor(true);
			Destroy(this.puerta.gameObject);
			locked = true;
		} else {
			this.OpenDoor (false);
		}
		this.init = true;
	}

	public void NewSymbol (int newSymbol)
	{
		for (int i = 0; i < this.lastSymbols.Length; i++) {
			// Example: with history [2,0,1], entering 2 gives [0,1,2], which is then compared
			// position by position with correctSymbols.
			if (i < this.lastSymbols.Length - 1) {
				this.lastSymbols [i] = this.lastSymbols [i + 1];
			} else {
				this.lastSymbols [i] = newSymbol;
			}
		}
		this.OpenDoor (this.CheckSymbols ());
	}

	private bool CheckSymbols ()
	{
		for (int i = 0; i < this.lastSymbols.Length; i++) {
			if (this.lastSymbols [i] != this.correctSymbols [i]) {
				return false;
			}
		}
		return true;
	}

	private void OpenDoor (bool isOpen)
	{
		if (!this.locked) {
			//	de esta manera se apagar las platformas de magia, al no usarse intertiene la puerta grande
			if (platformActivator != null){
				if (isOpen){
					platformActivator.ForceActive();
				} else {
					platformActivator.ForceStopPlats();
				}
			} else {
				this.openDoor.SetActive (isOpen);
				this.closedDoor.SetActive (!isOpen);
				if (!isOpen) {
					this.puerta.SetBool ("activated", isOpen);
				}
				// init is set only at the end of Start, so the first OpenDoor call plays neither
				// the cutscene nor the sound. The close sound plays only when an open door closes.
				if (this.init) {
					if (isOpen) {
						this.camera.ActivateCutscene ();
					} else if (this.wasOpen) {
						GetComponent<AudioSource>().PlayOneShot (this.closeDoorSound, Mathf.Min(GameConfig.Instance.SfxVolume * GameConfig.Instance.SfxMusicVolumes * this.soundVolume, 1));
					}
				}
			}
			this.wasOpen = isOpen;
		}
	}

	public void OpenDoorAnim ()
	{
		if (!this.locked) {
			this.puerta.SetBool ("activated", true);
		}
	}

	private void Symbol0 ()
	{
		this.NewSymbol (0);
	}

	private void Symbol1 ()
	{
		this.NewSymbol (1);
	}

	private void Symbol2 ()
	{
		this.NewSymbol (2);
	}
}
