using UnityEngine;

/* 
 *  A script used for level design, this nasty little bastard will send the
 *  given message to the target GameObject in the inspector whenever the
 *  player steps into the trigger collider.
 *  
 *  Although it may seem useless at the moment, when the game gets larger,
 *  a mechanism to send messages between objects can be quite handy!
 */
public class SendMessageOnEnter : MonoBehaviour
{
	public	string message = string.Empty;
	public 	string exitMessage = string.Empty;
	public 	GameObject target;
	public bool destroyAlsoGob = true;

	public bool activateTargetIfInactive;
	public bool destroyOnUse;

	LevelEnemies lvlEnemies;
	bool isInside = false;

	void Start()
	{
		// With no target or no message the component removes itself, or its whole object if
		// destroyAlsoGob is set.
		CheckAvailable();
		lvlEnemies = LevelEnemies.GetLevelEnemies();
	}

	void CheckAvailable()
	{
		if (target == null || (string.IsNullOrEmpty(message) && string.IsNullOrEmpty(exitMessage)))
		{
			DestroyThis();
		}
	}

	void OnTriggerEnter(Collider other)
	{
		if (other.gameObject == lvlEnemies.PlayerGObj)
        {
			isInside = true;
			// Checked again because the target may have been destroyed since Start.
			CheckAvailable();
            SendIt();
        }
	}

	void OnTriggerExit(Collider other)
	{
		if (isInside && other.gameObject == lvlEnemies.PlayerGObj && !string.IsNullOrEmpty(exitMessage))
		{
			CheckAvailable();
			SendMsg(exitMessage);
			isInside = false;
		}
	}

    void SendIt()
    {
        SendMsg(message);
    }

	void SendMsg(string msg)
	{
		if (!string.IsNullOrEmpty(msg) && (target != null))
		{
			// Inactive targets are skipped unless activateTargetIfInactive is set, in which case
			// they are activated first.
			if (target.activeSelf || activateTargetIfInactive)
			{
				if (activateTargetIfInactive && !target.activeSelf)
				{
					target.SetActive(true);
				}

				target.SendMessage(msg);
				
				// Removal happens only after a message is actually delivered.
				if (destroyOnUse)
				{
					DestroyThis();
				}
			}
		}		
	}

	void DestroyThis()
	{
		if (destroyAlsoGob)
			Destroy(gameObject);
		else
			Destroy(this);
	}
}
