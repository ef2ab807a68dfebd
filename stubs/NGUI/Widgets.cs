// Stand-in for NGUI's widget classes: UIRect, UIWidget, UIBasicSprite, UISprite, UISlicedSprite,
// UITexture, UILabel, UIFont, UIPanel, UIDrawCall (+ Clipping) and AnimatedAlpha.
// Own code written from its callers in src/ and not recalled from the maker's.
// What it does: widgets hold their colour, alpha, depth, text, font, font size and fill amount;
// a panel holds its clip range, clipping mode and alpha; AnimatedAlpha pushes its alpha onto the
// widget or panel of its object each LateUpdate.
// What it doesn't do: no geometry, atlases, draw calls, text layout or rendering of any kind.
using UnityEngine;

/// <summary>Base of widgets and panels: an alpha and cached object/transform.</summary>
public abstract class UIRect : MonoBehaviour
{
	public abstract float alpha { get; set; }

	public GameObject cachedGameObject { get { return gameObject; } }

	public Transform cachedTransform { get { return transform; } }
}

/// <summary>A coloured widget with a draw order (depth).</summary>
public class UIWidget : UIRect
{
	Color mColor = Color.white;
	int mDepth;

	public Color color { get { return mColor; } set { mColor = value; } }

	public override float alpha
	{
		get { return mColor.a; }
		set { Color c = mColor; c.a = value; mColor = c; }
	}

	public int depth { get { return mDepth; } set { mDepth = value; } }
}

/// <summary>A widget that can be partly filled (radial or bar fill): fillAmount is kept in 0..1.</summary>
public class UIBasicSprite : UIWidget
{
	float mFill = 1f;

	public float fillAmount
	{
		get { return mFill; }
		set { mFill = Mathf.Clamp(value, 0f, 1f); }
	}
}

public class UISprite : UIBasicSprite { }

/// <summary>The older sliced-sprite widget, kept as a plain sprite.</summary>
public class UISlicedSprite : UISprite { }

public class UITexture : UIBasicSprite { }

/// <summary>A bitmap font asset; holds nothing.</summary>
public class UIFont : MonoBehaviour { }

/// <summary>A text widget: holds its text (never null), font and font size.</summary>
public class UILabel : UIWidget
{
	string mText = "";
	UIFont mFont;
	int mFontSize = 16;

	public string text
	{
		get { return mText; }
		set { mText = value ?? ""; }
	}

	public UIFont bitmapFont { get { return mFont; } set { mFont = value; } }

	public int fontSize { get { return mFontSize; } set { mFontSize = value; } }
}

/// <summary>Holder of the clipping mode enum.</summary>
public class UIDrawCall : MonoBehaviour
{
	public enum Clipping
	{
		None,
		SoftClip,
		ConstrainButDontClip,
	}
}

/// <summary>A panel: alpha, clipping mode and clip range (centre x, y, size x, y).</summary>
public class UIPanel : UIRect
{
	float mAlpha = 1f;
	Vector4 mClipRange = new Vector4(0f, 0f, 0f, 0f);
	UIDrawCall.Clipping mClipping = UIDrawCall.Clipping.None;

	public override float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp(value, 0f, 1f); }
	}

	public Vector4 clipRange { get { return mClipRange; } set { mClipRange = value; } }

	public UIDrawCall.Clipping clipping { get { return mClipping; } set { mClipping = value; } }
}

/// <summary>Animated by an Animation; copies its alpha to the widget or panel on its object.</summary>
public class AnimatedAlpha : MonoBehaviour
{
	public float alpha = 1f;

	void LateUpdate()
	{
		UIRect rect = GetComponent<UIRect>();
		if (rect != null) rect.alpha = alpha;
	}
}
