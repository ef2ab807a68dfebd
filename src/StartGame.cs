using UnityEngine;
using System.Collections;

/// <summary>
/// This script is applied to buttons to make them act as a new game, a continue game or a tutorial start,
/// depending on the variables assigned. 
/// </summary>
public class StartGame : MonoBehaviour {

    public ChangeScene newGameScene;

    public bool isContinue = false;
    public bool isTutorial = false;
	public UIButtonColor refColors;
	public UIButtonColor selfColors;
	public UILabel sonColor;

    private PersistentData pData;

	private Color[] unavailableColors = new Color[3];


	void Start()
	{
        pData = PersistentData.FindPersistenData();

		if (refColors != null && selfColors != null)
		{
			unavailableColors[0] = selfColors.defaultColor;
			unavailableColors[1] = selfColors.hover;
			unavailableColors[2] = selfColors.pressed;
			UpdateColors();
		}
	}

	public void UpdateColors()
	{
		if (refColors != null && selfColors != null && pData != null)
		{
			bool anySave = pData.AnySave();

			selfColors.defaultColor = anySave ? refColors.defaultColor : unavailableColors[0];
			selfColors.hover = anySave ? refColors.hover : unavailableColors[1];
			selfColors.pressed = anySave ? refColors.pressed : unavailableColors[2];

			selfColors.UpdateColor(true);

			if (sonColor != null)
			{
				TweenColor sonTweenColor = selfColors.GetComponent<TweenColor>();
				if (sonTweenColor != null)
				{
					sonTweenColor.from = selfColors.defaultColor;
					sonTweenColor.to = selfColors.defaultColor;
				}
				sonColor.color = selfColors.defaultColor;
			}
		}
	}
	
    // Cuando se hace click en el boton.
	public void OnSelect()
	{
		#if UNITY_WEBPLAYER && !UNITY_EDITOR && !UNITY_STANDALONE_OSX
        Screen.fullScreen = false;
        #endif
		
        if (isContinue)
        {
            ContinueGame();
        }
        else if (isTutorial)
        {
            LoadTutorial();
        }
        else
        {
            StartNewGame();
        }	
	}

    private void StartNewGame()
    {
        // Copiamos el ultimo slot elegido al actual.
        pData.Slot = UIIntergate.GetIntergate().selectedSlot;

        // Reseteamos los datos de la instacia actual.
        pData.ResetAllData();
        
        // Añadimos las skills correspondientes para un principio.
        pData.PresetSkills();

        // Forzamos la entrada a la primera escena.
        newGameScene.ForceEnter();
    }
	
	private IEnumerator WaitForSave()
	{
		do
		{
			yield return 0;
		} while( pData.Saving );

        AudioListener.volume = 0.0f;
        Application.LoadLevel(pData.currLevel);
	}

    private void ContinueGame()
    {
        StartCoroutine(ContinueCoro());
    }

    private IEnumerator ContinueCoro()
    {
        pData.Slot = UIIntergate.GetIntergate().selectedSlot;

        // Reseteamos los datos de la instacia actual.
        pData.ResetAllData();

        // Levantamos los datos de la última partida.
        pData.LoadGame( pData.Slot , true );

        do
        {
            yield return 0;
        } while (pData.Loading);

        // Copiamos estos y entramos de lleno en la aventura.
        newGameScene.nextLevel = pData.currLevel;
        newGameScene.checkPoint = pData.entryPoint;

        newGameScene.ForceEnter();
    }

    private void LoadTutorial()
    {
        Application.LoadLevel("TUTORIAL EN ELLO");
    }

}
