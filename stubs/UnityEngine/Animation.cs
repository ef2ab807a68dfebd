// Stand-in for the Unity engine's animation and audio. Nothing is posed or heard: a legacy
// Animation plays its clips by the (scaled) clock and reports isPlaying until a clip's length
// has run; an Animator holds its parameters and its current state (a test enters a state as the
// engine would when a transition fires, with the root motion its clip would give); an AudioSource
// plays by the real-time clock.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

	public class AnimationClip : Object
	{
		internal float m_Length;
		public AnimationClip() { }
		internal AnimationClip(string name, float length)
		{
			this.name = name;
			m_Length = length;
		}
		public float length { get { return m_Length; } }
		public float frameRate { get; set; } = 30f;
	}

	public class AnimationState
	{
		internal string m_Name;
		internal AnimationClip m_Clip;
		internal bool m_Playing;
		float m_AnchorTime, m_AnchorPos, m_Speed = 1f;

		public AnimationClip clip { get { return m_Clip; } }
		public float length { get { return m_Clip.length; } }
		public WrapMode wrapMode { get; set; }

		public float speed
		{
			get { return m_Speed; }
			set
			{
				float t = time;
				m_Speed = value;
				time = t;
			}
		}

		public float time
		{
			get { return m_Playing ? m_AnchorPos + (Time.time - m_AnchorTime) * m_Speed : m_AnchorPos; }
			set
			{
				m_AnchorPos = value;
				m_AnchorTime = Time.time;
			}
		}

		internal bool Running
		{
			get
			{
				if (!m_Playing) return false;
				if (wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong || wrapMode == WrapMode.ClampForever) return true;
				float t = time;
				return m_Speed >= 0f ? t < length : t > 0f;
			}
		}

		internal void Play()
		{
			time = m_Speed >= 0f ? 0f : length;
			m_Playing = true;
		}

		internal void Stop()
		{
			m_Playing = false;
			m_AnchorPos = 0f;
		}
	}

	public class Animation : Behaviour, IEnumerable
	{
		[SerializeField] AnimationClip m_Clip;
		[SerializeField] List<AnimationClip> m_Clips = new List<AnimationClip>();
		[NonSerialized] List<AnimationState> m_States;

		public AnimationClip clip { get { return m_Clip; } set { m_Clip = value; } }

		List<AnimationState> States
		{
			get
			{
				if (m_States == null)
				{
					m_States = new List<AnimationState>();
					foreach (AnimationClip c in m_Clips) m_States.Add(new AnimationState { m_Name = c.name, m_Clip = c });
				}
				return m_States;
			}
		}

		/// <summary>Adds a clip under a name, as the engine's editor would.</summary>
		internal void AddClip(AnimationClip clip, string newName)
		{
			m_Clips.Add(clip);
			States.Add(new AnimationState { m_Name = newName, m_Clip = clip });
			if (m_Clip == null) m_Clip = clip;
		}

		public AnimationState this[string name] { get { return States.FirstOrDefault(s => s.m_Name == name); } }
		public IEnumerator GetEnumerator() { return States.ToList().GetEnumerator(); }

		public AnimationClip GetClip(string name)
		{
			AnimationState s = this[name];
			return s != null ? s.clip : null;
		}

		public bool Play() { return m_Clip != null && Play(m_Clip.name); }
		public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }
		public bool Play(string animation, PlayMode mode)
		{
			AnimationState s = this[animation];
			if (s == null) return false;
			foreach (AnimationState o in States) if (o != s) o.Stop();
			s.Play();
			return true;
		}

		public void Stop() { foreach (AnimationState s in States) s.Stop(); }
		public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.Running; }
		public bool isPlaying { get { return States.Any(s => s.Running); } }
	}

	public struct AnimatorStateInfo
	{
		internal string m_Name;
		internal float m_Length, m_Normalized;
		public bool IsName(string name)
		{
			return name == m_Name || "Base Layer." + name == m_Name || name == "Base Layer." + m_Name;
		}
		public float length { get { return m_Length; } }
		public float normalizedTime { get { return m_Normalized; } }
	}

	public struct AnimatorClipInfo
	{
		internal AnimationClip m_Clip;
		public AnimationClip clip { get { return m_Clip; } }
	}

	public class Animator : Behaviour
	{
		[NonSerialized] Dictionary<string, object> m_Params = new Dictionary<string, object>();
		[NonSerialized] string m_State = "Base Layer.idle";
		[NonSerialized] float m_StateStart, m_StateLength = 1f;
		// The root motion of the current state's clip, per second in the object's space, weighted by
		// a float parameter as a blend tree from a still clip to that one would.
		[NonSerialized] Vector3 m_RootMotion;
		[NonSerialized] string m_RootBlend;

		public bool applyRootMotion { get; set; }
		public float speed { get; set; } = 1f;
		public int layerCount { get { return 1; } }

		T Get<T>(string name)
		{
			object v;
			return m_Params.TryGetValue(name, out v) && v is T ? (T)v : default(T);
		}

		public bool GetBool(string name) { return Get<bool>(name); }
		public void SetBool(string name, bool value) { m_Params[name] = value; }
		public float GetFloat(string name) { return Get<float>(name); }
		public void SetFloat(string name, float value) { m_Params[name] = value; }
		public void SetFloat(string name, float value, float dampTime, float deltaTime) { m_Params[name] = value; }
		public int GetInteger(string name) { return Get<int>(name); }
		public void SetInteger(string name, int value) { m_Params[name] = value; }
		public void SetLayerWeight(int layerIndex, float weight) { }

		/// <summary>Enters a state by its name ("Base Layer.name" or "name").</summary>
		public void Play(string stateName) { Enter(stateName, 1f); }

		/// <summary>Enters a state whose clip lasts length seconds, as a transition would.</summary>
		internal void Enter(string stateName, float length)
		{
			Enter(stateName, length, Vector3.zero, null);
		}

		/// <summary>Enters a state whose clip moves the root by rootMotion per second, times the
		/// float parameter blend when one is named.</summary>
		internal void Enter(string stateName, float length, Vector3 rootMotion, string blend)
		{
			m_State = stateName.Contains(".") ? stateName : "Base Layer." + stateName;
			m_StateStart = Time.time;
			m_StateLength = length;
			m_RootMotion = rootMotion;
			m_RootBlend = blend;
		}

		/// <summary>Applies this frame's root motion, as the engine does after Update when
		/// applyRootMotion is on: through the CharacterController if there is one.</summary>
		internal void ApplyRootMotion(float dt)
		{
			if (!applyRootMotion || m_RootMotion == Vector3.zero) return;
			Vector3 delta = transform.rotation * m_RootMotion * (m_RootBlend != null ? GetFloat(m_RootBlend) : 1f) * speed * dt;
			CharacterController cc = GetComponent<CharacterController>();
			if (cc != null && cc.enabled) cc.Move(delta);
			else transform.position += delta;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			float n = m_StateLength > 0f ? (Time.time - m_StateStart) * speed / m_StateLength : 1f;
			return new AnimatorStateInfo { m_Name = m_State, m_Length = m_StateLength, m_Normalized = n };
		}

		public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
		{
			return new[] { new AnimatorClipInfo { m_Clip = new AnimationClip(m_State.Substring(m_State.LastIndexOf('.') + 1), m_StateLength) } };
		}
	}

	public class AudioClip : Object
	{
		internal float m_Length;
		internal AudioClip() { }
		internal AudioClip(string name, float length)
		{
			this.name = name;
			m_Length = length;
		}
		public float length { get { return m_Length; } }
	}

	public enum AudioRolloffMode { Logarithmic, Linear, Custom }

	public class AudioSource : Behaviour
	{
		[NonSerialized] bool m_Playing, m_Paused;
		[NonSerialized] float m_Start, m_PausedAt;
		/// <summary>Clips played, in order (PlayOneShot included), for a listener of the output.</summary>
		[NonSerialized] internal List<AudioClip> m_Played = new List<AudioClip>();

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;
		public bool bypassReverbZones { get; set; }
		public float minDistance { get; set; } = 1f;
		public float maxDistance { get; set; } = 500f;
		public float spatialBlend { get; set; }
		public float spread { get; set; }
		public AudioRolloffMode rolloffMode { get; set; }

		public bool isPlaying
		{
			get
			{
				if (!m_Playing || m_Paused || clip == null) return false;
				return loop || (Time.realtimeSinceStartup - m_Start) * Math.Abs(pitch) < clip.length;
			}
		}

		/// <summary>Plays the clip from its start; on a paused source it resumes where it paused, as the engine does.</summary>
		public void Play()
		{
			if (m_Paused) { UnPause(); return; }
			m_Playing = true;
			m_Paused = false;
			m_Start = Time.realtimeSinceStartup;
			if (clip != null) m_Played.Add(clip);
		}

		public void Stop() { m_Playing = m_Paused = false; }

		public void Pause()
		{
			if (!m_Playing || m_Paused) return;
			m_Paused = true;
			m_PausedAt = Time.realtimeSinceStartup;
		}

		internal void UnPause()
		{
			if (!m_Paused) return;
			m_Paused = false;
			m_Start += Time.realtimeSinceStartup - m_PausedAt;
		}

		public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
		public void PlayOneShot(AudioClip clip, float volumeScale) { if (clip != null) m_Played.Add(clip); }
	}
}
