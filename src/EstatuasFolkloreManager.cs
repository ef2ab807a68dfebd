/*
 * Drives the statue and seal sequence from a persistent switch. At Start it applies the current
 * value instantly, hiding seals and removing statues already dealt with; FadeSeals applies the
 * same value with fades. EstatuaDestruida raises the switch and starts the door cutscene.
 * WaitEvents waits for that cutscene before activating the waves and linked objects. StopThis then
 * disables the manager and records the cutscene as seen once the switch is past 3.
 */
using UnityEngine;
using System.Collections;

public class EstatuasFolkloreManager : MonoBehaviour {

    public EnemiesWave[] oleadas;
    public GameObject[] activateWithWaves;
    public ParticleSystem smokeStatue;
    public MaterialFader[] sealsFade;
    public InteractArea showDoor;
	public GameObject statue;

	public E_PSwitchs statuesSwitch = E_PSwitchs.FOLKLORE_ENTRANCESTATUES;
	public int thisLevelStatueValue = 2;
	public E_PSwitchs cutSeen = E_PSwitchs.FOLKLORE_SEALDOOR;
	public int cutSeenValue = 1;
	public float fadeSpeed = -2.5f;

	private PersistentSwitchs switchs;
	/// <summary>
	/// Cleared when Start replays the door cutscene for a finished sequence, so ActivaOleadas skips
	/// the waves but still runs StopThis.
	/// </summary>
	private bool activatesWave = true;
	
	void Start() {
		switchs = PersistentData.FindPersistenData().Switchs;
		CheckSwitchs(true);
    }

	void CheckSwitchs (bool instant) {
		// Branches are tried in order: LesserThan 0, GreaterThan 3, then exact values 1 and 2. Any
		// other value changes nothing here.
		if(switchs.LesserThan(statuesSwitch, 0)) {
			// Nothing
		} else if(switchs.GreaterThan(statuesSwitch, 3)) {
			if (instant) {
				if (smokeStatue != null) {
					smokeStatue.gameObject.SetActive(false);
				}
				if (statue != null) {
					Destroy(statue);
				}
				// Once the cutscene switch is reached the whole manager is turned off; otherwise
				// the door cutscene replays without activating waves.
				if (switchs.GreaterThan(cutSeen, cutSeenValue)) {
					gameObject.SetActive(false);
				} else if (showDoor != null) {
					activatesWave = false;
					showDoor.ActivateCutscene();
				}
			} else {
				// The delayed path fades every seal that is still active.
				for (int i=0;i<sealsFade.Length;i++) {
					if (sealsFade[i].gameObject.activeSelf) {
						FadeSeal(i, fadeSpeed);
					}
				}
			}
		} else if (switchs.EqualValue(statuesSwitch, 1)) {
			if (instant) {
				if (sealsFade.Length > 0) {
					sealsFade[0].gameObject.SetActive(false);
				}
				// The statue is destroyed only if this level's statue is the one the switch
				// records.
				if (statue != null && thisLevelStatueValue == 1) {
					if (smokeStatue != null) {
						smokeStatue.gameObject.SetActive(false);
					}
					Destroy(statue);
				}
			} else {
				FadeSeal(0, fadeSpeed);
			}
		} else 	if (switchs.EqualValue(statuesSwitch, 2)) {
			if (instant) {
				if (sealsFade.Length > 1) {
					sealsFade[1].gameObject.SetActive(false);
				}
				if (statue != null && thisLevelStatueValue == 2) {
					if (smokeStatue != null) {
						smokeStatue.gameObject.SetActive(false);
					}
					Destroy(statue);
				}
			} else {
				FadeSeal(1, fadeSpeed);
			}
		} 
    }

    private void EstatuaDestruida()
    {
        // The switch goes to 3 once GreaterThan reports it past 1, and otherwise to this level's
        // statue value. Smoke emission then stops, and the door cutscene starts.
        if (switchs.GreaterThan(statuesSwitch, 1)) {
            switchs.IncreaseUpTo(statuesSwitch, 3);
        }
        else { 
            switchs.IncreaseUpTo(statuesSwitch, thisLevelStatueValue);
        }

        if (smokeStatue != null)
        {
            smokeStatue.enableEmission = false;
        }
        if (showDoor != null)
        {
            showDoor.ActivateCutscene();
        }
    }

    IEnumerator WaitEvents()
    {
        if (showDoor != null)
        {
            while (showDoor.UsingItem) yield return 0;
        }
            ActivaOleadas();
    }

	void ActivaOleadas () {
		if (activatesWave) {
			// Entries in oleadas are used without a null check, while null entries in
			// activateWithWaves are skipped.
			foreach (EnemiesWave go in oleadas)
				go.gameObject.SetActive(true);
			foreach (GameObject go in activateWithWaves)
				if (go != null)
					go.SetActive(true);
		}
		StartCoroutine(StopThis());
	}

	IEnumerator StopThis () {
		// Waits at least one frame, then until the door is no longer in use.
		do {
			yield return 0;
		} while (showDoor.UsingItem);

		if (switchs.GreaterThan(statuesSwitch, 3)) {
			switchs.IncreaseUpTo(cutSeen, cutSeenValue);
			gameObject.SetActive(false);
		}
	}

	void FadeSeals () {
		CheckSwitchs(false);
	}

	void FadeSeal (int sealNum, float speed) {
		// Out-of-range seal numbers are ignored.
		if (sealsFade.Length > sealNum) {
			sealsFade[sealNum].Fade(speed);
			StartCoroutine(RemoveSeal(sealNum));
		}
	}

	IEnumerator RemoveSeal (int sealNum) {
		do {
			yield return 0;
		} while (sealsFade[sealNum].IsFading());

		do {
			yield return 0;
		} while (showDoor.UsingItem);

		if (sealNum != 2) {
			sealsFade[sealNum].gameObject.SetActive(false);
		}
	}
}
