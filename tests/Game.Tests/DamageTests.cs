// Hits from AttackInfo, Kame and MultipleBeam through CommandController and
// CharacterAttributes, breakable props, and the time-scale effects (bullet time, hit-stop, death),
// in a level built by Scene.BuildLevel with the enemy prefab of Scene.Enemy.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class DamageTests : GameTest
{
	internal static PlayerAttributes Player(LevelEnemies lvl)
	{
		return lvl.PlayerGObj.GetComponent<PlayerAttributes>();
	}

	/// <summary>The enemy the hits need (Scene.Enemy: a GenericIA standing idle) with 1000 HP, set up
	/// by setup, standing at x.</summary>
	internal static EnemyAttributes Enemy(float x, Action<GenericIA> setup = null)
	{
		GameObject prefab = Scene.Enemy<GenericIA>("Enemy", "#-1\n-1\n&\n", e =>
		{
			e.GetComponent<EnemyAttributes>().iHealth = 1000f;
			if (setup != null) setup(e.GetComponent<GenericIA>());
		});
		// The enemy is placed from the prefab, and one step lets it wake before the hit.
		GameObject go = (GameObject)UnityEngine.Object.Instantiate(prefab, new Vector3(x, 0f, 0f), Quaternion.identity);
		Engine.Step();
		return go.GetComponent<EnemyAttributes>();
	}

	/// <summary>An attack box (AttackInfo on a trigger) for targets tagged tag, at pos; it hits
	/// what it overlaps on the next frame.</summary>
	internal static AttackInfo Attack(string tag, float damage, Vector3 pos, Action<AttackInfo> setup = null)
	{
		GameObject go = Scene.Object("AttackCone");
		go.transform.position = pos;
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.isTrigger = true;
		AttackInfo a = Scene.Add<AttackInfo>(go, at =>
		{
			at.Tag = tag;
			at.Damage = damage;
			if (setup != null) setup(at);
		});
		// Activating the scene wakes the attack box, so it hits on the next step.
		Scene.Activate();
		return a;
	}

	/// <summary>
	/// The point (3, 1, 0) is one unit up inside the enemy standing at x = 3.
	/// </summary>
	static readonly Vector3 EnemyBody = new Vector3(3f, 1f, 0f);

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void AHitOnAnEnemyTakesTheFormulasHealthCountsTheComboHealsByLifeStealAndShowsTheNumber(bool showNumbers)
	{
		LevelEnemies lvl = Level();
		PlayerAttributes player = Player(lvl);
		player.Health = 10000f;
		// Life steal heals three times the damage dealt: a 100 hit takes the player from 10000 to
		// 10300.
		player.SendMessage("LifeSteal");
		GameConfig.Instance.showEnemyDamages = showNumbers;
		EnemyAttributes enemy = Enemy(3f);

		Attack("Enemy", 100f, EnemyBody);
		Engine.Step();

		Assert.Equal(900f, enemy.Health);
		Assert.Equal("1", BarManager.Instance.comboLabel.text);
		Assert.True(BarManager.Instance.comboBar.activeSelf);
		Assert.Equal(10300f, player.Health);
		Assert.Equal(1, Engine.LiveObjects().Count(g => g.name == "hit(Clone)"));
		// The floating number exists only when showEnemyDamages is on, and it shows the damage
		// dealt.
		Assert.Equal(showNumbers ? "100" : null, enemy.currDmgNumber != null ? enemy.currDmgNumber.GetComponent<UILabel>().text : null);
	}

	/// <summary>A projectile prefab: a Kame moving forward at 10/s with an AttackInfo box for
	/// tag that goes with its first hit.</summary>
	static GameObject Shot(string tag, float damage, Action<Kame> setup)
	{
		GameObject shot = Scene.Prefab("shot");
		shot.AddComponent<BoxCollider>().isTrigger = true;
		Scene.Add<Kame>(shot, k =>
		{
			k.translationSpeedY = 0f;
			k.translationSpeedZ = 10f;
			setup(k);
		});
		Scene.Add<AttackInfo>(shot, a =>
		{
			a.Tag = tag;
			a.Damage = damage;
			// removeAfterDamage destroys the shot on its first hit, so each shot counts once.
			a.removeAfterDamage = true;
		});
		return shot;
	}

	[Fact]
	public void AKameTurnsToTheLockedEnemyAndHitsIt()
	{
		LevelEnemies lvl = Level();
		EnemyAttributes enemy = Enemy(3f);
		lvl.SetTarget(enemy.transform);
		GameObject shot = (GameObject)UnityEngine.Object.Instantiate(Shot("Enemy", 100f, k => k.seeksForEnemy = true), new Vector3(0f, 1f, 0f), Quaternion.identity);

		Assert.True(Engine.RunUntil(() => !shot, 3f));
		Assert.Equal(900f, enemy.Health);
	}

	[Fact]
	public void AStickyKameLetsGoOfThePlayerWhileHeIsHardHurt()
	{
		LevelEnemies lvl = Level();
		Kame kame = Scene.Add<Kame>(Scene.Object("Sticky"), k => k.seeksForPlayer = k.stickSeekMode = k.stopsFollowOnHardHurt = true);
		Scene.Activate();
		Engine.Step();
		Assert.Same(kame, lvl.GetSticky());

		// Entering hardhurt releases a Kame set to stopsFollowOnHardHurt.
		lvl.PlayerGObj.GetComponent<Animator>().Enter("hardhurt", 1f);
		Engine.Step();
		Assert.Null(lvl.GetSticky());
	}

	[Fact]
	public void AMultipleBeamVolleySendsEachBeamAtThePlayer()
	{
		LevelEnemies lvl = Level();
		GameObject beam = Shot("Player", 1000f, k => k.waitBeforeSeek = 0f);
		GameObject volley = Scene.Object("Volley");
		volley.transform.position = new Vector3(6f, 1f, 6f);
		Scene.Add<MultipleBeam>(volley, m =>
		{
			m.totalBeams = 3;
			m.shotPrefabs = new[] { beam };
			m.shotsPos = new[] { Vector3.zero };
			m.shotsRot = new Vector3[0];
			m.delayBetweenShots = new[] { 0.3f };
			m.target = Kame.StartFaceTarget.Player;
		});
		Scene.Activate();

		Assert.True(Engine.RunUntil(() => !volley && Engine.LiveObjects().All(g => g.name != "shot(Clone)"), 5f));
		// Three beams of 1000 each hit the player: 20000 − 3 × 1000 = 17000.
		Assert.Equal(17000f, Player(lvl).Health);
	}

	[Fact]
	public void AMultipleBeamVolleyOfNoTargetFiresStraightAhead()
	{
		Level();
		EnemyAttributes enemy = Enemy(3f);
		GameObject volley = Scene.Object("Volley");
		volley.transform.position = Vector3.up;
		// Turned 90° about y, the volley's forward is +x, straight at the enemy at x = 3. Two
		// shots of 100 leave 800.
		volley.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
		Scene.Add<MultipleBeam>(volley, m =>
		{
			m.totalBeams = 2;
			m.shotPrefabs = new[] { Shot("Enemy", 100f, k => { }) };
			m.shotsPos = new[] { Vector3.zero };
			m.shotsRot = new Vector3[0];
			m.delayBetweenShots = new[] { 0.3f };
		});
		Scene.Activate();

		Assert.True(Engine.RunUntil(() => !volley && enemy.Health == 800f, 3f));
	}

	/// <summary>A weak spot one unit across, four and a half units above its body's feet.</summary>
	static void WeakSpotOn(GenericIA body, bool blocked)
	{
		GameObject go = Scene.Object("Spot", body.transform);
		go.tag = "Enemy";
		// The spot is 4.5 units up, so the hit at (3, 4.5, 0) reaches it and the body hit at (3,
		// 1, 0) does not.
		go.transform.localPosition = new Vector3(0f, 4.5f, 0f);
		go.AddComponent<BoxCollider>();
		WeakSpot spot = go.AddComponent<WeakSpot>();
		spot.bodyGob = body.gameObject;
		spot.blockedSpot = blocked;
		body.weakSpots = new[] { spot };
	}

	/// <summary>CommandController's rules and the formula's terms on a 100-damage hit on the
	/// enemy: the health left, the effect spawned (hit, parry or none) and the reaction set.</summary>
	[Theory]
	[InlineData("invulnerable", 1000f, null, null)]
	[InlineData("always", 900f, "hit", "minorhurt")]
	[InlineData("bodyOfWeakSpots", 1000f, "parry", null)]
	[InlineData("weakSpot", 900f, "hit", "minorhurt")]
	[InlineData("blockedWeakSpot", 1000f, "parry", null)]
	[InlineData("blocking", 1000f, "parry", "block")]
	[InlineData("breakerOnBlocking", 900f, "hit", "minorhurt")]
	[InlineData("parrying", 1000f, "parry", null)]
	[InlineData("magicOnMagicProof", 1000f, "parry", null)]
	[InlineData("onlyErgo", 1000f, "parry", null)]
	[InlineData("armour", 925f, "hit", "minorhurt")]
	[InlineData("reducedToEnemies", 999f, "hit", "minorhurt")]
	[InlineData("damageBuff", 875f, "hit", "minorhurt")]
	[InlineData("critical", 850f, "hit", "minorhurt")]
	[InlineData("weaponCritical", 841f, "hit", "minorhurt")]
	[InlineData("trueDamageNeverCrits", 900f, "hit", "minorhurt")]
	[InlineData("easy", 650f, "hit", "minorhurt")]
	public void HitRulesOnAnEnemy(string rule, float health, string effect, string reaction)
	{
		LevelEnemies lvl = Level();
		PersistentData pData = PersistentData.pData;
		if (rule == "easy") pData.setDificultyLevel(E_DLevel.EASY);
		if (rule == "damageBuff") lvl.PlayerGObj.SendMessage("PowerUpAttack");
		// "rit" matches critical, weaponCritical and trueDamageNeverCrits, all with a 100%
		// critical chance.
		if (rule.Contains("rit")) pData.CriticalChanceBuff(1f, 30f, false);
		if (rule == "critical" || rule == "trueDamageNeverCrits") pData.CriticalDamageBuff(0.5f, 30f, false);
		// Gear 0 at level 0 alone turns the 100 critical into 159 damage (1000 − 159 = 841).
		if (rule == "weaponCritical") pData.setGear(0, 0, true);
		EnemyAttributes enemy = Enemy(3f, g =>
		{
			// "eakSpot" matches bodyOfWeakSpots, weakSpot and blockedWeakSpot. A body with weak
			// spots parries hits on the body.
			if (rule.Contains("eakSpot")) WeakSpotOn(g, rule == "blockedWeakSpot");
			// "locking" matches blocking and breakerOnBlocking. A BREAKER attack goes through the
			// block.
			if (rule.Contains("locking")) g.blockChance = 1f;
			if (rule == "magicOnMagicProof") g.vulnerableToMagic = false;
			if (rule == "onlyErgo") g.vulnerableToChar = PlayableCharacters.Ergo;
			if (rule == "armour") g.GetComponent<EnemyAttributes>().fArmor = 0.25f;
		});
		// An invulnerable enemy takes no damage, except from a weapon activated with the last
		// DamageInfo flag set ("always").
		if (rule == "invulnerable" || rule == "always") enemy.bIsInvulnerable = true;
		enemy.GetComponent<GenericIA>().SetBlock(rule.Contains("locking"));
		enemy.GetComponent<GenericIA>().SetParry(rule == "parrying");

		AttackInfo attack = Attack("Enemy", 100f, rule == "weakSpot" || rule == "blockedWeakSpot" ? new Vector3(3f, 4.5f, 0f) : EnemyBody, a =>
		{
			a.reducedToEnemies = rule == "reducedToEnemies";
			a.AttackType = rule == "breakerOnBlocking" ? AttackType.BREAKER : AttackType.SOFT;
			a.damageType = rule == "magicOnMagicProof" ? DamageType.MAGICAL : rule == "trueDamageNeverCrits" ? DamageType.TRUE : DamageType.PHYSICAL;
		});
		if (rule == "always") attack.ActiveWeapon(new DamageInfo(100f, AttackType.SOFT, DamageType.PHYSICAL, true));
		Engine.Step();

		Assert.Equal(health, enemy.Health);
		Assert.Equal(effect, new[] { "hit", "parry" }.SingleOrDefault(n => Engine.LiveObjects().Any(g => g.name == n + "(Clone)")));
		Animator animator = enemy.GetComponent<Animator>();
		Assert.Equal(reaction, new[] { "minorhurt", "block" }.SingleOrDefault(animator.GetBool));
		// "ritical" excludes trueDamageNeverCrits, which must show no critical effect.
		Assert.Equal(rule.Contains("ritical"), Engine.LiveObjects().Any(g => g.name == "Critical(Clone)"));
	}

	[Fact]
	public void ADelayedBombGoesOffForFiftyTrueDamageEightSecondsAfterTheHit()
	{
		Level();
		EnemyAttributes enemy = Enemy(3f, g => g.GetComponent<EnemyAttributes>().fArmor = 0.5f);
		// Armour 0.5 halves the hit to 50. The bomb's 50 true damage ignores armour and lands 8 s
		// later.
		Attack("Enemy", 100f, EnemyBody, a => a.forceDelayedBomb = true);
		Engine.Step();
		// Small steps keep the check just before the 8 s mark.
		Engine.Run(7.9f, 0.05f);
		Assert.Equal(950f, enemy.Health);
		Engine.Run(0.2f);
		Assert.Equal(900f, enemy.Health);
	}

	/// <summary>A 1000-damage enemy hit on the player: difficulty, armour buff and gear armour,
	/// the number shown divided by 100, and the reaction to the attack type.</summary>
	[Theory]
	[InlineData("medium", 19000f, "minorhurt")]
	[InlineData("easy", 19500f, "minorhurt")]
	[InlineData("armourBuff", 19300f, "minorhurt")]
	[InlineData("gearArmour", 19250f, "minorhurt")]
	[InlineData("hard", 19000f, "hardhurt")]
	[InlineData("launcher", 19000f, "launcherhurt")]
	[InlineData("none", 19000f, null)]
	public void DamageTakenByThePlayer(string rule, float health, string reaction)
	{
		LevelEnemies lvl = Level();
		PersistentData pData = PersistentData.pData;
		PlayerAttributes player = Player(lvl);
		if (rule == "easy") pData.setDificultyLevel(E_DLevel.EASY);
		if (rule == "armourBuff") player.SendMessage("PowerUpArmor");
		if (rule == "gearArmour") pData.setGear(39, 2, true);

		Attack("Player", 1000f, new Vector3(0f, 1f, 0f), a => a.AttackType =
			rule == "hard" ? AttackType.HARD : rule == "launcher" ? AttackType.LAUNCHER : rule == "none" ? AttackType.NONE : AttackType.SOFT);
		Engine.Step();

		Assert.Equal(health, player.Health);
		// The number shown is the damage over 100: 1000 taken shows "10" and 500 shows "5". Easy
		// halves damage, the armour buff takes it to 700 and gear armour to 750.
		Assert.Equal(((int)(20000f - health) / 100).ToString(), player.currDmgNumber.GetComponent<UILabel>().text);
		Animator animator = lvl.PlayerGObj.GetComponent<Animator>();
		Assert.Equal(reaction, new[] { "minorhurt", "hardhurt", "launcherhurt" }.SingleOrDefault(animator.GetBool));
		Assert.Equal(reaction != null, Engine.LiveObjects().Any(g => g.name == "hit(Clone)"));
	}

	[Fact]
	public void EnteringHardHurtDropsAPendingMinorHurt()
	{
		LevelEnemies lvl = Level();
		Animator animator = lvl.PlayerGObj.GetComponent<Animator>();
		Attack("Player", 1000f, new Vector3(0f, 1f, 0f));
		Engine.Step();
		Attack("Player", 1000f, new Vector3(0f, 1f, 0f), a => a.AttackType = AttackType.HARD);
		Engine.Step();
		// Both hurt flags can be pending at once.
		Assert.True(animator.GetBool("minorhurt") && animator.GetBool("hardhurt"));

		animator.Enter("hardhurt", 1f);
		Engine.Step();
		Assert.False(animator.GetBool("minorhurt"));
	}

	const E_PSwitchs Broken = E_PSwitchs.PS_DUNGEON2A1;

	/// <summary>A breakable prop at x = 3, tagged "Enemy" as the player's attacks aim: two
	/// fragments of 100 life each (120 in all) with their colliders and renderers, a blocking collider, a sound
	/// source, two health souls and 50 experience to drop, remembered broken by a switch.</summary>
	static FractureTrigger Prop()
	{
		GameObject go = Scene.Object("Barrel");
		go.tag = "Enemy";
		go.transform.position = new Vector3(3f, 0f, 0f);
		go.AddComponent<BoxCollider>().center = Vector3.up;
		go.AddComponent<AudioSource>();
		GameObject[] pieces = Enumerable.Range(0, 2).Select(i => Scene.Object("Piece" + i, go.transform)).ToArray();
		foreach (GameObject piece in pieces)
		{
			piece.AddComponent<BoxCollider>();
			piece.AddComponent<MeshRenderer>().material = new Material();
		}
		GameObject soul = Scene.Prefab("soul");
		soul.AddComponent<ParticleSystem>();
		return Scene.Add<FractureTrigger>(go, f =>
		{
			f.trozos = pieces;
			f.blockCollider = Scene.Object("Block", go.transform);
			f.blockCollider.AddComponent<BoxCollider>();
			f.matBlend = new Material();
			f.healthPrefab = soul.AddComponent<SoulScript>();
			// A health factor of 2 to 2 always drops exactly two souls.
			f.fHealthFactor = new Vector2(2f, 2f);
			f.experiencia = 50;
			f.persistentSwitch = Broken;
		});
	}

	[Fact]
	public void HitsBreakThePropPieceByPieceAndItsLastPieceDropsSoulsAndExperience()
	{
		Level();
		PersistentData pData = PersistentData.pData;
		FractureTrigger prop = Prop();
		Scene.Activate();
		Engine.Step();

		AttackInfo first = Attack("Enemy", 100f, EnemyBody);
		Engine.Step();
		Assert.NotNull(prop.trozos[0].GetComponent<Rigidbody>());
		Assert.Null(prop.trozos[1].GetComponent<Rigidbody>());
		// The first attack box is removed, so only the new box's hit counts as the second hit.
		UnityEngine.Object.Destroy(first.gameObject);
		Attack("Enemy", 100f, EnemyBody);
		Engine.Step();

		Assert.NotNull(prop.trozos[1].GetComponent<Rigidbody>());
		Assert.False(prop.blockCollider.activeSelf);
		Assert.True(pData.Switchs.IsActive(Broken));
		Engine.Run(0.5f);
		Assert.Equal(2, Engine.LiveObjects().Count(g => g.name == "soul(Clone)"));
		Assert.Equal(50f, pData.totalExp);
		Assert.True(Engine.RunUntil(() => !prop, 5f));
	}

	/// <summary>How many fragments a prop releases: one hit's overflow carries on, a landing
	/// breaks it only when breaksOnJump, a hit from an attack not in affectedBy does nothing, and a
	/// prop already broken in the save starts without its pieces.</summary>
	[Theory]
	[InlineData("overflowingHit", 2)]
	[InlineData("landedOn", 2)]
	[InlineData("landedOnSturdy", 0)]
	[InlineData("notAffected", 0)]
	[InlineData("brokenInSave", 0)]
	public void FragmentsReleased(string rule, int released)
	{
		Level();
		if (rule == "brokenInSave") PersistentData.pData.Switchs.Active(Broken);
		FractureTrigger prop = Prop();
		prop.breaksOnJump = rule == "landedOn";
		if (rule == "notAffected") prop.affectedBy = new[] { "Box" };
		Scene.Activate();
		Engine.Step();

		// The "aplastamiento" message is the landing. It breaks the prop only with breaksOnJump.
		if (rule.StartsWith("landedOn")) prop.SendMessage("aplastamiento");
		else Attack("Enemy", rule == "overflowingHit" ? 250f : 100f, EnemyBody);
		Engine.Step();

		Assert.Equal(released, prop.trozos.Count(t => t.GetComponent<Rigidbody>() != null));
		// A prop already broken in the save disables its pieces at start.
		Assert.Equal(rule != "brokenInSave", prop.trozos[1].activeSelf);
	}

	[Fact]
	public void BulletTimeFromAnAttackSlowsTimeForItsDurationThenRestoresIt()
	{
		LevelEnemies lvl = Level();
		lvl.PlayerGObj.SendMessage("BulletTime");
		// BulletTime sets 0.1 at once and restores 1 after about 0.2 s of engine time.
		Assert.Equal(0.1f, Time.timeScale);
		Engine.Run(0.1f);
		Assert.Equal(0.1f, Time.timeScale);
		Engine.Run(0.1f);
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(1f, lvl.GetTimeScale());
	}

	[Fact]
	public void TheHitStopSlowsToATenthOverTwoAndAHalfSecondsThenComesBackAndFreesThePause()
	{
		LevelEnemies lvl = Level();
		lvl.PauseAndRestore();
		// The hit-stop falls linearly from 0.25 to 0.1 over 2.5 s, so at 1.25 s it is 0.25 − 0.15
		// × 0.5 = 0.175.
		Assert.Equal(0.25f, Time.timeScale);
		Assert.False(lvl.PauseAvailable);
		Engine.Run(1.25f);
		Assert.InRange(Time.timeScale, 0.17f, 0.18f);
		Assert.True(Engine.RunUntil(() => Time.timeScale <= 0.1f, 1.3f));
		Assert.True(Engine.RunUntil(() => Time.timeScale == 1f, 0.6f));
		Engine.Step();
		// Pausing becomes available again one step after the scale is back to 1.
		Assert.True(lvl.PauseAvailable);
	}

	static GameObject[] DeathMenus()
	{
		return Engine.LiveObjects().Where(g => g.name == "deathMenu(Clone)").ToArray();
	}

	[Fact]
	public void AKillingHitStopsTimeTakesControlAndShowsTheDeathMenuAfterItsFade()
	{
		LevelEnemies lvl = Level();
		// 30000 is more than the player's 20000 health, so this hit always kills.
		Attack("Player", 30000f, new Vector3(0f, 1f, 0f));
		Engine.Step();

		Assert.True(Player(lvl).IsDead);
		Assert.False(lvl.playerHasControl);
		Assert.False(lvl.PauseAvailable);
		Engine.Run(0.25f);
		Assert.InRange(Time.timeScale, 0.05f, 0.25f);
		// The death slow-down reaches 0, and the continue button shows only after the menu's fade.
		Assert.True(Engine.RunUntil(() => Time.timeScale == 0f, 2.5f));
		GameObject button = DeathMenus().Single().GetComponentInChildren<UIDeathIntergate>().buttons[0];
		Assert.False(button.activeSelf);
		Assert.True(Engine.RunUntil(() => button.activeSelf, 0.6f));
	}

	/// <summary>DeathSlow shows one death menu, and stops time only for a death by damage.</summary>
	[Theory]
	[InlineData(true, 0f)]
	[InlineData(false, 1f)]
	public void DeathSlowShowsOneMenuAndStopsTimeOnlyForDeathsByDamage(bool byDamage, float timeScale)
	{
		LevelEnemies lvl = Level();
		PlayerAttributes player = Player(lvl);
		if (byDamage) player.SendMessage("KillMe");
		else
		{
			// An environment kill followed by DeathSlow(0) does not stop time.
			player.EnvironmentKill();
			lvl.DeathSlow(0f);
		}
		Engine.Step();
		// A second death signal must not open a second menu.
		player.SendMessage("KillMe");
		Engine.Run(3f);

		Assert.Single(DeathMenus());
		Assert.Equal(timeScale, Time.timeScale);
	}
}
