/*
 * Responds to statue and cutscene events. Destroying statue 1 or 2 raises the switch through
 * SetState and saves at the matching checkpoint, and the door cutscene starts once the state
 * reaches 7. The cutscene handlers replace the first wave group with the second and hide the door.
 */
using UnityEngine;

public class FolkloreBossEntrance : MonoBehaviour {
    public GameObject[] oleadasParent;
    public InteractArea showDoor;
    public CheckPoint[] checkPoints;
    public GameObject door;

	public E_PSwitchs statuesSwitch = E_PSwitchs.FOLKLORE_ENTRANCESTATUES;

	private PersistentSwitchs switchs;
    
    void Start() {
		switchs = PersistentData.FindPersistenData().Switchs;
    }

    private void DestroyStatue1()
    {
        SetState(5);
        checkPoints[0].SaveGame();
    }

    private void DestroyStatue2()
    {
        SetState(6);
        checkPoints[1].SaveGame();
    }

    private void CutsceneFirstWatch()
    {
        // Every wave under the first group is disabled before the group itself is deactivated.
        foreach (EnemiesWave enWa in oleadasParent[0].GetComponentsInChildren<EnemiesWave>())
        {
            enWa.DisableWave();
        }
        oleadasParent[0].SetActive(false);
    }

    private void CutsceneFirstWatchDone()
    {
        oleadasParent[1].SetActive(true);
    }

    private void CutsceneOpenDoor()
    {
        door.SetActive(false);
    }
    
	/// <summary>
	/// When GreaterThan reports the switch past 5 the other statue is already recorded, so the
	/// switch goes to 7 and the cutscene plays. For example, destroying statue 1 after statue 2
	/// stored 6 gives 7.
	/// </summary>
	private void SetState(int newValue) {
        if (newValue == 5 || newValue == 6)
        {
			if (switchs.GreaterThan(statuesSwitch, 5)) {
				switchs.IncreaseUpTo(statuesSwitch, 7);
				newValue = 7;
			} else {
				switchs.IncreaseUpTo(statuesSwitch, newValue);
			}
		}

        if (newValue == 7)
        {
            showDoor.ActivateCutscene();
        }
    }
}
