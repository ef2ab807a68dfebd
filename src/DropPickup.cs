/*
 * Runs a collectible item in the level that the player takes by walking into its trigger, or that
 * other code can collect by calling ForceEnter. Awake removes the pickup when the PersistentData
 * switch check reports that its event has already happened, so progress kept in those shared
 * switches decides whether it still appears. ForceEnter disables the collider, moves the memory
 * sequence on, marks the switch and adds itemCode to the inventory. It then shows either an
 * indexed narration or a plain pickup message and updates the memory and item achievements. Last
 * come sound, a one-time tutorial, an optional SendMessage and delayed destruction.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DropPickup : MonoBehaviour
{
    public int itemCode = -1;
    public E_PSwitchs itemSwitch = E_PSwitchs.PS_NULL;
    public int switchValue = 1;
    public float deleteIn = 3f;
    public AudioClip pickUpSound;
    public E_PSwitchs[] inOrderMemories;
    public E_PSwitchs[] inOrderObjects;
    public string narrationName = String.Empty;
    public Animation anim;
    private bool consumableTutorial;
    public GameObject tutorial;
    public string onPickMsg = String.Empty;
    public GameObject msgTarget;
    public InteractArea narrationText;
    public String[] narrationTitles;
    public String[] narrationTexts;
    public String[] narrationAudios;

    private PersistentData pData;
    private LevelEnemies lvlEnemies;
    private ParticleSystem particles;
    private TextManager txtMgr;

    private void Awake()
    {
        pData = PersistentData.FindPersistenData();
        lvlEnemies = LevelEnemies.GetLevelEnemies();
        txtMgr = TextManager.FindTextManager();
        particles = GetComponent<ParticleSystem>();
        // Destroy takes effect only at the end of the frame, so the rest of Awake still runs for a
        // pickup that is being removed.
        if (pData.Switchs.GreaterThan(itemSwitch, switchValue))
        {
            // Si ya se ha dado el evento, desaparezco
            Destroy(gameObject);
        }
        if (itemCode >= 0)
        {
            // Decided here and again in setDrop, so a later code also sets which tutorial is chosen.
            consumableTutorial = pData.getGear(itemCode).gearType == GearType.Consumable;
        }
    }

    /// <summary>
    /// Can be called after Awake to give a different item; a negative code means no item is added
    /// and the consumable flag is cleared.
    /// </summary>
    public void setDrop(int newItemCode)
    {
        itemCode = newItemCode;
        consumableTutorial = itemCode >= 0 && PersistentData.FindPersistenData().getGear(itemCode).gearType == GearType.Consumable;
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            ForceEnter();
        }
    }

    /// <summary>
    /// Public so other scripts can collect the pickup without a physical trigger.
    /// </summary>
    public void ForceEnter()
    {
        // Desactivo el collider
        if (GetComponent<Collider>() != null)
        {
            // Disabled first so that staying in or re-entering the trigger cannot run the pickup a
            // second time.
            GetComponent<Collider>().enabled = false;
        }

        // Memorias
        ActivateMemoriesInOrder();

        // Marco el evento del cofre
        pData.Switchs.IncreaseUpTo(itemSwitch, switchValue);

        // Añado el item
        bool itemPickedUp = true;
        // With no item code the pickup counts as picked up, so the plain message can still be
        // shown.
        if (itemCode >= 0)
        {
            // Whatever AddToInventory returns decides only whether the plain pickup message
            // appears; the narration branch ignores it.
            itemPickedUp = pData.AddToInventory(itemCode);
        }

        // Mensajes
        if (narrationTexts.Length > 0)
        {
            // Counted after ActivateMemoriesInOrder has run, so a memory activated just now is
            // included if it is listed in inOrderObjects; with three active, entry 2 of the
            // narration arrays is shown.
            int memCount = CountActiveMemories() - 1;
            txtMgr.ShowNarration(narrationTitles[memCount], narrationTexts[memCount], narrationAudios[memCount]);
            // The coroutine is started on the text manager, so destroying this object after
            // deleteIn seconds does not stop it.
            txtMgr.StartCoroutine(txtMgr.PickupNarrationItem(itemCode, gameObject, true, deleteIn));

            // Achievement memorias
            int memoriesCount = SwitchRangeCount(E_PSwitchs.MESSENGER_MALEKITH1, E_PSwitchs.MESSENGER_MALEKITH5) +
                SwitchRangeCount(E_PSwitchs.MESSENGER_NAMELESS1, E_PSwitchs.MESSENGER_NAMELESS5) +
                SwitchRangeCount(E_PSwitchs.MESSENGER_NASCAL1, E_PSwitchs.MESSENGER_NASCAL5) +
                SwitchRangeCount(E_PSwitchs.MESSENGER_ERIOL1, E_PSwitchs.MESSENGER_ERIOL5) +
                SwitchRangeCount(E_PSwitchs.MESSENGER_JONATHAN1, E_PSwitchs.MESSENGER_JONATHAN5);
            // Importante: si se añade un nuevo switch de memoria hay que actualizar esta linea
            if (pData.Switchs.AchievementEarned(Achievements.ALL_MEMORIES, SwitchValue.LesserOrEqual, memoriesCount, 25))
            {
                // SwitchRangeCount is inclusive at both ends, so each MESSENGER range counts every
                // switch from its first to its last enum value, and the total is passed with a cap
                // of 25.
                pData.Switchs.SetAchievement(Achievements.ALL_MEMORIES, SwitchTriggerType.IncreaseUpTo, memoriesCount, 25);
            }
        }
        else
        {
            // The plain message needs a present and enabled text manager and a successful
            // inventory add.
            if (txtMgr != null && txtMgr.enabled && itemPickedUp)
            {
                txtMgr.PickupItem(itemCode, gameObject, true, deleteIn);
            }
        }

        // Achievement items
        int totalItems = 128;
        // The count is rebuilt from the switches on every pickup, not incremented, so items picked
        // up out of order or recounted give the same total.
        if (pData.Switchs.AchievementEarned(Achievements.ALL_ITEMS_FOUND, SwitchValue.Different, totalItems, totalItems))
        {
            // The ranges are walked by integer enum value, so any switches declared between a
            // range's two ends are counted as well.
            int count = SwitchRangeCount(E_PSwitchs.ITEM000, E_PSwitchs.ITEM024) +
                SwitchRangeCount(E_PSwitchs.ITEM025, E_PSwitchs.ITEM034) +
                SwitchRangeCount(E_PSwitchs.ITEM035, E_PSwitchs.ITEM054) +
                SwitchRangeCount(E_PSwitchs.ITEM055, E_PSwitchs.ITEM074) +
                SwitchRangeCount(E_PSwitchs.ITEM075, E_PSwitchs.ITEM106) +
                SwitchRangeCount(E_PSwitchs.ITEM107, E_PSwitchs.ITEM108) +
                SwitchRangeCount(E_PSwitchs.ITEM109, E_PSwitchs.ITEM109) +
                SwitchRangeCount(E_PSwitchs.ITEM110, E_PSwitchs.ITEM127);
            pData.Switchs.SetAchievement(Achievements.ALL_ITEMS_FOUND, SwitchTriggerType.IncreaseUpTo, count, totalItems);
        }

        // desactivo el brillo
        if (particles != null)
        {
            // Stops new glow particles; particles already emitted play out.
            particles.enableEmission = false;
        }

        // animacion
        if (anim != null)
        {
            anim.Play();
        }

        // Sound, tutorial, message and the delayed destroy all depend on LevelEnemies being
        // present; without it the object is left in the scene.
        if (lvlEnemies != null)
        {
            // Sonido
            if (pickUpSound != null)
            {
                lvlEnemies.PlaySound(pickUpSound);
            }

            // Tutorial
            if (tutorial != null && !TutorialDone())
            {
                // Tells LevelEnemies which tutorial to show: 2 for a consumable item, 1 for any
                // other.
                lvlEnemies.tutorial = consumableTutorial ? 2 : 1;
                Instantiate(tutorial);
                // Recorded right away, so the same kind of tutorial is not created again on a
                // later pickup.
                CompleteTutorial();
            }

            // Msg
            if (msgTarget != null && !String.IsNullOrEmpty(onPickMsg))
            {
                msgTarget.SetActive(true);
                msgTarget.SendMessage(onPickMsg);
            }

            // The pickup stays for deleteIn seconds, 3 by default, after the pickup before it is
            // destroyed.
            StartCoroutine(DeleteThis());
        }
    }

    /// <summary>
    /// FIRSTITEM records which tutorials have been seen: 1 for the non-consumable one, 2 for the
    /// consumable one and 3 for both. A kind counts as done when its own value or 3 is set.
    /// </summary>
    private bool TutorialDone()
    {
        if (pData.IsNewGamePlus)
        {
            return true;// no aparece el tutorial si no es la primera partida para ese personaje
        }
        if (consumableTutorial)
        {
            return pData.Switchs.EqualValue(E_PSwitchs.FIRSTITEM, 2) ||
                pData.Switchs.EqualValue(E_PSwitchs.FIRSTITEM, 3);
        }
        else
        {
            return pData.Switchs.EqualValue(E_PSwitchs.FIRSTITEM, 1) ||
                pData.Switchs.EqualValue(E_PSwitchs.FIRSTITEM, 3);
        }
    }

    /// <summary>
    /// Combines the kind just shown with the one already recorded: from 0 a consumable sets 2, and
    /// a later non-consumable then finds 2 and sets 3.
    /// </summary>
    private void CompleteTutorial()
    {
        if (consumableTutorial)
        {
            if (pData.Switchs.EqualValue(E_PSwitchs.FIRSTITEM, 1))
            {
                pData.Switchs.IncreaseUpTo(E_PSwitchs.FIRSTITEM, 3);
            }
            else
            {
                pData.Switchs.IncreaseUpTo(E_PSwitchs.FIRSTITEM, 2);
            }
        }
        else
        {
            if (pData.Switchs.EqualValue(E_PSwitchs.FIRSTITEM, 2))
            {
                pData.Switchs.IncreaseUpTo(E_PSwitchs.FIRSTITEM, 3);
            }
            else
            {
                pData.Switchs.IncreaseUpTo(E_PSwitchs.FIRSTITEM, 1);
            }
        }
    }

    /// <summary>
    /// Counts active switches from start to end inclusive; if start comes after end the loop never
    /// runs and 0 is returned.
    /// </summary>
    private int SwitchRangeCount(E_PSwitchs start, E_PSwitchs end)
    {
        int count = 0;
        for (int i = (int)start; i <= (int)end; i++)
        {
            if (pData.Switchs.IsActive((E_PSwitchs)i))
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Turns on the memory whose index equals the number of inOrderObjects already active, so each
    /// pickup moves the sequence forward by one. Once every entry is used, nothing more is
    /// activated.
    /// </summary>
    private void ActivateMemoriesInOrder()
    {
        int memCount = CountActiveMemories();

        // Activo la siguiente memoria
        if (inOrderMemories.Length > memCount)
        {
            pData.Switchs.Active(inOrderMemories[memCount]);
        }
    }

    /// <summary>
    /// Recounted from the switches each time rather than stored, so it always matches saved
    /// progress.
    /// </summary>
    private int CountActiveMemories()
    {
        int memCount = 0;
        foreach (E_PSwitchs sw in inOrderObjects)
        {
            if (pData.Switchs.IsActive(sw))
            {
                memCount++;
            }
        }
        return memCount;
    }

    IEnumerator<WaitForSeconds> DeleteThis()
    {
        yield return new WaitForSeconds(deleteIn);
        Destroy(gameObject);
    }
}
