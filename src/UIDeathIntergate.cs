/*
 * Runs the death screen: the buttons are hidden on wake, time is stopped if the player died by
 * damage, and a fade to black plays before the buttons are shown.
 */
using UnityEngine;
using System.Collections;

public class UIDeathIntergate : MonoBehaviour
{
    public GameObject[] buttons;

    private PersistentData pData;
    private LevelEnemies lvlEnemies;

    private bool buttonsOn;
    //fadeWait is the time before check point screen appears
    public float fadeWait = 1f;
    //lerpDuration is time of fade 
    private float lerpDuration = 2f;
    
    private bool deathByDamage = true;

    private void Awake()
    {
        pData = PersistentData.FindPersistenData();
        lvlEnemies = LevelEnemies.GetLevelEnemies();

        foreach (GameObject button in buttons)
        {
            button.SetActive(false);
        }

        // Read in Awake so that Start already has it when deciding on TimeStop.
        deathByDamage = lvlEnemies.PlayerGObj.GetComponent<CharacterAttributes>().DeathByDamage;
    }

    private void Start()
    {
        if (deathByDamage)
            gameObject.AddComponent<TimeStop>();

        StartCoroutine(fadeCoro());
    }

    private IEnumerator fadeCoro()
    {

        // A negative fadeWait skips the fade, so the buttons appear at once.
        if (fadeWait >= 0f) yield return StartCoroutine(lvlEnemies.Fade(lerpDuration, fadeWait, Color.black));

        foreach (GameObject button in buttons)
        {
            button.SetActive(true);
        }
    }
}
