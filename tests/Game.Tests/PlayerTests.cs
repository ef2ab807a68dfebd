// The player as the game joins it on each character (PlayerAnimationController,
// AnimationController, CommandController, InputManager, PlayerAttributes, PlayerBehaviour), in a
// level from Scene.BuildLevel with the host's player prefabs (their states and commands), driven
// from Update by keys and axes. What the animator's assets do (a transition entering a state, the
// clip's root motion) the test does through the stand-in's animator; animation events are the
// states' own message windows.
using System.Linq;
using PathologicalGames;
using UnityEngine;
using Xunit;

public class PlayerTests : GameTest
{
	/// <summary>
	/// This is the run clip's root speed at a Speed parameter of 1, in units per second.
	/// </summary>
	const float RunSpeed = 6f;
	LevelEnemies lvl;
	PersistentData pData;

	/// <summary>
	/// These are read again on every use, because transforming swaps lvl.PlayerGObj for the other
	/// character.
	/// </summary>
	GameObject Player { get { return lvl.PlayerGObj; } }
	PlayerAnimationController Ctrl { get { return lvl.playerInfo; } }
	PlayerAttributes Attr { get { return Player.GetComponent<PlayerAttributes>(); } }
	Animator Anim { get { return Player.GetComponent<Animator>(); } }

	/// <summary>The level, the player in "IdleRun".</summary>
	void Running()
	{
		lvl = Level();
		pData = PersistentData.pData;
		Enter("IdleRun");
	}

	/// <summary>The state as a transition enters it; the run's clip moves the root ahead at
	/// RunSpeed times the Speed parameter, the push loop's at RunSpeed.</summary>
	void Enter(string state, float length = 1f)
	{
		// Only the run and the push loop move the root. The run's motion is scaled by the
		// animator's Speed parameter.
		if (state == "IdleRun") Anim.Enter(state, length, Vector3.forward * RunSpeed, "Speed");
		else if (state == "pushloop") Anim.Enter(state, length, Vector3.forward * RunSpeed, null);
		else Anim.Enter(state, length);
		// A frame is run so the game's scripts see the newly entered state.
		Engine.Step();
	}

	/// <summary>
	/// The key is down for every frame of the given time and released afterwards.
	/// </summary>
	void Hold(KeyCode key, float seconds)
	{
		Input.SetKey(key, true);
		Engine.Run(seconds);
		Input.SetKey(key, false);
	}

	// ---------------------------------------------------------------- 31. Movement

	[Theory]
	[InlineData(KeyCode.W, false, 1f, 0f, 0f)]
	[InlineData(KeyCode.D, false, 0f, -1f, 1f)]
	[InlineData(KeyCode.W, true, -1f, 0f, 0f)]
	[InlineData(KeyCode.D, true, 0f, 1f, -1f)]
	public void MoveKeysTurnAndRunTheCharacterRelativeToTheCamera(KeyCode key, bool confused, float x, float z, float direction)
	{
		// The camera is turned 90 degrees about y, so its forward is +x and its right is -z. W
		// should run along +x and D along -z. Confused reverses both.
		Running();
		MouseCamera.GetMouseCamera().SetCamRot(Quaternion.Euler(0f, 90f, 0f));
		// Half a second lets the camera settle at its new turn before any input.
		Engine.Run(0.5f);
		Attr.Confused = confused;

		// Three seconds at 6 units a second is at most 18, so the checks ask for more than 10
		// along the way and less than 20 overall.
		Hold(key, 3f);

		Vector3 way = new Vector3(x, 0f, z);
		Assert.True(Anim.GetFloat("Speed") > 0.9f);
		// Direction reads 0 for W and 1 for D, and its sign flips when confused.
		Assert.Equal(direction, Anim.GetFloat("Direction"));
		Assert.True(Vector3.Dot(Player.transform.forward, way) > 0.99f);
		Assert.True(Vector3.Dot(Player.transform.position, way) > 10f && Player.transform.position.magnitude < 20f);
	}

	/// <summary>The pad's up and down are bound to the keys of those names: pushed alone, the stick
	/// runs the player that way.</summary>
	[Theory]
	[InlineData(1f)]
	[InlineData(-1f)]
	public void ThePadsUpAndDownRunForwardAndBackWithTheKeysOfTheirNames(float pad)
	{
		Running();
		// Axis7 is the pad's vertical axis. Two seconds at run speed allows up to 12 units, and
		// the check asks for more than 8 in the pushed direction.
		Input.SetAxis("Axis7", pad);
		Engine.Run(2f);
		Input.SetAxis("Axis7", 0f);
		Assert.True(Player.transform.position.z * pad > 8f);
	}

	// ---------------------------------------------------------------- 32. Jump

	/// <summary>The height at which the rise at jump speed ends (the arc then tops out under
	/// gravity).</summary>
	float RiseEnd()
	{
		// Waits up to 2 seconds for the jump state to turn to GoingDown and reads the height
		// there.
		Assert.True(Engine.RunUntil(() => Ctrl.getJumpState() == JumpState.GoingDown, 2f));
		return Player.transform.position.y;
	}

	[Fact]
	public void JumpKeyJumpsAndJumpsAgainInTheAirSteeredByTheStick()
	{
		Running();
		// Horizontal distance from the origin, ignoring height.
		System.Func<float> away = () => Vector3.Scale(Player.transform.position, new Vector3(1f, 0f, 1f)).magnitude;
		Press(KeyCode.Space);
		Engine.Step();
		Assert.True(Anim.GetBool("jump"));
		Enter("Subida", 2f);
		Input.SetKey(KeyCode.W, true);
		// W is held from here, so the rise also carries the player forward. With Space only
		// tapped, the rise ends between 8 and 10 up.
		Assert.InRange(RiseEnd(), 8f, 10f);
		float rose = away();
		Assert.True(rose > 1f);
		Assert.True(Anim.GetBool("doubleJAvailable"));
		Assert.False(Anim.GetBool("doubleJDone"));

		Press(KeyCode.Space);
		Engine.Step();
		Assert.True(Anim.GetBool("doublejump"));
		// The second rise is measured from the height where the double jump started.
		float from = Player.transform.position.y;
		Enter("doublejump", 2f);
		Assert.True(Anim.GetBool("doubleJDone"));
		Assert.InRange(RiseEnd(), from + 8f, from + 10f);
		Assert.True(away() > rose + 1f);
		rose = away();

		Enter("Bajada");
		// The fall is given up to 6 seconds to reach the ground, with W still steering.
		Assert.True(Engine.RunUntil(() => Ctrl.IsGrounded, 6f));
		Assert.True(away() > rose + 5f);
		Input.SetKey(KeyCode.W, false);
		Enter("land");
		// Landing clears doubleJDone, so the next jump may double again.
		Assert.False(Anim.GetBool("doubleJDone"));
		Assert.Equal(0f, Player.transform.position.y, 3);
	}

	[Theory]
	[InlineData(false, 8f)]
	[InlineData(true, 11f)]
	public void HoldingJumpRisesHigher(bool held, float height)
	{
		// Space goes down for one frame, and is then either held or released before the rise
		// starts.
		Running();
		Input.SetKey(KeyCode.Space, true);
		Engine.Step();
		Input.SetKey(KeyCode.Space, held);
		Enter("Subida", 2f);
		// A tapped jump tops out between 8 and 10. A held one tops out between 11 and 13.
		Assert.InRange(RiseEnd(), height, height + 2f);
	}

	// ---------------------------------------------------------------- 33. Dodge and fly

	[Theory]
	[InlineData("IdleRun", 0f)]
	[InlineData("minorhurt", 0f)]
	[InlineData("hardhurt", 10f)]
	public void DodgeKeyDodgesAndRecoversFromAHurtOnTheGroundOrInTheAir(string from, float height)
	{
		Running();
		// The hardhurt row lifts the player 10 units. The 0.3 seconds that follow start the fall,
		// so the dodge happens in the air.
		Player.transform.position += Vector3.up * height;
		Engine.Run(0.3f);
		Enter(from);
		Assert.Equal(height > 0f, Ctrl.getJumpState() == JumpState.GoingDown);
		Press(KeyCode.LeftShift);
		Engine.Step();
		Assert.True(Anim.GetBool("dodge"));

		Enter("dodge");
		Assert.True(Attr.IsDodging);
		// Layer 20 is set on the player while dodging.
		Assert.Equal(20, Player.layer);
		// A recuperation effect appears in the Effect pool only when the dodge leaves a hurt
		// state.
		Assert.Equal(from != "IdleRun", PoolManager.Pools["Effect"].transform.Find("recuperation(Clone)") != null);
		// After half a second the dodge is over.
		Engine.Run(0.5f);
		Assert.False(Attr.IsDodging);
	}

	[Theory]
	[InlineData(0, 1000f)]
	[InlineData(1, 750f)]
	public void HoldingDodgeWhileRunningFliesOnKiThenWaitsThreeSeconds(int runSphere, float cost)
	{
		// The run sphere at level 0 makes a flight cost 1000 ki, and at level 1 it costs 750.
		Running();
		pData.FindSphere(ImproveSkill.BRun).nivel = runSphere;
		Attr.zeroKi();
		// Ki is set to one and a half flights' cost: 1500 or 1125.
		Attr.AddKi(cost * 1.5f);
		Input.SetKey(KeyCode.W, true);
		Input.SetKey(KeyCode.LeftShift, true);
		Assert.True(Engine.RunUntil(() => Anim.GetBool("fly"), 1f));

		Enter("fly", 0.5f);
		// After paying one flight, about half the cost is left: 1500 - 1000 = 500 in the first
		// row. The range allows a little regain.
		Assert.InRange(Attr.KiPower, cost * 0.5f - 1f, cost * 0.5f + 30f);
		Assert.True(Engine.RunUntil(() => !Anim.GetBool("fly"), 1f));
		float blockedAt = Time.time;
		Enter("IdleRun");
		Assert.InRange(Attr.KiPower, cost * 0.5f, cost * 0.5f + 30f);
		// Shift and W are still held, so the flight starts again once its block ends.
		Assert.True(Engine.RunUntil(() => Anim.GetBool("fly"), 4f));
		// The block lasts between 3 and 3.1 seconds after the flight ended.
		Assert.InRange(Time.time - blockedAt, 3f, 3.1f);
	}

	// ---------------------------------------------------------------- 34. Combos

	/// <summary>An enemy standing z ahead of the player.</summary>
	static EnemyAttributes Foe(float z)
	{
		// Instantiates the GenericIA enemy from Scene.Enemy at (0, 0, z) with no rotation.
		return ((GameObject)Object.Instantiate(Scene.Enemy<GenericIA>("Foe", "#-1\n-1\n&\n"), new Vector3(0f, 0f, z), Quaternion.identity)).GetComponent<EnemyAttributes>();
	}

	bool Played(string clip)
	{
		// True once any audio source in the scene has played a clip with that name.
		return Object.FindObjectsOfType<AudioSource>().Any(a => a.m_Played.Any(c => c.name == clip));
	}

	[Fact]
	public void AttackInsideTheComboWindowMovesOnPaysTheCostAndHits()
	{
		Running();
		// Gives combo1 a hit window over the first half of its frames, so the swing can land on
		// the foe.
		Ctrl.FindListItem("combo1").AddHitWindow(new HitWindow(null, new DamageInfo(0f, AttackType.SOFT, DamageType.PHYSICAL)) { frameRange = new[] { new FrameRange(0f, 0.5f) } });
		EnemyAttributes foe = Foe(2f);
		float ki = Attr.KiPower, zeon = Attr.Zeon;
		Press(KeyCode.Mouse0);
		Engine.Step();
		Assert.True(Anim.GetBool("combo1"));
		Enter("combo1");
		Assert.False(Anim.GetBool("combo1"));
		// Entering combo1 takes 500 ki, checked to within one unit.
		Assert.InRange(Attr.KiPower, ki - 500f, ki - 499f);
		Engine.Step();
		Assert.True(foe.iHealth < 100f);
		Assert.NotNull(PoolManager.Pools["Effect"].transform.Find("slash(Clone)"));

		// A second click during combo1 moves on to combo2, which costs 300 zeon.
		Press(KeyCode.Mouse0);
		Engine.Step();
		Assert.True(Anim.GetBool("combo2"));
		Enter("combo2");
		Assert.InRange(Attr.Zeon, zeon - 300f, zeon - 299f);
		Assert.False(Player.transform.Find("AttackCone").gameObject.activeSelf);
		Assert.False(Played("skillBlockedSound"));
	}

	[Theory]
	[InlineData(5000, 0, 0f, true, false)]
	[InlineData(0, 5000, 0f, false, true)]
	[InlineData(0, 0, 5f, false, false)]
	public void ARefusedComboPlaysTheBlockedSoundAndFlashesTheShortBar(int ki, int zeon, float cd, bool kiShort, bool zeonShort)
	{
		Running();
		AnimInfo combo = Ctrl.FindListItem("combo1");
		combo.ki = ki;
		combo.zeon = zeon;
		combo.cd = cd;
		Attr.zeroKi();
		Attr.zeroZeon();
		Attr.AddKi(1000f);
		Attr.AddZeon(1000f);
		if (cd > 0f)
		{
			Enter("combo1");
			Enter("IdleRun");
		}
		Press(KeyCode.Mouse0);
		Engine.Step();
		// Two frames let the refusal play its sound and colour the bars.
		Engine.Step();

		Assert.False(Anim.GetBool("combo1"));
		Assert.True(Played("skillBlockedSound"));
		Assert.Equal(kiShort, BarManager.Instance.kiBar.color == Color.red);
		// Only the short resource's bar turns red. The cooldown row turns neither bar red.
		Assert.Equal(zeonShort, BarManager.Instance.zeonBar.color == Color.red);
	}

	[Theory]
	[InlineData(true, true, true)]
	[InlineData(false, true, false)]
	[InlineData(true, false, false)]
	public void ACommandNeedsAllTheKeysOfOneOfItsConditionsAndControl(bool holdUp, bool canControl, bool issued)
	{
		Running();
		// The attack command now needs dodge or up held (ANY) together with a fresh attack press
		// (DOWN). W is "up", and dodge is never held here.
		Player.GetComponent<PlayerBehaviour>().commands.First(c => c.name == "attack").condition = new[]
		{
			new CmdCondition { keyNames = new[] { "dodge", "attack" }, pressStyle = new[] { PressStyle.ANY, PressStyle.DOWN } },
			new CmdCondition { keyNames = new[] { "up", "attack" }, pressStyle = new[] { PressStyle.ANY, PressStyle.DOWN } }
		};
		Player.GetComponent<PlayerBehaviour>().CanControl = canControl;
		Input.SetKey(KeyCode.W, holdUp);
		Press(KeyCode.Mouse0);
		Engine.Step();
		Assert.Equal(issued, Anim.GetBool("combo1"));
	}

	// ---------------------------------------------------------------- 35. Skills

	[Theory]
	[InlineData("IdleRun", KeyCode.Alpha1, "launcher")]
	[InlineData("IdleRun", KeyCode.Alpha4, null)]
	[InlineData("combo1", KeyCode.Alpha4, "strongattack")]
	[InlineData("Subida", KeyCode.Alpha2, "airbeam")]
	public void SkillKeysUseTheSkillsOfTheirSlots(string state, KeyCode key, string skill)
	{
		// Key 1 gives launcher, key 2 gives beam3 on the ground and airbeam in the air, key 3
		// gives assaultbegin, and key 4 gives strongattack only during combo1.
		Running();
		Enter(state);
		Press(key);
		Engine.Step();
		string[] all = { "launcher", "beam3", "assaultbegin", "strongattack", "airbeam" };
		// Each listed skill bool must be false except the expected one. The null row expects none.
		Assert.Equal(all.Where(k => k == skill), all.Where(Anim.GetBool));
		// getSkill(3, true) is an empty string, matching the row where key 4 sets nothing on the
		// run.
		Assert.Equal("", pData.getSkill(3, true));
	}

	/// <summary>Skill key 2's beam: its start pays the zeon once, its loop grows while the key is
	/// held, and once let go it ends, its projectile hurting an enemy ahead.</summary>
	[Fact]
	public void AChargedBeamPaysOnceGrowsWhileItsKeyIsHeldAndHurtsAnEnemyAheadOnRelease()
	{
		Running();
		EnemyAttributes foe = Foe(6f);
		float zeon = Attr.Zeon;
		Input.SetKey(KeyCode.Alpha2, true);
		Engine.Step();
		Assert.True(Anim.GetBool("beam3"));
		Enter("beam3begin");
		Enter("beam3", 0.2f);
		// Half a second of holding the loop raises beampower to 3.
		Engine.Run(0.5f);
		Assert.Equal(3, Anim.GetInteger("beampower"));
		// The zeon dropped by between 280 and 300 in all, so the loop did not pay the cost again.
		Assert.InRange(Attr.Zeon, zeon - 300f, zeon - 280f);
		Assert.False(Anim.GetBool("endbeam"));

		// Releasing the key ends the beam. Within a second its projectile reaches the foe 6 ahead.
		Input.SetKey(KeyCode.Alpha2, false);
		Engine.Step();
		Assert.True(Anim.GetBool("endbeam"));
		Enter("IdleRun");
		Engine.Run(1f);
		Assert.True(foe.iHealth < 100f);
	}

	/// <summary>The charge, as skill key 3 starts it, its clip moving the root 20 ahead a second:
	/// with an enemy 12 ahead it stops 4 short of it in "assaultend"; with none its clip runs out
	/// and the animator goes back to the run, which ends it (an enemy then ahead no longer stops it).</summary>
	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void AChargeRunsOnItsClipAndStopsAtAnEnemyAhead(bool enemy)
	{
		Running();
		if (enemy) Foe(12f);
		Press(KeyCode.Alpha3);
		Engine.Step();
		Assert.True(Anim.GetBool("assaultbegin"));
		// 20 units a second for 0.45 seconds is 9 units, so an unstopped charge ends between 8.5
		// and 9.5. With a foe at 12 it stops 4 short, between 7 and 8.
		Anim.Enter("assaultbegin", 0.5f, Vector3.forward * 20f, null);
		Engine.Run(0.45f);
		Assert.Equal(enemy, Ctrl.isInState("assaultend"));
		Assert.InRange(Player.transform.position.z, enemy ? 7f : 8.5f, enemy ? 8f : 9.5f);
		Assert.Equal(!enemy, Ctrl.IsCharging());

		Enter("IdleRun");
		Assert.False(Ctrl.IsCharging());
		// Once the run has ended the charge, a foe placed 3 ahead leaves the player in IdleRun.
		Foe(Player.transform.position.z + 3f);
		Engine.Step();
		Assert.True(Ctrl.isInState("IdleRun"));
	}

	[Theory]
	[InlineData("IdleRun", KeyCode.Alpha3, "assaultbegin", false)]
	[InlineData("IdleRun", KeyCode.Alpha3, "assaultbegin", true)]
	[InlineData("IdleRun", KeyCode.Alpha2, "beam3", false)]
	[InlineData("IdleRun", KeyCode.Alpha1, "launcher", false)]
	[InlineData("combo1", KeyCode.Alpha4, "strongattack", true)]
	[InlineData("Subida", KeyCode.Alpha2, "airbeam", false)]
	public void ASkillShortOfItsCostOrSealedIsRefusedWithTheBlockedSound(string state, KeyCode key, string skill, bool sealedOnly)
	{
		Running();
		Enter(state);
		// The sealed rows keep their ki and zeon, so being sealed alone refuses the skill. The
		// other rows empty both resources.
		if (sealedOnly) Attr.Sealed = true;
		else
		{
			Attr.zeroKi();
			Attr.zeroZeon();
		}
		Press(key);
		Engine.Step();
		Assert.False(Anim.GetBool(skill));
		Assert.True(Played("skillBlockedSound"));
	}

	// ---------------------------------------------------------------- 36. Transformation

	[Fact]
	public void TransformationKeySwitchesBetweenBearerAndErgo()
	{
		Running();
		GameObject bearer = lvl.GetBearer(), ergo = lvl.GetErgo();
		Press(KeyCode.E);
		Engine.Step();
		Assert.Same(ergo, Player);
		Assert.True(ergo.activeSelf && ergo.CompareTag("Player"));
		Assert.False(bearer.activeSelf || bearer.CompareTag("Player"));
		Assert.False(pData.usingBearer);
		Assert.True(Ctrl.isInState("IdleRun"));

		// Half a second passes before the second E switches back.
		Engine.Run(0.5f);
		Press(KeyCode.E);
		Engine.Step();
		Assert.Same(bearer, Player);
		Assert.True(bearer.activeSelf && bearer.CompareTag("Player"));
		Assert.False(ergo.activeSelf || ergo.CompareTag("Player"));
		Assert.True(pData.usingBearer);
	}

	[Theory]
	[InlineData("", 0f, 0f, true)]
	[InlineData("saved game", 0f, 0f, false)]
	[InlineData("saved game, Ergo met", 0f, 0f, true)]
	[InlineData("blocked", 0f, 0f, false)]
	[InlineData("", 500f, 1000f, true)]
	[InlineData("", 500f, 400f, false)]
	public void TransformingNeedsTheStoryTheLevelAndTheOtherFormsKi(string state, float kiCost, float ki, bool transforms)
	{
		// Rows: a new game, a saved game (slot 1) before and after Ergo's cutscene switch, the
		// level blocking transformation, and a 500 ki cost with 1000 or 400 ki.
		Running();
		Ctrl.FindListItem("IdleRun").transformWindow.kiCost = kiCost;
		GameObject bearer = Player;
		Attr.zeroKi();
		Attr.AddKi(ki);
		if (state.StartsWith("saved game")) pData.Slot = 1;
		if (state.EndsWith("Ergo met")) pData.Switchs.Active(E_PSwitchs.CUTSCENE_ERGOAPPEARS);
		if (state == "blocked") lvl.BlockTransformation();
		else lvl.RestoreTransformation();
		Press(KeyCode.E);
		Engine.Step();

		Assert.Equal(transforms, Player != bearer);
		Assert.Equal(!transforms, pData.usingBearer && bearer.activeSelf && bearer.CompareTag("Player"));
		// The blocked sound plays only when a refused transformation had a ki cost.
		Assert.Equal(!transforms && kiCost > 0f, Played("skillBlockedSound"));
		// A transformation pays the other form's cost: 1000 - 500 leaves between 500 and 501.
		if (transforms) Assert.InRange(Attr.KiPower, ki - kiCost, ki - kiCost + 1f);
	}

	// ---------------------------------------------------------------- 37. Lock-on

	/// <summary>An enemy as a wave spawns it, its behaviour tree not running.</summary>
	EnemyAttributes Enemy(float z, bool lockable = true)
	{
		GameObject go = new GameObject("Enemy" + z);
		go.tag = "Enemy";
		go.transform.position = new Vector3(0f, 0f, z);
		EnemyAttributes ea = go.AddComponent<EnemyAttributes>();
		ea.hasSelfBar = false;
		ea.canBeLocked = lockable;
		// The AI is added but disabled, so the enemy stands still. AddEnemy registers it with the
		// level for targeting.
		go.AddComponent<GenericIA>().enabled = false;
		lvl.AddEnemy(go);
		return ea;
	}

	[Fact]
	public void NextTargetLocksTheClosestEnemyAndRestoreCameraMovesOn()
	{
		Running();
		// The enemies stand 5 and 10 ahead of the player at the origin.
		Transform near = Enemy(5f).transform, far = Enemy(10f).transform;
		Press(KeyCode.Tab);
		Engine.Step();
		Assert.Same(near, lvl.GetTarget());
		Assert.NotNull(near.Find("lockon(Clone)"));
		// The camera picks up the locked enemy as its secondary target one frame later.
		Engine.Step();
		Assert.Same(near, MouseCamera.GetMouseCamera().secondaryTarget);

		// R steps to the next enemy and wraps back to the first.
		Press(KeyCode.R);
		Engine.Step();
		Assert.Same(far, lvl.GetTarget());
		Press(KeyCode.R);
		Engine.Step();
		Assert.Same(near, lvl.GetTarget());

		// Moved 51 away, the locked enemy is out of range and the lock is dropped.
		near.position = new Vector3(0f, 0f, 51f);
		Engine.Step();
		Assert.Null(lvl.GetTarget());
	}

	/// <summary>
	/// Rows: a lockable near enemy, an unlockable near one (the far one at 10 is locked instead),
	/// and an unlockable near one with the far one at 60, out of range.
	/// </summary>
	[Theory]
	[InlineData(5f, true, 10f, "Enemy5")]
	[InlineData(5f, false, 10f, "Enemy10")]
	[InlineData(5f, false, 60f, null)]
	public void NextTargetTakesOnlyALockableEnemyInRange(float nearZ, bool nearLockable, float farZ, string locked)
	{
		Running();
		Enemy(nearZ, nearLockable);
		Enemy(farZ);
		Press(KeyCode.Tab);
		Engine.Step();
		Assert.Equal(locked, lvl.GetTarget() != null ? lvl.GetTarget().name : null);

		// A second Tab releases whatever the first one locked.
		Press(KeyCode.Tab);
		Engine.Step();
		Assert.Null(lvl.GetTarget());
	}

	// ---------------------------------------------------------------- 38. Consumables

	/// <summary>The host's consumable id (43 gives 1000 exp, 41 5000 ki) in quick slot 1, two in
	/// the inventory.</summary>
	Gear Consumable(int id)
	{
		// Two items are put in the inventory and the id is assigned to quick slot 0, which Z uses.
		Running();
		pData.AddToInventory(id);
		pData.AddToInventory(id);
		pData.assignedConsumable[0] = id;
		return pData.getGear(id);
	}

	[Fact]
	public void HoldingAQuickSlotFillsItThenUsesTheItem()
	{
		Gear item = Consumable(43);
		pData.totalExp = 12000f;
		Input.SetKey(KeyCode.Z, true);
		Engine.Run(0.5f);
		// Half a second of holding fills about half the slot, and nothing is used yet.
		Assert.InRange(BarManager.Instance.consumableFiller[0].fillAmount, 0.4f, 0.6f);
		Assert.Equal(12000f, pData.totalExp);

		// After 1.05 seconds in all the slot is full: 1000 exp is added, one of the two items is
		// spent, and the filler goes back to 0.
		Engine.Run(0.55f);
		Assert.Equal(13000f, pData.totalExp);
		Assert.Equal(1, item.amount);
		Assert.Equal(0f, BarManager.Instance.consumableFiller[0].fillAmount);
		Assert.True(Played("itemUsedSound"));
		Assert.StartsWith("+1000 ", TextManager.Instance.exp.text);
	}

	/// <summary>
	/// Rows: letting go after half a second uses nothing and keeps 2 items. An empty slot plays
	/// consumableOff at once and uses nothing even after 2 seconds.
	/// </summary>
	[Theory]
	[InlineData(0.5f, 2, false)]
	[InlineData(2f, 0, true)]
	public void ALetGoOrEmptySlotUsesNothing(float hold, int amount, bool offSound)
	{
		Gear item = Consumable(43);
		item.amount = amount;
		Input.SetKey(KeyCode.Z, true);
		Engine.Step();
		Assert.Equal(offSound, Played("consumableOff"));
		Hold(KeyCode.Z, hold);
		Engine.Run(1f);
		// A new game starts with 0 exp, so any use would show here.
		Assert.Equal(0f, pData.totalExp);
		Assert.Equal(amount, item.amount);
		Assert.Equal(0f, BarManager.Instance.consumableFiller[0].fillAmount);
	}

	[Fact]
	public void AKiItemReleasesItsKiOverNineSeconds()
	{
		Consumable(41);
		Attr.zeroKi();
		// Holding Z for 1.1 seconds uses the item, which gives 5000 ki over nine seconds.
		Hold(KeyCode.Z, 1.1f);
		float start = Attr.KiPower;
		Engine.Run(4.5f);
		// 4.5 of the nine seconds gives half of the 5000, which is 2500. The checked range sits 80
		// to 100 above that.
		Assert.InRange(Attr.KiPower - start, 2500f + 80f, 2500f + 100f);
	}

	// ---------------------------------------------------------------- 39. Push blocks

	/// <summary>A block 5 ahead whose map runs 6 further, saving its switch at the end, inside a
	/// "Use" area the player stands in.</summary>
	PushObject Block(float z = 5f, bool saved = false)
	{
		Running();
		// A saved switch puts the block at initPosWithSwitch, z 11, the end of its map.
		if (saved) pData.Switchs.IncreaseUpTo(E_PSwitchs.UPCUBE_INFIERNO, 1);
		GameObject block = new GameObject("Block");
		block.transform.position = new Vector3(0f, 0.5f, z);
		block.AddComponent<BoxCollider>().size = new Vector3(2f, 1f, 2f);
		block.AddComponent<AudioSource>();
		PushMap map = block.AddComponent<PushMap>();
		// The block's only path runs along z from 5 to 11.
		map.allowedPaths = new[] { new PushDirection { fromPosition = new Vector3(0f, 0.5f, 5f), toPosition = new Vector3(0f, 0.5f, 11f) } };
		PushObject push = block.AddComponent<PushObject>();
		push.movementMap = map;
		push.pushSwitch = E_PSwitchs.UPCUBE_INFIERNO;
		push.initPosWithoutSwitch = block.transform.position;
		push.initPosWithSwitch = new Vector3(0f, 0.5f, 11f);
		GameObject area = Scene.Object("PushArea");
		area.transform.position = new Vector3(0f, 1f, 5f);
		BoxCollider zone = area.AddComponent<BoxCollider>();
		zone.isTrigger = true;
		// The Use area is centred at z 5 and spans z -2 to 12, so the player at the origin starts
		// inside it.
		zone.size = new Vector3(4f, 2f, 14f);
		Scene.Add<InteractArea>(area, a =>
		{
			a.target = block;
			a.triggerMode = TriggerMode.Use;
		});
		Scene.Activate();
		Engine.Step();
		return push;
	}

	[Fact]
	public void HoldingTheUseKeyPushesTheBlockToTheEndOfItsMap()
	{
		PushObject block = Block();
		Input.SetKey(KeyCode.E, true);
		Assert.True(Engine.RunUntil(() => Anim.GetBool("pushing"), 5f));
		// The block is 2 deep at z 5, so its face is at z 4. The player stops between 2.3 and 2.7
		// to push.
		Assert.InRange(Player.transform.position.z, 2.3f, 2.7f);
		Enter("pushloop");
		float gap = block.transform.position.z - Player.transform.position.z;
		Input.SetKey(KeyCode.W, true);
		Engine.Step();
		// RunUntil must fail: in 4 seconds the block is never found stopped short of z 11.
		Assert.False(Engine.RunUntil(() => !block.IsMoving && block.transform.position.z < 11f, 4f));
		Engine.Run(2f);

		Assert.Equal(new Vector3(0f, 0.5f, 11f), block.transform.position);
		// The player keeps the same distance to the block as when the push began.
		Assert.Equal(gap, block.transform.position.z - Player.transform.position.z, 3);
		Assert.Equal(1, pData.Switchs.GetValue(E_PSwitchs.UPCUBE_INFIERNO));
	}

	[Theory]
	[InlineData(7f, false, KeyCode.S, 5f)]
	[InlineData(7f, false, KeyCode.D, 7f)]
	[InlineData(7f, true, KeyCode.W, 11f)]
	public void TheStickPullsOrPushesAlongTheMapFromWhereTheSwitchLeftIt(float z, bool saved, KeyCode stick, float end)
	{
		// Rows: S pulls the block back to the map's start at 5, D is not along the map so the
		// block stays at 7, and a saved block starts at 11 and stays at the end.
		PushObject block = Block(z, saved);
		Input.SetKey(KeyCode.E, true);
		Assert.True(Engine.RunUntil(() => Anim.GetBool("pushing"), 5f));
		Enter("pushloop");
		Input.SetKey(stick, true);
		Engine.Run(5f);
		Assert.Equal(end, block.transform.position.z);

		// Letting go of the use key ends the pushing.
		Input.SetKey(KeyCode.E, false);
		Engine.Step();
		Assert.False(Anim.GetBool("pushing"));
	}

	// ---------------------------------------------------------------- 40. Surfaces

	/// <summary>A 4 x 4 surface under the player, its top 0.2 above the floor. A slide under the
	/// player's edge pushes it away from the contact point.</summary>
	GameObject Surface(string tag)
	{
		GameObject surface = new GameObject(tag);
		surface.tag = tag;
		// The box is centred at the origin, so its top is 0.2 above the floor.
		surface.AddComponent<BoxCollider>().size = new Vector3(4f, 0.4f, 4f);
		return surface;
	}

	[Fact]
	public void APlayerOnAMovingPlatformRidesIt()
	{
		Running();
		GameObject platform = Surface("PlataformaMovil");
		Engine.Step();
		// The PlataformaMovil tag makes the platform the player's parent.
		Assert.Same(platform.transform, Player.transform.parent);

		// 60 frames of 0.05 move the platform 3 units along x, and the player rides along to (3,
		// 0.2, 0).
		for (int i = 0; i < 60; i++)
		{
			platform.transform.position += new Vector3(0.05f, 0f, 0f);
			Engine.Step();
		}
		Assert.Equal(new Vector3(3f, 0.2f, 0f), Player.transform.position);
	}

	[Fact]
	public void APlatformZoneCarriesTheOtherCharacterWhileThePlayerIsOverThePlatform()
	{
		Running();
		GameObject platform = Surface("Untagged");
		// The platform is on layer 8, and hitLayer 1 << 8 is the mask for that layer only. The
		// zone is on layer 2.
		platform.layer = 8;
		GameObject zone = new GameObject("PlatformZone");
		zone.layer = 2;
		BoxCollider trigger = zone.AddComponent<BoxCollider>();
		trigger.isTrigger = true;
		trigger.size = new Vector3(10f, 4f, 10f);
		zone.AddComponent<MovilPlatformManager>().hitLayer = 1 << 8;
		Engine.Run(0.1f);
		// The other character, Ergo, is parented to the platform while the player stands over it.
		Assert.Same(platform.transform, lvl.GetErgo().transform.parent);

		// 1.5 seconds at run speed takes the player about 9 units away, off the 4 x 4 platform,
		// and Ergo is let go.
		Hold(KeyCode.W, 1.5f);
		Assert.Null(lvl.GetErgo().transform.parent);
	}

	[Theory]
	[InlineData("Slide", false, 0f, false)]
	[InlineData("Slide", true, 0f, true)]
	[InlineData("Slide", false, 3f, true)]
	[InlineData("SuperSlide", false, 0f, true)]
	public void SlidesPushThePlayerOffWhenFallingOrDodgingSuperSlidesAlways(string tag, bool dodging, float drop, bool pushed)
	{
		Running();
		// At x 2.2 the surface spans x 0.2 to 4.2, so its edge is next to the player at the
		// origin.
		Surface(tag).transform.position = new Vector3(2.2f, 0f, 0f);
		Engine.Step();
		if (dodging) Player.SendMessage("StartDodge");
		// A 3-unit drop in one row makes the player fall onto the slide.
		Player.transform.position += Vector3.up * drop;
		Engine.Run(0.5f);
		Assert.Equal(pushed, Player.transform.position.x < -0.4f);
		Assert.Equal(pushed, Player.transform.position.x != 0f);
		// fall is set on a SuperSlide and after the drop. A dodge alone does not set it.
		Assert.Equal(tag == "SuperSlide" || drop > 0f, Anim.GetBool("fall"));
	}

	// ---------------------------------------------------------------- 41. Zones

	GameObject Zone(string name, Vector3 at)
	{
		GameObject zone = new GameObject(name);
		zone.transform.position = at;
		BoxCollider box = zone.AddComponent<BoxCollider>();
		box.isTrigger = true;
		// This is a 4 x 4 x 4 trigger centred on the given point.
		box.size = new Vector3(4f, 4f, 4f);
		return zone;
	}

	[Theory]
	[InlineData(KeyCode.W, 0f, 4f)]
	[InlineData(KeyCode.D, 8f, 2f)]
	public void LevelBoundsAndForceZHoldThePlayersDepth(KeyCode key, float minX, float z)
	{
		Running();
		GameObject zones = new GameObject("Zones");
		// With W, z ends at 4, the bounds' last component. With D, ForceZ holds z at 2 while the
		// player runs at least 8 along x.
		if (key == KeyCode.W) zones.AddComponent<LevelBounds>().bounds = new Vector4(0f, 0f, -5f, 4f);
		else zones.AddComponent<ForceZ>().forcedZ = 2f;
		Hold(key, 3f);
		// Four more seconds after letting go let any correction finish.
		Engine.Run(4f);
		Assert.True(Player.transform.position.x >= minX);
		Assert.Equal(z, Player.transform.position.z);
	}

	[Theory]
	[InlineData("IdleRun", false, false)]
	[InlineData("dodge", false, true)]
	[InlineData("hardhurt", false, true)]
	[InlineData("hardhurt", true, false)]
	public void AnExcluderWallStandsUnlessThePlayersStateMayPass(string state, bool hardHurtCanPass, bool wallUp)
	{
		Running();
		GameObject wall = new GameObject("Wall");
		// The zone sits at the origin, so the player is inside it from the start.
		ExcluderWall excluder = Zone("Excluder", Vector3.zero).AddComponent<ExcluderWall>();
		excluder.wall = wall;
		excluder.hardHurtCanPass = hardHurtCanPass;
		Enter(state);
		Engine.Step();
		// The wall is active in dodge and in hardhurt, unless hardHurtCanPass is set. It is
		// inactive during the run.
		Assert.Equal(wallUp, wall.activeSelf);
	}

	[Fact]
	public void ARootMotionExcluderStopsThePlayersRootMotionWhileInside()
	{
		Running();
		RootMotion motion = Player.GetComponent<RootMotion>();
		// The excluder sits at z 10, away from the player at the origin.
		Zone("Excluder", new Vector3(0f, 0f, 10f)).AddComponent<RootMotionExcluder>().eStopType = RootMotion.RootMotionStopType.BOTH;
		Engine.Step();
		Assert.False(motion.CheckExcluder());

		Player.transform.position = new Vector3(0f, 0f, 10f);
		Engine.Step();
		// CheckExcluder is true only while the player is inside the zone.
		Assert.True(motion.CheckExcluder());
		Player.transform.position = Vector3.zero;
		Engine.Step();
		Assert.False(motion.CheckExcluder());
	}

	/// <summary>
	/// Records each reposition message an enemy gets, in order.
	/// </summary>
	class Repositioned : MonoBehaviour
	{
		internal System.Collections.Generic.List<RepositionBox.RepositionType> got = new System.Collections.Generic.List<RepositionBox.RepositionType>();
		void MsgRepositionBox(RepositionBox.RepositionType type) { got.Add(type); }
	}

	[Fact]
	public void ARepositionBoxTellsEnemiesEnteringAndLeavingIt()
	{
		Running();
		// Entering the box sends its LEFT type, and leaving it sends NULL.
		Zone("Box", new Vector3(0f, 0f, 10f)).AddComponent<RepositionBox>().eRepositionType = RepositionBox.RepositionType.LEFT;
		GameObject enemy = new GameObject("Enemy");
		enemy.tag = "Enemy";
		// The enemy needs the Enemy tag and a collider to count in the box.
		enemy.AddComponent<BoxCollider>();
		Repositioned told = enemy.AddComponent<Repositioned>();
		enemy.transform.position = new Vector3(0f, 0f, 10f);
		Engine.Step();
		enemy.transform.position = new Vector3(0f, 0f, 20f);
		Engine.Step();
		Assert.Equal(new[] { RepositionBox.RepositionType.LEFT, RepositionBox.RepositionType.NULL }, told.got);
	}
}
