/*
 * Records a checkpoint in the persistent data when the player walks in or when SaveGame is called,
 * then shows the save image. Disable and Enable gate saving through tempDisabled, optionally
 * together with the collider. ForceSave re-enables the checkpoint before saving.
 */
using UnityEngine;

public class CheckPoint : MonoBehaviour
{
	public GameObject spawnPoint;
	public bool saveGame = true;
	public bool fullHP;
	public bool onDisableTurnOffCollider;
	public bool destroyAfterSave;
	private bool tempDisabled;
	private float nextTrigger;
	private PersistentData pData;
	private LevelEnemies lvlEnemies;

	private void OnTriggerEnter(Collider other)
	{
		if (other.tag == "Player")
		{
			if (Time.time > nextTrigger)
			{
				SaveGame();
			}
			// The cooldown is refreshed on every player entry, so walking in and out keeps
			// postponing the next save until 20 seconds pass without an entry.
			nextTrigger = Time.time + 20f;
		}
	}

	public void SaveGame()
	{
		if (tempDisabled)
		{
			return;
		}
		if (saveGame)
		{
			// Both references are fetched lazily, because other components can call SaveGame and
			// nothing here fetches them earlier.
			if (pData == null)
			{
				pData = PersistentData.FindPersistenData();
			}
			if (lvlEnemies == null)
			{
				lvlEnemies = LevelEnemies.GetLevelEnemies();
			}
			if (pData.cheatsActive)
			{
				lvlEnemies.Rest();
			}
			SetCheckPoint();
			lvlEnemies.ShowSaveImage();
		}
		// Runs even when saveGame is false, so a non-saving checkpoint still disables itself after
		// the call.
		if (destroyAfterSave)
		{
			Disable();
		}
	}

	public void SetCheckPoint()
	{
		if (pData == null)
		{
			pData = PersistentData.FindPersistenData();
		}
		// The checkpoint is identified by the loaded scene's name and this GameObject's name.
		pData.SetCheckPoint(Application.loadedLevelName, base.gameObject.name, false, fullHP, saveGame);
	}

	private void MovePlayerHere()
	{
		if (lvlEnemies == null)
		{
			lvlEnemies = LevelEnemies.GetLevelEnemies();
		}
		lvlEnemies.RestartAtPoint(spawnPoint.transform);
	}

	private void OnDrawGizmos()
	{
		Gizmos.DrawIcon(spawnPoint.transform.position, "climb_node.psd");
	}

	public void Disable()
	{
		tempDisabled = true;
		if (onDisableTurnOffCollider)
		{
			GetComponent<Collider>().enabled = false;
		}
	}

	public void Enable()
	{
		tempDisabled = false;
		if (onDisableTurnOffCollider)
		{
			GetComponent<Collider>().enabled = true;
		}
	}

	public void ForceSave()
	{
		Enable();
		SaveGame();
	}
}
