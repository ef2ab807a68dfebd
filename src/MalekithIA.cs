/*
 * Runs a boss enemy that can split into clones, teleport them across a set of points, and spin
 * them in a ring around its target. DoAction turns a numbered action into animator conditions or
 * into flags such as createClones, inTornado, tpPlace and forcedAction. CreateClones later reads
 * those flags to rebuild the clone array and either teleport or start StartTornado. The boss keeps
 * allClones and each clone keeps parentBoss, so deaths on either side clear the shared array. A
 * second variant, searcherMalekith, skips the combat loop and alternates between two pairs of
 * teleport points.
 */
using UnityEngine;
using System.Collections;

public class MalekithIA : IA
{
  //----------------------- Acciones y Condiciones -------------------------

  private enum ActionTypes
  { Idle, Acercarse, Alejarse, Rotar, RotarInv, Charge, Charge2, Projectile, Projectile2,
    TeleportRandom, TeleportBase, CreateClones, Tornado, MultiBeam4, MultiBeam8,
    BigArm, AirAttack, AirAttack2, CambioAltura } ;

  private enum ConditionTypes
  { Distancia0, Distancia1, Distancia2, Distancia3, Vida20Percent, Vida40Percent, Vida60Percent,
    PlayerHardHurt, ClonesActive, UsingTornado, CurrMaxClonesActive, OnAir, OnGround, StickyOnPlayer,
    PlayerAlteredState, FireTornadoAvailable, Vida80Percent, Vida70Percent, OutsideCombatZone }

  /// <summary>
  /// Non-forced entry point, so the busy and animator-state checks in the overload below always
  /// apply.
  /// </summary>
  public override bool DoAction(int iAction)
  {
    return DoAction(iAction, false);
  }

  /// <summary>
  /// Refuses and returns false when not forced and any of these hold: this is a non-boss whose
  /// copyParent is set, an action is running, or the animator is outside idle and the walk states.
  /// fSleepTime is reset first, so a refused call also leaves it at 0.
  /// </summary>
  public bool DoAction(int iAction, bool forced)
  {
    fSleepTime = 0.0f;
    if (!forced && ((!enemyAttributes.isBoss && copyParent) || bInAction ||
        (!animController.isInState("Base Layer.idle") && !animController.isInState("Base Layer.walk") &&
         !animController.isInState("Base Layer.lateralwalk") && !animController.isInState("Base Layer.lateralwalkmirror"))))
      return false;
    // A pending forcedAction replaces the requested index. Indexes follow enum order, so 9 is
    // TeleportRandom, 11 is CreateClones and 12 is Tornado; StartTornado relies on this when it
    // sets 9.
    if (forcedAction >=0)
      iAction = forcedAction;

    animController.SetMovementDirection(Movement.Towards); // Needed for the anim IA movecontroller

    switch ((ActionTypes)iAction)
    {
      // Returns true for every known action. Only the movement cases set a nonzero fSleepTime: 1
      // for walking and 2 for lateral walking.
      case ActionTypes.Idle:
        StopMovement();
        fDirection = 0.0f;
        return true;

      case ActionTypes.Acercarse:
        animController.SetConditionState("lateralwalk", false);
        animController.SetConditionState("lateralwalkmirror", false);
        animController.SetConditionState("walk", true);
        fSleepTime = 1.0f;
        return true;

      // Uses the same walk flag as Acercarse; only the direction updates flip it to moving against
      // the player.
      case ActionTypes.Alejarse:
        animController.SetConditionState("lateralwalk", false);
        animController.SetConditionState("lateralwalkmirror", false);
        animController.SetConditionState("walk", true);
        UpdateDirections(Movement.Against); // Needed for the anim IA movecontroller
        SetDirection(Movement.Against);
        fSleepTime = 1.0f;
        return true;

      case ActionTypes.Rotar:
        animController.SetConditionState("lateralwalk", true);
        animController.SetConditionState("lateralwalkmirror", false);
        animController.SetConditionState("walk", false);
        fSleepTime = 2.0f;
        return true;

      case ActionTypes.RotarInv:
        animController.SetConditionState("lateralwalk", false);
        animController.SetConditionState("lateralwalkmirror", true);
        animController.SetConditionState("walk", false);
        fSleepTime = 2.0f;
        return true;

      case ActionTypes.Charge:
        ActivateAnimCondition("charge");
        return true;

      case ActionTypes.Projectile:
        ActivateAnimCondition("projectile");
        return true;

      case ActionTypes.Charge2:
        ActivateAnimCondition("charge2");
        return true;

      case ActionTypes.Projectile2:
        ActivateAnimCondition("projectile2");
        return true;

      // Clears the clone and tornado flags so the next CreateClones pass only teleports, to a
      // random point here or to baseTp in the next case.
      case ActionTypes.TeleportRandom:
        tpPlace = TeleportPlace.RandomPoint;
        createClones = false;
        inTornado = false;
        ActivateAnimCondition("laugh");
        return true;

      case ActionTypes.TeleportBase:
        tpPlace = TeleportPlace.Special;
        createClones = false;
        inTornado = false;
        ActivateAnimCondition("laugh");
        return true;

      case ActionTypes.CreateClones:
        CreateClonesCondition();
        ActivateAnimCondition("laugh");
        return true;

      case ActionTypes.Tornado:
        TornadoCondition();
        ActivateAnimCondition("laugh");
        return true;

      // LaunchBeam decrements this counter and OnHit zeroes it, so a start value of 3 allows three
      // decrements before it reaches 0.
      case ActionTypes.MultiBeam4:
        animController.SetIntState("multibeam", 3);
        return true;

      case ActionTypes.MultiBeam8:
        animController.SetIntState("multibeam", 7);
        return true;

      case ActionTypes.BigArm:
        ActivateAnimCondition("bigarm");
        return true;

      // Sets the flag directly rather than through ActivateAnimCondition; airAttackTimer clears it
      // airAttackWait seconds after AirAttackStarts runs.
      case ActionTypes.AirAttack:
        animController.SetConditionState("airattack", true);
        return true;

      case ActionTypes.AirAttack2:
        ActivateAnimCondition("airattack2");
        return true;

      // Toggles height: an airborne boss is sent down, a grounded one up.
      case ActionTypes.CambioAltura:
        if (animController.IsAnimCondition("onAir"))
          ActivateAnimCondition("baja");
        else
          ActivateAnimCondition("sube");
        return true;
    }
    // Reached only for indexes outside ActionTypes, since every enum value has a case above.
    return false;
  }

  public override bool CheckCondition(int iCondition)
  {
    // While an action runs every condition is false, including OnGround and OutsideCombatZone.
    if (bInAction)
      return false;
    switch((ConditionTypes)iCondition)
    {
      // Comparisons are strict, so a player exactly at distances[0] fails Distancia0.
      case ConditionTypes.Distancia0:
        return (Distance2Player() < distances[0]);

      case ConditionTypes.Distancia1:
        return (Distance2Player() < distances[1]);

      case ConditionTypes.Distancia2:
        return (Distance2Player() < distances[2]);

      case ConditionTypes.Distancia3:
        return (Distance2Player() < distances[3]);

      // Thresholds nest: at health 0.35, Vida40 through Vida80 are true and Vida20 is false.
      case ConditionTypes.Vida20Percent:
        return (enemyAttributes.Clamped01Health < 0.2f);

      case ConditionTypes.Vida40Percent:
        return (enemyAttributes.Clamped01Health < 0.4f);

      case ConditionTypes.Vida60Percent:
        return (enemyAttributes.Clamped01Health < 0.6f);

      case ConditionTypes.Vida70Percent:
        return (enemyAttributes.Clamped01Health < 0.7f);

      case ConditionTypes.Vida80Percent:
        return (enemyAttributes.Clamped01Health < 0.8f);

      case ConditionTypes.PlayerHardHurt:
        return lvlEnemies.playerHardHurt();

      case ConditionTypes.ClonesActive:
        return AreClonesAlive();

      case ConditionTypes.UsingTornado:
        return inTornado;

      case ConditionTypes.CurrMaxClonesActive:
        return AllClonesAlive();

      case ConditionTypes.OnAir:
        return animController.IsAnimCondition("onAir");

      case ConditionTypes.OnGround:
        return !animController.IsAnimCondition("onAir");

      case ConditionTypes.StickyOnPlayer:
        return lvlEnemies.GetSticky() != null;

      case ConditionTypes.PlayerAlteredState:
        return lvlEnemies.PlayerGObj.GetComponent<PlayerAttributes>().InAlteredState();

      // airAtkCd starts at 0, so the attack is available from the start until AirAttackCD pushes
      // it 10 seconds ahead.
      case ConditionTypes.FireTornadoAvailable:
        return Time.time > airAtkCd;

      case ConditionTypes.OutsideCombatZone:
        // Without a combat zone this is always false.
        return (combatZone != null && !combatZone.IsInside());

      default:
        return false;
    }
  }

  protected override void ApplyDamage2(DamageInfo stDamageInfo)
  {
    base.ApplyDamage2(stDamageInfo);
    // Clone count grows one step per hpToIncreaseClones of lost health. With the default 0.135 and
    // health 0.6: 0.4/0.135 = 2.96, truncated to 2, plus 1 gives 3. Full health gives 1 and zero
    // health gives 8.
    amountOfClones = (int)((1.0f-enemyAttributes.Clamped01Health) / hpToIncreaseClones)+1;
    StartCoroutine(CheckDeath());

  }

  /// <summary>
  /// deathEffectStarted is shared with Action_HardHurt, so the death effect and soul drop run once
  /// whichever path reaches them first.
  /// </summary>
  IEnumerator CheckDeath()
  {
    if (enemyAttributes.IsDead && !deathEffectStarted)
    {
      deathEffectStarted = true;
      yield return new WaitForSeconds(deathEffectWait);
      UseDeathEffect();
      StartCoroutine(DropSoulsNDie());
    }
  }

  protected override bool _IsCommand(string sCommand, bool useOnPressAndRelease)
  {
    // Matches the command against ConditionTypes names exactly and case-sensitively, such as
    // "OnAir"; unknown names yield false and useOnPressAndRelease is ignored.
    foreach (ConditionTypes condition in System.Enum.GetValues(typeof(ConditionTypes)))
      if (condition.ToString() == sCommand)
        return CheckCondition((int)condition);
    return false;
  }

  public override void StopMovement()
  {
    animController.SetConditionState("walk", false);
    animController.SetConditionState("lateralwalk", false);
    animController.SetConditionState("lateralwalkmirror", false);
  }

  public override void Start()
  {
    // AddClone calls Start by hand right after instantiating. alreadyStarted stops the second call
    // that Unity makes itself from repeating the setup.
    if (Application.loadedLevelName == "Loading" || alreadyStarted)
      return;

    alreadyStarted = true;

    base.Start();

    bInAction = false;

    // The searcher variant stays invulnerable and intangible, is not added to LevelEnemies, and
    // does not start its decision loop here; Aparece can start that loop later.
    if (searcherMalekith)
    {
      SetInvulnerable(true);
      Intangible();
      tpPlace = TeleportPlace.Special;
    }
    else
    {
      SetInvulnerable(false);
      Tangible();
      SpawnEffect();

      LevelEnemies.GetLevelEnemies().AddEnemy(gameObject);
    }
    
    if (!searcherMalekith)
      StartIALoop();
  }

  public IEnumerator Aparece()
  {
    // Polls once per frame until the animator reaches idle, then waits one more frame before
    // starting the loop.
    do
      yield return 0;
    while (!animController.isInState("Base Layer.idle"));

    yield return null;
    StartIALoop();
  }

  protected override void StartDead()
  {
    base.StartDead();
    trailoff();
    // Blocking actions and control before the hurt coroutine keeps DoAction and CheckCondition
    // from acting during the death animation.
    bInAction = true;
    CanControl = false;
    Fade(-2.5f);
    if (onDeathCutscene != null)
      onDeathCutscene.ActivateCutscene();
    StartCoroutine(Action_HardHurt());
  }

  protected override void HardHurt()
  {
    // bInAction is set before the coroutine starts, so conditions are false even during the frames
    // spent waiting for the hurt state.
    bInAction = true;
    StartCoroutine(Action_HardHurt());
  }
  
  protected override void MinorHurt()
  {
    ForceAnimCondition("minorhurt");
  }
  
  protected override void LauncherHurt()
  {
    HardHurt();
  }
  
  public IEnumerator Action_HardHurt()
  {
    // Invulnerability set here is not undone in this coroutine; only bInAction and enemy collision
    // are restored, and only when alive.
    SetInvulnerable(true);
    CollideWithEnemies = false;
    
    ForceAnimCondition("hardhurt");
    
    // The first loop waits to enter the hardhurt state; the second waits to leave it.
    do
      yield return 0;
    while (!animController.isInState("Base Layer.hardhurt"));

    if (enemyAttributes.IsDead && !deathEffectStarted)
    {
      deathEffectStarted = true;
      yield return new WaitForSeconds(deathEffectWait);
      UseDeathEffect();
      StartCoroutine(DropSoulsNDie());
    }

    do
      yield return 0;
    while (animController.isInState("Base Layer.hardhurt"));

    if (!enemyAttributes.IsDead)
    {
      bInAction = false;
      CollideWithEnemies = true;
    }
  }

  public override IEnumerator OnDeath()
  {
    // A dying clone clears its own slot in the boss's array, while a dying boss instakills every
    // remaining clone.
    if (!enemyAttributes.isBoss)
      parentBoss.RemoveClone(this);
    else
      foreach (MalekithIA clone in allClones)
        if (clone != null)
          clone.Instakill();

    yield return 0;
    CollideWithEnemies = false;
    tag = "Untagged";
    foreach (GameObject trail in trailGob)
      trail.SendMessage("DestroyThis", SendMessageOptions.DontRequireReceiver);
    // The enemy stays registered for afterEffectDeathIn seconds after collisions and the tag are
    // dropped.
    yield return new WaitForSeconds(afterEffectDeathIn);
    lvlEnemies.RemoveEnemy(gameObject);
  }

  /// <summary>
  /// Same cleanup as OnDeath but with no delay, and it marks the enemy as suicided.
  /// </summary>
  public void Instakill()
  {
    if (!enemyAttributes.isBoss)
      parentBoss.RemoveClone(this);
    enemyAttributes.suicided = true;
    CollideWithEnemies = false;
    tag = "Untagged";
    foreach (GameObject trail in trailGob)
      trail.SendMessage("DestroyThis", SendMessageOptions.DontRequireReceiver);
    lvlEnemies.RemoveEnemy(gameObject);
  }

  protected override void OnHit()
  {
    base.OnHit();
    // Being hit cancels a pending teleport, clone creation and beam count.
    tpPlace = TeleportPlace.None;
    createClones = false;
    animController.SetIntState("multibeam", 0);
  }

  protected override void OnHitEffects(DamageInfo dmInfo)
  {
    Rim (10f);
  }

  protected override void TeleportSpecial()
  {
    // Works on a copy so points can be removed without touching allTps. If baseTp is not in the
    // array, idx stays 0 and the first point is the one dropped.
    TeleportPoint[] randomTps = new TeleportPoint[allTps.Length];;
    int idx = 0;
    for (int i = 0; i < allTps.Length; i++)
    {
      randomTps[i] = allTps[i];
      if (randomTps[i] == baseTp)
        idx = i;
    }

    // Forcing the original boss to be the one on the "base" TP
    AlturaAbajo();
    TeleportTo(baseTp.transform.position);
    // Swap-remove: the last point overwrites the used slot and the array shrinks by one, so no two
    // characters share a point. With 5 points, the boss takes baseTp and the live clones draw from
    // the other 4.
    randomTps[idx] = randomTps[randomTps.Length-1];
    System.Array.Resize(ref randomTps, randomTps.Length-1);

    foreach (MalekithIA clone in allClones)
      if (clone != null)
      {
        idx = Random.Range(0, randomTps.Length);

        clone.TeleportTo(randomTps[idx].transform.position);
        randomTps[idx] = randomTps[randomTps.Length-1];
        System.Array.Resize(ref randomTps, randomTps.Length-1);
      }
  }


  protected override void TeleportRandom()
  {
    if (!enemyAttributes.isBoss)
      return;

    // Choose random Tps for the boss and its clones
    TeleportPoint[] randomTps = new TeleportPoint[allTps.Length];;
    for (int i = 0; i < allTps.Length; i++)
      randomTps[i] = allTps[i];

    int idx = Random.Range(0, randomTps.Length);

    // Forcing the original boss to be the one on the "random" TP
    AlturaAbajo();
    TeleportTo(randomTps[idx].transform.position);
    randomTps[idx] = randomTps[randomTps.Length-1];
    System.Array.Resize(ref randomTps, randomTps.Length-1);

    // Unlike TeleportSpecial, a point is consumed for every slot, including null clone slots.
    foreach (MalekithIA clone in allClones)
    {
      idx = Random.Range(0, randomTps.Length);
      if (clone != null)
        clone.TeleportTo(randomTps[idx].transform.position);
      randomTps[idx] = randomTps[randomTps.Length-1];
      System.Array.Resize(ref randomTps, randomTps.Length-1);
    }
  }

  private void CreateClonesAndTp()
  {
    // A clone that has createClones set removes itself; the boss and other clones fade out,
    // rebuild and fade back in.
    if (!enemyAttributes.isBoss && createClones)
      Instakill();
    else
      StartCoroutine(ClonesNGo());
  }

  IEnumerator ClonesNGo()
  {
    SetInvulnerable(true);
    Intangible();
    FadeOut();
    // CreateClones must wait for the fade-out to finish so that clones appear while the boss is
    // hidden.
    while (IsFading())
      yield return 0;
    CreateClones();
    ActivateAnimCondition("teleport");
    yield return 0;
    FadeIn();
  }

  public void KillOnTp()
  {
    dieOnTp = true;
  }

  private void CreateClones()
  {
    // A forced teleport set by ForceClones or ForceTornado replaces whatever flags DoAction set,
    // then the force is cleared either way.
    if (animController.IsAnimCondition("forcetp"))
    {
      if (forcedAction == 11)
        CreateClonesCondition();
      else if (forcedAction == 12)
        TornadoCondition();
    }
    forcedAction = -1;
    animController.SetConditionState("forcetp", false);
    
    // This is what ends the tornado: once finishedTornado is set, the next pass clears inTornado
    // and StartTornado's loop exits.
    if (finishedTornado)
    {
      inTornado = false;
      finishedTornado = false;
    }

    // Instakill does not return early, so the rest of this method still runs for a clone that
    // removes itself.
    if (dieOnTp)
      Instakill();

    if (createClones)
    {
      createClones = false;
      // Old clones are marked to die on their next teleport and given a forced CreateClones order,
      // then the array is emptied without waiting for them.
      foreach (MalekithIA clone in allClones)
        if (clone != null)
        {
          clone.dieOnTp = true;
          clone.ForceClones(0);
        }
      System.Array.Resize(ref allClones, 0);

      // A tornado uses the health-based count from ApplyDamage2's formula; otherwise the count
      // last set by ForceClones is used, 3 by default.
      amountOfClones = (inTornado)? (int)((1.0f-enemyAttributes.Clamped01Health) / hpToIncreaseClones)+1 : currentClones;

      for (int i = 0; i < amountOfClones; i++)
        AddClone(i, inTornado);
      tpPlace = TeleportPlace.RandomPoint;
    }

    if (combatZone != null)
      combatZone.ForceInside();
    
    // The boss in a tornado starts circling instead of teleporting; clones and other cases go to
    // ground height and teleport to a random point.
    if (inTornado && enemyAttributes.isBoss)
      StartCoroutine(StartTornado());
    else
    {
      AlturaAbajo();
      tpPlace = TeleportPlace.RandomPoint;
      TeleportToPlace();
    }
  }

  private int GetCloneIAID()
  {
    // Returns the first index whose threshold is above current health, or -1. With thresholds
    // {0.3, 0.6} and health 0.5, the result is 1.
    for (int i = 0; i < cloneIAsHP.Length; i++)
      if (enemyAttributes.Clamped01Health < cloneIAsHP[i] )
        return i;
    return -1;
  }

  public void CopyInitialY(EnemyAnimationController refY)
  {
    animController.CopyInitialY(refY);
  }

  private void AddClone(int cloneNum, bool copyParent)
  {
    // Setup order matters: parent, IA variant, copyParent and initial Y are all set before the
    // explicit Start, so the clone is configured before it registers and runs.
    GameObject cloneObj = (GameObject)Instantiate(clonePrefab);
    cloneObj.name = "Clone #" + cloneNum;
    MalekithIA clone = cloneObj.GetComponent<MalekithIA>();
    clone.SetParent(this);
    clone.SetSecondaryIA(GetCloneIAID());
    clone.copyParent = copyParent;
    clone.CopyInitialY(animController);
    clone.Start();
    System.Array.Resize(ref allClones, allClones.Length+1);
    allClones[allClones.Length-1] = clone;
  }

  private void RemoveClone(MalekithIA clone)
  {
    // The slot is nulled, not removed, so index-based slot mapping in StartTornado stays valid and
    // the array length still counts dead clones.
    for (int i = 0; i < allClones.Length; i++)
    {
      if (allClones[i] == clone)
      {
        allClones[i] = null;
        break;
      }
    }
  }

  private void SetParent(MalekithIA originalBoss)
  {
    parentBoss = originalBoss;
  }

  private bool AreClonesAlive()
  {
    foreach (MalekithIA clone in allClones)
      if (clone != null && !clone.IsDead())
        return true;
    return false;
  }

  private bool AllClonesAlive()
  {
    // Fails if fewer than amountOfClones were created, or if any slot is null or dead.
    if (allClones.Length < amountOfClones)
      return false;
    foreach (MalekithIA clone in allClones)
      if (clone == null || clone.IsDead())
        return false;
    return true;
  }

  IEnumerator StartTornado()
  {
    // Ring slots are the clones plus the boss. The boss takes a random slot and clones fill the
    // rest in order. With 3 clones and randomRealPos 1, the slots are clone0, boss, clone1,
    // clone2.
    int totalPos = allClones.Length+1;
    int randomRealPos = Random.Range(0,allClones.Length+1);
    GameObject tornadoCenter = new GameObject("Tornado");
    Quaternion tornadoOrigRotation = target.transform.rotation;
    for (int i = 0; i < allClones.Length+1; i++)
    {
      MalekithIA charToPos = (i == randomRealPos)? this : allClones[(i < randomRealPos)? i : i-1];
      if (charToPos != null)
      {
        charToPos.copyParent = true; // Has to be on the next frame to be copied
        // Integer division sets the spacing: 4 slots give 0, 90, 180 and 270 degrees, while 7 give
        // steps of 51 that leave the ring slightly uneven.
        charToPos.tornadoRotation = (360/totalPos)*i;
      }
    }

    float startTime = Time.time;
    mouseCam.DistanceCamIn(14.0f, 0.5f);

    // For the first 0.8 seconds the angles stay fixed while the ring follows the target at the
    // boss's initial height.
    while (startTime + 0.8f > Time.time)
    {
      tornadoCenter.transform.position = new Vector3(target.transform.position.x,
                                                     animController.GetInitialY(),
                                                     target.transform.position.z);
      for (int i = 0; i < allClones.Length+1; i++)
      {
        MalekithIA charToPos = (i == randomRealPos)? this : allClones[(i < randomRealPos)? i : i-1];
        if (charToPos != null)
        {
          tornadoCenter.transform.rotation = tornadoOrigRotation;
          tornadoCenter.transform.Rotate(new Vector3(0, charToPos.tornadoRotation, 0));
          // Each character sits separacionTornado units out from the centre, along the centre's
          // forward axis turned by its own angle.
          charToPos.transform.position = tornadoCenter.transform.position + tornadoCenter.transform.TransformDirection(new Vector3(0, 0, separacionTornado));
          charToPos.animController.FaceTarget(Movement.Towards, false);
        }
      }
      yield return 0;
    }

    startTime = Time.time;
    while (inTornado)
    {
      tornadoCenter.transform.position = new Vector3(target.transform.position.x,
                                                     animController.GetInitialY(),
                                                     target.transform.position.z);
      for (int i = 0; i < allClones.Length+1; i++)
      {
        MalekithIA charToPos = (i == randomRealPos)? this : allClones[(i < randomRealPos)? i : i-1];
        if (charToPos != null)
        {
          // Angular speed goes from tornadoSpeed.x to tornadoSpeed.y over tornadoDuration and is
          // scaled by deltaTime. Lerp clamps, so after the duration the speed stays at y.
          charToPos.tornadoRotation += Mathf.Lerp(tornadoSpeed.x, tornadoSpeed.y, (Time.time - startTime) / tornadoDuration) * Time.deltaTime;
          if (charToPos.tornadoRotation > 360)
            charToPos.tornadoRotation -= 360;
          tornadoCenter.transform.rotation = tornadoOrigRotation;
          tornadoCenter.transform.Rotate(new Vector3(0, charToPos.tornadoRotation, 0));
          charToPos.transform.position = tornadoCenter.transform.position + tornadoCenter.transform.TransformDirection(new Vector3(0, 0, separacionTornado));
          charToPos.animController.FaceTarget(Movement.Towards, false);
        }
      }

      // Runs once when time is up. The boss gets a pending TeleportRandom through forcedAction,
      // and clones are marked to die and forced into the same teleport.
      if (Time.time >= startTime+tornadoDuration && !finishedTornado)
      {
        finishedTornado = true;
        forcedAction = 9;
        for (int i = 0; i < allClones.Length; i++)
        {
          if (allClones[i] != null)
          {
            allClones[i].KillOnTp();
            allClones[i].DoAction(9, true);
          }
        }
      }

      
      yield return 0;
    }

    // Runs only after CreateClones has cleared inTornado; the helper object is destroyed so each
    // tornado makes a fresh one.
    mouseCam.DistanceCamIn(mouseCam.OrigDistance, 1.0f);
    Destroy(tornadoCenter);
  }

  private void FinishTP()
  {
    bInAction = false;
  }

  protected override void Fade(float speed)
  {
    // Ignores new fade requests while one is in progress.
    if (!IsFading())
      base.Fade(speed);
  }

  //---------------------  Misc method for animation -----------------------

  private void DestroyBridge()
  {
    puente.Play("rompepuente");
    StartCoroutine(QuitaColliderPuente());
  }

  IEnumerator QuitaColliderPuente()
  {
    // The collider stays on for quitaColliderEn seconds after the break animation starts, then the
    // visit switch is raised.
    yield return new WaitForSeconds(quitaColliderEn);
    puenteCollider.enabled = false;
    pData.Switchs.IncreaseUpTo(E_PSwitchs.GRAVEN_VISIT, 4);
  }

  /// <summary>
  /// Both height helpers also record the current height as the initial Y, which StartTornado and
  /// the clones copy.
  /// </summary>
  private void AlturaArriba()
  {
    animController.SetConditionState("onAir", true);
    animController.SetInitialY();
  }

  private void AlturaAbajo()
  {
    animController.SetConditionState("onAir", false);
    animController.SetInitialY();
  }

  private void AirAttackCD()
  {
    airAtkCd = Time.time + 10.0f;
  }

  IEnumerator airAttackTimer()
  {
    yield return new WaitForSeconds(airAttackWait);
    animController.SetConditionState("airattack", false);
  }

  private void AirAttackStarts()
  {
    StartCoroutine (airAttackTimer());
  }

  private void LaunchBeam()
  {
    // Decrements the count set by MultiBeam4 or MultiBeam8.
    animController.SetIntState("multibeam", animController.GetInt("multibeam")-1);
  }

  public void SetNewSearchSpot(TeleportPoint closePoint, TeleportPoint farPoint, Vector2 closeWaitRange,
                               Vector2 farWaitRange, bool startsClose, bool movesOnEnter)
  {
    // allTps is used as four slots: 0 and 1 hold the active close and far points, 2 and 3 hold
    // pending ones. Nothing happens unless the array is not four long or the active pair differs
    // from the new one.
    if (allTps.Length != 4 || allTps[0] != closePoint || allTps[1] != farPoint)
    {
      bool first = false;
      if (allTps == null || allTps.Length != 4 || allTps[0] == null || allTps[1] == null)
        first = true;

      if (allTps.Length != 4)
        allTps = new TeleportPoint[4];
      // New points are only staged; SearchDown moves them into the active slots.
      allTps[2] = closePoint;
      allTps[3] = farPoint;

      this.closeWaitRange = closeWaitRange;
      this.farWaitRange = farWaitRange;

      nextIsClose = startsClose;
      nextIsFar = !startsClose;

      // A pending GoDown timer is cancelled by name, which works because it is started with the
      // string form. canGoDown stays false until both active points exist.
      if (movesOnEnter || first)
      {
        animController.SetConditionState("forceDown", true);
        StopCoroutine("GoDown");
        animController.SetConditionState("canGoDown", (allTps[0] != null && allTps[1] != null));
      }
    }
  }

  IEnumerator GoDown()
  {
    // The wait range follows searchClose. Since SearchDown flips it after teleporting, the range
    // used matches the point just reached.
    yield return new WaitForSeconds((searchClose)? Random.Range(closeWaitRange.x, closeWaitRange.y) : Random.Range(farWaitRange.x, farWaitRange.y));
    animController.SetConditionState("waitDown", true);
  }


  private void SearchDown()
  {
    // Promotes staged points and clears the staging slots.
    if (allTps[2] != null || allTps[3] != null)
    {
      allTps[0] = allTps[2];
      allTps[1] = allTps[3];
      allTps[2] = null;
      allTps[3] = null;
    }

    animController.SetConditionState("forceDown", false);
    animController.SetConditionState("waitDown", false);

    // At most one of these applies once after a new spot. startsClose true sets searchClose false,
    // so the first descent goes to allTps[0].
    if (nextIsClose)
    {
      nextIsClose = false;
      searchClose = false;
      animController.SetConditionState("canGoDown", (allTps[0] != null && allTps[1] != null));
    }

    if (nextIsFar)
    {
      nextIsFar = false;
      searchClose = true;
      animController.SetConditionState("canGoDown", (allTps[0] != null && allTps[1] != null));
    }

    AlturaAbajo();
    // Example: searchClose false teleports to allTps[0]; it then flips to true, GoDown waits
    // within closeWaitRange, and the next descent goes to allTps[1].
    TeleportTo((searchClose)? allTps[1].transform.position : allTps[0].transform.position);
    transform.rotation = (searchClose)? allTps[1].transform.rotation : allTps[0].transform.rotation;
    if (allTps[0] != null && allTps[1] != null)
    {
      searchClose = !searchClose;
      StartCoroutine ("GoDown");
    }
  }

  private void StartSearch()
  {
    // Searching turns on only with a close point, when the next descent targets the far slot or no
    // far point exists.
    if (allTps[0] != null)
      if (searchClose || allTps[1] == null)
        searching = true;
  }

  private void StopSearch()
  {
    searching = false;
  }

  public void KillPlayer()
  {
    // A running search cutscene is skipped so the kill animation is not held up.
    if (searchCut.UsingItem)
      searchCut.Skip();
    animController.SetConditionState("kill", true);
  }

  private void DeathScreen()
  {
    lvlEnemies.DeathSlow(-0.5f);
  }

  private void RemovePlayerControl()
  {
    lvlEnemies.StopControl();
  }

  public override void EnvironmentDeath()
  {
    //Malek doesn't die like the rest of the enemies
  }

  private void ForceClones(int amount)
  {
    // Sets the clone count that CreateClones uses outside a tornado and forces index 11. Old
    // clones receive 0 so that they produce none.
    currentClones = amount;
    forcedAction = 11;
    animController.SetConditionState("forcetp", true);
  }

  private void ForceClones3()
  {
    ForceClones(3);
  }
  private void ForceClones5()
  {
    ForceClones(5);
  }
  private void ForceClones7()
  {
    ForceClones(7);
  }
  private void ForceTornado()
  {
    // Does not replace a forced action that is already pending.
    if (forcedAction < 0)
    {
      forcedAction = 12;
      animController.SetConditionState("forcetp", true);
    }
  }

  private void CreateClonesCondition()
  {
    // CreateClones reads these flags on its next pass.
    tpPlace = TeleportPlace.RandomPoint;
    createClones = true;
    inTornado = false;
  }

  private void TornadoCondition()
  {
    // createClones is also set, so starting a tornado rebuilds the clones at the health-based
    // count.
    finishedTornado = false;
    inTornado = true;
    createClones = true;
  }

  private void CheckForceTp()
  {
    if (animController.IsAnimCondition("forcetp"))
      Invulnerable();
  }

  private void SearchTalk()
  {
    searchCut.ActivateCutscene();
  }

  /// <summary>
  /// Start and end angular speed of the ring in degrees per second.
  /// </summary>
  public Vector2 tornadoSpeed;
  /// <summary>
  /// Fraction of health lost per extra clone; must be nonzero for the divisions that use it.
  /// </summary>
  public float hpToIncreaseClones = 0.135f;
  public float tornadoDuration = 10.0f;
  public float separacionTornado = 10.0f;
  public float airAttackWait = 4.0f;
  public float quitaColliderEn = 0.25f;

  public TeleportPoint baseTp;
  /// <summary>
  /// Teleport points for combat, also reused as the four search slots by SetNewSearchSpot.
  /// </summary>
  public TeleportPoint[] allTps;
  public GameObject clonePrefab;
  /// <summary>
  /// Health thresholds checked in order by GetCloneIAID; the first one above current health wins.
  /// </summary>
  public float[] cloneIAsHP;
  
  [HideInInspector]
  public float tornadoRotation; 

  public Animation puente;
  public Collider puenteCollider;
  public bool searcherMalekith;
  public InteractArea searchCut;
  public InteractArea onDeathCutscene;

  //Used to sync everything on this last search phase
  public bool searching;
  public PlayerInsider combatZone;
  Vector2 closeWaitRange;
  Vector2 farWaitRange;
  /// <summary>
  /// searchClose picks which active point SearchDown uses next; nextIsClose and nextIsFar apply the
  /// starting side once.
  /// </summary>
  bool searchClose = false;
  bool nextIsClose = true;
  bool nextIsFar = false;
  /// <summary>
  /// Makes the next CreateClones pass instakill this enemy.
  /// </summary>
  bool dieOnTp;

  bool createClones;
  int amountOfClones = 1;
  int currentClones = 3;
  /// <summary>
  /// -1 means no forced action; 9, 11 and 12 map to ActionTypes as DoAction uses them.
  /// </summary>
  int forcedAction = -1;

  /// <summary>
  /// Starts empty rather than null, so the foreach loops and the length checks work before any
  /// clones exist.
  /// </summary>
  MalekithIA[] allClones = new MalekithIA[0];
  MalekithIA parentBoss;

  /// <summary>
  /// While set on a non-boss, non-forced DoAction calls are refused; AddClone overwrites it with
  /// the tornado flag.
  /// </summary>
  bool copyParent = true;

  bool inTornado;
  bool finishedTornado;
  bool alreadyStarted;
  bool deathEffectStarted;

  float airAtkCd;
}
