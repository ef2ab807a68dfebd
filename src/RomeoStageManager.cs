using UnityEngine;

/// <summary>
/// Stages the two-boss fight; its handlers are invoked by name from cutscenes and triggers, so
/// renaming them breaks those calls.
/// </summary>
public class RomeoStageManager : MonoBehaviour
{
	public RomeoIA romeo;
	public RedLadyIA lady;
	public InteractArea victoryCut;
	public GameObject closedZone;
	public AudioClip ladyMusic;
	LevelEnemies lvlEnemies;
	MusicHandler music;
	MouseCamera cam;
	bool ladyDefeated;
	bool romeoDefeated;
	bool fight;
	bool updateCamDist = true;

	void Awake()
	{
		lvlEnemies = LevelEnemies.GetLevelEnemies();
		music = MusicHandler.GetMusicHandler();
		cam = Camera.main.GetComponent<MouseCamera>();
	}

	//Se ejecuta al desencadenar ActivateCutscene
	void RedLadyAparece()
	{
		lady.gameObject.SetActive(true);
		music.SetMusic(ladyMusic, 0.3f);
		// Cleared so a later call to this handler passes null instead of restarting the lady's
		// music.
		ladyMusic = null;
		lvlEnemies.TurnLight(true);

		//ClosedZone
		closedZone.SetActive(true);

		fight = true;
	}

	//Se ejecuta al desencadenar EndCutscene
	void RedLadyDerrotada()
	{
		ladyDefeated = true;
		//Romeo a secundaria
		romeo.SetSecondaryIA(0);
	}

	//Se ejecuta al desencadenar victoryCut
	void RomeoDerrotado()
	{
		romeoDefeated = true;

		lvlEnemies.TurnLight(false);
		music.SetMainTheme();

		//Desencadenar cinemática
		victoryCut.ActivateCutscene();

		//ClosedZone
		closedZone.SetActive(false);
	
		if (lady != null)
		{
			lady.SetActive(false);
		}
		// Dropping both references makes Update treat the lady as gone and settle the camera
		// distance.
		romeo = null;
		lady = null;
	}

	//Se ejecuta cuando Romeo va a hacer un ataque climax
	void ActivateRomeo()
	{
		romeo.gameObject.SetActive(true);
		//Cambiar cierta música
		music.SetBattleTheme();
	}

	//Se ejecuta al final de la cinemática intermedia
	void RepositionRedLady()
	{
		//Parar música y parar cámara
		music.SetMusic(null, 0);
		
		if (lady != null)
		{
			//Reposicionar
			lady.MoveToGround(3);
			lady.upCamera.InstantExit();
			lady.enemyAttributes.canBeLocked = false;
			lvlEnemies.Untarget(lady.transform);
			if (!lady.IsDead())
			{
				lady.SetActive(false);
			}
		}
	}
	
	void Update()
	{
		if (fight && updateCamDist)
		{
			//Si la Red Lady es el objetivo y está volando la cámara se aleja
			//Al terminar el combate se fija la distancia y se deja de actualizar
			float lerp = Mathf.Lerp(cam.GetBaseDistance(), (lady != null 
													&& lvlEnemies.GetTarget() == lady.transform
													&& lady.OnAir() 
													&& !lady.IsDead()) ? 20f : 6f, Time.deltaTime);
			cam.SetCameraDistance(lerp);
			if (lady == null || ladyDefeated)
			{
				// Once the fight is over the distance is snapped to 6 and never updated again.
				if (lerp > 0.95f)
				{
					cam.SetCameraDistance(6f);
					updateCamDist = false;
				}
			}
		}
	}
}
