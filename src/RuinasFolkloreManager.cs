using UnityEngine;

/// <summary>
/// Coloured columns puzzle of the Folklore ruins: each column is charged by one of the two
/// characters (ColorChargeSeal) and can be charged again by the other. When every column holds
/// its required character the puzzle switch is set, its doors go and the cutscene shows.
/// </summary>
public class RuinasFolkloreManager : MonoBehaviour {

	public ColorChargeSeal[] columns;
	/// <summary>
	/// Parallel to columns: 1 the bearer, 2 the other character, 0 or no entry either of them.
	/// </summary>
	public int[] requiredStates = new int[0];
	public E_PSwitchs puzzleSwitch = E_PSwitchs.FOLKLORE_RUINSPUZZLE;
	public DestroyBySwitch[] toDeleteDoors;
	public InteractArea showTrigger;

	private PersistentData pData;

	void Awake() {
		pData = PersistentData.FindPersistenData();
	}

	/// <summary>
	/// Once solved, later charges change nothing.
	/// </summary>
	public void CheckColumns() {
		if (pData.Switchs.IsActive(puzzleSwitch))
			return;

		for (int i = 0; i < columns.Length; i++) {
			int state = columns[i].GetState();
			if (state == 0 || (i < requiredStates.Length && requiredStates[i] != 0 && requiredStates[i] != state))
				return;
		}

		pData.Switchs.Active(puzzleSwitch);
		foreach (DestroyBySwitch door in toDeleteDoors) {
			if (door != null)
				door.CheckSwitchs();
		}
		if (showTrigger != null)
			showTrigger.ActivateCutscene();
	}
}
