using UnityEngine;

/**
 * Cambia el respawn de las zonas de muerte en los niveles.
 */
public class SetDeathZoneSpawn : MonoBehaviour
{

	public Transform[] respawnPoints;
    public FallTrigger[] deathZones;
	
    /// <summary>
    /// Points every listed death zone at one respawn point; an index past the array's end throws.
    /// </summary>
    void SetRespawn(int index)
    {
        foreach (FallTrigger fall in deathZones)
        {
            fall.respawnPoint = respawnPoints[index];
        }
    }

    /// <summary>
    /// These parameterless forms exist so SendMessage, which passes no argument, can select points
    /// 0 to 10.
    /// </summary>
    void SetRespawn0()
    {
        SetRespawn(0);
    }

    void SetRespawn1()
    {
        SetRespawn(1);
    }

    void SetRespawn2()
    {
        SetRespawn(2);
    }

    void SetRespawn3()
    {
        SetRespawn(3);
    }

    void SetRespawn4()
    {
        SetRespawn(4);
    }

    void SetRespawn5()
    {
        SetRespawn(5);
    }

    void SetRespawn6()
    {
        SetRespawn(6);
    }

    void SetRespawn7()
    {
        SetRespawn(7);
    }

    void SetRespawn8()
    {
        SetRespawn(8);
    }

    void SetRespawn9()
    {
        SetRespawn(9);
    }

    void SetRespawn10()
    {
        SetRespawn(10);
    }

}
