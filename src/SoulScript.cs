/*
 * Moves a soul orb dropped in play towards the player and pays its rewards when it arrives. After
 * Awake it drifts along initVel for a random 0.5–1.5 seconds, losing 5% of that speed each frame.
 * It then lerps towards the player's hand bone plus a small random offset. SoulReached runs on
 * trigger contact or when the lerp finishes, whichever comes first. It pays health, ki, zeon,
 * experience and gold to a living player, then stops the glow and destroys or hides the object one
 * second later. SetUp turns the glow back on for an orb that is reused.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class SoulScript : MonoBehaviour
{
    public float lerpSpeed = 1f;
    public Vector3 initVel = Vector3.zero;

    public float healthRecover = 0f;
    public float doubleHealthRecover = 0f;
    public float kiRecover = 0f;
    public float zeonRecover = 0f;
    public float expGain = 0f;
    public int goldGain = 0;
    public AudioClip soulSound;
    public GameObject pickUpEff;

    protected float waitTime;
    protected float currLerp;
    protected GameObject playerGobj;
    protected PlayerAttributes playerStatus;
    private LevelEnemies lvlEnemies;
    private float randX;
    private float randY;
    private float randZ;
    private bool reached;

    // Si está a false no se destruye, sino que se desactiva el objeto
    // para poder reaparecer tras otra muerte
    public bool bDestroy = true;

    void Awake()
    {
        lvlEnemies = LevelEnemies.GetLevelEnemies();
        // Random.value is in 0 to 1, so the drift lasts between 0.5 and 1.5 seconds.
        waitTime = UnityEngine.Random.value + 0.5f;
        currLerp = 0.0f;
        transform.eulerAngles = new Vector3(270f, 0.0f, 0.0f);

        // A per-orb offset around the hand bone, so that several orbs do not end at exactly the
        // same point.
        randX = UnityEngine.Random.Range(-0.1f, 0.1f);
        randY = UnityEngine.Random.Range(-0.2f, 0.2f);
        randZ = UnityEngine.Random.Range(-0.1f, 0.1f);
    }

    public void SetUp()
    {
        // Turns emission back on, which SoulReached switches off, so an orb kept with bDestroy
        // false can glow again.
        playerStatus = lvlEnemies.PlayerGObj.GetComponent<PlayerAttributes>();
        GetComponent<ParticleSystem>().enableEmission = true;// se activa el brillo de las esferas
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.tag != "Player")
            return;

        SoulReached();
    }

    public void SoulReached()
    {
        // An orb pays once, whichever of the trigger and Update reaches it first.
        if (reached) return;
        // Set before any reward is given, so a trigger arriving in the same frame as Update cannot
        // pay twice.
        reached = true;
        playerStatus = lvlEnemies.PlayerGObj.GetComponent<PlayerAttributes>();
        // A dead player gets no rewards, but the effect, the glow shutdown and the turn-off below
        // still happen.
        if (!playerStatus.IsDead)
        {
            // Ejecuta el sonido del alma
            if (soulSound != null)
                playerStatus.PlaySound(soulSound, GameConfig.Instance.SfxVolume * GameConfig.Instance.SfxMusicVolumes, 1f);

            // Comprueba si hay que recuperar salud
            PersistentData pDatos = PersistentData.FindPersistenData();
            // Health, ki and zeon are scaled by the difficulty table, while experience and gold
            // use gear multipliers instead.
            if (healthRecover > 0f)
            {
                // The modifier table is indexed from difficulty level 1; the field keeps its
                // unscaled value.
                float health = healthRecover * DifficultyIndexes.SoulRecoveryModifier[(int)PersistentData.dificultyLevel - 1];
                playerStatus.AddHealth(health);
            }
            if (doubleHealthRecover > 0f)
            {
                float doubleHealth = doubleHealthRecover * DifficultyIndexes.SoulRecoveryModifier[(int)PersistentData.dificultyLevel - 1];
                // Both characters are healed; the flag is true only for the one that collected the
                // orb, since the bearer gets isTheBearer and the other character gets its
                // negation.
                lvlEnemies.GetBearer().GetComponent<PlayerAttributes>().AddHealth(doubleHealth, playerStatus.isTheBearer);
                lvlEnemies.GetErgo().GetComponent<PlayerAttributes>().AddHealth(doubleHealth, !playerStatus.isTheBearer);
            }

            // Comprueba si hay Ki que recuperar
            if (kiRecover > 0f)
            {
                float ki = kiRecover * DifficultyIndexes.SoulRecoveryModifier[(int)PersistentData.dificultyLevel - 1];
                playerStatus.AddKi(ki);
            }

            // Comprueba si hay Zeon que recuperar
            if (zeonRecover > 0f)
            {
                float zeon = zeonRecover * DifficultyIndexes.SoulRecoveryModifier[(int)PersistentData.dificultyLevel - 1];
                playerStatus.AddZeon(zeon);
            }

            // Comprueba si hay experiencia que ganar
            if (expGain > 0f)
            {
                // Scaled by the equipped gear's experience multiplier, 1.1 for each relevant flag,
                // before it is shown and added.
                float gain = expGain * pDatos.getGearsMult(MultType.Exp, pDatos.usingBearer);
                lvlEnemies.ShowExp(gain);
                pDatos.Exp(gain);
            }

            // Comprueba si hay Oro que ganar
            if (goldGain > 0)
            {
                TextManager.FindTextManager().PickUpSouls();
                // The pickup multiplier and the combo multiplier are added, and 1 is subtracted so
                // that both neutral values give 1: goldGain 10 with 1.2 and 1.5 gives 10 × 1.7 =
                // 17, truncated to an int.
                pDatos.coins += (int)(goldGain * (pDatos.getGearsMult(MultType.PickUp, pDatos.usingBearer) + lvlEnemies.GetComboMult() - 1f));
            }
        }

        // Comprueba si hay efecto visual
        if (pickUpEff)
        {
            // Spawned 1.5 units closer on z than the orb, using the effect prefab's own rotation.
            Instantiate(pickUpEff, new Vector3(transform.position.x, transform.position.y, transform.position.z - 1.5f), pickUpEff.transform.rotation);
        }

        GetComponent<ParticleSystem>().enableEmission = false;
        // One second lets the orb's particles already emitted fade before the object goes away.
        TurnOffIn(1f);
    }

    #region Funciones auxiliares

    private void TurnOffIn(float waitTime)
    {
        StartCoroutine(TurnOffCoro(waitTime));
    }

    private IEnumerator TurnOffCoro(float waitTime)
    {
        yield return new
            WaitForSeconds(waitTime);
        // bDestroy false keeps the object for reuse and only deactivates it.
        if (bDestroy)
        {
            Destroy(gameObject);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    #endregion


    void Update()
    {
        if (waitTime > 0.0f)
        {
            waitTime -= Time.deltaTime;

            // Moves by initVel each frame, not per second, and the 0.95 decay below slows the
            // drift frame by frame.
            transform.position += initVel;

            initVel *= 0.95f;
        }
        else
        {
            // currLerp grows by deltaTime × lerpSpeed, so with lerpSpeed 1 it reaches 1 after
            // about one second. Because each step lerps from the current position, the orb speeds
            // up as it nears the target.
            currLerp += Time.deltaTime * lerpSpeed;

            Vector3 goTo = lvlEnemies.PlayerGObj.GetComponent<PlayerAttributes>().handBone.position +
                new Vector3(randX, randY, randZ);

            transform.position = Vector3.Lerp(transform.position, goTo, currLerp);

            float dist = (transform.position - goTo).sqrMagnitude;
            // Arrival is forced once currLerp reaches 1, because the lerp then places the orb
            // exactly on the target; an exact hit is also caught by the zero distance check.
            if (currLerp >= 1.0f || dist <= 0.0f)
            {
                if (!reached)
                    SoulReached();
            }

        }
    }  // update

} // SoulScript
