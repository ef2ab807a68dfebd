/*
 * A boss enemy that an outside decision loop drives through integer codes: DoAction casts them to
 * ActionTypes and mostly sets animator conditions, and CheckCondition casts them to ConditionTypes
 * and reads distance, health and internal flags. Flags shared between actions and the private
 * helpers track a dash, a lateral zig-zag, counter attacks, a forced "theone" attack and an
 * upper-teleport beam phase. Start sorts the health thresholds and then spawns the boss through
 * Aparece, which starts the loop. Damage that crosses a threshold arms the upper teleport, which
 * leads through the dive, the preBeamSequence cutscene, BeamPhase and BeamCoro to EndBeamPhase.
 */
using UnityEngine;
using System.Collections;

public class NamelessIA : IA {

	/// <summary>
	/// DashCoro stops the dash once the horizontal gap to the target is within this distance plus
	/// the average distance moved per frame.
	/// </summary>
	public float		dashDistance = 1.5f;
	public float		maxDashDuration = 3;
	public int			zigZagJumps = 4;
	public InteractArea preBeamSequence;
	public Transform	upperTPLocation;
	public GameObject	playerTPPosition;
	public float		beamPhaseDuration = 15;
	public float		beamWait = 3;
	public Transform	forcedLockPos;
	public GameObject	upBeamObj;
	public Vector3		upBeamOffset;
	/// <summary>
	/// Health fractions in the 0..1 range, compared against Clamped01Health and sorted ascending in
	/// Start; ApplyDamage2 arms one upper teleport per crossing and drops the crossed threshold and
	/// every one above it.
	/// </summary>
	public float []		hpPercentToUpTP = new float[0];
	public bool			doubleCounter;
	public GameObject   targetMsg;
	/// <summary>
	/// Sent as a message to targetMsg from OnDeath, and only when both are set.
	/// </summary>
	public string		onDeathMsg = "NamelessDerrotado";
	public float		extraTpHeight;
	public bool			startsWithTheOne;

	/// <summary>
	/// DoAction casts its integer argument to this enum, so the order of the members is the
	/// numbering the caller must use.
	/// </summary>
	protected enum ActionTypes {
		Idle,
		Acercarse,
		Alejarse,
		Combo1,
		Combo2,
		SaltoLateral,
		SaltoLateralInv,
		JumpBack,
		DashIn,
		DiveAttack,
		DoubleSlash,
		DashNSlash,
		StartZigZag,
		DashNDive,
		CounterOn,
		CounterOff,
		SpecialAttack,
		UpBeamTeleport,
		Run,
		Combo4Hit,
		TheOne,
		DashNSlash4,
	};

	/// <summary>
	/// Besides the integer codes, _IsCommand also matches these member names against command
	/// strings.
	/// </summary>
	protected enum ConditionTypes {
		Distancia0,
		Distancia1,
		Distancia2,
		Distancia3,
		Vida30Percent,
		Vida50Percent,
		Vida75Percent,
		PlayerHardHurt,
		InZigZag,
		Ready2UpTeleport,
	};

	protected float initY;
	protected bool inDash;
	/// <summary>
	/// 0 means no follow-up after a dash, 1 means combo2 plus combo1, and 2 means 3hitcombo;
	/// CheckIfCombo consumes it and resets it to 0.
	/// </summary>
	protected int comboAfterDash;
	protected bool wantToDive;
	protected bool inZigZag;
	protected int currJumps;
	protected string lastZigZag = string.Empty;
	/// <summary>
	/// counterState allows counter rolls in OnHit, countering records a successful roll, and
	/// forceCounter requests a counter regardless of the roll; CheckCheckCounter consumes the last
	/// two.
	/// </summary>
	protected bool counterState;
	protected bool countering;
	protected bool forceCounter;
	protected bool upperTeleport;
	protected bool forceTheOne;
	/// <summary>
	/// Holds the level's maxTargetRangedDistance, which Start overrides with infinity and OnDeath
	/// restores.
	/// </summary>
	protected float origRangedDist = 80;
	private bool deathEffectStarted;

	/// <summary>
	/// The `&amp;&amp;` chain binds tighter than `||`, so an action is refused when the animator is
	/// in none of the listed locomotion states, or when bInAction is set. On a refusal, or for an
	/// unknown code, the method returns false.
	/// </summary>
	public override bool DoAction (int iAction) {
		fSleepTime = 0;
		if(	!animController.isInState("Base Layer.idle") && 
			!animController.isInState("Base Layer.walk") &&
			!animController.isInState("Base Layer.movlateral") &&
			!animController.isInState("Base Layer.movlateralmirror") &&
			!animController.isInState("Base Layer.run") || bInAction) {
			return false;
		}

		// A pending forced "theone" replaces whatever action the loop picked until TheOne clears
		// the flag.
		if(forceTheOne) {
			iAction = (int)ActionTypes.TheOne;
		}

		// Each action starts out facing the target; only Alejarse overrides this to move against
		// it.
		animController.SetMovementDirection(Movement.Towards);

		switch((ActionTypes)iAction) {
			case ActionTypes.Idle:
				StopMovement();
				fDirection = 0f;
				return true;
			case ActionTypes.Acercarse:
				animController.SetConditionState("walk", true);
				animController.SetConditionState("run", false);
				fSleepTime = 1f;
				return true;
			case ActionTypes.Alejarse:
				animController.SetConditionState("walk", true);
				animController.SetConditionState("run", false);
				UpdateDirections(Movement.Against);
				SetDirection(Movement.Against);
				fSleepTime = 1f;
				return true;
			case ActionTypes.SaltoLateral:
				animController.SetConditionState("walk", false);
				animController.SetConditionState("run", false);
				fSleepTime = 2f;
				return true;
			case ActionTypes.SaltoLateralInv:
				animController.SetConditionState("walk", false);
				animController.SetConditionState("run", false);
				fSleepTime = 2f;
				return true;
			case ActionTypes.Combo1:
				ActivateAnimCondition("combo1");
				return true;
			case ActionTypes.Combo2:
				ActivateAnimCondition("combo2");
				ActivateAnimCondition("combo1");
				return true;
			case ActionTypes.JumpBack:
				ActivateAnimCondition("jumpback");
				return true;
			case ActionTypes.DiveAttack:
				// During a zig-zag the dive is skipped, but the action still reports success.
				if(!inZigZag) {
					ActivateAnimCondition("diveattack");
				}
				return true;
			case ActionTypes.DoubleSlash:
				ActivateAnimCondition("doubleslash");
				return true;
			case ActionTypes.DashIn:
				comboAfterDash = 0;
				ActivateAnimCondition("dashstart");
				return true;
			case ActionTypes.DashNSlash:
				comboAfterDash = 1;
				ActivateAnimCondition("dashstart");
				return true;
			case ActionTypes.StartZigZag:
				// NextZigZag flips this starting side before playing it, so the first jump is the
				// opposite of the side picked here. Each call with currJumps >= 0 plays one jump,
				// so zigZagJumps = 4 gives five jumps (4, 3, 2, 1, 0) before the call that reaches
				// -1 runs FinishZigZag.
				lastZigZag = Random.Range(0, 2) == 0 ? "movlateral" : "movlateralmirror";
				fSleepTime = Random.Range(0.5f, 2);
				currJumps = zigZagJumps;
				NextZigZag();
				return true;
			case ActionTypes.CounterOn:
				CounterOn();
				return true;
			case ActionTypes.CounterOff:
				CounterOff();
				return true;
			case ActionTypes.SpecialAttack:
				ActivateAnimCondition("specialattack");
				return true;
			// Counters are cancelled and damage is blocked, and the upperTeleport condition makes
			// DiveAttack pick the upper location rather than the spot behind the target.
			case ActionTypes.UpBeamTeleport:
				countering = false;
				enemyAttributes.temporalInvulnerability = true;
				animController.SetConditionState("upperTeleport", true);
				ActivateAnimCondition("diveattack");
				return true;
			case ActionTypes.Run:
				animController.SetConditionState("run", true);
				animController.SetConditionState("walk", false);
				fSleepTime = 1f;
				return true;
			case ActionTypes.Combo4Hit:
				ActivateAnimCondition("3hitcombo");
				return true;
			case ActionTypes.TheOne:
				ActivateAnimCondition("theone");
				return true;
			case ActionTypes.DashNSlash4:
				comboAfterDash = 2;
				ActivateAnimCondition("dashstart");
				return true;
		}

		return false;
	}

	public override bool CheckCondition (int iCondition) {
		// While an action runs, every condition reads false, which stops the loop from branching
		// mid-action.
		if(bInAction) {
			return false;
		}
		switch((ConditionTypes)iCondition) {
			case ConditionTypes.Distancia0:
				// The distance checks are strict less-than comparisons against the inspector
				// distances array, which needs at least four entries.
				return Distance2Player() < distances[0];
			case ConditionTypes.Distancia1:
				return Distance2Player() < distances[1];
			case ConditionTypes.Distancia2:
				return Distance2Player() < distances[2];
			case ConditionTypes.Distancia3:
				return Distance2Player() < distances[3];
			case ConditionTypes.Vida30Percent:
				return enemyAttributes.Clamped01Health < 0.3f;
			case ConditionTypes.Vida50Percent:
				return enemyAttributes.Clamped01Health < 0.5f;
			case ConditionTypes.Vida75Percent:
				return enemyAttributes.Clamped01Health < 0.75f;
			case ConditionTypes.PlayerHardHurt:
				return lvlEnemies.playerHardHurt();
			case ConditionTypes.InZigZag:
				return inZigZag;
			case ConditionTypes.Ready2UpTeleport:
				return upperTeleport;
		}
		return false;
	}

	protected override void ApplyDamage2(DamageInfo stDamageInfo) {
		base.ApplyDamage2(stDamageInfo);

		// With thresholds [0.25, 0.5, 0.75] and health falling to 0.6, index 2 matches first, and
		// the array shrinks to [0.25, 0.5]. A single drop to 0.2 matches index 0 and empties the
		// array, arming one teleport.
		if(hpPercentToUpTP.Length > 0) {
			for(int i=0;i<hpPercentToUpTP.Length;i++) {
				if(	hpPercentToUpTP[i] > enemyAttributes.Clamped01Health) {
					UpperTeleport();
					System.Array.Resize(ref hpPercentToUpTP, i);
					break;
				}
			}
		}

		// Runs after every hit; deathEffectStarted, shared with Action_HardHurt, keeps the death
		// effect from starting twice.
		StartCoroutine(CheckDeath());
	}

	private IEnumerator CheckDeath() {
		if(enemyAttributes.IsDead && !deathEffectStarted) {
			deathEffectStarted = true;
			yield return new WaitForSeconds(deathEffectWait);
			UseDeathEffect();
			StartCoroutine(DropSoulsNDie());
		}
	}

	protected override bool _IsCommand(string sCommand, bool useOnPressAndRelease) {
		foreach(ConditionTypes condition in System.Enum.GetValues(typeof(ConditionTypes))) {
			if(condition.ToString() == sCommand) {
				return CheckCondition((int)condition);
			}
		}
		return false;
	}

	/// <summary>
	/// Both the zig-zag and the dash are cancelled along with the walk states. Unity's
	/// StopCoroutine(string) only stops coroutines that were started by name, which is why
	/// StartDash starts DashCoro that way.
	/// </summary>
	public override void StopMovement () {
		animController.SetConditionState("walk", false);
		animController.SetConditionState("run", false);
		animController.SetConditionState("movlateral", false);
		animController.SetConditionState("movlateralmirror", false);
		inZigZag = false;
		if(inDash) {
			inDash = false;
			StopCoroutine("DashCoro");
		}
	}

	public override void Start () {
		if(Application.loadedLevelName == "Loading") {
			return;
		}
		base.Start ();

		// An in-place insertion sort into ascending order, for example [0.75, 0.25, 0.5] becomes
		// [0.25, 0.5, 0.75]. ApplyDamage2 truncates the array at the first match, so it relies on
		// this order.
		if(hpPercentToUpTP.Length > 0) {
			for(int i=0;i<hpPercentToUpTP.Length;i++) {
				for(int j=i-1;j>=0;j--) {
					if(hpPercentToUpTP[j+1] < hpPercentToUpTP[j]) {
						float aux = hpPercentToUpTP[j+1];
						hpPercentToUpTP[j+1] = hpPercentToUpTP[j];
						hpPercentToUpTP[j] = aux;
					}
				}
			}
		}

		// DiveAttack teleports to this spawn height plus extraTpHeight, rather than to the
		// target's height.
		initY = transform.position.y;

		bInAction = false;
		SetInvulnerable(true);
		Intangible();
		LevelEnemies.GetLevelEnemies().AddEnemy(gameObject);

		// The flag makes the first accepted DoAction become TheOne, and the boss cannot be broken
		// or interrupted during it.
		if(startsWithTheOne) {
			SetBreakable(false);
			SetIninterruptible();
			forceTheOne = true;
		}

		origRangedDist = lvlEnemies.maxTargetRangedDistance;
		lvlEnemies.maxTargetRangedDistance = float.PositiveInfinity;

		StartCoroutine("Aparece");
	}
	
	/// <summary>
	/// The spawn condition is reasserted every frame until the animator leaves idle. The coroutine
	/// then waits for the animator to return to idle and one more frame before it hands control to
	/// the decision loop.
	/// </summary>
	public IEnumerator Aparece() {
		do {
			ActivateAnimCondition("spawn");
			yield return 0;
		}while(animController.isInState("Base Layer.idle"));

		do {
			yield return 0;
		}while(!animController.isInState("Base Layer.idle"));

		yield return null;

		StartIALoop();
	}

	protected override void StartDead () {
		base.StartDead ();
		trailoff();
		bInAction = true;
		CanControl = false;
		Fade(-2.5f);
		// The death animation and the death effect go through the same hard-hurt sequence.
		base.StartCoroutine(Action_HardHurt());
	}

	protected override void HardHurt () {
		bInAction = true;
		StartCoroutine(Action_HardHurt());
	}

	protected override void MinorHurt () {
		// A hit taken while a counter is pending turns a minor hurt into a hard hurt.
		if(countering) {
			HardHurt();
		}else {
			ForceAnimCondition("minorhurt");
		}
	}
	
	protected override void LauncherHurt () {
		HardHurt();
	}

	public IEnumerator Action_HardHurt()
	{
		// The coroutine waits to enter the hardhurt state, starts the death effect once if the
		// boss is dead, and then waits to leave the state. Only a living boss gets bInAction
		// cleared, and enemy collision is restored only when it is outside the dive state.
		SetInvulnerable(true);
		CollideWithEnemies = false;
		ForceAnimCondition ("hardhurt");
		do{
			yield return 0;
		}while (!animController.isInState ("Base Layer.hardhurt"));
		if(enemyAttributes.IsDead && !deathEffectStarted) {
			deathEffectStarted = true;
			yield return new WaitForSeconds(deathEffectWait);
			UseDeathEffect();
			StartCoroutine(DropSoulsNDie());
		}
		do{
			yield return 0;
		}while (animController.isInState ("Base Layer.hardhurt"));
		if(!enemyAttributes.IsDead) {
			bInAction = false;
			if(!animController.isInState("Base Layer.dive")) {
				CollideWithEnemies = true;
			}
		}
	}
	
	public override IEnumerator OnDeath()
	{
		bInAction = true;
		yield return 0;
		CollideWithEnemies = false;
		tag = "Untagged";
		foreach (GameObject trail in trailGob) {
			trail.SendMessage ("DestroyThis", SendMessageOptions.DontRequireReceiver);
		}

		// The level's ranged targeting distance goes back to the value saved in Start before the
		// enemy is removed.
		lvlEnemies.maxTargetRangedDistance = origRangedDist;

		if(!string.IsNullOrEmpty(onDeathMsg) && targetMsg != null) {
			targetMsg.SendMessage(onDeathMsg);
		}

		yield return new WaitForSeconds(afterEffectDeathIn);
		lvlEnemies.RemoveEnemy(gameObject);
	}

	protected override void OnHit () {
		base.OnHit ();
		// A hit cancels any pending teleport, dash follow-up, zig-zag, dive coroutine and dive
		// invulnerability.
		tpPlace = TeleportPlace.None;
		comboAfterDash = 0;
		inZigZag = false;
		StopCoroutine("StartDiveCoro");
		enemyAttributes.temporalInvulnerability = false;
		if(inDash) {
			inDash = false;
			StopCoroutine("DashCoro");
		}
		wantToDive = false;

		// With counterState on and no upper teleport, a counterChance of 0.3 sets countering on
		// about 30% of hits. A failed roll leaves the earlier countering value unchanged; death,
		// counters being off, or an upper teleport clear it.
		if(!IsDead() && counterState && !animController.IsAnimCondition("upperTeleport")) {
			if(Random.Range(0,1f) <= counterChance) {
				countering = true;
			}
		}else {
			countering = false;
		}
	}

	protected override void OnHitEffects (DamageInfo dmInfo) {
		Rim(10);
	}

	private void CheckDive() {
		if(wantToDive) {
			enemyAttributes.temporalInvulnerability = true;
			StartCoroutine("StartDiveCoro");
		}
	}

	private void CheckCounter() {
		// Consumes both counter requests. Without doubleCounter the response is always a dive;
		// with it, the dive and specialattack are each about equally likely.
		if(countering || forceCounter) {
			forceCounter = countering = false;
			if(!doubleCounter || Random.Range(0,1f) > 0.5f) {
				enemyAttributes.temporalInvulnerability = true;
				StartCoroutine("StartDiveCoro");
			}else {
				ActivateAnimCondition("specialattack");
			}
		}
	}

	/// <summary>
	/// The teleport happens only after the fade-out finishes, while the boss is intangible, and it
	/// is started by name so OnHit can cancel it.
	/// </summary>
	private IEnumerator StartDiveCoro() {
		ReallyFastFadeOut();
		Intangible();
		while(IsFading()) {
			yield return 0;
		}
		ActivateAnimCondition("diveattack");
		DiveAttack();
	}

	private void DiveAttack() {
		wantToDive = false;
		// The normal dive lands 0.001 units behind the target along its local back axis, at height
		// initY + extraTpHeight. During an upper teleport with a cutscene assigned, the boss
		// instead goes to upperTPLocation, drops the player's lock-on, starts the cutscene and
		// becomes damageable.
		if(!animController.IsAnimCondition("upperTeleport") || preBeamSequence == null) {
			Vector3 fakeTarget = target.transform.position + target.transform.TransformDirection(new Vector3(0, 0, -0.001f));
			fakeTarget.y = initY + extraTpHeight;
			
			TeleportTo(fakeTarget);
		}else {
			TeleportTo(upperTPLocation.position);
			animController.LookAtPos(playerTPPosition);
			animController.ForceRotOnce();
			if(lvlEnemies.GetTarget() == transform) {
				lvlEnemies.SetTarget(null);
			}
			preBeamSequence.ActivateCutscene();
			enemyAttributes.temporalInvulnerability = false;
		}
	}

	private void StartDash() {
		inDash = true;
		StartCoroutine("DashCoro");
	}


	/// <summary>
	/// The dash runs on the horizontal plane. It ends when the boss is within dashDistance plus the
	/// mean per-frame step of the target, when it has covered the starting gap minus dashDistance,
	/// or after maxDashDuration seconds. With dashDistance 1.5 and a mean step of 0.2, it stops
	/// about 1.7 units short.
	/// </summary>
	private IEnumerator DashCoro() {
		float startTime = Time.time;
		Vector3 fixedYTargetPos = target.transform.position;
		fixedYTargetPos.y = transform.position.y;

		animController.LookAtPos(target);

		Vector3 initPos = transform.position;
		float mediaMovimiento = 0;
		float totalMovimiento = 0;
		int framesDash = 0;
		Vector3 lastPos = initPos;
		do {
			yield return 0;
			framesDash++;
			totalMovimiento += Vector3.Distance(transform.position, lastPos);
			mediaMovimiento = totalMovimiento/framesDash;
			lastPos = transform.position;
			fixedYTargetPos = target.transform.position;
			fixedYTargetPos.y = transform.position.y;
		}while(	Vector3.Distance(fixedYTargetPos, transform.position) > dashDistance + mediaMovimiento &&
				Vector3.Distance(initPos, transform.position)+mediaMovimiento < 
					Vector3.Distance(initPos, fixedYTargetPos)-dashDistance &&
				Time.time-startTime < maxDashDuration);

		if(inDash) {
			ActivateAnimCondition("dashend");
		}
	}

	private void CheckIfCombo() {
		if(comboAfterDash == 1) {
			ActivateAnimCondition("combo2");
			ActivateAnimCondition("combo1");
			comboAfterDash = 0;
		}else if(comboAfterDash == 2) {
			ActivateAnimCondition("3hitcombo");
			comboAfterDash = 0;
		}
	}

	private void NextZigZag() {
		// See StartZigZag for how many jumps a given zigZagJumps yields; currJumps is decremented
		// on every call, including the call that finishes.
		if(currJumps >= 0) {
			inZigZag = true;
			string currZigZag = lastZigZag == "movlateral" ? "movlateralmirror" : "movlateral";
			lastZigZag = currZigZag;
			ActivateAnimCondition(currZigZag);
		}else {
			StartCoroutine("FinishZigZag");
		}
		currJumps--;
	}

	private IEnumerator FinishZigZag() {
		ActivateAnimCondition("endzigzag");
		// inZigZag stays set until the animator clears endzigzag, so the InZigZag condition and
		// the dive guard hold through the ending.
		while(animController.IsAnimCondition("endzigzag")) {
			yield return 0;
		}
		inZigZag = false;
		InstantFadeIn();
	}

	private void DiveDone() {
		wantToDive = false;
	}

	private void CounterOn() {
		counterState = true;
	}

	private void CounterOff() {
		counterState = false;
	}

	private void CheckPlayerInDizzy() {
		// Copies the player's dizzy state into the animator; LauncherDone resets it to false.
		animController.SetConditionState("playerInDizzy", lvlEnemies.PlayerGObj.GetComponent<PlayerAttributes>().InDizzy());
	}
	
	private void LauncherDone() {
		animController.SetConditionState("playerInDizzy", false);
	}

	private void UpperTeleport() {
		upperTeleport = true;
	}

	public override void EnvironmentDeath () {
		// forceCounter guarantees the next CheckCounter reacts. The invulnerability is lifted so
		// that the 100-point true, hard damage marked bApplyAlways goes through the normal
		// ApplyDamage path.
		forceCounter = true;
		SetInvulnerable(false);
		DamageInfo dmF = new DamageInfo(100, AttackType.HARD);
		dmF.bApplyAlways = true;
		dmF.damageType = DamageType.TRUE;
		SendMessage("ApplyDamage", dmF);
	}

	public void BeamPhase() {
		// The camera is hard-locked onto forcedLockPos, and BeamCoro is restarted so only one copy
		// runs.
		lvlEnemies.forcedSecondaryCamTarget = forcedLockPos;
		mouseCam.HardLock(true);
		mouseCam.DefaultRotSpeed();
		StopCoroutine("BeamCoro");
		StartCoroutine("BeamCoro");
	}

	public void EndBeamPhase() {
		// The secondary camera target is cleared only if it is still this boss's lock position.
		if(lvlEnemies.forcedSecondaryCamTarget == forcedLockPos) {
			lvlEnemies.forcedSecondaryCamTarget = null;
		}
		mouseCam.HardLock(false);
		mouseCam.DefaultRotSpeed();
		animController.SetConditionState("upperTeleport", false);
		upperTeleport = false;
		StopCoroutine("BeamCoro");
		bInAction = false;
	}

	private IEnumerator BeamCoro() {
		// bInAction blocks actions and conditions for the whole phase. The coroutine waits for the
		// cutscene to start and then to end, and then fires a beam every beamWait seconds until
		// upperTeleport clears or beamPhaseDuration passes. The do-while fires at least once, and
		// 15 s with a 3 s wait gives about five beams.
		bInAction = true;
		while(!preBeamSequence.UsingItem) {
			yield return 0;
		}
		while(preBeamSequence.UsingItem) {
			yield return 0;
		}
		float initTime = Time.time;
		do {
			yield return new WaitForSeconds(beamWait);
			if(upBeamObj != null) {
				animController.SpawnEffect(	upBeamObj, 
											transform.position + transform.TransformDirection(upBeamOffset),
											transform.rotation*upBeamObj.transform.rotation, null, true);
			}
		}while(upperTeleport && initTime+beamPhaseDuration > Time.time);
		animController.SetConditionState("upperTeleport", false);
	}

	private void ForceTheOne() {
		forceTheOne = true;
	}

	private void TheOne() {
		// The player's HP is set to 1 and the forced attack is disarmed, so DoAction goes back to
		// following the loop's choices.
		lvlEnemies.PlayerGObj.GetComponent<PlayerAttributes>().SetHP(1);
		forceTheOne = false;
	}

	public override bool IsInvulnerable() {
		return enemyAttributes.bIsInvulnerable || 
				enemyAttributes.temporalInvulnerability;
	}

	public void DiveCanBeDamaged() {
		enemyAttributes.temporalInvulnerability = false;
	}

	public override bool IsBreakable {
		get {
			// The boss cannot be broken or interrupted while the upper teleport is armed or the
			// beam phase is running.
			return base.IsBreakable && !upperTeleport;
		}
	}

	protected override bool canBeInterrupted() {
		return base.canBeInterrupted() && !upperTeleport;
	}
}
