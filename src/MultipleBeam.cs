/*
 * Fires totalBeams shots from a prefab list, one at a time, and then destroys itself. Each
 * ShotType field chooses how a beam picks its prefab, spawn position, rotation, delay and target:
 * in order with wrap-around, at random, or by the beam's prefab index. Targets are fetched once in
 * Start from LevelEnemies according to the target field, and each shot's Kame gets its assigned
 * target.
 */
using UnityEngine;
using System.Collections;

public class MultipleBeam : MonoBehaviour {
	public int totalBeams = 5;
	public Vector3[] shotsPos, shotsRot;
	public ShotType posicionInicial;
	public float[] delayBetweenShots;
	public ShotType delayStyle;
	public GameObject[] shotPrefabs;
	public ShotType prefabInstanceStyle;
	public Kame.StartFaceTarget target;
	public ShotType tipoApuntado;
	public bool eliminarSobrantes;
	public ShotType rayosSobrantes;

	private LevelEnemies lvlEnemies;
	private GameObject[] targets;

	void Start () {
		lvlEnemies = LevelEnemies.GetLevelEnemies();
		targets = GetTargets(); 
		StartCoroutine(shotAll());		
	}

	private IEnumerator shotAll () {
		for (int i = 0; i < totalBeams; i++) {
			int prefabIndex = -1;
			// With eliminarSobrantes set, beams beyond the number of found targets are not fired,
			// but their delay still applies.
			if ((targets != null && i < targets.Length) || !eliminarSobrantes) {
				prefabIndex = GetIndex(i, prefabInstanceStyle, shotPrefabs.Length);
				if (prefabIndex >= 0) {
					// Player-aimed shots are instantiated directly; the others are spawned through
					// the player's SpawnEffect.
					GameObject instancedShot = target == Kame.StartFaceTarget.Player? (GameObject) Instantiate(shotPrefabs[prefabIndex],
						transform.TransformPoint(GetPosition(i, prefabIndex)), transform.rotation * GetRotation(i, prefabIndex)) : 
						lvlEnemies.playerInfo.SpawnEffect(shotPrefabs[prefabIndex],
							transform.TransformPoint(GetPosition(i, prefabIndex)), transform.rotation * GetRotation(i, prefabIndex), null, false).gameObject;

					Kame info = instancedShot.GetComponent<Kame>();
					GameObject nextTarget = GetNextTarget(i);
					if (info && nextTarget != null) {
						if (nextTarget.GetComponent<WeakSpot>() != null)
							info.extraHeight = Vector3.zero;
						if (target != Kame.StartFaceTarget.Player)
							info.target = nextTarget;
						else {
							// seeksForPlayer makes the shot re-acquire the player every frame in
							// Kame.LateUpdate.
							info.seeksForPlayer = true;
							info.target = nextTarget;
						}
					}
				}
			}
			float delay = GetDelay(i, prefabIndex);
			if (delay > 0)
				yield return new WaitForSeconds(delay);
		}

		// Waits one frame before the spawner removes itself.
		yield return 0;
		Destroy(gameObject);
	}

	private GameObject GetNextTarget (int index) {
		if (targets == null || targets.Length == 0) return null;
		// Beams past the number of targets use the rayosSobrantes style; PorRayo gives them no
		// target.
		ShotType style = index < targets.Length? tipoApuntado : rayosSobrantes;
		if (style == ShotType.PorRayo) return null;
		return targets[GetIndex(index, style, targets.Length)];
	}

	private Vector3 GetPosition (int index, int prefabIndex) {
		if (shotsPos.Length == 0)
			return Vector3.zero;
		switch (posicionInicial) {
		case ShotType.PorRayo:
			// PorRayo indexes positions by the prefab index, so each prefab keeps its own spawn
			// point.
			return shotsPos[prefabIndex];
		default:
			return shotsPos[GetIndex(index, posicionInicial, shotsPos.Length)];
		}
	}

	private Quaternion GetRotation (int index, int prefabIndex) {
		Quaternion rotation = Quaternion.identity;
		if (shotsRot.Length == 0)
			return rotation;
		switch (posicionInicial) {
		case ShotType.PorRayo:
			rotation.eulerAngles = shotsRot[prefabIndex];
			return rotation;
		default:
			rotation.eulerAngles = shotsRot[GetIndex(index, posicionInicial, shotsRot.Length)];
			return rotation;
		}
	}

	private float GetDelay (int index, int prefabIndex) {
		if (delayBetweenShots.Length == 0)
			return 0;
		switch (delayStyle) {
		case ShotType.PorRayo:
			// The prefab index is clamped into the array, so a skipped beam with index -1 uses the
			// first delay.
			return delayBetweenShots[Mathf.Min(Mathf.Max(prefabIndex, 0), delayBetweenShots.Length - 1)];
		default:
			return delayBetweenShots[GetIndex(index, delayStyle, delayBetweenShots.Length)];
		}
	}

	/// <summary>
	/// Ordered styles wrap the index, e.g. beam 7 of 5 slots gives 2, and give -1 for no slots;
	/// any other style returns -1 and that beam is not fired.
	/// </summary>
	private int GetIndex (int index, ShotType type, int max) {
		switch (type) {
		case ShotType.EnOrden:
		case ShotType.PorRayo:
			if (max <= 0) return -1;
			while (index >= max) index -= max;
			return index;
		case ShotType.Aleatorio:
			return Random.Range(0, max);
		default:
			return -1;
		}
	}

	private GameObject[] GetTargets () {
		if (target == Kame.StartFaceTarget.PointedEnemy)
			return lvlEnemies.GetEnemies(totalBeams, true);
		if (target == Kame.StartFaceTarget.ClosestEnemy)
			return lvlEnemies.GetEnemies(totalBeams, false);
		if (target == Kame.StartFaceTarget.Player)
			return new GameObject[]{lvlEnemies.PlayerGObj};
		return null;
	}
}
