// Jobs 84, 85, 88, 91: translation, localised labels, talk portraits, the start-of-level fade.
using System.Linq;
using UnityEngine;
using Xunit;

public class TextTests : GameTest
{
	/// <summary>The text GUI a level holds: TextManager with its widgets (each under a group object
	/// two levels up, as its code expects), the HUD and the portrait pools, on the LevelEnemies
	/// object, in menu mode.</summary>
	internal static TextManager TalkScene(GameObject leftModel = null)
	{
		Scene.Add<PersistentData>(Scene.Object("PersistentData"), GameData.Fill);
		GameObject main = Scene.Object("Main Camera");
		main.tag = "MainCamera";
		main.AddComponent<Camera>();
		Transform gui = Scene.GuiCamera();
		HudScene(gui);
		GameObject le = Scene.Object("LevelEnemies");
		Scene.Add<LevelEnemies>(le, l =>
		{
			l.isMenu = true;
			l.pauseMenu = Scene.Prefab("pauseMenu");
			l.inventory = Scene.Prefab("inventory");
			l.baseCamera = gui;
		});
		return Scene.Add<TextManager>(le, t => FillTextGui(t, gui, leftModel));
	}

	internal static BarManager HudScene(Transform gui)
	{
		return Scene.Add<BarManager>(Scene.Object("HUD", gui).gameObject, b =>
		{
			b.hpBar = W<UISprite>(gui, "Bars", "hp");
			b.kiBar = W<UISprite>(gui, "Bars", "ki");
			b.zeonBar = W<UISprite>(gui, "Bars", "zeon");
			b.bossBar = Group(gui, "Boss", false);
			b.bossNameLabel = W<UILabel>(gui, "Boss", "bossName");
			b.bossHPBar = W<UISprite>(gui, "Boss", "bossHP");
			b.comboBar = Group(gui, "Combo", false);
		});
	}

	internal static void FillTextGui(TextManager t, Transform gui, GameObject leftModel)
	{
		t.title = W<UILabel>(gui, "Talk", "title");
		t.titleRight = W<UILabel>(gui, "Talk", "titleRight");
		t.text = W<UILabel>(gui, "Talk", "text");
		t.biggerText = W<UILabel>(gui, "Talk", "biggerText");
		t.talkBackground = W<UISprite>(gui, "TalkBackground", "talkBackground");
		t.backgroundTexture = Scene.Object("backgroundTexture", gui).AddComponent<UITexture>();
		t.cutsceneFade = W<UITexture>(gui, "Fade", "cutsceneFade");
		t.inferiorCutsceneBar = Bar(gui, "inferior");
		t.superiorCutsceneBar = Bar(gui, "superior");
		t.tutorialText = W<UILabel>(gui, "Tutorial", "tutorial");
		t.interactText = W<UILabel>(gui, "Interact", "interact");
		t.nextText = W<UISprite>(gui, "Talk", "next");
		t.skip = Group(gui, "Skip", false);
		t.souls = W<UILabel>(gui, "Souls", "souls");
		t.exp = W<UILabel>(gui, "Exp", "exp");
		t.dmgNum = W<UILabel>(gui, "Damage", "dmgNum");
		t.unasignedPoints = Group(gui, "UnasignedPoints", false);
		t.levelUp = Group(gui, "LevelUp", false);
		t.guiCam = gui.GetComponent<Camera>();
		GameObject narration = Group(gui, "Narration", false);
		t.memoryReader = Scene.Add<MemoryReader>(Scene.Object("MemoryReader", narration.transform), m =>
		{
			m.titleMemory = Scene.Object("title", m.transform).AddComponent<UILabel>();
			m.contentMemory = Scene.Object("content", m.transform).AddComponent<UILabel>();
			m.scroll = Scene.Object("scroll", m.transform).AddComponent<UIScrollBar>();
		});
		t.optionParent = Group(gui, "Options", false);
		t.optionBack = t.optionParent.AddComponent<MenuBack>();
		t.questionLabels = Enumerable.Range(0, 6).Select(i => W<UILabel>(gui, "Options", "q" + i)).ToArray();
		t.decisionParent = Group(gui, "Decisions", false);
		t.decisionBack = t.decisionParent.AddComponent<MenuBack>();
		t.decisionLabels = Enumerable.Range(0, 2).Select(i => W<UILabel>(gui, "Decisions", "d" + i)).ToArray();
		Transform cam = Scene.Object("Models", Scene.Object("ModelsCamera", gui).transform).transform;
		cam.parent.gameObject.AddComponent<AntialiasingAsPostEffect>();
		t.leftModels = Pool(cam, "Left", leftModel);
		t.rightModels = Pool(cam, "Right", null);
	}

	static ConversationModelsPool Pool(Transform cam, string name, GameObject model)
	{
		return Scene.Add<ConversationModelsPool>(Scene.Object(name, cam), p => p.allModels = model == null ? new ConversationModel[0]
			: new[] { new ConversationModel { model = model, localScale = Vector3.one } });
	}

	/// <summary>An object under the GUI, made once by name (inactive when asked).</summary>
	internal static GameObject Group(Transform gui, string name, bool active = true)
	{
		Transform g = gui.Find(name);
		if (g == null)
		{
			g = Scene.Object(name, gui).transform;
			g.gameObject.SetActive(active);
		}
		return g.gameObject;
	}

	/// <summary>A widget two levels under its group: group / its own button or anchor / widget.</summary>
	internal static T W<T>(Transform gui, string group, string name) where T : Component
	{
		Transform anchor = Scene.Object(name + " anchor", Group(gui, group).transform).transform;
		return Scene.Object(name, anchor).AddComponent<T>();
	}

	static Animation Bar(Transform gui, string side)
	{
		Animation a = W<Animation>(gui, side + "Bar", side);
		Group(gui, side + "Bar").SetActive(false);
		a.AddClip(new AnimationClip("barras cutscene " + side, 0.5f), "barras cutscene " + side);
		a.AddClip(new AnimationClip("barras cutscene " + side + " reverse", 0.5f), "barras cutscene " + side + " reverse");
		a.clip = null;
		return a;
	}

	// ------------------------------------------------------------------ 84

	static string[] Table(string tag)
	{
		return AllTexts.stringCode.Select(k => tag + k).ToArray();
	}

	[Fact]
	public void TranslateReadsTheCurrentLanguageAndDetranslateGoesBack()
	{
		TextsEsp.esp = Table("es:");
		TextManager txt = TalkScene();
		Scene.Activate();
		PersistentData.language = "ESP";

		Assert.Equal("es:Red Lady", TextManager.Translate("Red Lady"));
		Assert.Equal("Red Lady", txt.Detranslate("es:Red Lady"));
	}

	[Theory]
	[InlineData("ENG", "en:")]
	[InlineData("FRE", "fr:")]
	[InlineData("KOR", "en:")]
	[InlineData("CHI", "en:")]
	public void OtherLanguagesReadTheirTableOrEnglish(string lang, string tag)
	{
		TextsEng.eng = Table("en:");
		TextsFre.fre = Table("fr:");
		TextsEsp.esp = Table("es:");
		PersistentData.language = lang;

		Assert.Equal(tag + "Ergo", TextManager.Translate("Ergo"));
		Assert.Equal(tag + "Nameless", TextManager.Translate("Nameless"));
	}

	[Fact]
	public void TokensAreExpandedEverywhereInTheText()
	{
		int i = System.Array.IndexOf(AllTexts.stringCode, "Bearer");
		TextsEng.eng = Table("");
		TextsEng.eng[i] = "[MemoriesLeft:25] of [ItemNum:3], [ItemNum:4] and [MemoriesLeft:10]";
		TalkScene();
		Scene.Activate();
		PersistentData pData = PersistentData.pData;
		pData.allGear[3].amount = 2;
		pData.allGear[4].amount = 7;
		pData.Switchs.Active(E_PSwitchs.MESSENGER_ERIOL2);
		pData.Switchs.Active(E_PSwitchs.MESSENGER_NASCAL1);

		Assert.Equal("23 of 2, 7 and 8", TextManager.Translate("Bearer"));
	}

	[Fact]
	public void UnknownKeysAndTextsAreAnsweredAsNotFound()
	{
		TextManager txt = TalkScene();
		Scene.Activate();

		Assert.Equal("Text with code nokey not found!", TextManager.Translate("nokey"));
		Assert.Equal("", TextManager.Translate(null));
		Assert.Equal("Code of text 'no text' not found", txt.Detranslate("no text"));
	}

	// ------------------------------------------------------------------ 85

	[Fact]
	public void LabelsShowTheLanguageWhenEnabled()
	{
		TextsEng.eng = Table("en:");
		TalkScene();
		Scene.Activate();
		PersistentData.language = "KOR";
		GameObject panel = Scene.Object("Panel");
		UIFont def = new GameObject("def").AddComponent<UIFont>(), kor = new GameObject("kor").AddComponent<UIFont>();
		UILabel label = new GameObject("label").AddComponent<UILabel>();
		label.transform.parent = panel.transform;
		label.bitmapFont = def;
		Scene.Add<UITranslate>(label.gameObject, u => { u.key = "Ergo"; u.koreanFont = kor; u.chineseSize = 30; });
		UILabel other = Scene.Object("other", panel.transform).AddComponent<UILabel>();
		other.text = "Ergo";
		Scene.Add<TextByLanguage>(other.gameObject, b => b.koreanText = "korean");
		Scene.Activate();

		Assert.Equal(("en:Ergo", kor, 30, "korean"), (label.text, label.bitmapFont, label.fontSize, other.text));
		PersistentData.language = "ESP";
		panel.SetActive(false);
		panel.SetActive(true);
		Assert.Equal(("Ergo", def, 16, "Ergo"), (label.text, label.bitmapFont, label.fontSize, other.text));
	}

	[Fact]
	public void ChangingLanguageRenamesTheEnemyBarsAndTheBoss()
	{
		TextsEsp.esp = Table("es:");
		TextManager txt = TalkScene();
		LevelEnemies lvl = txt.GetComponent<LevelEnemies>();
		lvl.minibarPrefab = Scene.Prefab("minibar");
		Scene.Add<BarInfo>(lvl.minibarPrefab, b =>
		{
			b.hpBar = Scene.Object("hp", b.transform).AddComponent<UISprite>();
			b.nameLabel = Scene.Object("name", b.transform).AddComponent<UILabel>();
		});
		Scene.Activate();
		PersistentData.language = "ENG";
		EnemyAttributes enemy = Scene.Add<EnemyAttributes>(new GameObject("enemy"), e => e.name = "Red Lady");
		lvl.AddEnemy(enemy.gameObject);
		BarManager.Instance.setBossHP(1f, "Nameless");
		Engine.Step();
		Assert.Equal("Red Lady", enemy.minibarRef.nameLabel.text);

		PersistentData.language = "ESP";
		txt.ChangeLanguage();
		Assert.Equal(("es:Red Lady", "es:Nameless"), (enemy.minibarRef.nameLabel.text, BarManager.Instance.bossNameLabel.text));
		Assert.Empty(Engine.Errors);
	}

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
	static GameObject Portrait(bool fades = true)
	{
		GameObject p = Scene.Prefab("Portrait");
		p.AddComponent<Animator>();
		GameObject mesh = new GameObject("mesh");
		mesh.transform.parent = p.transform;
		mesh.AddComponent<MeshRenderer>();
		if (fades) mesh.AddComponent<TransparentFader>();
		return p;
	}

	[Fact]
	public void PortraitsAreMadeThenHiddenAndShown()
	{
		TextManager txt = TalkScene(Portrait());
		Scene.Activate();
		GameObject model = txt.leftModels.GetInstancedModels().Single();
		Assert.Equal(("Portrait", txt.leftModels.transform), (model.name, model.transform.parent));

		txt.DisableModel("Portrait", true);
		Engine.Run(0.6f);
		Assert.False(model.activeSelf);

		txt.EnableModel("Portrait", true, "Talk");
		Engine.Run(0.6f);
		Assert.True(model.activeSelf);
		Assert.True(model.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Talk"));
		Assert.True(model.GetComponentInChildren<Renderer>().material.GetFloat("_Fader") >= 1f);
		Assert.Empty(Engine.Errors);
	}

	[Theory]
	[InlineData("None", false, AAMode.FXAA1PresetA)]
	[InlineData("Low", true, AAMode.FXAA2)]
	public void PortraitsFollowTheSettingsAndMatchByPartOfTheName(string aa, bool aaOn, AAMode mode)
	{
		TextManager txt = TalkScene(Portrait(false));
		Scene.Activate();
		PersistentData.pData.SetAntialiasing(aa);
		GameObject model = txt.leftModels.GetInstancedModels().Single();
		txt.DisableModel("Port", true);
		Assert.False(model.activeSelf);
		txt.EnableModel("trait", true, null);
		txt.EnableModel("Nobody", false, "Talk");

		AntialiasingAsPostEffect fx = txt.leftModels.transform.parent.parent.GetComponent<AntialiasingAsPostEffect>();
		Assert.Equal((true, aaOn, mode), (model.activeSelf, fx.enabled, fx.mode));
		txt.DisableAllModels();
		Assert.Equal((false, false), (model.activeSelf, fx.enabled));
		LevelEnemies.Instance.DeleteTalkModels(true, new[] { "Portrait" });
		Assert.NotNull(txt.leftModels.allModels[0].model);
		LevelEnemies.Instance.DeleteTalkModels(true, new string[0]);
		Assert.Null(txt.leftModels.allModels[0].model);
		Assert.Empty(Engine.Errors);
	}
}
