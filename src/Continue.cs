/*
 * Handlers for an in-level window. They either reload the checkpoint state or close the window by
 * unpausing, repositioning the icon grid and deactivating the window's top object.
 * RestorePlayerControl restores controls, minimap and bars before it closes the window.
 */
using UnityEngine;

public class Continue : MonoBehaviour {
	
	public bool reloadSlot;
	
	public void RestartFromCheckPoint ()
	{
		LevelEnemies.GetLevelEnemies().LoadCheckpointState(reloadSlot);
	}
	
	public void DestroyWindow ()
	{
		LevelEnemies levelScript = LevelEnemies.GetLevelEnemies();
		levelScript.Pause(false);
		levelScript.RepositionIconGrid();
		GameObject parent =  GetParent(this.gameObject);
		parent.SetActive(false);
	}
	
	private void DestroyParent (GameObject son)
	{
		if(son.transform.parent == null)
		{
			Destroy(son);
		}
		else
		{
			DestroyParent(son.transform.parent.gameObject);
		}
	}
	
	/// <summary>
	/// Climbs the hierarchy and stops at the root, or at the child directly under an object tagged
	/// MainCamera, so a window parented to the camera is hidden without disabling the camera
	/// itself.
	/// </summary>
	private GameObject GetParent(GameObject son)
	{
		if(son.transform.parent != null && son.transform.parent.tag != "MainCamera")
		{
			return GetParent(son.transform.parent.gameObject);
		}
		else
		{
			return son;
		}
	}
	
	public void RestorePlayerControl ()
	{
		LevelEnemies lvlScript = LevelEnemies.GetLevelEnemies();
		lvlScript.RestoreControl();
		
		lvlScript.ShowMinimap(true);
		TextManager lvlTxtScript = TextManager.FindTextManager();
		lvlTxtScript.InferiorBar(false);
		lvlTxtScript.SuperiorBar(false);
		lvlScript.ShowBars(true,false);
		TextManager.FindTextManager().HideInteractText(false);
		lvlScript.EnablePause();
		DestroyWindow();
	}
}
