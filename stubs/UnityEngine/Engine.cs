// The engine stand-in's player loop: it does the engine's part for the scripts and no more.
// It keeps the scene's objects, calls the messages by name (Awake, OnEnable, Start, FixedUpdate,
// Update, LateUpdate, OnGUI, OnDisable, OnDestroy, the trigger messages, OnLevelWasLoaded), runs
// coroutines and Invoke, applies animators' root motion before LateUpdate, destroys at the end
// of the frame and loads scenes (a loaded scene is empty unless the start or a test has
// registered a builder for it). Only the start (host/) and the tests drive it, through its
// internal members.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class Engine
	{
		internal struct PendingInvoke
		{
			internal MonoBehaviour owner;
			internal string method;
			internal float time;
		}

		static readonly List<GameObject> s_Objects = new List<GameObject>();
		static readonly List<Component> s_Components = new List<Component>();
		static readonly List<Object> s_ToDestroy = new List<Object>();
		internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		internal static readonly List<PendingInvoke> s_Invokes = new List<PendingInvoke>();
		static readonly Dictionary<string, int> s_LevelIndex = new Dictionary<string, int>();

		/// <summary>Builders of the scenes by name: a loaded scene holds what its builder makes.</summary>
		internal static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
		/// <summary>Exceptions thrown by scripts; the engine logs them and goes on, as Unity does.</summary>
		internal static readonly List<Exception> Errors = new List<Exception>();

		internal static string s_PendingLevel;
		internal static AsyncOperation s_PendingAsync;
		internal static int s_LoadedLevel;

		/// <summary>Forgets every object and resets the clock, input and settings: a new process.</summary>
		internal static void Reset(string level = "")
		{
			foreach (GameObject go in s_Objects) go.m_Destroyed = true;
			foreach (Component c in s_Components) c.m_Destroyed = true;
			s_Objects.Clear();
			s_Components.Clear();
			s_ToDestroy.Clear();
			s_Coroutines.Clear();
			s_Invokes.Clear();
			s_LevelIndex.Clear();
			Scenes.Clear();
			Errors.Clear();
			s_PendingLevel = null;
			s_PendingAsync = null;
			Time.Reset();
			Input.Reset();
			PlayerPrefs.Reload();
			Resources.s_Loaded.Clear();
			// Seeded with the same value on every reset, so runs repeat exactly; Unity seeds its
			// random generator differently at each start.
			Random.s_Random = new System.Random(1);
			Application.Reset(level);
			s_LoadedLevel = LevelIndex(level);
			Screen.Reset();
			QualitySettings.Reset();
			AudioListener.volume = 1f;
			Physics.s_Ignored.Clear();
			Physics.s_Overlaps.Clear();
			Cursor.visible = true;
			Cursor.lockState = CursorLockMode.None;
			Debug.isDebugBuild = false;
		}

		internal static int LevelIndex(string name)
		{
			int i;
			// Indices follow the order in which names are first asked for: after Reset the
			// starting level gets 0 and the next new name gets 1. Unity's loadedLevel is instead
			// the scene's index in the build settings.
			if (!s_LevelIndex.TryGetValue(name ?? "", out i)) s_LevelIndex[name ?? ""] = i = s_LevelIndex.Count;
			return i;
		}

		internal static void Register(GameObject go) { s_Objects.Add(go); }

		internal static IEnumerable<GameObject> LiveObjects() { return s_Objects.Where(g => g.live).ToList(); }

		internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
		{
			if (type == typeof(GameObject)) return s_Objects.Where(g => g.inScene && (includeInactive || g.activeInHierarchy)).Cast<Object>().ToList();
			return s_Components.Where(c => !c.m_Destroyed && type.IsInstanceOfType(c) && c.m_GameObject.inScene
				&& (includeInactive || c.m_GameObject.activeInHierarchy)).Cast<Object>().ToList();
		}

		// ---------------------------------------------------------------- lifecycle

		static bool s_Silent;

		/// <summary>Runs body without lifecycle messages (used while a clone is being assembled).</summary>
		internal static void Silently(Action body)
		{
			bool was = s_Silent;
			s_Silent = true;
			try { body(); }
			finally { s_Silent = was; }
		}

		internal static void ComponentAdded(Component c)
		{
			s_Components.Add(c);
			if (c is MonoBehaviour) Cloner.InitSerialized(c, c.GetType(), 0);
			if (s_Silent) return;
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && c.m_GameObject.live) Wake(mb);
		}

		static void Wake(MonoBehaviour mb)
		{
			if (!mb.m_Awoken)
			{
				mb.m_Awoken = true;
				Messages.Invoke(mb, "Awake", null, false, true);
			}
			if (mb.enabled && !mb.m_EnableCalled && !mb.m_Destroyed && mb.m_GameObject.live)
			{
				mb.m_EnableCalled = true;
				Messages.Invoke(mb, "OnEnable", null, false, true);
			}
		}

		static void Sleep(MonoBehaviour mb)
		{
			if (mb.m_EnableCalled)
			{
				mb.m_EnableCalled = false;
				Messages.Invoke(mb, "OnDisable", null, false, true);
			}
		}

		/// <summary>Sends Awake/OnEnable or OnDisable through a hierarchy whose activity changed.</summary>
		internal static void ActivationChanged(GameObject go, bool wasLive)
		{
			if (s_Silent) return;
			bool isLive = go.live;
			if (isLive == wasLive) return;
			foreach (Transform t in go.transform.SelfAndDescendants().ToList())
			{
				GameObject g = t.m_GameObject;
				if (isLive && !g.live) continue;
				foreach (MonoBehaviour mb in g.m_Components.OfType<MonoBehaviour>().ToList())
				{
					if (mb.m_Destroyed) continue;
					if (isLive) Wake(mb);
					else
					{
						Sleep(mb);
						mb.StopAllCoroutines();
					}
				}
			}
		}

		internal static void EnabledChanged(Behaviour b)
		{
			MonoBehaviour mb = b as MonoBehaviour;
			if (s_Silent || mb == null || !b.m_GameObject.live) return;
			if (b.enabled) Wake(mb);
			else Sleep(mb);
		}

		internal static void Destroy(Object obj)
		{
			if (!Object.IsNull(obj) && !s_ToDestroy.Contains(obj)) s_ToDestroy.Add(obj);
		}

		internal static void DestroyNow(Object obj)
		{
			if (Object.IsNull(obj)) return;
			GameObject go = obj as GameObject;
			Component comp = obj as Component;
			if (go != null)
			{
				List<Transform> all = go.transform.SelfAndDescendants().ToList();
				foreach (Transform t in all)
					foreach (MonoBehaviour mb in t.m_GameObject.m_Components.OfType<MonoBehaviour>().ToList())
					{
						Sleep(mb);
						mb.StopAllCoroutines();
					}
				foreach (Transform t in all)
					foreach (MonoBehaviour mb in t.m_GameObject.m_Components.OfType<MonoBehaviour>().ToList())
						if (mb.m_Awoken) Messages.Invoke(mb, "OnDestroy", null, false, true);
				if (go.transform.m_Parent != null) go.transform.m_Parent.m_Children.Remove(go.transform);
				foreach (Transform t in all)
				{
					t.m_GameObject.m_Destroyed = true;
					foreach (Component c in t.m_GameObject.m_Components) c.m_Destroyed = true;
					s_Objects.Remove(t.m_GameObject);
					s_Components.RemoveAll(c => c.m_GameObject == t.m_GameObject);
				}
			}
			else if (comp != null && !(comp is Transform))
			{
				MonoBehaviour mb = comp as MonoBehaviour;
				if (mb != null)
				{
					Sleep(mb);
					mb.StopAllCoroutines();
					if (mb.m_Awoken) Messages.Invoke(mb, "OnDestroy", null, false, true);
				}
				comp.m_Destroyed = true;
				comp.m_GameObject.m_Components.Remove(comp);
				s_Components.Remove(comp);
			}
			else obj.m_Destroyed = true;
		}

		// ---------------------------------------------------------------- frames

		static List<MonoBehaviour> Running()
		{
			return s_Components.OfType<MonoBehaviour>().Where(mb => !mb.m_Destroyed && mb.enabled && mb.m_GameObject.live).ToList();
		}

		static void Call(string message)
		{
			foreach (MonoBehaviour mb in Running())
				if (!mb.m_Destroyed && mb.enabled && mb.m_GameObject.live && mb.m_Started)
					Messages.Invoke(mb, message, null, false, true);
		}

		/// <summary>Runs one frame of dt real seconds (scaled by Time.timeScale for game time).</summary>
		internal static void Step(float dt = 1f / 60f)
		{
			DestroyPending();  // asked for between frames (in Awake at a load): gone before Start
			Time.Advance(dt);
			foreach (MonoBehaviour mb in Running())
				if (!mb.m_Started && !mb.m_Destroyed && mb.enabled && mb.m_GameObject.live)
				{
					mb.m_Started = true;
					Messages.Invoke(mb, "Start", null, false, true);
				}
			// FixedUpdate and the physics step run once per frame whenever game time moved. Unity
			// runs them as many times as whole fixed timesteps fit into the elapsed time, which
			// may be none or several.
			if (Time.deltaTime > 0f)
			{
				Call("FixedUpdate");
				Physics.Simulate();
			}
			Call("Update");
			foreach (PendingInvoke inv in s_Invokes.Where(i => i.time <= Time.time).ToList())
			{
				s_Invokes.Remove(inv);
				if (!inv.owner.m_Destroyed) Messages.Invoke(inv.owner, inv.method, null, false, true);
			}
			foreach (Coroutine c in s_Coroutines.ToList())
			{
				if (c.m_Done || c.m_Owner.m_Destroyed) c.m_Done = true;
				else if (c.Ready) c.Step();
			}
			s_Coroutines.RemoveAll(c => c.m_Done);
			foreach (MonoBehaviour mb in s_Components.OfType<MonoBehaviour>().ToList()) mb.m_Coroutines.RemoveAll(c => c.m_Done);
			foreach (Animator a in Object.FindObjectsOfType<Animator>()) if (a.enabled) a.ApplyRootMotion(Time.deltaTime);
			Call("LateUpdate");
			Event.s_Current = Input.FrameEvent();
			// OnGUI gets one call per frame with a single event. Unity calls it at least for
			// layout and repaint, and again for each input event.
			Call("OnGUI");
			Event.s_Current = null;
			DestroyPending();
			if (s_PendingAsync != null)
			{
				s_PendingAsync.Advance();
				if (s_PendingAsync.m_Progress >= 0.9f && s_PendingLevel == null)
				{
					s_PendingLevel = s_PendingAsync.m_Level;
					s_PendingAsync.m_Progress = 1f;
					s_PendingAsync.isDone = true;
					s_PendingAsync = null;
				}
			}
			if (s_PendingLevel != null) LoadLevelNow();
			Input.EndFrame();
		}

		static void DestroyPending()
		{
			while (s_ToDestroy.Count > 0)
			{
				Object o = s_ToDestroy[0];
				s_ToDestroy.RemoveAt(0);
				DestroyNow(o);
			}
		}

		/// <summary>Runs frames for the given real seconds.</summary>
		internal static void Run(float seconds, float dt = 1f / 60f)
		{
			float end = Time.realtimeSinceStartup + seconds - dt * 0.5f;
			while (Time.realtimeSinceStartup < end) Step(dt);
		}

		/// <summary>Runs frames until done() holds or maxSeconds of real time pass; answers done().</summary>
		internal static bool RunUntil(Func<bool> done, float maxSeconds, float dt = 1f / 60f)
		{
			float end = Time.realtimeSinceStartup + maxSeconds;
			while (!done() && Time.realtimeSinceStartup < end) Step(dt);
			return done();
		}

		static void LoadLevelNow()
		{
			string level = s_PendingLevel;
			s_PendingLevel = null;
			foreach (GameObject go in s_Objects.Where(g => g.inScene && g.transform.m_Parent == null && !g.m_DontDestroy).ToList())
				DestroyNow(go);
			s_Invokes.RemoveAll(i => i.owner.m_Destroyed);
			Application.s_LoadedLevelName = level;
			s_LoadedLevel = LevelIndex(level);
			Debug.Log("Loaded scene \"" + level + "\"");
			Action build;
			if (Scenes.TryGetValue(level, out build)) build();
			foreach (GameObject go in LiveObjects())
				Messages.Send(go, "OnLevelWasLoaded", s_LoadedLevel, false, SendMessageOptions.DontRequireReceiver);
		}

		internal static void LogException(Exception e)
		{
			if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
			Errors.Add(e);
			Console.Error.WriteLine("Exception: " + e);
		}
	}

	/// <summary>Calls methods by name, private ones and those of base classes included.</summary>
	internal static class Messages
	{
		static readonly Dictionary<string, MethodInfo[]> s_Cache = new Dictionary<string, MethodInfo[]>();

		static MethodInfo[] Find(Type type, string name)
		{
			string key = type.AssemblyQualifiedName + "|" + name;
			MethodInfo[] found;
			if (s_Cache.TryGetValue(key, out found)) return found;
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethod && !list.Any(o => o.GetBaseDefinition() == m.GetBaseDefinition()))
						list.Add(m);
			return s_Cache[key] = list.ToArray();
		}

		/// <summary>Calls the named method on one script; a method returning IEnumerator runs as a
		/// coroutine unless returnRoutine asks for the routine itself.</summary>
		internal static object Invoke(MonoBehaviour mb, string name, object value, bool hasValue, bool asCoroutine)
		{
			MethodInfo[] ms = Find(mb.GetType(), name);
			if (ms.Length == 0) return Missing.Value;
			MethodInfo m = ms.FirstOrDefault(x => x.GetParameters().Length == (hasValue ? 1 : 0)) ?? ms[0];
			ParameterInfo[] ps = m.GetParameters();
			object[] args = ps.Length == 0 ? new object[0] : new object[] { Convert(value, ps[0].ParameterType) };
			object result = null;
			try
			{
				result = m.Invoke(mb, args);
			}
			catch (Exception e)
			{
				Engine.LogException(e);
				return null;
			}
			if (asCoroutine && result is System.Collections.IEnumerator) mb.StartCoroutine((System.Collections.IEnumerator)result);
			return result;
		}

		static object Convert(object value, Type to)
		{
			if (value == null) return to.IsValueType ? System.Activator.CreateInstance(to) : null;
			if (to.IsInstanceOfType(value)) return value;
			try { return System.Convert.ChangeType(value, to); }
			catch (Exception) { return value; }
		}

		/// <summary>Sends a message to every script on an active object; answers whether one received it.</summary>
		internal static bool Send(GameObject go, string name, object value, bool hasValue, SendMessageOptions options)
		{
			bool any = false;
			if (go != null && go.live)
				foreach (MonoBehaviour mb in go.m_Components.OfType<MonoBehaviour>().ToList())
					if (!mb.m_Destroyed && Find(mb.GetType(), name).Length > 0)
					{
						any = true;
						Invoke(mb, name, value, hasValue, true);
					}
			if (!any && options == SendMessageOptions.RequireReceiver && go != null && go.live) NoReceiver(go, name);
			return any;
		}

		internal static void NoReceiver(GameObject go, string name)
		{
			Debug.LogError("SendMessage " + name + " has no receiver! (" + go.name + ")");
		}
	}
}
