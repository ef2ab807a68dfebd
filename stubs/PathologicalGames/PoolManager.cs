// Stand-in for PoolManager (Path-o-logical Games), namespace PathologicalGames.
// Does: a SpawnPool registers itself in PoolManager.Pools under poolName in Awake (its GameObject's
// name when poolName is empty) and leaves in OnDestroy. Spawn reuses an instance of the same prefab
// that this pool spawned before and that is now inactive (src "despawns" with SetActive(false));
// otherwise it instantiates the prefab. Either way the instance is parented under the pool, placed,
// and activated. Instances destroyed by their users are forgotten.
// Doesn't: Despawn, preloading, culling/limits, spawn/despawn messages, or pool events.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
	public static class PoolManager
	{
		public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
	}

	/// <summary>The live pools, keyed by pool name.</summary>
	public class SpawnPoolsDict
	{
		readonly Dictionary<string, SpawnPool> pools = new Dictionary<string, SpawnPool>();

		internal SpawnPoolsDict() { }

		public SpawnPool this[string key]
		{
			get
			{
				SpawnPool pool;
				if (key == null || !pools.TryGetValue(key, out pool) || pool == null)
					throw new KeyNotFoundException("No SpawnPool named '" + key + "' is registered.");
				return pool;
			}
		}

		internal int Count { get { return pools.Count; } }
		internal bool Contains(string key) { SpawnPool p; return key != null && pools.TryGetValue(key, out p) && p != null; }
		internal void Add(SpawnPool pool) { pools[pool.poolName] = pool; }
		internal void Remove(SpawnPool pool)
		{
			SpawnPool current;
			if (pool.poolName != null && pools.TryGetValue(pool.poolName, out current) && ReferenceEquals(current, pool))
				pools.Remove(pool.poolName);
		}
		internal void Clear() { pools.Clear(); }
	}

	[System.Serializable]
	public class PrefabPool
	{
		public Transform prefab;
	}

	public class SpawnPool : MonoBehaviour
	{
		public string poolName = "";
		public List<PrefabPool> _perPrefabPoolOptions = new List<PrefabPool>();

		// Every instance this pool made, by prefab.
		readonly Dictionary<Transform, List<Transform>> instances = new Dictionary<Transform, List<Transform>>();

		void Awake()
		{
			if (string.IsNullOrEmpty(poolName)) poolName = gameObject.name;
			PoolManager.Pools.Add(this);
		}

		void OnDestroy()
		{
			PoolManager.Pools.Remove(this);
		}

		/// <summary>Spawns at the prefab's own position and rotation, as Instantiate(original) would.</summary>
		public Transform Spawn(Transform prefab)
		{
			if (prefab == null) throw new System.ArgumentNullException("prefab");
			return Spawn(prefab, prefab.position, prefab.rotation);
		}

		public Transform Spawn(Transform prefab, Vector3 pos, Quaternion rot)
		{
			if (prefab == null) throw new System.ArgumentNullException("prefab");
			List<Transform> list;
			if (!instances.TryGetValue(prefab, out list)) instances[prefab] = list = new List<Transform>();
			list.RemoveAll(t => t == null);

			Transform inst = null;
			foreach (Transform t in list)
				if (!t.gameObject.activeSelf) { inst = t; break; }
			if (inst == null)
			{
				inst = (Transform)Object.Instantiate((Object)prefab, pos, rot);
				list.Add(inst);
			}
			inst.parent = transform;
			inst.position = pos;
			inst.rotation = rot;
			inst.gameObject.SetActive(true);
			return inst;
		}

		// Test helper: how many instances of the prefab this pool holds (active or not).
		internal int CountOf(Transform prefab)
		{
			List<Transform> list;
			if (!instances.TryGetValue(prefab, out list)) return 0;
			list.RemoveAll(t => t == null);
			return list.Count;
		}
	}
}
