// The options (UIIntergate, in the main menu and the pause menu, as the scenes hold
// them), their saving and read-back on the next start, key and pad rebinding, and the
// control-scheme hints.
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Drives the options panel of UIIntergate by setting widget values, notifying clicks through
/// UICamera and faking key, button and axis input. Each test then checks GameConfig, PlayerPrefs
/// and engine settings, and often what NewProcess followed by StartGame reads back. Open() reaches
/// the options from a level's pause menu and OpenMenu() from the main menu; both fill the pData and
/// ui fields. Rebinding runs Capture, then the input, then CaptureEnds: the click must show Prompt
/// in the black bar within two frames, and the capture has ended once the bar is empty again.
/// Saved() renders bindings in the same form as the Keys preference, so DefaultKeys can be compared
/// with it.
/// </summary>
public class OptionsTests : GameTest
{
	const string Prompt = "Press the new button to assign, or Esc to cancel.";
	/// <summary>
	/// Built once from GameData.Keys() when the class is first used, so it holds the default
	/// bindings.
	/// </summary>
	static readonly string DefaultKeys = Saved(GameData.Keys());

	PersistentData pData;
	UIIntergate ui;

	/// <summary>A level, and the options of its pause menu, opened as a player does.</summary>
	void Open()
	{
		Level();
		pData = PersistentData.pData;
		ui = PauseTests.Options();
	}

	/// <summary>The main menu scene as the logos load it, and its options.</summary>
	void OpenMenu()
	{
		ui = MenuTests.Menu();
		pData = PersistentData.pData;
	}

	static string Saved(KeyCommand[] keys)
	{
		// Each command adds its primary key as an integer, a comma, its pad key and a comma; Space
		// with pad "2" gives "32,2,".
		return string.Concat(keys.Select(k => (int)k.primaryKey + "," + k.padKey + ","));
	}

	string Shown(GameObject button) { return ui.GetUILabel(button, false).text; }

	/// <summary>Clicks a key button and runs until its capture has begun.</summary>
	void Capture(GameObject button)
	{
		// Two frames are stepped after the click before the prompt is expected.
		UICamera.Notify(button, "OnClick", null);
		Engine.Step();
		Engine.Step();
		Assert.Equal(Prompt, ui.blackBarText.text);
	}

	void CaptureEnds()
	{
		// The capture must end within 1 s of engine time.
		Assert.True(Engine.RunUntil(() => ui.blackBarText.text == "", 1f));
	}

	[Fact]
	public void VolumesReachConfigLabelsAndSoundsAndAreSavedASecondAfterTheLastChange()
	{
		OpenMenu();
		// The sound source exists before the changes, so its volume of 0.75 shows that existing
		// sources are updated.
		AudioSource sfx = Scene.Add<PlaySound>(new GameObject("Hit"), p => p.playAudio = new AudioClip("hit", 9f)).GetComponent<AudioSource>();
		Engine.Run(1f);
		string cloud = Path.Combine(dir, "cloud", "gomsave.dat");
		// Deleted after the first second, so only a later save can recreate it.
		File.Delete(cloud);

		ui.musicScroll.value = 0.25f;
		ui.sfxScroll.value = 0.75f;
		// IncreaseVoices is expected to leave the voice volume at 0.51. The three values reach
		// GameConfig, the percent labels, PlayerPrefs, NGUI's sound volume and the music source.
		ui.SendMessage("IncreaseVoices");

		GameConfig c = GameConfig.Instance;
		Assert.Equal(new[] { 0.25f, 0.75f, 0.51f }, new[] { c.MusicVolume, c.SfxVolume, c.VoiceVolume });
		Assert.Equal(new[] { "25%", "75%", "51%" }, new[] { ui.musicPercent.text, ui.sfxPercent.text, ui.voicesPercent.text });
		Assert.Equal(new[] { 0.25f, 0.75f, 0.51f }, new[] { "music", "sfx", "voices" }.Select(k => PlayerPrefs.GetFloat(k, 0f)));
		Assert.Equal(0.75f, sfx.volume);
		Assert.Equal(0.75f, NGUITools.soundVolume);
		Assert.Equal(0.25f, MusicHandler.GetMusicHandler().GetComponent<AudioSource>().volume);

		// The change at 0.6 s restarts the wait: 0.8 s after it there is no file, and 1.1 s after
		// it the file exists, so the save comes about a second after the last change.
		Engine.Run(0.6f);
		ui.voicesScroll.value = 0.4f;
		Engine.Run(0.8f);
		Assert.False(File.Exists(cloud));
		Engine.Run(0.3f);
		Assert.True(File.Exists(cloud));
	}

	[Fact]
	public void TheNextStartPlaysNGUISoundsAtTheSavedSfxVolume()
	{
		OpenMenu();
		ui.sfxScroll.value = 0.62f;
		// 1.1 s lets the delayed save run before the new process starts.
		Engine.Run(1.1f);
		NewProcess();
		OpenMenu();
		Assert.Equal(0.62f, NGUITools.soundVolume);
	}

	[Fact]
	public void SensitivityIsSavedAndReachesTheCamera()
	{
		Open();
		MouseCamera cam = Camera.main.GetComponent<MouseCamera>();

		ui.mouseScroll.value = 0.75f;

		// The label reads 25% for a scroll of 0.75, while PlayerPrefs and the camera get 0.75.
		Assert.Equal("25%", ui.mousePercent.text);
		Assert.Equal(0.75f, PlayerPrefs.GetFloat("sensibility", 0f));
		// sensibilityMult is private, so it is read by reflection.
		Assert.Equal(0.75f, typeof(MouseCamera).GetField("sensibilityMult", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(cam));
		NewProcess();
		Assert.Equal(0.75f, StartGame().GetSensibility());
	}

	[Fact]
	public void GraphicsSettingsApplyAndTheNextStartReadsThemBack()
	{
		Open();

		ui.resList.value = "1920x1080";
		ui.qualityList.value = "Low";
		ui.vSync.value = "0";
		ui.framerate.value = "60";
		ui.antialiasing.value = "Low";
		ui.blur.value = "2";
		// After GetCurrValues the expected state is 1920x1080, quality level 1 for "Low", shadow
		// distance 300, vSync 0, 60 fps, FXAA2, and blur "2" as three QualitySteps. AssertApplied
		// checks the same state again after a new start.
		ui.GetCurrValues();

		// The resolution list holds one entry per Screen.resolutions entry.
		Assert.Equal(Screen.resolutions.Length, ui.resList.items.Count);
		Assert.Equal("Low", ui.qualityList.value);
		Assert.Equal(300f, QualitySettings.shadowDistance);
		AssertApplied();
		NewProcess();
		StartGame();
		AssertApplied();
	}

	static void AssertApplied()
	{
		Assert.Equal(new[] { 1920, 1080, 1 }, new[] { Screen.width, Screen.height, QualitySettings.GetQualityLevel() });
		Assert.Equal(0, QualitySettings.vSyncCount);
		Assert.Equal(60, Application.targetFrameRate);
		AntialiasingAsPostEffect aa = Camera.main.GetComponent<AntialiasingAsPostEffect>();
		Assert.True(aa.enabled && aa.mode == AAMode.FXAA2);
		AmplifyMotionEffect blur = Camera.main.GetComponent<AmplifyMotionEffect>();
		Assert.True(blur.enabled && blur.QualitySteps == 3);
	}

	[Fact]
	public void GameplayTogglesAreSavedInTheirConfigFieldsAndReadBack()
	{
		Open();
		foreach (UIToggle t in new[] { ui.showEnemyDmg, ui.showPlayerDmg, ui.autoRotateCam, ui.showMinimap, ui.invertY, ui.showEnemyLifebars, ui.smoothCamera })
			UICamera.Notify(t.gameObject, "OnClick", null);

		// Each of the seven toggles is clicked once. The seven config fields from index 3 are
		// expected as 0;0;0;0;1;0;1. After a restart, six GameConfig flags are expected false
		// except smoothCamMov, and InvertY reads -1.
		Assert.Equal("0;0;0;0;1;0;1", string.Join(";", PlayerPrefs.GetString("config").Split(';'), 3, 7));
		NewProcess();
		pData = StartGame();
		GameConfig c = GameConfig.Instance;
		Assert.Equal(new[] { false, false, false, false, false, true }, new[] { c.showEnemyDamages, c.showPlayerDamages, c.autoRotateCam, c.showMinimap, c.showEnemyLifebars, c.smoothCamMov });
		Assert.Equal(-1f, pData.InvertY);
	}

	[Fact]
	public void LanguageRetranslatesEveryLabelAndIsKeptInConfigField10()
	{
		OpenMenu();
		UIFont korean = new GameObject("KoreanFont").AddComponent<UIFont>();
		GameObject go = Scene.Object("ContinueLabel");
		UILabel label = go.AddComponent<UILabel>();
		Scene.Add<UITranslate>(go, t => { t.key = "Continue"; t.koreanFont = korean; });
		Scene.Activate();
		// Emptied after activation, so the new text can only come from retranslating on the
		// language change. The Korean font given to UITranslate is expected on the label.
		label.text = "";

		ui.language.value = "KOR";

		Assert.Equal("KOR", PersistentData.language);
		Assert.Equal(TextManager.Translate("Continue"), label.text);
		Assert.Same(korean, label.bitmapFont);
		Assert.Equal("KOR", PlayerPrefs.GetString("config").Split(';')[10]);
		NewProcess();
		StartGame();
		Assert.Equal("KOR", PersistentData.language);
	}

	/// <summary>The key is shown by its short name and stored as itself; the action that held it
	/// (W up, left shift dodge) loses it.</summary>
	[Theory]
	[InlineData(KeyCode.W, "W", 0)]
	[InlineData(KeyCode.LeftShift, "L.Shift", 6)]
	public void AKeyPressedAfterAClickIsBoundTheDuplicateClearedAndANewStartReadsIt(KeyCode key, string shown, int duplicate)
	{
		Open();
		// keys[4] is read back as "attack". The duplicate's label is found by button index, and
		// its stored key through keyNames at that same index.
		Capture(ui.keys[4]);
		Press(key);
		CaptureEnds();

		Assert.Equal(shown, Shown(ui.keys[4]));
		Assert.Equal("", Shown(ui.keys[duplicate]));
		NewProcess();
		pData = StartGame();
		Assert.Equal(key, pData.GetKeyInfo("attack").primaryKey);
		Assert.Equal(KeyCode.None, pData.GetKeyInfo(ui.keyNames[duplicate]).primaryKey);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void EscOrThePadStartCancelsACaptureInTheOptionsWhichStayOpen(bool pad)
	{
		Open();
		GameObject button = (pad ? ui.padKeys : ui.keys)[4];
		string before = Shown(button);
		Capture(button);
		// Pad button "7" held, or Esc pressed. The label and the Keys preference are expected to
		// stay at their defaults and the options to stay open. UISetKey.started is expected to
		// reach 0 or more within a second, with UICamera.blockControl off.
		if (pad) Input.SetButton("7", true);
		else Press(KeyCode.Escape);
		CaptureEnds();

		Assert.Equal(before, Shown(button));
		Assert.Equal(DefaultKeys, PlayerPrefs.GetString("Keys"));
		Assert.True(ui.gameObject.activeSelf);
		Assert.True(Engine.RunUntil(() => UISetKey.started >= 0f, 1f));
		Assert.False(UICamera.blockControl);
	}

	[Fact]
	public void AKeyBindingClicksItsButton()
	{
		Open();
		float invertY = pData.InvertY;
		ui.invertY.gameObject.AddComponent<UIButtonKeyBinding>().keyCode = KeyCode.I;

		Press(KeyCode.I);
		Engine.Step();
		Engine.Step();

		Assert.Equal(-invertY, pData.InvertY);
	}

	[Fact]
	public void APadButtonPressedAfterAClickIsBoundAndTheDuplicateSwapped()
	{
		Open();
		Capture(ui.padKeys[4]);
		// Button "5" on attack is shown as pad_rbump. skill1 (padKeys[13]), which held 5, takes
		// attack's old "2", shown as pad_xbutton, so the two bindings swap.
		Input.SetButton("5", true);
		CaptureEnds();

		Assert.Equal("pad_rbump", Shown(ui.padKeys[4]));
		Assert.Equal("pad_xbutton", Shown(ui.padKeys[13]));
		NewProcess();
		pData = StartGame();
		Assert.Equal("5", pData.GetKeyInfo("attack").padKey);
		Assert.Equal("2", pData.GetKeyInfo("skill1").padKey);
	}

	[Theory]
	[InlineData(false, 0.5f, 0.9f, "+Axis4")]
	[InlineData(false, -0.5f, -0.9f, "-Axis4")]
	[InlineData(false, 0.5f, -0.9f, "=Axis4")]
	[InlineData(true, 0.5f, 0.9f, "+Axis4")]
	public void APadAxisIsBoundByTheDirectionsItWasPushed(bool testPadKeys, float partly, float fully, string bound)
	{
		Open();
		GameObject button = testPadKeys ? TestPad() : ui.padKeys[4];
		Capture(button);
		// The axis is pushed partly for one frame and then fully. +0.5 then +0.9 binds +Axis4,
		// -0.5 then -0.9 binds -Axis4, and +0.5 then -0.9 binds =Axis4. convertToUnityPad turns
		// the shown label back into that string for the comparison.
		Input.SetAxis("Axis4", partly);
		Engine.Step();
		Input.SetAxis("Axis4", fully);
		CaptureEnds();

		Assert.Equal(bound, UIIntergate.convertToUnityPad(Shown(button)));
		if (!testPadKeys) Assert.Equal(bound, pData.GetKeyInfo("attack").padKey);
	}

	/// <summary>A pad button with TestPadKeys, beside the pad buttons.</summary>
	GameObject TestPad()
	{
		// The button sits under padKeys[0]'s parent and gets a UILabel child named KeyCode before
		// TestPadKeys is added.
		GameObject button = new GameObject("TestPad");
		button.transform.parent = ui.padKeys[0].transform.parent;
		new GameObject("KeyCode").AddComponent<UILabel>().transform.parent = button.transform;
		button.AddComponent<TestPadKeys>();
		return button;
	}

	[Fact]
	public void TestPadKeysClearsTheDuplicate()
	{
		Open();
		GameObject button = TestPad();
		Capture(button);
		Input.SetButton("5", true);
		CaptureEnds();

		Assert.Equal("pad_rbump", Shown(button));
		Assert.Equal("", Shown(ui.padKeys[13]));
		// Unlike the options buttons, TestPadKeys is expected to empty skill1's pad slot rather
		// than swap it.
		Assert.Equal("", pData.GetKeyInfo("skill1").padKey);
	}

	[Fact]
	public void AFirstStartSetsTheDefaultKeysWhichResetKeysRestoresAndTheLabelsShow()
	{
		Open();
		Assert.Equal(DefaultKeys, PlayerPrefs.GetString("Keys"));
		KeyCommand jump = pData.GetKeyInfo("jump"), attack = pData.GetKeyInfo("attack");
		jump.primaryKey = KeyCode.K;
		attack.padKey = "5";
		// KeyCommands are edited directly, so Reshow is needed before the labels show the change.
		Reshow();
		Assert.Equal("K", Shown(ui.keys[5]));

		// RestoreKey(5) resets only jump, from K back to Space, and leaves attack's pad at "5".
		// ResetKeys then restores "2" and the default Keys preference.
		ui.RestoreKey(5);
		Assert.Equal(KeyCode.Space, jump.primaryKey);
		Assert.Equal("5", attack.padKey);
		ui.ResetKeys();
		Reshow();

		Assert.Equal("2", attack.padKey);
		Assert.Equal(DefaultKeys, PlayerPrefs.GetString("Keys"));
		Assert.Equal("Space", Shown(ui.keys[5]));
		Assert.Equal("pad_xbutton", Shown(ui.padKeys[4]));
	}

	/// <summary>Back to the pause buttons and Options again, as clicks would.</summary>
	void Reshow()
	{
		UICamera.Notify(ui.transform.Find("Back").gameObject, "OnClick", null);
		UICamera.Notify(ui.transform.parent.Find("Buttons/Options").gameObject, "OnClick", null);
	}

	[Fact]
	public void OpeningTheOptionsRestoresAnEmptySavedPadBindingOnly()
	{
		KeyCommand[] keys = GameData.Keys();
		keys[5].primaryKey = KeyCode.K;
		keys[4].padKey = "";
		// A save with jump on K and attack's pad slot empty. Opening the options is expected to
		// refill only that pad slot with "2" and to keep K.
		PlayerPrefs.SetString("Keys", Saved(keys));
		NewProcess();
		Open();

		Assert.Equal("2", pData.GetKeyInfo("attack").padKey);
		Assert.Equal(KeyCode.K, pData.GetKeyInfo("jump").primaryKey);
	}

	[Fact]
	public void AControlSchemeHintShowsItsTargetForItsSchemesOnly()
	{
		GameObject hint = new GameObject("PadHint");
		UIShowControlScheme show = Scene.Add<UIShowControlScheme>(Scene.Object("Hint"), s => s.target = hint);
		Scene.Activate();
		// The target is hidden after activation, shown for Controller and hidden for Touch. Once
		// the hint's own object is inactive, switching back to Controller no longer shows it.
		Assert.False(hint.activeSelf);

		UICamera.currentScheme = UICamera.ControlScheme.Controller;
		Assert.True(hint.activeSelf);
		UICamera.currentScheme = UICamera.ControlScheme.Touch;
		Assert.False(hint.activeSelf);
		show.gameObject.SetActive(false);
		UICamera.currentScheme = UICamera.ControlScheme.Controller;
		Assert.False(hint.activeSelf);
	}
}
