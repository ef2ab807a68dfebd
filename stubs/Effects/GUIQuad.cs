// Stand-in for the quad-GUI kit's GUIQuadObj (base of src's GUIButton) and GUIQuadMgr.
// Does: GUIQuadObj holds a tint, location, scale and size in the manager's layout units; GUIQuadMgr
// reports the layout size, here the screen size (so layout units are pixels). Each quad gets its own
// manager unless one is assigned. Doesn't: build or draw quads, sprites or animations.
using UnityEngine;

public class GUIQuadMgr
{
	public float GetParentWidth() { return Screen.width; }
	public float GetParentHeight() { return Screen.height; }
}

public class GUIQuadObj : MonoBehaviour
{
	public Vector2 mLocation;
	public Vector2 mScale = new Vector2(1f, 1f);
	public int mWidth;
	public int mHeight;
	public GUIQuadMgr pGUIQuadMgr = new GUIQuadMgr();

	Color tint = Color.white;

	public Color Tint
	{
		get { return tint; }
		set { tint = value; }
	}
}
