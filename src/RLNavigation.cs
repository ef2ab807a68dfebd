/*
 * Cycles the UI camera's selection through a fixed list of GameObjects when the pad shoulder
 * buttons, the pad triggers or, optionally, the left/right keys are pressed. Each frame, Update
 * checks three gates (the inventory manager allows it, the key-setting and last-input delays have
 * passed, and a pad is connected if level enemies exist), then moves the selection one step
 * forward or back with wrap-around. NextItem and PreviousItem report the same neighbours without
 * moving anything.
 */
using UnityEngine;

/// <summary>
/// This utils script is created to search in the aproximate target that the script that controls the menu's navigation
/// is assigned to. It is not directly placed on the target because this one must propagate respecting NGUI architecture.
/// </summary>
public class RLNavigation : MonoBehaviour {

    /// <summary>
    /// Ordered ring of selectable objects; stepping past either end wraps to the other end.
    /// </summary>
    public GameObject[] navigationElements;

    public bool usingTriggers = false;
    public bool alterMainButton=false;
    public bool alsoLeftRight = false;

    /// <summary>
    /// Index the next step counts from; it only moves when alterMainButton is set, otherwise every
    /// press picks the same neighbour of element 0.
    /// </summary>
    private int mainButtonSelected = 0;

    private PersistentData pData;
    private LevelEnemies lvlEnemies;

    public InventoryManager inventoryMgr;

    private void Awake()
    {
        pData = PersistentData.FindPersistenData();
        lvlEnemies = LevelEnemies.GetLevelEnemies();
    }

    public void Reset()
    {
        mainButtonSelected = 0;
    }

    /// <summary>
    /// With three elements and mainButtonSelected at 2, the result wraps to element 0.
    /// </summary>
    public GameObject NextItem()
    {
        int nextItemIndex = mainButtonSelected + 1;
        if (nextItemIndex >= navigationElements.Length)
            nextItemIndex = 0;

        return navigationElements[nextItemIndex];
    }

    public GameObject PreviousItem()
    {
        // With mainButtonSelected at 0, this wraps to the last element.
        int previousItemIndex = mainButtonSelected - 1;
        if (previousItemIndex < 0)
            previousItemIndex = navigationElements.Length - 1;

        return navigationElements[previousItemIndex];	
    }

    private bool available
    {
        get
        {
            // No inventory manager means navigation is always allowed.
            return (inventoryMgr == null || inventoryMgr.TriggerNavigationAvailable);
        }
    }

    private void Update()
    {
        if(available)
        {
            // A negative UISetKey.started blocks navigation; a press must also come at least 0.25
            // s after that time and 0.25 s after the last UI input.
            if (UISetKey.started >= 0.0f && Time.realtimeSinceStartup >= UISetKey.started + 0.25f && UICamera.lastInputAt + 0.25f < Time.realtimeSinceStartup)
            {
                if (lvlEnemies == null || lvlEnemies.PadConnected)
                {
                    // Short-circuiting means pData is only queried when alsoLeftRight is set.
                    if ((!usingTriggers && InputManager.PadR1Pressed()) || ( usingTriggers && InputManager.PadRTriggerPressed()) || ( alsoLeftRight && pData.GetKeyWithoutPad( "right", PressStyle.DOWN)) )
                    {
                        int nextItemIndex = mainButtonSelected + 1;
                        if (nextItemIndex >= navigationElements.Length)
                            nextItemIndex = 0;

                        if( alterMainButton )
                            mainButtonSelected = nextItemIndex;

                        UICamera.selectedObject = navigationElements[nextItemIndex];
                        // Stamping the input time makes the 0.25 s gate above debounce the next
                        // step.
                        UICamera.lastInputAt = Time.realtimeSinceStartup;
                    }
                    else if ((!usingTriggers && InputManager.PadL1Pressed()) || (usingTriggers && InputManager.PadLTriggerPressed()) || (alsoLeftRight && pData.GetKeyWithoutPad("left" , PressStyle.DOWN)))
                    {

                        int previousItemIndex = mainButtonSelected - 1;
                        if (previousItemIndex < 0)
                            previousItemIndex = navigationElements.Length - 1;

                        if( alterMainButton )
                            mainButtonSelected = previousItemIndex;

                        UICamera.selectedObject = navigationElements[previousItemIndex];
                        UICamera.lastInputAt = Time.realtimeSinceStartup;
                    }
                }
            }
        }
    }
	
}
