/*
 * Switches the player between the bearer and ergo forms on a key press, with a cooldown, and keeps
 * the post effects in step with the form. Update starts a switch only when the key goes down, the
 * cooldown has passed, the player has control and the game is not paused. It then freezes enemies
 * and control and runs ChangePlayer. ChangePlayer fades, swaps the form, moves the player to a
 * random spawn for that form, gives the same index to each MalachiIA, fades back and restores
 * control.
 */
using UnityEngine;
using System.Collections;

public class SpecialTransformation : MonoBehaviour {
    public Transform[] bearerPos, ergoPos;
    public MalachiIA[] notifyChange;
    public PP_SobelEdge sobelEdge;
    public PP_Vignette vignette;
    public float cooldown = 15;
    public Animation cooldownVisual;
    public float fadeDuration = 1;
    public GameObject beamFinisher;

    private PersistentData pData;
    private LevelEnemies lvlEnemies;
    private MouseCamera cam;
    /// <summary>
    /// Starting far in the past lets the first press pass the cooldown check: at time 0 with
    /// cooldown 15, 0 &gt; -985.
    /// </summary>
    private float lastTransformation = -1000;

    private void Start(){
        pData = PersistentData.FindPersistenData();
        lvlEnemies = LevelEnemies.GetLevelEnemies();
        lvlEnemies.BlockTransformation();
        cam = MouseCamera.GetMouseCamera();
    }

    private void Update(){
    	if (pData.GetKey("transformation", PressStyle.DOWN) && Time.time > lastTransformation + cooldown && lvlEnemies.playerHasControl && !lvlEnemies.IsPaused){
            lastTransformation = Time.time;
            // Stopping before playing restarts the cooldown animation from the start even if it is
            // still running.
            cooldownVisual.Stop();
            cooldownVisual.Play();
            lvlEnemies.PauseEnemies();
            lvlEnemies.StopControl();
            lvlEnemies.DisablePause();
            StartCoroutine(ChangePlayer());
        }
    }

    private IEnumerator ChangePlayer(){
        beamFinisher.SetActive(true);

        yield return StartCoroutine(lvlEnemies.MalachiArtisticFade(fadeDuration, pData.usingBearer));

        if (pData.usingBearer){
            lvlEnemies.ForceErgo();
        }
        else{
            lvlEnemies.ForceBearer();
        }

        // These read usingBearer after the Force call, so the edge and vignette effects follow
        // whatever value it holds then.
        sobelEdge.enabled = !pData.usingBearer;
        vignette.enabled = !pData.usingBearer;


        cam.BackCamOnce();

        int randomPos = Random.Range(0, pData.usingBearer ? bearerPos.Length : ergoPos.Length);
        
        foreach (MalachiIA target in notifyChange){
            target.tpPos = randomPos;

            if(pData.usingBearer){
                target.ForceBearer();
            } else {
                target.ForceErgo();
            }
        }

        lvlEnemies.PlayerGObj.transform.position = (pData.usingBearer ? bearerPos : ergoPos)[randomPos].position;
        lvlEnemies.PlayerGObj.transform.rotation = (pData.usingBearer ? bearerPos : ergoPos)[randomPos].rotation;

        // The teleport sits between the first fade and this second one with a negated duration.
        yield return StartCoroutine(lvlEnemies.MalachiArtisticFade(-fadeDuration, pData.usingBearer));

        beamFinisher.SetActive(false);

        lvlEnemies.ReanimeEnemies();
        lvlEnemies.RestoreControl();
    }

    public void TransformationOn(){
        cooldownVisual.gameObject.SetActive(true);
        // Only the first listed MalachiIA is asked to reload its bar, so the array needs at least
        // one entry.
        notifyChange[0].ReloadBar();
    }

    public void TransformationOff(){
        cooldownVisual.gameObject.SetActive(false);
    }

    public void InstantErgoScene(){
        SetScene(false);
    }

    public void InstantBearerScene(){
        SetScene(true);
    }

    public void InstantCurrentScene(){
        foreach (MalachiIA target in notifyChange){
            target.HideIfNotActive();
        }

        SetScene(pData.usingBearer);
    }

    private void SetScene(bool bearerScene){
        sobelEdge.enabled = !bearerScene;
        vignette.enabled = !bearerScene;

        // The tiny duration applies the fade almost at once instead of over fadeDuration.
        StartCoroutine(lvlEnemies.MalachiArtisticFade(0.0001f, bearerScene));
    }

    private IEnumerator RestoreMalachi(){
        yield return StartCoroutine(lvlEnemies.MalachiArtisticFade(fadeDuration, pData.usingBearer));

        sobelEdge.enabled = !pData.usingBearer;
        vignette.enabled = !pData.usingBearer;

        foreach (MalachiIA target in notifyChange){
            target.HideIfNotActive();
        }

        yield return StartCoroutine(lvlEnemies.MalachiArtisticFade(-fadeDuration, pData.usingBearer));
    }
}
