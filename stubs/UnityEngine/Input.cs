// Stand-in for the Unity engine's input: key, button, mouse-button and axis state that the start
// and the tests set (Input.SetKey and the like); "down" and "up" hold for the frame in which the
// state changed. OnGUI's Event.current holds the key or mouse button pressed that frame.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Unity's KeyCode also has per-joystick codes such as Joystick1Button0, which this stub leaves
	/// out.
	/// </summary>
	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
		Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Ampersand = 38, Quote = 39, LeftParen = 40,
		RightParen = 41, Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
		LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127,
		Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
		KeypadPeriod, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
		Numlock = 300, CapsLock, ScrollLock, RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
		RightCommand = 310, LeftCommand, LeftWindows, RightWindows, AltGr, Help, Print, SysReq, Break, Menu,
		Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
		JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4,
		JoystickButton5, JoystickButton6, JoystickButton7, JoystickButton8, JoystickButton9,
		JoystickButton10, JoystickButton11, JoystickButton12, JoystickButton13, JoystickButton14,
		JoystickButton15, JoystickButton16, JoystickButton17, JoystickButton18, JoystickButton19
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	/// <summary>
	/// Carries only phase and position; Unity's Touch also has fingerId, deltaPosition, tapCount
	/// and more.
	/// </summary>
	public struct Touch
	{
		internal TouchPhase m_Phase;
		internal Vector2 m_Position;
		public TouchPhase phase { get { return m_Phase; } }
		public Vector2 position { get { return m_Position; } }
	}

	public class Input
	{
		static readonly HashSet<string> s_Held = new HashSet<string>(), s_Down = new HashSet<string>(), s_Up = new HashSet<string>();
		static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
		internal static readonly List<Touch> s_Touches = new List<Touch>();
		internal static string[] s_JoystickNames = new string[0];
		static KeyCode s_FrameKey;

		static string Key(KeyCode k) { return "key:" + k; }
		static string Button(string b) { return "button:" + b; }

		static void Set(string id, bool pressed)
		{
			if (pressed && s_Held.Add(id)) s_Down.Add(id);
			else if (!pressed && s_Held.Remove(id)) s_Up.Add(id);
		}

		/// <summary>Presses or releases a key (mouse buttons are Mouse0..Mouse6).</summary>
		internal static void SetKey(KeyCode key, bool pressed)
		{
			if (pressed && !s_Held.Contains(Key(key))) s_FrameKey = key;
			Set(Key(key), pressed);
		}

		/// <summary>Presses a key for one frame: down now, released after the next frame.</summary>
		internal static void Tap(KeyCode key)
		{
			SetKey(key, true);
			s_Release.Add(key);
		}
		static readonly List<KeyCode> s_Release = new List<KeyCode>();

		internal static void SetButton(string name, bool pressed) { Set(Button(name), pressed); }
		internal static void SetAxis(string name, float value) { s_Axes[name] = value; }

		internal static void EndFrame()
		{
			s_Down.Clear();
			s_Up.Clear();
			s_FrameKey = KeyCode.None;
			foreach (KeyCode k in s_Release) Set(Key(k), false);
			s_Release.Clear();
		}

		internal static void Reset()
		{
			s_Held.Clear();
			s_Down.Clear();
			s_Up.Clear();
			s_Axes.Clear();
			s_Touches.Clear();
			s_Release.Clear();
			s_FrameKey = KeyCode.None;
			s_JoystickNames = new string[0];
		}

		internal static Event FrameEvent()
		{
			if (s_FrameKey == KeyCode.None) return new Event();
			if (s_FrameKey >= KeyCode.Mouse0 && s_FrameKey <= KeyCode.Mouse6)
				return new Event { isMouse = true, button = s_FrameKey - KeyCode.Mouse0 };
			return new Event
			{
				isKey = true,
				keyCode = s_FrameKey,
				shift = GetKey(KeyCode.LeftShift) || GetKey(KeyCode.RightShift),
				control = GetKey(KeyCode.LeftControl) || GetKey(KeyCode.RightControl),
				alt = GetKey(KeyCode.LeftAlt) || GetKey(KeyCode.RightAlt),
				command = GetKey(KeyCode.LeftCommand) || GetKey(KeyCode.RightCommand)
			};
		}

		public static bool GetKey(KeyCode key) { return s_Held.Contains(Key(key)); }
		public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(Key(key)); }
		public static bool GetKeyUp(KeyCode key) { return s_Up.Contains(Key(key)); }
		public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
		/// <summary>
		/// A button never set reads false here; Unity throws an ArgumentException for a button not
		/// set up in the input manager.
		/// </summary>
		public static bool GetButton(string buttonName) { return s_Held.Contains(Button(buttonName)); }
		public static bool GetButtonDown(string buttonName) { return s_Down.Contains(Button(buttonName)); }
		public static bool GetButtonUp(string buttonName) { return s_Up.Contains(Button(buttonName)); }

		/// <summary>
		/// An axis never set gives 0 here, unlike Unity, which throws an ArgumentException for an
		/// axis not set up in the input manager.
		/// </summary>
		public static float GetAxis(string axisName)
		{
			float v;
			return s_Axes.TryGetValue(axisName, out v) ? v : 0f;
		}
		/// <summary>
		/// Returns the same value as GetAxis; in Unity only GetAxis applies smoothing.
		/// </summary>
		public static float GetAxisRaw(string axisName) { return GetAxis(axisName); }

		public static string[] GetJoystickNames() { return s_JoystickNames; }
		public static int touchCount { get { return s_Touches.Count; } }
		public static Touch GetTouch(int index) { return s_Touches[index]; }
	}

	public sealed class Event
	{
		internal static Event s_Current;
		public static Event current { get { return s_Current; } }

		public bool alt { get; internal set; }
		public bool shift { get; internal set; }
		public bool control { get; internal set; }
		public bool command { get; internal set; }
		public bool isKey { get; internal set; }
		public bool isMouse { get; internal set; }
		public int button { get; internal set; }
		public KeyCode keyCode { get; internal set; }
		/// <summary>
		/// Always empty in this stub; Unity gives the command name of ValidateCommand and
		/// ExecuteCommand events.
		/// </summary>
		public string commandName { get { return string.Empty; } }
	}
}
