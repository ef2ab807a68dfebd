/*
 * Reads once, at Start, whether the configured persistent switch is active and exposes the answer
 * in isActive, which is not refreshed afterwards.
 */
using UnityEngine;

public class TestingTrigger : MonoBehaviour {
    PersistentSwitchs Switchs;
    public bool isActive;

    public E_PSwitchs trigger;

    void Start() {
        Switchs = PersistentData.FindPersistenData().Switchs;
        CheckSwitchs();
    }

    void CheckSwitchs() {
        isActive = Switchs.IsActive(trigger);
    }

}
