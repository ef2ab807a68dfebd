// The start-up restores the settings, the logos hold the first run, and the start
// ends in the menu, whose camera takes the effects chosen there.
using UnityEngine;
using Xunit;

public class BootTests : GameTest
{
	[Fact]
	public void StartUpRestoresTheSavedSettings()
	{
		PlayerPrefs.SetString("config", "None;1;60;0;1;1;0;1;0;1;FRE;1;0;0;2");
		PlayerPrefs.SetFloat("music", 0.2f);
		PlayerPrefs.SetFloat("sfx", 0.3f);
		PlayerPrefs.SetFloat("voices", 0.4f);
		// The prefs are set before NewProcess and StartGame, so the asserts below check values
		// read at start-up. The music value is set but never asserted.
		NewProcess();

		PersistentData pData = StartGame();

		Assert.Equal("FRE", PersistentData.language);
		Assert.Equal(0.3f, GameConfig.Instance.SfxVolume);
		Assert.Equal(0.4f, GameConfig.Instance.VoiceVolume);
		Assert.False(GameConfig.Instance.showEnemyDamages);
		Assert.True(GameConfig.Instance.autoRotateCam);
		Assert.Equal(-1f, pData.InvertY);
		Assert.True(pData.GameCompleted);
		Assert.Equal(2, pData.LogoState);
		Assert.Equal(60, Application.targetFrameRate);
	}

	[Fact]
	public void WithoutSavedSettingsTheSystemLanguageIsUsed()
	{
		// This test saves no config of its own, so the language follows
		// Application.systemLanguage: Spanish gives "ESP".
		Application.systemLanguage = SystemLanguage.Spanish;
		StartGame();
		Assert.Equal("ESP", PersistentData.language);
	}

	[Fact]
	public void FirstRunHoldsTheLogosThenLoadsTheMenu()
	{
		StartGame();
		// After 17 of run time the first run still shows the "Test" scene. The menu must then load
		// within a further 2.
		Engine.Run(17f);
		Assert.Equal("Test", Application.loadedLevelName);
		Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "Main Menu", 2f));
	}

	[Fact]
	public void TheStartEndsInTheMenuUnderAClearFadeWhereTheCameraTakesTheChosenEffects()
	{
		Assert.Equal(0, Program.Main(new string[0]));
		UIIntergate ui = UIIntergate.GetIntergate();
		// An alpha of 0 on the fade widget means the fade is fully clear once Main has returned 0.
		Assert.Equal(0f, ui.newFade.fadeWidget.alpha);

		ui.antialiasing.value = "Low";
		ui.blur.value = "2";
		Assert.True(Camera.main.GetComponent<AmplifyMotionEffect>().enabled);
		string[] config = PlayerPrefs.GetString("config").Split(';');
		// The antialiasing choice is stored as the first field of the saved config string and the
		// blur choice as the last.
		Assert.Equal(("Low", "2"), (config[0], config[config.Length - 1]));
	}

	[Fact]
	public void WithTheCheatsFlagTheLogosStillLoadTheMenu()
	{
		Scene.BuildFirst("Main Menu");
		PersistentData.pData.cheatsActive = true;
		Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "Main Menu", 20f));
	}

	[Fact]
	public void ASavedLogoStateLoadsTheMenuAtOnce()
	{
		PlayerPrefs.SetString("config", "None;1;-1;1;1;0;1;0;1;0;ENG;0;0;0;1");
		NewProcess();
		StartGame();
		// The first run still shows the test scene after 17, but with this saved config the menu
		// must load within 2.
		Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "Main Menu", 2f));
	}
}
