/*
 * On Start, looks up persistent data and the UIIntergate instance, and hides both the noUser and
 * siUser objects.
 */
using UnityEngine;

public class UserReader : MonoBehaviour 
{
	public	GameObject 	noUser;
	public	GameObject 	siUser;
	public	UILabel 	userName;
	public	UITexture 	userTexture;
	private	PersistentData	pData = null;
	private	UIIntergate		intergate = null;
	private	bool		inMenu = false;
	
	
	private void Start() 
	{
		pData = PersistentData.FindPersistenData();
		intergate = UIIntergate.GetIntergate();
		
		noUser.SetActive(false);
		siUser.SetActive(false);
	}	
}
