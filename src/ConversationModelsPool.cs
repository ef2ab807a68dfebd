/*
 * On Awake, instantiates each configured conversation model once and parents it under parent, or
 * under this transform when parent is unset. Each instance gets its stored local transform and is
 * kept in an array. Callers can get all instances or look one up by a substring of its name.
 */
using UnityEngine;
using System.Collections;

public class ConversationModelsPool : MonoBehaviour {

	public ConversationModel[] allModels;

	public Transform parent;

	private GameObject[] instancedModels = new GameObject[0];

	void Awake () {
		if (parent == null) parent = transform;

		instancedModels = new GameObject[0];

		// Entries without a model are skipped, so instance indexes need not match allModels
		// indexes.
		foreach (ConversationModel model in allModels) {
			if (model.model != null) {
				Transform g = Instantiate(model.model).transform;
				g.parent = parent;
				g.localPosition = model.localPos;
				g.localScale = model.localScale;
				g.localEulerAngles = model.eulerRot;
				// Copies the prefab name so that Find matches against it instead of the name with
				// the "(Clone)" suffix that Instantiate adds.
				g.name = model.model.name;

				System.Array.Resize(ref instancedModels, instancedModels.Length+1);
				instancedModels[instancedModels.Length-1] = g.gameObject;

				g.gameObject.SetActive(true);
			}
		}
	}

	IEnumerator ActiveModelForOneFrame(GameObject model) {
		model.SetActive(true);
		yield return 0;
		model.SetActive(false);
	}

	public GameObject[] GetInstancedModels() {
		return instancedModels;
	}

	public Transform Find(string modelName) {
		foreach (GameObject model in instancedModels) {
			// Substring match where the first hit in instancing order wins, so "Guard" would also
			// return an instance named "GuardCaptain".
			if (model.name.Contains(modelName)) {
				return model.transform;
			}
		}

		return null;
	}
}
