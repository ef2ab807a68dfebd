/*
 * Fills the ending screen's labels on load: it picks an ending from persistent switches, records
 * that ending's achievement, shows the translated title and subtitle, marks the game finished,
 * then lists collection counts and player level.
 */
using System;
using UnityEngine;

public class EndingTexts : MonoBehaviour
{
	private void Awake()
	{
		this.pData = PersistentData.FindPersistenData();
		string endingName = this.GetTitleEnding();
		this.endingTitle.text = TextManager.Translate(endingName);
		this.endingSubtitle.text = TextManager.Translate(endingName + "Sub");
		// This flag must be read after GetTitleEnding, which clears it for both secret endings.
		if (this.pData.IsNewGamePlus && this.unlocksNewGamePlusAchievement)
		{
			this.exit.achievementTriggered = this.gamePlusAchievement;
		}
		this.pData.GameFinished();
		// Counts are shown against fixed totals of 8, 25 and 8, so 3 messengers prints "3/8" under
		// its heading.
		this.goals.text = TextManager.Translate("MessengersDestroyed") + Environment.NewLine + this.pData.CountMessengers() + "/8" + Environment.NewLine + Environment.NewLine + TextManager.Translate("MemoriesCollected") + Environment.NewLine + this.pData.CountMemories() + "/25" + Environment.NewLine + Environment.NewLine + TextManager.Translate("WanderersFreed") + Environment.NewLine + this.pData.CountWanderers() + "/8" + Environment.NewLine + Environment.NewLine + TextManager.Translate("Level") + Environment.NewLine + this.pData.GetPlayerLevel();
	}

	/// <summary>
	/// Switches are checked in the order bad, good, true, early, so the first active one wins; if
	/// none is active the result is SecretEnding2.
	/// </summary>
	private string GetTitleEnding()
	{
		if (this.pData.Switchs.IsActive(E_PSwitchs.ENDING_BAD))
		{
			this.pData.Switchs.SetAchievement(Achievements.ENDING_BAD, SwitchTriggerType.IncreaseUpTo, 1, 1);
			return "BadEnding";
		}
		if (this.pData.Switchs.IsActive(E_PSwitchs.ENDING_GOOD))
		{
			this.pData.Switchs.SetAchievement(Achievements.ENDING_GOOD, SwitchTriggerType.IncreaseUpTo, 1, 1);
			return "GoodEnding";
		}
		if (this.pData.Switchs.IsActive(E_PSwitchs.ENDING_TRUE))
		{
			this.pData.Switchs.SetAchievement(Achievements.ENDING_TRUE, SwitchTriggerType.IncreaseUpTo, 1, 1);
			return "TrueEnding";
		}
		if (this.pData.Switchs.IsActive(E_PSwitchs.ENDING_EARLY))
		{
			this.pData.Switchs.SetAchievement(Achievements.ENDING_NAMELESS_START, SwitchTriggerType.IncreaseUpTo, 1, 1);
			this.unlocksNewGamePlusAchievement = false;
			return "SecretEnding1";
		}
		this.pData.Switchs.SetAchievement(Achievements.ENDING_NAMELESS_INSIDE, SwitchTriggerType.IncreaseUpTo, 1, 1);
		this.unlocksNewGamePlusAchievement = false;
		return "SecretEnding2";
	}

	public UILabel endingTitle;

	public UILabel endingSubtitle;

	public UILabel goals;

	public ChangeScene exit;

	public AchievementUnlocker gamePlusAchievement;

	private PersistentData pData;

	/// <summary>
	/// Starts true; only the two secret endings clear it.
	/// </summary>
	private bool unlocksNewGamePlusAchievement = true;
}
