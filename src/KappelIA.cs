/*
 * Drives a two-colour boss fight: the inherited AI loop asks DoAction to start moves and
 * CheckCondition to test situations, both through integer codes that match the two enums, while
 * ApplyDamage2 decides the phase. Health thresholds sorted in Start set one-shot flags that make
 * the next DoAction force a spherized charge or a summon. Dropping below ultimaFaseHP switches to
 * a last phase where each accepted hit costs a fixed amount and can fade the screen, reposition
 * both fighters and swap the colour, and with it which character can hurt the boss. Update spawns
 * random ray effects in the spherized and last phases and ends charges once the look target is
 * reached.
 */
using UnityEngine;
using System.Collections;
using System;

public class KappelIA : IA
{
  /// <summary>
  /// Values are the integer codes DoAction receives, so their order must match whatever data
  /// produces those codes.
  /// </summary>
  private enum ActionTypes
  {
    Idle = 0,
    Acercarse,
    Alejarse,
    Rotar,
    RotarInv,
    JumpBack,
    Attack1,
    Attack2,
    AreaAttack,
    Summon,
    Beam,
    Charge,
    ChargeX2,
    ChargeX3,
    ChargeX5,
    ChangeColor,
    Chasquear,
    Spherized,
    ChargeCenter,
  }

  /// <summary>
  /// The order fixes the integer codes CheckCondition receives, and _IsCommand matches command
  /// strings against these exact names, so renaming a member changes which command reaches it.
  /// </summary>
  private enum ConditionTypes
  {
    Distancia0 = 0,
    Distancia1,
    Distancia2,
    Distancia3,
    EnemyClose,
    Vida25Percent,
    Vida50Percent,
    Vida75Percent,
    PlayerHardHurt,
    Grounded,
    EnemyInDist0,
    EnemyInDist1,
    EnemyInDist2,
    EnemyInDist3,
    FarFromStart,
    LastActionWasCharge,
    NoSummoned,
    PlayerFalling,
  }

  /// <summary>
  /// A random entry is chosen in Summon; hpPercentToSummon holds health fractions (0 to 1) that
  /// trigger a summon and is sorted ascending in Start.
  /// </summary>
  public EnemiesWave[] summonWaves;
  public float[] hpPercentToSummon;

  /// <summary>
  /// Parallel arrays: SpawnRayo picks one index for the effect, its offset and its delay, so the
  /// offset and delay arrays need at least as many entries as the effect array.
  /// </summary>
  public GameObject[] effectsLastPhase;
  public Vector3[] effectsLastPhaseOffset;
  public float[] delayRayosLastPhase;

  public GameObject[] effectsSpherized;
  public Vector3[] effectsSpherizedOffset;
  public float[] delayRayosSpherized;
  /// <summary>
  /// Health fractions that trigger the spherized state, sorted ascending in Start and shortened as
  /// they are consumed.
  /// </summary>
  public float[] hpPercentToSpherize;
  public InteractArea ultimaFaseCutscene;
  public InteractArea endBossCut;

  public GameObject[] white;
  public GameObject[] black;

  public AudioClip lightAudio;
  public AudioClip darkAudio;

  public Transform lastPhaseBossPoint;
  public Transform lastPhasePlayerPoint;

  public GameObject[] activateOnLastPhase;
  public AttackInfo sphere1;
  public GameObject atrapaKappels;
  
  public PlayerInsider fallingPlayer;
  

  public InteractArea preWhiteFade;
  public InteractArea preSpherizeRun;
  public InteractArea summonTalk;
  /// <summary>
  /// The boss's health when the last phase begins; ultimaFaseHit is the fixed loss per accepted hit
  /// after that, so the defaults give 200 / 50 = 4 hits.
  /// </summary>
  public int ultimaFaseHP = 200;
  public int ultimaFaseHit = 50;

  /// <summary>
  /// Health the boss must lose while spherized before the state can end; StartSpherized turns it
  /// into the absolute target spherizedEndsAt.
  /// </summary>
  public int spherizedHP = 100;

  /// <summary>
  /// Time.time at which the next ray effect may spawn.
  /// </summary>
  float nextRayAt;
  float spherizedEndsAt;

  EnemiesWave currWave;

  ActionTypes lastAction;

  bool isWhite = true;
  bool ultimaFase;
  /// <summary>
  /// In the last phase MinTimeToGetHurt accepts a hit only once Time.time exceeds this value plus 2
  /// seconds.
  /// </summary>
  float lastHitTime;
  bool isCharging;
  bool isSpherized;
  /// <summary>
  /// One-shot flags set by ApplyDamage2. DoAction replaces the requested action with Spherized, or
  /// else Summon, while they are set, and the spherized flag wins when both are set.
  /// </summary>
  bool forceSpherize;
  bool forceSummon;

  int totalHits;

  MouseCamera cam;

  /// <summary>
  /// Starts a move only from idle or one of the three locomotion states and only when no action is
  /// running; otherwise it returns false and the loop can try again. The stored lastAction is what
  /// LastActionWasCharge tests.
  /// </summary>
  public override bool DoAction(int iAction)
  {
    // Zero sleep by default; only the movement cases below make the AI wait, 1 s for walking and 2
    // s for circling.
    fSleepTime = 0;
    if (!animController.isInState("Base Layer.idle") &&
        !animController.isInState("Base Layer.walk") &&
        !animController.isInState("Base Layer.movlateral") &&
        !animController.isInState("Base Layer.movlateralmirror"))
    {
      return false;
    }
    if (bInAction)
      return false;
    if (forceSpherize){
      iAction = (int)ActionTypes.Spherized;
    } else if (forceSummon){
      iAction = (int)ActionTypes.Summon;
    }

    lastAction = (ActionTypes)iAction;
    animController.SetMovementDirection(Movement.Towards);
    switch ((ActionTypes)iAction)
    {
      case ActionTypes.Idle:
        StopMovement();
        return true;
      case ActionTypes.Acercarse:
        animController.SetConditionState("movlateral", false);
        animController.SetConditionState("movlateralmirror", false);
        animController.SetConditionState("walk", true);
        fSleepTime = 1.0f;
        return true;
      case ActionTypes.Alejarse:
        animController.SetConditionState("movlateral", false);
        animController.SetConditionState("movlateralmirror", false);
        animController.SetConditionState("walk", true);
        UpdateDirections(Movement.Against);
        SetDirection(Movement.Against);
        fSleepTime = 1.0f;
        return true;
      case ActionTypes.Rotar:
        animController.SetConditionState("walk", false);
        animController.SetConditionState("movlateralmirror", false);
        animController.SetConditionState("movlateral", true);
        fSleepTime = 2.0f;
        return true;
      case ActionTypes.RotarInv:
        animController.SetConditionState("walk", false);
        animController.SetConditionState("movlateral", false);
        animController.SetConditionState("movlateralmirror", true);
        fSleepTime = 2.0f;
        return true;
      case ActionTypes.JumpBack:
        ActivateAnimCondition("jumpback");
        return true;
      case ActionTypes.Attack1:
        animController.ActivateAnimCondition("attack1");
        return true;
      case ActionTypes.Attack2:
        animController.ActivateAnimCondition("attack2");
        return true;
      case ActionTypes.AreaAttack:
        animController.ActivateAnimCondition("areaattack");
        return true;
      case ActionTypes.Summon:
        animController.ActivateAnimCondition("summon");
        return true;
      case ActionTypes.Beam:
        animController.ActivateAnimCondition("beam");
        return true;
      case ActionTypes.Chasquear:
        animController.ActivateAnimCondition("chasquear");
        return true;
      case ActionTypes.ChangeColor:
        animController.ActivateAnimCondition("change");
        return true;
      // Spherized locks the boss into an unbreakable, uninterruptible charge with a
      // remaining-charges counter of 2 and the spherized flag set. ApplyDamage2 later clears these
      // when the state ends.
      case ActionTypes.Spherized:
        SetBreakable(false);
        SetIninterruptible();
        atrapaKappels.SetActive(true);
        animController.SpecialLookType = 2;
        animController.SetIntState("remainingCharges", 2 );
        animController.ActivateAnimCondition("charge");
        animController.SetConditionState("spherized", true);
        return true;
      // The counter starts one below the count in the name (X2 → 1, X5 → 4) and StopCharge lowers
      // it by one after each charge. SpecialLookType 1 is used here, while 2 (spherized and
      // center) lets Update zero the counter on arrival.
      case ActionTypes.Charge:
        animController.SpecialLookType = 1;
        animController.SetIntState("remainingCharges", 0 );
        animController.ActivateAnimCondition("charge");
        return true;
      case ActionTypes.ChargeX2:
        animController.SpecialLookType = 1;
        animController.SetIntState("remainingCharges", 1 );
        animController.ActivateAnimCondition("charge");
        return true;
      case ActionTypes.ChargeX3:
        animController.SpecialLookType = 1;
        animController.SetIntState("remainingCharges", 2 );
        animController.ActivateAnimCondition("charge");
        return true;
      case ActionTypes.ChargeX5:
        animController.SpecialLookType = 1;
        animController.SetIntState("remainingCharges", 4 );
        animController.ActivateAnimCondition("charge");
        return true;
      case ActionTypes.ChargeCenter:
        animController.SpecialLookType = 2;
        atrapaKappels.SetActive(true);
        animController.SetIntState("remainingCharges", 2 );
          animController.ActivateAnimCondition("charge");
        return true;
    }
    return false;
  }

  /// <summary>
  /// Returns false for every condition while an action is running, so the AI loop cannot pick a
  /// reaction mid-move. An unknown code also returns false.
  /// </summary>
  public override bool CheckCondition(int iCondition)
  {
    if (bInAction)
      return false;
    switch ((ConditionTypes)iCondition)
    {
      case ConditionTypes.Distancia0:
        return Distance2Player() < distances[0];
      case ConditionTypes.Distancia1:
        return Distance2Player() < distances[1];
      case ConditionTypes.Distancia2:
        return Distance2Player() < distances[2];
      case ConditionTypes.Distancia3:
        return Distance2Player() < distances[3];
      case ConditionTypes.Vida25Percent:
        return enemyAttributes.Clamped01Health < 0.25f;
      case ConditionTypes.Vida50Percent:
        return enemyAttributes.Clamped01Health < 0.5f;
      case ConditionTypes.Vida75Percent:
        return enemyAttributes.Clamped01Health < 0.75f;
      case ConditionTypes.EnemyClose:
        return lvlEnemies.CheckOtherClose(gameObject);
      case ConditionTypes.PlayerHardHurt:
        return lvlEnemies.playerHardHurt();
      case ConditionTypes.Grounded:
        return charCtrl.isGrounded;
      case ConditionTypes.EnemyInDist0:
        return EnemyInDistance(distances[0]);
      case ConditionTypes.EnemyInDist1:
        return EnemyInDistance(distances[1]);
      case ConditionTypes.EnemyInDist2:
        return EnemyInDistance(distances[2]);
      case ConditionTypes.EnemyInDist3:
        return EnemyInDistance(distances[3]);
      case ConditionTypes.FarFromStart:
        // A missing rest zone counts as not far from start.
        return (enemyAttributes.GetRestZone() != null
               && (Vector3.Distance(enemyAttributes.GetRestZone().transform.position , transform.position ) > farFromStartDistance));
      case ConditionTypes.LastActionWasCharge:
        // ChargeCenter and Spherized do not count as charges here.
        return  lastAction == ActionTypes.Charge || 
          lastAction == ActionTypes.ChargeX2 || 
          lastAction == ActionTypes.ChargeX3 || 
          lastAction == ActionTypes.ChargeX5 ;
      case ConditionTypes.NoSummoned:
        return currWave == null || currWave.IsFinished ;
      case ConditionTypes.PlayerFalling:
      return fallingPlayer.IsInside();
    }
    return false;
  }

  /// <summary>
  /// While charging, reaching the look target sets endcharge; for look type 2 it also zeroes the
  /// counter so that charge is the last one. Ray spawning is gated by the CheckCondition call, and
  /// the last-phase rays take priority over the spherized ones.
  /// </summary>
  void Update()
  {
    if (isCharging &&
      animController.Arriving2LookPlace() ){
      if ( animController.SpecialLookType == 2){
        animController.SetIntState("remainingCharges", 0 );
      }
      animController.SetConditionState("endcharge", true);
    }
    if (!CheckCondition((int)ActionTypes.Spherized))
    {
      if (ultimaFase)
      {
        if (Time.time >= nextRayAt)
        {
          SpawnRayo(effectsLastPhase, effectsLastPhaseOffset, delayRayosLastPhase);
        }
      }
      else if (isSpherized && Time.time >= nextRayAt)
      {
        SpawnRayo(effectsSpherized, effectsSpherizedOffset, delayRayosSpherized);
      }
    }
  }

  /// <summary>
  /// Picks a random index and uses it for all three arrays, e.g. delay[n] = 1.5 schedules the next
  /// ray 1.5 s later. While the boss is invulnerable nothing spawns and nextRayAt is left
  /// unchanged, so a ray appears on the first frame it becomes vulnerable again.
  /// </summary>
  void SpawnRayo(GameObject[] rayos, Vector3[] offset, float[] delay)
  {
    if (rayos.Length > 0 && !enemyAttributes.bIsInvulnerable)
    {
      int n = UnityEngine.Random.Range(0, rayos.Length);
      animController.SpawnEffect(rayos[n], transform.position + offset[n], transform.rotation * rayos[n].transform.rotation, null, false);
      nextRayAt = Time.time + delay[n];
    }
  }

  void StartCharge()
  {
    isCharging = true;
  }

  /// <summary>
  /// Restores interruptibility after a normal charge but keeps it locked while spherized, and
  /// clears endcharge so Update can raise it again for the next charge.
  /// </summary>
  void StopCharge()
  {
    isCharging = false;
    if (!animController.IsAnimCondition("spherized")){
      SetInterruptible();
    }
    animController.SetIntState("remainingCharges", animController.GetInt("remainingCharges") - 1 );
    animController.SetConditionState("endcharge", false);
  }

  /// <summary>
  /// Rays begin 1 s after entering the state. spherizedEndsAt is absolute: at 600 health with
  /// spherizedHP 100 it is 500. The sphere attack ignores dodging and uses resetHitsEvery 0 until
  /// the state ends.
  /// </summary>
  void StartSpherized()
  {
    nextRayAt = Time.time + 1f;
    isSpherized = true;
    atrapaKappels.SetActive(false);
    spherizedEndsAt = enemyAttributes.Health - spherizedHP;
    sphere1.resetHitsEvery = 0;
    sphere1.ignoresDodging = true;
    preSpherizeRun.ActivateCutscene();
    
  }

  /// <summary>
  /// Maps a command string to a condition by enum name, e.g. "Vida50Percent" runs the
  /// health-below-half test; unmatched strings return false.
  /// </summary>
  protected override bool _IsCommand(string sCommand, bool useOnPressAndRelease)
  {
    foreach (ConditionTypes condition in Enum.GetValues(typeof(ConditionTypes)))
    {
      if (condition.ToString().Equals( sCommand)){
        return CheckCondition( (int) condition );
      }
    }
    return false;
  }

  public override void StopMovement()
  {
    animController.SetConditionState("walk", false);
    animController.SetConditionState("movlateral", false);
    animController.SetConditionState("movlateralmirror", false);
  }

  /// <summary>
  /// In the scene named "Loading" it returns before base.Start, so the AI loop never starts there.
  /// The boss begins white, and Bearer is the character that can hurt it.
  /// </summary>
  public override void Start()
  {
    if (Application.loadedLevelName == "Loading")
    {
      return;
    }
    base.Start();
    SpawnEffect();
    cam = MouseCamera.GetMouseCamera();
    bInAction = false;
    vulnerableToChar = PlayableCharacters.Bearer;
    lvlEnemies.AddEnemy(gameObject);
    // Sorts the spherize thresholds ascending, e.g. [0.5, 0.25, 0.75] becomes [0.25, 0.5, 0.75].
    // ApplyDamage2 relies on this order when it truncates the array.
    if (hpPercentToSpherize.Length > 0)
    {
      for (int i = 0; i < hpPercentToSpherize.Length; i++)
      {
        for (int j = i - 1; j >= 0; j--)
        {
          if (hpPercentToSpherize[j + 1] < hpPercentToSpherize[j])
          {
            float tmp = hpPercentToSpherize[j + 1];
            hpPercentToSpherize[j + 1] = hpPercentToSpherize[j];
            hpPercentToSpherize[j] = tmp;
          }
        }
      }
    }

    if (hpPercentToSummon.Length > 0)
    {
      for (int i = 0; i < hpPercentToSummon.Length; i++)
      {
        for (int j = i - 1; j >= 0; j--)
        {
          if (hpPercentToSummon[j + 1] < hpPercentToSummon[j])
          {
            float tmp = hpPercentToSummon[j + 1];
            hpPercentToSummon[j + 1] = hpPercentToSummon[j];
            hpPercentToSummon[j] = tmp;
          }
        }
      }
    }
    StartIALoop();
  }

  /// <summary>
  /// Stops the named hurt coroutines before running the hard-hurt sequence, which also handles the
  /// death effect and soul drop.
  /// </summary>
  protected override void StartDead()
  {
    base.StartDead();
    trailoff();
    bInAction = true;
    CanControl = false;
    StopCoroutine("Action_LauncherHurt");
    StopCoroutine("Action_HarAirHurt");
    StartCoroutine(Action_HardHurt());
  }

  /// <summary>
  /// In the living last phase, hard hits only cause a minor hurt. Otherwise the MaxHit coroutines
  /// are stopped by name, so their pending decrements never run, and that is why totalHits is
  /// zeroed here.
  /// </summary>
  protected override void HardHurt()
  {
    if(!ultimaFase || IsDead()){
      StopCoroutine("MaxHit");
      totalHits = 0;
      forceHard = false;
      bInAction = true;
      if(!animController.IsGrounded){
        animController.SpeedUpGravity();
      }
      StartCoroutine(Action_HardHurt());
    } else {
      MinorHurt();
    }
  }

  protected override void MinorHurt()
  {
    if(animController.IsGrounded){
      ForceAnimCondition("minorhurt");
    } else {
      animController.SlowGravity();
    }
  }

  /// <summary>
  /// A launcher is allowed only before the last phase and not while already in the launcher state;
  /// every other case becomes a minor hurt.
  /// </summary>
  protected override void LauncherHurt()
  {
    if( !ultimaFase){
      if( !animController.isInState("launcher") )
      {
        ForceAnimCondition("launcherhurt", "launcher");
      } else {
        MinorHurt();
      }
    } else {
      MinorHurt();
    }
  }

  /// <summary>
  /// Waits a frame at a time until the animator enters hardhurt, runs the death path if health is
  /// gone, then waits until it leaves. bInAction is released only when the boss is alive.
  /// </summary>
  public IEnumerator Action_HardHurt()
  {
    SetInvulnerable(true);
    CollideWithEnemies = false;
    ForceAnimCondition("hardhurt");
    do
    { //esperar a estar en modo hardhurt
      yield return 0;
    } while (!animController.isInState("Base Layer.hardhurt"));
    if (enemyAttributes.IsDead)
    {
      yield return new WaitForSeconds(deathEffectWait);
      UseDeathEffect();
      StartCoroutine(DropSoulsNDie());
    }
    do
    { //esperar a no estar en modo hardhurt
      yield return 0;
    } while (animController.isInState("Base Layer.hardhurt"));
    if (!enemyAttributes.IsDead)
    {
      bInAction = false;
    }
  }

  /// <summary>
  /// Waits one frame, then stops collisions, untags the object and tells each trail to destroy
  /// itself before removing the enemy from the level list after afterEffectDeathIn.
  /// </summary>
  public override IEnumerator OnDeath()
  {
    yield return 0;
    CollideWithEnemies = false;
    tag = "Untagged";
    foreach (GameObject trail in trailGob)
    {
      trail.SendMessage("DestroyThis", SendMessageOptions.DontRequireReceiver);
    }
    yield return new WaitForSeconds(afterEffectDeathIn);
    lvlEnemies.RemoveEnemy(gameObject);
  }

  void ChangeColor()
  {
    SetColor(!isWhite);
  }

  void VoiceColor()
  {
    animController.PlaySound(isWhite ? lightAudio : darkAudio, GameConfig.Instance.VoiceVolume, 1f);
  }

  void SetColor(bool newIsWhite)
  {
    if (newIsWhite != isWhite)
    {
      isWhite = newIsWhite;
      // White can be hurt only by Ergo and black only by Bearer; Start sets Bearer while
      // isWhite is still true.
      vulnerableToChar = (isWhite ? PlayableCharacters.Ergo : PlayableCharacters.Bearer);
      foreach (GameObject wObj in white)
      {
        wObj.SetActive(isWhite);
      }
      foreach (GameObject bObj in black)
      {
        bObj.SetActive(!isWhite);
      }
    }
  }

  /// <summary>
  /// Clears the flag first, then plays the talk cutscene and resets and starts a randomly chosen
  /// wave, which NoSummoned watches until it finishes.
  /// </summary>
  void Summon()
  {
    forceSummon = false;
    EnemiesWave newWave = summonWaves[UnityEngine.Random.Range(0, summonWaves.Length)];
    summonTalk.ActivateCutscene();
    newWave.ResetWave();
    currWave = newWave;
    currWave.InitEnemiesWave();
  }

  /// <summary>
  /// regenSpherize is computed from health before this hit. With a target of 500, a hit leaving 490
  /// keeps the state, and the next hit ends it.
  /// </summary>
  protected override void ApplyDamage2(DamageInfo dmInfo)
  {
    bool regenSpherize = isSpherized && enemyAttributes.Health <= spherizedEndsAt;
    if (!ultimaFase)
    {
      // The switch happens when this hit would leave health below ultimaFaseHP. With 250 health,
      // an 80-point hit and a value of 200, 170 < 200, so health is set to 200 instead of applying
      // the hit.
      if (enemyAttributes.CanBeDamaged(dmInfo) &&
        ((enemyAttributes.iHealth - enemyAttributes.CalculateTotalDamage(dmInfo)) < ultimaFaseHP))
      {
        // lastHitTime is set 2 s ahead, so MinTimeToGetHurt rejects hits for about 4 s after the
        // switch.
        nextRayAt = Time.time + 3f;
        lastHitTime = Time.time + 2f;
        ultimaFase = true;
        foreach (GameObject go in activateOnLastPhase){
          go.SetActive( true  );
        }
        FadeWhite();
        if (isSpherized)
        {
          // Entering the last phase always ends an active spherized state through the block at the
          // end.
          regenSpherize = true;
        }
        if (currWave != null && !currWave.IsFinished)
        {
          currWave.ResetWave();
        }
        enemyAttributes.SetHP(ultimaFaseHP);
        animController.SetConditionState("finalidle", true);
        ultimaFaseCutscene.ActivateCutscene();
        SetInvulnerableToMagic();
        SetVulnerableToPhysical();
      }
      else
      {
        enemyAttributes.ApplyDamage2(dmInfo);
        // Scans the ascending thresholds for the first one above current health and truncates the
        // array there, dropping it and all higher ones. With [0.25, 0.5, 0.75] and health at 0.6,
        // only 0.75 goes; a single drop to 0.2 consumes all three but triggers once.
        if (!isSpherized && (hpPercentToSpherize.Length > 0))
        {
          for (int i = 0; i < hpPercentToSpherize.Length; i++)
          {
            if (hpPercentToSpherize[i] > enemyAttributes.Clamped01Health)
            {
              forceSpherize = true;
              Array.Resize(ref hpPercentToSpherize, i);
              break;
            }
          }
        }
        if (!isSpherized && (hpPercentToSummon.Length > 0))
        {
          for (int i = 0; i < hpPercentToSummon.Length; i++)
          {
            if (hpPercentToSummon[i] > enemyAttributes.Clamped01Health)
            {
              forceSummon = true;
              Array.Resize(ref hpPercentToSummon, i);
              break;
            }
          }
        }
      }
    }
    else
    {
      // In the last phase the hit's own damage is ignored and a fixed amount is subtracted.
      enemyAttributes.SetHP(enemyAttributes.Health - ultimaFaseHit);
      enemyAttributes.CheckDeathAfterDamage();
      FadeWhite();
      // endBossCut is nulled so later hits on the dead boss do not replay the ending.
      if (enemyAttributes.IsDead && endBossCut != null)
      {
        pData.Switchs.Active(E_PSwitchs.JONATHAN_DEFEATED);
        endBossCut.ActivateCutscene();
        endBossCut = null;
      }
    }

    if (regenSpherize)
    {
      isSpherized = false;
      forceSpherize = false;
      sphere1.resetHitsEvery = -1;
      sphere1.ignoresDodging = false;
      animController.SetConditionState("spherized", false);
      SetBreakable(true);
      SetInterruptible();
      SetVulnerableToPhysical();
    }
    CheckTalk();
  }

  /// <summary>
  /// Outside the last phase every hit may hurt. Inside it, hits are spaced at least 2 s apart, and
  /// hits with AttackType.NONE pass without restarting the timer.
  /// </summary>
  protected override bool MinTimeToGetHurt(DamageInfo dmInfo)
  {
    if (ultimaFase)
    {
      bool retVal = (lastHitTime + 2f) < Time.time;
      if (retVal && dmInfo.attackType != AttackType.NONE)
        lastHitTime = Time.time;
      return retVal;
    }

    return true;
  }

  /// <summary>
  /// The boss stays invulnerable for the whole fade, and no fade runs while the last-phase cutscene
  /// is in use or after death.
  /// </summary>
  void FadeWhite()
  {
    if (ultimaFase && !ultimaFaseCutscene.UsingItem && !enemyAttributes.IsDead)
    {
      Invulnerable();
      StartCoroutine(FadeCoro());
    }
  }

  /// <summary>
  /// Teleports the boss 1.5 units above its marker and moves the player to its own marker while the
  /// screen is faded, then flips the colour before fading back.
  /// </summary>
  IEnumerator FadeCoro()
  {
    preWhiteFade.ActivateCutscene();
    yield return StartCoroutine(lvlEnemies.ArtisticFade(0.5f, 0f, false));
    TeleportTo(lastPhaseBossPoint.position + new Vector3(0, 1.5f, 0));
    transform.rotation = lastPhaseBossPoint.rotation;
    lvlEnemies.PlayerGObj.transform.position = lastPhasePlayerPoint.position;
    lvlEnemies.PlayerGObj.transform.rotation = lastPhasePlayerPoint.rotation;
    cam.BackCamOnce();
    ChangeColor();
    yield return StartCoroutine(lvlEnemies.ArtisticFade(-0.5f, 0f, false));
    Vulnerable();
  }

  protected override void OnHit()
  {
    base.OnHit();
    // Started by name so HardHurt can stop every pending counter with StopCoroutine("MaxHit").
    StartCoroutine("MaxHit");
  }

  /// <summary>
  /// Each hit counts for 2 s. Five hits within that window set forceHard, and it clears once the
  /// count falls below five again.
  /// </summary>
  IEnumerator MaxHit()
  {
    totalHits++;
    if (totalHits >= 5)
    {
      forceHard = true;
    }
    yield return new WaitForSeconds(2f);
    totalHits--;
    if (totalHits < 5)
    {
      forceHard = false;
    }
  }
}
