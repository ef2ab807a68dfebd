// Stand-in for NGUI's UICamera (+ ControlScheme, MouseOrTouch, OnSchemeChange) and UIKeyNavigation,
// in the modified form that src/ needs (the extra statics of UICamera; UIKeyNavigation with virtual
// OnEnable/GetLeft/GetRight/GetUp/GetDown/OnNavigate and virtual read-only onUp/onDown/onLeft/
// onRight/onClick properties, as UIButtonKeys overrides them).
// Own code written from its callers in src/ and not recalled from the maker's.
// What it does: keeps the selection, hover and control-scheme state. Changing selectedObject sends
// OnSelect(false) to the old object and OnSelect(true) to the new one; changing hoveredObject
// sends OnHover(false)/OnHover(true) likewise; changing currentScheme raises onSchemeChange;
// Notify sends a message to an active object. UIKeyNavigation answers the OnKey message (arrow
// keys -> OnNavigate, which focuses the neighbour) and OnClick (focuses onClick); the focus is
// hoveredObject, as the project's own navigation code uses it (selecting activates a button here).
// What it doesn't do: UICamera reads no mouse, touch, keyboard or controller input and raycasts
// nothing; a test or the start sends the NGUI messages (OnClick, OnKey, ...) itself.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public enum ControlScheme
	{
		Mouse,
		Touch,
		Controller,
	}

	/// <summary>State of one input source; only the object it is over is kept.</summary>
	public class MouseOrTouch
	{
		public GameObject current;
	}

	public delegate void OnSchemeChange();

	// Statics that the project's modified UICamera exposes.
	public static bool blockControl = false;
	public static bool autoSelectNext = false;
	public static bool keyboardHover = false;
	public static bool mouseClickSelects = true;
	public static float lastInputAt = 0f;
	public static float mNextEvent = 0f;
	public static GameObject lastSelected;

	public static MouseOrTouch controller = new MouseOrTouch();
	public static OnSchemeChange onSchemeChange;

	/// <summary>Per-camera switch; kept only.</summary>
	public bool allowedInput = true;

	static GameObject mSelected;
	static GameObject mHovered;
	static ControlScheme mScheme = ControlScheme.Mouse;
	static bool mInputFocus;

	/// <summary>True while the selected object holds a UIInput.</summary>
	public static bool inputHasFocus { get { return mInputFocus && mSelected != null; } }

	public static GameObject selectedObject
	{
		get { return mSelected; }
		set
		{
			if (mSelected == value) return;
			GameObject old = mSelected;
			mSelected = value;
			mInputFocus = value != null && value.GetComponent<UIInput>() != null;
			Notify(old, "OnSelect", false);
			Notify(value, "OnSelect", true);
		}
	}

	public static GameObject hoveredObject
	{
		get { return mHovered; }
		set
		{
			if (mHovered == value) return;
			GameObject old = mHovered;
			mHovered = value;
			Notify(old, "OnHover", false);
			Notify(value, "OnHover", true);
		}
	}

	public static ControlScheme currentScheme
	{
		get { return mScheme; }
		set
		{
			if (mScheme == value) return;
			mScheme = value;
			if (onSchemeChange != null) onSchemeChange();
		}
	}

	/// <summary>Sends funcName(obj) to go when go exists and is active; no receiver is required.</summary>
	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (go != null && go.activeInHierarchy)
			go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>Puts every static back to its start value (for tests).</summary>
	internal static void ResetState()
	{
		blockControl = autoSelectNext = keyboardHover = false;
		mouseClickSelects = true;
		lastInputAt = mNextEvent = 0f;
		lastSelected = mSelected = mHovered = null;
		mInputFocus = false;
		controller = new MouseOrTouch();
		onSchemeChange = null;
		mScheme = ControlScheme.Mouse;
	}
}

/// <summary>
/// Keyboard/controller navigation between buttons. The neighbours come from the virtual onUp/
/// onDown/onLeft/onRight properties (backed by internal fields here; UIButtonKeys overrides them).
/// </summary>
public class UIKeyNavigation : MonoBehaviour
{
	public bool startsSelected = false;
	public bool activeChecksCollider = false;
	protected internal int mLastFrame = -1;

	internal GameObject mOnUp, mOnDown, mOnLeft, mOnRight, mOnClick;

	public virtual GameObject onUp { get { return mOnUp; } }
	public virtual GameObject onDown { get { return mOnDown; } }
	public virtual GameObject onLeft { get { return mOnLeft; } }
	public virtual GameObject onRight { get { return mOnRight; } }
	public virtual GameObject onClick { get { return mOnClick; } }

	/// <summary>
	/// A button marked startsSelected takes the focus when it is enabled. The focus is the hovered
	/// object: in this project selecting a button (OnSelect) activates it, and its own code
	/// (UIButtonKeys.SelectNow, UIIntergate.SelectFirstMenuButton) focuses through hoveredObject.
	/// </summary>
	public virtual void OnEnable()
	{
		if (startsSelected) UICamera.hoveredObject = gameObject;
	}

	public virtual GameObject GetLeft() { return onLeft; }
	public virtual GameObject GetRight() { return onRight; }
	public virtual GameObject GetUp() { return onUp; }
	public virtual GameObject GetDown() { return onDown; }

	/// <summary>Moves the focus (hoveredObject) to the neighbour in the key's direction, once per frame.</summary>
	public virtual void OnNavigate(KeyCode key)
	{
		if (UIPopupList.isOpen) return;
		if (mLastFrame == Time.frameCount) return;
		mLastFrame = Time.frameCount;

		GameObject go = null;
		if (key == KeyCode.LeftArrow) go = GetLeft();
		else if (key == KeyCode.RightArrow) go = GetRight();
		else if (key == KeyCode.UpArrow) go = GetUp();
		else if (key == KeyCode.DownArrow) go = GetDown();

		if (go != null) UICamera.hoveredObject = go;
	}

	// NGUI message: a key event on the selected object.
	protected void OnKey(KeyCode key)
	{
		if (!enabled || !NGUITools.GetActive(gameObject) || UICamera.blockControl) return;
		if (key == KeyCode.LeftArrow || key == KeyCode.RightArrow ||
		    key == KeyCode.UpArrow || key == KeyCode.DownArrow)
			OnNavigate(key);
	}

	// NGUI message: a click moves the focus to onClick, when set.
	protected void OnClick()
	{
		if (!enabled || !NGUITools.GetActive(gameObject)) return;
		GameObject go = onClick;
		if (go != null) UICamera.hoveredObject = go;
	}
}
