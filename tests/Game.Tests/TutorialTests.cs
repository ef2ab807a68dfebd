// The tutorial texts and the tutorials that hold the game until their key is pressed.
using UnityEngine;
using Xunit;

public class TutorialTests : GameTest
{
	static TextManager Texts { get { return TextManager.FindTextManager(); } }
	/// <summary>
	/// Reads whether the grandparent of the tutorial text's object is active, which these tests
	/// treat as the tip being on screen.
	/// </summary>
	static bool Showing { get { return Texts.tutorialText.transform.parent.parent.gameObject.activeSelf; } }

	/// <summary>
	/// Builds a 4-unit trigger box at x = 20, where the first test moves the player, so
	/// TriggerEnter tips fire on entry. seen is the switch the tip sets, and the Message default
	/// leaves the tip waiting to be started by a message.
	/// </summary>
	static TutorialText Tip(string code, E_PSwitchs seen = E_PSwitchs.PS_NULL, TriggerMode mode = TriggerMode.Message)
	{
		GameObject go = Scene.Object("Tip " + code);
		go.transform.position = new Vector3(20f, 0f, 0f);
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.isTrigger = true;
		box.size = new Vector3(4f, 4f, 4f);
		return Scene.Add<TutorialText>(go, t => { t.textCode = code; t.switchText = seen; t.triggerMode = mode; });
	}

	[Theory]
	[InlineData(0, "TUTORIAL5")]
	[InlineData(1, "TUTORIAL5xbone")]
	public void ATutorialTextShowsOnEntryForItsTimeSetsItsSwitchAndNotAgainOnTheNextVisit(int console, string shown)
	{
		// Each LoadLevel rebuilds the scene, but persistent data survives the reload. The switch
		// set on visit 0 is what keeps the tip hidden on visit 1.
		Engine.Scenes["Test"] = () => { Tip("TUTORIAL5", E_PSwitchs.DODGE_ALERT, TriggerMode.TriggerEnter); Scene.BuildLevel(); };
		for (int visit = 0; visit < 2; visit++)
		{
			Application.LoadLevel("Test");
			Engine.Step();
			// Set after loading so the tip reads it on entry; console 1 yields the "xbone" variant
			// of the code.
			PersistentData.pData.console = console;
			// Cleared so an unshown tip leaves an empty text, as checked below.
			Texts.tutorialText.text = "";

			LevelEnemies.GetLevelEnemies().PlayerGObj.transform.position = new Vector3(20f, 0f, 0f);
			Engine.Step();
			Assert.Equal(visit == 0, Showing);
			Assert.Equal(visit == 0 ? shown : "", Texts.tutorialText.text);
			Assert.True(PersistentData.pData.Switchs.IsActive(E_PSwitchs.DODGE_ALERT));
			// 6.1 seconds is longer than the tip stays up.
			Engine.Run(6.1f);
			Assert.False(Showing);
		}
	}

	[Theory]
	[InlineData(false, KeyCode.LeftShift, KeyCode.E, 1)]
	[InlineData(true, KeyCode.E, KeyCode.LeftShift, 2)]
	public void DodgeAndTransformationAlertsFreezeTimeUntilTheirKeyIsPressed(bool transformation, KeyCode key, KeyCode other, int seen)
	{
		LevelEnemies lvl = Level();
		if (transformation) lvl.TransformationAlert();
		else lvl.DodgeAlert();
		Engine.Run(1f);
		// Pressing the other alert's key must not release the freeze, so the time scale is still 0
		// afterwards.
		Press(other);
		Engine.Run(1f);
		Assert.Equal(0f, Time.timeScale);
		Assert.True(Showing);
		Assert.Equal(transformation ? "TUTORIAL12" : "dodgeAlert", Texts.tutorialText.text);

		Press(key);
		Engine.Step();
		// Two steps let the key press be handled before time scale and switch are checked.
		Engine.Step();

		Assert.Equal(1f, Time.timeScale);
		// Dodge alert leaves the switch at 1 and the transformation alert leaves it at 2.
		Assert.True(PersistentData.pData.Switchs.EqualValue(E_PSwitchs.DODGE_ALERT, seen));
		Assert.Null(lvl.GetComponent<DodgeAlerter>());
	}

	[Fact]
	public void TheInventoryTutorialHoldsThePlayerUntilTheInventoryKey()
	{
		LevelEnemies lvl = Level();
		GameObject prefab = Scene.Prefab("TutorialInventory");
		prefab.AddComponent<TutorialInventory>().goToItems = true;
		// An infinite duration keeps the text up until the tutorial itself hides it.
		Texts.ShowTutorialText("TUTORIAL6", Mathf.Infinity);
		GameObject tutorial = (GameObject)Object.Instantiate(prefab);
		Engine.Run(1f);
		Assert.False(lvl.playerHasControl);
		Assert.Equal(2, lvl.startMenuIn);

		Press(KeyCode.I);
		Engine.Run(0.1f);

		Assert.True(lvl.playerHasControl);
		Assert.False(Showing);
		// Unity's == treats a destroyed object as null, so this checks the tutorial object was
		// destroyed.
		Assert.True(tutorial == null);
	}

	[Fact]
	public void TheLevelUpTutorialGivesTheProfileThenWaitsForTheInventoryKey()
	{
		TutorialText tip = Tip("LevelUpTutorial1");
		// The profile's item switch is DODGE_ALERT so the check below shows the profile was given.
		DropPickup profile = Scene.Add<DropPickup>(Scene.Object("Profile"), d => d.itemSwitch = E_PSwitchs.DODGE_ALERT);
		TutorialLevelUp levelUp = Scene.Add<TutorialLevelUp>(Scene.Object("LevelUp"), t => { t.tutorialText = tip; t.namelessProfile = profile; });
		LevelEnemies lvl = Level();
		lvl.StopControl();

		levelUp.SendMessage("LevelUpTutorial");
		Engine.Run(1.1f);
		Assert.True(PersistentData.pData.Switchs.IsActive(E_PSwitchs.DODGE_ALERT));
		Assert.Equal(3, lvl.tutorial);
		Assert.Equal("LevelUpTutorial1", Texts.tutorialText.text);
		Engine.Run(7f);
		Assert.False(lvl.playerHasControl);

		Press(KeyCode.I);
		Engine.Run(0.1f);
		Assert.True(lvl.playerHasControl);
		Assert.False(Showing);
	}

	[Fact]
	public void TheDoubleJumpTipWaitsForTheTalkToEndThenItsDelay()
	{
		TutorialText tip = Tip("TUTORIAL9");
		InteractArea talk = Scene.Add<InteractArea>(Scene.Object("Talk"));
		TutorialDoubleJump jump = Scene.Add<TutorialDoubleJump>(Scene.Object("DoubleJump"), t => { t.refTalkbox = talk; t.previousWait = 1f; t.tutorial = tip; });
		Level();
		talk.UsingItem = true;

		jump.SendMessage("ShowDoubleJump");
		Engine.Run(2f);
		Assert.False(Showing);
		talk.UsingItem = false;
		// previousWait is 1 second after the talk ends: hidden at 0.9 seconds, shown by 1.1.
		Engine.Run(0.9f);
		Assert.False(Showing);
		Engine.Run(0.2f);

		Assert.True(Showing);
		Assert.Equal("TUTORIAL9", Texts.tutorialText.text);
	}
}
