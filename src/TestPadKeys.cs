/*
 * Captures a gamepad button or axis for the pad key this button stands for, then writes the
 * matching name into its child label and stores all keys. A click starts a coroutine that blocks
 * UI control and Esc, turns on reading and waits while OnGUI polls numbered buttons and axes until
 * an input is recorded or Escape/pad Start cancels. A static flag lets only one instance capture
 * at a time, and it stays set until the confirm inputs are released.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Custom script to test if it is possible a certain button to work as a pad key. This script is used with
/// an intergate, since the pad is another kind of input asigment in the system, without the need of a trigger inside.
/// </summary>
public class TestPadKeys : MonoBehaviour {

	/// <summary>
	/// Used as an inclusive bound, so buttons "0" through "19" are polled; axes "Axis3" through
	/// "Axis8" likewise.
	/// </summary>
	private int totalButtons=19;
	private int totalAxis=8;
	private KeyCode readed;

	private string finalInput=string.Empty;
	private bool hasNegativeAxis=false;
	private bool hasPositiveAxis=false;
	private bool escapePressed=false;
	private bool reading = false;

	/// <summary>
	/// -1 means no axis chosen yet; after the first partial deflection only that axis is polled.
	/// </summary>
	private int checkingAxis = -1;

    /// <summary>
    /// Static, so it is shared by every instance and blocks new clicks on all of them during a
    /// capture.
    /// </summary>
    public static bool started=false;

	public string keyName=string.Empty;

    private MenuBack menuBack;
    private PersistentData pData;

    private void Awake()
    {
        pData = PersistentData.FindPersistenData();
        menuBack = transform.parent.GetComponent<MenuBack>();
    }


	/// <summary>
	/// Clears the previous capture so each enable starts fresh.
	/// </summary>
	void OnEnable()
	{
		hasNegativeAxis=false;
		hasPositiveAxis=false;
		escapePressed=false;
		finalInput = string.Empty;
		checkingAxis = -1;
    }


	void OnGUI()
	{


		if(reading)
		{
			Event e = Event.current;

			// Escape or pad Start cancels the capture, and polling stops.
			if ( (e.isKey && e.keyCode == KeyCode.Escape) || InputManager.PadStartAnyPressed() ) escapePressed=true;


			if( !escapePressed)
			{
				for(int i=0;i<=totalButtons;i++)
				{
					if( Input.GetButtonDown("" + i) )
					{
						AssignButton( ""+i);
					}
				}

				for(int a=3;a<=totalAxis;a++)
				{
					if( checkingAxis==-1 || checkingAxis==a)
					{
						float theAxis=Input.GetAxisRaw(("Axis" + a));
					   
						// A partial deflection marks the direction; the axis is assigned only once
						// it passes -0.8 or 0.8.
						if( (theAxis >= -0.8f) && (theAxis <= -0.2f))
						{
							hasNegativeAxis=true;
						}

						if( (theAxis >= 0.2f) && (theAxis <= 0.8f))
						{
							hasPositiveAxis=true;
						}

						// An axis seen only beyond ±0.8, with no earlier reading in a partial
						// range, sets no flags and assigns nothing.
						if( hasNegativeAxis || hasPositiveAxis)
						{
							checkingAxis=a; 
					
							if(theAxis < -0.8f)
							{
								hasNegativeAxis=true;
								AssignAxis( "Axis" + a , hasNegativeAxis , hasPositiveAxis);
							}
							if(theAxis > 0.8f)
							{
								hasPositiveAxis=true;
								AssignAxis( "Axis" + a , hasNegativeAxis , hasPositiveAxis);
							}
						}


					}

				}


			}

		}

	}


	private void AssignButton(string inputDetected)
	{
		finalInput=inputDetected;
	}

	/// <summary>
	/// Prefix encodes direction: "-" negative only, "+" positive only, "=" when both partial ranges
	/// were seen. For example, Axis4 moving to -0.5 and then -0.9 gives "-Axis4".
	/// </summary>
	private void AssignAxis(string inputDetected,bool negativeAxis,bool positiveAxis)
	{
		if(negativeAxis && positiveAxis)
		{
			finalInput="=" + inputDetected;
		}
		else
		{
			if(negativeAxis)
			{
				finalInput="-" + inputDetected;
			}
			else
			{
				finalInput="+" + inputDetected;
			}
		}


	}

	private void OnClick()
	{
        if( !started)
        {

            reading = false;

            if (!enabled)
                enabled = true;

            started = true;
            readed = (KeyCode)0;
            StartCoroutine(DetectKeyAndRestore());
        }
	}

	private IEnumerator DetectKeyAndRestore()
	{
        UIIntergate intergate = UIIntergate.GetIntergate();
        menuBack.DisableEsc();
        intergate.ShowNewKeyText();
        UICamera.blockControl = true;
        // One frame passes before reading turns on, so polling starts on a later frame than the
        // click.
        yield return 0;
		reading = true;
		do
		{

			yield return 0;
		} while(string.IsNullOrEmpty(finalInput) && !escapePressed);
		reading = false;
        if (!escapePressed)
        {
            string newKeyName = UIIntergate.GetPadName(finalInput);
            // Clears the first other pad key whose label already shows the new name, so two keys
            // do not share it.
            foreach (GameObject key in intergate.padKeys)
            {
                if (key != gameObject)
                {
                    string otherButtonKey = intergate.GetUILabel(key, false).text;
                    if (newKeyName == otherButtonKey)
                    {
                        intergate.GetUILabel(key, false).text = string.Empty;
                        break;
                    }
                }
            }
            transform.FindChild("KeyCode").GetComponent<UILabel>().text = newKeyName;
            intergate.StoreKeys();
        }
        intergate.HideText();
        menuBack.EnableEsc();
        UICamera.blockControl = false;
        // Keeps started set until Return, both mouse buttons and pad confirm are released.
        while (enabled && (Input.GetKey(KeyCode.Return) || Input.GetMouseButton(0) || Input.GetMouseButton(1) || InputManager.OkPadPressed()))
        {
            yield return 0;
        }

        yield return 0;
        started = false;
        enabled=false;
	}
}
