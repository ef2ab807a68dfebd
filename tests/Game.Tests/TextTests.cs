// Translation, localised labels, talk portraits, the level title, the start-of-level fade.
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Tests of translation through the static language tables, localised labels and fonts, talk
/// portraits, the level title and the fade at the start of a level.
/// </summary>
public class TextTests : GameTest
{
	/// <summary>Scene.BuildLevel's level and its TextManager, the left portrait pool holding leftModel.</summary>
	internal static TextManager TalkLevel(GameObject leftModel = null)
	{
		// When leftModel is given, it becomes the only model of the first conversation pool, at
		// scale 1. Otherwise that pool is emptied.
		return Scene.BuildLevel(setup: l => l.conversationModels[0].allModels = leftModel == null ? new ConversationModel[0]
			: new[] { new ConversationModel { model = leftModel, localScale = Vector3.one } }).GetComponent<TextManager>();
	}

	// ------------------------------------------------------------------ 84

	static string[] Table(string tag)
	{
		// Each key in stringCode is prefixed with tag at the same index, so the result shows which
		// table answered. For example, Table("en:") maps Ergo to en:Ergo.
		return AllTexts.stringCode.Select(k => tag + k).ToArray();
	}

	/// <summary>
	/// KOR and CHI get no table here and are expected to fall back to the English one.
	/// </summary>
	[Theory]
	[InlineData("ESP", "es:")]
	[InlineData("ENG", "en:")]
	[InlineData("FRE", "fr:")]
	[InlineData("KOR", "en:")]
	[InlineData("CHI", "en:")]
	public void EachLanguageReadsItsTableOrEnglishAndDetranslateGoesBack(string lang, string tag)
	{
		TextsEng.eng = Table("en:");
		TextsFre.fre = Table("fr:");
		TextsEsp.esp = Table("es:");
		TextManager txt = TalkLevel();
		// The language is set after the level is built, and the translations below are still
		// expected to follow it.
		PersistentData.language = lang;

		Assert.Equal(tag + "Ergo", TextManager.Translate("Ergo"));
		Assert.Equal(tag + "Nameless", TextManager.Translate("Nameless"));
		Assert.Equal("Ergo", txt.Detranslate(tag + "Ergo"));
	}

	[Fact]
	public void TokensAreExpandedEverywhereInTheText()
	{
		int i = System.Array.IndexOf(AllTexts.stringCode, "Bearer");
		// All other entries are bare keys. Only Bearer's entry carries tokens.
		TextsEng.eng = Table("");
		TextsEng.eng[i] = "[MemoriesLeft:25] of [ItemNum:3], [ItemNum:4] and [MemoriesLeft:10]";
		TalkLevel();
		PersistentData pData = PersistentData.pData;
		pData.allGear[3].amount = 2;
		pData.allGear[4].amount = 7;
		pData.Switchs.Active(E_PSwitchs.MESSENGER_ERIOL2);
		pData.Switchs.Active(E_PSwitchs.MESSENGER_NASCAL1);

		// Each [ItemNum:i] becomes gear i's amount (2 and 7). Each [MemoriesLeft:n] comes out as n
		// minus 2 (25 becomes 23 and 10 becomes 8), with the two switches turned on above.
		Assert.Equal("23 of 2, 7 and 8", TextManager.Translate("Bearer"));
	}

	[Fact]
	public void UnknownKeysAndTextsAreAnsweredAsNotFound()
	{
		TextManager txt = TalkLevel();

		Assert.Equal("Text with code nokey not found!", TextManager.Translate("nokey"));
		// A null key gives an empty string rather than the not-found message.
		Assert.Equal("", TextManager.Translate(null));
		Assert.Equal("Code of text 'no text' not found", txt.Detranslate("no text"));
	}

	// ------------------------------------------------------------------ 85

	[Fact]
	public void LabelsShowTheLanguageWhenEnabled()
	{
		TextsEng.eng = Table("en:");
		TalkLevel();
		PersistentData.language = "KOR";
		GameObject panel = Scene.Object("Panel");
		UIFont def = new GameObject("def").AddComponent<UIFont>(), kor = new GameObject("kor").AddComponent<UIFont>();
		UILabel label = new GameObject("label").AddComponent<UILabel>();
		label.transform.parent = panel.transform;
		label.bitmapFont = def;
		// Under KOR the label reads the English table. It is expected to take the Korean font and
		// chineseSize 30.
		Scene.Add<UITranslate>(label.gameObject, u => { u.key = "Ergo"; u.koreanFont = kor; u.chineseSize = 30; });
		UILabel other = Scene.Object("other", panel.transform).AddComponent<UILabel>();
		other.text = "Ergo";
		Scene.Add<TextByLanguage>(other.gameObject, b => b.koreanText = "korean");
		Scene.Activate();

		Assert.Equal(("en:Ergo", kor, 30, "korean"), (label.text, label.bitmapFont, label.fontSize, other.text));
		PersistentData.language = "ESP";
		// The panel is switched off and on so the components run their enable again under ESP.
		// This is expected to restore the default font and size 16.
		panel.SetActive(false);
		panel.SetActive(true);
		Assert.Equal(("Ergo", def, 16, "Ergo"), (label.text, label.bitmapFont, label.fontSize, other.text));
	}

	[Fact]
	public void ChangingLanguageRenamesTheEnemyBarsAndTheBoss()
	{
		TextsEsp.esp = Table("es:");
		TextManager txt = TalkLevel();
		GameObject go = Scene.Object("enemy");
		// The enemy is placed 30 ahead. addToEnemiesOnStart registers it, and the half second
		// below gives its minibar time to appear.
		go.transform.position = new Vector3(0f, 0f, 30f);
		go.AddComponent<CharacterController>();
		EnemyAttributes enemy = Scene.Add<EnemyAttributes>(go, e => e.name = "Red Lady");
		Scene.Add<GenericIA>(go, ia => ia.addToEnemiesOnStart = true);
		Scene.Activate();
		PersistentData.language = "ENG";
		BarManager.Instance.setBossHP(1f, "Nameless");
		Engine.Run(0.5f);
		Assert.Equal("Red Lady", enemy.minibarRef.nameLabel.text);

		PersistentData.language = "ESP";
		// ChangeLanguage is called after the language is set. Both the enemy's minibar and the
		// boss label are then expected in Spanish.
		txt.ChangeLanguage();
		Assert.Equal(("es:Red Lady", "es:Nameless"), (enemy.minibarRef.nameLabel.text, BarManager.Instance.bossNameLabel.text));
	}

	/// <summary>
	/// font is the index of the expected popup font, and -1 keeps fonts[4]. Size 20 is expected
	/// except under FRE, which has no override, and JAP, whose chineseSize is 0 here. Both of those
	/// leave 16.
	/// </summary>
	[Theory]
	[InlineData("CHI", 0, "c")]
	[InlineData("TCH", 1, "t")]
	[InlineData("KOR", 2, "k")]
	[InlineData("JAP", 3, "j")]
	[InlineData("FRE", -1, "default")]
	public void EachLanguageHasItsFontAndOverride(string lang, int font, string text)
	{
		PersistentData.language = lang;
		UIFont[] fonts = Enumerable.Range(0, 5).Select(i => new GameObject("f" + i).AddComponent<UIFont>()).ToArray();
		GameObject go = Scene.Object("widgets");
		UIPopupList popup = go.AddComponent<UIPopupList>();
		popup.bitmapFont = fonts[4];
		UILabel label = go.AddComponent<UILabel>();
		label.text = "default";
		Scene.Add<UITranslate>(go, u =>
		{
			u.popup = popup; u.key = "Ergo"; u.chineseSize = lang == "JAP" ? 0 : 20;
			u.chineseFont = fonts[0]; u.traditionalChineseFont = fonts[1]; u.koreanFont = fonts[2]; u.japaneseFont = fonts[3];
		});
		Scene.Add<TextByLanguage>(go, b => { b.chinesseText = "c"; b.traditionalChinesseText = "t"; b.koreanText = "k"; b.japaneseText = "j"; });
		Scene.Activate();

		Assert.Same(fonts[font < 0 ? 4 : font], popup.bitmapFont);
		Assert.Equal(font < 0 || lang == "JAP" ? 16 : 20, popup.fontSize);
		Assert.Equal(text, label.text);
	}

	// ------------------------------------------------------------------ 88

	/// <summary>A portrait prefab: an animated root with a fading mesh under it.</summary>
	internal static GameObject Portrait(bool fades = true)
	{
		GameObject p = Scene.Prefab("Portrait");
		p.AddComponent<Animator>();
		GameObject mesh = new GameObject("mesh");
		mesh.transform.parent = p.transform;
		mesh.AddComponent<MeshRenderer>();
		// With fades false, the mesh gets no TransparentFader.
		if (fades) mesh.AddComponent<TransparentFader>();
		return p;
	}

	[Fact]
	public void PortraitsAreMadeThenHiddenAndShown()
	{
		TextManager txt = TalkLevel(Portrait());
		// Single also asserts that the pool made exactly one instance.
		GameObject model = txt.leftModels.GetInstancedModels().Single();
		Assert.Equal(("Portrait", txt.leftModels.transform), (model.name, model.transform.parent));

		txt.DisableModel("Portrait", true);
		// The portrait is allowed 0.6 s to fade out before its inactive state is checked, and 0.6
		// s again to fade in.
		Engine.Run(0.6f);
		Assert.False(model.activeSelf);

		txt.EnableModel("Portrait", true, "Talk");
		Engine.Run(0.6f);
		Assert.True(model.activeSelf);
		Assert.True(model.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Talk"));
		Assert.True(model.GetComponentInChildren<Renderer>().material.GetFloat("_Fader") >= 1f);
	}

	[Theory]
	[InlineData("None", false, AAMode.FXAA1PresetA)]
	[InlineData("Low", true, AAMode.FXAA2)]
	public void PortraitsFollowTheSettingsAndMatchByPartOfTheName(string aa, bool aaOn, AAMode mode)
	{
		TextManager txt = TalkLevel(Portrait(false));
		PersistentData.pData.SetAntialiasing(aa);
		GameObject model = txt.leftModels.GetInstancedModels().Single();
		// "Port" and "trait" match by part of the name, while "Nobody" matches nothing and must
		// leave the portrait as it was.
		txt.DisableModel("Port", true);
		Assert.False(model.activeSelf);
		txt.EnableModel("trait", true, null);
		txt.EnableModel("Nobody", false, "Talk");

		// The antialiasing component sits two levels above the left pool's transform.
		AntialiasingAsPostEffect fx = txt.leftModels.transform.parent.parent.GetComponent<AntialiasingAsPostEffect>();
		Assert.Equal((true, aaOn, mode), (model.activeSelf, fx.enabled, fx.mode));
		txt.DisableAllModels();
		Assert.Equal((false, false), (model.activeSelf, fx.enabled));
	}

	[Fact]
	public void DeletedPortraitsSpareTheExcludedAndComeBackOnBothSides()
	{
		TextManager txt = TalkLevel(Portrait());
		txt.rightModels.allModels = new[] { new ConversationModel { model = Scene.Prefab("Other") } };
		ConversationModelsPool[] pools = { txt.leftModels, txt.rightModels };
		GameObject[] prefabs = pools.Select(p => p.allModels[0].model).ToArray();
		LevelEnemies.Instance.DeleteTalkModels(true, new[] { "Portrait" });
		LevelEnemies.Instance.DeleteTalkModels(false, new[] { "Portrait" });
		// After both calls, the left pool keeps its Portrait prefab and the right pool's Other
		// prefab is cleared.
		Assert.Equal(new[] { prefabs[0], null }, pools.Select(p => p.allModels[0].model));
		LevelEnemies.Instance.DeleteTalkModels(true, new string[0]);
		// Deleting with no exclusions and then reloading is expected to bring back both pools'
		// prefabs.
		LevelEnemies.Instance.LoadPrefabModels();
		Assert.Equal(prefabs, pools.Select(p => p.allModels[0].model));
	}

	// ------------------------------------------------------------------ 90

	[Fact]
	public void TheLevelTitleShowsWhileItsAnimationPlays()
	{
		NewProcess("Hall Arcane");
		TextsEng.eng = Table("en:");
		LevelEnemies lvl = Scene.BuildLevel(setup: l => l.levelName = "hall arcane");

		// RunUntil returns whether the title appeared within 3 s.
		Assert.True(Engine.RunUntil(() => lvl.levelTitle.gameObject.activeSelf, 3f));
		lvl.levelTitle.Enter("Level Name Animation", 3f);
		Engine.Run(1f);
		// The subtitle is the key "title" followed by the level name, looked up in the English
		// table.
		Assert.Equal(("en:hall arcane", "en:titlehall arcane", true), (lvl.titleLabel.text, lvl.subtitleLabel.text, lvl.levelTitle.gameObject.activeSelf));
		lvl.levelTitle.Enter("Done", 1f);
		Engine.Run(0.1f);
		Assert.False(lvl.levelTitle.gameObject.activeSelf);
	}

	[Theory]
	[InlineData(2, false, true)]
	[InlineData(1, false, false)]
	[InlineData(3, true, false)]
	public void TheTitleWaitsForItsSwitchAndForControl(int value, bool noControl, bool shown)
	{
		LevelEnemies lvl = Scene.BuildLevel(setup: l =>
		{
			l.showTitleSwitch = E_PSwitchs.MESSENGER_NASCAL1;
			l.switchStateNeeded = 2;
		});
		PersistentData.pData.Switchs.SetValue(E_PSwitchs.MESSENGER_NASCAL1, value);
		if (noControl) lvl.StopControl();

		Assert.Equal(shown, Engine.RunUntil(() => lvl.levelTitle.gameObject.activeSelf, 3f));
	}

	// ------------------------------------------------------------------ 91

	/// <summary>The level, its StartFadeCamera holding the camera at a look point and sending
	/// TurnOff to receiver at the end.</summary>
	static StartFadeCamera StartFade(GameObject receiver, E_PSwitchs fadeIfActive = E_PSwitchs.PS_NULL)
	{
		// GUI.color is static, and the overlay test below sets it to clear, so each start is from
		// opaque white.
		GUI.color = Color.white;
		Scene.Add<TurnOffReceiver>(receiver);
		GameObject look = Scene.Object("CamLook");
		look.transform.position = new Vector3(5f, 5f, 5f);
		Scene.BuildLevel();
		// The fade component is looked up after the build, because the level supplies it.
		StartFadeCamera fade = Object.FindObjectOfType<StartFadeCamera>();
		fade.refCamLook = look;
		fade.msgOnFinish = new[] { "TurnOff" };
		fade.targetMsg = new[] { receiver };
		fade.fadeIfActive = fadeIfActive;
		return fade;
	}

	[Fact]
	public void TheLevelStartsMutedHeldAndBlackThenFadesIn()
	{
		GameObject door = Scene.Object("door");
		StartFadeCamera fade = StartFade(door);
		LevelEnemies lvl = LevelEnemies.Instance;
		Assert.Equal(0f, AudioListener.volume);

		Engine.Run(0.5f);
		Assert.Equal(new Vector3(5f, 5f, 5f), Camera.main.transform.position);
		Assert.Equal((1f, false, true), (GUI.color.a, lvl.PauseAvailable, door.activeSelf));
		Engine.Run(1f);
		// Halfway through the fade, at 1.5 s, both volume and overlay alpha are expected near 0.5.
		Assert.InRange(AudioListener.volume, 0.45f, 0.55f);
		Assert.InRange(GUI.color.a, 0.45f, 0.55f);
		Engine.Run(0.6f);
		// Casting fade to bool is false once Unity has destroyed the component.
		Assert.Equal((1f, true, false, false), (AudioListener.volume, lvl.PauseAvailable, door.activeSelf, (bool)fade));
	}

	[Theory]
	[InlineData(false, false)]
	[InlineData(true, true)]
	public void TheOverlayNeedsItsSwitchAndPauseWaitsForACutscene(bool switchOn, bool inCutscene)
	{
		GameObject door = Scene.Object("door");
		StartFade(door, E_PSwitchs.MESSENGER_NASCAL1);
		TextManager txt = TextManager.Instance;
		PersistentData.pData.Switchs.Active(E_PSwitchs.MESSENGER_NASCAL1, switchOn);
		txt.isInCutscene = inCutscene;
		// The overlay starts fully clear, so any opacity after 0.5 s must come from the fade,
		// which runs only when its switch is on.
		GUI.color = new Color(0f, 0f, 0f, 0f);

		Engine.Run(0.5f);
		Assert.Equal(switchOn ? 1f : 0f, GUI.color.a);
		Engine.Run(1.6f);
		Assert.Equal((!inCutscene, false), (txt.GetComponent<LevelEnemies>().PauseAvailable, door.activeSelf));
	}
}
