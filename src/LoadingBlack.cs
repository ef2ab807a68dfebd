/*
 * Covers the screen with a black texture while it mutes audio and spawns one instance of every
 * prefab from each listed pool. After a one-second wait it waits for any persistent-data save or
 * load to finish, then restores volume and loads nextLevel.
 */
using UnityEngine;
using System.Collections;

public class LoadingBlack : MonoBehaviour {
    public PathologicalGames.SpawnPool[] allPools;
    public string nextLevel;

    Texture2D black = null;
    // Use this for initialization
    void Start() {
        black = (Texture2D)Resources.Load("Textures/black");

        StartCoroutine(FirstChargeEverything());
    }

    void OnGUI() {
        GUI.DrawTexture(new Rect(0f, 0f, Screen.width, Screen.height), black);
    }

    IEnumerator FirstChargeEverything() {
        AudioListener.volume = 0;

        foreach (PathologicalGames.SpawnPool pool in allPools)
        {
            foreach (PathologicalGames.PrefabPool prefab in pool._perPrefabPoolOptions)
            {
                // Spawns through the pool registered in PoolManager under the same poolName, so
                // each pool in allPools must be registered there.
                PathologicalGames.PoolManager.Pools[pool.poolName].Spawn(prefab.prefab);
            }
        }

        yield return new WaitForSeconds(1.0f);
        PersistentData pData = PersistentData.FindPersistenData();
        // Polls once per frame while a save or load is in progress; if no PersistentData object is
        // found, this wait is skipped.
        while (pData != null && (pData.Saving||pData.Loading))
        {
            yield return 0;
        }

        AudioListener.volume = 1;
        Application.LoadLevel(nextLevel);

    }
}
