/*
 * Closes a panel on Escape or the pad's cancel button. While enabled it turns off MenuBack's
 * escape handling. On close it turns that back on, optionally activates another object, sends a
 * message, and deactivates itself.
 */
using UnityEngine;

public class ExitOnEsc : MonoBehaviour {
	public MenuBack back;
	public bool turnOffThisOnEsc = true;
	public GameObject enableOnClose;
	public GameObject sendMsgOnClose;
	public string msg = "";
	public bool restoreEscOnDisable;
	
	private LevelEnemies lvlEnemies; //To don't require it when we use it on pad setup
	
	void Awake ()
	{
		lvlEnemies = LevelEnemies.GetLevelEnemies();
	}
	
	void OnEnable ()
	{
		back.DisableEsc();
	}
	
	void OnDisable ()
	{
		if(restoreEscOnDisable)
		{
			back.EnableEsc();
		}
	}
	
	void Update () {
		bool pad = InputManager.CancelPadPressed();
		// With no LevelEnemies found in Awake this check passes; otherwise closing also needs
		// PadConnected to be true.
		if((Input.GetKeyDown(KeyCode.Escape) || pad) && (lvlEnemies == null || lvlEnemies.PadConnected))
		{
			back.EnableEsc();
			if(enableOnClose != null)
			{
				enableOnClose.SetActive(true);
			}
			if(sendMsgOnClose != null)
			{
				sendMsgOnClose.SendMessage(msg);
			}
			if(turnOffThisOnEsc)
			{
				this.gameObject.SetActive(false);
			}
		}
	}
}
