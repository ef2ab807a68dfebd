// The story switches (PersistentSwitchs) and the objects that set and read them, and
// the trigger activators, each in a level built as the scene holds it, the player standing at
// the origin. LevelTest is shared by TrapTests and PuzzleTests.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Base for the level tests. It holds the persistent data, builds the level with its first frame,
/// and provides builders for scene objects and player actions. The derived test classes combine
/// these builders.
/// </summary>
public abstract class LevelTest : GameTest
{
	/// <summary>
	/// A is the switch that most builders and tests here set or read. B appears only in the
	/// active-count test, where it is never turned on.
	/// </summary>
	protected const E_PSwitchs A = E_PSwitchs.PS_DUNGEON2A1, B = E_PSwitchs.PS_DUNGEON2A2;

	/// <summary>The living PersistentData, made as the scene's first object.</summary>
	protected static PersistentData Data
	{
		get
		{
			// The object is created only when none is found, so every read within a test after the
			// first reuses the same instance.
			if (PersistentData.FindPersistenData() == null)
			{
				GameObject go = new GameObject("PersistentData");
				// The object is kept inactive while GameData.Fill configures the new component.
				// Unity delays Awake on inactive objects, so the component wakes only after it has
				// its data.
				go.SetActive(false);
				Scene.Add<PersistentData>(go, GameData.Fill);
				go.SetActive(true);
			}
			return PersistentData.pData;
		}
	}

	protected static PersistentSwitchs Switchs { get { return Data.Switchs; } }

	/// <summary>The level, waking with the objects the test built before, and its first frame.</summary>
	protected static LevelEnemies Level()
	{
		// The discarded read ensures the persistent data exists before the level is built. This
		// covers tests that never touched the switches before calling Level.
		_ = Data;
		LevelEnemies l = Scene.BuildLevel();
		// One frame runs so that start-time checks, such as switch readers removing their objects,
		// have already happened when the test asserts.
		Engine.Step();
		return l;
	}

	protected static GameObject Player { get { return LevelEnemies.Instance.PlayerGObj; } }

	/// <summary>A trigger box 2 wide at x on the floor, away from the player.</summary>
	protected static GameObject Trigger(string name, float x = 10f)
	{
		GameObject go = Scene.Object(name);
		go.transform.position = new Vector3(x, 0f, 0f);
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.isTrigger = true;
		box.size = new Vector3(2f, 2f, 2f);
		return go;
	}

	/// <summary>The player walks into the object's trigger (or back to the origin) and a frame runs.</summary>
	protected static void Walk(GameObject to = null)
	{
		// The player is teleported, not moved. With null it returns to the origin, outside every
		// default trigger, so the frame after it delivers the exit.
		Player.transform.position = to != null ? to.transform.position : Vector3.zero;
		Engine.Step();
	}

	/// <summary>The player, 2.5 before target and facing it, attacks: from the run, the "attack" key
	/// issues the command, the combo state is entered as the animator's transition would, and its
	/// hit window swings the "AttackCone" into the target.</summary>
	protected static void Attack(GameObject target)
	{
		// The player is placed 2.5 back along z, facing +z under the identity rotation. For
		// example, a target at (10,0,0) puts the player at (10,0,-2.5).
		Player.transform.position = target.transform.position - Vector3.forward * 2.5f;
		Player.transform.rotation = Quaternion.identity;
		Animator anim = Player.GetComponent<Animator>();
		// Forcing the run state first means the key press is read from the state where the combo
		// command starts.
		anim.Enter("IdleRun", 1f);
		Engine.Step();
		Press(KeyCode.Mouse0);
		Engine.Step();
		// The combo state is entered by hand only if the press set combo1. Otherwise the two
		// frames below run with no combo state.
		if (anim.GetBool("combo1")) anim.Enter("combo1", 1f);
		// These two further frames are what the helper allows for the combo's hit window to swing
		// the cone into the target.
		Engine.Step();
		Engine.Step();
	}

	/// <summary>A beam switch (ActivateSwitchOnKame) on the enemies' tag, 6 ahead of the player.</summary>
	protected static ActivateSwitchOnKame OnKame()
	{
		GameObject go = Scene.Object("KameSwitch");
		// The object is tagged like an enemy, as the hit switch is. At (0,1,6) it lies on the +z
		// line ahead of the player at the origin, which is where Beam's projectile flies.
		go.tag = "Enemy";
		go.transform.position = new Vector3(0f, 1f, 6f);
		go.AddComponent<BoxCollider>();
		return Scene.Add<ActivateSwitchOnKame>(go, k =>
		{
			// The switch sets only A. With destroyOnTrigger false the object stays after the first
			// beam, so a second beam can find it and turn A off again.
			k.onDestroyTrigger = new[] { new Switch { switchCode = A } };
			k.animator = go.AddComponent<Animator>();
			k.destroyOnTrigger = false;
		});
	}

	/// <summary>The player, in its run facing +z, fires the charged beam as skill key 2 does: held
	/// through the beam's start and while its loop charges, then let go, the animator going back to
	/// the run. Its projectile flies ahead until it hits.</summary>
	protected static void Beam()
	{
		Animator anim = Player.GetComponent<Animator>();
		anim.Enter("IdleRun", 1f);
		// Alpha2 stays held across the beam's start and the 0.3 s charge loop. It is released only
		// after that, as a held skill key would be.
		Input.SetKey(KeyCode.Alpha2, true);
		Engine.Step();
		anim.Enter("beam3begin", 1f);
		Engine.Step();
		anim.Enter("beam3", 0.2f);
		Engine.Run(0.3f);
		Input.SetKey(KeyCode.Alpha2, false);
		Engine.Step();
		anim.Enter("IdleRun", 1f);
		Engine.Step();
		// The helper ends once no kame(Clone) is live, meaning the projectile has hit and gone, or
		// after 2 s at most.
		Engine.RunUntil(() => Engine.LiveObjects().All(g => g.name != "kame(Clone)"), 2f);
	}

	/// <summary>A blade trap (CuchillaTrap) with its short swing and one spike.</summary>
	protected static CuchillaTrap Blade()
	{
		GameObject go = Scene.Object("Blade");
		// Both swing clips are registered on the blade. The spike starts inactive so tests can see
		// the trap raise it.
		Clips(go, "cuchilla-corta", "cuchilla-larga");
		GameObject spike = Scene.Object("Spike", go.transform);
		spike.SetActive(false);
		return Scene.Add<CuchillaTrap>(go, c => c.pinchos = new[] { spike });
	}

	/// <summary>An object that starts inactive (under a holder).</summary>
	protected static GameObject Hidden(string name)
	{
		// The holder is created first and stays active. Only the named child is switched off, so
		// activating it later needs no change to its parent.
		GameObject go = Scene.Object(name, Scene.Object(name + "Holder").transform);
		go.SetActive(false);
		return go;
	}

	/// <summary>A cutscene zone (InteractArea started by message) whose one action shows shown.</summary>
	protected static InteractArea Cutscene(GameObject shown)
	{
		GameObject go = Scene.Object("Cutscene");
		go.AddComponent<AudioSource>();
		CutscenePlayer cut = Scene.Child<CutscenePlayer>("Cut", go.transform);
		// instantAction makes the single action activate shown at once, with no wait for its end.
		cut.actions = new[] { new CutsceneAction("Show", ActionType.ActivateGameObject) { target = shown, instantAction = true } };
		// In Message mode the zone ignores contact. It starts its cutscene only when messaged.
		return Scene.Add<InteractArea>(go, a => { a.cutscene = cut; a.triggerMode = TriggerMode.Message; });
	}

	/// <summary>An object with TurnOffReceiver: the message "TurnOff" puts it out.</summary>
	protected static GameObject Receiver(string name = "Receiver")
	{
		GameObject go = Scene.Object(name);
		go.AddComponent<TurnOffReceiver>();
		return go;
	}

	/// <summary>A door that goes when A is on, checked on the "CheckSwitchs" message.</summary>
	protected static DestroyBySwitch Door()
	{
		// In Message mode the door is not judged at level start.
		// TheSwitchReadersRemoveOrDisableTheirObjectsAtStart expects such an object to survive
		// with A at 3.
		return Scene.Add<DestroyBySwitch>(Scene.Object("Door"), d => { d.refSwitch = A; d.triggerMode = TriggerMode.Message; });
	}

	/// <summary>A legacy Animation holding clips of the given names, each a second long.</summary>
	protected static Animation Clips(GameObject go, params string[] names)
	{
		Animation anim = go.AddComponent<Animation>();
		// Each clip is added under its own name, so tests can query IsPlaying with that name.
		foreach (string n in names) anim.AddClip(new AnimationClip(n, 1f), n);
		return anim;
	}
}

public class SwitchTests : LevelTest
{
	/// <summary>
	/// Builds a SwitchState with exactly one entry. Every parallel array has length 1, and index 0
	/// ties A's requirement (need against needed) to its effect (action with value) under mode. The
	/// defaults, GreaterOrEqual 0, let the entry pass for any value of A from 0 up.
	/// </summary>
	static SwitchState State(GameObject go, TriggerMode mode, SwitchTriggerType action, int value, SwitchValue need = SwitchValue.GreaterOrEqual, int needed = 0)
	{
		return Scene.Add<SwitchState>(go, st =>
		{
			st.switchNames = new[] { A };
			st.stateNeeded = new[] { needed };
			st.neededReq = new[] { need };
			st.stateTriggered = new[] { value };
			st.triggeredAction = new[] { action };
			st.triggerMode = new[] { mode };
		});
	}

	[Fact]
	public void EnteringASwitchStateRaisesItsSwitchMessagesItsTargetAndRemovesIt()
	{
		GameObject zone = Trigger("Zone"), door = Receiver();
		// Starting from 0, IncreaseUpTo 2 leaves A at 2. The entry's one message is TurnOff, and
		// door is its one target.
		State(zone, TriggerMode.TriggerEnter, SwitchTriggerType.IncreaseUpTo, 2).onTriggerMsg = new[] { "TurnOff" };
		zone.GetComponent<SwitchState>().msgTarget = new[] { door };
		Level();
		Assert.Equal(0, Switchs.GetValue(A));

		Walk(zone);

		Assert.Equal(2, Switchs.GetValue(A));
		Assert.False(door.activeSelf);
		// Unity's overloaded == makes a destroyed object compare equal to null. Removal is checked
		// this way throughout the file.
		Assert.True(zone == null);
	}

	[Fact]
	public void TheSwitchReadersRemoveOrDisableTheirObjectsAtStart()
	{
		// A at 3, EASY difficulty and quality level 1 are all in place before any reader exists,
		// so each reader judges them when the level starts.
		Switchs.SetValue(A, 3);
		Data.setDificultyLevel(E_DLevel.EASY);
		QualitySettings.SetQualityLevel(1, true);
		GameObject bySwitch = Scene.Object("BySwitch"), byDifficulty = Scene.Object("ByDifficulty"), byQuality = Scene.Object("ByQuality"), multi = Scene.Object("Multi");
		Scene.Add<DestroyBySwitch>(bySwitch, d => d.refSwitch = A);
		// With destroyGob false the difficulty reader is expected to deactivate its object rather
		// than destroy it.
		Scene.Add<DestroyByDificulty>(byDifficulty, d => { d.stateToDestroy = SwitchValue.Equal; d.destroyGob = false; });
		Scene.Add<DestroyByQuality>(byQuality, d => { d.quality = QualityLevel.Fast; d.stateToDestroy = SwitchValue.LesserOrEqual; });
		DestroyBySwitch vote = Scene.Add<DestroyBySwitch>(Scene.Object("Vote"), d => { d.refSwitch = A; d.triggerMode = TriggerMode.Message; });
		// The multi option's only vote is the message-mode door. That door survives the start, yet
		// the multi object is expected gone.
		Scene.Add<DestroyMultiOption>(multi, m => m.allDestroyers = new[] { vote });
		Level();

		Assert.True(bySwitch == null);
		Assert.False(byDifficulty.activeSelf);
		Assert.True(byQuality == null);
		Assert.True(multi == null);
		Assert.True(vote != null);
	}

	/// <summary>
	/// Every hit switch made here sets A with a triggerValue of 2 in the given style. The listeners
	/// are told when the switch changes, which is how the door in the next test goes.
	/// </summary>
	static ActivateSwitchOnHit OnHit(SwitchTriggerStyle style, params GameObject[] listeners)
	{
		GameObject go = Scene.Object("HitSwitch");
		go.tag = "Enemy";
		go.AddComponent<BoxCollider>();
		return Scene.Add<ActivateSwitchOnHit>(go, h =>
		{
			h.onDestroyTrigger = new[] { new Switch { switchCode = A, triggerStyle = style, triggerValue = 2 } };
			h.sendTriggerInfoOnChange = listeners;
		});
	}

	[Fact]
	public void ThePlayersAttackRaisesTheHitSwitchOpensItsDoorAndRemovesIt()
	{
		GameObject door = Door().gameObject;
		GameObject hitSwitch = OnHit(SwitchTriggerStyle.Activate, door).gameObject;
		Level();

		Attack(hitSwitch);

		Assert.Equal(2, Switchs.GetValue(A));
		Assert.True(door == null);
		Assert.True(hitSwitch == null);
	}

	[Fact]
	public void ThePlayersBeamTurnsTheKameSwitchOnAndOff()
	{
		ActivateSwitchOnKame kame = OnKame();
		Level();

		Beam();
		Assert.True(Switchs.IsActive(A));
		Assert.True(kame.animator.GetBool("on"));

		kame.animator.Play("on");
		Engine.Run(1.1f);
		Beam();
		Assert.False(Switchs.IsActive(A));
		Assert.False(kame.animator.GetBool("on"));
	}

	/// <summary>
	/// IncreaseUpTo only raises: from 3 with 2 it keeps 3, and from 1 it gives 2. DecreaseUpTo only
	/// lowers: 3 becomes 1, and 0 stays 0. ForceValue sets the value whatever it was, so 3 becomes
	/// 1.
	/// </summary>
	[Theory]
	[InlineData(SwitchTriggerType.IncreaseUpTo, 3, 2, 3)]
	[InlineData(SwitchTriggerType.IncreaseUpTo, 1, 2, 2)]
	[InlineData(SwitchTriggerType.DecreaseUpTo, 3, 1, 1)]
	[InlineData(SwitchTriggerType.DecreaseUpTo, 0, 1, 0)]
	[InlineData(SwitchTriggerType.ForceValue, 3, 1, 1)]
	public void ASwitchStateEntryRaisesLowersOrSetsItsSwitch(SwitchTriggerType action, int before, int value, int after)
	{
		Switchs.SetValue(A, before);
		GameObject go = Scene.Object("State");
		// With destroyIfAllActive false, an entry already met at load (for example A at 3 with
		// IncreaseUpTo 2) is not removed before the message arrives.
		State(go, TriggerMode.Message, action, value).destroyIfAllActive = false;
		Level();
		go.SendMessage("ActivateTriggers");
		Assert.Equal(after, Switchs.GetValue(A));
	}

	/// <summary>
	/// firesAt is the index of the first event after which A must be on. 0 means building the level
	/// already fired it (Start and Enable). The later events are the message, the walk in and the
	/// attack. Once A is on, it stays on through the later events.
	/// </summary>
	[Theory]
	[InlineData(TriggerMode.Start, 0)]
	[InlineData(TriggerMode.Enable, 0)]
	[InlineData(TriggerMode.Message, 1)]
	[InlineData(TriggerMode.TriggerEnter, 2)]
	[InlineData(TriggerMode.Hit, 3)]
	public void ASwitchStateEntryFiresOnlyOnItsOwnEvent(TriggerMode mode, int firesAt)
	{
		GameObject zone = Trigger("Zone");
		zone.tag = "Enemy";
		// Keeping the zone after A turns on matters because the later events still act on it.
		State(zone, mode, SwitchTriggerType.IncreaseUpTo, 1).destroyIfAllActive = false;
		Level();
		Action[] events = { () => { }, () => zone.SendMessage("ActivateTriggers"), () => Walk(zone), () => Attack(zone) };
		for (int i = 0; i < events.Length; i++)
		{
			events[i]();
			Assert.Equal(i >= firesAt, Switchs.IsActive(A));
		}
	}

	/// <summary>
	/// needed is 1 in every row. Equal passes only at 1, Different passes at 2, LesserOrEqual fails
	/// at 2, and GreaterOrEqual passes at 2 but fails at 0. A passing entry forces 5 and removes
	/// its object, while a failing one leaves both as they were.
	/// </summary>
	[Theory]
	[InlineData(SwitchValue.Equal, 1, true)]
	[InlineData(SwitchValue.Equal, 2, false)]
	[InlineData(SwitchValue.Different, 2, true)]
	[InlineData(SwitchValue.LesserOrEqual, 2, false)]
	[InlineData(SwitchValue.GreaterOrEqual, 2, true)]
	[InlineData(SwitchValue.GreaterOrEqual, 0, false)]
	public void ASwitchStateEntryFiresOnlyWhileItsRequirementHolds(SwitchValue need, int before, bool fires)
	{
		Switchs.SetValue(A, before);
		GameObject go = Scene.Object("State");
		State(go, TriggerMode.Message, SwitchTriggerType.ForceValue, 5, need: need, needed: 1);
		Level();
		go.SendMessage("ActivateTriggers");
		// Unity's Destroy completes at the end of the frame, so one frame runs before go is
		// compared with null.
		Engine.Step();
		Assert.Equal(fires ? 5 : before, Switchs.GetValue(A));
		Assert.Equal(fires, go == null);
	}

	/// <summary>
	/// The object goes at load only when A already meets the entry (1 with IncreaseUpTo 1) and
	/// destroyIfAllActive is set. With A at 0 it stays even when the flag is set.
	/// </summary>
	[Theory]
	[InlineData(1, true, true)]
	[InlineData(1, false, false)]
	[InlineData(0, true, false)]
	public void ASwitchStateWhoseResultIsSavedGoesAtLoad(int before, bool destroyIfAllActive, bool gone)
	{
		Switchs.SetValue(A, before);
		GameObject go = Scene.Object("State");
		State(go, TriggerMode.Message, SwitchTriggerType.IncreaseUpTo, 1).destroyIfAllActive = destroyIfAllActive;
		Level();
		// This frame lets a destroy issued at start complete before the check.
		Engine.Step();
		Assert.Equal(gone, go == null);
	}

	/// <summary>
	/// Inverse flips 0 to 1 and 1 to 0. Deactivate takes 3 to 0. The triggerValue of 2 does not
	/// show in any of these results.
	/// </summary>
	[Theory]
	[InlineData(SwitchTriggerStyle.Inverse, 0, 1)]
	[InlineData(SwitchTriggerStyle.Inverse, 1, 0)]
	[InlineData(SwitchTriggerStyle.Deactivate, 3, 0)]
	public void AHitSwitchFlipsRaisesOrLowersByItsStyle(SwitchTriggerStyle style, int before, int after)
	{
		Switchs.SetValue(A, before);
		GameObject go = OnHit(style).gameObject;
		Level();
		Attack(go);
		Assert.Equal(after, Switchs.GetValue(A));
	}

	[Theory]
	[InlineData(false, true)]
	[InlineData(true, false)]
	public void OnlyAPhysicalAttackThatDoesNotConfuseSetsAHitSwitch(bool confuses, bool sets)
	{
		GameObject go = OnHit(SwitchTriggerStyle.Activate).gameObject;
		Level();
		// The player's cone is found by its name. With forceConfuses true, the attack is expected
		// to leave A off and the hit switch in place.
		Player.transform.Find("AttackCone").GetComponent<AttackInfo>().forceConfuses = confuses;
		Attack(go);
		Assert.Equal(sets, Switchs.IsActive(A));
		Assert.Equal(sets, go == null);
	}

	[Fact]
	public void AHitSwitchAlreadySatisfiedLoopsAndGoesAtLoad()
	{
		// A already equals the hit switch's triggerValue of 2. At load the switch is expected to
		// play its loop clip and, with destroyOnlyCollider, to lose only its collider.
		Switchs.SetValue(A, 2);
		ActivateSwitchOnHit hit = OnHit(SwitchTriggerStyle.Activate);
		hit.destroyIfAnyActive = true;
		hit.destroyOnlyCollider = true;
		Animation anim = Clips(hit.gameObject, "inicio", "loop", "final");
		Level();
		Engine.Step();
		Assert.True(anim.IsPlaying("loop"));
		Assert.Null(hit.GetComponent<Collider>());
	}

	/// <summary>
	/// With slot 0 and KAME_SWITCHER on, a beam sets A. With the same slot and KAME_SWITCHER off,
	/// it does not. With slot -1, a plain attack does not. Each refusal spawns exactly one
	/// Invalid(Clone).
	/// </summary>
	[Theory]
	[InlineData(0, true, true, true)]
	[InlineData(0, false, true, false)]
	[InlineData(-1, false, false, false)]
	public void TheKameSwitchTakesOnlyABeamOnceBeamsAreEnabled(int slot, bool kameSwitcher, bool beam, bool sets)
	{
		Switchs.Active(E_PSwitchs.KAME_SWITCHER, kameSwitcher);
		Data.Slot = slot;
		ActivateSwitchOnKame kame = OnKame();
		// The effect template comes from Scene.Prefab, and its spawned copies are counted by name
		// below.
		kame.invalidHitEffect = Scene.Prefab("Invalid");
		Level();
		if (beam) Beam();
		else Attack(kame.gameObject);
		Assert.Equal(sets, Switchs.IsActive(A));
		Assert.Equal(sets ? 0 : 1, Engine.LiveObjects().Count(g => g.name == "Invalid(Clone)"));
	}

	[Fact]
	public void AKameSwitchTurnedOffOnlyByMessageRefusesASecondBeam()
	{
		ActivateSwitchOnKame kame = OnKame();
		// With deactivateWithMessageOnly set, the second beam is refused. A and the animator's on
		// flag stay set, and one invalid effect is spawned.
		kame.deactivateWithMessageOnly = true;
		kame.invalidHitEffect = Scene.Prefab("Invalid");
		Level();
		Beam();
		kame.animator.Play("on");
		Engine.Run(1.1f);
		Beam();
		Assert.True(Switchs.IsActive(A) && kame.animator.GetBool("on"));
		Assert.Equal(1, Engine.LiveObjects().Count(g => g.name == "Invalid(Clone)"));
	}

	/// <summary>
	/// The gate is judged as A compared with switchValue. 2 &gt;= 2 removes it, 1 &gt;= 2 keeps it,
	/// 1 &lt;= 2 removes it and 1 != 2 removes it. With destroyIfTrue false, an Equal that holds (2
	/// = 2) keeps the gate.
	/// </summary>
	[Theory]
	[InlineData(2, 2, SwitchValue.GreaterOrEqual, true, true)]
	[InlineData(1, 2, SwitchValue.GreaterOrEqual, true, false)]
	[InlineData(1, 2, SwitchValue.LesserOrEqual, true, true)]
	[InlineData(2, 2, SwitchValue.Equal, false, false)]
	[InlineData(1, 2, SwitchValue.Different, true, true)]
	[InlineData(1, -1, SwitchValue.Equal, false, false)]
	[InlineData(0, -1, SwitchValue.Equal, false, true)]
	public void ADestroyBySwitchComparesItsSwitch(int value, int switchValue, SwitchValue op, bool destroyIfTrue, bool gone)
	{
		Switchs.SetValue(A, value);
		GameObject go = Scene.Object("Gate");
		Scene.Add<DestroyBySwitch>(go, d =>
		{
			d.refSwitch = A;
			d.switchValue = switchValue;
			d.switchValueStateToDestroy = op;
			d.destroyIfTrue = destroyIfTrue;
		});
		Level();
		Assert.Equal(gone, go == null);
	}

	/// <summary>
	/// A and the third switch are on and B is off, so the active count is 2. Against that, &gt;= 2
	/// removes, = 1 keeps, &lt;= 1 keeps and != 1 removes.
	/// </summary>
	[Theory]
	[InlineData(SwitchValue.GreaterOrEqual, 2, true)]
	[InlineData(SwitchValue.Equal, 1, false)]
	[InlineData(SwitchValue.LesserOrEqual, 1, false)]
	[InlineData(SwitchValue.Different, 1, true)]
	public void ADestroyBySwitchCanCountItsActiveSwitches(SwitchValue op, int count, bool gone)
	{
		Switchs.Active(A);
		Switchs.Active(E_PSwitchs.PS_DUNGEON2A3);
		GameObject go = Scene.Object("Gate");
		Scene.Add<DestroyBySwitch>(go, d =>
		{
			// No refSwitch is set, so byActiveCount alone decides the outcome.
			d.byActiveCount = new[] { A, B, E_PSwitchs.PS_DUNGEON2A3 };
			d.switchValue = count;
			d.switchValueStateToDestroy = op;
		});
		Level();
		Assert.Equal(gone, go == null);
	}

	/// <summary>
	/// Under MEDIUM the object stays at levelNeeded 1 and goes at 5. Under NEWGAMEPLUS it goes even
	/// at 1. With destroyGob false, going means being deactivated.
	/// </summary>
	[Theory]
	[InlineData(E_DLevel.MEDIUM, 1, false)]
	[InlineData(E_DLevel.MEDIUM, 5, true)]
	[InlineData(E_DLevel.NEWGAMEPLUS, 1, true)]
	public void AMultiOptionObjectSurvivesOnItsVotesAndThePlayerLevelOutsideNewGamePlus(E_DLevel level, int levelNeeded, bool gone)
	{
		Data.setDificultyLevel(level);
		GameObject go = Scene.Object("Multi");
		Scene.Add<DestroyMultiOption>(go, m => { m.levelNeeded = levelNeeded; m.destroyGob = false; });
		Level();
		Assert.Equal(gone, !go.activeSelf);
	}

	[Fact]
	public void EnteringAZoneTurnsOnItsItemsLightsAndTrapsAndMessagesLeavingTurnsThemOff()
	{
		GameObject zone = Trigger("Zone"), item = Scene.Object("Item"), receiver = Receiver();
		// Entry is a second trigger at the same x, made a child of the zone, and it carries
		// CameraZoneSon.
		Trigger("Entry").transform.parent = zone.transform;
		zone.transform.Find("Entry").gameObject.AddComponent<CameraZoneSon>();
		CuchillaTrap blade = Blade();
		Scene.Add<Activator>(zone, a => a.activableItems = new[] { item });
		zone.AddComponent<ClosedZoneLightsActivator>();
		Scene.Add<TrapActivator>(zone, t => t.allTraps = new[] { blade.gameObject });
		Scene.Add<SendMessageOnEnter>(zone, m => { m.target = receiver; m.message = "TurnOff"; });
		Level();
		// The light is looked up by name under the player, so the level's player must carry a
		// "ClosedZone Light" child.
		Light light = Player.transform.Find("ClosedZone Light").GetComponent<Light>();
		Assert.False(item.activeSelf);
		Assert.False(light.gameObject.activeSelf);

		Walk(zone);
		// One second is given for the light to rise above intensity 2 and for the trap to raise
		// its spike.
		Engine.Run(1f);
		Assert.True(item.activeSelf);
		Assert.True(light.gameObject.activeSelf && light.intensity > 2f);
		Assert.True(blade.pinchos[0].activeSelf);
		Assert.False(receiver.activeSelf);

		Walk();
		// After leaving, four seconds are given for the light to fade below 0.01 and for the items
		// and spike to go off.
		Engine.Run(4f);
		Assert.False(item.activeSelf);
		Assert.True(light.intensity < 0.01f);
		Assert.False(blade.pinchos[0].activeSelf);
	}

	[Fact]
	public void EnablingAnObjectMessagesItsTargetAndDisablingItsOtherTarget()
	{
		// The panel sits under Menu and starts inactive. The door and the other receiver are
		// separate objects, each of which TurnOff puts out.
		GameObject panel = Scene.Object("Panel", Scene.Object("Menu").transform), door = Receiver(), other = Receiver();
		panel.SetActive(false);
		Scene.Add<OnEnableSendMessage>(panel, o =>
		{
			o.target = door;
			o.message = "TurnOff";
			o.disableTarget = other;
			o.disableMessage = "TurnOff";
		});
		Level();

		panel.SetActive(true);
		Assert.False(door.activeSelf);
		// Enabling messages only the target. The other receiver stays on until the panel is
		// disabled.
		Assert.True(other.activeSelf);
		panel.SetActive(false);
		Assert.False(other.activeSelf);
	}

	/// <summary>A zone with an Activator over two items (the first with a child), set up by setup.</summary>
	static Activator Activator(Action<Activator> setup, out GameObject[] items)
	{
		GameObject zone = Trigger("Zone");
		// all is the same array as items. A lambda cannot capture an out parameter, so the lambda
		// below uses all instead.
		GameObject[] all = items = new[] { Scene.Object("Item1"), Scene.Object("Item2") };
		// Item1's child carries TurnOffReceiver. The flattening and message tests use it.
		Scene.Object("Child", all[0].transform).AddComponent<TurnOffReceiver>();
		return Scene.Add<Activator>(zone, a =>
		{
			a.activableItems = all;
			setup(a);
		});
	}

	static bool[] Active(params GameObject[] items) { return items.Select(g => g.activeSelf).ToArray(); }

	[Theory]
	[InlineData(true, false)]
	[InlineData(false, true)]
	public void AReversedActivatorTurnsItsItemsOffWhileThePlayerIsInside(bool reversed, bool inside)
	{
		GameObject[] items;
		Activator a = Activator(x => x.reversed = reversed, out items);
		Level();
		Assert.Equal(new[] { !inside, !inside }, Active(items));
		Walk(a.gameObject);
		Assert.Equal(new[] { inside, inside }, Active(items));
		Walk();
		Assert.Equal(new[] { !inside, !inside }, Active(items));
	}

	/// <summary>
	/// The activator works over three objects once children are flattened: Item1, its child and
	/// Item2. After 0.6 s the first two are expected on, and after 1.1 s all three.
	/// </summary>
	[Fact]
	public void AnActivatorWithTimesSwitchesItsItemsOneByOneAndFlattensChildren()
	{
		GameObject[] items;
		Activator a = Activator(x => { x.enterTime = 1.5f; x.getChildrensFromActivables = true; }, out items);
		Level();
		GameObject child = items[0].transform.GetChild(0).gameObject;
		Assert.Equal(new[] { false, false, false }, Active(items[0], child, items[1]));
		Walk(a.gameObject);
		Engine.Run(0.6f);
		Assert.Equal(new[] { true, true, false }, Active(items[0], child, items[1]));
		Engine.Run(0.5f);
		Assert.Equal(new[] { true, true, true }, Active(items[0], child, items[1]));
	}

	[Fact]
	public void AnActivatorWithMessagesSendsThemAndLeavesTheItemOn()
	{
		GameObject[] items;
		// The item list is replaced by Item1's child alone. messageOff is TurnOff, so on exit the
		// item gets the message instead of being switched off.
		Activator a = Activator(x => { x.activableItems = new[] { x.activableItems[0].transform.GetChild(0).gameObject }; x.messageOff = "TurnOff"; }, out items);
		GameObject receiver = a.activableItems[0];
		// The child is unparented so it stands on its own rather than under Item1.
		receiver.transform.parent = null;
		Level();
		Walk(a.gameObject);
		Assert.True(receiver.activeSelf);
		Walk();
		Assert.False(receiver.activeSelf);
	}

	[Theory]
	[InlineData(true, false)]
	[InlineData(false, true)]
	public void AnActivatorThatItsSwitchRemovesIsInertAndOnlyThePlayerEnters(bool removed, bool switches)
	{
		Switchs.Active(A, removed);
		GameObject[] items;
		Activator a = Activator(x => { }, out items);
		// In Message mode this DestroyBySwitch does not remove the zone at load. Instead, with A
		// on, the items are expected on from the start.
		Scene.Add<DestroyBySwitch>(a.gameObject, d => { d.refSwitch = A; d.triggerMode = TriggerMode.Message; });
		GameObject stranger = Scene.Object("Stranger");
		// The stranger has a plain collider. Its standing in the zone is expected to change
		// nothing, since only the player switches the items.
		stranger.AddComponent<BoxCollider>();
		Level();
		Assert.Equal(new[] { removed, removed }, Active(items));
		stranger.transform.position = a.transform.position;
		Engine.Step();
		Assert.Equal(new[] { removed, removed }, Active(items));
		Walk(a.gameObject);
		Assert.Equal(new[] { switches || removed, switches || removed }, Active(items));
	}

	[Theory]
	[InlineData(false, false, false, false)]
	[InlineData(true, false, false, true)]
	[InlineData(true, true, false, true)]
	[InlineData(true, false, true, true)]
	public void SendMessageOnEnterSkipsAnInactiveTargetUnlessToldToWakeIt(bool wake, bool destroyOnUse, bool destroyAlsoGob, bool delivered)
	{
		GameObject zone = Trigger("Zone"), target = Scene.Object("Target", Scene.Object("Holder").transform);
		target.SetActive(false);
		// The receiver's target is Door, which TurnOff deactivates. A Door that has gone off
		// therefore shows the message was delivered.
		Scene.Add<TurnOffReceiver>(target, r => r.target = Scene.Object("Door"));
		SendMessageOnEnter m = Scene.Add<SendMessageOnEnter>(zone, x =>
		{
			x.target = target;
			x.message = "TurnOff";
			x.activateTargetIfInactive = wake;
			x.destroyOnUse = destroyOnUse;
			x.destroyAlsoGob = destroyAlsoGob;
		});
		Level();
		GameObject door = target.GetComponent<TurnOffReceiver>().target;
		Walk(zone);
		Assert.Equal(delivered, target.activeSelf);
		Assert.Equal(!delivered, door.activeSelf);
		// m being null means the component was destroyed. zone being null means its whole object
		// went too, which happens only when destroyAlsoGob is also set.
		Assert.Equal(destroyOnUse, m == null);
		Assert.Equal(destroyOnUse && destroyAlsoGob, zone == null);
	}

	/// <summary>
	/// With no target, or with neither message, the zone is gone once the level is built and the
	/// receiver stays on. With a target, TurnOff on entry puts the receiver out at once. An exit
	/// message instead leaves it on while the player is inside and puts it out on leaving.
	/// </summary>
	[Theory]
	[InlineData(true, "TurnOff", "", false, false, false)]
	[InlineData(true, "", "TurnOff", false, true, false)]
	[InlineData(false, "TurnOff", "", true, true, true)]
	[InlineData(true, "", "", true, true, true)]
	public void SendMessageOnEnterSendsItsExitMessageOrGoesWithoutTargetOrMessage(bool hasTarget, string message, string exit, bool zoneGone, bool onInside, bool onAfter)
	{
		GameObject zone = Trigger("Zone"), target = Receiver();
		Scene.Add<SendMessageOnEnter>(zone, x =>
		{
			x.target = hasTarget ? target : null;
			x.message = message;
			x.exitMessage = exit;
		});
		Level();
		Assert.Equal(zoneGone, zone == null);
		Walk(zone);
		Assert.Equal(onInside, target.activeSelf);
		Walk();
		Assert.Equal(onAfter, target.activeSelf);
	}
}
