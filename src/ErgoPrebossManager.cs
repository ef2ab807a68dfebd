/*
 * Counts seal activations in this scene. When the count reaches the number that DeadMessengers
 * reports, it enters the final fight scene change after wait seconds.
 */
using System.Collections;
using UnityEngine;

public class ErgoPrebossManager : MonoBehaviour
{
	public float wait = 0.75f;
	public ChangeScene finalFight;
	private int activeSeals;
	private PersistentData pData;

	private void Start()
	{
		pData = PersistentData.FindPersistenData();
		// The persisted ERGOSEALS value is reset to 0 each time this scene starts.
		pData.Switchs.SetValue(E_PSwitchs.ERGOSEALS, 0);
	}

	private void ActivateSeal()
	{
		activeSeals++;
		// Uses >=, so every activation at or past the threshold starts FinalFightEnter.
		if (activeSeals >= pData.DeadMessengers())
		{
			StartCoroutine(FinalFightEnter());
		}
	}

	private IEnumerator FinalFightEnter()
	{
		yield return new WaitForSeconds(wait);
		finalFight.ForceEnter();
	}
}
