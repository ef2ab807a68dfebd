/*
 * Keeps one instance of toCreate alive; a coroutine checks each frame and instantiates a new copy
 * once the previous one has been destroyed.
 */
using UnityEngine;
using System.Collections;

public class InfiniteCreation : MonoBehaviour {

	public GameObject toCreate;

	protected GameObject instance;

	void Start () {
		StartCoroutine(instantiateForever());
	}

	IEnumerator instantiateForever () {
		while (true) {
			if (instance == null) {
				instance = Instantiate(toCreate);
			}

			yield return 0;
		}
	}
}
