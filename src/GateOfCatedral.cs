/*
 * Runs a timed gate event for the cathedral corridor. ActivateEvent raises the door, spawns a
 * clone of enemyGate and enables the wave trigger and seal cutscene. The event then waits for the
 * corridor camera interaction to end and runs an on-screen clock for eventDuration seconds. After
 * that it lowers the door, resets the wave and tears down through StopGate. FinishPreviousEvent
 * and InWave cut the event short by stopping the coroutine by name and snapping the door shut.
 */
using UnityEngine;
using System.Collections;

public class GateOfCatedral : MonoBehaviour
{
    public E_PSwitchs completedSwitch = E_PSwitchs.MAP_CATEDRAL;
    public int switchValue = 4;
    public EnemiesWave defenderGate;
    public Animation doorAnim;
    public GateIA enemyGate;
    public InteractArea sealFastText;
    public FollowCamera cameraSeal;
    /// <summary>
    /// Clone spawned by the latest event; it is never cleared, so later teardowns act on the same
    /// reference again.
    /// </summary>
    GateIA currGate = null;
    public AudioClip soundDoorAnim;
    public UISprite clockTimer;
    public GameObject clockGob;
    public InteractArea pasilloCamara;
    public float eventDuration = 30f;

    bool locked = false;
    bool init = false;
    /// <summary>
    /// True only while InWave runs, so StopGate keeps the battle theme instead of switching to the
    /// main theme.
    /// </summary>
    bool inWave = false;

    void Start()
    {
        // Once the persistent switch check against switchValue passes, the event can never be
        // activated again in this scene.
        if (PersistentData.FindPersistenData().Switchs.GreaterThan(completedSwitch, switchValue))
        {
            locked = true;
            Destroy(doorAnim.gameObject);
        }

        // Puts the seal cutscene, camera colliders and music into their idle state at scene start.
        StopGate();

        init = true;
    }

    void PlayAnim(bool sube)
    {
        PlayAnim(sube, true, 1f);
    }

    void PlayAnim(bool sube, bool playSound, float animSpeed)
    {
        if (doorAnim != null)
        {
            string animName = sube ? "cat-puerta-pasillo-sube" : "cat-puerta-pasillo-baja";

            // Callers pass 1000 to make the clip finish almost at once, e.g. when closing the door
            // instantly.
            doorAnim[animName].speed = animSpeed;
            doorAnim.clip = doorAnim[animName].clip;
            doorAnim.Play();

            if (playSound)
            {
                (doorAnim.GetComponent<AudioSource>()).PlayOneShot(soundDoorAnim, GameConfig.Instance.SfxVolume * GameConfig.Instance.SfxMusicVolumes);
            }
        }
    }

    public void ActivateEvent()
    {
        if (!locked)
        {
            PlayAnim(true);
            // Started by name so the StopCoroutine("EventCoro") calls elsewhere can stop it.
            StartCoroutine("EventCoro");
        }
    }

    public void FinishPreviousEvent()
    {
        if (currGate != null)
        {
            currGate.InstantDestroy();
        }
        StopCoroutine("EventCoro");

        clockGob.SetActive(false);
        PlayAnim(false, false, 1000f);
    }

    IEnumerator EventCoro()
    {
        MusicHandler.GetMusicHandler().SetBattleTheme();
        currGate = ((GameObject)Instantiate(enemyGate.gameObject, enemyGate.transform.position, enemyGate.transform.rotation)).GetComponent<GateIA>();
        currGate.gameObject.SetActive(true);
        defenderGate.triggerAllowed = true;
        defenderGate.ResetWave();
        sealFastText.canPlayCutscene = true;
        cameraSeal.SetColliders(true);

        // The countdown starts only after the corridor camera item is no longer in use.
        while (pasilloCamara.UsingItem)
        {
            yield return 0;
        }

        clockTimer.fillAmount = 0;
        clockGob.SetActive(true);
        var startTime = Time.time;
        while (Time.time < (startTime + eventDuration))
        {
            yield return 0;
            // Fill is set after each yield, e.g. 15 s into a 30 s event gives 0.5.
            clockTimer.fillAmount = (Time.time - startTime ) / eventDuration;
        }
        clockGob.SetActive(false);

        PlayAnim(false);

        defenderGate.triggerAllowed = false;
        defenderGate.ResetWave();
        defenderGate.bStarted = true;

        StopGate();
    }

    public void StopGate()
    {
        if (currGate != null)
        {
            currGate.SendMessage("InstantDespawn");
        }
        sealFastText.canPlayCutscene = false;
        cameraSeal.SetColliders(false);
        cameraSeal.ForceExit();
        if (!inWave)
        {
            MusicHandler.GetMusicHandler().SetMainTheme();
        }
    }

    public void InWave()
    {
        inWave = true;

        StopCoroutine("EventCoro");

        clockGob.SetActive(false);
        // Silent, near-instant close, so the door is already down when the wave starts.
        PlayAnim(false, false, 1000f);

        defenderGate.triggerAllowed = false;
        defenderGate.ResetWave();
        defenderGate.bStarted = true;

        StopGate();

        inWave = false;
    }
}
