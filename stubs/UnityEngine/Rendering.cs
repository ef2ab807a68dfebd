// Stand-in for the Unity engine's rendering side. Nothing is drawn: renderers, materials, lights,
// cameras, particles, the screen, quality settings, the cursor and the immediate-mode GUI hold the
// values the scripts give them. Cameras do real projection math for the point conversions.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Texture : Object { }

	public class RenderTexture : Texture { }

	public class Texture2D : Texture
	{
		/// <summary>
		/// The width and height are ignored in this stub; Unity's Texture2D keeps them as its width
		/// and height.
		/// </summary>
		public Texture2D(int width, int height) { }
	}

	public class Material : Object
	{
		Dictionary<string, object> m_Props = new Dictionary<string, object> { { "_Color", Color.white } };

		public bool HasProperty(string propertyName) { return m_Props.ContainsKey(propertyName); }
		public Color GetColor(string propertyName) { object v; return m_Props.TryGetValue(propertyName, out v) && v is Color ? (Color)v : new Color(0f, 0f, 0f, 0f); }
		public void SetColor(string propertyName, Color color) { m_Props[propertyName] = color; }
		public float GetFloat(string propertyName) { object v; return m_Props.TryGetValue(propertyName, out v) && v is float ? (float)v : 0f; }
		public void SetFloat(string propertyName, float value) { m_Props[propertyName] = value; }
		public void SetVector(string propertyName, Vector4 vector) { m_Props[propertyName] = vector; }
		public Vector2 mainTextureOffset { get; set; }
		internal Material Copy()
		{
			return new Material { name = name, m_Props = new Dictionary<string, object>(m_Props), mainTextureOffset = mainTextureOffset };
		}
	}

	public class Renderer : Component
	{
		[SerializeField] bool m_Enabled = true;
		[SerializeField] Material[] m_Materials;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		/// <summary>
		/// Here only the enabled flag and the object's active state count; in Unity, isVisible is
		/// true only while some camera renders the renderer.
		/// </summary>
		public bool isVisible { get { return m_Enabled && m_GameObject.activeInHierarchy; } }
		public Material material
		{
			get { return materials[0]; }
			set { materials = new[] { value }; }
		}
		/// <summary>Set once StaticBatchingUtility.Combine has taken this renderer.</summary>
		internal bool isPartOfStaticBatch;
		[NonSerialized] bool m_Instanced;
		// As in the engine, a renderer's materials are copied for it on first use, so that
		// changing them changes this renderer alone.
		public Material[] materials
		{
			get
			{
				if (m_Materials == null || m_Materials.Length == 0) m_Materials = new[] { new Material() };
				else if (!m_Instanced) m_Materials = m_Materials.Select(m => m == null ? null : m.Copy()).ToArray();
				m_Instanced = true;
				return m_Materials;
			}
			set
			{
				m_Materials = value;
				m_Instanced = true;
			}
		}
	}

	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }

	public class Light : Behaviour
	{
		public float intensity { get; set; } = 1f;
	}

	public enum DepthTextureMode { None = 0, Depth = 1 }

	public class Camera : Behaviour
	{
		public float fieldOfView { get; set; } = 60f;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
		public DepthTextureMode depthTextureMode { get; set; }

		/// <summary>The first enabled camera tagged "MainCamera".</summary>
		public static Camera main
		{
			get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera")); }
		}

		float Aspect { get { return (float)Screen.width * rect.width / (Screen.height * rect.height); } }

		// Half-size of the view at distance z.
		Vector2 Half(float z)
		{
			float h = orthographic ? orthographicSize : z * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			return new Vector2(h * Aspect, h);
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			Vector2 half = Half(local.z);
			if (half.y == 0f) return new Vector3(0.5f, 0.5f, local.z);
			return new Vector3(local.x / half.x * 0.5f + 0.5f, local.y / half.y * 0.5f + 0.5f, local.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Vector2 half = Half(position.z);
			Vector3 local = new Vector3((position.x - 0.5f) * 2f * half.x, (position.y - 0.5f) * 2f * half.y, position.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			return new Vector3((rect.x + v.x * rect.width) * Screen.width, (rect.y + v.y * rect.height) * Screen.height, v.z);
		}
	}

	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
	}

	public class ParticleSystem : Component
	{
		bool m_Playing = true;
		public bool enableEmission { get; set; } = true;
		public float duration { get; set; } = 5f;
		internal bool isPlaying { get { return m_Playing; } }
		public void Play() { m_Playing = true; }
		public void Stop() { m_Playing = false; }
		/// <summary>The playback position in seconds, advanced by Simulate.</summary>
		internal float time;
		public void Simulate(float t, bool withChildren, bool restart)
		{
			time = restart ? t : time + t;
			// Simulate leaves the system playing in this stub, while Unity's Simulate pauses the
			// system after fast-forwarding it.
			m_Playing = true;
		}
	}

	public class ParticleEmitter : Component
	{
		public bool emit { get; set; } = true;
	}

	public class RenderSettings
	{
		public static Material skybox { get; set; }
	}

	public enum QualityLevel { Fastest, Fast, Simple, Good, Beautiful, Fantastic }

	/// <summary>The project's quality levels (its settings are not in the scripts): five, as many
	/// as LevelEnemies' shadow table holds, named from "Very Low" to "Very High".</summary>
	public class QualitySettings
	{
		static int s_Level;
		public static string[] names { get { return new[] { "Very Low", "Low", "Medium", "High", "Very High" }; } }
		public static int GetQualityLevel() { return s_Level; }
		public static void SetQualityLevel(int index, bool applyExpensiveChanges)
		{
			s_Level = Math.Max(0, Math.Min(index, names.Length - 1));
			PlayerPrefs.SetInt(LevelKey, s_Level);
		}
		public static QualityLevel currentLevel { get { return (QualityLevel)s_Level; } }
		public static float shadowDistance { get; set; }
		public static int vSyncCount { get; set; }
		/// <summary>The level is kept between starts, as the engine keeps it, in the PlayerPrefs file.</summary>
		const string LevelKey = "Engine QualityLevel";
		internal static void Reset()
		{
			s_Level = PlayerPrefs.GetInt(LevelKey, 3);
			shadowDistance = 150f;
			vSyncCount = 1;
		}
	}

	public struct Resolution
	{
		internal int m_Width, m_Height;
		public int width { get { return m_Width; } }
		public int height { get { return m_Height; } }
	}

	public class Screen
	{
		public static int width { get; private set; }
		public static int height { get; private set; }
		public static bool fullScreen { get; set; }
		public static Resolution[] resolutions
		{
			get
			{
				// This is a fixed list of three sizes, whatever the display; Unity lists the modes
				// the monitor supports.
				return new[] { new Resolution { m_Width = 1280, m_Height = 720 }, new Resolution { m_Width = 1600, m_Height = 900 },
					new Resolution { m_Width = 1920, m_Height = 1080 } };
			}
		}
		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
			fullScreen = fullscreen;
			PlayerPrefs.SetInt(WidthKey, width);
			PlayerPrefs.SetInt(HeightKey, height);
			PlayerPrefs.SetInt(FullScreenKey, fullscreen ? 1 : 0);
		}
		/// <summary>Size and full screen are kept between starts, as the engine keeps them, in the
		/// PlayerPrefs file.</summary>
		const string WidthKey = "Engine Screen Width", HeightKey = "Engine Screen Height", FullScreenKey = "Engine Screen FullScreen";
		internal static void Reset()
		{
			width = PlayerPrefs.GetInt(WidthKey, 1280);
			height = PlayerPrefs.GetInt(HeightKey, 720);
			fullScreen = PlayerPrefs.GetInt(FullScreenKey, 1) == 1;
		}
	}

	public enum CursorLockMode { None, Locked, Confined }
	public enum CursorMode { Auto, ForceSoftware }

	public class Cursor
	{
		public static bool visible { get; set; } = true;
		public static CursorLockMode lockState { get; set; }
		internal static Texture2D s_Texture;
		/// <summary>
		/// Only the texture is kept: the hotspot and cursor mode are ignored here, though Unity
		/// uses them to place and draw the cursor.
		/// </summary>
		public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { s_Texture = texture; }
	}

	public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }

	public sealed class GUILayoutOption { }

	public class GUI
	{
		public static Color color { get; set; } = Color.white;
		public static void DrawTexture(Rect position, Texture image) { }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { }
	}

	public class GUILayout
	{
		/// <summary>Labels drawn this frame, for a reader of the screen.</summary>
		internal static readonly List<string> s_Labels = new List<string>();
		public static void Label(string text, params GUILayoutOption[] options) { s_Labels.Add(text); }
	}

	public class Gizmos
	{
		public static Color color { get; set; }
		public static Matrix4x4 matrix { get; set; }
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawIcon(Vector3 center, string name) { }
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawRay(Vector3 from, Vector3 direction) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}

	public class StaticBatchingUtility
	{
		// Nothing is drawn, so combining only marks the renderers taken: the root's children, or
		// the objects given.
		public static void Combine(GameObject staticBatchRoot)
		{
			foreach (Renderer r in staticBatchRoot.GetComponentsInChildren<Renderer>()) r.isPartOfStaticBatch = true;
		}
		public static void Combine(GameObject[] gos, GameObject staticBatchRoot)
		{
			foreach (GameObject go in gos) foreach (Renderer r in go.GetComponents<Renderer>()) r.isPartOfStaticBatch = true;
		}
	}

	public enum NavMeshPathStatus { PathComplete, PathPartial, PathInvalid }

	public sealed class NavMeshPath
	{
		public Vector3[] corners { get; internal set; } = new Vector3[0];
		public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;
	}

	/// <summary>No navigation mesh is baked: every path is the straight line between its ends.</summary>
	public sealed class NavMesh
	{
		public const int AllAreas = -1;
		public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
		{
			path.corners = new[] { sourcePosition, targetPosition };
			path.status = NavMeshPathStatus.PathComplete;
			return true;
		}
	}
}
