// Stand-in for NGUI's helpers and motion scripts: NGUITools, BetterList<T> (+ CompareFunc),
// Localization, UIGrid, UIScrollView, UIDraggablePanel, SpringPanel, UICenterOnChild, UITweener,
// TweenColor, UIPlayAnimation and ActiveAnimation.
// Own code written from its callers in src/ and not recalled from the maker's.
// What it does: NGUITools adds children, finds components up the hierarchy, (de)activates objects
// and plays one-shot sounds at soundVolume (kept between starts in PlayerPrefs "Sound"); BetterList
// is a growable array with a stable sort; UIGrid lays its active children out in a row or column
// when repositionNow is set;
// SpringPanel eases a panel's local position toward a target on real time; UICenterOnChild springs
// its panel so a child comes to the panel's origin; TweenColor blends a widget from `from` to `to`
// over its duration; UIPlayAnimation plays its Animation through ActiveAnimation.
// What it doesn't do: no scroll-view dragging or bounds, no localization files (knownLanguages is
// null until a test sets it), no reverse animation playback, no tween curves or loops.
using System.Collections.Generic;
using UnityEngine;

public static class NGUITools
{
	static GameObject sSoundObject;

	public static float soundVolume
	{
		get { return PlayerPrefs.GetFloat("Sound", 1f); }
		set { PlayerPrefs.SetFloat("Sound", value); }
	}

	/// <summary>Plays clip once at soundVolume through a kept AudioSource; null when nothing plays.</summary>
	public static AudioSource PlaySound(AudioClip clip)
	{
		if (clip == null || soundVolume <= 0.01f) return null;
		if (sSoundObject == null)
		{
			sSoundObject = new GameObject("NGUI Sound");
			Object.DontDestroyOnLoad(sSoundObject);
		}
		AudioSource source = sSoundObject.GetComponent<AudioSource>();
		if (source == null) source = sSoundObject.AddComponent<AudioSource>();
		source.PlayOneShot(clip, soundVolume);
		return source;
	}

	/// <summary>Instantiates prefab under parent with a reset local transform and the parent's layer.</summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate<GameObject>(prefab);
		if (go != null && parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	/// <summary>The first T on go or one of its parents, or null.</summary>
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null) return null;
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			T comp = t.GetComponent<T>();
			if (comp != null) return comp;
		}
		return null;
	}

	public static bool GetActive(GameObject go)
	{
		return go != null && go.activeInHierarchy;
	}

	public static void SetActive(GameObject go, bool state)
	{
		if (go != null) go.SetActive(state);
	}
}

/// <summary>A growable list whose live items are buffer[0..size).</summary>
public class BetterList<T>
{
	public delegate int CompareFunc(T left, T right);

	internal T[] buffer = new T[8];
	public int size = 0;

	public T this[int i]
	{
		get { return buffer[i]; }
		set { buffer[i] = value; }
	}

	public void Add(T item)
	{
		if (size == buffer.Length) System.Array.Resize(ref buffer, buffer.Length * 2);
		buffer[size++] = item;
	}

	public bool Contains(T item)
	{
		EqualityComparer<T> eq = EqualityComparer<T>.Default;
		for (int i = 0; i < size; ++i) if (eq.Equals(buffer[i], item)) return true;
		return false;
	}

	/// <summary>Removes the first equal item, keeping the order of the rest.</summary>
	public bool Remove(T item)
	{
		EqualityComparer<T> eq = EqualityComparer<T>.Default;
		for (int i = 0; i < size; ++i)
		{
			if (!eq.Equals(buffer[i], item)) continue;
			--size;
			for (int j = i; j < size; ++j) buffer[j] = buffer[j + 1];
			buffer[size] = default(T);
			return true;
		}
		return false;
	}

	/// <summary>Stable insertion sort: equal items keep their order.</summary>
	public void Sort(CompareFunc comparer)
	{
		for (int i = 1; i < size; ++i)
		{
			T item = buffer[i];
			int j = i - 1;
			while (j >= 0 && comparer(buffer[j], item) > 0) { buffer[j + 1] = buffer[j]; --j; }
			buffer[j + 1] = item;
		}
	}
}

/// <summary>The chosen language and the languages on offer (none loaded here).</summary>
public static class Localization
{
	internal static string[] sKnown;
	internal static string sLanguage = "English";

	public static string[] knownLanguages { get { return sKnown; } }

	public static string language
	{
		get { return sLanguage; }
		set { sLanguage = value; }
	}
}

/// <summary>Lays its active children out in a row (or column) when repositionNow is set.</summary>
public class UIGrid : UIWidgetContainer
{
	public bool repositionNow = false;

	internal bool horizontal = false;
	internal float cellWidth = 200f;
	internal float cellHeight = 200f;

	void Update()
	{
		if (!repositionNow) return;
		repositionNow = false;
		Reposition();
	}

	internal void Reposition()
	{
		int n = 0;
		for (int i = 0; i < transform.childCount; ++i)
		{
			Transform t = transform.GetChild(i);
			if (!t.gameObject.activeSelf) continue;
			float z = t.localPosition.z;
			t.localPosition = horizontal ? new Vector3(cellWidth * n, 0f, z) : new Vector3(0f, -cellHeight * n, z);
			++n;
		}
	}
}

/// <summary>A scrollable panel; only which axes it moves on is kept.</summary>
[RequireComponent(typeof(UIPanel))]
public class UIScrollView : MonoBehaviour
{
	internal bool moveHorizontally = true;
	internal bool moveVertically = false;

	public bool canMoveHorizontally { get { return moveHorizontally; } }
	public bool canMoveVertically { get { return moveVertically; } }
}

/// <summary>The older draggable panel, with the project's extra manualHeight/moveVerticallyForced.</summary>
[RequireComponent(typeof(UIPanel))]
public class UIDraggablePanel : MonoBehaviour
{
	public float manualHeight = 0f;
	public bool moveVerticallyForced = false;

	UIPanel mPanel;

	public UIPanel panel
	{
		get
		{
			if (mPanel == null) mPanel = GetComponent<UIPanel>();
			if (mPanel == null) mPanel = gameObject.AddComponent<UIPanel>();
			return mPanel;
		}
	}
}

/// <summary>Eases its object's local position toward a target, on real time; stops when there.</summary>
public class SpringPanel : MonoBehaviour
{
	internal Vector3 target;
	internal float strength = 10f;
	float mLast = -1f;

	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null) sp = go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		sp.mLast = -1f;
		sp.enabled = true;
		return sp;
	}

	public void StopPanel()
	{
		enabled = false;
	}

	void Update()
	{
		float now = Time.realtimeSinceStartup;
		float dt = mLast < 0f ? Time.deltaTime : now - mLast;
		mLast = now;
		Vector3 pos = transform.localPosition;
		pos = Vector3.Lerp(pos, target, Mathf.Min(1f, strength * dt));
		if (Vector3.Distance(pos, target) < 0.01f)
		{
			pos = target;
			enabled = false;
		}
		transform.localPosition = pos;
	}
}

/// <summary>Springs the panel above it so that a given child ends at the panel's origin.</summary>
public class UICenterOnChild : MonoBehaviour
{
	internal float springStrength = 8f;

	public void CenterOn(Transform target)
	{
		if (target == null) return;
		UIPanel panel = NGUITools.FindInParents<UIPanel>(gameObject);
		if (panel == null) return;
		Transform pt = panel.cachedTransform;
		Vector3 pos = pt.localPosition - pt.InverseTransformPoint(target.position);
		UIScrollView sv = panel.GetComponent<UIScrollView>();
		if (sv != null)
		{
			if (!sv.canMoveHorizontally) pos.x = pt.localPosition.x;
			if (!sv.canMoveVertically) pos.y = pt.localPosition.y;
		}
		SpringPanel.Begin(panel.cachedGameObject, pos, springStrength);
	}
}

/// <summary>Base of tweens: runs a factor from 0 to 1 over duration seconds, then disables itself.</summary>
public abstract class UITweener : MonoBehaviour
{
	internal float duration = 1f;
	internal float factor = 0f;

	protected void Update()
	{
		factor = duration > 0f ? Mathf.Min(1f, factor + Time.deltaTime / duration) : 1f;
		OnUpdate(factor);
		if (factor >= 1f) enabled = false;
	}

	internal abstract void OnUpdate(float f);
}

/// <summary>Blends the colour of the widget on its object from `from` to `to`.</summary>
public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	internal override void OnUpdate(float f)
	{
		UIWidget w = GetComponent<UIWidget>();
		if (w != null) w.color = Color.Lerp(from, to, f);
	}
}

/// <summary>Plays an Animation (its own, or the one set in target) through ActiveAnimation.</summary>
public class UIPlayAnimation : MonoBehaviour
{
	internal Animation target;
	internal string clipName = "";

	public void Play(bool forward)
	{
		Animation anim = target != null ? target : GetComponentInChildren<Animation>();
		if (anim == null) return;
		ActiveAnimation aa = anim.gameObject.GetComponent<ActiveAnimation>();
		if (aa == null) aa = anim.gameObject.AddComponent<ActiveAnimation>();
		aa.Play(anim, clipName, forward);
	}
}

/// <summary>Tracks an Animation being played by the UI.</summary>
public class ActiveAnimation : MonoBehaviour
{
	internal Animation mAnim;

	public bool isPlaying
	{
		get
		{
			Animation anim = mAnim != null ? mAnim : GetComponent<Animation>();
			return anim != null && anim.isPlaying;
		}
	}

	/// <summary>Plays clipName (or the default clip); backwards play is not modelled.</summary>
	internal void Play(Animation anim, string clipName, bool forward)
	{
		mAnim = anim;
		if (string.IsNullOrEmpty(clipName)) anim.Play();
		else anim.Play(clipName);
	}
}
