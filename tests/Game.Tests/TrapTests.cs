// The traps, in a level built as the scene holds it (LevelTest, in SwitchTests.cs).
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Checks each trap in a level built by LevelTest: the blade's swing and spikes, the timed
/// launcher, the damaging trigger, the tile sequence and the kill zone. Each test configures its
/// trap objects first and calls Level() afterwards. It then drives time with Engine.Run,
/// Engine.Step and Engine.RunUntil and moves the player with Walk. Outcomes are read from the
/// player's Health, CanControl and position, from animation state, and from counts of live objects
/// by name.
/// </summary>
public class TrapTests : LevelTest
{
	/// <summary>
	/// Counts live objects with the given name, so spawned "(Clone)" copies can be tallied.
	/// </summary>
	static int Count(string name) { return Engine.LiveObjects().Count(g => g.name == name); }

	[Fact]
	public void TheBladeTrapSwingsWhileStartedAndPutsItsSpikesAwayWhenStopped()
	{
		CuchillaTrap blade = Blade();
		blade.alternateSmallBig = true;
		blade.waitTime = 0.5f;
		Level();
		Animation anim = blade.GetComponent<Animation>();

		// StartTraps shows the spikes and plays the short swing; with alternateSmallBig and a 0.5
		// s wait, the long swing is playing by 1.6 s. StopTraps ends the animation and hides the
		// spikes within 1.2 s.
		blade.SendMessage("StartTraps");
		Engine.Step();
		Assert.True(blade.pinchos[0].activeSelf);
		Assert.True(anim.IsPlaying("cuchilla-corta"));
		Engine.Run(1.6f);
		Assert.True(anim.IsPlaying("cuchilla-larga"));

		blade.SendMessage("StopTraps");
		Engine.Run(1.2f);
		Assert.False(anim.isPlaying);
		Assert.False(blade.pinchos[0].activeSelf);
	}

	[Fact]
	public void TheLauncherSpawnsItsPrefabOnEachPeriodUntilDeactivated()
	{
		TrapLauncher launcher = Scene.Add<TrapLauncher>(Scene.Object("Launcher"), l =>
		{
			l.prefab = Scene.Prefab("Arrow");
			l.fInterval = 2f;
			l.fPhase = 0.5f;
		});
		launcher.transform.position = new Vector3(5f, 1f, 0f);
		Level();
		Engine.Run(3f);
		// Before Activate nothing spawns, even over 3 s.
		Assert.Equal(0, Count("Arrow(Clone)"));

		launcher.Activate();
		// The first arrow comes when Time.time modulo the 2 s interval is near the 0.5 phase. Two
		// more follow within 4.1 s, parented to the launcher and placed at its position.
		Engine.RunUntil(() => Count("Arrow(Clone)") == 1, 2.1f);
		float first = Time.time;
		Assert.Equal(0.5f, Mathf.Repeat(first, 2f), 1);
		Engine.Run(4.1f);
		Assert.Equal(3, launcher.transform.childCount);
		Assert.Equal(launcher.transform.position, launcher.transform.GetChild(2).position);

		launcher.Deactivate();
		// After Deactivate the count stays at three over two more periods.
		Engine.Run(4f);
		Assert.Equal(3, Count("Arrow(Clone)"));
	}

	[Fact]
	public void TheTrapTriggerHurtsThePlayerWhoEntersIt()
	{
		GameObject spikes = Trigger("Spikes");
		spikes.AddComponent<AudioSource>();
		Scene.Add<TrapTrigger>(spikes, t => { t.sTag = "Player"; t.iDamage = 10; t.cantDodge = true; });
		Level();
		PlayerAttributes player = Player.GetComponent<PlayerAttributes>();
		float health = player.Health;

		Walk(spikes);
		Engine.Step();
		Assert.True(player.Health < health);
	}

	static BaldosasTrap[] Tiles(int total, params int[] nums)
	{
		// Each tile gets the Trigger value 10 + 3·i, its own pressNum and the shared
		// totalSequence.
		return nums.Select((n, i) => Scene.Add<BaldosasTrap>(Trigger("Tile" + n, 10f + 3f * i), b => { b.pressNum = n; b.totalSequence = total; })).ToArray();
	}

	[Fact]
	public void AWrongTileBurstsThePlayerIntoPagesAndSendsItToTheCheckpoint()
	{
		BaldosasTrap[] tiles = Tiles(4, 1, 2, 3);
		Level();
		PlayerBehaviour player = Player.GetComponent<PlayerBehaviour>();

		Walk(tiles[0].gameObject);
		// Tile 1 then tile 3 skips 2. The player loses control and is held at the wrong tile, then
		// within 5 s is back at the origin checkpoint with currStep cleared.
		Walk(tiles[2].gameObject);
		Engine.Run(1f);
		Assert.False(player.CanControl);
		Assert.Equal(tiles[2].transform.position, player.transform.position);

		Assert.True(Engine.RunUntil(() => player.CanControl, 5f));
		Assert.Equal(Vector3.zero, player.transform.position);
		Assert.Null(BaldosasTrap.currStep);
	}

	[Fact]
	public void TouchingTheKillZoneReloadsTheLevelAtItsCheckpoint()
	{
		GameObject zone = Trigger("Pit");
		zone.AddComponent<KillToCheckpoint>();
		Level();
		bool reloaded = false;
		// The loader for "Test" is swapped for one that flags the reload and rebuilds the level,
		// so the reload is seen without a real scene load.
		Engine.Scenes["Test"] = () => { reloaded = true; Scene.BuildLevel(); };

		Walk(zone);
		Engine.Step();
		Assert.True(Engine.RunUntil(() => reloaded, 5f));
		Engine.Step();
		Assert.Equal(Vector3.zero, Player.transform.position);
	}

	[Fact]
	public void TheKillZoneStopsAndRestartsItsAnimations()
	{
		GameObject zone = Trigger("Pit"), saw = Scene.Object("Saw");
		Clips(saw, "saw");
		Scene.Add<KillToCheckpoint>(zone, k => k.allResetedAnimations = new[] { saw.AddComponent<AnimationPlayer>() });
		Level();
		Animation anim = saw.GetComponent<Animation>();
		anim.Play();
		Engine.Run(0.5f);

		// SendMessage runs at once, so each check follows with no step: StopAnim halts the saw,
		// and RestoreAnim rewinds it to 0 and plays it.
		zone.SendMessage("StopAnim");
		Assert.False(anim.isPlaying);
		zone.SendMessage("RestoreAnim");
		Assert.Equal(0f, anim["saw"].time);
		Assert.True(anim.isPlaying);
	}

	[Theory]
	[InlineData("1,2,3,4,1", false)]
	[InlineData("4,3,2", false)]
	[InlineData("1,4,3", false)]
	[InlineData("2", true)]
	[InlineData("1,3", true)]
	[InlineData("1,2,0,3", true)]
	[InlineData("1,1,2", false)]
	public void TilesMustBeSteppedInOrderEitherWayFromAnEnd(string steps, bool burst)
	{
		BaldosasTrap[] tiles = Tiles(4, 0, 1, 2, 3, 4);
		Level();
		// Each step enters a tile and then calls Walk() with no target; a burst is read afterwards
		// as the player having lost control.
		foreach (int n in steps.Split(',').Select(int.Parse))
		{
			Walk(tiles[n].gameObject);
			Walk();
		}
		Assert.Equal(burst, !Player.GetComponent<PlayerBehaviour>().CanControl);
	}

	[Theory]
	[InlineData(true, 0.2f)]
	[InlineData(false, 1.9f)]
	public void AStoppedBladeEndsItsWaitAtOnceUnlessToldToFinishIt(bool removesWait, float spikesIn)
	{
		CuchillaTrap blade = Blade();
		blade.waitTime = 2f;
		blade.removesWaitOnExit = removesWait;
		Level();
		blade.SendMessage("StartTraps");
		Engine.Run(1.2f);
		blade.SendMessage("StopTraps");
		// With a 2 s wait, stopped 1.2 s in, removesWaitOnExit hides the spikes within 0.2 s;
		// without it they stay until 1.9 s. Each check straddles that time, 0.2 s before and 0.05
		// s after.
		Engine.Run(spikesIn - 0.2f);
		Assert.True(blade.pinchos[0].activeSelf);
		Engine.Run(0.25f);
		Assert.False(blade.pinchos[0].activeSelf);
		Assert.False(blade.GetComponent<Animation>().isPlaying);
	}

	[Fact]
	public void ABladeStartedAgainBeforeItsStopKeepsSwinging()
	{
		CuchillaTrap blade = Blade();
		blade.waitTime = 0.5f;
		Level();
		blade.SendMessage("StartTraps");
		Engine.Run(1.2f);
		blade.SendMessage("StopTraps");
		// Start sent right after Stop, in the same frame, keeps the spikes out and the swing
		// playing.
		blade.SendMessage("StartTraps");
		Engine.Run(0.5f);
		Assert.True(blade.pinchos[0].activeSelf);
		Assert.True(blade.GetComponent<Animation>().isPlaying);
	}

	[Theory]
	[InlineData("Player", 12, 24, -1, 0.6f, true, false)]
	[InlineData("Player", 12, 24, 6, 0.3f, false, true)]
	[InlineData("Enemy", -1, -1, -1, 0f, true, false)]
	public void TheTrapTriggerHurtsItsTagOnlyWhileItsColliderIsOn(string tag, int frames, int fps, int startFrame, float wait, bool onBefore, bool hurts)
	{
		GameObject spikes = Trigger("Spikes");
		spikes.AddComponent<AudioSource>();
		Scene.Add<TrapTrigger>(spikes, t => { t.sTag = tag; t.iCollideFrames = frames; t.iFramesPerSecond = fps; t.frameStartCollider = startFrame; t.cantDodge = true; });
		Level();
		Collider box = spikes.GetComponent<Collider>();
		// 12 frames at 24 fps keep the collider on for 0.5 s, so by 0.6 s the player walks in
		// unharmed. Starting at frame 6 (0.25 s), it is off at first and hurts at 0.3 s. A trap
		// tagged for enemies never hurts the player.
		Assert.Equal(onBefore, box.enabled);
		Engine.Run(wait);
		float health = Player.GetComponent<PlayerAttributes>().Health;
		Walk(spikes);
		Engine.Step();
		Assert.Equal(hurts, Player.GetComponent<PlayerAttributes>().Health < health);
	}

	[Theory]
	[InlineData(false, "Player")]
	[InlineData(true, "Untagged")]
	public void TheKillZoneTakesOnlyThePlayerAndOnlyWhenItKillsOnTouch(bool kills, string tag)
	{
		GameObject zone = Trigger("Pit"), thing = Scene.Object("Thing");
		Scene.Add<KillToCheckpoint>(zone, k => k.killsOnTouch = kills);
		thing.AddComponent<BoxCollider>();
		thing.tag = tag;
		Level();
		thing.transform.position = zone.transform.position;
		// Neither a zone that doesn't kill on touch reached by the Player nor a kill-on-touch zone
		// reached by an untagged object may start a load; the level stays Test and the zone
		// survives.
		Engine.Run(2f);
		Assert.False(Application.isLoadingLevel);
		Assert.Equal("Test", Application.loadedLevelName);
		Assert.True(zone != null);
	}
}
