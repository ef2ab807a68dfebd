using UnityEngine;


//Simple script to fade the camera on/off at the start of a level. Used in conjuction with the CutscenesController
public class StartFadeCamera : MonoBehaviour {
	public GameObject refCamLook;				//Referenced camera position
	public string[] msgOnFinish;				//Messages to send after the camera is back
	public GameObject[] targetMsg;				//Targets for those messages

    public E_PSwitchs fadeIfActive= E_PSwitchs.PS_NULL;
	public Color baseColor=Color.black;			//Color allowing console to change the color
    private bool fadeAllowed = true;            //Dado el plot, decidir si nos mostrar el efecto de fade o no

	private Texture2D black;					//Texture containing a black 'reference'
	private MouseCamera cam;					//Current camera to take control or not
	private LevelEnemies lvlEnemies;
	private bool restored=false;				//If the camera has been restored
	private bool finished=false;				//If has been finished
	private float startTime=0;					//Time where the script started
	private bool menusOff=false;				//The pause and other stuff -can- be off on startup

    public string textureName= "black";

	//Before everything
	void Awake() {
		//Audio is off
		AudioListener.volume = 0;

		//And all sfx is off
		GameConfig.Instance.SfxMusicVolumes = 1f;
	}

	// Use this for initialization
	void Start () {
		//Find the 'plain' texture to use as a plain color
        black = (Texture2D)Resources.Load("Textures/"+this.textureName);

		//Take control of the camera
		if (Camera.main != null) {
			cam = Camera.main.GetComponent<MouseCamera>();
		}
		if (cam != null) {
			// Camera control is taken for the first second so the forced placement is not
			// overridden.
			cam.GetCameraControl(false);
			cam.KeepUpdating (true);
		}

        if(this.fadeIfActive != E_PSwitchs.PS_NULL) {
            // With a switch set, the overlay is drawn only if that switch is active. Timing, audio
            // and messages run either way.
            fadeAllowed = PersistentData.FindPersistenData().Switchs.IsActive(this.fadeIfActive);
        }

        
		//And remember when it started
		startTime = Time.time;

		//So we don't pause ...
		Time.timeScale = 1;
		// Pause stays disabled until the fade finishes.
		lvlEnemies = LevelEnemies.GetLevelEnemies ();
		lvlEnemies.DisablePause ();
	}

	//On GUI we'll move the camera and fade it in (after a bit0
	void OnGUI () {
		//default opacity = full black
		float opacity = 1;

		//First, off the menus if they don't start off
		if (!menusOff) {
			// Runs only on the first OnGUI pass.
			menusOff = true;
			LevelEnemies.GetLevelEnemies ().TurnOffMenus ();
		}

		//Move the camera for a second, later fade
		if (Time.time - startTime < 1) {
			//Move camera
			if (refCamLook != null && cam != null) {
				// The camera is pinned to refCamLook on every GUI pass during the first second.
				cam.transform.position = refCamLook.transform.position;
				cam.transform.rotation = refCamLook.transform.rotation;
			}
		} else {
			//Stop C4C
			if (!restored) {
				// Camera control is handed back once.
				restored = true;
				if (cam != null) {
					cam.RestoreCameraControl();
					cam.BackCamOnce();
					cam.KeepUpdating(false);
				}
			}
			
			//Fade in
			opacity = 1 - Mathf.Min( (Time.time - startTime-1) / 1, 1);
			// Volume and overlay ramp over the second second. At 1.5 s volume is 0.5 and opacity
			// is 0.5; from 2 s, 1 and 0.
			AudioListener.volume 	= Mathf.Min( (Time.time - startTime-1) / 1, 1);
		}

		//Fade out and when ending ...
		if (opacity > 0) {
            // When fading is not allowed the screen is never darkened, but the timing is the same.
            if (fadeAllowed ) {
                //No menus, fading
                baseColor.a = opacity;
                GUI.color = baseColor;
                GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), black);
            }
		} else if (!finished) {
			// Runs once: pause comes back unless a cutscene is playing, the messages are sent, and
			// this component is removed.
			finished = true;
			//Turn menus back on
			if (!TextManager.FindTextManager ().isInCutscene && lvlEnemies == null) {
				lvlEnemies = LevelEnemies.GetLevelEnemies ();
			}
			if(!TextManager.FindTextManager ().isInCutscene) {
				lvlEnemies.EnablePause ();
			}
			//Send the messages
			for (int i=0; i< msgOnFinish.Length; i++) {
				// targetMsg must be at least as long as msgOnFinish; entries pair by index.
				targetMsg[i].SendMessage (msgOnFinish[i]);
			}

            // Removes only this component, not its GameObject.
            Destroy(this);
		}
	}

	void OnDrawGizmos() {
		if (refCamLook != null) {
			Gizmos.color = Color.green;
			Gizmos.DrawSphere(refCamLook.transform.position, 1.0f);
			Quaternion aux = refCamLook.transform.rotation;
			refCamLook.transform.rotation = aux;
			Gizmos.DrawRay(refCamLook.transform.position, refCamLook.transform.forward * 50);
		}
	}
}
