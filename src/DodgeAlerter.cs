/*
 * Runs two one-shot tutorial pauses. A Show method displays a prompt, freezes the level with
 * SetTimeScale(0) and records which tutorial is active. OnGUI then waits for the matching key,
 * records progress in a persistent switch, resumes time and removes this component. The
 * transformation prompt ends in two steps and restores transformations only on a later OnGUI call.
 */
using UnityEngine;

public class DodgeAlerter : MonoBehaviour {
	private bool showing;
	private LevelEnemies lvlEnemies;
	private E_PSwitchs toTriggerSwitch = E_PSwitchs.DODGE_ALERT;
	private int tutorial = 1;
	/// <summary>
	/// A negative value means no transformation is pending. It is set to Time.time when the
	/// transformation key is pressed.
	/// </summary>
	private float transformationAt = -1;
	
	public void ShowDodge() {
		TextManager.FindTextManager().ShowTutorialText((PersistentData.FindPersistenData().console > 0 ? "dodgeAlertxbone":"dodgeAlert"), 3);
		lvlEnemies = LevelEnemies.GetLevelEnemies();
		lvlEnemies.SetTimeScale(0);
		tutorial = 1;
		showing = true;
	}
	
	public void ShowTransformation() {
		TextManager.FindTextManager().ShowTutorialText("TUTORIAL12", 3);
		lvlEnemies = LevelEnemies.GetLevelEnemies();
		lvlEnemies.SetTimeScale(0);
		lvlEnemies.BlockTransformation();
		tutorial = 2;
		showing = true;
	}
	
	void OnGUI() {
		if (showing && tutorial == 1 && lvlEnemies.GetKey("dodge", PressStyle.ANY, true)) {
			showing = false;
			PersistentData.FindPersistenData().Switchs.Active(toTriggerSwitch);
			lvlEnemies.SetTimeScale(1);
			lvlEnemies.playerInfo.TransformationForceState("dodge");
			Destroy(this);
		}
		else if (showing && tutorial == 2 && lvlEnemies.GetKey("transformation", PressStyle.ANY, true)) {
			showing = false;
			PersistentData.FindPersistenData().Switchs.IncreaseUpTo(toTriggerSwitch, 2);
			lvlEnemies.SetTimeScale(1);
			lvlEnemies.PlayerGObj.GetComponent<PlayerAttributes>().bIsInvulnerable = false;
			lvlEnemies.PlayerGObj.GetComponent<PlayerBehaviour>().FinishDodge();
			if (lvlEnemies.playerInfo.getJumpState() == JumpState.Grounded)
				lvlEnemies.playerInfo.Transformation("dodge", 0, 0);
			else
				lvlEnemies.playerInfo.Transformation("airmtcbegin", 0, 0);
			transformationAt = Time.time;
		}
		else if (transformationAt > 0 && Time.time > transformationAt) {
			lvlEnemies.RestoreTransformation();
			Destroy(this);
		}
	}
}
