/*
 * A combination-wheel puzzle. The player turns the selected wheel and moves the selection between
 * wheels. When every wheel shown for the current language sits on its correctValue, the puzzle
 * switch is set and the puzzle closes. PersistentData.language decides how many wheels are shown,
 * and RuecaByLanguage hides the rest from both ends of the row, with the extra one on the right.
 * Move updates each RuecaInfo's currPos while GiraGira animates the turn, and the moving flag
 * rejects input until the turn ends. Once solved, blocked keeps the wheels on their correct values
 * and hides the arrows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class RuecaInfo
{
	public Transform rueca;

	public GameObject flechas;

	public int correctValue;

	/// <summary>
	/// Positions on the wheel. One step turns it 360/totalLetters degrees, and currPos wraps within
	/// 0 to totalLetters - 1.
	/// </summary>
	public int totalLetters = 10;

	[HideInInspector]
	public int currPos;
}

public class PuzleRueca : MonoBehaviour
{
	public RuecaInfo[] puzzleCreator;

	public GameObject[] allRuecas;

	public AudioClip giraSound;

	public AudioClip otraRuecaSound;

	public AudioClip completedSound;

	public InteractArea showTrigger;

	public E_PSwitchs[] allPuzzles;

	public E_PSwitchs puzzleSwitch = E_PSwitchs.PUZZLE_MANSION1;
	
	public DestroyBySwitch[] toDeleteDoors;

	public int amountRuecasDefault;
	public int amountRuecasChi;
	public int amountRuecasTradChi;
	public int amountRuecasKor;
	public int amountRuecasJap;

	private int currAmountRuecas;

	private InteractArea selfTalk;

	private static Dictionary<string,int> tb;

	private PersistentData pData;

	private LevelEnemies lvlEnemies;

	private bool moving;

	private bool blocked;

	private int currentRueca;

	private void Awake ()
	{
		this.lvlEnemies = LevelEnemies.GetLevelEnemies ();
		this.pData = PersistentData.FindPersistenData ();
		this.blocked = pData.Switchs.IsActive (this.puzzleSwitch);
		this.ResetValues ();
		// Taken from the parent, so this object must sit under an InteractArea; it is marked when
		// the puzzle is solved.
		selfTalk = this.transform.parent.GetComponent<InteractArea>();
		// Zero means every wheel is used for the default language.
		if (this.amountRuecasDefault == 0) {
			this.amountRuecasDefault = this.allRuecas.Length;
		}
	}

	private void OnEnable ()
	{
		this.ResetValues ();
		this.lvlEnemies.DisablePause ();
		TextManager.FindTextManager ().HideInteractText (true);
	}

	private bool CheckValues ()
	{
		for (int i = 0; i < this.puzzleCreator.Length; i++) {
			if (RuecaByLanguage (i) && this.puzzleCreator [i].currPos != this.puzzleCreator [i].correctValue) {
				return false;
			}
		}
		return true;
	}

	private bool RuecaByLanguage (int i)
	{
		// Example: 10 wheels with 5 shown leaves 5 hidden; floor 2 hides indices 0-1 and ceil 3
		// hides 7-9, leaving 2 to 6.
		if (currAmountRuecas < allRuecas.Length) {
			int halfRuecas = allRuecas.Length - currAmountRuecas;
			if (i < Math.Floor (halfRuecas / (double)2))
				return false;
			if (i >= allRuecas.Length - Math.Ceiling (halfRuecas / (double)2) )
				return false;
		}
		return true;
	}

	private void ResetValues ()
	{
		switch (PersistentData.language) {
			case "CHI":
				currAmountRuecas = amountRuecasChi;
				break;
			case "TCH":
				currAmountRuecas = amountRuecasTradChi;
				break;
			case "JAP":
				currAmountRuecas = amountRuecasJap;
				break;
			case "KOR":
				currAmountRuecas = amountRuecasKor;
				break;
			default:
				currAmountRuecas = amountRuecasDefault;
				break;
		}

		// The cursor starts on the first wheel shown for the language.
		for (int i = 0; i < allRuecas.Length; i++) {
			if (RuecaByLanguage(i)){
				currentRueca = i;
				break;
			}
		}

		foreach (GameObject ruecaObject in this.allRuecas) {
			ruecaObject.SetActive (false);
		}
		for (int j = 0; j < this.puzzleCreator.Length; j++) {
			// Steps each wheel instantly back to 0, or to its correct value once solved, wrapping
			// as it goes. correctValue must lie within 0 to totalLetters - 1, or this loop never
			// ends.
			while (this.puzzleCreator [j].currPos != (this.blocked ? this.puzzleCreator [j].correctValue : 0)) {
				this.MoveUp (this.puzzleCreator [j], true);
			}
			// The wheel's grandparent object is what gets shown or hidden.
			this.puzzleCreator [j].rueca.parent.parent.gameObject.SetActive (RuecaByLanguage (j));
		}
		this.UpdateFlechas ();
	}

	private void UpdateFlechas ()
	{
		for (int i = 0; i < this.puzzleCreator.Length; i++) {
			this.puzzleCreator [i].flechas.SetActive (i == this.currentRueca && !this.blocked);
		}
	}

	private void NextRueca ()
	{
		// The cursor wraps and skips the wheels hidden for the current language.
		for (int n = 0; n < this.puzzleCreator.Length; n++) {
			this.currentRueca++;
			if (this.currentRueca >= this.puzzleCreator.Length) {
				this.currentRueca = 0;
			}
			if (RuecaByLanguage (this.currentRueca)) {
				break;
			}
		}
		this.UpdateFlechas ();
		if (!this.blocked) {
			this.PlaySound (this.otraRuecaSound);
		}
	}

	private void PreviousRueca ()
	{
		for (int n = 0; n < this.puzzleCreator.Length; n++) {
			this.currentRueca--;
			if (this.currentRueca < 0) {
				this.currentRueca = this.puzzleCreator.Length - 1;
			}
			if (RuecaByLanguage (this.currentRueca)) {
				break;
			}
		}
		this.UpdateFlechas ();
		if (!this.blocked) {
			this.PlaySound (this.otraRuecaSound);
		}
	}

	public void MoveUp ()
	{
		if (!this.moving && !this.blocked) {
			this.PlaySound (this.giraSound);
		}
		// Input is forwarded even while moving or blocked; Move ignores it then.
		this.MoveUp (this.puzzleCreator [this.currentRueca], false);
	}

	public void MoveDown ()
	{
		if (!this.moving && !this.blocked) {
			this.PlaySound (this.giraSound);
		}
		this.MoveDown (this.puzzleCreator [this.currentRueca], false);
	}

	private void MoveUp (RuecaInfo rueca, bool instant)
	{
		this.Move (rueca, instant, -1);
	}

	private void MoveDown (RuecaInfo rueca, bool instant)
	{
		this.Move (rueca, instant, 1);
	}

	private void Move (RuecaInfo rueca, bool instant, int sign)
	{
		if ((!this.moving && !this.blocked) || instant) {
			this.moving = true;
			rueca.currPos += sign;
			if (rueca.currPos < 0) {
				rueca.currPos = rueca.totalLetters - 1;
			} else if (rueca.currPos >= rueca.totalLetters) {
				rueca.currPos = 0;
			}
			if (!instant) {
				base.StartCoroutine (this.GiraGira (rueca, sign));
			} else {
				// Instant steps rotate at once and clear moving, so ResetValues can loop them
				// within one frame.
				rueca.rueca.Rotate (new Vector3 (0f, 0f, 360f / (float)rueca.totalLetters * (float)sign));
				this.moving = false;
			}
		}
	}

	private IEnumerator GiraGira (RuecaInfo rueca, int sign)
	{
		float speed = 0f;
		float desiredRot = 360f / (float)rueca.totalLetters * (float)sign;
		float advancedRot = 0f;
		while (advancedRot != desiredRot) {
			yield return 0;
			// Speed grows by 50 per second of frame time, up to 100 degrees per frame, and the
			// last step is trimmed to land exactly. For example, with 10 letters the target is 36;
			// a frame that would reach 38 cuts speed by 2 and sets advancedRot to 36, ending the
			// loop.
			speed = Mathf.Min (speed + Time.deltaTime * 50f, 100f);
			advancedRot += speed * (float)sign;
			if ((sign == 1 && advancedRot > desiredRot) || (sign == -1 && advancedRot < desiredRot)) {
				speed -= (advancedRot - desiredRot) * (float)sign;
				advancedRot = desiredRot;
			}
			rueca.rueca.Rotate (new Vector3 (0f, 0f, speed * (float)sign));
		}
		// Only animated turns check for a solution.
		if (this.CheckValues ()) {
			this.selfTalk.MarkTriggeredTime();
			PersistentData.FindPersistenData ().Switchs.Active (this.puzzleSwitch);
			this.blocked = true;
			this.UpdateFlechas ();
			this.PlaySound (completedSound);
			// The cutscene plays only when exactly one of allPuzzles is solved, meaning this is
			// the first. Without showTrigger the count stays 0 and no cutscene plays.
			int activeSwitchs = 0;
			if (this.showTrigger != null){
				foreach (E_PSwitchs pSwitch in this.allPuzzles) {
					if (pData.Switchs.IsActive (pSwitch)) {
						activeSwitchs++;
					}
				}
			}
			DeleteDoors();
			ExitPuzzle(activeSwitchs == 1);
		}
		this.moving = false;
		yield break;
	}

	private void DeleteDoors(){
		foreach( DestroyBySwitch door in toDeleteDoors){
			if (door != null){
				door.CheckSwitchs();
			}
		}
	}

	private void ExitPuzzle (bool showCutscene)
	{
		// Returns the HUD, minimap, control, pause and enemies, then deactivates this object.
		// OnEnable resets the wheels the next time the puzzle opens.
		this.lvlEnemies.ShowBars (true, false);
		this.lvlEnemies.ShowMinimap (true);
		this.lvlEnemies.RestoreControl ();
		this.lvlEnemies.EnablePause ();
		this.lvlEnemies.ReanimeEnemies ();
		if (showCutscene) {
			this.showTrigger.ActivateCutscene ();
		}
		if (!showCutscene) {
			TextManager.FindTextManager ().HideInteractText (false);
		} else {
			TextManager.FindTextManager().HideInteractText (false, this.showTrigger);
		}
		base.gameObject.SetActive (false);
	}

	private void OnSelect (bool isSelected)
	{
		// Selecting leaves without a cutscene, but not in the middle of a turn.
		if (isSelected && !this.moving) {
			this.ExitPuzzle (false);
		}
	}

	private void ActivatePuzzle ()
	{
		base.gameObject.SetActive (true);
	}

	private void PlaySound (AudioClip sound)
	{
		this.lvlEnemies.PlaySound (sound);
	}
}
