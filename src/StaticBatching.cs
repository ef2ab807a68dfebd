using UnityEngine;

public class StaticBatching : MonoBehaviour {
	//GameObject to fill in, leave empty to... really, it does nothing, don't think on using it
	public GameObject staticBatchRoot;
	public GameObject[] toCombine;

	//Make static batch
	void Awake () {
		// With an empty list, the children of staticBatchRoot are combined instead.
		if (toCombine.Length > 0) {
			StaticBatchingUtility.Combine (toCombine, staticBatchRoot);
		} else {
			StaticBatchingUtility.Combine (	staticBatchRoot);
		}
	}
}
