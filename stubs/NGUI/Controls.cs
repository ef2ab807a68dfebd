// Stand-in for NGUI's controls and callbacks: EventDelegate (+ Callback), UIWidgetContainer,
// UIProgressBar, UISlider, UIScrollBar, UIToggle, UIPopupList, UIButtonColor and UIInput.
// Own code written from its callers in src/ and not recalled from the maker's.
// What it does: each control holds its value; setting a different value runs the control's
// onChange delegates with the static `current` set to that control (restored afterwards).
// Progress values and scroll-bar sizes are kept in 0..1. A toggle flips on the OnClick message.
// UIButtonColor tracks hover/press from the OnHover/OnPress messages (a selection, OnSelect, shows
// as hover; disabling it goes back to normal) and writes the colour of its state onto the widget
// of its object.
// What it doesn't do: no dragging, no popup window (isOpen stays false unless a test sets it), no
// typing into UIInput, no colour animation, no toggle groups.
using System.Collections.Generic;
using UnityEngine;

/// <summary>A callback kept in a control's onChange list.</summary>
public class EventDelegate
{
	public delegate void Callback();

	internal Callback mCallback;

	internal EventDelegate(Callback callback) { mCallback = callback; }

	/// <summary>Adds callback to list (once) and returns its entry.</summary>
	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		if (list == null || callback == null) return null;
		for (int i = 0; i < list.Count; ++i)
			if (list[i] != null && list[i].mCallback == callback) return list[i];
		EventDelegate del = new EventDelegate(callback);
		list.Add(del);
		return del;
	}

	/// <summary>Runs every callback of list in order; callbacks added meanwhile run too.</summary>
	internal static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		for (int i = 0; i < list.Count; ++i)
		{
			EventDelegate del = list[i];
			if (del != null && del.mCallback != null) del.mCallback();
		}
	}
}

/// <summary>Common base of the interactive controls.</summary>
public class UIWidgetContainer : MonoBehaviour { }

/// <summary>A 0..1 value with change callbacks (base of sliders and scroll bars).</summary>
public class UIProgressBar : UIWidgetContainer
{
	public static UIProgressBar current;

	public List<EventDelegate> onChange = new List<EventDelegate>();

	float mValue = 1f;

	public float value
	{
		get { return mValue; }
		set
		{
			float v = Mathf.Clamp(value, 0f, 1f);
			if (v == mValue) return;
			mValue = v;
			UIProgressBar old = current;
			current = this;
			try { EventDelegate.Execute(onChange); }
			finally { current = old; }
		}
	}
}

public class UISlider : UIProgressBar { }

/// <summary>A scroll bar: value is the scroll position, barSize the visible share (0..1).</summary>
public class UIScrollBar : UIProgressBar
{
	float mSize = 1f;

	public float barSize
	{
		get { return mSize; }
		set { mSize = Mathf.Clamp(value, 0f, 1f); }
	}
}

/// <summary>An on/off control.</summary>
public class UIToggle : UIWidgetContainer
{
	public static UIToggle current;

	public List<EventDelegate> onChange = new List<EventDelegate>();

	bool mValue;

	public bool value
	{
		get { return mValue; }
		set
		{
			if (value == mValue) return;
			mValue = value;
			UIToggle old = current;
			current = this;
			try { EventDelegate.Execute(onChange); }
			finally { current = old; }
		}
	}

	// NGUI message: clicking flips the toggle.
	void OnClick()
	{
		if (enabled) value = !value;
	}
}

/// <summary>A drop-down list of strings; value is the chosen item.</summary>
public class UIPopupList : UIWidgetContainer
{
	public static UIPopupList current;

	internal static bool sOpen;

	/// <summary>Whether a popup's list is showing; never opened by this stand-in itself.</summary>
	public static bool isOpen { get { return sOpen; } }

	public List<string> items = new List<string>();
	public List<EventDelegate> onChange = new List<EventDelegate>();
	public UIFont bitmapFont;
	public int fontSize = 16;

	string mValue;

	public string value
	{
		get { return mValue; }
		set
		{
			if (value == mValue) return;
			mValue = value;
			UIPopupList old = current;
			current = this;
			try { EventDelegate.Execute(onChange); }
			finally { current = old; }
		}
	}

	/// <summary>Removes every item.</summary>
	public void Clear()
	{
		if (items != null) items.Clear();
	}
}

/// <summary>Colours the widget of its object by button state (normal, hover, pressed).</summary>
public class UIButtonColor : UIWidgetContainer
{
	public Color hover = new Color(0.9f, 0.8f, 0.6f, 1f);
	public Color pressed = new Color(0.7f, 0.6f, 0.5f, 1f);

	Color mDefault = Color.white;
	bool mInit;
	bool mHovered;
	bool mPressed;

	public Color defaultColor
	{
		get { Init(); return mDefault; }
		set { mInit = true; mDefault = value; }
	}

	// The widget's colour at start is the normal colour, unless one was set first.
	void Init()
	{
		if (mInit) return;
		mInit = true;
		UIWidget w = GetComponent<UIWidget>();
		if (w != null) mDefault = w.color;
	}

	protected void Awake() { Init(); }

	/// <summary>Writes the colour of the current state to the widget (always at once here).</summary>
	public void UpdateColor(bool instant)
	{
		Init();
		UIWidget w = GetComponent<UIWidget>();
		if (w == null) return;
		w.color = mPressed ? pressed : (mHovered ? hover : mDefault);
	}

	// NGUI messages.
	protected void OnHover(bool isOver)
	{
		if (!enabled) return;
		mHovered = isOver;
		UpdateColor(false);
	}

	protected void OnPress(bool isPressed)
	{
		if (!enabled) return;
		mPressed = isPressed;
		UpdateColor(false);
	}

	protected void OnSelect(bool isSelected) { OnHover(isSelected); }

	// A disabled button goes back to its normal state.
	protected void OnDisable()
	{
		mHovered = mPressed = false;
		UpdateColor(true);
	}
}

/// <summary>A text field; holds its text (never null).</summary>
public class UIInput : MonoBehaviour
{
	string mValue = "";

	public string value
	{
		get { return mValue; }
		set { mValue = value ?? ""; }
	}
}
