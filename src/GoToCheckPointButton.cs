using UnityEngine;

public class GoToCheckPointButton : MonoBehaviour {

	public UILabel			spawnName;
	public UICheckpointCheats	baseWnd;
	
	public void SetSpawnName (string newName)
	{
		spawnName.text = newName;
	}
	
	public void OnClick ()
	{
		// Set before the restart so the chosen spawn is read.
		PersistentData.FindPersistenData().entryPoint = spawnName.text; //Save the target spawn in case we are changing room
		LevelEnemies.GetLevelEnemies().RestartAtCheckPoint();
		baseWnd.DestroyWindow();
	}
}
