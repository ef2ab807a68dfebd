// The enemy AI loop (IA, its text behaviour tree, EnemyAttributes, EnemyAnimationController,
// LevelEnemies) and each AI class through it, in a level built by Scene.BuildLevel with the enemy
// spawned by a wave from the "Enemy" pool (or placed in the level, as bosses are).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using PathologicalGames;
using UnityEngine;
using Xunit;

/// <summary>The enemies' animator controller in its plainest form: a listed condition takes the
/// animator from any state into the state of its name, which goes back to the idle state (the
/// entry state) at its end.</summary>
class AnimatorStates : MonoBehaviour
{
	/// <summary>
	/// Idle state entered at Start and returned to after a listed state ends; the Inspector entries
	/// for ErgoIA ("IdleRun") and DarkSoulIA ("chase") change it, which works because Prefab adds
	/// this component before running the setup.
	/// </summary>
	public string idle = "idle";
	/// <summary>
	/// Each name is both an animator bool and a state of the same name; order matters, since Update
	/// takes the first set bool whose state is not already current.
	/// </summary>
	public string[] states = { "spawn", "spawntype1", "spawntype2", "aparece", "visible", "hardhurt", "death" };

	void Start()
	{
		GetComponent<Animator>().Enter(idle, 1f);
	}

	void Update()
	{
		Animator a = GetComponent<Animator>();
		AnimatorStateInfo s = a.GetCurrentAnimatorStateInfo(0);
		// A bool stays set while its own state plays, because nothing here clears bools; it is
		// skipped only while it matches the current state. With "spawn" and "death" both set and
		// "spawn" current, next is "death".
		string next = states.FirstOrDefault(c => a.GetBool(c) && !s.IsName(c));
		// Only when no listed bool asks for a change does a finished state (normalizedTime of 1 or
		// more) go back to idle; a bool still set at that point re-enters its state on the next
		// Update.
		if (next != null) a.Enter(next, 0.2f);
		else if (!s.IsName(idle) && s.normalizedTime >= 1f) a.Enter(idle, 1f);
	}
}

/// <summary>
/// Each test builds a level, makes the player walk into the wave so the enemy spawns a unit away
/// (or places a boss directly), then asserts on animator bools, health, persistent switches,
/// experience or Inbox counts.
/// </summary>
public class EnemyTests : GameTest
{
	/// <summary>
	/// The player is moved here to enter the trigger; spawn points and placed bosses sit at z 11,
	/// one unit further, and -WavePos (z -10) lies outside every trigger built at WavePos.
	/// </summary>
	internal static readonly Vector3 WavePos = new Vector3(0f, 0f, 10f);

	/// <summary>A level holding a wave (trigger at WavePos, wave set up by wave, one spawn point a
	/// unit past it with one sub-wave of the prefabs, all at once), the prefabs in the "Enemy" pool
	/// in that order.</summary>
	internal static LevelEnemies Level(Action<EnemiesWave> wave, params GameObject[] prefabs)
	{
		GameObject w = Scene.Object("Wave");
		w.transform.position = WavePos;
		BoxCollider box = w.AddComponent<BoxCollider>();
		box.isTrigger = true;
		// A 4-unit box centred on WavePos holds the player once Enter moves it there.
		box.size = new Vector3(4f, 4f, 4f);
		Scene.Add<EnemiesWave>(w, wave);
		GameObject spawn = Scene.Object("SpawnPoint", w.transform);
		spawn.transform.position = WavePos + Vector3.forward;
		// One sub-wave lists prefab indices 0..n-1 with all spawn times zero, so every prefab
		// spawns at once; Level(null) passes an empty prefabs array and gives empty lists, so the
		// wave spawns nothing.
		Scene.Add<SpawnPointEnemy>(spawn, s => s.arrSubWaves = new[] { new SpawnPointSubWave
		{
			arrIndexEnemies = Enumerable.Range(0, prefabs.Length).ToArray(),
			arrTimeEnemies = new float[prefabs.Length]
		} });
		LevelEnemies lvl = Scene.BuildLevel();
		// Index i in the sub-wave refers to prefabs[i] only if the pool's per-prefab list has no
		// entries before this AddRange, since the entries are appended in argument order.
		PoolManager.Pools["Enemy"]._perPrefabPoolOptions.AddRange(prefabs.Select(p => new PrefabPool { prefab = p.transform }));
		return lvl;
	}

	/// <summary>The player walks into the wave's trigger.</summary>
	internal static void Enter(LevelEnemies lvl)
	{
		// Placing the player at WavePos puts it inside the wave's trigger box; the single Step
		// lets the move take effect before callers run further.
		lvl.PlayerGObj.transform.position = WavePos;
		Engine.Step();
	}

	/// <summary>An enemy prefab of AI T with the plain animator controller.</summary>
	internal static GameObject Prefab<T>(string tree, Action<GameObject> setup = null) where T : IA
	{
		// The prefab is named after the AI type, and the setup runs after AnimatorStates is added,
		// so a setup may change its idle state.
		return Scene.Enemy<T>(typeof(T).Name, tree, e =>
		{
			e.AddComponent<AnimatorStates>();
			if (setup != null) setup(e);
		});
	}

	/// <summary>A hit as an AttackInfo sends it; true damage lands whole.</summary>
	internal static void Hit(Component enemy, float damage, DamageType type = DamageType.PHYSICAL)
	{
		// Sent by message, so every component on the enemy with an ApplyDamage method receives it;
		// the attack type is always HARD.
		enemy.SendMessage("ApplyDamage", new DamageInfo(damage, AttackType.HARD, type, true));
	}

	/// <summary>A tree: the root's condition and action, then its children's texts.</summary>
	static string Node(int condition, int action, params string[] links)
	{
		// Node(0, 3) gives "#0\n3\n&\n". Each child text starts with a link line, "$" for a plain
		// link or "%N" for a random gate; the tests use -1 for a condition that holds and an
		// action that sets no bool.
		return "#" + condition + "\n" + action + "\n" + string.Concat(links) + "&\n";
	}

	/// <summary>
	/// Condition 0 holds with the player a unit away; for Procasian, action 3 sets "singlepunch"
	/// and action 4 sets "breath", as the tests expect.
	/// </summary>
	const int Near = 0, Punch = 3, Breath = 4;

	/// <summary>A Procasian spawned by the wave on the given difficulty, with the player a unit away,
	/// run until it is awake.</summary>
	static ProcasianIA Procasian(string tree, Action<GameObject> setup = null, E_DLevel level = E_DLevel.MEDIUM)
	{
		LevelEnemies lvl = Level(null, Prefab<ProcasianIA>(tree, setup));
		// The difficulty is set after the level is built but before the player enters, so it is in
		// place when the wave spawns the enemy.
		PersistentData.pData.setDificultyLevel(level);
		Enter(lvl);
		Engine.Run(0.05f);
		// Only one Procasian exists in these levels, so FindObjectOfType returns the spawned one.
		return UnityEngine.Object.FindObjectOfType<ProcasianIA>();
	}

	[Fact]
	public void TheLoopRunsTheTreesActionEveryPeriodAndTheDeadEnemyDropsAndLeaves()
	{
		// The root's action is -1 and its one plain child punches when the player is near, so each
		// firing of "singlepunch" marks one evaluation of the tree.
		ProcasianIA ia = Procasian(Node(-1, -1, "$\n" + Node(Near, Punch)), e =>
		{
			e.GetComponent<ProcasianIA>().EvaluateByDifficulty = new[] { 3f, 2f, 1f, 1f };
			EnemyAttributes a = e.GetComponent<EnemyAttributes>();
			a.experiencia = 300;
			a.expPrefab = Scene.Prefab("orb").AddComponent<SoulScript>();
			a.expPrefab.gameObject.AddComponent<ParticleSystem>();
			// Both ends of the range are 3, so exactly three orbs are expected from 300
			// experience.
			a.fExpFactor = new Vector2(3f, 3f);
		});
		Animator anim = ia.GetComponent<Animator>();
		Assert.True(Engine.RunUntil(() => anim.GetBool("singlepunch"), 0.5f));
		// Cleared by hand because AnimatorStates never clears bools; a new true can then only come
		// from the AI's next evaluation.
		anim.SetBool("singlepunch", false);
		// The 1.9 s with no punch and then the 0.2 s window pin the period near 2 s for MEDIUM
		// with this array.
		Engine.Run(1.9f);
		Assert.False(anim.GetBool("singlepunch"));
		Assert.True(Engine.RunUntil(() => anim.GetBool("singlepunch"), 0.2f));

		PersistentData pData = PersistentData.pData;
		float exp = pData.totalExp;
		// 100000 far exceeds the 100 health the threshold tests imply (three hits of 30 leave 10).
		Hit(ia, 100000f);
		// Unity's overloaded equality makes a destroyed component compare equal to null, so this
		// waits for the enemy to be removed.
		Assert.True(Engine.RunUntil(() => ia == null, 3f));
		Assert.Equal(300f, pData.totalExp - exp);
		Assert.Equal(3, Engine.LiveObjects().Count(g => g.name == "orb(Clone)"));
		Assert.Equal(0, LevelEnemies.Instance.CountEnemies());
	}

	static float Period(Animator anim, string condition)
	{
		// The first firing only starts the clock; clearing the bool lets the next firing be timed
		// from a known point.
		Assert.True(Engine.RunUntil(() => anim.GetBool(condition), 0.5f));
		anim.SetBool(condition, false);
		float from = Time.time;
		Assert.True(Engine.RunUntil(() => anim.GetBool(condition), 5f));
		return Time.time - from;
	}

	[Theory]
	[InlineData(E_DLevel.EASY, 3f, Punch, 3f, "singlepunch")]
	[InlineData(E_DLevel.MEDIUM, 0f, Punch, 1.5f, "singlepunch")]
	[InlineData(E_DLevel.NEWGAMEPLUS, 1f, Breath, 1f, "breath")]
	public void ThePeriodFollowsTheDifficultyAndNewGamePlusHasItsOwnTree(E_DLevel level, float entry, int plusAction, float period, string ran)
	{
		// The normal tree always punches, and the newGamePlusTree punches at EASY and MEDIUM but
		// breathes at NEWGAMEPLUS, so "breath" firing shows that the second tree replaced the
		// first.
		ProcasianIA ia = Procasian(Node(-1, Punch), e =>
		{
			ProcasianIA p = e.GetComponent<ProcasianIA>();
			p.fEvaluatePeriod = 1.5f;
			p.EvaluateByDifficulty = new[] { 0f, 0f, 0f, 0f };
			// Only the tested level's entry is set. EASY with 3 gives a period of 3 s, MEDIUM with
			// 0 falls back to fEvaluatePeriod of 1.5 s, and NEWGAMEPLUS with 1 gives 1 s.
			p.EvaluateByDifficulty[(int)level - 1] = entry;
			p.newGamePlusTree = new TextAsset(Node(-1, plusAction));
		}, level);
		// Compared to one decimal place, so the engine's step size does not fail the timing.
		Assert.Equal(period, Period(ia.GetComponent<Animator>(), ran), 1);
	}

	[Theory]
	[InlineData(0, -1, "breath")]
	[InlineData(100, -1, "singlepunch")]
	[InlineData(100, 5, "")]
	[InlineData(-1, 5, "breath")]
	[InlineData(-1, -1, "singlepunch")]
	public void TheFirstLinkThatHoldsEndsTheSiblingsAndARandomGateHoldsWhenPassed(int gate, int condition, string ran)
	{
		// Rows: gate 0 never passes, so the second child breathes; gate 100 passes and condition
		// -1 holds, so it punches; gate 100 with condition 5 runs nothing, since the passed gate
		// still ends the siblings; "$" with condition 5 lets the next sibling breathe; "$" with -1
		// punches.
		string first = (gate < 0 ? "$\n" : "%" + gate + "\n") + Node(condition, Punch);
		Animator anim = Procasian(Node(-1, -1, first, "$\n" + Node(-1, Breath))).GetComponent<Animator>();
		Engine.Run(0.5f);
		// The set bools are joined in a fixed order, so "" means neither action ran within the
		// half second.
		Assert.Equal(ran, string.Concat(new[] { "singlepunch", "breath" }.Where(anim.GetBool)));
	}

	/// <summary>A scene's cutscene zone (started by message) whose one cutscene sends "Done" to
	/// inbox as it starts.</summary>
	static InteractArea Cutscene(Inbox inbox)
	{
		InteractArea cut = Scene.Add<InteractArea>(Scene.Object("Cutscene"));
		cut.posibleCutscenes = new[] { Scene.Add<CutscenePlayer>(Scene.Object("Cutscene", cut.transform), c =>
		{
			// The cutscene cannot be skipped, and its start message is the only sign that the talk
			// began.
			c.canSkipSequence = false;
			c.msgOnStart = "Done";
			c.startMsgTarget = inbox.gameObject;
		}) };
		return cut;
	}

	[Fact]
	public void AnHpThresholdStartsItsTalkAndSendsItsActionOnceWhenCrossed()
	{
		Inbox inbox = null;
		ProcasianIA ia = Procasian(Node(-1, -1), e =>
		{
			ProcasianIA p = e.GetComponent<ProcasianIA>();
			// Both thresholds are at 50%: the first 30-damage hit leaves 70 health and changes
			// nothing, and the second leaves 40, crossing 50%, so vulnerableToChar becomes Ergo.
			p.hpPercentToAction = new[] { 0.5f };
			p.hpPercentAction = new[] { "AffectedByErgo" };
			inbox = Scene.Add<Inbox>(Scene.Object("Inbox"));
			p.hpPercentToTalk = new[] { 0.5f };
			p.combatTalk = new[] { Cutscene(inbox) };
		});
		foreach (PlayableCharacters expected in new[] { PlayableCharacters.Both, PlayableCharacters.Ergo })
		{
			Hit(ia, 30f, DamageType.TRUE);
			Engine.Step();
			Assert.Equal(expected, ia.vulnerableToChar);
		}
		// After the reset, the third hit drops health to 10 through the already-crossed 50% mark,
		// and vulnerableToChar staying Both shows the action is not sent again; the 5 s wait lets
		// the first talk play out.
		ia.vulnerableToChar = PlayableCharacters.Both;
		Engine.Run(5f);
		Hit(ia, 30f, DamageType.TRUE);
		Engine.Run(1f);
		Assert.Equal(PlayableCharacters.Both, ia.vulnerableToChar);
		Assert.Equal(10f, ia.enemyAttributes.Health);
		// The talk started once even though two hits went below its threshold.
		Assert.Equal(1, inbox.got);
		Assert.True(Engine.RunUntil(() => LevelEnemies.Instance.GetCurrentCutscene() == null, 5f));
	}

	[Fact]
	public void AProcasianToldToAppearPlaysItsSpawn()
	{
		ProcasianIA ia = Procasian(Node(-1, -1));
		// The animator should reach the "spawntype1" state within a second of this message.
		ia.SendMessage("Aparece");
		Assert.True(Engine.RunUntil(() => ia.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("spawntype1"), 1f));
	}

	[Fact]
	public void HpThresholdsGivenOutOfOrderEachSendTheirActionWhenCrossed()
	{
		ProcasianIA ia = Procasian(Node(-1, -1), e =>
		{
			e.AddComponent<Inbox>();
			// The thresholds are out of order on purpose. Hits of 60, 20 and 15 leave 40, 20 and 5
			// health, crossing 0.5, 0.3 and 0.1 in turn, one per hit.
			e.GetComponent<ProcasianIA>().hpPercentToAction = new[] { 0.3f, 0.5f, 0.1f };
			e.GetComponent<ProcasianIA>().hpPercentAction = new[] { "Done", "Done", "Done" };
		});
		foreach (float damage in new[] { 60f, 20f, 15f })
		{
			Hit(ia, damage, DamageType.TRUE);
			Engine.Step();
		}
		// The Inbox is on the enemy itself, so all three "Done" actions are counted there.
		Assert.Equal(3, ia.GetComponent<Inbox>().got);
	}

	[Fact]
	public void AnEnemyFallingIntoAFallTriggerDies()
	{
		GameObject fall = Scene.Object("Fall");
		fall.transform.position = new Vector3(0f, -20f, 0f);
		BoxCollider box = fall.AddComponent<BoxCollider>();
		box.isTrigger = true;
		// A 50 x 4 x 50 trigger at y -20 encloses the point the enemy is moved to below.
		box.size = new Vector3(50f, 4f, 50f);
		Scene.Add<FallTrigger>(fall);
		ProcasianIA ia = Procasian(Node(-1, -1));
		ia.transform.position = new Vector3(0f, -20f, 0f);
		Assert.True(Engine.RunUntil(() => ia == null, 6f));
		Assert.Equal(0, LevelEnemies.Instance.CountEnemies());
	}

	static T Part<T>(GameObject e, string name) where T : Component
	{
		// Adds a child of the enemy named name and returns its new component, for filling an AI's
		// object fields.
		return Scene.Object(name, e.transform).AddComponent<T>();
	}

	/// <summary>The inspector data each AI's scripts need beyond the plain enemy.</summary>
	static readonly Dictionary<Type, Action<GameObject>> Inspector = new Dictionary<Type, Action<GameObject>>
	{
		{ typeof(MehirimIA), e =>
		{
			MehirimIA m = e.GetComponent<MehirimIA>();
			m.sparkRScythe = Part<ParticleSystem>(e, "SparkR");
			m.sparkLScythe = Part<ParticleSystem>(e, "SparkL");
			m.deathSequence = Part<InteractArea>(e, "DeathCut");
		} },
		{ typeof(KappelIA), e => e.GetComponent<KappelIA>().fallingPlayer = Part<PlayerInsider>(e, "Falling") },
		{ typeof(MalekithIA), e => e.GetComponent<EnemyAttributes>().isBoss = true },
		{ typeof(MalachiIA), e => e.GetComponent<MalachiIA>().activeAgainst = PlayerNames.Bearer },
		{ typeof(ErgoIA), e => e.GetComponent<AnimatorStates>().idle = "IdleRun" },
		{ typeof(ElienaiIA), e => Talks(e.GetComponent<ElienaiIA>()) },
		{ typeof(WandererIA), e => Talks(e.GetComponent<WandererIA>()) },
		{ typeof(RedLadyIA), e =>
		{
			RedLadyIA r = e.GetComponent<RedLadyIA>();
			r.hatPos = Scene.Object("Hat", e.transform);
			r.hatPhys = Scene.Prefab("hat");
			r.hatPhys.AddComponent<MeshCollider>();
		} },
		{ typeof(GateIA), e =>
		{
			GateIA g = e.GetComponent<GateIA>();
			g.fireWall = Part<ParticleSystem>(e, "FireWall");
			g.passBlock = Part<BoxCollider>(e, "PassBlock");
		} },
		{ typeof(DarkSoulIA), e =>
		{
			DarkSoulIA d = e.GetComponent<DarkSoulIA>();
			e.GetComponent<AnimatorStates>().idle = "chase";
			d.attackCollider = Part<BoxCollider>(e, "Bite");
			d.selfLight = Part<Light>(e, "Light");
		} },
	};

	/// <summary>The talk zone and the visible switch of the enemies that talk.</summary>
	static void Talks(IA ia)
	{
		InteractArea talk = Part<InteractArea>(ia.gameObject, "Talk");
		// Both children get trigger boxes; the talk zone is set to start on trigger enter, and the
		// visible switch drives the enemy's own animator.
		talk.gameObject.AddComponent<BoxCollider>().isTrigger = true;
		talk.triggerMode = TriggerMode.TriggerEnter;
		AnimatorSetBool visible = Part<AnimatorSetBool>(ia.gameObject, "Visible");
		visible.gameObject.AddComponent<BoxCollider>().isTrigger = true;
		visible.animator = ia.GetComponent<Animator>();
		// Set by field name through reflection because the method takes any IA. GetField finds
		// public instance fields only, so a missing field gives null and SetValue then throws.
		ia.GetType().GetField("talkBox").SetValue(ia, talk);
		ia.GetType().GetField("visibleController").SetValue(ia, visible);
	}

	/// <summary>An enemy of AI type ai, with its inspector data and setup, spawned by the wave a unit
	/// from the player and run a little.</summary>
	static IA Spawn(Type ai, string tree, Action<GameObject> setup = null)
	{
		Action<GameObject> inspector;
		// When there is no entry, inspector stays null, and null + setup gives setup alone; when
		// both exist, the combined delegate runs inspector first, then setup.
		Inspector.TryGetValue(ai, out inspector);
		// The AI type is known only at run time, so the generic Prefab is closed by reflection;
		// NonPublic is needed because Prefab is internal, and the name alone finds it since it has
		// no overloads.
		GameObject prefab = (GameObject)typeof(EnemyTests).GetMethod("Prefab", BindingFlags.Static | BindingFlags.NonPublic)
			.MakeGenericMethod(ai).Invoke(null, new object[] { tree, inspector + setup });
		Enter(Level(null, prefab));
		Engine.Run(0.05f);
		IA ia = (IA)UnityEngine.Object.FindObjectOfType(ai);
		// A wanderer shows itself when its scene says so (nothing in the scripts starts it).
		if (ai == typeof(WandererIA)) ia.SendMessage("Aparece");
		return ia;
	}

	[Theory]
	[InlineData(typeof(MarionetteIA), 3, "combo1")]
	[InlineData(typeof(CherubIA), 4, "combo")]
	[InlineData(typeof(DjinIA), 3, "attack1")]
	[InlineData(typeof(DroneIA), 3, "attack")]
	[InlineData(typeof(NothFishIA), 3, "attackmaw1")]
	[InlineData(typeof(ProcasianIA), 3, "singlepunch")]
	[InlineData(typeof(HumanothIA), 3, "tail")]
	[InlineData(typeof(AngelGolemIA), 3, "sword")]
	[InlineData(typeof(DarkstarIA), 1, "magicbeam")]
	[InlineData(typeof(DarkSoulIA), 1, "sidevar0")]
	[InlineData(typeof(DragonWormIA), 2, "attack1")]
	[InlineData(typeof(WandererIA), 1, "fadeout")]
	[InlineData(typeof(MehirimIA), 3, "smash")]
	[InlineData(typeof(KappelIA), 6, "attack1")]
	[InlineData(typeof(MalekithIA), 5, "charge")]
	[InlineData(typeof(MalachiIA), 1, "lateralwalk")]
	[InlineData(typeof(NamelessIA), 3, "combo1")]
	[InlineData(typeof(RedLadyIA), 1, "beam")]
	[InlineData(typeof(RomeoIA), 5, "swordsphere")]
	[InlineData(typeof(ErgoIA), 5, "combo1")]
	[InlineData(typeof(BaalHumanIA), 10, "movlateral")]
	[InlineData(typeof(BaalGateIA), 1, "handbeam")]
	public void EachAiRunsItsOwnActionWhenItsConditionHolds(Type ai, int action, string condition)
	{
		// Each row gives the AI, the tree action that should run while the player is near, and the
		// animator bool that action is expected to set within 3 s.
		Animator anim = Spawn(ai, Node(Near, action)).GetComponent<Animator>();
		bool ok = Engine.RunUntil(() => anim.GetBool(condition), 3f);
		Assert.True(ok);
	}

	/// <summary>
	/// Assigned to the switch field of AIs that have one, so their death should activate it.
	/// </summary>
	const E_PSwitchs Own = E_PSwitchs.NAMELESS_FINALFIGHT;

	[Theory]
	[InlineData(typeof(MehirimIA), E_PSwitchs.MEHIRIM_DEFEATED)]
	[InlineData(typeof(WandererIA), Own)]
	[InlineData(typeof(ElienaiIA), Own)]
	public void ItsDeathSetsTheEnemysSwitch(Type ai, E_PSwitchs sw)
	{
		IA ia = Spawn(ai, Node(-1, -1), e =>
		{
			// The field name comes from the type name, so "WandererIA" gives "wandererSwitch".
			// When there is no such field, nothing is set and the AI's own switch is expected.
			FieldInfo f = ai.GetField(ai.Name.Replace("IA", "").ToLower() + "Switch");
			if (f != null) f.SetValue(e.GetComponent(ai), sw);
		});
		Engine.Run(0.5f);
		Hit(ia, 100000f, DamageType.TRUE);
		Assert.True(Engine.RunUntil(() => PersistentData.pData.Switchs.IsActive(sw), 5f));
	}

	[Theory]
	[InlineData(typeof(GenericIA), "onDeathMsgTarget")]
	[InlineData(typeof(GateIA), "targetMsg")]
	[InlineData(typeof(NamelessIA), "targetMsg")]
	[InlineData(typeof(RedLadyIA), "targetMsg")]
	[InlineData(typeof(RomeoIA), "targetMsg")]
	public void ItsDeathSendsItsMessage(Type ai, string target)
	{
		Inbox inbox = null;
		IA ia = Spawn(ai, Node(-1, -1), e =>
		{
			inbox = Scene.Add<Inbox>(Scene.Object("Inbox"));
			// The message field is shared across these AIs, but the target field's name differs,
			// so the row supplies it.
			ai.GetField("onDeathMsg").SetValue(e.GetComponent(ai), "Done");
			ai.GetField(target).SetValue(e.GetComponent(ai), inbox.gameObject);
		});
		Engine.Run(0.5f);
		Hit(ia, 100000f, DamageType.TRUE);
		Assert.True(Engine.RunUntil(() => inbox.got > 0, 6f));
		// One more second after the first message arrives checks that the death does not send it
		// twice.
		Engine.Run(1f);
		Assert.Equal(1, inbox.got);
	}

	[Fact]
	public void ADroneCanBeHurtAgainOnceItsHardHurtEnds()
	{
		IA ia = Spawn(typeof(DroneIA), Node(-1, -1));
		Engine.Run(1f);
		// Two HARD hits of 10, 2 s apart, must both land: health 100 to 90, then 80.
		foreach (float health in new[] { 90f, 80f })
		{
			DamageTests.Attack("Enemy", 10f, ia.transform.position + Vector3.up, a => a.AttackType = AttackType.HARD);
			Engine.Run(2f);
			Assert.Equal(health, ia.enemyAttributes.Health);
		}
	}

	[Theory]
	[InlineData(typeof(BaalHumanIA))]
	[InlineData(typeof(MarionetteIA))]
	public void ABeamStartedWhileTheLastOneFadesIsCast(Type ai)
	{
		IA ia = Spawn(ai, Node(-1, -1), e => ai.GetField("kaiserPrefab").SetValue(e.GetComponent(ai), Scene.Prefab("beam")));
		// These animation events are sent in the same frame; after 0.1 s exactly one beam clone is
		// expected, so the second start is not lost while the first beam fades.
		foreach (string animationEvent in new[] { "StartKaiser", "DestroyKaiser", "StartKaiser" }) ia.SendMessage(animationEvent);
		Engine.Run(0.1f);
		Assert.Single(Engine.LiveObjects(), g => g.name == "beam(Clone)");
	}

	[Fact]
	public void ADarkSoulsDeathRunsOnce()
	{
		Inbox trail = null;
		IA ia = Spawn(typeof(DarkSoulIA), Node(-1, -1), e =>
		{
			trail = Scene.Add<Inbox>(Scene.Object("Trail"));
			DarkSoulIA d = e.GetComponent<DarkSoulIA>();
			d.trailGob = new[] { trail.gameObject };
			// Short waits keep the whole death within the 5 s the test allows.
			d.deathEffectWait = 0.1f;
			d.afterEffectDeathIn = 1f;
		});
		Hit(ia, 100000f, DamageType.TRUE);
		Assert.True(Engine.RunUntil(() => ia == null, 5f));
		// The trail object receives exactly one message over the whole death.
		Assert.Equal(1, trail.got);
	}

	/// <summary>An enemy placed in the level, as a boss scene holds it, a unit from the player.</summary>
	static T Place<T>(GameObject prefab) where T : IA
	{
		// Created directly rather than through the wave or the pool, at the spawn point's
		// position.
		return ((GameObject)UnityEngine.Object.Instantiate(prefab, WavePos + Vector3.forward, Quaternion.identity)).GetComponent<T>();
	}

	static bool Active(E_PSwitchs sw) { return PersistentData.pData.Switchs.IsActive(sw); }

	[Fact]
	public void MalachisTwoFormsMustBothDieToDefeatIt()
	{
		GameObject prefab = Prefab<MalachiIA>(Node(-1, -1), e =>
		{
			MalachiIA m = e.GetComponent<MalachiIA>();
			m.deathCut = Part<InteractArea>(e, "DeathCut");
			m.resurrectionCut = Part<InteractArea>(e, "Resurrection");
		});
		// A level with no enemy prefabs; the player enters before both forms are placed.
		Enter(Level(null));
		// Two instances of one prefab, each pointed at the other, one per player character.
		MalachiIA bearer = Place<MalachiIA>(prefab), ergo = Place<MalachiIA>(prefab);
		bearer.activeAgainst = PlayerNames.Bearer;
		ergo.activeAgainst = PlayerNames.Ergo;
		bearer.otherForm = ergo;
		ergo.otherForm = bearer;
		Engine.Run(0.5f);

		Hit(bearer, 100000f, DamageType.TRUE);
		Engine.Run(1f);
		Assert.False(Active(E_PSwitchs.NAMELESS_DEFEATED));
		Hit(ergo, 100000f, DamageType.TRUE);
		Assert.True(Engine.RunUntil(() => Active(E_PSwitchs.NAMELESS_DEFEATED), 3f));
	}

	[Fact]
	public void KappelsLastPhaseTakesAFixedDamagePerHitAndItsEndSetsItsSwitch()
	{
		KappelIA k = (KappelIA)Spawn(typeof(KappelIA), Node(-1, -1), e =>
		{
			KappelIA a = e.GetComponent<KappelIA>();
			a.ultimaFaseCutscene = Part<InteractArea>(e, "LastPhase");
			a.preWhiteFade = Part<InteractArea>(e, "WhiteFade");
			a.endBossCut = Part<InteractArea>(e, "End");
			// One transform serves as both the boss's and the player's last-phase point.
			a.lastPhaseBossPoint = a.lastPhasePlayerPoint = Scene.Object("Point", e.transform).transform;
			a.effectsLastPhase = new[] { Scene.Prefab("ray") };
			a.effectsLastPhaseOffset = new[] { Vector3.zero };
			a.delayRayosLastPhase = new[] { 1f };
			a.ultimaFaseHP = 60;
		});
		Engine.Run(0.5f);
		// 30 damage takes health from 100 to 70 before the last phase.
		Hit(k, 30f, DamageType.TRUE);
		Engine.Run(1f);
		Assert.Equal(70f, k.enemyAttributes.Health);
		Hit(k, 100000f, DamageType.TRUE);
		Engine.Run(4.5f);
		// The huge hit stops at ultimaFaseHP (60) instead of killing, and the switch stays off.
		Assert.Equal(60f, k.enemyAttributes.Health);
		Assert.False(Active(E_PSwitchs.JONATHAN_DEFEATED));

		// A 1-damage hit now costs 50 (60 to 10), so last-phase hits remove a fixed amount, and
		// the next hit ends the fight.
		Hit(k, 1f, DamageType.TRUE);
		Engine.Run(2.5f);
		Assert.Equal(10f, k.enemyAttributes.Health);
		Hit(k, 1f, DamageType.TRUE);
		Assert.True(Engine.RunUntil(() => Active(E_PSwitchs.JONATHAN_DEFEATED), 1f));
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void TheBaalGateLaunchesItsChainsWhileThePlayerIsInsideAChainActivator(bool inside)
	{
		GameObject prefab = Prefab<BaalGateIA>(Node(-1, -1), e =>
		{
			BaalGateIA b = e.GetComponent<BaalGateIA>();
			// No static chains, a fixed 0.5 s wait and a set ground layer, so the only chain is
			// the throwable one given below.
			b.staticChains = new EnemyAttributes[0];
			b.chainWaitRange = new Vector2(0.5f, 0.5f);
			b.groundLayer = 1;
		});
		Level(null);
		GameObject chain = Scene.Object("Chain");
		EnemyAttributes chainAttributes = Scene.Add<EnemyAttributes>(chain, a => a.iHealth = 10f);
		GameObject activator = new GameObject("ChainActivator");
		// Inside means the activator shares WavePos with the player after Enter; otherwise it sits
		// at -WavePos, away from the player.
		activator.transform.position = inside ? WavePos : -WavePos;
		activator.AddComponent<BoxCollider>().isTrigger = true;
		BaalGateIA baal = Place<BaalGateIA>(prefab);
		baal.throwableChains = new[] { chainAttributes };
		Scene.Add<ChainActivator>(activator, c => c.baal = baal);
		Enter(LevelEnemies.Instance);

		Engine.Run(2f);
		Assert.Equal(inside, chain.activeSelf);
		// A launched chain ends at the player's z.
		if (inside) Assert.Equal(WavePos.z, chain.transform.position.z);
	}

	static T Trigger<T>(string name, Vector3 at) where T : Component
	{
		// A root object with a default-sized trigger box, unlike Scene.Object children.
		GameObject go = new GameObject(name);
		go.transform.position = at;
		go.AddComponent<BoxCollider>().isTrigger = true;
		return go.AddComponent<T>();
	}

	[Fact]
	public void LeavingEverySafeZoneWhileMalekithSearchesKillsThePlayer()
	{
		GameObject prefab = Prefab<MalekithIA>(Node(-1, -1), e =>
		{
			MalekithIA m = e.GetComponent<MalekithIA>();
			m.searcherMalekith = true;
			m.searchCut = Part<InteractArea>(e, "SearchCut");
		});
		LevelEnemies lvl = Level(null);
		MalekithIA malekith = Place<MalekithIA>(prefab);
		MalekithSearcher searcher = new GameObject("Searcher").AddComponent<MalekithSearcher>();
		searcher.malekith = malekith;
		// The safe zone and the new-search zone both sit at WavePos, so the player starts inside
		// them.
		Trigger<MalekithSearchSafeZone>("SafeZone", WavePos).malekithSearch = searcher;
		MalekithSearchNewZone zone = Trigger<MalekithSearchNewZone>("NewZone", WavePos);
		zone.malekith = malekith;
		zone.closePoint = new GameObject("Close").AddComponent<TeleportPoint>();
		zone.farPoint = new GameObject("Far").AddComponent<TeleportPoint>();
		zone.startsClose = true;
		Enter(lvl);
		Animator anim = malekith.GetComponent<Animator>();
		// Set at once by entering the new-search zone, before any animation event.
		Assert.True(anim.GetBool("forceDown"));
		// Sent directly because AnimatorStates plays no animation events.
		foreach (string animationEvent in new[] { "SearchDown", "StartSearch" }) malekith.SendMessage(animationEvent);
		Engine.Run(0.5f);
		Assert.True(malekith.searching);
		Assert.False(anim.GetBool("kill"));

		// -WavePos is outside both triggers, so the player has left every safe zone.
		lvl.PlayerGObj.transform.position = -WavePos;
		Engine.Run(0.1f);
		Assert.True(anim.GetBool("kill"));
		// Sent in order, as the kill animation would fire them, and the death menu should then
		// appear once.
		foreach (string animationEvent in new[] { "RemovePlayerControl", "DeathScreen" }) malekith.SendMessage(animationEvent);
		Engine.Step();
		Assert.Single(Engine.LiveObjects().Where(g => g.name == "deathMenu(Clone)"));
	}

	[Fact]
	public void AMinorHydraHeadHurtsItsGreaterHeadAndRespawnsUntilTheGreaterHeadDies()
	{
		GameObject minor = Prefab<DragonWormIA>(Node(-1, -1));
		GameObject greater = Prefab<DragonWormIA>(Node(-1, -1), e =>
		{
			DragonWormIA d = e.GetComponent<DragonWormIA>();
			d.isGreater = true;
			d.minorHydraPrefab = minor;
			// Zero delay and 1 s respawn keep the test short; each minor death should cost the
			// greater head 30 health.
			d.minorAppearsIn = Vector2.zero;
			d.minorHydraDeathDamage = 30;
			d.minorHydraRespawnTime = 1f;
		});
		// Only the greater head is in the wave; the wave also gets a TeleportPoint child with
		// specialValue 1, and the minor head then appears without being listed.
		Enter(Level(w => Scene.Object("MinorPoint", w.transform).AddComponent<TeleportPoint>().specialValue = 1, greater));
		Engine.Run(0.5f);
		DragonWormIA[] heads = UnityEngine.Object.FindObjectsOfType<DragonWormIA>();
		DragonWormIA head = heads.Single(h => h.isGreater), first = heads.Single(h => !h.isGreater);

		Hit(first, 100000f, DamageType.TRUE);
		Assert.True(Engine.RunUntil(() => first == null, 3f));
		// The minor head's death costs the greater head 30: 100 to 70.
		Assert.Equal(70f, head.enemyAttributes.Health);
		// Within 2 s a new minor head appears, making two heads again.
		Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectsOfType<DragonWormIA>().Length == 2, 2f));

		Hit(head, 100000f, DamageType.TRUE);
		// The greater head's death must remove the minor head as well.
		Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectsOfType<DragonWormIA>().Length == 0, 6f));
	}

	[Fact]
	public void TheFolkloreRockKeepsItsStateInItsSwitchAndItsLastStateDropsItsSouls()
	{
		GameObject prefab = Prefab<FolkRockIA>(Node(-1, -1), e =>
		{
			FolkRockIA r = e.GetComponent<FolkRockIA>();
			GameObject platform = Scene.Object("Platform", e.transform);
			// Starts inactive so the first state change is seen turning it on.
			platform.SetActive(false);
			r.platforms = new[] { platform };
			r.rays = new GameObject[0];
			e.GetComponent<EnemyAttributes>().experiencia = 300;
		});
		Enter(Level(null));
		FolkRockIA rock = Place<FolkRockIA>(prefab);
		GameObject platform = rock.platforms[0];
		Engine.Run(0.5f);
		PersistentData pData = PersistentData.pData;
		float exp = pData.totalExp;

		rock.SendMessage("IncreaseState");
		// Checked with no step in between, so the first IncreaseState acts within the message
		// call.
		Assert.True(platform.activeSelf);
		Assert.Equal(1, pData.Switchs.GetValue(E_PSwitchs.FOLKLORE_ROCK));
		for (int i = 0; i < 3; i++) rock.SendMessage("IncreaseState");
		Engine.Run(0.5f);
		Assert.False(platform.activeSelf);
		// Four increases take the switch to 4; that last state turns the platform back off and
		// grants the 300 experience.
		Assert.Equal(4, pData.Switchs.GetValue(E_PSwitchs.FOLKLORE_ROCK));
		Assert.Equal(300f, pData.totalExp - exp);
	}

	[Theory]
	[InlineData(typeof(ErgoIA))]
	[InlineData(typeof(BaalHumanIA))]
	[InlineData(typeof(BaalGateIA))]
	public void ItsDeathPlaysItsDeathCutscene(Type ai)
	{
		Inbox inbox = null;
		IA ia = Spawn(ai, Node(-1, -1), e =>
		{
			inbox = Scene.Add<Inbox>(Scene.Object("Inbox"));
			ai.GetField("deathCut").SetValue(e.GetComponent(ai), Cutscene(inbox));
			e.GetComponent<EnemyAttributes>().isBoss = true;
			// Only some of these AIs have a rayRemover field, hence the null check.
			FieldInfo rays = ai.GetField("rayRemover");
			if (rays != null) rays.SetValue(e.GetComponent(ai), Scene.Object("RayRemover", e.transform));
		});
		Engine.Run(0.5f);
		Hit(ia, 100000f, DamageType.TRUE);
		Assert.True(Engine.RunUntil(() => inbox.got > 0, 6f));
		// The death cutscene must start, then finish, leaving no current cutscene.
		Assert.True(Engine.RunUntil(() => LevelEnemies.Instance.GetCurrentCutscene() == null, 5f));
	}

	[Theory]
	[InlineData(5, 16f)]
	[InlineData(4, 21f)]
	public void ATeleportGoesToTheChosenPointOfItsWave(int action, float z)
	{
		IA ia = null;
		LevelEnemies lvl = Level(w =>
		{
			// The enemy spawns at z 11, so the point at 11.5 lies within ignoredNearTpDist (2) and
			// is skipped. Action 5 is expected to land at 16 and action 4 at 21.
			foreach (float at in new[] { 11.5f, 16f, 21f })
			{
				TeleportPoint p = Scene.Object("TeleportPoint", w.transform).AddComponent<TeleportPoint>();
				p.transform.position = new Vector3(0f, 0f, at);
				p.allowedDistance = 0f;
			}
		}, Prefab<DarkstarIA>(Node(-1, action), e => e.GetComponent<DarkstarIA>().ignoredNearTpDist = 2f));
		Enter(lvl);
		Engine.Run(0.05f);
		ia = UnityEngine.Object.FindObjectOfType<DarkstarIA>();
		Assert.True(Engine.RunUntil(() => ia.GetComponent<Animator>().GetBool("teleport"), 3f));
		// Sent directly, and position is read at once, so the teleport takes place within the
		// message call.
		ia.SendMessage("TeleportToPlace");
		Assert.Equal(z, ia.transform.position.z);
	}

	[Fact]
	public void TheCathedralGateEventSpawnsTheGateForThirtySecondsThenOpensThePass()
	{
		GameObject door = Scene.Object("Door");
		door.AddComponent<AudioSource>();
		Animation anim = door.AddComponent<Animation>();
		// Clip names the gate event plays on the door, each one second long.
		foreach (string clip in new[] { "cat-puerta-pasillo-sube", "cat-puerta-pasillo-baja" }) anim.AddClip(new AnimationClip(clip, 1f), clip);
		GameObject camera = Scene.Object("CameraSeal");
		camera.AddComponent<BoxCollider>().isTrigger = true;
		GameObject clock = Scene.Object("Clock");
		GateOfCatedral cathedral = Scene.Add<GateOfCatedral>(Scene.Object("Cathedral"), c =>
		{
			c.doorAnim = anim;
			// The gate comes from the same prefab setup Spawn uses for GateIA, so fireWall and
			// passBlock exist.
			c.enemyGate = Prefab<GateIA>(Node(-1, -1), Inspector[typeof(GateIA)]).GetComponent<GateIA>();
			c.sealFastText = Scene.Add<InteractArea>(Scene.Object("SealText"), i => i.triggerMode = TriggerMode.TriggerEnter);
			c.pasilloCamara = Scene.Add<InteractArea>(Scene.Object("Corridor"), i => i.triggerMode = TriggerMode.TriggerEnter);
			c.cameraSeal = Scene.Add<FollowCamera>(camera);
			c.clockGob = clock;
			c.clockTimer = clock.AddComponent<UISprite>();
		});
		LevelEnemies lvl = Level(null);
		// The level's only wave serves as both the defender wave and the gate's other-enemies
		// wave.
		cathedral.defenderGate = cathedral.enemyGate.otherEnemiesWave = UnityEngine.Object.FindObjectOfType<EnemiesWave>();
		Engine.Step();

		cathedral.SendMessage("ActivateEvent");
		// At 29 s, before the thirty seconds are up, the gate should be the one live enemy and the
		// clock should still show.
		Engine.Run(29f);
		GateIA gate = UnityEngine.Object.FindObjectOfType<GateIA>();
		Assert.NotNull(gate);
		Assert.Equal(1, lvl.CountEnemies());
		Assert.True(clock.activeSelf);
		// At 30.5 s the clock is hidden and the fire wall stops emitting; 4 s later the pass block
		// is off and the gate is gone.
		Engine.Run(1.5f);
		Assert.False(clock.activeSelf);
		Assert.False(gate.fireWall.enableEmission);
		Engine.Run(4f);
		Assert.False(gate.passBlock.enabled);
		Assert.False(gate.gameObject.activeSelf);
	}
}
