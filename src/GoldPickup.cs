/*
 * Handles a soul pickup placed in a level: it is removed on load once its switch is active.
 * Otherwise, touching it marks the switch, stops the glow, shows the pickup message and adds
 * soulAmount to the saved coins, with optional narration. The object is destroyed deleteIn seconds
 * later.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GoldPickup : MonoBehaviour
{
    public int soulAmount;

    public E_PSwitchs itemSwitch = E_PSwitchs.PS_NULL;

    public float deleteIn = 3f;

    public String narrationName = String.Empty;

    private PersistentData pData;
    private ParticleSystem particles;
    private TextManager txtMgr;

    #region A/E

    private void Awake()
    {
        pData = PersistentData.FindPersistenData();
        txtMgr = TextManager.FindTextManager();
        particles = GetComponent<ParticleSystem>();
        if (pData.Switchs.IsActive(itemSwitch))
        {
            // Si ya se ha dado el evento, desaparezco
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Sets the amount added on pickup; unlike SoulScript gold, no gear or combo multiplier is
    /// applied here.
    /// </summary>
    public void setDrop(int newAmount)
    {
        soulAmount = newAmount;
    }

    #endregion


    #region Triggers

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            ForceEnter();
        }
    }

    public void ForceEnter()
    {
        // Desactivo el collider
        if (GetComponent<Collider>() != null)
        {
            // Disabled first so that the coins cannot be added twice by further trigger events.
            GetComponent<Collider>().enabled = false;
        }

        // Marco el evento del cofre
        pData.Switchs.Active(itemSwitch);

        // desactivo el brillo
        if (particles != null)
        {
            particles.enableEmission = false;
        }
        // animacion de coger
        if (GetComponent<Animation>() != null)
        {
            // The Animation component is only enabled here; nothing calls Play.
            GetComponent<Animation>().enabled = true;
        }

        // mensaje de pickup
        txtMgr.PickUpSouls();

        // añado las almas
        pData.coins += soulAmount;

        if (!String.IsNullOrEmpty(narrationName))
        {
            LevelEnemies.GetLevelEnemies().PlayNarration(narrationName);
        }

        // The object stays for deleteIn seconds, 3 by default, before it is destroyed.
        StartCoroutine(DeleteThis());
    }


    #endregion

    IEnumerator<WaitForSeconds> DeleteThis()
    {
        yield return new WaitForSeconds(deleteIn);
        Destroy(gameObject);
    }
}
