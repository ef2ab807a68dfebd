using UnityEngine;

public class SearchOrb: MonoBehaviour 
{
	/// <summary>
	/// Must be sorted from largest to smallest. The first threshold the player is farther than
	/// picks hint i+1.
	/// </summary>
	public float[] distances; 		//Vector ordenado de forma descendente indicando las distintas distancias
	public DropPickup memoryReward; //El obj que sera generado si el orbe se encuentra a distancia= 0
	public InteractArea orbFoundCut;//El InteractArea que sera activado
	public int searchOrbID = 107;	//Orbe id
    PersistentData pData;
    LevelEnemies lvlEnemies;
    TextManager txtMgr;

    void Awake() {
        pData = PersistentData.FindPersistenData();
        lvlEnemies = LevelEnemies.GetLevelEnemies();
        txtMgr = TextManager.FindTextManager();
    }

	//Calcula la mejor indicacion a mostrar segun la distancia, quitando el orbe del inventario
	public void Search() {
		float dist = Vector3.Distance(transform.position, lvlEnemies.PlayerGObj.transform.position);
		bool isActive = false;
		for(int i=0; i<distances.Length; i++) {
			if(dist>distances[i]) {
				txtMgr.ShowTutorialText("searchorb"+(i+1), 6);
				isActive=true;
				break;
			}
		}
		// Only when the player is within every threshold does the last hint show, the cutscene
		// play and the orb leave the inventory. An empty array always counts as found.
		if(!isActive) {
			txtMgr.ShowTutorialText("searchorb"+(distances.Length+1), 6);
			orbFoundCut.ActivateCutscene();
			pData.DecreaseFromInventory (searchOrbID);
		}
	}
}
