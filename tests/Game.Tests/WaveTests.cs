// A wave spawns its enemies from the "Enemy" pool when the player walks in, closes its zone
// and plays the battle theme; when they are dead it opens the zone and is remembered. Its zone and
// light rules. The level is built by Scene.BuildLevel, the wave by EnemyTests.Level.
using System;
using System.Linq;
using PathologicalGames;
using UnityEngine;
using Xunit;

/// <summary>An object that counts the messages sent to it: a wave's or an enemy's "Done", a
/// trail's "DestroyThis".</summary>
class Inbox : MonoBehaviour
{
	public int got;
	void Done() { got++; }
	void DestroyThis() { got++; }
}

public class WaveTests : GameTest
{
	const E_PSwitchs Switch = E_PSwitchs.NAMELESS_FINALFIGHT;

	GameObject barrier;
	Inbox inbox;
	AudioClip battle = new AudioClip("battle", 60f);

	/// <summary>A level whose wave closes a zone (one barrier), raises Switch to 1 and sends
	/// "Done" to an inbox at its end; its enemy is a GenericIA.</summary>
	LevelEnemies Level(bool infinite = false)
	{
		GameObject zone = Scene.Object("ClosedZone");
		barrier = Scene.Object("Barrier", zone.transform);
		Scene.Add<ClosedZone>(zone);
		inbox = Scene.Add<Inbox>(Scene.Object("Inbox"));
		LevelEnemies lvl = EnemyTests.Level(w =>
		{
			w.GObjClosedZone = zone;
			w.waveSwitch = Switch;
			w.msgOnFinish = "Done";
			w.msgTarget = inbox.gameObject;
			w.IsInfinite = infinite;
		}, EnemyTests.Prefab<GenericIA>("#-1\n0\n&\n"));
		MusicHandler.GetMusicHandler().battleTheme = battle;
		return lvl;
	}

	static GenericIA Spawned()
	{
		Engine.Run(0.1f);
		return UnityEngine.Object.FindObjectsOfType<GenericIA>().Single();
	}

	[Fact]
	public void EnteringAWaveSpawnsItsEnemiesAndClosesTheZoneUntilTheyAreDead()
	{
		LevelEnemies lvl = Level();
		Engine.Step();
		Assert.False(barrier.activeSelf);
		EnemyTests.Enter(lvl);
		GenericIA enemy = Spawned();

		Assert.Same(PoolManager.Pools["Enemy"].transform, enemy.transform.parent);
		Assert.Equal(1, lvl.CountEnemies());
		Assert.True(barrier.activeSelf);
		Assert.True(Engine.RunUntil(() => MusicHandler.GetMusicHandler().GetComponent<AudioSource>().clip == battle, 3f));

		EnemyTests.Hit(enemy, 100000f);
		Assert.True(Engine.RunUntil(() => !barrier.activeSelf, 6f));
		Assert.Equal(1, inbox.got);
		Assert.Equal(1, PersistentData.pData.Switchs.GetValue(Switch));
		Assert.Equal(0, lvl.CountEnemies());

		PersistentData.pData.Switchs.SetValue(Switch, 0);
		Engine.Scenes["Level"] = () => Level();
		Application.LoadLevel("Level");
		Engine.Step();
		EnemyTests.Enter(LevelEnemies.Instance);
		Engine.Run(0.5f);
		Assert.Empty(UnityEngine.Object.FindObjectsOfType<GenericIA>());
	}

	[Fact]
	public void AnInfiniteWaveStartsAgainWhenItsEnemiesAreDead()
	{
		LevelEnemies lvl = Level(true);
		EnemyTests.Enter(lvl);
		GenericIA first = Spawned();
		EnemyTests.Hit(first, 100000f);
		Assert.True(Engine.RunUntil(() => first == null, 6f));

		Assert.NotNull(Spawned());
		Assert.True(barrier.activeSelf);
		Assert.Equal(0, inbox.got);
		Assert.Equal(0, PersistentData.pData.Switchs.GetValue(Switch));
	}

	[Fact]
	public void ASpeedSpawnWaitsForTheWavesEnemiesBesideAnEnemyOfNoWave()
	{
		LevelEnemies lvl = Level();
		SpawnPointSubWave sub = UnityEngine.Object.FindObjectOfType<SpawnPointEnemy>().arrSubWaves[0];
		sub.arrIndexEnemies = new[] { 0, 0 };
		sub.arrTimeEnemies = new[] { 0f, 1f };
		sub.arrIndexSpeedSpawn = new[] { false, true };
		DamageTests.Enemy(-20f, g => g.addToEnemiesOnStart = true);
		EnemyTests.Enter(lvl);
		Engine.Run(0.5f);
		Assert.Equal(2, lvl.CountEnemies());
		Engine.Run(1f);
		Assert.Equal(3, lvl.CountEnemies());
	}

	[Theory]
	[InlineData(false, 2f, 0.73f)]
	[InlineData(true, 2f, 1.73f)]
	[InlineData(true, 0.5f, 4.73f)]
	public void AnOpenedZoneHidesItsBarriersAfterItsEndAnimationIfItPlaysOne(bool playOnEnd, float speed, float hidesAt)
	{
		GameObject zone = Scene.Object("ClosedZone");
		GameObject barrier = Scene.Object("Barrier", zone.transform);
		Animation anim = zone.AddComponent<Animation>();
		anim.AddClip(new AnimationClip("open", 2f), "open");
		Scene.Add<ClosedZone>(zone, z =>
		{
			z.anim = anim;
			z.playOnEnd = playOnEnd;
			z.animSpeed = speed;
		});
		Scene.BuildLevel();
		Engine.Step();
		zone.SendMessage("CloseZone");
		zone.SendMessage("OpenZone");

		Engine.Run(hidesAt - 0.05f);
		Assert.True(barrier.activeSelf);
		Engine.Run(0.1f);
		Assert.False(barrier.activeSelf);
	}

	[Fact]
	public void TheInstantPlayerLightComesOnAtFullIntensity()
	{
		LevelEnemies lvl = Scene.BuildLevel();
		Engine.Step();
		lvl.SendMessage("TurnOnPlayerLight");
		Engine.Run(0.5f);
		Light[] lights = new[] { lvl.GetBearer(), lvl.GetErgo() }.Select(p => p.transform.Find("ClosedZone Light").GetComponent<Light>()).ToArray();
		Assert.All(lights, l => Assert.True(l.gameObject.activeSelf));
		Assert.All(lights, l => Assert.Equal(3f, l.intensity));
	}
}
