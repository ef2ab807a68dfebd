// The puzzles, the platforms and the area managers, each in a level built as the scene
// holds it (LevelTest, in SwitchTests.cs). Messages that cutscenes, talks and switches send are
// sent as they would send them.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class PuzzleTests : LevelTest
{
	/// <summary>
	/// Expected symbols are 2,0,1. The stray Symbol1 sent first does not stop the 2,0,1 that
	/// follows from opening the door. One more Symbol1 afterwards shuts it at once, with no wait,
	/// and the close clip is the last sound the door's AudioSource played.
	/// </summary>
	[Fact]
	public void TheCathedralDoorOpensOnItsSymbolSequenceAndClosesOnAWrongOne()
	{
		// Across these tests, an object made with Hidden and handed to Cutscene turning active is
		// how a test tells that the cutscene played.
		GameObject shown = Hidden("Shown"), open = Scene.Object("Open"), closed = Scene.Object("Closed");
		InteractArea cut = Cutscene(shown);
		GameObject go = Scene.Object("Door");
		AudioSource audio = go.AddComponent<AudioSource>();
		PuertaCatedral door = Scene.Add<PuertaCatedral>(go, d =>
		{
			d.openDoor = open;
			d.closedDoor = closed;
			d.puerta = Scene.Object("Puerta", go.transform).AddComponent<Animator>();
			d.camera = cut;
			d.correctSymbols = new[] { 2, 0, 1 };
			d.closeDoorSound = new AudioClip("close", 1f);
		});
		// With no switch set before the level is built, the open-door object starts hidden.
		Level();
		Assert.False(open.activeSelf);

		// Only the last three messages match 2,0,1, so the match is not spoiled by a wrong symbol
		// before it.
		foreach (string s in new[] { "Symbol1", "Symbol2", "Symbol0", "Symbol1" }) go.SendMessage(s);
		// Half a second passes before the checks, so the open, closed and cutscene states can
		// settle.
		Engine.Run(0.5f);
		Assert.True(open.activeSelf);
		Assert.False(closed.activeSelf);
		Assert.True(shown.activeSelf);

		// A wrong symbol after the door is open closes it within the same call, so no time is run
		// before the asserts.
		go.SendMessage("Symbol1");
		Assert.False(open.activeSelf);
		Assert.Equal("close", audio.m_Played.Last().name);
	}

	/// <summary>The letter-wheel lock under its talk: one wheel per correct value, ten letters each.</summary>
	static PuzleRueca Rueca(InteractArea show, DestroyBySwitch door, params int[] correct)
	{
		// The talk parent carries the AudioSource and InteractArea. The puzzle sits under it
		// inactive, so it only shows once Open wakes it.
		GameObject talk = Scene.Object("RuecaTalk");
		talk.AddComponent<AudioSource>();
		talk.AddComponent<InteractArea>();
		GameObject go = Scene.Object("Puzzle", talk.transform);
		go.SetActive(false);
		// Each correct value yields a group Wheel{i} > Axis > Rueca plus an Arrows object. The
		// tests read the Arrows object's active state as the mark of the selected wheel.
		RuecaInfo[] wheels = correct.Select((c, i) =>
		{
			Transform group = Scene.Object("Wheel" + i, go.transform).transform;
			return new RuecaInfo { rueca = Scene.Object("Rueca", Scene.Object("Axis", group).transform).transform, flechas = Scene.Object("Arrows", group), correctValue = c };
		}).ToArray();
		return Scene.Add<PuzleRueca>(go, r =>
		{
			r.puzzleCreator = wheels;
			// allRuecas holds the Wheel{i} group objects, found two parents up from each Rueca
			// transform.
			r.allRuecas = wheels.Select(w => w.rueca.parent.parent.gameObject).ToArray();
			r.puzzleSwitch = A;
			r.allPuzzles = new[] { A, B };
			r.showTrigger = show;
			r.toDeleteDoors = new[] { door };
			// One 0.2 s clip is shared by the turn, change-wheel and completed sounds.
			r.giraSound = r.otraRuecaSound = r.completedSound = new AudioClip("click", 0.2f);
		});
	}

	/// <summary>The talk opens the lock as its SendMessage action does: it wakes the object first.</summary>
	static void Open(Component puzzle)
	{
		puzzle.gameObject.SetActive(true);
		puzzle.SendMessage("ActivatePuzzle");
	}

	/// <summary>Sends each message (as the puzzle's talk, switch or key would) half a second apart.</summary>
	static void Turn(Component puzzle, params string[] moves)
	{
		// Time runs after every message, the last one included, so a caller's asserts see the
		// effect of its final move.
		foreach (string m in moves)
		{
			puzzle.SendMessage(m);
			Engine.Run(0.5f);
		}
	}

	/// <summary>
	/// Correct values are 1 and 9. Starting at 0, one MoveDown takes the first wheel to 1, and one
	/// MoveUp on the second wraps it to 9. That solves the lock: the switch is set, the door is
	/// destroyed, the cutscene plays and the puzzle hides.
	/// </summary>
	[Fact]
	public void TheLetterWheelsSetTheLockSwitchOpenTheDoorAndPlayTheCutscene()
	{
		GameObject shown = Hidden("Shown");
		DestroyBySwitch door = Door();
		PuzleRueca rueca = Rueca(Cutscene(shown), door, 1, 9);
		Level();
		Open(rueca);
		// Opening selects the first wheel, so its arrows are the ones shown.
		Assert.True(rueca.puzzleCreator[0].flechas.activeSelf);

		Turn(rueca, "MoveDown", "NextRueca", "MoveUp");
		// The extra half second lets the completion finish before the checks.
		Engine.Run(0.5f);
		Assert.True(Switchs.IsActive(A));
		// The comparison uses Unity's overloaded ==, which is true once the DestroyBySwitch has
		// been destroyed.
		Assert.True(door == null);
		Assert.True(shown.activeSelf);
		Assert.False(rueca.gameObject.activeSelf);
		// Ten letters give 36° each, so one MoveUp from 0 leaves z at 324. Subtracting 360 yields
		// −36, checked to one decimal place.
		Assert.Equal(-36f, rueca.puzzleCreator[1].rueca.localEulerAngles.z - 360f, 1);
	}

	/// <summary>
	/// Each pillar has its own mark. The switch sets only when both sit on their marks as a push
	/// finishes. The door clip then plays, the pillars are disabled, and the camera jumps to CamPos
	/// while the player loses control for under 1.2 s.
	/// </summary>
	[Fact]
	public void PushingThePillarsOntoTheirMarksOpensTheDungeonDoorBeforeTheCamera()
	{
		GameObject go = Scene.Object("Door3B"), camPos = Scene.Object("CamPos");
		camPos.transform.position = new Vector3(3f, 4f, 5f);
		go.AddComponent<AudioSource>();
		Animation anim = Clips(go, "Dungeon3B puerta");
		PushObject[] pillars = Enumerable.Range(0, 2).Select(i => Scene.Object("Pillar" + i)).Select(p => { p.AddComponent<AudioSource>(); return p.AddComponent<PushObject>(); }).ToArray();
		Scene.Add<Dungeon3BPuerta>(go, d =>
		{
			d.doorSwitch = A;
			d.allPillars = pillars;
			d.correctCoords = new[] { new Vector3(4f, 0f, 0f), new Vector3(8f, 0f, 0f) };
			d.camPos = camPos.transform;
		});
		LevelEnemies lvl = Level();

		// With only the first pillar placed, the check on PushFinishedMsg fails and the switch
		// stays off.
		pillars[0].transform.position = new Vector3(4f, 0f, 0f);
		go.SendMessage("PushFinishedMsg");
		Assert.False(Switchs.IsActive(A));
		// The position 8.05 is accepted for the mark at 8, so the comparison allows at least 0.05
		// of slack.
		pillars[1].transform.position = new Vector3(8.05f, 0f, 0f);
		go.SendMessage("PushFinishedMsg");

		Assert.True(Switchs.IsActive(A));
		Assert.True(anim.IsPlaying("Dungeon3B puerta"));
		Assert.False(pillars[0].enabled || pillars[1].enabled);
		Assert.Equal(camPos.transform.position, Camera.main.transform.position);
		Assert.False(lvl.playerHasControl);
		// Control is still off right after solving and returns within the 1.2 s run.
		Engine.Run(1.2f);
		Assert.True(lvl.playerHasControl);
	}

	/// <summary>n plain scene objects named name0, name1...</summary>
	static GameObject[] Objects(string name, int n)
	{
		return Enumerable.Range(0, n).Select(i => Scene.Object(name + i)).ToArray();
	}

	/// <summary>
	/// Four effect objects, four correct-step effects and two entrance objects. The correct door
	/// order is 2,4,1,3.
	/// </summary>
	static SpringGates Gates(GameObject reward, InteractArea camera)
	{
		return Scene.Add<SpringGates>(Scene.Object("Gates"), g =>
		{
			g.doorEffects = Objects("Effect", 4);
			g.correctDoorEffects = Objects("Correct", 4);
			g.alterEntrance = Objects("Entrance", 2);
			g.correctDoors = new[] { 2, 4, 1, 3 };
			g.puzzleCompleted = A;
			g.memoryReward = reward;
			g.rewardCamera = camera;
		});
	}

	/// <summary>
	/// Doors 2, 4, 1 are right but do not finish the run; door 3 completes it. Then the switch is
	/// set and both the memory reward and the camera cutscene show.
	/// </summary>
	[Fact]
	public void TheSpringGatesInTheRightOrderReleaseTheMemoryAndCamera()
	{
		GameObject memory = Hidden("Memory"), shown = Hidden("Shown");
		SpringGates gates = Gates(memory, Cutscene(shown));
		Level();

		Turn(gates, "Door2", "Door4", "Door1");
		// After three correct doors, only correctDoorEffects[2] is lit, not the ones for the
		// earlier steps.
		Assert.Equal(new[] { false, false, true, false }, gates.correctDoorEffects.Select(e => e.activeSelf));
		Assert.False(Switchs.IsActive(A));
		Turn(gates, "Door3");
		Assert.True(Switchs.IsActive(A));
		Assert.True(memory.activeSelf);
		Assert.True(shown.activeSelf);
	}

	/// <summary>The coloured columns: each seal with its turning rune, under the ruins manager.</summary>
	static RuinasFolkloreManager Columns(InteractArea show, DestroyBySwitch door, params int[] required)
	{
		// Two seals sit under the manager. Each has a rune child with a MeshRenderer whose
		// rotateThis starts disabled; charging the seal turns it on.
		GameObject go = Scene.Object("Ruinas");
		RuinasFolkloreManager manager = go.AddComponent<RuinasFolkloreManager>();
		manager.columns = Enumerable.Range(0, 2).Select(i =>
		{
			GameObject seal = Scene.Object("Seal" + i, go.transform);
			seal.AddComponent<AudioSource>();
			GameObject rune = Scene.Object("Rune", seal.transform);
			rune.AddComponent<MeshRenderer>();
			ColorChargeSeal c = seal.AddComponent<ColorChargeSeal>();
			// Each seal holds the manager it reports to, set here by hand.
			c.manager = manager;
			c.rotator = rune.AddComponent<rotateThis>();
			c.rotator.enabled = false;
			return c;
		}).ToArray();
		// Column i must end in requiredStates[i]. See the theory below: an empty array counts as
		// solved.
		manager.requiredStates = required;
		manager.puzzleSwitch = A;
		manager.toDeleteDoors = new[] { door };
		manager.showTrigger = show;
		return manager;
	}

	/// <summary>The seal's talk sends ActivateSeal; the player's animator takes the "activate"
	/// state as the condition's transition would, and the charge runs its time.</summary>
	static void Charge(Component seal)
	{
		// One step passes between ActivateSeal and forcing the animator into "activate". The
		// following 2 s let the charge complete.
		seal.SendMessage("ActivateSeal");
		Engine.Step();
		Player.GetComponent<Animator>().Play("activate");
		Engine.Run(2f);
	}

	/// <summary>
	/// Requirements are 1 and 0. The first charge leaves column 0 in state 1, colours its rune blue
	/// and starts it turning, but the lock holds. Charging the second column solves the ruins: the
	/// switch is set, the door is destroyed, the cutscene plays and the player's "activate" bool is
	/// cleared.
	/// </summary>
	[Fact]
	public void ChargingEveryColumnByItsCharacterSolvesTheRuins()
	{
		GameObject shown = Hidden("Shown");
		DestroyBySwitch door = Door();
		RuinasFolkloreManager ruins = Columns(Cutscene(shown), door, 1, 0);
		Level();
		Charge(ruins.columns[0]);
		Assert.Equal(1, ruins.columns[0].GetState());
		// Colours are compared as strings, so exact float equality of the channels is not needed.
		Assert.Equal(Color.blue.ToString(), ruins.columns[0].rotator.GetComponent<Renderer>().material.GetColor("_Color").ToString());
		Assert.True(ruins.columns[0].rotator.enabled);
		Assert.False(Switchs.IsActive(A));

		Charge(ruins.columns[1]);
		Assert.True(Switchs.IsActive(A));
		Assert.True(door == null);
		Assert.True(shown.activeSelf);
		Assert.False(Player.GetComponent<Animator>().GetBool("activate"));
	}

	/// <summary>
	/// Three column switches, each with a rising column and a talk trigger. Every column's
	/// PlaySound starts disabled, so the tests can see the rise turn it on.
	/// </summary>
	static PreBossRoomManager Columns(InteractArea rises)
	{
		GameObject go = Scene.Object("PreBoss");
		return Scene.Add<PreBossRoomManager>(go, m =>
		{
			m.columnSwitchs = new[] { A, B, E_PSwitchs.PS_DUNGEON2A3 };
			m.columnAnimations = m.columnSwitchs.Select((s, i) =>
			{
				GameObject c = Scene.Object("Column" + i, go.transform);
				Scene.Add<PlaySound>(c, p => p.enabled = false);
				return Clips(c, "rise");
			}).ToArray();
			m.columnInteracts = m.columnSwitchs.Select((s, i) =>
			{
				GameObject talk = Trigger("ColumnTalk" + i, 10f + 3f * i);
				talk.AddComponent<AudioSource>();
				return talk.AddComponent<InteractArea>();
			}).ToArray();
			// The building's "idle" clip is the one the tests expect to play while the columns are
			// not all raised.
			m.buildingAnims = Clips(Scene.Object("Building"), "idle");
			m.buildingRises = rises;
		});
	}

	/// <summary>
	/// Index 65 of allGear starts at 3 and each rising column spends one. Sending ActivateMemory2
	/// twice raises that column only once. After the four messages the stock is 0, all three
	/// switches are set, and the cutscene plays only when the third column rises.
	/// </summary>
	[Fact]
	public void ThreeMemoriesRaiseTheColumnsAndTheBuilding()
	{
		GameObject shown = Hidden("Shown");
		PreBossRoomManager room = Columns(Cutscene(shown));
		Data.allGear[65].amount = 3;
		Level();
		// No column switch is set yet, so the building's clip runs from load.
		Assert.True(room.buildingAnims.isPlaying);

		Turn(room, "ActivateMemory1", "ActivateMemory2");
		Assert.False(shown.activeSelf);
		Turn(room, "ActivateMemory2", "ActivateMemory3");
		Assert.Equal(0, Data.allGear[65].amount);
		// Switchs.Count counts how many of the given switches are active.
		Assert.Equal(3, Switchs.Count(room.columnSwitchs));
		Assert.True(shown.activeSelf);
		Assert.True(room.columnAnimations[2].isPlaying);
		// Every column's PlaySound was enabled by its rise, and every column talk's collider is
		// disabled.
		Assert.All(room.columnAnimations, a => Assert.True(a.GetComponent<PlaySound>().enabled));
		Assert.All(room.columnInteracts, t => Assert.False(t.GetComponent<Collider>().enabled));
	}

	/// <summary>
	/// The folklore statue switch holds a number rather than a flag. The statue tests read and set
	/// its value.
	/// </summary>
	const E_PSwitchs Statues = E_PSwitchs.FOLKLORE_ENTRANCESTATUES;

	/// <summary>
	/// Starting from 1, one destroyed statue moves the value to 3 and stops the smoke. WaitEvents
	/// then shows the door cutscene, activates the wave objects, marks FOLKLORE_SEALDOOR and hides
	/// the manager within a second.
	/// </summary>
	[Fact]
	public void TheSecondStatueDestroyedShowsTheDoorThenWakesTheWavesAndIsMarkedSeen()
	{
		Switchs.SetValue(Statues, 1);
		GameObject shown = Hidden("Shown"), wave = Hidden("Wave"), statue = Scene.Object("Statue");
		EstatuasFolkloreManager manager = Scene.Add<EstatuasFolkloreManager>(Scene.Object("Estatuas"), m =>
		{
			m.showDoor = Cutscene(shown);
			m.statue = statue;
			m.smokeStatue = Scene.Object("Smoke").AddComponent<ParticleSystem>();
			m.activateWithWaves = new[] { wave };
		});
		Level();
		Assert.True(statue != null);

		manager.SendMessage("EstatuaDestruida");
		Assert.Equal(3, Switchs.GetValue(Statues));
		Assert.False(manager.smokeStatue.enableEmission);
		manager.SendMessage("WaitEvents");
		Engine.Run(1f);
		Assert.True(shown.activeSelf);
		Assert.True(wave.activeSelf);
		Assert.True(Switchs.IsActive(E_PSwitchs.FOLKLORE_SEALDOOR));
		Assert.False(manager.gameObject.activeSelf);
	}

	/// <summary>
	/// The statue value goes to 6 after statue 2 alone, with entry point "Statue2" and no cutscene.
	/// After statue 1 it is 7 with entry point "Statue1", and the door cutscene follows within half
	/// a second. CutsceneOpenDoor then hides the door.
	/// </summary>
	[Fact]
	public void BothBossEntranceStatuesSaveTheirCheckpointsAndOpenTheDoor()
	{
		GameObject shown = Hidden("Shown"), door = Scene.Object("BossDoor");
		CheckPoint[] points = { Scene.Object("Statue1").AddComponent<CheckPoint>(), Scene.Object("Statue2").AddComponent<CheckPoint>() };
		FolkloreBossEntrance entrance = Scene.Add<FolkloreBossEntrance>(Scene.Object("Entrance"), e =>
		{
			e.showDoor = Cutscene(shown);
			e.checkPoints = points;
			e.door = door;
		});
		Level();

		entrance.SendMessage("DestroyStatue2");
		Assert.Equal((6, "Statue2"), (Switchs.GetValue(Statues), Data.entryPoint));
		Assert.False(shown.activeSelf);
		entrance.SendMessage("DestroyStatue1");
		Engine.Run(0.5f);
		Assert.Equal((7, "Statue1"), (Switchs.GetValue(Statues), Data.entryPoint));
		Assert.True(shown.activeSelf);
		entrance.SendMessage("CutsceneOpenDoor");
		Assert.False(door.activeSelf);
	}

	/// <summary>
	/// Two defeated messengers, after ReloadDeadMessengers, make the fight need two seals. The
	/// stored seal count of 2 is back to 0 once the level loads.
	/// </summary>
	[Fact]
	public void AsManySealsAsDeadMessengersOpenTheFinalFight()
	{
		Switchs.Active(E_PSwitchs.ERIOL_DEFEATED);
		Switchs.Active(E_PSwitchs.MEHIRIM_DEFEATED);
		Switchs.SetValue(E_PSwitchs.ERGOSEALS, 2);
		Data.ReloadDeadMessengers();
		ErgoPrebossManager manager = Scene.Add<ErgoPrebossManager>(Scene.Object("Preboss"), m =>
			m.finalFight = Scene.Add<ChangeScene>(Scene.Object("FinalFight"), c => { c.nextLevel = "Final"; c.save = false; }));
		Level();
		Assert.Equal(0, Switchs.GetValue(E_PSwitchs.ERGOSEALS));

		// The first seal, plus 2 s more, still leaves the test level loaded; only the second loads
		// "Final" within 5 s.
		Turn(manager, "ActivateSeal");
		Engine.Run(2f);
		Assert.Equal("Test", Application.loadedLevelName);
		manager.SendMessage("ActivateSeal");
		Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "Final", 5f));
	}

	/// <summary>
	/// Until EnableKames runs, a beam leaves the fire wall off. Afterwards it sets KAME_SWITCHER,
	/// lets the shot talk play, and the next beam raises the wall and its particles. Once the
	/// activator's animator is in "on" and 1.1 s pass, another beam lowers both and blocks the talk
	/// again.
	/// </summary>
	[Fact]
	public void TheBeamSwitchOnceEnabledTogglesTheCathedralFireWall()
	{
		Data.Slot = 0;
		GameObject shown = Hidden("Shown");
		GameObject go = Scene.Object("FireWall");
		// The collider starts disabled and is also used as blockWall, so the tests read the wall's
		// state from it.
		go.AddComponent<BoxCollider>().enabled = false;
		ActivateSwitchOnKame kame = OnKame();
		kame.sendTriggerInfoOnChange = new[] { go };
		CatedralBeamSwitch beam = Scene.Add<CatedralBeamSwitch>(go, b =>
		{
			b.fireWall = go.AddComponent<ParticleSystem>();
			b.blockWall = go.GetComponent<Collider>();
			b.activatorObj = kame;
			b.shotItTalk = Cutscene(shown);
		});
		// Emission is switched off before load, so any later emission comes from the beam.
		beam.fireWall.enableEmission = false;
		Level();
		Beam();
		Assert.False(beam.blockWall.enabled);

		beam.EnableKames();
		Assert.True(Switchs.IsActive(E_PSwitchs.KAME_SWITCHER));
		Assert.True(beam.shotItTalk.canPlayCutscene);
		Beam();
		Assert.True(beam.blockWall.enabled && beam.fireWall.enableEmission);
		kame.animator.Play("on");
		Engine.Run(1.1f);
		Beam();
		Assert.False(beam.blockWall.enabled || beam.fireWall.enableEmission);
		Assert.False(beam.shotItTalk.canPlayCutscene);
	}

	/// <summary>
	/// A 10 s timer. Its start and finish targets receive "TurnOff". Each given seal gets a
	/// white-tinted MeshRenderer and a SelloDesaparece, which ObjectiveCompleted fades away.
	/// </summary>
	static Timer Clock(GameObject start, GameObject finish, params GameObject[] seals)
	{
		GameObject go = Scene.Object("Timer"), clock = Scene.Object("Clock", go.transform);
		clock.SetActive(false);
		return Scene.Add<Timer>(go, t =>
		{
			t.duration = 10f;
			t.clock = clock;
			t.clockTimer = Scene.Object("Fill", clock.transform).AddComponent<UISprite>();
			t.OnStartTarget = start;
			t.OnStartMsg = "TurnOff";
			t.OnFinishTarget = finish;
			t.OnFinishMsg = "TurnOff";
			t.sellos = seals.Select(s => { s.AddComponent<MeshRenderer>().material.SetColor("_TintColor", Color.white); return s.AddComponent<SelloDesaparece>(); }).ToArray();
		});
	}

	/// <summary>
	/// Five of ten seconds leave the fill at 0.5, and the start receiver has already been turned
	/// off. Completing then removes the seal and hides the clock within 2 s. By 12 s the finish
	/// receiver is still active, so no time-over message went. A later StartTiming no longer shows
	/// the clock.
	/// </summary>
	[Fact]
	public void TheObjectiveMetInTimeFadesTheSealsWithoutTheTimeOverMessage()
	{
		GameObject start = Receiver("Start"), finish = Receiver("Finish"), seal = Scene.Object("Seal");
		Timer timer = Clock(start, finish, seal);
		Level();

		timer.StartTiming();
		Engine.Run(5f);
		Assert.True(timer.clock.activeSelf);
		Assert.Equal(0.5f, timer.clockTimer.fillAmount, 1);
		Assert.False(start.activeSelf);
		timer.ObjectiveCompleted();
		Engine.Run(2f);
		Assert.True(seal == null);
		Assert.False(timer.clock.activeSelf);
		Engine.Run(5f);
		Assert.True(finish.activeSelf);
		timer.StartTiming();
		Engine.Step();
		Assert.False(timer.clock.activeSelf);
	}

	/// <summary>A wave under its own parent, far from the player.</summary>
	static EnemiesWave Wave(string name)
	{
		GameObject go = Scene.Object(name, Scene.Object(name + "Parent").transform);
		go.transform.position = new Vector3(60f, 0f, 0f);
		go.AddComponent<BoxCollider>().isTrigger = true;
		return go.AddComponent<EnemiesWave>();
	}

	/// <summary>
	/// Three seal switches, each with a wave, a text cutscene and a particle emitter. The wall's
	/// particles and collider sit on the manager's object. The red lady parts are a 40-size trigger
	/// zone, hidden enemy, talks and a checkpoint with a trigger collider.
	/// </summary>
	static BosqueInicialNocheSello Forest()
	{
		GameObject go = Scene.Object("Sello");
		GameObject seal = Scene.Object("SealMesh");
		seal.AddComponent<MeshRenderer>().material.SetColor("_TintColor", Color.white);
		GameObject zone = Trigger("RedLadyZone", 40f);
		return Scene.Add<BosqueInicialNocheSello>(go, b =>
		{
			b.sealTriggers = new[] { A, B, E_PSwitchs.PS_DUNGEON2A3 };
			b.oleadasSeal = b.sealTriggers.Select((t, i) => Wave("SealWave" + i)).ToArray();
			b.sealTexts = b.sealTriggers.Select(t => Cutscene(Hidden("Text"))).ToArray();
			b.particles = b.sealTriggers.Select((t, i) => Scene.Object("Particles" + i).AddComponent<ParticleEmitter>()).ToArray();
			b.wallParticle = go.AddComponent<ParticleSystem>();
			b.wallCollider = go.AddComponent<BoxCollider>();
			b.selloFade = seal.GetComponent<MeshRenderer>();
			b.waterActivator = Scene.Add<Activator>(Trigger("Water", 30f), a => a.activableItems = new[] { Scene.Object("WaterFx") });
			b.switchCutscene = Scene.Add<SwitchState>(Scene.Object("SwitchCutscene"));
			b.redLadySequence = Cutscene(Hidden("RedLadyTalk"));
			b.runawaySequence = Cutscene(Hidden("Runaway"));
			b.runawaySequence.gameObject.AddComponent<BoxCollider>().isTrigger = true;
			b.redLadyEnemy = Hidden("RedLady");
			b.redLadyActivator = zone;
			b.redLadyCheckpoint = Scene.Object("RedLadyCheckpoint").AddComponent<CheckPoint>();
			b.redLadyCheckpoint.gameObject.AddComponent<BoxCollider>().isTrigger = true;
		});
	}

	/// <summary>
	/// With the watch-seal value at 3, the waves are armed at load. After each seal the wall stays
	/// up until the last one. While the seal mesh exists, its tint alpha drops below 0.7 within 3.5
	/// s. After three, every switch is set, the entry point moves to the checkpoint, the waves and
	/// the mesh are destroyed, the particles stop and the last seal's text plays.
	/// </summary>
	[Fact]
	public void BreakingTheThreeForestSealsRemovesTheirWavesAndOpensTheWall()
	{
		Switchs.SetValue(E_PSwitchs.PS_BOSQUENOCHE_WATCHSEAL, 3);
		BosqueInicialNocheSello forest = Forest();
		Level();
		Assert.True(forest.oleadasSeal.All(w => w.GetComponent<Collider>().enabled));

		foreach (string m in new[] { "ActivateSealOne", "ActivateSealTwo", "ActivateSealThree" })
		{
			Assert.True(forest.wallCollider.enabled);
			forest.SendMessage(m);
			Engine.Run(3.5f);
			if (forest.selloFade) Assert.True(forest.selloFade.material.GetColor("_TintColor").a < 0.7f);
		}
		Assert.Equal(3, Switchs.Count(forest.sealTriggers));
		Assert.Equal("RedLadyCheckpoint", Data.entryPoint);
		Assert.All(forest.oleadasSeal, w => Assert.True(w == null));
		Assert.All(forest.particles, p => Assert.False(p.emit));
		Assert.False(forest.wallCollider.enabled || forest.wallParticle.enableEmission);
		Assert.True(forest.selloFade == null);
		// The cutscene built by Cutscene keeps the hidden object as the target of its first
		// action, so this checks that the third seal's text was shown.
		Assert.True(forest.sealTexts[2].cutscene.actions[0].target.activeSelf);
	}

	/// <summary>
	/// ActivateEvent starts a thirty-second run. At 10 s the opening clip has advanced, the clock
	/// shows a fill of 1/3, the seal text and camera seal are live, and one GateIA exists. Past 30
	/// s the clock hides, the closing clip plays, the defenders start with their trigger barred,
	/// and the door has played two sounds, one for each clip.
	/// </summary>
	[Fact]
	public void TheCathedralGateOpensForItsThirtySecondsThenCloses()
	{
		GameObject go = Scene.Object("Gate"), door = Scene.Object("Door");
		door.AddComponent<AudioSource>();
		Animation anim = Clips(door, "cat-puerta-pasillo-sube", "cat-puerta-pasillo-baja");
		GameObject clock = Hidden("Clock");
		GameObject seal = Trigger("CameraSeal", 30f);
		GateOfCatedral gate = Scene.Add<GateOfCatedral>(go, g =>
		{
			g.doorAnim = anim;
			g.enemyGate = Boss<GateIA>(e =>
			{
				// The gate enemy needs its own fire wall and pass block as children before it is
				// instantiated.
				e.GetComponent<GateIA>().fireWall = Scene.Object("Fire", e.transform).AddComponent<ParticleSystem>();
				e.GetComponent<GateIA>().passBlock = Scene.Object("Block", e.transform).AddComponent<BoxCollider>();
			});
			g.defenderGate = Wave("Defenders");
			g.sealFastText = Cutscene(Hidden("SealText"));
			g.cameraSeal = seal.AddComponent<FollowCamera>();
			g.clockGob = clock;
			g.clockTimer = Scene.Object("Fill", clock.transform).AddComponent<UISprite>();
			g.pasilloCamara = Cutscene(Hidden("Pasillo"));
			g.soundDoorAnim = new AudioClip("door", 1f);
		});
		Level();
		Assert.False(gate.sealFastText.canPlayCutscene);

		gate.ActivateEvent();
		Engine.Run(10f);
		Assert.True(anim["cat-puerta-pasillo-sube"].time > 0f && !anim.IsPlaying("cat-puerta-pasillo-baja"));
		Assert.True(clock.activeSelf);
		Assert.Equal(1f / 3f, gate.clockTimer.fillAmount, 1);
		Assert.True(gate.sealFastText.canPlayCutscene && seal.GetComponent<Collider>().enabled);
		Assert.Equal(1, Engine.LiveObjects().Count(g => g.name.StartsWith("GateIA")));

		Engine.Run(20.1f);
		Assert.False(clock.activeSelf);
		Assert.True(anim.IsPlaying("cat-puerta-pasillo-baja"));
		Assert.True(gate.defenderGate.bStarted && !gate.defenderGate.triggerAllowed);
		Assert.False(gate.sealFastText.canPlayCutscene || seal.GetComponent<Collider>().enabled);
		Assert.Equal(2, door.GetComponent<AudioSource>().m_Played.Count);
	}

	/// <summary>
	/// Order is 2,4,1,3 and a wrong door restarts from the first one. "1,2,4,1,3" solves after a
	/// wrong first door. "2,1,4,1,3" fails: after the wrong 1, the 4 is not a valid first door.
	/// "2,1,2,4,1,3" solves by starting over at 2.
	/// </summary>
	[Theory]
	[InlineData("1,2,4,1,3", true)]
	[InlineData("2,1,4,1,3", false)]
	[InlineData("2,1,2,4,1,3", true)]
	public void AWrongGateRestartsTheRunFromTheFirstDoor(string doors, bool solved)
	{
		SpringGates gates = Gates(null, null);
		Level();
		Turn(gates, doors.Split(',').Select(d => "Door" + d).ToArray());
		Assert.Equal(solved, Switchs.IsActive(A));
	}

	/// <summary>
	/// Correct values are 5,1,1,5 and two wheels are used under KOR. Two MoveDowns set two wheels
	/// to 1 each. Under KOR that matches the two wheels in play. Under ENG all four count, so the
	/// lock stays open and the puzzle visible.
	/// </summary>
	[Theory]
	[InlineData("ENG", false)]
	[InlineData("KOR", true)]
	public void TheWheelsInUseDependOnTheLanguage(string language, bool solved)
	{
		PuzleRueca rueca = Rueca(null, null, 5, 1, 1, 5);
		rueca.amountRuecasKor = 2;
		Level();
		PersistentData.language = language;
		Open(rueca);
		Turn(rueca, "MoveDown", "NextRueca", "MoveDown");
		Assert.Equal(solved, Switchs.IsActive(A));
		Assert.Equal(!solved, rueca.gameObject.activeSelf);
	}

	/// <summary>
	/// Under KOR the selection starts on the first wheel in play. Stepping back wraps to the wheel
	/// at index 2, skipping the hidden ones.
	/// </summary>
	[Fact]
	public void TheWheelCursorWrapsPastTheWheelsHiddenForTheLanguage()
	{
		PuzleRueca rueca = Rueca(null, null, 5, 1, 1, 5);
		rueca.amountRuecasKor = 2;
		Level();
		PersistentData.language = "KOR";
		Open(rueca);
		Turn(rueca, "PreviousRueca");
		Assert.True(rueca.puzzleCreator[2].flechas.activeSelf);
	}

	/// <summary>
	/// OnSelect with true closes the lock while its wheel is still wrong, and neither the cutscene
	/// nor the switch follows. A lock whose switch is already set opens with its wheel at the
	/// correct value 1. It ignores MoveUp and shows no arrows.
	/// </summary>
	[Fact]
	public void LeavingTheWheelsUnsolvedShowsNoCutsceneAndASolvedLockStaysShut()
	{
		GameObject shown = Hidden("Shown");
		PuzleRueca rueca = Rueca(Cutscene(shown), null, 1), solved = Rueca(null, null, 1);
		Level();
		Open(rueca);
		Turn(rueca, "MoveUp");
		rueca.SendMessage("OnSelect", true);
		Assert.False(rueca.gameObject.activeSelf || shown.activeSelf || Switchs.IsActive(A));

		Switchs.Active(A);
		Open(solved);
		Assert.Equal(1, solved.puzzleCreator[0].currPos);
		Turn(solved, "MoveUp");
		Assert.Equal(1, solved.puzzleCreator[0].currPos);
		Assert.False(solved.puzzleCreator[0].flechas.activeSelf);
	}

	/// <summary>
	/// Charging both columns with the setup in Columns matches neither 2,0, so the ruins stay shut,
	/// nor any nonempty set other than 1,0. An empty requirement counts as solved.
	/// </summary>
	[Theory]
	[InlineData(new[] { 2, 0 }, false)]
	[InlineData(new int[0], true)]
	public void ColumnsChargedByTheWrongCharacterLeaveTheRuinsShut(int[] required, bool solved)
	{
		RuinasFolkloreManager ruins = Columns(null, null, required);
		Level();
		Charge(ruins.columns[0]);
		Charge(ruins.columns[1]);
		Assert.Equal(solved, Switchs.IsActive(A));
	}

	/// <summary>
	/// Rows give the stock at index 65, whether all column switches were saved, and how many must
	/// end up raised. Zero stock raises none. Saved switches raise all three at load without
	/// spending anything. Two in stock raise two. The cutscene never shows in these rows.
	/// </summary>
	[Theory]
	[InlineData(0, false, 0)]
	[InlineData(0, true, 3)]
	[InlineData(2, false, 2)]
	public void ColumnsNeedAMemoryEachAndSavedOnesRiseAtLoadForFree(int memories, bool saved, int risen)
	{
		GameObject shown = Hidden("Shown");
		PreBossRoomManager room = Columns(Cutscene(shown));
		Data.allGear[65].amount = memories;
		// Every column switch is set to the row's saved flag before the level loads.
		foreach (E_PSwitchs c in room.columnSwitchs) Switchs.Active(c, saved);
		Level();
		Turn(room, "ActivateMemory1", "ActivateMemory2", "ActivateMemory3");
		Assert.Equal(risen, Switchs.Count(room.columnSwitchs));
		Assert.Equal(risen, room.columnInteracts.Count(t => !t.GetComponent<Collider>().enabled));
		// For unsaved rows risen is below 3, so the check holds either way. It bites only for the
		// saved row, where the building's idle clip must have stopped.
		Assert.Equal(!saved, room.buildingAnims.isPlaying || risen < 3);
		Assert.False(shown.activeSelf);
	}

	/// <summary>
	/// Rows give the statue value before and after one destroyed statue and whether
	/// FOLKLORE_SEALDOOR ends set. From 0 the value becomes 2 with the door unseen and the manager
	/// left active. From 2 it becomes 3, the door is marked seen and the manager hides.
	/// </summary>
	[Theory]
	[InlineData(0, 2, false)]
	[InlineData(2, 3, true)]
	public void AStatueDestroyedFirstGivesItsLevelValueAndTheSecondMarksTheDoorSeen(int before, int after, bool seen)
	{
		Switchs.SetValue(Statues, before);
		EstatuasFolkloreManager manager = Scene.Add<EstatuasFolkloreManager>(Scene.Object("Estatuas"), m => m.showDoor = Cutscene(Hidden("Shown")));
		Level();
		manager.SendMessage("EstatuaDestruida");
		manager.SendMessage("WaitEvents");
		Engine.Run(1f);
		Assert.Equal(after, Switchs.GetValue(Statues));
		Assert.Equal(seen, Switchs.IsActive(E_PSwitchs.FOLKLORE_SEALDOOR));
		Assert.Equal(!seen, manager.gameObject.activeSelf);
	}

	/// <summary>
	/// With the switch already set, each solved door is settled at load. The cathedral door opens
	/// on any symbol and its Puerta child is gone. The pillar is moved onto its mark, disabled and
	/// the door clip plays, all without taking control from the player. The gate's door object is
	/// gone by the time ActivateEvent returns.
	/// </summary>
	[Fact]
	public void SolvedDoorsAreOpenAtLoadAndTakeNoMoreInput()
	{
		Switchs.Active(A);
		Switchs.Active(E_PSwitchs.MAP_CATEDRAL, true);
		Switchs.SetValue(E_PSwitchs.MAP_CATEDRAL, 4);
		GameObject cathedral = Scene.Object("Door"), open = Scene.Object("Open"), d3b = Scene.Object("Door3B"), pillar = Scene.Object("Pillar"), gate = Scene.Object("Gate");
		Scene.Add<PuertaCatedral>(cathedral, d =>
		{
			d.openDoor = open;
			d.closedDoor = Scene.Object("Closed");
			d.puerta = Scene.Object("Puerta", cathedral.transform).AddComponent<Animator>();
			d.doorSwitch = A;
		});
		Animation anim = Clips(d3b, "Dungeon3B puerta");
		pillar.AddComponent<AudioSource>();
		Scene.Add<Dungeon3BPuerta>(d3b, d => { d.doorSwitch = A; d.allPillars = new[] { pillar.AddComponent<PushObject>() }; d.correctCoords = new[] { Vector3.one }; });
		GameObject gateDoor = Scene.Object("GateDoor");
		Scene.Add<GateOfCatedral>(gate, g =>
		{
			g.doorAnim = Clips(gateDoor, "cat-puerta-pasillo-sube");
			g.sealFastText = Cutscene(Hidden("SealText"));
			g.cameraSeal = Trigger("CameraSeal", 30f).AddComponent<FollowCamera>();
			g.clockGob = Hidden("Clock");
		});
		LevelEnemies lvl = Level();

		cathedral.SendMessage("Symbol0");
		Assert.True(open.activeSelf);
		Assert.Equal(0, cathedral.transform.childCount);
		// Position, PushObject enabled state and animation state are compared together as one
		// tuple.
		Assert.Equal((Vector3.one, false, true), (pillar.transform.position, pillar.GetComponent<PushObject>().enabled, anim.isPlaying));
		Assert.True(lvl.playerHasControl);
		gate.GetComponent<GateOfCatedral>().ActivateEvent();
		Assert.True(gateDoor == null);
	}

	/// <summary>
	/// Whether or not ObjectiveCompleted came before StartTiming, 11 s later the finish receiver
	/// has been turned off, the seal is still there and the clock is hidden. Completion before the
	/// run does not count for it.
	/// </summary>
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void TheTimeOverMessageGoesWhenTheObjectiveWasNotMetDuringTheRun(bool completeBefore)
	{
		GameObject finish = Receiver("Finish"), seal = Scene.Object("Seal");
		Timer timer = Clock(null, finish, seal);
		Level();
		if (completeBefore) timer.ObjectiveCompleted();
		timer.StartTiming();
		Engine.Run(11f);
		Assert.Equal((false, true, false), (finish.activeSelf, seal != null, timer.clock.activeSelf));
	}

	/// <summary>
	/// At load the seal mesh, the first wave's collider and the checkpoint collider are all off.
	/// ApareceRedLady takes control away and keeps the enemy hidden until Tab is pressed. One step
	/// later control is back, the enemy shows and the activator zone is destroyed. RedLadyRunaway
	/// then sets the watch-seal value to 1 and lights the seal, its first particles and both
	/// triggers.
	/// </summary>
	[Fact]
	public void TheRedLadyWaitsForTheLockOnKeyThenFleesRaisingTheSeal()
	{
		BosqueInicialNocheSello forest = Forest();
		LevelEnemies lvl = Level();
		Assert.False(forest.selloFade.enabled || forest.oleadasSeal[0].GetComponent<Collider>().enabled || forest.redLadyCheckpoint.GetComponent<Collider>().enabled);

		forest.SendMessage("ApareceRedLady");
		Engine.Run(1f);
		Assert.False(lvl.playerHasControl || forest.redLadyEnemy.activeSelf);
		Press(KeyCode.Tab);
		Engine.Step();
		Assert.True(lvl.playerHasControl && forest.redLadyEnemy.activeSelf);
		Assert.True(forest.redLadyActivator == null);

		forest.SendMessage("RedLadyRunaway");
		Engine.Run(3.5f);
		Assert.Equal(1, Switchs.GetValue(E_PSwitchs.PS_BOSQUENOCHE_WATCHSEAL));
		Assert.True(forest.selloFade.enabled && forest.particles[0].emit);
		Assert.True(forest.redLadyCheckpoint.GetComponent<Collider>().enabled && forest.runawaySequence.GetComponent<Collider>().enabled);
	}

	/// <summary>A magic platform: the platform with its two clips (appear 1.5 s, vanish 1 s) and
	/// its particles.</summary>
	static MagicPlatform Platform(bool startTriggered)
	{
		// The platform child carries the clips under the names the tests check. Particles get
		// their own child with a ParticleSystem.
		GameObject go = Scene.Object("MagicPlatform"), plat = Scene.Object("Platform", go.transform);
		Animation anim = plat.AddComponent<Animation>();
		anim.AddClip(new AnimationClip("aparece", 1.5f), "plataforma aparece");
		anim.AddClip(new AnimationClip("desaparece", 1f), "plataforma desaparece");
		return Scene.Add<MagicPlatform>(go, m =>
		{
			m.platform = plat;
			m.particles = Scene.Object("Particles", go.transform);
			m.particles.AddComponent<ParticleSystem>();
			m.startTriggered = startTriggered;
		});
	}

	/// <summary>The activator the player's beam hits, 6 ahead, switching the given platform.</summary>
	static GameObject Activator(MagicPlatform plat)
	{
		// The "Enemy" tag and collider make it a target for the beam.
		GameObject go = Scene.Object("Activator");
		go.tag = "Enemy";
		go.transform.position = new Vector3(0f, 1f, 6f);
		go.AddComponent<BoxCollider>();
		Scene.Add<MagicPlatformActivator>(go, a => a.activablePlatforms = new[] { plat });
		return go;
	}

	/// <summary>
	/// Timeline after the beam: the activator loops at once. Near 1.05 s the platform shows and
	/// appears, with particles on. Near 2 s the particles stop. Near 3.6 s it plays its vanish
	/// clip, and near 4.6 s it is hidden. By 5.6 s it is back for the next cycle. A second beam
	/// ends the cycle within 1.5 s, and the activator plays "final".
	/// </summary>
	[Fact]
	public void TheBeamOnTheActivatorRunsItsPlatformsCycleAndASecondStopsThem()
	{
		MagicPlatform plat = Platform(false);
		Animation anim = Clips(Activator(plat), "inicio", "loop", "final");
		Level();
		// Two seconds with no beam confirm a platform not started at load stays hidden.
		Engine.Run(2f);
		Assert.False(plat.platform.activeSelf);

		Beam();
		Assert.True(anim.IsPlaying("loop"));
		Engine.Run(1.05f);
		Assert.True(plat.platform.activeSelf && plat.platform.GetComponent<Animation>().IsPlaying("plataforma aparece"));
		Assert.True(plat.particles.GetComponent<ParticleSystem>().enableEmission);
		Engine.Run(1f);
		Assert.False(plat.particles.GetComponent<ParticleSystem>().enableEmission);
		Engine.Run(1.55f);
		Assert.True(plat.platform.GetComponent<Animation>().IsPlaying("plataforma desaparece"));
		Engine.Run(1f);
		Assert.False(plat.platform.activeSelf);
		Engine.Run(1f);
		Assert.True(plat.platform.activeSelf);

		Beam();
		Engine.Run(1.5f);
		Assert.False(plat.platform.activeSelf || plat.isActive);
		Assert.True(anim.IsPlaying("final"));
	}

	/// <summary>
	/// A platform started at load is stopped by the first beam, so the beam works as a toggle from
	/// whatever state it is in.
	/// </summary>
	[Fact]
	public void TheBeamOnTheActivatorStopsPlatformsRunningSinceLoad()
	{
		MagicPlatform plat = Platform(true);
		Activator(plat);
		Level();

		Beam();
		Engine.Run(5f);
		Assert.False(plat.platform.activeSelf || plat.isActive);
	}

	/// <summary>
	/// Hitting the switch activates A and notifies both platforms. The dual plays UpAnim and the
	/// next-animation platform plays pos1. The camera jumps to CamPos while control is away for
	/// under 1.1 s, after which CamPos is destroyed. The dual has played its movement and finish
	/// sounds. Another CheckSwitchs moves the next platform on to pos2.
	/// </summary>
	[Fact]
	public void AHitSwitchMovesTheDualAndTheNextAnimationPlatforms()
	{
		GameObject dual = Scene.Object("Dual"), next = Scene.Object("Next"), camPos = Scene.Object("CamPos");
		camPos.transform.position = new Vector3(0f, 9f, 0f);
		Animation dualAnim = Clips(dual, "UpAnim", "DownAnim"), nextAnim = Clips(next, "pos1", "pos2", "state On");
		foreach (GameObject g in new[] { dual, next }) g.AddComponent<AudioSource>();
		Scene.Add<DualAnimPlatformTrigger>(dual, d => { d.trigger = A; d.camPos = camPos; d.movementSound = d.finishSound = new AudioClip("move", 1f); });
		Scene.Add<NextAnimPlatformTrigger>(next, n => { n.trigger = B; n.animNames = new[] { "pos1", "pos2" }; });
		GameObject hit = Scene.Object("HitSwitch");
		hit.tag = "Enemy";
		hit.AddComponent<BoxCollider>();
		Scene.Add<ActivateSwitchOnHit>(hit, h =>
		{
			h.onDestroyTrigger = new[] { new Switch { switchCode = A, triggerStyle = SwitchTriggerStyle.Activate } };
			h.sendTriggerInfoOnChange = new[] { dual, next };
			// destroyDrops is false, so the switch object survives the hit.
			h.destroyOnTrigger = false;
		});
		LevelEnemies lvl = Level();
		// A 1.1 s run before the hit lets the load-time state of the platforms settle.
		Engine.Run(1.1f);

		Attack(hit);
		Assert.True(dualAnim.IsPlaying("UpAnim") && nextAnim.IsPlaying("pos1"));
		Assert.Equal(camPos.transform.position, Camera.main.transform.position);
		Assert.False(lvl.playerHasControl);
		Engine.Run(1.1f);
		Assert.True(lvl.playerHasControl);
		Assert.True(camPos == null);
		Assert.Equal(2, dual.GetComponent<AudioSource>().m_Played.Count);
		next.SendMessage("CheckSwitchs");
		Assert.True(nextAnim.IsPlaying("pos2"));
	}

	/// <summary>
	/// Rising edges of the platform's active state are counted over 540 steps. playOnlyOnce gives
	/// one appearance; otherwise the cycle repeats and a second appearance falls inside the window.
	/// </summary>
	[Theory]
	[InlineData(true, 1)]
	[InlineData(false, 2)]
	public void APlatformStartedAtLoadRunsItsCycleOnceOrOnAndOn(bool once, int appearances)
	{
		MagicPlatform plat = Platform(true);
		plat.playOnlyOnce = once;
		Level();
		int seen = 0;
		bool was = false;
		for (int f = 0; f < 540; f++)
		{
			if (plat.platform.activeSelf && !was) seen++;
			was = plat.platform.activeSelf;
			Engine.Step();
		}
		Assert.Equal(appearances, seen);
	}

	/// <summary>
	/// The door's expected symbol 1 starts the platforms through its activator within 1.5 s. A
	/// wrong symbol stops them within 2 s.
	/// </summary>
	[Fact]
	public void TheDoorSymbolsStartAndStopTheCathedralPlatformsWhenItHasThem()
	{
		MagicPlatform plat = Platform(false);
		GameObject go = Scene.Object("Door");
		PuertaCatedral door = Scene.Add<PuertaCatedral>(go, d =>
		{
			d.correctSymbols = new[] { 1 };
			d.platformActivator = Scene.Add<MagicPlatformActivator>(Scene.Object("Activator"), a => a.activablePlatforms = new[] { plat });
		});
		Level();
		go.SendMessage("Symbol1");
		Engine.Run(1.5f);
		Assert.True(plat.isActive && plat.platform.activeSelf);
		go.SendMessage("Symbol2");
		Engine.Run(2f);
		Assert.False(plat.isActive || plat.platform.activeSelf);
	}

	/// <summary>
	/// The saved value picks the clip at load: 0 gives DownAnim and 1 gives UpAnim, with no sound
	/// either way. Flipping the switch after the 1.1 s settle leaves that clip and plays exactly
	/// one sound.
	/// </summary>
	[Theory]
	[InlineData(0, "DownAnim", 0)]
	[InlineData(1, "UpAnim", 0)]
	public void ADualPlatformShowsItsSavedStateAtLoadWithoutSound(int saved, string state, int sounds)
	{
		Switchs.SetValue(A, saved);
		GameObject dual = Scene.Object("Dual");
		dual.AddComponent<AudioSource>();
		Animation anim = Clips(dual, "UpAnim", "DownAnim");
		Scene.Add<DualAnimPlatformTrigger>(dual, d => { d.trigger = A; d.movementSound = new AudioClip("move", 1f); });
		Level();
		Assert.True(anim.IsPlaying(state));
		Assert.Equal(sounds, dual.GetComponent<AudioSource>().m_Played.Count);
		Engine.Run(1.1f);
		Switchs.SetValue(A, 1 - saved);
		dual.SendMessage("CheckSwitchs");
		Assert.False(anim.IsPlaying(state));
		Assert.Equal(1, dual.GetComponent<AudioSource>().m_Played.Count);
	}

	/// <summary>
	/// At load A takes the saved value of B, and "state On" plays only when B is 1. Saved 0: B set
	/// to 1 plays "state On", the immediate flip back is ignored while it moves, and after 1.1 s
	/// the next check plays pos1. Saved 1 runs the other way, from pos2 to "state On".
	/// </summary>
	[Theory]
	[InlineData(0, "state On", "pos1")]
	[InlineData(1, "pos2", "state On")]
	public void ASwitchDrivenPlatformTogglesBetweenItsOnStateAndItsNextPosition(int saved, string first, string second)
	{
		Switchs.SetValue(B, saved);
		GameObject next = Scene.Object("Next");
		next.AddComponent<AudioSource>();
		Animation anim = Clips(next, "pos1", "pos2", "state On");
		Scene.Add<NextAnimPlatformTrigger>(next, n => { n.trigger = B; n.firstPosBlocker = A; n.triggerBySwitch = true; n.animNames = new[] { "pos1", "pos2" }; });
		Level();
		Assert.Equal((saved, saved == 1), (Switchs.GetValue(A), anim.IsPlaying("state On")));
		Engine.Run(1.1f);
		Switchs.SetValue(B, 1 - saved);
		next.SendMessage("CheckSwitchs");
		Assert.True(anim.IsPlaying(first));
		Switchs.SetValue(B, saved);
		next.SendMessage("CheckSwitchs");
		Assert.True(anim.IsPlaying(first));
		Engine.Run(1.1f);
		next.SendMessage("CheckSwitchs");
		Assert.True(anim.IsPlaying(second));
	}

	/// <summary>
	/// A 60 s clip is set as the battle theme when the name is "battle", and as the main theme for
	/// any other name.
	/// </summary>
	static AudioClip Theme(string name)
	{
		MusicHandler music = MusicHandler.GetMusicHandler();
		AudioClip clip = new AudioClip(name, 60f);
		if (name == "battle") music.battleTheme = clip;
		else music.mainTheme = clip;
		return clip;
	}

	/// <summary>
	/// The clip on the music handler's AudioSource is the one the tests treat as playing.
	/// </summary>
	static AudioClip Playing() { return MusicHandler.GetMusicHandler().GetComponent<AudioSource>().clip; }

	/// <summary>The arcane exterior's manager with its cutscenes, bosses and zones; survival lasts 5 s.</summary>
	static ExteriorArcaneManager Exterior()
	{
		return Scene.Add<ExteriorArcaneManager>(Scene.Object("Exterior"), m =>
		{
			m.redLadyGoAway = Scene.Object("GoAway").AddComponent<AnimatorSetBool>();
			m.redLadyGoAway.animator = m.redLadyGoAway.gameObject.AddComponent<Animator>();
			m.ergoAppearsCutscene = Scene.Object("ErgoAppears");
			m.oleadaMarionetas = Hidden("Marionetas");
			m.espumaCascada = Scene.Object("Espuma");
			m.redLady = Hidden("RedLady");
			m.redLadyClosedZone = Scene.Object("RedLadyZone");
			m.preRedLadyFightCutscene = Hidden("PreRedLady");
			m.nameless = Hidden("Nameless");
			m.namelessClosedZone = Scene.Object("NamelessZone");
			m.redLadyDiesCutscene = Hidden("RedLadyDies");
			m.lastCutscene = Hidden("Last");
			m.endingCutscene = Cutscene(Hidden("Ending"));
			m.nextLevel = Scene.Add<ChangeScene>(Scene.Object("Next"), c => { c.nextLevel = "Next"; c.save = false; });
			m.checkPoint = Scene.Add<CheckPoint>(Scene.Object("Waterfall"), c => c.spawnPoint = Scene.Object("Spawn", c.transform));
			m.tutorialFirstBattle = Scene.Add<TutorialText>(Hidden("Tutorial"), t => t.triggerMode = TriggerMode.Message);
			m.surviveTime = 5f;
		});
	}

	/// <summary>
	/// The fight lasts the 5 s of surviveTime. At 2 s the Nameless and its zone are up, the battle
	/// theme plays and the title reads "Nameless". By 6 s both are gone, the last cutscene and its
	/// switch are set, and the player is at level 3 with 6 points in both sphere counts. Two
	/// seconds later the main theme is back. ChangeLevel loads "Next".
	/// </summary>
	[Fact]
	public void SurvivingTheNamelessEndsTheFightAtLevelThreeAndTheManagerChangesLevel()
	{
		ExteriorArcaneManager m = Exterior();
		LevelEnemies lvl = Level();
		AudioClip battle = Theme("battle"), main = Theme("main");
		Assert.False(m.redLadyClosedZone.activeSelf || m.namelessClosedZone.activeSelf);

		m.SendMessage("ActivateNameless");
		Engine.Run(2f);
		Assert.True(m.nameless.activeSelf && m.namelessClosedZone.activeSelf);
		Assert.Equal(battle, Playing());
		Assert.Equal("Nameless", lvl.titleLabel.text);
		Engine.Run(4f);
		Assert.False(m.nameless.activeSelf || m.namelessClosedZone.activeSelf);
		Assert.True(m.lastCutscene.activeSelf);
		Assert.True(Switchs.IsActive(E_PSwitchs.CUTSCENE_REDLADYDIES));
		Assert.Equal((3, 6, 6), (Data.GetPlayerLevel(), Data.spherePoints, Data.spherePointsErgo));
		Engine.Run(2f);
		Assert.Equal(main, Playing());

		m.SendMessage("ChangeLevel");
		Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "Next", 5f));
	}

	/// <summary>
	/// After the talk, the first tutorial, the wave and the red lady's "visible" bool are all set.
	/// With waits of 1 and 2, only the first fight text shows at 1.1 s, and the second is on by 3.1
	/// s. After the wave ends, the post-combat talk shows between 0.9 and 1.1 s.
	/// </summary>
	[Fact]
	public void TheRedLadyTalkStartsTheTutorialWaveAndItsTextsThenThePostCombatTalk()
	{
		GameObject talk = Hidden("PostCombat");
		CiudadInicialManager city = Scene.Add<CiudadInicialManager>(Scene.Object("Ciudad"), c =>
		{
			c.firstWave = Wave("Tutorial wave");
			c.redLady = Scene.Object("RedLady").AddComponent<AnimatorSetBool>();
			c.redLady.animator = c.redLady.gameObject.AddComponent<Animator>();
			c.firstTutorial = Hidden("First");
			c.fightTutorials = new[] { Hidden("Fight1"), Hidden("Fight2") };
			c.fightWaits = new[] { 1f, 2f };
			c.talkBoxPostCombat = talk;
		});
		Level();

		city.SendMessage("ShowFirstTutorial");
		city.SendMessage("RedLadyFirstTalk");
		Assert.True(city.firstTutorial.activeSelf);
		Assert.True(city.firstWave.bStarted);
		Assert.True(city.redLady.animator.GetBool("visible"));
		Engine.Run(1.1f);
		Assert.Equal(new[] { true, false }, city.fightTutorials.Select(t => t.activeSelf));
		Engine.Run(2f);
		Assert.True(city.fightTutorials[1].activeSelf);

		city.SendMessage("TutorialWaveFinished");
		Engine.Run(0.9f);
		Assert.False(talk.activeSelf);
		Engine.Run(0.2f);
		Assert.True(talk.activeSelf);
	}

	/// <summary>
	/// An already freed cat is destroyed at load. FreeWanderer1 frees index 0, the bird. It spends
	/// one of the two at gear index 64, sets PRISONERBIRD, disables the bird's collider and plays
	/// the cutscene.
	/// </summary>
	[Fact]
	public void FreeingAPrisonerSpendsAKeySetsItsSwitchAndPlaysTheCutscene()
	{
		Switchs.Active(E_PSwitchs.PRISONERCAT);
		GameObject shown = Hidden("Shown");
		Mansion4Manager mansion = Scene.Add<Mansion4Manager>(Scene.Object("Mansion4"), m =>
		{
			m.wandererSwitchs = new[] { E_PSwitchs.PRISONERBIRD, E_PSwitchs.PRISONERCAT };
			m.wanderers = new[] { Scene.Object("Bird"), Scene.Object("Cat") };
			m.wanderers[0].AddComponent<BoxCollider>();
			m.freeWanderersCut = Cutscene(shown);
		});
		Data.allGear[64].amount = 2;
		Level();
		Assert.True(mansion.wanderers[1] == null);

		mansion.SendMessage("FreeWanderer1");
		Engine.Run(0.5f);
		Assert.Equal(1, Data.allGear[64].amount);
		Assert.True(Switchs.IsActive(E_PSwitchs.PRISONERBIRD));
		Assert.False(mansion.wanderers[0].GetComponent<Collider>().enabled);
		Assert.True(shown.activeSelf);
	}

	[Fact]
	public void DefeatingTheNamelessInHallFiveLoadsTheDemoEnd()
	{
		Hall5Manager hall = Scene.Object("Hall5").AddComponent<Hall5Manager>();
		Level();
		hall.SendMessage("NamelessDefeated");
		// The demo-end scene must load within one second of the message.
		Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "enddemo", 1f));
	}

	/// <summary>A boss standing hidden in the scene, made from an enemy prefab (Scene.Enemy) that
	/// idles.</summary>
	static T Boss<T>(Action<GameObject> setup = null) where T : IA
	{
		// The prefab is named after the type. The live-object count in the cathedral gate test
		// relies on names starting with GateIA.
		GameObject prefab = Scene.Enemy<T>(typeof(T).Name, "#-1\n-1\n&\n", setup);
		// Deactivating the prefab first makes the Instantiate clone start inactive too, so the
		// stage or gate has to wake it.
		prefab.SetActive(false);
		return ((GameObject)UnityEngine.Object.Instantiate(prefab)).GetComponent<T>();
	}

	/// <summary>
	/// Each arrival turns on its boss. The red lady also brings the closed zone, the player's zone
	/// light and her own music; Romeo switches to the battle theme. Once both are defeated, 2.5 s
	/// end the zone and the lady's control, play the victory cutscene and restore the main theme.
	/// The light is left below 0.5 and the camera's base distance at 6.
	/// </summary>
	[Fact]
	public void TheTwoBossStageBringsInTheLadyAndRomeoAndEndsOnRomeosDefeat()
	{
		GameObject shown = Hidden("Shown"), zone = Hidden("ClosedZone");
		AudioClip ladyMusic = new AudioClip("lady", 60f);
		RomeoStageManager stage = Scene.Add<RomeoStageManager>(Scene.Object("Stage"), r =>
		{
			// Romeo's secondary trees reuse the same tree text as its prefab.
			r.romeo = Boss<RomeoIA>(e => e.GetComponent<RomeoIA>().secondaryTrees = new[] { new TextAsset("#-1\n-1\n&\n") });
			r.lady = Boss<RedLadyIA>(e =>
			{
				RedLadyIA l = e.GetComponent<RedLadyIA>();
				l.hatPos = Scene.Object("Hat", e.transform);
				l.hatPhys = Scene.Prefab("hat");
			});
			r.victoryCut = Cutscene(shown);
			r.closedZone = zone;
			r.ladyMusic = ladyMusic;
		});
		RomeoIA romeo = stage.romeo;
		RedLadyIA lady = stage.lady;
		LevelEnemies lvl = Level();
		AudioClip battle = Theme("battle"), main = Theme("main");
		Light light = Player.transform.Find("ClosedZone Light").GetComponent<Light>();

		stage.SendMessage("RedLadyAparece");
		Engine.Run(2f);
		Assert.True(lady.gameObject.activeSelf && zone.activeSelf && light.gameObject.activeSelf);
		Assert.Equal(ladyMusic, Playing());
		stage.SendMessage("ActivateRomeo");
		Engine.Run(2.5f);
		Assert.True(romeo.gameObject.activeSelf);
		Assert.Equal(battle, Playing());

		stage.SendMessage("RedLadyDerrotada");
		stage.SendMessage("RomeoDerrotado");
		Engine.Run(2.5f);
		Assert.False(zone.activeSelf || lady.CanControl);
		Assert.True(shown.activeSelf);
		Assert.Equal(main, Playing());
		Assert.True(light.intensity < 0.5f);
		Assert.Equal(6f, Camera.main.GetComponent<MouseCamera>().GetBaseDistance());
		// Nothing is asserted after this last message; the test only requires that it runs without
		// throwing.
		stage.SendMessage("RepositionRedLady");
	}

	/// <summary>
	/// Rows are the three cutscene switches in order and the cutscene expected at load. The ergo
	/// cutscene and the waterfall foam stay only while the first switch is 0. Each later cutscene
	/// shows only when the one before it was seen and it was not. With the third seen, none shows.
	/// </summary>
	[Theory]
	[InlineData(1, 0, 0, "PreRedLady")]
	[InlineData(1, 1, 0, "RedLadyDies")]
	[InlineData(1, 1, 1, "")]
	[InlineData(0, 1, 1, "")]
	public void TheExteriorRestoresTheNextUnseenCutsceneAtLoad(int first, int second, int third, string shown)
	{
		Switchs.SetValue(E_PSwitchs.CUTSCENE_ERGOAPPEARS, first);
		Switchs.SetValue(E_PSwitchs.CUTSCENE_REDLADYFIGHT, second);
		Switchs.SetValue(E_PSwitchs.CUTSCENE_REDLADYDIES, third);
		ExteriorArcaneManager m = Exterior();
		Level();
		Assert.Equal(first == 0, m.ergoAppearsCutscene != null && m.espumaCascada.activeSelf);
		Assert.Equal(shown == "PreRedLady", m.preRedLadyFightCutscene.activeSelf);
		Assert.Equal(shown == "RedLadyDies", m.redLadyDiesCutscene.activeSelf);
	}

	/// <summary>
	/// With the player alive, ending both the lady and the marionette wave sets
	/// CUTSCENE_REDLADYFIGHT after the 1 s wait. It drops the zone, shows both follow-up cutscenes
	/// and moves the entry point to the waterfall checkpoint. With the player dead, none of this
	/// happens and the entry point stays "Start".
	/// </summary>
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void TheRedLadyFightEndsInItsCutsceneUnlessThePlayerIsDead(bool dead)
	{
		ExteriorArcaneManager m = Exterior();
		m.waitTimeAfterWave = 1f;
		Level();
		m.SendMessage("ActivateRedLady");
		Assert.True(m.redLady.activeSelf && m.redLadyClosedZone.activeSelf);
		if (dead) Player.GetComponent<PlayerAttributes>().Health = 0f;
		m.SendMessage("RedLadyDerrotada");
		m.SendMessage("OleadaMarionetasSuperada");
		Engine.Run(1.1f);
		Assert.Equal(!dead, Switchs.IsActive(E_PSwitchs.CUTSCENE_REDLADYFIGHT));
		Assert.Equal(dead, m.redLadyClosedZone.activeSelf);
		Assert.Equal(!dead, m.redLadyDiesCutscene.activeSelf && m.preRedLadyFightCutscene.activeSelf);
		Assert.Equal(dead ? "Start" : "Waterfall", Data.entryPoint);
	}

	/// <summary>
	/// The wave starts with the player as Ergo, its switch set, the entry point at the waterfall
	/// and the lady leaving. The transformation tutorial shows within 10.5 s after ForceBearer,
	/// except under new game plus.
	/// </summary>
	[Theory]
	[InlineData(true, "")]
	[InlineData(false, "Tutorial")]
	public void TheMarionetteWaveStartsAsErgoAndTeachesTheTransformationOutsideNewGamePlus(bool plus, string shows)
	{
		ExteriorArcaneManager m = Exterior();
		LevelEnemies lvl = Level();
		if (plus) Data.setDificultyLevel(E_DLevel.NEWGAMEPLUS);
		m.SendMessage("OleadaMarionetas");
		Engine.Step();
		Assert.True(m.oleadaMarionetas.activeSelf && Switchs.IsActive(E_PSwitchs.CUTSCENE_ERGOAPPEARS));
		Assert.Equal("Waterfall", Data.entryPoint);
		Assert.True(m.redLadyGoAway.animator.GetBool("visible"));
		Assert.Equal(lvl.GetErgo(), lvl.PlayerGObj);
		lvl.ForceBearer();
		Engine.Run(10.5f);
		Assert.Equal(shows == "Tutorial", m.tutorialFirstBattle.gameObject.activeSelf);
	}

	/// <summary>
	/// Defeating the Nameless before the 5 s survival time runs out plays the ending cutscene
	/// instead of the last one. It clears the zone and leaves the player level where it was.
	/// </summary>
	[Fact]
	public void KillingTheNamelessInTimePlaysTheEndingAndTheClockThenChangesNothing()
	{
		ExteriorArcaneManager m = Exterior();
		Level();
		int level = Data.GetPlayerLevel();
		m.SendMessage("ActivateNameless");
		m.SendMessage("NamelessDerrotado");
		Engine.Run(6f);
		Assert.True(m.endingCutscene.cutscene.actions[0].target.activeSelf);
		Assert.False(m.lastCutscene.activeSelf || m.namelessClosedZone.activeSelf);
		Assert.Equal(level, Data.GetPlayerLevel());
	}

	/// <summary>
	/// With CITY_FIRSTREDLADY set, the red lady object is destroyed within one step of load.
	/// </summary>
	[Fact]
	public void AfterTheFirstTalkTheCityHasNoRedLady()
	{
		Switchs.Active(E_PSwitchs.CITY_FIRSTREDLADY);
		AnimatorSetBool lady = Scene.Object("RedLady").AddComponent<AnimatorSetBool>();
		Scene.Add<CiudadInicialManager>(Scene.Object("Ciudad"), c => c.redLady = lady);
		Level();
		Engine.Step();
		Assert.True(lady == null);
	}
}
