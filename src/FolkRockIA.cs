/*
 * Drives a staged boss that only idles and teleports; its hurt handlers and turning are empty, and
 * its health is set from a numbered state. The state is kept in step with the saved switch
 * rockSwitch. Platforms come on at state 1, the first half of the rays at 2 and the second half at
 * 3, and the boss ends at 4. Start restores the saved state and Activate opens the fight.
 * DestroyShield breaks a shield and plays a cutscene, and the next SetState call removes that
 * broken shield's object. TeleportPlayer moves the player to a random safe point and turns the
 * death zones back on a frame later.
 */
using UnityEngine;
using System;
using System.Collections;

public class FolkRockIA : IA
{
    #region Variables
    /// <summary>
    /// Values are cast from the int given to DoAction, so the declared order fixes which number
    /// selects which move.
    /// </summary>
    enum ActionTypes { Idle, TeleportRandom, TeleportFarest, TeleportNearest }
    /// <summary>
    /// Order matters here. CheckCondition switches on the int value, and _IsCommand matches a
    /// command string against these names, so renaming or reordering changes which check a caller
    /// reaches.
    /// </summary>
    enum ConditionTypes
    {
        Distancia0, Distancia1, Distancia2, Distancia3, EnemyClose, PocaVida,
        PlayerHardHurt, EnemyInDist0, EnemyInDist1, EnemyInDist2, EnemyInDist3
    }
    public GameObject targetMsg;    //! Target to receive messages.
    public string onDeathMsg = "StopGate";

    public GameObject[] platforms; //! Platforms that should be activated.
    public GameObject[] rays;      //! Rays that should be activated.
    public FractureTrigger[] shields;

    public Transform[] playerRandomTpPos; //! Possible post-cutscene player tp positions.

    public AudioClip fadeSound;

    public E_PSwitchs rockSwitch = E_PSwitchs.FOLKLORE_ROCK;

    //! Cutscenes.
    public InteractArea initCut;
    public InteractArea onDestroyCut;
    public InteractArea lastCut;

    public GameObject closedZone;

    public ParticleSystem smoke;

    public GameObject[] deathZones;
    protected bool deathStarted = false;
    #endregion

    #region Methods
	
	/// <summary>
	/// Refuses any action unless the animator is in the idle state and no action is running,
	/// returning false so the caller knows nothing started. Teleports only choose a target kind in
	/// tpPlace and fire the teleport animation condition; unknown numbers also return false.
	/// </summary>
	public override bool DoAction(int iAction)
	{
        fSleepTime = 0.0f;
        if (!animController.isInState("Base Layer.idle") || bInAction)
            return false;
		animController.SetMovementDirection(Movement.Towards);
        switch ((ActionTypes)iAction)
        { 
            case ActionTypes.Idle:
                StopMovement();
                fDirection = 0.0f;
                return true;
            case ActionTypes.TeleportRandom:
                    tpPlace = TeleportPlace.RandomPoint;
                    ActivateAnimCondition("teleport");
                    return true;
            case ActionTypes.TeleportNearest:
                    tpPlace = TeleportPlace.NearestPoint;
                    ActivateAnimCondition("teleport");
                    return true;
            case ActionTypes.TeleportFarest:
                    tpPlace = TeleportPlace.FarestPoint;
                    ActivateAnimCondition("teleport");
                return true;
        }
        return false;
	}
	
	/// <summary>
	/// Every check is false while an action runs. The distance cases read distances[0] to
	/// distances[3], so that array needs at least four entries. PocaVida is true below half health,
	/// e.g. a clamped health of 0.49.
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
            case ConditionTypes.PocaVida:
                return enemyAttributes.Clamped01Health < 0.5f;
            case ConditionTypes.EnemyClose:
                return lvlEnemies.CheckOtherClose(gameObject);
            case ConditionTypes.PlayerHardHurt:
                return lvlEnemies.playerHardHurt();
            case ConditionTypes.EnemyInDist0:
                return EnemyInDistance(distances[0]);
            case ConditionTypes.EnemyInDist1:
                return EnemyInDistance(distances[1]);
            case ConditionTypes.EnemyInDist2:
                return EnemyInDistance(distances[2]);
            case ConditionTypes.EnemyInDist3:
                return EnemyInDistance(distances[3]);
        }
        return false;
	}
	
	/// <summary>
	/// Evaluates the condition whose enum name equals sCommand exactly. Any other string gives
	/// false, and useOnPressAndRelease is not used.
	/// </summary>
	protected override bool _IsCommand(string sCommand, bool useOnPressAndRelease)
	{
		foreach (var value in Enum.GetValues(typeof(ConditionTypes)))
		{
			if (value.ToString() == sCommand)
			{
				return CheckCondition((int)value);
			}
		}
        return false;
	}

    public override void StopMovement()  
    {
        
    }
	
	public override void Start()
	{
		// Nothing is set up in the loading scene, so rayRotations and cam stay unset there.
		if (Application.loadedLevelName == "Loading")
            return;

        // Rotation init
        rayRotations = new float[rays.Length];
        for (var r = 0; r < rays.Length; r++)
            rayRotations[r] = rays[r].transform.eulerAngles.y;

        // Camera init
        cam = Camera.main.GetComponent<MouseCamera>();

        // Standard init
        base.Start();

        // Set state
        if (pData.Switchs.LesserThan(rockSwitch, 3))
        {
            if (pData.Switchs.GreaterThan(rockSwitch, 1))
            {
                var curSwitch = pData.Switchs.GetValue(rockSwitch);

                if (curSwitch == 1)
                {
                    Activate();
                }
                else
                {
                    SetState(curSwitch);
                    Activate();
                }
            }
        }
	}
	
	/// <summary>
	/// Locks the boss out of actions and control, stops the named hurt coroutines, makes it
	/// invulnerable and takes it out of enemy collisions. OnDeath here only waits one frame.
	/// </summary>
	protected override void StartDead()
	{
		base.StartDead();
        deathStarted = true;
        trailoff();
        bInAction = true;
        CanControl = false;
        StopCoroutine("Action_LauncherHurt");
        StopCoroutine("Action_HarAirHurt");
        SetInvulnerable(true);
        CollideWithEnemies = false;

        StartCoroutine(OnDeath());
    }
	
	/// <summary>
	/// HardHurt, MinorHurt and LauncherHurt do nothing, so hits play no hurt reaction on this boss.
	/// </summary>
	protected override void HardHurt()
	{
	}
	
	protected override void MinorHurt()
	{
	}
	
	protected override void LauncherHurt()
	{
	}
	
	public override IEnumerator OnDeath()
	{
        yield return null;
	}

    protected override void OnHit()
    {
        base.OnHit();
        // Clears the teleport target chosen in DoAction, after the base hit handling has run.
        tpPlace = TeleportPlace.None;
    }

    protected override void TeleportToPlace()
    {
        base.TeleportToPlace();
        // Keeps the animator's alternative reference point on the boss's new position after each
        // teleport.
        animController.alternativeRefPoint.position = transform.position;
    }

    protected override void Reencararse(DamageInfo dmgInfo)
    {

    }
    #endregion

    /// <summary>
    /// The opening cutscene only plays below state 2, so restoring a later saved state skips it.
    /// </summary>
    public void Activate()
    {
        enemyAttributes.isBoss = true;

        PlayFadeSound();
        MusicHandler.GetMusicHandler().SetBattleTheme();
        LevelEnemies.GetLevelEnemies().TurnLight(true);
        if (state < 2)
            initCut.ActivateCutscene();

        smoke.enableEmission = false;
    }

    public void SetState1()
    {
        SetState(1);
    }

    /// <summary>
    /// Advances one stage, so a call from state 3 reaches 4 and ends the boss.
    /// </summary>
    public void IncreaseState()
    {
        SetState(state + 1);
    }

    //! This is used to cautously destroy shields.
    int lastDestroyed = -1;

    /// <summary>
    /// Current stage from 0 to 4. SetState only compares thresholds, so the value may jump, e.g.
    /// from 0 straight to 3.
    /// </summary>
    int state = 0;

    //! Set a new state.
    void SetState(int newState)
    {
        if (lastDestroyed > -1 && shields[lastDestroyed] != null)
            Destroy(shields[lastDestroyed].gameObject);

        if (state < 1 && newState >= 1)
            ActivatePlatforms();
        
        // Ray angles are reset before the second half turns on, so every ray enters stage 3 at its
        // recorded yaw.
        if (state < 3 && newState >= 3)
            ResetRaysRotation();

        if (state < 2 && newState >= 2)
            ActivateRays(true);

        if (state < 3 && newState >= 3)
            ActivateRays(false);

        enemyAttributes.SetHP(Mathf.Min(4 - newState, 3));

        state = newState;
        pData.Switchs.IncreaseUpTo(rockSwitch, state);

        // Death
        if (state >= 4)
        {
            DeactivatePlatforms();
            DeactivateRays();
            // Soul dropping runs as a coroutine on enemyAttributes, so it keeps going after this
            // component is destroyed on the next line.
            enemyAttributes.StartCoroutine(enemyAttributes.DroppingSouls());
            Destroy(this);
        }
    }

    //! Play fading sound.
    public float soundWait = 0.8f;
    void PlayFadeSound()
    {
        StartCoroutine(PlaySoundIn(soundWait));
    }
    IEnumerator PlaySoundIn(float wait)
    {
        yield return new WaitForSeconds(wait);
        // Volume is the product of the two config settings, and an AudioSource is required on this
        // object.
        GetComponent<AudioSource>().PlayOneShot(fadeSound, GameConfig.Instance.SfxVolume * GameConfig.Instance.SfxMusicVolumes);
    }

    //! Platforms
    void ActivatePlatforms()
    {
        foreach (var p in platforms)
            p.SetActive(true);
    }

    void DeactivatePlatforms()
    {
        foreach (var p in platforms)
            p.SetActive(false);

        // The chained assignment sets both the Ergo's and the Bearer's transform parent to null.
        lvlEnemies.GetErgo().transform.parent = lvlEnemies.GetBearer().transform.parent = null;
    }

    //! Rays
    void ActivateRays(bool firstHalf)
    {
        // Splits the rays by integer division. With 5 rays, the first half is indices 0 and 1 and
        // the second half is 2 to 4.
        int firstRay = firstHalf ? 0 : rays.Length / 2;
        for (int r = firstRay; r < (firstHalf ? rays.Length / 2 : rays.Length); r++)
            rays[r].SetActive(true);
    }

    void DeactivateRays()
    {
        for (var r = 0; r < rays.Length; r++)
            rays[r].SetActive(false);
    }

    float[] rayRotations;
    void ResetRaysRotation()
    {
        // Loops over rayRotations, which Start fills, so it assumes the rays array keeps the
        // length it had then.
        for (var r = 0; r < rayRotations.Length; r++)
        {
            var angles = rays[r].transform.eulerAngles;
            angles.y = rayRotations[r];
            rays[r].transform.eulerAngles = angles;
        }
    }

    //! Destroy shields
    void DestroyShield0()
    {
        DestroyShield(0);
    }

    void DestroyShield1()
    {
        DestroyShield(1);
    }

    void DestroyShield2()
    {
        DestroyShield(2);
    }

    /// <summary>
    /// Turns off the death zones, which TeleportPlayer later turns back on, before breaking the
    /// shield. Below state 3 the regular shield cutscene plays. From state 3 on, the last cutscene
    /// plays, the music returns to the main theme and the level light goes off.
    /// </summary>
    void DestroyShield(int shieldNum)
    {
        foreach (var g in deathZones)
            if (g != null)
                g.SetActive(false);

        shields[shieldNum].BreakIt();
        lastDestroyed = shieldNum;
        PlayFadeSound();
        LevelEnemies.GetLevelEnemies().PauseAndRestore();

        if (state < 3)
            onDestroyCut.ActivateCutscene();
        else
        {
            lastCut.ActivateCutscene();
            MusicHandler.GetMusicHandler().SetMainTheme();
            LevelEnemies.GetLevelEnemies().TurnLight(false);
        }
    }

    // This is to send the player to a safe place during the cutscenes.
    void TeleportPlayer()
    {
        // Random.Range with ints excludes the upper bound, so any entry can be picked; the array
        // must not be empty.
        var tpPos = playerRandomTpPos[UnityEngine.Random.Range(0, playerRandomTpPos.Length)];
        lvlEnemies.PlayerGObj.transform.position = tpPos.position;
        lvlEnemies.PlayerGObj.transform.rotation = tpPos.rotation;
        cam.BackCamOnce();

        // It's not safe to enable death zones under the platform at this exact moment.
        StartCoroutine(ReactivateDeathZones());
    }

    IEnumerator ReactivateDeathZones()
    {
        // Waits one frame before re-enabling the death zones.
        yield return 0;
        foreach (var g in deathZones)
        if (g != null)
            g.SetActive(true);
    }

    /// <summary>
    /// Camera controller from the main camera, fetched in Start and used by TeleportPlayer.
    /// </summary>
    MouseCamera cam;
}
