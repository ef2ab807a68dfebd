/*
 * Drives a character from an animation played on a separate copy of a reference object: Start
 * instantiates that copy and finds its pivot, ExecuteRootAnimation aligns the copy with this
 * object and plays a clip once, and Update then turns the pivot's per-frame horizontal travel into
 * movement. Each frame the x delta, scaled by xFactor, plus a fixed downward step is passed to the
 * CharacterController unless an excluder flag blocks that direction or Contribution is set.
 * Excluder triggers add and remove stop flags bitwise, and the motion switches itself off once the
 * clip stops playing.
 */
using System;
using System.Collections;
using UnityEngine;

[AddComponentMenu("Qualero/RootMotion2")]
public class RootMotion : MonoBehaviour
{
	public GameObject RootMotionGObj;
	
	protected Transform RootMotionRefPivot;
	protected Transform CurrentRefPivot;
	
	protected Animation RootMotionAnimation;
	protected CharacterController characterController;
	
	protected float fOldX;
	protected float fOldY;
	protected bool bEnabled;
	
    public bool bXEnabled;
    public bool bYEnabled;
    public bool bZEnabled;
	
	/// <summary>
	/// Bit flags: LEFT and RIGHT may both be set at once, which equals BOTH.
	/// </summary>
	protected RootMotion.RootMotionStopType eStopType;
	
	public float xFactor = 1;
	public bool Contribution;
	public bool bAffectExcluders = true;
	
	public bool isStatic;
	protected Quaternion staticRotation;
	
	protected float xContrib;
	
	public bool IsEnabled { get { return this.bEnabled; }
        set
        {
            this.bEnabled = value;

            if (!value && this.RootMotionAnimation != null)
            {
                this.RootMotionAnimation.Stop();
            }
        } }
	
	public void Start()
	{
		_specialInit();
		_mainInit();
	}

    protected void _mainInit()
	{
        this.characterController = this.gameObject.GetComponent(typeof(CharacterController)) as CharacterController;
        this.IsEnabled = false;
	}
	
	protected virtual void _specialInit()
	{
        // The field is overwritten with the instance, so from here on it refers to the scene copy,
        // not the original reference.
        this.RootMotionGObj = (GameObject)GameObject.Instantiate((UnityEngine.Object)this.RootMotionGObj);
        this.RootMotionRefPivot = this.RootMotionGObj.transform.Find("RootMotion_node");
        if (this.RootMotionRefPivot == null)
        {
            this.RootMotionRefPivot = this.RootMotionGObj.transform.Find("Bip01 Master");
        }
        if (this.RootMotionRefPivot == null)
        {
            Debug.LogError((object)"Error al localizar base root motion en objeto externo.");
        }
        this.CurrentRefPivot = this.transform.Find("Bip01/Bip01 Pelvis");

        // The Animation is looked up on the pivot first, then on the copy's root object.
        if (this.RootMotionRefPivot.GetComponent<Animation>() == null)
        {
            this.RootMotionAnimation = RootMotionGObj.GetComponent<Animation>();
        }
        else
        {
            this.RootMotionAnimation = this.RootMotionRefPivot.GetComponent<Animation>();
        }
    }
	
	public float GetContribution()
	{
		if (IsEnabled)
			return(xContrib);
		return(0);
	}
	
	public void Update()
	{
		if (this.IsEnabled)
			this._update();
	}
	
	public virtual void _update()
	{
		if (this.RootMotionRefPivot == null)
		{
			return;
		}
		float newX = this.RootMotionRefPivot.position.x;
        // Example: if the pivot moves from x 1.0 to 1.3 with xFactor 2, x is 0.6; at deltaTime
        // 0.0167 the y step is about -0.163.
        Vector3 gravity = new Vector3((newX - fOldX) * xFactor, (-(Time.deltaTime * 9.8f)), 0);
		fOldX = RootMotionRefPivot.position.x;
		// xContrib is stored before the excluder check, so GetContribution still reports the delta
		// even on frames where movement is blocked.
		xContrib = gravity.x;
		if (CheckExcluder())
			return;
		
		// Mueve y actualiza personaje
		if (!this.Contribution)
		{
			if (characterController)
			{
                characterController.Move(gravity);
			} else
            {
                var newY = this.RootMotionRefPivot.position.y;
                gravity.y = -this.fOldY + newY;
                this.fOldY = newY;
            }
                
		}
		// Setting this to false also stops the animation through the property setter; the early
		// return above skips it, so motion stays enabled while an excluder blocks it.
		IsEnabled = RootMotionAnimation.isPlaying;
	}

    public bool CheckExcluder()
	{
        if (!this.bAffectExcluders)
			return false;
		// LEFT blocks only positive x travel, RIGHT only negative, BOTH blocks all.
		if (eStopType == RootMotionStopType.LEFT)
			return xContrib > 0;
		if (eStopType == RootMotionStopType.RIGHT)
			return xContrib < 0;
		if (eStopType == RootMotionStopType.BOTH)
			return true;
		return false;
	}

    public void EnterExcluder(RootMotionStopType eType)
	{
		// Example: entering LEFT, then RIGHT, gives BOTH; leaving RIGHT afterwards leaves LEFT.
		eStopType = eType | eStopType;
	}
	
	public void ExitExcluder(RootMotionStopType eType)
	{
		eStopType = (~eType) & eStopType;
	}
	
	public void ExecuteRootAnimation(string sAnimName, float speed)
	{
        this.xContrib = 0;
		// Stopping earlier coroutines keeps a pending start from enabling motion with an older
		// clip's baselines.
		StopAllCoroutines();
		StartCoroutine(this._ExecuteRootAnimation(sAnimName, speed));
	}
	
	public virtual IEnumerator _ExecuteRootAnimation(string sAnimName, float speed)
	{
		// Disabling first stops any running clip and pauses Update until the new baselines are
		// read.
		IsEnabled = false;
        if (this.RootMotionGObj == null)
        {
            yield break;
        }
		
		this.RootMotionGObj.transform.position = this.transform.position;
        this.RootMotionGObj.transform.rotation = this.isStatic ? staticRotation : this.transform.rotation;
        this.RootMotionGObj.transform.localScale = this.transform.localScale;
		
		AnimationState animState = RootMotionAnimation[sAnimName];
        if (animState == null)
        {
            Debug.LogError((object)("Animacion de rootMotion " + sAnimName + " no encontrada en " + RootMotionGObj.name));
        }
		animState.wrapMode = WrapMode.Once;
		animState.speed = speed;
        RootMotionAnimation.Play(sAnimName, PlayMode.StopSameLayer);
		// Waiting one frame lets the clip move the pivot before its position becomes the baseline
		// for the first delta.
		yield return 0;

        this.fOldX = RootMotionRefPivot.position.x;
        this.fOldY = RootMotionRefPivot.position.y;
		
		IsEnabled = true;
	}
	
	public enum RootMotionStopType
	{
		NONE 	= 0,
		LEFT  	= 1 << 0,
		RIGHT 	= 1 << 1,
        BOTH    = (1 << 0) | (1 << 1)
	}
}
