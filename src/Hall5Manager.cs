/*
 * Once the nameless enemy is defeated, waits until persistent data has finished saving and
 * loading, then loads the "enddemo" scene.
 */
using UnityEngine;
using System.Collections;

public class Hall5Manager : MonoBehaviour
{
    private void NamelessDefeated()
    {
        StartCoroutine(LoadLvl());
    }

    IEnumerator LoadLvl()
    {
        PersistentData pData = PersistentData.FindPersistenData();
        while (pData != null && (pData.Saving || pData.Loading))
        {
            yield return 0;
        }

        Application.LoadLevel("enddemo");
    }
}
