// Stand-in for the Unity engine's MonoBehaviour, coroutines and yield instructions.
// Coroutines run their first step at once; `yield return null` or a number waits a frame,
// WaitForSeconds waits scaled time, a Coroutine or AsyncOperation waits for its end. Coroutines
// stop when their object is deactivated or destroyed (disabling the script does not stop them).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Routine;
		internal string m_MethodName;
		internal bool m_Done;
		internal int m_ResumeFrame;
		internal float m_ResumeTime = float.NegativeInfinity;
		internal object m_WaitFor;

		internal bool Ready
		{
			get
			{
				if (m_WaitFor is Coroutine) return ((Coroutine)m_WaitFor).m_Done;
				if (m_WaitFor is AsyncOperation) return ((AsyncOperation)m_WaitFor).isDone;
				return Time.frameCount >= m_ResumeFrame && Time.time >= m_ResumeTime;
			}
		}

		// Runs the routine to its next yield and records what it waits for.
		internal void Step()
		{
			bool more;
			try
			{
				more = m_Routine.MoveNext();
			}
			catch (Exception e)
			{
				Engine.LogException(e);
				more = false;
			}
			if (!more || m_Done)
			{
				m_Done = true;
				return;
			}
			object y = m_Routine.Current;
			m_WaitFor = null;
			m_ResumeFrame = Time.frameCount + 1;
			m_ResumeTime = float.NegativeInfinity;
			if (y is WaitForSeconds) m_ResumeTime = Time.time + ((WaitForSeconds)y).m_Seconds;
			else if (y is Coroutine || y is AsyncOperation) m_WaitFor = y;
			else if (y is IEnumerator) m_WaitFor = m_Owner.StartCoroutine((IEnumerator)y);
		}
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool m_Awoken, m_Started, m_EnableCalled;
		internal readonly List<Coroutine> m_Coroutines = new List<Coroutine>();

		public Coroutine StartCoroutine(IEnumerator routine) { return Start(routine, null); }

		public Coroutine StartCoroutine(string methodName) { return StartByName(methodName, null, false); }

		public Coroutine StartCoroutine(string methodName, object value) { return StartByName(methodName, value, true); }

		Coroutine StartByName(string methodName, object value, bool hasValue)
		{
			object r = Messages.Invoke(this, methodName, value, hasValue, false);
			return r is IEnumerator ? Start((IEnumerator)r, methodName) : null;
		}

		Coroutine Start(IEnumerator routine, string methodName)
		{
			if (routine == null) return null;
			if (!m_GameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + m_GameObject.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { m_Owner = this, m_Routine = routine, m_MethodName = methodName };
			m_Coroutines.Add(c);
			Engine.s_Coroutines.Add(c);
			c.Step();
			return c;
		}

		public void StopCoroutine(string methodName)
		{
			// As in the engine, only coroutines started by name can be stopped by name.
			foreach (Coroutine c in m_Coroutines) if (c.m_MethodName == methodName) c.m_Done = true;
			m_Coroutines.RemoveAll(c => c.m_Done);
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in m_Coroutines) c.m_Done = true;
			m_Coroutines.Clear();
		}

		public void Invoke(string methodName, float time)
		{
			Engine.s_Invokes.Add(new Engine.PendingInvoke { owner = this, method = methodName, time = Time.time + time });
		}
	}
}
