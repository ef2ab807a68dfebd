/*
 * Runs the first red lady encounter in the starting city. Once its persistent switch is set, the
 * red lady is removed at Start. Otherwise RedLadyFirstTalk starts the tutorial wave, sets her
 * animator flag and reveals the fight tutorials one by one. When the tutorial wave ends, a talk
 * box appears after postCombatWait seconds.
 */
using System.Collections;
using UnityEngine;

public class CiudadInicialManager : MonoBehaviour
{
	public EnemiesWave firstWave;
	public AnimatorSetBool redLady;
	public GameObject firstTutorial;
	public GameObject[] fightTutorials;
	public float[] fightWaits;
	public GameObject talkBoxPostCombat;
	public float postCombatWait = 1f;
	public E_PSwitchs firstLadyTalk = E_PSwitchs.CITY_FIRSTREDLADY;

	private void Start()
	{
		if (PersistentData.FindPersistenData().Switchs.IsActive(firstLadyTalk))
		{
			UnityEngine.Object.Destroy(redLady.gameObject);
		}
	}

	private void RedLadyFirstTalk()
	{
		firstWave.InitEnemiesWave();
		redLady.SetBool();
		StartCoroutine(fightTutorialTexts());
	}

	private IEnumerator fightTutorialTexts()
	{
		// Waits add up: with fightWaits {2, 3}, the second tutorial shows 5 seconds after the
		// talk. fightTutorials needs at least as many entries as fightWaits.
		for (int i = 0; i < fightWaits.Length; i++)
		{
			yield return new WaitForSeconds(fightWaits[i]);
			fightTutorials[i].SetActive(true);
		}
	}

	private void TutorialWaveFinished()
	{
		StartCoroutine(postCombatTalkBox());
	}

	private IEnumerator postCombatTalkBox()
	{
		yield return new WaitForSeconds(postCombatWait);
		talkBoxPostCombat.SetActive(true);
	}

	private void ShowFirstTutorial()
	{
		firstTutorial.SetActive(true);
	}
}
