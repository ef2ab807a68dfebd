/*
 * Renumbers the depths of active UIWidget descendants into a compact run starting at this
 * component's offset, adding ancestor offsets when relative, then repeats the pass for each nested
 * instance. Changing Offset or isRelativeOffset, or enabling the component, triggers the pass. The
 * global offset is cached after each pass; the depth span is computed lazily, and its cache is
 * cleared up the ancestor chain whenever a pass runs or a component is disabled.
 */
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("NGUI/UI/Depth Offset")]
public class UIDepthOffset : MonoBehaviour
{		
	[SerializeField]
	[HideInInspector]
	private bool mIsRelativeOffset;
	/// <summary>
	/// Assigning the current value does nothing; a real change renumbers at once.
	/// </summary>
	public bool isRelativeOffset
    {
			get
			{
				return mIsRelativeOffset;
			}
			set
			{
                if (mIsRelativeOffset != value)
                {
					mIsRelativeOffset = value;
					RecalculateWidgets();
				}
			}
	}

	[HideInInspector]
    [SerializeField]
    private int mOffset = 0;
    public int Offset
    {
        get
        {
            return mOffset;
        }
        set
        {
            if (mOffset != value)
            {
                mOffset = value;
                RecalculateWidgets();
            }
        }
    }

    // The offset as reported to UIWidget
	[HideInInspector]
	[SerializeField]
	private int mCachedGlobalOffset = 0;
    public int GlobalOffset
    {
        get
        {
            return mCachedGlobalOffset;
        }
    }

	// The real depth size of the knobs inside of the controlled panel
	[HideInInspector]
	[SerializeField]
	int mCachedDepthSize = -1;
	/// <summary>
	/// Span from lowest to highest own widget depth, inclusive: depths 3, 4, 7 give 5, and no
	/// widgets give 0. Widgets under nested relative instances stay counted; those under nested
	/// absolute ones are removed and raise the warning flag.
	/// </summary>
	public int DepthSize{
		get{
			// -1 marks a stale cache; ClearCachedDepthSize resets it.
			if(mCachedDepthSize == -1){
				warnAbsolutePositioningInRelative = false;
				UIWidget[] widgets = gameObject.GetComponentsInChildren<UIWidget>(false);
				UIDepthOffset[] depthOffsets = gameObject.GetComponentsInChildren<UIDepthOffset>(false);
				
				BetterList<UIWidget> myWidgets = new BetterList<UIWidget>();
				for(int i = 0; i < widgets.Length; i++) myWidgets.Add(widgets[i]);
				
				// Remove from widgets the childs depthoffset and their widgets
				for(int i = 0; i < depthOffsets.Length; i++){
					if(depthOffsets[i] == this) continue;
					
					UIWidget[] childWidgets = depthOffsets[i].gameObject.GetComponentsInChildren<UIWidget>(false);
					for(int j = 0; j < childWidgets.Length; j++){
						if(!depthOffsets[i].isRelativeOffset) {
							warnAbsolutePositioningInRelative = true;
							if(myWidgets.Contains(childWidgets[j])){
								myWidgets.Remove(childWidgets[j]);
							}
						}
					}
				}
				myWidgets.Sort(delegate(UIWidget w1, UIWidget w2) { return w1.depth.CompareTo(w2.depth); });

                if (myWidgets.size >= 1) {
                    mCachedDepthSize = Mathf.Abs (myWidgets [0].depth - myWidgets [myWidgets.size - 1].depth) + 1;
                } else {
                    mCachedDepthSize = 0;
                }
            }
            return mCachedDepthSize;
        }
    }
    [HideInInspector]
    public bool warnAbsolutePositioningInRelative;
	
	public bool showInDepthTool = true;
		
	void OnEnable ()
    {
		RecalculateWidgets();
	}
	
	void OnDisable ()
    {
		ClearCachedDepthSize();
	}
	
    int CalculateRelativeOffset() 
	{ 
		// A relative instance adds its nearest ancestor's result, which recurses until an absolute
		// instance or the top: an absolute parent at 10 and a relative child at 5 give 15.
		if(!isRelativeOffset || gameObject.transform.parent == null) return Offset;
		
		UIDepthOffset parentDepthOffset = NGUITools.FindInParents<UIDepthOffset>(gameObject.transform.parent.gameObject);
		
		if(parentDepthOffset == null) return Offset;

		return Offset + parentDepthOffset.CalculateRelativeOffset();
	}
	
	public void RecalculateWidgets()
    {
		// Sort the depths
		UIWidget[] widgets = gameObject.GetComponentsInChildren<UIWidget>(false);
		BetterList<UIWidget> myWidgets = new BetterList<UIWidget>();
		for(int i = 0; i < widgets.Length; i++) myWidgets.Add(widgets[i]);
		
		if(myWidgets.size > 0){
			myWidgets.Sort(delegate(UIWidget w1, UIWidget w2) { return w1.depth.CompareTo(w2.depth); });
			
			int off = CalculateRelativeOffset();
			int lastWidgetDepth = myWidgets[0].depth;
			for(int i = 0; i < myWidgets.size; i++){
				UIWidget w = myWidgets[i];
				// Equal depths share one number and each new depth takes the next: depths 2, 2, 9,
				// 12 from offset 10 become 10, 10, 11, 12.
				if(w.depth == lastWidgetDepth){
					w.depth = off;
				}else{
					lastWidgetDepth = w.depth;
					off++;
					w.depth = off;
				}
			}
		}
		
		// The result covers descendants at every level, so a grandchild instance is recalculated
		// once from here and again from its own parent's pass.
		UIDepthOffset[] depthOffsets = gameObject.GetComponentsInChildren<UIDepthOffset>(false);
		for(int i = 0; i < depthOffsets.Length; i++){
			if(depthOffsets[i] == this) continue;
			
			depthOffsets[i].RecalculateWidgets();
		}
		
		// Recalc Cached values
		mCachedGlobalOffset = CalculateRelativeOffset();
		ClearCachedDepthSize();
	}
	
	/// <summary>
	/// Walks up the ancestor chain so every enclosing span recomputes on its next read.
	/// </summary>
	private void ClearCachedDepthSize(){
		mCachedDepthSize = -1;
		
		if(transform.parent){
			UIDepthOffset parentDepthOffset = NGUITools.FindInParents<UIDepthOffset>(transform.parent.gameObject);
			if(parentDepthOffset){
				parentDepthOffset.ClearCachedDepthSize();
			}
		}
	}
}
