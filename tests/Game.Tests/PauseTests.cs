// The pause menu (keys, pad, Steam overlay; sounds, time, bars; its options),
// going back to the main menu, and the Esc handling of menus (ExitOnEsc, MenuBack) with the NGUI
// helpers.
using System.Linq;
using Steamworks;
using UnityEngine;
using Xunit;

public class PauseTests : GameTest
{
	/// <summary>The (inactive) instance LevelEnemies made of one of its menu prefabs.</summary>
	internal static GameObject Instance(string prefab)
	{
		// Single fails the test unless the level made exactly one object with that prefab name and
		// Unity's "(Clone)" suffix.
		return Engine.FindObjects(typeof(GameObject), true).Cast<GameObject>().Single(g => g.name == prefab + "(Clone)");
	}

	/// <summary>The level's pause menu opened by Esc and its Options clicked: the options it shows.</summary>
	internal static UIIntergate Options()
	{
		Press(KeyCode.Escape);
		// A frame is run so the pause menu is open before its Options button gets the click.
		Engine.Step();
		// UICamera.Notify sends the click straight to the button, with no pointer or hit test
		// involved.
		UICamera.Notify(Instance("pauseMenu").transform.Find("Buttons/Options").gameObject, "OnClick", null);
		Engine.Step();
		// The options are looked up under the pause menu, so they must be a child of that window.
		return Instance("pauseMenu").GetComponentInChildren<UIIntergate>();
	}

	/// <summary>
	/// Makes a new object that plays a 3-second clip. With loop false, the clip ends on its own
	/// after three seconds of unpaused play.
	/// </summary>
	static AudioSource Sound(string name, bool loop = true)
	{
		AudioSource s = new GameObject(name).AddComponent<AudioSource>();
		s.clip = new AudioClip(name, 3f);
		s.loop = loop;
		s.Play();
		return s;
	}

	/// <summary>
	/// Opens the pause menu in one of three ways: tapping Esc, holding pad button "7" for one
	/// frame, or posting a Steam overlay callback that reports the overlay as active.
	/// </summary>
	static void OpenBy(string how)
	{
		if (how == "esc") Press(KeyCode.Escape);
		else if (how == "pad") Input.SetButton("7", true);
		else Callback<GameOverlayActivated_t>.Post(new GameOverlayActivated_t { m_bActive = 1 });
		Engine.Step();
		// The pad button is released after the frame so it is not still down in the test's later
		// frames.
		Input.SetButton("7", false);
	}

	[Theory]
	[InlineData("esc")]
	[InlineData("pad")]
	[InlineData("overlay")]
	public void PausingStopsTimeAndSoundsButMusicShowsTheMenuAndContinueResumesAll(string how)
	{
		LevelEnemies lvl = Level();
		GameObject menu = Instance("pauseMenu");
		AudioSource music = MusicHandler.GetMusicHandler().GetComponent<AudioSource>();
		// A 60-second clip keeps the music playing through the whole test, so its isPlaying
		// reflects the pause and not the clip's end.
		music.clip = new AudioClip("theme", 60f);
		music.Play();
		AudioSource fire = Sound("fire", false);
		GameObject hud = lvl.playerBar.transform.parent.gameObject;
		// The fire sound has now played 1 of its 3 seconds.
		Engine.Run(1f);

		OpenBy(how);
		Assert.True(lvl.IsPaused);
		Assert.Equal(0f, Time.timeScale);
		Assert.True(menu.activeSelf);
		// The bar's parent object is hidden while the menu is up.
		Assert.False(hud.activeSelf);
		Assert.False(fire.isPlaying);
		Assert.True(music.isPlaying);
		Assert.True(Cursor.visible);

		// Five seconds pass while paused. If the sound kept going, it would end here, because 1 +
		// 5 is more than 3.
		Engine.Run(5f);
		menu.GetComponentInChildren<Continue>().DestroyWindow();
		Assert.False(lvl.IsPaused);
		Assert.Equal(1f, Time.timeScale);
		Assert.False(menu.activeSelf);
		Assert.True(hud.activeSelf);
		Assert.True(fire.isPlaying);
		// 1 + 2.2 = 3.2 seconds of unpaused play passes the clip's 3 seconds, so it ends now.
		// Exactly one entry in m_Played shows that resuming continued the sound and did not start
		// it again.
		Engine.Run(2.2f);
		Assert.False(fire.isPlaying);
		Assert.Single(fire.m_Played);
	}

	/// <summary>
	/// Rows: pausing turned off, an Esc while the game is already paused, the overlay while pausing
	/// is off, and the overlay reporting that it closed.
	/// </summary>
	[Theory]
	[InlineData("disabled", "esc")]
	[InlineData("paused", "esc")]
	[InlineData("disabled", "overlay")]
	[InlineData("closed", "overlay")]
	public void NothingOpensWhilePausingIsNotAllowedOrTheOverlayCloses(string state, string how)
	{
		LevelEnemies lvl = Level();
		if (state == "disabled") lvl.DisablePause();
		if (state == "paused") lvl.Pause(true);
		GameObject menu = Instance("pauseMenu");

		if (state == "closed") Callback<GameOverlayActivated_t>.Post(new GameOverlayActivated_t { m_bActive = 0 });
		else OpenBy(how);
		// An extra frame gives a late opening the chance to show up before the checks.
		Engine.Step();

		Assert.False(menu.activeSelf);
		// Only the row that paused beforehand is still paused; nothing here unpauses it.
		Assert.Equal(state == "paused", lvl.IsPaused);
	}

	[Fact]
	public void OnlyOneMenuOpensPerFramePauseFirst()
	{
		LevelEnemies lvl = Level();
		// The inventory key is held in the same frame as the Esc tap, so two menus compete for
		// that frame.
		Input.SetKey(KeyCode.I, true);
		Press(KeyCode.Escape);
		Engine.Step();

		Assert.True(Instance("pauseMenu").activeSelf);
		Assert.False(Instance("inventory").activeSelf);
	}

	[Fact]
	public void OnlySoundsPlayingOnLiveSourcesArePausedAndResumedOnceAndBulletTimeSurvives()
	{
		LevelEnemies lvl = Level();
		// There are four sources: one plays normally, one has its component disabled, one sits on
		// an inactive object, and one is stopped.
		AudioSource playing = Sound("playing"), off = Sound("off"), hidden = Sound("hidden"), stopped = Sound("stopped");
		off.enabled = false;
		hidden.gameObject.SetActive(false);
		stopped.Stop();
		// A time scale of 0.5 stands in for bullet time. Resuming must give back 0.5, not 1.
		lvl.SetTimeScale(0.5f);

		lvl.Pause(true);
		Engine.Step();
		Assert.Equal(0f, Time.timeScale);
		Assert.False(playing.isPlaying);
		// Turning the disabled and hidden sources back on shows that they still play, so the pause
		// did not touch them.
		off.enabled = true;
		hidden.gameObject.SetActive(true);
		Assert.True(off.isPlaying && hidden.isPlaying);
		// These are stopped by hand while paused, so the resume below must not start them.
		off.Stop();
		hidden.Stop();
		lvl.Pause(false);
		Assert.Equal(0.5f, Time.timeScale);
		Assert.True(playing.isPlaying);
		Assert.False(off.isPlaying || hidden.isPlaying || stopped.isPlaying);

		// A source stopped before the second pause is not paused by it, so the second resume
		// leaves it stopped.
		playing.Stop();
		lvl.Pause(true);
		Engine.Step();
		lvl.Pause(false);
		Assert.False(playing.isPlaying);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void PauseRemovesAFinishedNarrationAndShowsTheCursorOnlyForTheMouse(bool pad)
	{
		LevelEnemies lvl = Level();
		// A 1-second narration clip is registered where PlayNarration loads it.
		Resources.Put("Sounds/MessengerTales/tale", new AudioClip("tale", 1f));
		lvl.PlayNarration("tale");
		AudioSource narration = Camera.main.transform.Find("Narration Source").GetComponent<AudioSource>();
		// After two seconds the 1-second narration has finished.
		Engine.Run(2f);
		if (pad) lvl.UsePad();

		Press(KeyCode.Escape);
		Engine.Step();

		// Pausing clears the finished clip from the camera's narration source.
		Assert.Null(narration.clip);
		// With a pad in use the cursor stays hidden. With the mouse it is shown.
		Assert.Equal(!pad, Cursor.visible);
	}

	[Fact]
	public void RestorePlayerControlGivesBackControlBarsAndPauseAndClosesTheWindow()
	{
		LevelEnemies lvl = Level();
		GameObject menu = Instance("pauseMenu");
		// Control, the bars and pausing are taken away, and the window is opened, as a scripted
		// scene would do before handing back.
		lvl.StopControl();
		lvl.DisablePause();
		lvl.OpenMenu();

		menu.GetComponentInChildren<Continue>().RestorePlayerControl();
		Engine.Step();
		Assert.True(lvl.PlayerGObj.GetComponent<PlayerBehaviour>().CanControl);
		Assert.True(lvl.playerBar.activeSelf);
		Assert.False(menu.activeSelf);
		Assert.True(lvl.PauseAvailable);
	}

	[Fact]
	public void GoMainMenuInThePauseMenuLoadsTheMenuScene()
	{
		// A builder is registered for "Main Menu", so loading that scene name makes a menu scene
		// with entry point "Start".
		Engine.Scenes["Main Menu"] = () => Scene.BuildMenu("Level", "Start");
		Level();
		Press(KeyCode.Escape);
		Engine.Step();

		UICamera.Notify(Instance("pauseMenu").GetComponentInChildren<GoMainMenu>().gameObject, "OnClick", null);

		// The load is allowed up to 10 seconds of run time.
		Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "Main Menu", 10f));
		Assert.Equal("Start", PersistentData.pData.entryPoint);
		Engine.Run(2.5f);
		// After 2.5 more seconds, both the time scale and the listener volume must be back at 1.
		// The pause's zero time scale does not carry into the menu.
		Assert.Equal((1f, 1f), (Time.timeScale, AudioListener.volume));
	}

	[Fact]
	public void OptionsInThePauseMenuTakeTheButtonsPlaceEscGoesBackAndThenClosesTheMenu()
	{
		LevelEnemies lvl = Level();
		GameObject menu = Instance("pauseMenu");
		GameObject buttons = menu.transform.Find("Buttons").gameObject;

		UIIntergate options = Options();
		Assert.Equal((true, false), (options.gameObject.activeSelf, buttons.activeSelf));
		// Moving the music slider writes the value into GameConfig at once.
		options.musicScroll.value = 0.2f;
		Assert.Equal(0.2f, GameConfig.Instance.MusicVolume);

		Press(KeyCode.Escape);
		Engine.Step();
		// After two frames, the first Esc has closed only the options, the buttons are back, and
		// the game is still paused.
		Engine.Step();
		Assert.Equal((false, true, true), (options.gameObject.activeSelf, buttons.activeSelf, lvl.IsPaused));
		// A second Esc, with no sub-window open, closes the whole menu and resumes at time scale
		// 1.
		Press(KeyCode.Escape);
		Engine.Step();
		Assert.Equal((false, false, 1f), (menu.activeSelf, lvl.IsPaused, Time.timeScale));
	}

	[Theory]
	[InlineData("pauseMenu", "esc")]
	[InlineData("pauseMenu", "pad")]
	[InlineData("inventory", "esc")]
	[InlineData("inventory", "pad")]
	public void EscOrPadCancelInThePauseMenuOrTheInventoryResumesTheGame(string window, string how)
	{
		LevelEnemies lvl = Level();
		GameObject menu = Instance(window);
		// The pause menu opens on Esc and the inventory opens on I.
		Press(window == "pauseMenu" ? KeyCode.Escape : KeyCode.I);
		Engine.Step();
		Engine.Step();
		Assert.True(menu.activeSelf && lvl.IsPaused);

		if (how == "esc") Press(KeyCode.Escape);
		else Input.SetButton("1", true);
		Engine.Step();
		// The button is released at once so it does not count again on the next frame.
		Input.SetButton("1", false);

		Assert.Equal((false, false, 1f), (menu.activeSelf, lvl.IsPaused, Time.timeScale));
		// One more frame checks that the same input does not open the window again.
		Engine.Step();
		Assert.False(menu.activeSelf);
	}

	/// <summary>A window with a MenuBack whose back button hides it, outside any level.</summary>
	static MenuBack Window()
	{
		GameObject wnd = Scene.Object("Window"), bt = Scene.Object("Back", wnd.transform);
		// The back button turns the window off when it is activated.
		Scene.Add<UIButtonActivate>(bt, b => { b.target = wnd; b.state = false; });
		// MenuBack is given that button, so an Esc it accepts closes the window through it.
		MenuBack back = Scene.Add<MenuBack>(wnd, b => b.backButton = bt);
		Scene.Activate();
		Engine.Step();
		return back;
	}

	[Theory]
	[InlineData("disabled")]
	[InlineData("playing")]
	public void MenuBackIgnoresEscWhileBlockedOrPlaying(string why)
	{
		MenuBack back = Window();
		// A 1-second clip called "show" is added under the window. Playing it through
		// UIPlayAnimation gives the "playing" case.
		Animation anim = Scene.Child<Animation>("Anim", back.transform);
		anim.AddClip(new AnimationClip("show", 1f), "show");
		if (why == "disabled") back.DisableEsc();
		else anim.gameObject.AddComponent<UIPlayAnimation>().Play(true);

		Press(KeyCode.Escape);
		Engine.Step();
		Assert.True(back.gameObject.activeSelf);

		// Esc is turned back on, or the 1-second clip has played out, so the next cancel is
		// accepted.
		if (why == "disabled") back.EnableEsc();
		else Engine.Run(1f);
		// Pad button "1" then closes the window, so the cancel input works once nothing blocks it.
		Input.SetButton("1", true);
		Engine.Step();
		Input.SetButton("1", false);
		Assert.False(back.gameObject.activeSelf);
	}

	/// <summary>
	/// Rows: pad "1" inside a level, pad "7" outside one, and Esc with turnOffThisOnEsc false.
	/// </summary>
	[Theory]
	[InlineData(true, "1", true)]
	[InlineData(false, "7", true)]
	[InlineData(false, "esc", false)]
	public void ExitOnEscTakesPadCancelInOrOutOfALevelAndMayKeepItsWindow(bool inLevel, string button, bool turnOff)
	{
		if (inLevel) Level();
		MenuBack back = Window();
		GameObject sub = Scene.Object("Sub");
		GameObject shown = Scene.Object("Shown");
		shown.AddComponent<UIButtonKeys>();
		shown.SetActive(false);
		// On cancel, ExitOnEsc is set to enable "Shown" and send it "SelectNow". Its UIButtonKeys
		// makes it the hovered object.
		Scene.Add<ExitOnEsc>(sub, e => { e.back = back; e.enableOnClose = e.sendMsgOnClose = shown; e.msg = "SelectNow"; e.turnOffThisOnEsc = turnOff; });
		Scene.Activate();
		Engine.Step();

		if (button == "esc") Press(KeyCode.Escape);
		else Input.SetButton(button, true);
		Engine.Step();

		Assert.True(shown.activeSelf);
		Assert.Same(shown, UICamera.hoveredObject);
		Assert.Equal(!turnOff, sub.activeSelf);
		// The MenuBack window stays open, because the cancel was handled by ExitOnEsc and not by
		// the window's back button.
		Assert.True(back.gameObject.activeSelf);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void AWindowClosedOtherwiseGivesEscBackOnlyWithRestoreEscOnDisable(bool restore)
	{
		MenuBack back = Window();
		GameObject sub = Scene.Object("Sub");
		Scene.Add<ExitOnEsc>(sub, e => { e.back = back; e.restoreEscOnDisable = restore; });
		Scene.Activate();
		Engine.Step();

		// Sub is closed without any Esc. The frame after it lets OnDisable run before the tap.
		sub.SetActive(false);
		Engine.Step();
		Press(KeyCode.Escape);
		Engine.Step();

		// Only with restoreEscOnDisable does MenuBack take Esc again and close its window.
		Assert.Equal(!restore, back.gameObject.activeSelf);
	}

	[Fact]
	public void AButtonClosedBeforeItsInputDelayEndsGivesTheControlBack()
	{
		GameObject menu = Scene.Object("Menu");
		// UIButtonKeys with a 1-second input delay blocks control as soon as it is active.
		Scene.Add<UIButtonKeys>(menu, b => b.disableInputFor = 1f);
		Scene.Activate();
		Engine.Step();
		Assert.True(UICamera.blockControl);

		// The menu closes before the delay ends. After 1.5 seconds the block must have been lifted
		// anyway.
		menu.SetActive(false);
		Engine.Run(1.5f);
		Assert.False(UICamera.blockControl);
	}

	[Fact]
	public void UIToggledComponentsFollowTheToggleWhileEnabled()
	{
		GameObject go = Scene.Object("Toggle");
		MenuBack on = Scene.Child<MenuBack>("On", go.transform), off = Scene.Child<MenuBack>("Off", go.transform);
		// A click enables the components in activate and disables those in deactivate. A second
		// click swaps them back.
		UIToggledComponents tc = Scene.Add<UIToggledComponents>(go, t => { t.activate.Add(on); t.deactivate.Add(off); });
		Scene.Activate();

		UICamera.Notify(go, "OnClick", null);
		Assert.True(on.enabled);
		Assert.False(off.enabled);
		UICamera.Notify(go, "OnClick", null);
		Assert.False(on.enabled);
		Assert.True(off.enabled);
		// With the toggle component disabled, a click changes nothing, so on stays off.
		tc.enabled = false;
		UICamera.Notify(go, "OnClick", null);
		Assert.False(on.enabled);
	}

	[Theory]
	[InlineData("centerOnChild", -3f, 0f)]
	[InlineData("clipped", -3f, 0f)]
	[InlineData("unclipped", 0f, 0f)]
	public void UICenterOnClickSpringsThePanelToTheClickedItem(string kind, float x, float y)
	{
		// The panel starts at the origin and the item sits at (3, 2). In the two springing rows
		// only x follows the item, to -3; y stays 0.
		GameObject panel = Scene.Object("Panel");
		panel.AddComponent<UIScrollView>();
		// Without clipping the panel does not move at all.
		panel.GetComponent<UIPanel>().clipping = kind == "unclipped" ? UIDrawCall.Clipping.None : UIDrawCall.Clipping.SoftClip;
		Transform parent = kind == "centerOnChild" ? Scene.Child<UICenterOnChild>("Grid", panel.transform).transform : panel.transform;
		GameObject item = Scene.Object("Item", parent);
		item.transform.localPosition = new Vector3(3f, 2f, 0f);
		item.AddComponent<UICenterOnClick>();
		Scene.Activate();

		UICamera.Notify(item, "OnClick", null);
		// Three seconds let the spring settle before the position is compared exactly.
		Engine.Run(3f);

		Assert.Equal(new Vector3(x, y, 0f), panel.transform.localPosition);
	}
}
