// Stand-in for the engine's Instantiate: clones a hierarchy and the serialized state of its
// components, remapping references that point inside the cloned hierarchy to the clones, as the
// engine's serialization does. A script's serialized fields are its public ones and those marked
// [SerializeField] (arrays, lists and [Serializable] classes are copied deeply); the engine's own
// components copy all their fields but those marked [NonSerialized]. NGUI's callbacks (EventDelegate)
// are remapped as references.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class Cloner
	{
		static readonly Assembly s_Engine = typeof(Object).Assembly;

		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
			if (source == null)
			{
				// A material's copy holds its own properties, so changing it leaves the original alone.
				Object copy = original is Material ? ((Material)original).Copy() : (Object)System.Activator.CreateInstance(original.GetType(), true);
				if (!(original is Material)) CopyFields(original, copy, new Dictionary<Object, Object>(), original.GetType(), typeof(Object));
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject clone = null;
			Engine.Silently(() =>
			{
				clone = CloneObjects(source, map);
				clone.m_IsAsset = true; // kept out of the scene until every field is in place
				foreach (KeyValuePair<Object, Object> kv in map.ToList())
					if (kv.Key is Component && !(kv.Key is Transform))
						CopyFields(kv.Key, kv.Value, map, kv.Key.GetType(), typeof(Component));
			});
			clone.name = source.name + "(Clone)";
			clone.transform.m_LocalPosition = position ?? source.transform.position;
			clone.transform.m_LocalRotation = rotation ?? source.transform.rotation;
			clone.transform.m_LocalScale = source.transform.lossyScale;
			bool wasLive = clone.live;
			clone.m_IsAsset = false;
			Engine.ActivationChanged(clone, wasLive);
			return original is Component ? map[original] : clone;
		}

		static GameObject CloneObjects(GameObject src, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(src.name);
			go.layer = src.layer;
			go.tag = src.tag;
			go.m_ActiveSelf = src.m_ActiveSelf;
			map[src] = go;
			map[src.transform] = go.transform;
			go.transform.m_LocalPosition = src.transform.m_LocalPosition;
			go.transform.m_LocalRotation = src.transform.m_LocalRotation;
			go.transform.m_LocalScale = src.transform.m_LocalScale;
			foreach (Component c in src.m_Components)
				if (!(c is Transform) && !c.m_Destroyed) map[c] = go.AddComponent(c.GetType(), false);
			foreach (Transform child in src.transform.m_Children)
			{
				if (child.m_GameObject.m_Destroyed) continue;
				GameObject cc = CloneObjects(child.m_GameObject, map);
				cc.transform.m_Parent = go.transform;
				go.transform.m_Children.Add(cc.transform);
			}
			return go;
		}

		/// <summary>As the engine's serialization does for a new script, fills its serialized fields
		/// that are null: strings become empty, arrays and lists empty, [Serializable] classes new.</summary>
		internal static void InitSerialized(object target, Type type, int depth)
		{
			if (depth > 7) return;
			for (Type t = type; t != null && t.Assembly != s_Engine && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!Serialized(f) || f.GetValue(target) != null) continue;
					Type ft = f.FieldType;
					if (ft == typeof(string)) f.SetValue(target, string.Empty);
					else if (ft.IsArray && ft.GetArrayRank() == 1) f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
					else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(target, System.Activator.CreateInstance(ft));
					else if (ft.IsClass && UserSerializable(ft) && ft.GetConstructor(Type.EmptyTypes) != null)
					{
						object v = System.Activator.CreateInstance(ft);
						InitSerialized(v, ft, depth + 1);
						f.SetValue(target, v);
					}
				}
		}

		static bool UserSerializable(Type vt)
		{
			return vt.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(vt)
				&& !vt.Assembly.GetName().Name.StartsWith("System") && vt.Assembly != typeof(object).Assembly && vt.Assembly != s_Engine;
		}

		static bool Serialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsNotSerialized || f.IsInitOnly) return false;
			if (f.DeclaringType.Assembly == s_Engine) return true;
			return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
		}

		static void CopyFields(object from, object to, Dictionary<Object, Object> map, Type type, Type stopAt)
		{
			for (Type t = type; t != null && t != stopAt && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!Serialized(f)) continue;
					object v;
					if (TryClone(f.GetValue(from), f.FieldType, map, f.DeclaringType.Assembly == s_Engine, out v)) f.SetValue(to, v);
				}
		}

		static bool TryClone(object value, Type type, Dictionary<Object, Object> map, bool engineField, out object result)
		{
			result = value;
			if (value == null) return true;
			Object o = value as Object, mapped;
			if (o != null)
			{
				if (map.TryGetValue(o, out mapped)) result = mapped;
				return true;
			}
			Type vt = value.GetType();
			if (vt.IsValueType || value is string) return true;
			if (vt.IsArray && vt.GetArrayRank() == 1)
			{
				Array src = (Array)value;
				Array dst = Array.CreateInstance(vt.GetElementType(), src.Length);
				for (int i = 0; i < src.Length; i++)
				{
					object e;
					if (!TryClone(src.GetValue(i), vt.GetElementType(), map, engineField, out e)) return false;
					dst.SetValue(e, i);
				}
				result = dst;
				return true;
			}
			if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList dst = (IList)System.Activator.CreateInstance(vt);
				foreach (object item in (IList)value)
				{
					object e;
					if (!TryClone(item, vt.GetGenericArguments()[0], map, engineField, out e)) return false;
					dst.Add(e);
				}
				result = dst;
				return true;
			}
			if (UserSerializable(vt))
			{
				object copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(vt);
				CopyFields(value, copy, map, vt, typeof(object));
				InitSerialized(copy, vt, 1);  // serialization holds no null array, string or class inside
				result = copy;
				return true;
			}
			// An NGUI callback is kept as its target and method: a target inside the hierarchy
			// gives the clone's callback the clone of that target.
			EventDelegate del = value as EventDelegate;
			if (del != null && del.mCallback.Target is Object && map.TryGetValue((Object)del.mCallback.Target, out mapped))
			{
				result = new EventDelegate((EventDelegate.Callback)Delegate.CreateDelegate(typeof(EventDelegate.Callback), mapped, del.mCallback.Method));
				return true;
			}
			// Anything else is not serialized: a script keeps its own initial value, an engine
			// component shares the reference.
			return engineField;
		}
	}
}
