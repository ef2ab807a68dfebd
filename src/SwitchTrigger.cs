/*
 * Base for switch-driven components: Start finds the shared persistent data and caches its switch
 * store. OnTriggerSwitch then reads and writes that store according to a switch's trigger style.
 */
using UnityEngine;

public class SwitchTrigger : MonoBehaviour {
    protected PersistentData pData;
    protected PersistentSwitchs Switchs;
    
    protected void Start() {
        pData = PersistentData.FindPersistenData();
        Switchs = pData.Switchs;
    }
    /// <summary>
    /// Returns the switch's resulting on state; Inverse flips the current state on each call.
    /// </summary>
    protected bool OnTriggerSwitch(Switch affectedSwitch) {
        if (affectedSwitch.triggerStyle == SwitchTriggerStyle.Inverse) {
            bool newState = !Switchs.IsActive(affectedSwitch.switchCode);
            Switchs.Active(affectedSwitch.switchCode, newState);
            return newState;
        }
        // Activate passes triggerValue to IncreaseUpTo and reports true whatever the value was
        // before.
        if (affectedSwitch.triggerStyle == SwitchTriggerStyle.Activate) {
            Switchs.IncreaseUpTo(affectedSwitch.switchCode, affectedSwitch.triggerValue);
            return true;
        }
        if (affectedSwitch.triggerStyle == SwitchTriggerStyle.Deactivate) {
            Switchs.Active(affectedSwitch.switchCode, false);
            return false;
        }
        // Any other style leaves the switch untouched and reports false.
        return false;
    }
}
