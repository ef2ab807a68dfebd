/*
 * Toggles a fire wall and its blocking collider on each CheckSwitchs call. EnableKames persists
 * the kame switch, registers the activator and allows the shoot-it talk cutscene; turning the wall
 * off withdraws that cutscene again.
 */
using UnityEngine;

public class CatedralBeamSwitch : MonoBehaviour
{
	public ParticleSystem fireWall;
	public Collider blockWall;
	public ActivateSwitchOnKame activatorObj;
	public InteractArea shotItTalk;
	private E_PSwitchs kameSwitch = E_PSwitchs.KAME_SWITCHER;
	private bool triggered;
	private PersistentData pData;

	private void Awake()
	{
		pData = PersistentData.FindPersistenData();
	}

	public void EnableKames()
	{
		pData.Switchs.Active(kameSwitch);
		activatorObj.AddItemToEnemiesList();
		shotItTalk.canPlayCutscene = true;
	}

	public void CheckSwitchs()
	{
		// Each call flips the state, and the first call turns the wall on because triggered starts
		// false.
		triggered = !triggered;
		fireWall.enableEmission = triggered;
		blockWall.enabled = triggered;
		if (shotItTalk.canPlayCutscene && !triggered)
		{
			shotItTalk.canPlayCutscene = false;
		}
	}
}
