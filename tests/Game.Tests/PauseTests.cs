// Jobs 26, 29 and 30: the pause menu (keys, pad, Steam overlay; sounds, time, bars), going back to
// the main menu, and the Esc handling of menus (ExitOnEsc, MenuBack) with the NGUI helpers.
using System.Linq;
using Steamworks;
using UnityEngine;
using Xunit;

public class PauseTests : GameTest
{
	static LevelEnemies Level()
	{
		LevelEnemies lvl = Scene.BuildLevel();
		Engine.Step();
		return lvl;
	}

	/// <summary>The (inactive) instance LevelEnemies made of one of its menu prefabs.</summary>
	internal static GameObject Instance(string prefab)
	{
		return Engine.FindObjects(typeof(GameObject), true).Cast<GameObject>().Single(g => g.name == prefab + "(Clone)");
	}

	static AudioSource Sound(string name, bool loop = true)
	{
		AudioSource s = new GameObject(name).AddComponent<AudioSource>();
		s.clip = new AudioClip(name, 3f);
		s.loop = loop;
		s.Play();
		return s;
	}

	static void OpenBy(string how)
	{
		if (how == "esc") Press(KeyCode.Escape);
		else if (how == "pad") Input.SetButton("7", true);
		else Callback<GameOverlayActivated_t>.Post(new GameOverlayActivated_t { m_bActive = 1 });
		Engine.Step();
		Input.SetButton("7", false);
	}

	// ---------------------------------------------------------------- job 26

	[Theory]
	[InlineData("esc")]
	[InlineData("pad")]
	[InlineData("overlay")]
	public void PausingStopsTimeAndSoundsButMusicShowsTheMenuAndContinueResumesAll(string how)
	{
		LevelEnemies lvl = Level();
		GameObject menu = Instance("pauseMenu");
		Continue cont = Scene.Child<Continue>("Continue", Scene.Object("Buttons", menu.transform).transform);
		AudioSource music = MusicHandler.GetMusicHandler().GetComponent<AudioSource>();
		music.clip = new AudioClip("theme", 60f);
		music.Play();
		AudioSource fire = Sound("fire", false);
		GameObject hud = lvl.playerBar.transform.parent.gameObject;
		Engine.Run(1f);

		OpenBy(how);
		Assert.True(lvl.IsPaused);
		Assert.Equal(0f, Time.timeScale);
		Assert.True(menu.activeSelf);
		Assert.False(hud.activeSelf);
		Assert.False(fire.isPlaying);
		Assert.True(music.isPlaying);
		Assert.True(Cursor.visible);

		Engine.Run(5f);
		cont.DestroyWindow();
		Assert.False(lvl.IsPaused);
		Assert.Equal(1f, Time.timeScale);
		Assert.False(menu.activeSelf);
		Assert.True(hud.activeSelf);
		Assert.True(fire.isPlaying);
		Engine.Run(2.2f);
		Assert.False(fire.isPlaying);
		Assert.Single(fire.m_Played);
		Assert.Empty(Engine.Errors);
	}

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
		Engine.Step();

		Assert.False(menu.activeSelf);
		Assert.Equal(state == "paused", lvl.IsPaused);
	}

	[Fact]
	public void OnlyOneMenuOpensPerFramePauseFirst()
	{
		LevelEnemies lvl = Level();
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
		AudioSource playing = Sound("playing"), off = Sound("off"), hidden = Sound("hidden"), stopped = Sound("stopped");
		off.enabled = false;
		hidden.gameObject.SetActive(false);
		stopped.Stop();
		lvl.SetTimeScale(0.5f);

		lvl.Pause(true);
		Engine.Step();
		Assert.Equal(0f, Time.timeScale);
		Assert.False(playing.isPlaying);
		off.enabled = true;
		hidden.gameObject.SetActive(true);
		Assert.True(off.isPlaying && hidden.isPlaying);
		off.Stop();
		hidden.Stop();
		lvl.Pause(false);
		Assert.Equal(0.5f, Time.timeScale);
		Assert.True(playing.isPlaying);
		Assert.False(off.isPlaying || hidden.isPlaying || stopped.isPlaying);

		playing.Stop();
		lvl.Pause(true);
		Engine.Step();
		lvl.Pause(false);
		Assert.False(playing.isPlaying);
		Assert.Empty(Engine.Errors);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void PauseRemovesAFinishedNarrationAndShowsTheCursorOnlyForTheMouse(bool pad)
	{
		LevelEnemies lvl = Level();
		Resources.Put("Sounds/MessengerTales/tale", new AudioClip("tale", 1f));
		lvl.PlayNarration("tale");
		AudioSource narration = Camera.main.transform.Find("Narration Source").GetComponent<AudioSource>();
		Engine.Run(2f);
		if (pad) lvl.UsePad();

		Press(KeyCode.Escape);
		Engine.Step();

		Assert.Null(narration.clip);
		Assert.Equal(!pad, Cursor.visible);
	}

	/// <summary>A cinema bar of the interface: its Animation two levels under the panel it shows.</summary>
	static Animation CutsceneBar(string side)
	{
		Animation bar = new GameObject("Bar").AddComponent<Animation>();
		bar.transform.parent = new GameObject("Slide").transform;
		bar.transform.parent.parent = new GameObject("Bar " + side).transform;
		foreach (string clip in new[] { "barras cutscene " + side, "barras cutscene " + side + " reverse" })
			bar.AddClip(new AnimationClip(clip, 0.5f), clip);
		return bar;
	}

	[Fact]
	public void RestorePlayerControlGivesBackControlBarsAndPauseAndClosesTheWindow()
	{
		LevelEnemies lvl = Level();
		GameObject menu = Instance("pauseMenu");
		Continue cont = Scene.Child<Continue>("Continue", menu.transform);
		TextManager txt = TextManager.FindTextManager();
		txt.inferiorCutsceneBar = CutsceneBar("inferior");
		txt.superiorCutsceneBar = CutsceneBar("superior");
		lvl.StopControl();
		lvl.DisablePause();
		lvl.OpenMenu();

		cont.RestorePlayerControl();
		Engine.Step();
		Assert.True(lvl.PlayerGObj.GetComponent<PlayerBehaviour>().CanControl);
		Assert.True(lvl.playerBar.activeSelf);
		Assert.False(menu.activeSelf);
		Assert.True(lvl.PauseAvailable);
		Assert.Empty(Engine.Errors);
	}

	// ---------------------------------------------------------------- job 29

	[Fact]
	public void GoMainMenuInThePauseMenuLoadsTheMenuScene()
	{
		LevelEnemies lvl = Level();
		lvl.goMainMenu = Scene.Add<ChangeScene>(new GameObject("GoMainMenu"), c => { c.nextLevel = "Main Menu"; c.save = false; });
		GameObject bt = Scene.Object("MainMenu", Instance("pauseMenu").transform);
		bt.AddComponent<GoMainMenu>();
		Press(KeyCode.Escape);
		Engine.Step();

		UICamera.Notify(bt, "OnClick", null);

		Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "Main Menu", 10f));
		Assert.Empty(Engine.Errors);
	}
}
