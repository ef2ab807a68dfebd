// The cutscene player (InteractArea), the question menu, the narration reader.
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Plays cutscenes through InteractArea objects and the TalkManager question menu, checks
/// TextManager's text, bars, options and narration reader, and reads the Done switch that a
/// finished area sets. Area builds a trigger box at the origin with a CutscenePlayer child holding
/// actions made by Act and Say. Receiver turns off on its TurnOff message, which gives a visible
/// mark that the cutscene reached a SendMessage step. Each test starts from TextTests.TalkLevel,
/// activates the scene, then drives the cutscene with keys or messages and Engine.Run.
/// </summary>
public class CutsceneTests : GameTest
{
	/// <summary>
	/// Every area built by Area sets this switch when its cutscene ends. Some tests also use it as
	/// a talk condition.
	/// </summary>
	const E_PSwitchs Done = E_PSwitchs.MESSENGER_ERIOL1;

	/// <summary>An interact area over the player's spawn, with an audio source and a cutscene child
	/// playing the actions; its switch is Done.</summary>
	static InteractArea Area(TriggerMode mode, params CutsceneAction[] actions)
	{
		GameObject go = Scene.Object("Area");
		go.AddComponent<AudioSource>();
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.isTrigger = true;
		box.size = new Vector3(4f, 4f, 4f);
		// The cutscene is a child of the area, so it moves when the area is moved and goes when
		// the area is destroyed.
		CutscenePlayer cut = Cut("Cutscene", go.transform, actions);
		return Scene.Add<InteractArea>(go, a =>
		{
			a.triggerMode = mode;
			a.cutscene = cut;
			a.triggerSwitch = Done;
		});
	}

	static CutscenePlayer Cut(string name, Transform parent, params CutsceneAction[] actions)
	{
		return Scene.Add<CutscenePlayer>(Scene.Object(name, parent), c =>
		{
			c.actions = actions;
			// Every cutscene here blocks player control and shows both cinematic bars. The
			// final-state checks rely on that.
			c.blockPlayerControl = c.showInferiorBar = c.showSuperiorBar = true;
		});
	}

	static CutsceneAction Act(ActionType type, string name = "", GameObject target = null, float duration = 0f)
	{
		return new CutsceneAction(name, type) { target = target, minDuration = duration };
	}

	static CutsceneAction Say(string key, string title = "Ergo")
	{
		// The key is the text shown and the info is the title. The line waits for player input
		// before the next action runs.
		return new CutsceneAction(key, ActionType.SetText) { info = title, needsInputToContinue = true };
	}

	static GameObject Receiver()
	{
		GameObject r = Scene.Object("Receiver");
		Scene.Add<TurnOffReceiver>(r);
		return r;
	}

	// ------------------------------------------------------------------ 86

	[Fact]
	public void TheUseKeyPlaysTheAreaCutsceneAndItsSwitchEndsIt()
	{
		TextManager txt = TextTests.TalkLevel();
		GameObject receiver = Receiver();
		InteractArea area = Area(TriggerMode.Use, Say("Nameless", "Bearer"), Act(ActionType.SendMessage, "TurnOff", receiver));
		Scene.Activate();
		Engine.Run(0.5f);
		// Standing in the area shows the examine prompt, through the prompt's grandparent object,
		// with no dialogue open.
		Assert.Equal(("InteractExamine", true, false), (txt.interactText.text, txt.interactText.transform.parent.parent.gameObject.activeSelf, txt.ShowingGui));

		Press(KeyCode.E);
		Engine.Run(1f);
		// The text is on screen but the SendMessage after it has not yet run. Player control is
		// held for the whole cutscene.
		Assert.Equal(("Nameless", "Bearer", true, true), (txt.text.text, txt.title.text, txt.ShowingGui, receiver.activeSelf));
		Assert.False(LevelEnemies.Instance.playerHasControl);
		Press(KeyCode.Mouse0);
		Engine.Run(1f);
		// Continuing past the last line runs the TurnOff, sets Done to 1, destroys the area and
		// gives control back.
		Assert.Equal((false, false, 1, false), (txt.ShowingGui, receiver.activeSelf, PersistentData.pData.Switchs.GetValue(Done), (bool)area));
		Assert.True(LevelEnemies.Instance.playerHasControl);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void TheUseKeyWorksOnlyStandingInTheArea(bool inside)
	{
		TextManager txt = TextTests.TalkLevel();
		GameObject receiver = Receiver();
		InteractArea area = Area(TriggerMode.Use, Act(ActionType.SendMessage, "TurnOff", receiver));
		// Moved to (20, 0, 20), the 4-unit box no longer contains the player at the origin, so
		// neither the prompt nor E has any effect.
		if (!inside) area.transform.position = new Vector3(20f, 0f, 20f);
		Scene.Activate();
		Engine.Run(0.5f);
		Assert.Equal(inside, txt.InteractTextActive());

		Press(KeyCode.E);
		Engine.Run(0.5f);
		Assert.Equal(inside, !receiver.activeSelf);
	}

	[Theory]
	[InlineData(TriggerMode.Start, true)]
	[InlineData(TriggerMode.Enable, true)]
	[InlineData(TriggerMode.TriggerEnter, true)]
	[InlineData(TriggerMode.Hit, false)]
	[InlineData(TriggerMode.Message, false)]
	public void EachTriggerModeStartsTheCutscene(TriggerMode mode, bool byItself)
	{
		TextTests.TalkLevel();
		GameObject receiver = Receiver();
		InteractArea area = Area(mode, Act(ActionType.SendMessage, "TurnOff", receiver));
		// Keeps the area after a run, so both messages below still reach it. Every mode ends with
		// the receiver turned off.
		area.destroyOnSwitch = false;
		Scene.Activate();
		Engine.Run(1f);
		Assert.Equal(byItself, !receiver.activeSelf);

		area.SendMessage("ApplyDamage", new DamageInfo());
		area.SendMessage("ActivateCutscene");
		Engine.Run(1f);
		Assert.False(receiver.activeSelf);
	}

	static TalkCondition[] If(ConditionType type, SwitchValue op, int value)
	{
		// One condition that tests both the Done switch and item 3 against the value with the
		// given operator. ConditionType decides which one counts.
		return new[] { new TalkCondition { conditionType = new[] { type }, switchCondition = new[] { Done }, itemId = new[] { 3 }, conditionValue = new[] { op }, value = new[] { value } } };
	}

	[Theory]
	[InlineData(0, 0, "Ergo")]
	[InlineData(1, 0, "Bearer")]
	[InlineData(1, 3, "Nameless")]
	[InlineData(2, 5, "Nameless")]
	public void TheAreaPlaysTheFirstInPriorityOfTheCutscenesWhoseConditionsHold(int switchValue, int items, string played)
	{
		TextManager txt = TextTests.TalkLevel();
		InteractArea area = Area(TriggerMode.Message);
		area.triggerSwitch = E_PSwitchs.PS_NULL;
		area.cutscene = null;
		// The priorities are 0 with no condition, 5 if Done equals 1, and 9 if item 3 is at least
		// 3. For example, switch 1 with 3 items meets both conditions, and priority 9 plays
		// "Nameless".
		area.posibleCutscenes = new[] { Cut("low", area.transform, Say("Ergo")), Cut("switch", area.transform, Say("Bearer")), Cut("item", area.transform, Say("Nameless")) };
		area.posibleCutscenes[1].priority = 5;
		area.posibleCutscenes[1].optionCondition = If(ConditionType.Switch, SwitchValue.Equal, 1);
		area.posibleCutscenes[2].priority = 9;
		area.posibleCutscenes[2].optionCondition = If(ConditionType.Item, SwitchValue.GreaterOrEqual, 3);
		Scene.Activate();
		PersistentData.pData.Switchs.SetValue(Done, switchValue);
		PersistentData.pData.allGear[3].amount = items;

		area.ActivateCutscene();
		Engine.Run(1f);
		Assert.Equal(played, txt.text.text);
	}

	/// <summary>The texts shown while an area, triggered times times, plays its lines to the end.</summary>
	static string Lines(bool playAll, int times, int highPriority)
	{
		TextManager txt = TextTests.TalkLevel();
		InteractArea area = Area(TriggerMode.Message);
		area.triggerSwitch = E_PSwitchs.PS_NULL;
		area.cutscene = null;
		area.playAllPosibleCutscenes = playAll;
		area.posibleCutscenes = new[] { Cut("a", area.transform, Say("Ergo")), Cut("b", area.transform, Say("Bearer")) };
		area.posibleCutscenes[1].priority = highPriority;
		Scene.Activate();
		string shown = "";
		for (int i = 0; i < times; i++)
		{
			area.ActivateCutscene();
			// Records each line on screen and clicks through it until the dialogue closes. The 3 s
			// pause before the next trigger lets the area reset.
			for (Engine.Run(1f); txt.ShowingGui; Engine.Run(1f))
			{
				shown += txt.text.text + " ";
				Press(KeyCode.Mouse0);
			}
			Engine.Run(3f);
		}
		return shown.Trim();
	}

	[Fact]
	public void PlayAllPlaysEachLineOnceByPriority()
	{
		// With playAll, one trigger plays both lines, the priority-5 line before the priority-0
		// line.
		Assert.Equal("Bearer Ergo", Lines(true, 1, 5));
	}

	[Fact]
	public void ATalkDoesNotRepeatItsLastLineWhenAnotherIsAvailable()
	{
		string[] lines = Lines(false, 3, 0).Split(' ');
		Assert.Equal(3, lines.Length);
		// At equal priority, three triggers give exactly one line each, and no line follows
		// itself.
		Assert.True(lines[0] != lines[1] && lines[1] != lines[2]);
	}

	[Fact]
	public void TheActionsRunInOrder()
	{
		TextManager txt = TextTests.TalkLevel(TextTests.Portrait(false));
		GameObject receiver = Receiver(), spot = Scene.Object("Spot"), lookAt = Scene.Object("LookAt");
		spot.transform.position = new Vector3(10f, 0f, 10f);
		lookAt.transform.position = new Vector3(10f, 3f, 20f);
		// Door is activated and deactivated by name through info, not through target.
		InteractArea area = Area(TriggerMode.Message, Act(ActionType.PlayCameraOnce, "pan"),
			Act(ActionType.SetMusic, "theme"), Act(ActionType.LeftModelAnim, "Portrait"), Act(ActionType.FadeOut, duration: 0.2f), new CutsceneAction("", ActionType.ActivateGameObject) { info = "Door" },
			Act(ActionType.TeleportPlayerHere, target: spot), Say("Nameless"),
			new CutsceneAction("", ActionType.DeactivateGameObject) { info = "Door" }, Act(ActionType.LeftModelOff, "Portrait"), Act(ActionType.FadeIn),
			Act(ActionType.LookHere, target: lookAt), Act(ActionType.SendMessage, "TurnOff", receiver));
		area.cutscene.fadeOut = area.cutscene.fadeIn = true;
		GameObject door = Scene.Object("Door", area.cutscene.transform);
		door.SetActive(false);
		Scene.Activate();
		// The pan clip is added after activation, on the camera that the level creates.
		Camera.main.gameObject.AddComponent<Animation>().AddClip(new AnimationClip("pan", 0.3f), "pan");
		GameObject model = txt.leftModels.GetInstancedModels()[0];
		Transform player = LevelEnemies.Instance.PlayerGObj.transform;

		area.ActivateCutscene();
		Engine.Run(2.5f);
		FadeManager screen = Object.FindObjectOfType<FadeManager>();
		// 2.5 s in, the run has stopped at the text line. The fade is fully black and the text
		// manager holds the camera.
		Assert.Equal((1f, true), (screen.black.color.a, txt.ControllingCam));
		// The portrait, full cutscene fade, open door and teleport to the spot all happened before
		// the line.
		Assert.Equal((true, 1f, true, spot.transform.position), (model.activeSelf, txt.cutsceneFade.alpha, door.activeSelf, player.position));
		Assert.Equal(("theme", "Nameless", true), (MusicHandler.GetMusicHandler().GetComponent<AudioSource>().clip.name, txt.text.text, txt.inferiorCutsceneBar.gameObject.activeInHierarchy));
		Press(KeyCode.Space);
		Engine.Run(2f);
		Assert.Equal((false, false, false, false), (model.activeSelf, txt.cutsceneFade.gameObject.activeSelf, door.activeSelf, receiver.activeSelf));
		// Looking at a point 3 up and 10 ahead in z leaves the player facing +z with no tilt.
		Assert.True(Vector3.Distance(player.forward, Vector3.forward) < 0.01f);
		Assert.Equal((false, false), (screen.transform.parent.gameObject.activeSelf, txt.ControllingCam));
		// When the cutscene ends, the lower bar plays its reverse clip and the upper bar is
		// hidden.
		Assert.Equal(("barras cutscene inferior reverse", false), (txt.inferiorCutsceneBar.clip.name, txt.superiorCutsceneBar.gameObject.activeInHierarchy));
	}

	[Theory]
	[InlineData(KeyCode.Mouse0)]
	[InlineData(KeyCode.Space)]
	public void AttackOrJumpContinuesTheText(KeyCode key)
	{
		TextManager txt = TextTests.TalkLevel();
		GameObject receiver = Receiver();
		InteractArea area = Area(TriggerMode.Message, Say("Nameless"), Act(ActionType.SendMessage, "TurnOff", receiver));
		Scene.Activate();
		area.ActivateCutscene();
		Engine.Run(1f);
		Press(KeyCode.E);
		Engine.Run(0.5f);
		// E does not advance a line. The next-text marker stays up and the following TurnOff has
		// not run.
		Assert.Equal((true, true), (txt.nextText.gameObject.activeSelf, receiver.activeSelf));

		Press(key);
		Engine.Run(0.5f);
		Assert.Equal((false, false), (txt.nextText.gameObject.activeSelf, receiver.activeSelf));
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void EscSkipsToTheEndRunningOnlyWhatIgnoresSkip(bool canSkip)
	{
		TextManager txt = TextTests.TalkLevel();
		GameObject receiver = Receiver();
		CutsceneAction turnOff = Act(ActionType.SendMessage, "TurnOff", receiver), open = Act(ActionType.ActivateGameObject);
		turnOff.ignoreSkip = true;
		InteractArea area = Area(TriggerMode.Message, Say("Ergo"), open, turnOff);
		GameObject door = open.target = Scene.Object("Door", area.transform);
		door.SetActive(false);
		area.cutscene.canSkipSequence = canSkip;
		Scene.Activate();
		area.ActivateCutscene();
		Engine.Run(1f);
		// The skip prompt shows only when the sequence can be skipped.
		Assert.Equal(canSkip, txt.skip.activeSelf);

		Press(KeyCode.Escape);
		Engine.Run(1f);
		// A skip closes the text, sets Done, and runs only the TurnOff marked ignoreSkip, so the
		// door stays shut. Without canSkip, Escape changes nothing and the line stays on screen.
		Assert.Equal((canSkip, canSkip ? 1 : 0, !canSkip, false), (!receiver.activeSelf, PersistentData.pData.Switchs.GetValue(Done), txt.ShowingGui, door.activeSelf));
		Assert.False(LevelEnemies.Instance.IsPaused);
	}

	[Fact]
	public void ALaterLoadRemovesAPlayedArea()
	{
		TextTests.TalkLevel();
		InteractArea area = Area(TriggerMode.Start);
		Scene.Activate();
		Engine.Run(1f);
		// With no actions, a Start-mode area plays at once and destroys itself, leaving Done set
		// to 1.
		Assert.False(area);
		GameObject receiver = null;
		Engine.Scenes["Test"] = () =>
		{
			receiver = Receiver();
			area = Area(TriggerMode.Start, Act(ActionType.SendMessage, "TurnOff", receiver));
			TextTests.TalkLevel();
		};

		Application.LoadLevel("Test");
		Engine.Run(1f);
		// On the reload, Done is already set, so the new area is removed before its TurnOff can
		// run.
		Assert.Equal((false, true), ((bool)area, receiver.activeSelf));
	}

	// ------------------------------------------------------------------ 87

	[Fact]
	public void AQuestionPlaysTheAnswerAvailableInItsPlace()
	{
		TextManager txt = TextTests.TalkLevel();
		InteractArea launcher = Area(TriggerMode.Message);
		launcher.triggerSwitch = E_PSwitchs.PS_NULL;
		GameObject menu = Scene.Object("TalkMenu");
		UILabel[] labels = Enumerable.Range(0, 3).Select(i => Scene.Object("Button" + i, menu.transform)).Select(b =>
		{
			b.AddComponent<UIButtonKeys>();
			return Scene.Object("Label", b.transform).AddComponent<UILabel>();
		}).ToArray();
		TalkManager talk = Scene.Add<TalkManager>(menu, m =>
		{
			m.textLauncher = launcher;
			m.questionLabels = labels;
			m.questionKeys = labels.Select(l => l.transform.parent.GetComponent<UIButtonKeys>()).ToArray();
			m.questionTextIds = new[] { "Ergo", "Bearer", "Nameless" };
			m.cutsceneAnswers = new[] { Cut("a0", launcher.transform, Say("Ergo")), Cut("a1", launcher.transform, Say("Bearer")), Cut("a2", launcher.transform, Say("Nameless")) };
			// Answer 0 needs at least one of item 3.
			m.cutsceneAnswers[0].optionCondition = If(ConditionType.Item, SwitchValue.GreaterOrEqual, 1);
			m.apagarDuranteTexto = new[] { labels[0].transform.parent.gameObject };
		});
		Scene.Activate();
		// With answer 0 unavailable, the remaining questions shift up into buttons 0 and 1, and
		// button 2 is hidden. Selection starts on button 0.
		Assert.Equal(("Bearer", "Nameless", false), (labels[0].text, labels[1].text, labels[2].transform.parent.gameObject.activeSelf));
		Assert.Same(labels[0].transform.parent.gameObject, UICamera.hoveredObject);

		// Question 1 is the second button shown, which now plays "Nameless". Button 0 is listed in
		// apagarDuranteTexto, so it hides while the text runs.
		talk.SendMessage("SelectQuestion1");
		Engine.Run(1f);
		Assert.Equal(("Nameless", false), (txt.text.text, labels[0].transform.parent.gameObject.activeSelf));
		Press(KeyCode.Mouse0);
		Engine.Run(1f);
		Assert.Equal((false, true), (txt.ShowingGui, labels[0].transform.parent.gameObject.activeSelf));

		PersistentData.pData.allGear[3].amount = 1;
		menu.SetActive(false);
		menu.SetActive(true);
		// Toggling the menu rebuilds the list. With the item owned, all three answers show in
		// their own places.
		Assert.Equal(("Ergo", "Nameless", true), (labels[0].text, labels[2].text, labels[2].transform.parent.gameObject.activeSelf));
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void ChoicesInACutscenePlayTheChosenOptionUntilTheExit(bool decision)
	{
		TextManager txt = TextTests.TalkLevel();
		GameObject receiver = Receiver();
		// infoAlignRight picks the decision layout instead of the option list. The prompt text
		// lands in questionLabels 1 or 2 accordingly.
		CutsceneAction choose = new CutsceneAction("", ActionType.SetOptionText) { info = "Nameless", infoAlignRight = decision };
		InteractArea area = Area(TriggerMode.Message, choose);
		choose.options = new TalkOption
		{
			optionText = new[] { "Ergo", "Bearer" },
			options = new[] { Cut("o0", area.transform, Act(ActionType.SendMessage, "TurnOff", receiver)), Cut("o1", area.transform) }
		};
		Scene.Activate();
		area.ActivateCutscene();
		Engine.Run(1f);
		UILabel[] shown = decision ? txt.decisionLabels : txt.questionLabels;
		Assert.Equal(("[-]Ergo", "[-]Nameless"), (shown[0].text, txt.questionLabels[decision ? 1 : 2].text));
		Assert.Equal((decision, !decision, true), (txt.decisionParent.activeSelf, txt.optionParent.activeSelf, shown[1].transform.parent.gameObject.activeSelf));

		Choose(txt, shown, 0);
		// Option 0 runs its TurnOff cutscene and returns to the choice, and Done is still 0.
		Assert.Equal((false, true, 0), (receiver.activeSelf, txt.ShowingOptions, PersistentData.pData.Switchs.GetValue(Done)));
		Choose(txt, shown, decision ? 1 : 2);
		// The second pick, button 1 in the decision layout or button 2 in the list, closes the
		// options. Only then is Done set.
		Assert.Equal((false, 1), (txt.ShowingOptions, PersistentData.pData.Switchs.GetValue(Done)));
	}

	// ------------------------------------------------------------------ 89

	[Fact]
	public void ANarrationPausesTheGameReadsItsTextAndClosesOnEsc()
	{
		TextManager txt = TextTests.TalkLevel();
		MemoryReader reader = txt.memoryReader;
		LevelEnemies lvl = LevelEnemies.Instance;
		AudioSource voice = Camera.main.transform.Find("Narration Source").GetComponent<AudioSource>();
		// Registers the clip at the resource path that the narration's audio name resolves to.
		Resources.Put("Sounds/MessengerTales/tale", new AudioClip("tale", 30f));
		Engine.Run(0.5f);

		txt.ShowNarration("Ergo", "Nameless", "tale");
		Engine.Run(0.3f);
		// At 0.3 s the reader is not up yet, but control is already taken.
		Assert.Equal((false, false), (reader.gameObject.activeInHierarchy, lvl.playerHasControl));
		Engine.Run(0.5f);
		// At 0.8 s the reader shows the title and content, time is frozen, and the voice plays the
		// registered clip.
		Assert.Equal((true, 0f, "Ergo", "Nameless"), (reader.gameObject.activeInHierarchy, Time.timeScale, reader.titleMemory.text, reader.contentMemory.text));
		Assert.Equal(("tale", true), (voice.clip.name, voice.isPlaying));

		// A bar of half size leaves room to scroll, so holding S for half a second moves the value
		// above 0.
		reader.scroll.barSize = 0.5f;
		Input.SetKey(KeyCode.S, true);
		Engine.Run(0.5f);
		Input.SetKey(KeyCode.S, false);
		Assert.True(reader.scroll.value > 0f);
		Press(KeyCode.Escape);
		Engine.Run(1f);
		// Escape closes the reader, restores time and control, and stops the voice.
		Assert.Equal((false, 1f, true, false), (reader.gameObject.activeSelf, Time.timeScale, lvl.playerHasControl, voice.isPlaying));
	}

	/// <summary>A click on an option button: NGUI sends its OnClick and the button's message to
	/// the TextManager.</summary>
	static void Choose(TextManager txt, UILabel[] labels, int i)
	{
		UICamera.Notify(labels[i].transform.parent.gameObject, "OnClick", null);
		// Both halves of a real click are sent: the NGUI OnClick on the button, and SelectQuestion
		// with the same index on the TextManager.
		txt.SendMessage("SelectQuestion" + i);
		Engine.Run(0.5f);
	}
}
