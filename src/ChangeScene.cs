/*
 * Runs a one-way level change. It starts when a collider tagged Player with a living
 * PlayerAttributes enters, or when ForceEnter is called directly. ForceEnter fires the optional
 * switch and achievement hooks and may save a checkpoint, then starts LoadLevelCoro. That
 * coroutine fades out, picks loading screens from the level's enemy manager, waits for WaitDone
 * and for persistent data to stop saving or loading, then loads nextLevel asynchronously. Start
 * must run first so lvlEnemies and pData are set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ChangeScene : MonoBehaviour 
{
	public string	nextLevel = "";
	public string	checkPoint = "";
	
	public	bool	save = true;
	public	bool	replaceLevelLoadingScreens = true;
	
	public	Color	fadeColor = Color.black;
	
	public	SwitchState	switchTriggered = null;
	public	AchievementUnlocker	achievementTriggered = null;
	
	public	bool	saveWithFullHp = false;
	public	bool	bossStyleSave = false;
	
	public	string[]		loadingScreens;
	public	E_PSwitchs[]	loadingSwitchs;
	public	int[]			loadingSwitchValues;
	public	SwitchValue[]	loadingSwitchValueOperations;
	
	private	bool			fadeIt = true;
	/// <summary>
	/// Latches true on the first ForceEnter and is never cleared here, so later triggers and calls
	/// are ignored.
	/// </summary>
	private	bool			loadingLevel = false;
	/// <summary>
	/// Set by WaitForMe and cleared by WaitDone. While it is set, the coroutine holds after the
	/// fade and before the load begins.
	/// </summary>
	private	bool			waitForMe = false;
	private	LevelEnemies	lvlEnemies = null;
	private	PersistentData	pData = null;
	
	private void Start()
	{
		lvlEnemies = LevelEnemies.GetLevelEnemies();
		pData = PersistentData.FindPersistenData();
	}
	
	private void OnTriggerEnter(Collider other)
	{
		if (IsTagged(other.gameObject)) {
			ForceEnter();
		}		
	}
	
	public void ForceEnter()
	{
		if (!loadingLevel) {
			loadingLevel = true;
			
			if (lvlEnemies != null) {
				lvlEnemies.DisablePause();
			}
			if (switchTriggered != null) {
				switchTriggered.ActivateTriggers();
			}
			if (achievementTriggered != null) {
				achievementTriggered.Unlock();
			}
			
			// With cheats on, Rest is called only when there is a level manager and it is not a
			// menu.
			if (pData.cheatsActive && lvlEnemies != null && !lvlEnemies.isMenu)
				lvlEnemies.Rest();
			
			if (save) {
				// The third argument is true only when the target differs from the currently
				// loaded level. The last argument is the inverse of bossStyleSave.
				pData.SetCheckPoint(nextLevel, checkPoint, nextLevel != Application.loadedLevelName, saveWithFullHp, !bossStyleSave);
			}
			
			StartCoroutine(LoadLevelCoro());
		}
	}
	
	/// <summary>
	/// Cambia el estado del fade para cuando se llama a la función
	/// </summary>
	/// <param name="fadeState">If set to <c>true</c> fade state.</param>
	public void SetFade(bool fadeState) {
		fadeIt = fadeState;
	}
	
	IEnumerator LoadLevelCoro()
	{		
		if (lvlEnemies != null) {
			lvlEnemies.FadeOutLevel();
			lvlEnemies.DisablePause();
			
			if (fadeIt)	{
				// Yielding on the nested coroutine makes the loading-screen choice wait until the
				// fade has finished.
				yield return StartCoroutine(lvlEnemies.Fade(0.5f, 0.0f, fadeColor));
			}
			
			LoadingScreen();
		} else {
			// With no level manager there is no loading-screen selection. Instead an added
			// LoadScreen component is polled until it reports halfReached.
			LoadScreen blackFade = gameObject.AddComponent<LoadScreen>();
			blackFade.SetColor(fadeColor);
			
			while (!blackFade.halfReached) {
				yield return 0;
			}
		}
		
		while (waitForMe)
		{
			yield return 0;
		}
		Application.backgroundLoadingPriority = ThreadPriority.Low;
		while(pData.Saving || pData.Loading) {
			yield return 0;
		}
		
		AsyncOperation asyncOp = Application.LoadLevelAsync(nextLevel);
		// The loop ends once loading stops or progress reaches 0.9, and then the global listener
		// volume is muted.
		while(Application.isLoadingLevel && asyncOp.progress < 0.9f)
		{
			yield return 0;
		}
		
		AudioListener.volume = 0.0f;
	}
	
		
	public void WaitForMe()
	{
		waitForMe = true;
	}
	
	public void WaitDone()
	{
		waitForMe = false;
	}
	
	/// <summary>
	/// Gestinona la carga de la imutana del nuevo 
	/// </summary>
	private void LoadingScreen()
	{
		List<string> loadScreenAllowed = GetAvailableScreens();
		
		// Update level loading screens
		if (loadScreenAllowed.Count > 0) {
			// If any screens pass their switch checks, they either replace the level's list or are
			// merged into it. When merged, this trigger's screens come first. An empty result
			// leaves the list alone and just picks a random screen.
			if (replaceLevelLoadingScreens) {
				// Load only this screens
				lvlEnemies.LoadScreenFromList(loadScreenAllowed);
			} else {
				// Add this screens to current screens
				loadScreenAllowed.AddRange(lvlEnemies.GetAvailableScreens());
				lvlEnemies.LoadScreenFromList(loadScreenAllowed);
			}
		} else {
			// Not change the list
			lvlEnemies.LoadRandomScreen();
		}
	}
	
	/// <summary>
	/// Devuelve una lista con las imagenes de carga posibles
	/// </summary>
	private List<string> GetAvailableScreens()
	{
		List<string> loadScreenAllowed = new List<string>();
		
		// loadingScreens sets the count, and the three switch arrays are read at the same index.
		for (int i = 0 ; i < loadingScreens.Length ; i++) {
			if (isLoadingSwitch(i)) {
				loadScreenAllowed.Add(loadingScreens[i]);
			}
		}
		
		return loadScreenAllowed;
	}
	
	/// <summary>
	/// Comprueba si se cumple el switch de la imagen de carga
	/// </summary>
	private bool isLoadingSwitch(int index)
	{
		// An index past the end of loadingSwitchs, or a PS_NULL entry, is always allowed. For
		// example, with 3 screens and 1 switch, screens 1 and 2 always pass. Any set switch needs
		// matching entries in loadingSwitchValues and loadingSwitchValueOperations.
		if (loadingSwitchs.Length <= index || loadingSwitchs[index] == E_PSwitchs.PS_NULL) {
			return true;
		}
		if (loadingSwitchValueOperations[index] == SwitchValue.GreaterOrEqual) {
			return pData.Switchs.GreaterThan(loadingSwitchs[index], loadingSwitchValues[index]);
		} else if (loadingSwitchValueOperations[index] == SwitchValue.LesserOrEqual) {
			return pData.Switchs.LesserThan(loadingSwitchs[index], loadingSwitchValues[index]);
		} else if (loadingSwitchValueOperations[index] == SwitchValue.Equal) {
			return pData.Switchs.EqualValue(loadingSwitchs[index], loadingSwitchValues[index]);
		} else {
			// Any other operation counts as "not equal".
			return !pData.Switchs.EqualValue(loadingSwitchs[index], loadingSwitchValues[index]);
		}
	}
	
	////////////////////////////////////////////////////////
	// METODOS PRIVADOS
	////////////////////////////////////////////////////////
	
	/// <summary>
	/// Comprueba que el objeto esté preparado para el cambi
	/// </summary>
	/// <returns><c>true</c>, if tagged, <c>false</c> otherwise.</returns>
	/// <param name="son">Hijo.</param>
    private bool IsTagged(GameObject son)
    {
        // The object needs both the Player tag and a PlayerAttributes component that is not dead.
        if (son.tag == "Player"
            && !son.GetComponent<PlayerAttributes>().IsDead)
        {
            return true;
        }
        return false;
    }
}
