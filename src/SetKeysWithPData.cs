using UnityEngine;


/// <summary>
/// Local copy for the script that sets the labels of the Game Menu options keys.
/// </summary>
public class SetKeysWithPData : MonoBehaviour {

    void OnEnable ()
    {
        // Refreshes the key labels each time the options become visible.
        UIIntergate.GetIntergate().SetKeysWithPData();
    }
}
