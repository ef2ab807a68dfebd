// Stand-in for the Unity engine's object model: Object, GameObject, Component, Behaviour.
// Objects live in the current scene or are assets (prefabs, placeholders from Resources); a
// destroyed object compares equal to null and is false in a bool test. AddComponent runs Awake
// and OnEnable at once on an active scene object; Destroy takes effect at the end of the frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		static int s_NextId;
		internal int m_InstanceID = ++s_NextId;
		internal bool m_Destroyed;
		string m_Name = string.Empty;

		// A component's name is its object's name, as in the engine.
		public string name
		{
			get
			{
				Component c = this as Component;
				return c != null && c.m_GameObject != null ? c.m_GameObject.name : m_Name;
			}
			set
			{
				Component c = this as Component;
				if (c != null && c.m_GameObject != null) c.m_GameObject.name = value;
				else m_Name = value;
			}
		}

		internal static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return o is Object ? this == (Object)o : (o == null && IsNull(this)); }
		public override int GetHashCode() { return m_InstanceID; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public static void Destroy(Object obj) { Engine.Destroy(obj); }
		public static void DestroyObject(Object obj) { Engine.Destroy(obj); }
		public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }

		/// <summary>
		/// Unity's own DontDestroyOnLoad only works on a root object or a component on one, and
		/// warns and does nothing otherwise. This stub instead marks the root of whatever hierarchy
		/// the target is in.
		/// </summary>
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target is Component ? ((Component)target).gameObject : null);
			if (go != null) go.transform.root.gameObject.m_DontDestroy = true;
		}

		public static Object FindObjectOfType(Type type) { return Engine.FindObjects(type, false).FirstOrDefault(); }
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		// The array is made of the asked type, as the engine's is, so that it casts to that type's array.
		public static Object[] FindObjectsOfType(Type type) { return Typed(type, Engine.FindObjects(type, false)); }
		public static T[] FindObjectsOfType<T>() where T : Object { return Engine.FindObjects(typeof(T), false).Cast<T>().ToArray(); }
		public static Object[] FindSceneObjectsOfType(Type type) { return Typed(type, Engine.FindObjects(type, false)); }

		static Object[] Typed(Type type, IEnumerable<Object> found)
		{
			Object[] all = found.ToArray();
			Object[] typed = (Object[])Array.CreateInstance(type, all.Length);
			Array.Copy(all, typed, all.Length);
			return typed;
		}

		public static Object Instantiate(Object original) { return Cloner.Instantiate(original, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Instantiate(original, position, rotation); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Instantiate(original, null, null); }
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal Transform m_Transform;
		internal bool m_ActiveSelf = true;
		internal bool m_IsAsset;
		internal bool m_DontDestroy;
		string m_Tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			m_Transform = new Transform();
			m_Transform.m_GameObject = this;
			m_Components.Add(m_Transform);
			Engine.Register(this);
		}

		public Transform transform { get { return m_Transform; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any int is kept here. Unity reports an error for a layer outside 0 to 31.
		/// </summary>
		public int layer { get; set; }
		/// <summary>
		/// Any string is accepted as a tag here, and null becomes "Untagged". Unity throws for a
		/// tag that is not defined in its tag list.
		/// </summary>
		public string tag { get { return m_Tag; } set { m_Tag = value ?? "Untagged"; } }
		/// <summary>
		/// This is internal here, while Unity's GameObject.CompareTag is public. Any string is
		/// compared, whereas Unity reports a tag that is not defined as an error.
		/// </summary>
		internal bool CompareTag(string t) { return m_Tag == t; }

		public bool activeSelf { get { return m_ActiveSelf; } }
		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = m_Transform; t != null; t = t.m_Parent)
					if (!t.m_GameObject.m_ActiveSelf) return false;
				return true;
			}
		}
		// In the scene: not a prefab or other asset, and not destroyed.
		internal bool inScene { get { return !m_Destroyed && !m_Transform.root.gameObject.m_IsAsset; } }
		internal bool live { get { return inScene && activeInHierarchy; } }

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value) return;
			bool wasLive = live;
			m_ActiveSelf = value;
			Engine.ActivationChanged(this, wasLive);
		}

		/// <summary>
		/// A tag that is not defined gives null in this stub, unlike Unity, which throws.
		/// </summary>
		public static GameObject FindWithTag(string tag)
		{
			return Engine.LiveObjects().FirstOrDefault(g => g.m_Tag == tag);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type) { return AddComponent(type, true); }
		/// <summary>
		/// DisallowMultipleComponent is not read here, so a second copy of such a component is
		/// added. Unity refuses it and logs an error.
		/// </summary>
		internal Component AddComponent(Type type, bool addRequired)
		{
			if (addRequired)
				foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
					if (rc.m_Type != null && GetComponent(rc.m_Type) == null) AddComponent(rc.m_Type);
			Component c = (Component)System.Activator.CreateInstance(type, true);
			c.m_GameObject = this;
			m_Components.Add(c);
			Engine.ComponentAdded(c);
			return c;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components) if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public T[] GetComponents<T>() { return m_Components.Where(c => !c.m_Destroyed && c is T).Cast<T>().ToArray(); }
		public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>(false).FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return m_Transform.SelfAndDescendants().Where(t => includeInactive || t.m_GameObject.activeInHierarchy)
				.SelectMany(t => t.m_GameObject.GetComponents<T>()).ToArray();
		}
		internal Component[] GetComponentsInChildren(Type type)
		{
			return m_Transform.SelfAndDescendants().Where(t => t.m_GameObject.activeInHierarchy)
				.SelectMany(t => t.m_GameObject.m_Components.Where(c => !c.m_Destroyed && type.IsInstanceOfType(c))).ToArray();
		}

		// Without a value the method that takes none is called, as the engine does.
		public void SendMessage(string methodName) { Messages.Send(this, methodName, null, false, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { Messages.Send(this, methodName, null, false, options); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			Messages.Send(this, methodName, value, true, options);
		}
		/// <summary>
		/// This is internal and has only this overload here. Unity's BroadcastMessage is public and
		/// has shorter overloads too.
		/// </summary>
		internal void BroadcastMessage(string methodName, object value, SendMessageOptions options)
		{
			bool any = false;
			foreach (Transform t in m_Transform.SelfAndDescendants().ToList())
				any |= Messages.Send(t.m_GameObject, methodName, value, true, SendMessageOptions.DontRequireReceiver);
			if (!any && options == SendMessageOptions.RequireReceiver) Messages.NoReceiver(this, methodName);
		}
	}

	public class Component : Object
	{
		internal GameObject m_GameObject;

		public GameObject gameObject { get { return m_GameObject; } }
		public Transform transform { get { return m_GameObject.m_Transform; } }
		public string tag { get { return m_GameObject.tag; } set { m_GameObject.tag = value; } }
		public bool CompareTag(string tag) { return m_GameObject.CompareTag(tag); }

		public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
		public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
		public Component[] GetComponentsInChildren(Type type) { return m_GameObject.GetComponentsInChildren(type); }

		public void SendMessage(string methodName) { m_GameObject.SendMessage(methodName); }
		public void SendMessage(string methodName, SendMessageOptions options) { m_GameObject.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value) { m_GameObject.SendMessage(methodName, value); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { m_GameObject.SendMessage(methodName, value, options); }
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
		{
			bool any = false;
			for (Transform t = transform; t != null; t = t.m_Parent)
				any |= Messages.Send(t.m_GameObject, methodName, value, true, SendMessageOptions.DontRequireReceiver);
			if (!any && options == SendMessageOptions.RequireReceiver) Messages.NoReceiver(m_GameObject, methodName);
		}
	}

	public class Behaviour : Component
	{
		[SerializeField] bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value) return;
				m_Enabled = value;
				Engine.EnabledChanged(this);
			}
		}
		public bool isActiveAndEnabled { get { return m_Enabled && m_GameObject.activeInHierarchy; } }
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
}
