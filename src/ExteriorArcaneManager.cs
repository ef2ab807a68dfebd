/*
 * Drives a level as a chain of stages recorded in three persistent switches: the oleadaMarionetas
 * wave, the Red Lady fight, then a timed fight against Nameless, each followed by a cutscene.
 * Awake reads the switches to skip stages already passed and turns on the cutscene for the next
 * one. The stage handlers are private, and apart from NamelessTimeOver and PlayerLevel3 none is
 * called inside this class, so their order is set by whatever invokes them by name. Most handlers
 * do nothing while the player is dead, and all of them share pData, lvlEnemies, music and cam,
 * which Awake fills.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ExteriorArcaneManager : MonoBehaviour {
	
	public AnimatorSetBool	redLadyGoAway;
	
	public GameObject	ergoAppearsCutscene;
	public E_PSwitchs	firstCutSwitch	=	E_PSwitchs.CUTSCENE_ERGOAPPEARS;
	public GameObject	oleadaMarionetas;
	
	private string redLadyTitle	=	"Red Lady";
	/// <summary>
	/// Passed with the title to ShowLevelTitle when the Red Lady fight starts.
	/// </summary>
	private string redLadySubtitle	=	"titleredlady";
	
	public GameObject	redLady;
	public GameObject	redLadyClosedZone;
	
	public GameObject	preRedLadyFightCutscene;
	public E_PSwitchs	secondCutSwitch	=	E_PSwitchs.CUTSCENE_REDLADYFIGHT;
	
	public GameObject	nameless;	
	public GameObject	namelessClosedZone;
	private string namelessTitle	=	"Nameless";
	private string namelessSubtitle	=	"titlecatedralboss";
	
	/// <summary>
	/// Seconds the player must last against Nameless before NamelessTimeOver ends the fight;
	/// gamePlusSurviveTime replaces it when IsNewGamePlus.
	/// </summary>
	public float		surviveTime		=	60;
	public float		gamePlusSurviveTime	=	120;
	
	public GameObject	redLadyDiesCutscene;
	public	GameObject		lastCutscene;
	public	InteractArea	endingCutscene;
	public E_PSwitchs	thirdCutSwitch	=	E_PSwitchs.CUTSCENE_REDLADYDIES;
	
	public float		waitTimeAfterWave	=	1.5f;
	
	public GameObject	espumaCascada;
	public ChangeScene	nextLevel;
	public CheckPoint	checkPoint;
	
	public TutorialText	tutorialFirstBattle;
	
	private MusicHandler	music;
	private PersistentData pData;
	private LevelEnemies lvlEnemies;
	
	/// <summary>
	/// Set by NamelessDerrotado so that the survive timer, which is never stopped, cannot also run
	/// NamelessTimeOver afterwards.
	/// </summary>
	private bool	namelessDied;
	
	private MouseCamera cam;
	
	void Awake() {
		pData		= PersistentData.FindPersistenData();
		lvlEnemies	= LevelEnemies.GetLevelEnemies();
		cam			= Camera.main.GetComponent<MouseCamera>();
		
		music = MusicHandler.GetMusicHandler();
		
		// Both closed zones start off; the Activate methods turn them on and the boss-end handlers
		// turn them off.
		redLadyClosedZone.SetActive(false);
		namelessClosedZone.SetActive(false);
		
		// The checks are nested: the second switch is read only when the first is set, and the
		// third only when the second is. Example: with first and second set but not third, the
		// ergo cutscene and redLadyGoAway are destroyed, the foam is hidden and
		// redLadyDiesCutscene is turned on. With all three set nothing new is turned on.
		if(pData.Switchs.IsActive(firstCutSwitch))
		{
			Destroy(ergoAppearsCutscene);
			Destroy(redLadyGoAway.gameObject);
			espumaCascada.SetActive(false);
			
			if(pData.Switchs.IsActive(secondCutSwitch))
			{
				if(pData.Switchs.IsActive(thirdCutSwitch))
				{
					
				} else {
					redLadyDiesCutscene.SetActive(true);
				}
			} else {
				preRedLadyFightCutscene.SetActive(true);
			}
		}
	}
	
	void OleadaMarionetas()
	{
		if(!lvlEnemies.PlayerGObj.GetComponent<PlayerAttributes>().IsDead)
		{
			espumaCascada.SetActive(false);
			checkPoint.SaveGame();
			oleadaMarionetas.SetActive(true);
			cam.BackCamOnce();
			lvlEnemies.RestorePlayerMesh();
			
			// Setting the first switch here makes a later Awake destroy the ergo cutscene and
			// redLadyGoAway instead of playing them again.
			pData.Switchs.Active(firstCutSwitch);
			lvlEnemies.AllowTransformation();
			lvlEnemies.ForceErgo();
			lvlEnemies.RestartAtCheckPoint();
			
			redLadyGoAway.gameObject.SetActive(true);
			redLadyGoAway.SetBool();
			// The transformation tutorial only runs outside new game plus.
			if(!pData.IsNewGamePlus)
				StartCoroutine(TutorialTransformation());
		}
	}
	
	/// <summary>
	/// Polls once per frame for 10 seconds whether the player object has become the one GetBearer
	/// returns. If that happened at any point, the first-battle tutorial text is shown; otherwise
	/// TransformationAlert is called.
	/// </summary>
	IEnumerator TutorialTransformation()
	{
		float	startAt	=	Time.time;
		bool	transformed	=	false;
		while(Time.time < (startAt + 10))
		{
			if(!transformed && (lvlEnemies.PlayerGObj == lvlEnemies.GetBearer()))
				transformed = true;
			
			yield return 0;
		}
		
		if(transformed) {
			tutorialFirstBattle.gameObject.SetActive(true);
		} else {
			lvlEnemies.TransformationAlert();
		}
	}
	void HideGoAway()
	{
		redLadyGoAway.gameObject.SetActive(false);
	}
	
	void OleadaMarionetasSuperada()
	{
		if(!lvlEnemies.PlayerGObj.GetComponent<PlayerAttributes>().IsDead)
		{
			checkPoint.SaveGame();
			// Waits waitTimeAfterWave seconds (1.5 by default) before showing the cutscene;
			// ActivateIn does not check again whether the player is dead.
			StartCoroutine(this.ActivateIn(preRedLadyFightCutscene, waitTimeAfterWave));
		}
	}
	
	void RedLadyDerrotada()
	{
		if(!lvlEnemies.PlayerGObj.GetComponent<PlayerAttributes>().IsDead)
		{
			music.SetMainTheme();
			pData.Switchs.Active(secondCutSwitch);
			redLadyClosedZone.SetActive(false);
			lvlEnemies.TurnLight(false);
			checkPoint.SaveGame();
			StartCoroutine(this.ActivateIn(redLadyDiesCutscene, waitTimeAfterWave));
		}
		
	}
	
	void NamelessDerrotado()
	{
		if(!lvlEnemies.PlayerGObj.GetComponent<PlayerAttributes>().IsDead)
		{
			// Set first so that a time-out arriving later is ignored.
			namelessDied	=	true;
			lvlEnemies.TurnLight(false);
			music.SetMainTheme();
			namelessClosedZone.SetActive(false);
			pData.Switchs.Active(thirdCutSwitch);
			endingCutscene.ActivateCutscene();
		}
	}
	void PlayerLevel3()
	{
		// The ending Cutscene rewards the new player change any other skill/sphere
		// if the player has newgame + we don't need to change anything.
		
		if(!pData.IsNewGamePlus)
		{
			pData.ResetSphereTable();
			pData.UnassignAllSkills();
			pData.ResetExp();
			
			// Runs after ResetExp and UnassignAllSkills, so the player is rebuilt as level 3 with
			// 6 points in each sphere pool.
			pData.Exp(pData.TotalLevelExpReq(3), true);
			pData.spherePoints	= 6;
			pData.spherePointsErgo = 6;
		}
	}
	
	/// <summary>
	/// Ends the Nameless fight by survival. It does the same cleanup as NamelessDerrotado, but also
	/// clears the target, hides the boss, removes the boss bar at once, plays lastCutscene and
	/// applies PlayerLevel3.
	/// </summary>
	void NamelessTimeOver()
	{
		if(!lvlEnemies.PlayerGObj.GetComponent<PlayerAttributes>().IsDead && !namelessDied)
		{
			music.SetMainTheme();
			lvlEnemies.TurnLight(false);
			namelessClosedZone.SetActive(false);
			pData.Switchs.Active(thirdCutSwitch);
			
			lvlEnemies.SetTarget(null);
			nameless.SetActive(false);
			BarManager.FindBarManager().RemoveBossNow();
			lastCutscene.SetActive(true);
			
			PlayerLevel3();
		}
	}
	
	void ActivateRedLady()
	{
		lvlEnemies.RestartAtCheckPoint();
		lvlEnemies.TurnLight(true);
		music.SetBattleTheme();
		redLady.SetActive(true);
		
		lvlEnemies.ShowLevelTitle(redLadyTitle,redLadySubtitle);
		redLadyClosedZone.SetActive(true);
		
		cam.BackCamOnce();
	}

	void ActivateNameless()
	{
		lvlEnemies.RestartAtCheckPoint();
		lvlEnemies.TurnLight(true);
		music.SetBattleTheme();
		nameless.SetActive(true);
		
		lvlEnemies.ShowLevelTitle(namelessTitle,namelessSubtitle);
		namelessClosedZone.SetActive(true);
		
		cam.BackCamOnce();
		
		StartCoroutine(SurviveTheNameless());
	}
	
	IEnumerator SurviveTheNameless()
	{
		// For example 60 seconds, or 120 in new game plus with the default values.
		yield return new WaitForSeconds( (pData.IsNewGamePlus) ? gamePlusSurviveTime : surviveTime );
		NamelessTimeOver();
	}
	
	void ChangeLevel()
	{
		nextLevel.ForceEnter();
	}
	
	/// <summary>
	/// Generic delayed enable used by the stage handlers; the target must still exist when the wait
	/// ends.
	/// </summary>
	IEnumerator ActivateIn(GameObject target, float wait)
	{
		yield return new WaitForSeconds(wait);
		target.SetActive(true);
	}
}
