/*
 * Serializable data records describing an animation by frame: sound, message, effect, defense,
 * hit, skill and transform windows, plus the damage an attack carries. AnimInfo owns arrays of
 * these windows and edits them by reallocating arrays, not with lists. For playback it keeps
 * pending copies of the sound, message, effect and defense windows. SetUncheckeds refills those
 * copies from the configured arrays, and each Check call removes one window once it has been
 * handled. A cooldown flag and a ready time measured with Time.time are reset and set by that same
 * pair.
 */
using UnityEngine;
using System;

[System.Serializable]
public class SoundAnimWindow
{
	public float iFrame;
	public AudioClip acSound;
	public float fVolume = 1.0f;
	public float fPitchBase = 1.0f;
	public float fPitchRange;
	public MsgStyle msgStyle;
	/// <summary>
	/// Only the clip is set here, so the frame stays 0 and volume and pitch base keep their
	/// initializer value of 1.
	/// </summary>
	public SoundAnimWindow(AudioClip ac)
	{
		acSound = ac;
	}
}
[System.Serializable]
public class MessageAnimWindow
{
	/// <summary>
	/// A value of -1 marks the frame as unset; the constructor always overwrites it with the int
	/// frame it receives.
	/// </summary>
	public float iFrame = -1;
	public string strMessage;
	public MsgStyle msgStyle;
	public MessageAnimWindow(int OnFrame, string message, MsgStyle newMsgStyle)
	{
		iFrame = OnFrame;
		strMessage = message;
		msgStyle = newMsgStyle;
	}
}

[System.Serializable]
public class EffectWindow
{
	public GameObject effPrefab;
	public Transform effParent;
	public Vector3 position;
	public Quaternion rotation;
	public bool ignoreCasterRotation;
	public MsgStyle msgStyle;
	public float iFrame = -1f;
	/// <summary>
	/// Stays null until AddCondition or AddSkillCondition creates it, so readers must handle null.
	/// </summary>
	public AnimatorConditionWindow[] conditions;
	public bool setOrigen=false;

	public EffectWindow(int OnFrame,GameObject effPrefab, Transform parent, 
	                    Vector3 pos, Quaternion rot, MsgStyle newMsgStyle)
	{
		iFrame = OnFrame;
		this.effPrefab = effPrefab;
		position = pos;
		rotation = rot;
		msgStyle = newMsgStyle;
		effParent = parent;
	}

	/// <summary>
	/// A null array is treated as empty, and the added slot is left null. For example, null becomes
	/// a one-element array holding null.
	/// </summary>
	public void AddCondition()
	{
		if(conditions == null)
		{
			conditions = new AnimatorConditionWindow[0];
		}
		Array.Resize(ref conditions,conditions.Length+1);
	}
	/// <summary>
	/// The array always grows by one and the new last slot stays null. The skill requirement is
	/// written into slot 0, which is created if empty and otherwise has its type and name
	/// overwritten.
	/// </summary>
	public void AddSkillCondition(string skillName)
	{
		if(conditions == null)
		{
			conditions = new AnimatorConditionWindow[0];
		}
		Array.Resize(ref conditions,conditions.Length+1);
		if(conditions[0] == null)
		{
			conditions[0] = new AnimatorConditionWindow();
		}
		conditions[0].variableType = AnimCndType.ImproveSkill;
		conditions[0].variableName = skillName;
	}
	/// <summary>
	/// Swap-with-last removal: the last condition moves into the slot at index, so the order of the other
	/// conditions is not kept.
	/// </summary>
	public void RemoveCondition(int index)
	{
		// For [A,B,C] and index 0 the result is [C,B]. The index must lie inside the array.
		conditions[index] = conditions[conditions.Length-1];
		Array.Resize(ref conditions,conditions.Length-1);
	}

	/// <summary>
	/// Returns the name of the first ImproveSkill condition. A null array or no match yields the
	/// enum name of ImproveSkill.None, built by string concatenation.
	/// </summary>
	public string GetImproveSkillCondition()
	{
		if(conditions == null)
		{ 
			return (string.Empty+ImproveSkill.None); 
		}
		foreach(AnimatorConditionWindow condition in conditions)
		{
			if (condition.variableType == AnimCndType.ImproveSkill) 	{return condition.variableName;	}
		}
		return (string.Empty+ImproveSkill.None);
	}
}
[System.Serializable]
public class DefenseWindow
{
	public DefenseType defenseType;
	public MsgStyle msgStyle;
	/// <summary>
	/// -1 means unset; the parameterless constructor sets the same value.
	/// </summary>
	public float onFrame = -1;

	public DefenseWindow(DefenseType defType, int OnFrame)
	{
		defenseType = defType;
		onFrame = OnFrame;
	}
	public DefenseWindow()
	{
		this.onFrame = -1;
	}
}

[System.Serializable]
public class SkillWindow
{
	public FrameRange frameRange;
	public string condition = string.Empty;
	public string nextAnim = string.Empty;
	public SkillWindow()
	{
		this.frameRange = new FrameRange();
	}
	/// <summary>
	/// Copies the strings and builds a new FrameRange, so the copy never shares a range object with
	/// the source. A null source gives empty strings and a -1/-1 range.
	/// </summary>
	public SkillWindow(SkillWindow refWnd)
	{
		if(refWnd!=null)
		{
			this.condition = refWnd.condition;
			this.nextAnim = refWnd.nextAnim;
			this.frameRange = new FrameRange(refWnd.frameRange);
		}
		else
		{
			this.frameRange = new FrameRange();
		}
	}
}

[System.Serializable]
public class TransformWindow  
{
	// conditions
	public ImproveSkill sphereReq;
	public float kiCost;
	public float zeonCost;

	// effect
	public string forcedState = string.Empty;
	
	// exec
	public FrameRange frameRange;

	/// <summary>
	/// Starts with a -1/-1 range rather than null, so frameRange can be read at once.
	/// </summary>
	public TransformWindow()
	{
		this.frameRange = new FrameRange(); 
	}
}


[System.Serializable]
public class HitWindow
{
	/// <summary>
	/// The constructor creates this with one null slot. RemoveFrameRange never leaves it with fewer
	/// than one slot.
	/// </summary>
	public FrameRange[] frameRange;
	public GameObject gobjWeapon;
	public bool refreshWeapon;
	public DamageInfo damageInfo;
	public CubeKeeper[] keepCubeOn;

	// Skill Check!
	public ImproveSkill skillReq;
	public int skillLvlReq;

	/// <summary>
	/// Compares names with string ==, which is an exact, case-sensitive match. keepCubeOn must be
	/// non-null; the constructor makes it empty.
	/// </summary>
	public bool KeepCube(string keepAnim)
	{
		foreach(CubeKeeper keeper in keepCubeOn)
		{
			if(keeper.animName == keepAnim)
			{	return true;	}
		}
		return false;
	}

	/// <summary>
	/// Uses the same match as KeepCube and returns the first match's weaponInfo. It returns null
	/// when nothing matches, and also when the matching keeper has no info.
	/// </summary>
	public AttackInfo NextAttackInfo(string keepAnim)
	{
		foreach(CubeKeeper keeper in keepCubeOn)
		{
			if(keeper.animName == keepAnim)
			{	return keeper.weaponInfo;	}
		}
		return null;
	}

	
	/// <summary>
	/// Appends a null slot. Length is read first, so frameRange has to be non-null here.
	/// </summary>
	public void AddFrameRange ()
	{
		Array.Resize(ref this.frameRange, this.frameRange.Length+1);
	}
	/// <summary>
	/// Null or a single element resets to one null slot, so the window always keeps at least one
	/// range. Otherwise the array is rebuilt around the index Array.IndexOf finds. For [a,b,c]
	/// removing b gives pos 1: a is copied, then c, giving [a,c].
	/// </summary>
	public void RemoveFrameRange (FrameRange removeInfo)
	{

		if(this.frameRange == null || this.frameRange.Length <= 1)
		{
			this.frameRange = new FrameRange[1];
		}
		else
		{
			FrameRange[] arrNew = new FrameRange[this.frameRange.Length-1];
			int pos = Array.IndexOf(this.frameRange,removeInfo);
			Array.Copy(this.frameRange, 0, arrNew, 0, pos);
			Array.Copy(this.frameRange, pos+1, arrNew, pos, this.frameRange.Length-(pos+1));
			this.frameRange = arrNew;
		}
	}
	// ADD/REMOVE KEEP CUBE FLAGS
	public void AddKeepCube ()
	{
		if(keepCubeOn == null)
		{
			keepCubeOn = new CubeKeeper[0];
		}
		Array.Resize(ref keepCubeOn, keepCubeOn.Length+1);
	}
	/// <summary>
	/// Unlike frame ranges, a single or empty list becomes fully empty. Larger lists keep their
	/// order around the removed keeper.
	/// </summary>
	public void RemoveKeepCube (CubeKeeper removeInfo)
	{
		if(this.keepCubeOn.Length <= 1)
		{
			this.keepCubeOn = new CubeKeeper[0];
		}
		else
		{
			CubeKeeper[] arrNew = new CubeKeeper[this.keepCubeOn.Length-1];
			int pos = Array.IndexOf(this.keepCubeOn,removeInfo);
			Array.Copy(this.keepCubeOn, 0, arrNew, 0, pos);
			Array.Copy(this.keepCubeOn, pos+1, arrNew, pos, this.keepCubeOn.Length-(pos+1));
			this.keepCubeOn = arrNew;
		}
	}

	public HitWindow(GameObject gobjWeapon, DamageInfo damageInfo)
	{
		this.frameRange = new FrameRange[1];
		this.gobjWeapon = gobjWeapon;
		this.damageInfo = damageInfo;
		this.keepCubeOn = new CubeKeeper[0];
	}
}

[System.Serializable]
public class FrameRange
{
	/// <summary>
	/// -1 on both ends marks a range that has not been set.
	/// </summary>
	public float onFrame= -1;
	public float offFrame= -1;
    
	public FrameRange()
	{
		this.onFrame = -1;
		this.offFrame = -1;
	}
    public FrameRange(float onFrame, float offFrame)
    {
        this.onFrame = onFrame;
        this.offFrame = offFrame;
    }
	/// <summary>
	/// rangeRef must be non-null; only the two numbers are copied.
	/// </summary>
	public FrameRange(FrameRange rangeRef)
	{
		this.onFrame = rangeRef.onFrame; 
		this.offFrame = rangeRef.offFrame;
	}
}

[System.Serializable]
public class CubeKeeper
{
	public AttackInfo weaponInfo;
	public string animName = string.Empty;

	public CubeKeeper()
	{
		this.animName = string.Empty;
		this.weaponInfo = null;
	}
}

[System.Serializable]
public class AnimInfo
{
	public bool bRootMotion;
	public string name = string.Empty;

	/// <summary>
	/// Parallel to rotationSpeed. AddRotationWindow and RemoveRotationWindow change both at the
	/// same index so that entry i of one belongs with entry i of the other.
	/// </summary>
	public FrameRange[] allowsRotation;
	public float[] rotationSpeed;
	public bool autoRotates;	//THIS DOES NOT DO ANYTHING IF allowsRotation is EMPTY (no windows)
	public bool allowsInputMovement;
	public bool isLoop;
	public bool blockGravity;
	public bool canBeSealed=true;

	//ATK SPEED
	public float fAnimSpeed = 1f;
	public float fAnimSpRange;
	public ImproveSkill skillSpeed;
	public float[] skillSpeeds;

	// COSTS
	public int ki;
	public int zeon;
	public ImproveSkill costReducedBy;
	public bool ignoreCosts=false;
	public int[] reducedCosts;

	//CD
	public float cd;
	public float frameTrigger;
	/// <summary>
	/// Set only by ApplyCooldown and stays -1 before that. triggeredCd is cleared again by
	/// SetUncheckeds.
	/// </summary>
	protected float cdReadyAt = -1;
	protected bool triggeredCd=false;

	public HitWindow[] arrHitWnds;
	public CancelComboWindow[] arrComboWnds;
	public SoundAnimWindow[] arrSoundWnds;	
	/// <summary>
	/// The unchecked arrays hold the windows still pending in the current playback; SetUncheckeds
	/// fills them and Check removes them.
	/// </summary>
	public SoundAnimWindow[] uncheckedSound;
	public MessageAnimWindow[] arrMsgWnds;	
	public MessageAnimWindow[] uncheckedMsg;
	public EffectWindow[] arrEffWnds;		
	public EffectWindow[] uncheckedEff;
	public Movement facesAtStart;
	public bool hasRangedFacing=false;
	public DefenseWindow[] arrDefWnds;		
	public DefenseWindow[] uncheckedDef;
	public TransformWindow transformWindow;
	public SkillWindow[] allowedSkills;
	public SkillWindow[] assignedSkills;

	/// <summary>
	/// The combo array is created with one slot and then cleared to length 0, so it starts empty.
	/// The sound and message arrays and all unchecked arrays are left null, which ListAdd accepts.
	/// </summary>
	public AnimInfo(string sName)
	{
		name = sName;
		arrHitWnds = new HitWindow[0];
		arrComboWnds = new CancelComboWindow[1];
		arrEffWnds = new EffectWindow[0];
		allowsRotation = new FrameRange[0];
		rotationSpeed = new float[0];
		arrDefWnds = new DefenseWindow[0];
		ClearComboWnds();
	}

	#region ADD REMOVE WINDOWS
	// MESSAGE
	public void AddMessageWindow(MessageAnimWindow newWnd)
	{
		arrMsgWnds = ListAdd(arrMsgWnds,newWnd);
	}
	/// <summary>
	/// Shifts every later element left and then drops the last slot, so order is kept. For [A,B,C]
	/// and destroyPos 0 the steps are [B,C,C], then [B,C]. Check, by contrast, uses swap-with-last.
	/// </summary>
	public void RemoveMessageWindow(int destroyPos)
	{
		for(int i = destroyPos; i < arrMsgWnds.Length ; i++)
		{
			if(arrMsgWnds.Length > i+1)
			{arrMsgWnds[i] = arrMsgWnds[i+1];}
		}
		System.Array.Resize(ref arrMsgWnds, arrMsgWnds.Length-1);
	}
	// SOUND
	public void RemoveSoundWindow(int destroyPos)
	{
		// Same left shift as RemoveMessageWindow, applied to the sound windows.
		for(int i = destroyPos; i < arrSoundWnds.Length ; i++)
		{
			if(arrSoundWnds.Length > i+1)
			{arrSoundWnds[i] = arrSoundWnds[i+1];}
		}
		System.Array.Resize(ref arrSoundWnds, arrSoundWnds.Length-1);
	}

	public void RemoveLastMessageWindow()
	{
		// Reads Length, so the array must exist and hold at least one window.
		int count = arrMsgWnds.Length;
		System.Array.Resize(ref arrMsgWnds, count-1);
	}
	public void ClearMessageWnds()
	{
		// Array.Resize creates a new empty array when the field is null, so clearing also works
		// before any add.
		System.Array.Resize(ref arrMsgWnds,0);
	}

	public void AddSoundWindow(SoundAnimWindow newWnd)
	{	arrSoundWnds = ListAdd(arrSoundWnds,newWnd);	}
	public void RemoveLastSoundWindow()
	{
		int count = arrSoundWnds.Length;
		System.Array.Resize(ref arrSoundWnds, count-1);
	}
	public void ClearSoundWnds()
	{
		System.Array.Resize(ref arrSoundWnds,0);
	}

	// COMBO CANCELING
	public void AddCancelWindow(CancelComboWindow newWnd)
	{
		arrComboWnds = ListAdd(arrComboWnds,newWnd);
	}
	public void RemoveCancelWindow(CancelComboWindow removeWnd)
	{
		arrComboWnds = ListRemove(arrComboWnds,removeWnd);
	}

	public void RemoveLastCancelWindow()
	{
		int count = arrComboWnds.Length;
		System.Array.Resize(ref arrComboWnds, count-1);
	}
	/// <summary>
	/// Resizing to 0 also turns a null array into an empty one.
	/// </summary>
	public void ClearComboWnds()	{	System.Array.Resize(ref arrComboWnds,0);	}

	// EFFECTS
	public void AddEffectWindow(EffectWindow newWnd) { arrEffWnds = ListAdd(arrEffWnds,newWnd);	}
	public void RemoveEffectWindow(EffectWindow removeWnd) {arrEffWnds = ListRemove(arrEffWnds,removeWnd);	}
	// HIT
	public void AddHitWindow(HitWindow newWnd) { arrHitWnds = ListAdd(arrHitWnds,newWnd);	}
	public void RemoveHitWindow(HitWindow removeWnd) {arrHitWnds = ListRemove(arrHitWnds,removeWnd);	}
	// DEFENSE
	public void AddDefenseWindow(DefenseWindow newWnd) { arrDefWnds = ListAdd(arrDefWnds,newWnd);	}
	public void RemoveDefenseWindow(DefenseWindow removeWnd) {arrDefWnds = ListRemove(arrDefWnds,removeWnd);	}
	#endregion
	

	#region ROTATIONS
	/// <summary>
	/// Unlike HitWindow.AddFrameRange, this accepts null and fills the new slot with a -1/-1 range
	/// instead of null.
	/// </summary>
	public void AddFrameRange (ref FrameRange[] arrSrc)
	{
		int len = arrSrc == null ? 0 : arrSrc.Length;
		System.Array.Resize(ref arrSrc, len+1);
		arrSrc[len] = new FrameRange();
	}
	/// <summary>
	/// A null or empty array, or a range not found, leaves the array unchanged. Otherwise the first
	/// match is removed and order is kept.
	/// </summary>
	public void RemoveFrameRange (ref FrameRange[] arrSrc, FrameRange removeInfo)
	{
		int len = arrSrc == null ? 0 : arrSrc.Length;
		if(len == 0)
		{return;}
		FrameRange[] arrNew = new FrameRange[len-1];
		int pos = System.Array.IndexOf(arrSrc, removeInfo);
		if(pos == -1)
		{return;}
		Array.Copy(arrSrc, 0, arrNew, 0, pos);
		Array.Copy(arrSrc, pos+1, arrNew, pos, len-(pos+1));
		arrSrc = arrNew;
	}

	/// <summary>
	/// New speed entries start at 1.
	/// </summary>
	public void AddFloat (ref float[] arrSrc)
	{
		int len = arrSrc == null ? 0 : arrSrc.Length;
		System.Array.Resize(ref arrSrc, len+1);
		arrSrc[len] = 1f;
	}
	/// <summary>
	/// An index at or past the end leaves the array unchanged. For [1,2,3] and iPos 1 the result is
	/// [1,3].
	/// </summary>
	public void RemoveFloat (ref float[] arrSrc, int iPos)
	{
		int len = arrSrc == null ? 0 : arrSrc.Length;
		if(len == 0)
		{return;}
		float[] arrNew = new float[len-1];
		if(iPos >= arrSrc.Length)
		{return;}
		Array.Copy(arrSrc, 0, arrNew, 0, iPos);
		Array.Copy(arrSrc, iPos+1, arrNew, iPos, len-(iPos+1));
		arrSrc = arrNew;
	}

	// ROTI
	public void AddRotationWindow ()
	{
		AddFrameRange(ref allowsRotation);
		AddFloat(ref rotationSpeed);
	}
	/// <summary>
	/// Removes the range and speed at the same pos so the two parallel arrays stay aligned. pos
	/// must index allowsRotation.
	/// </summary>
	public void RemoveRotationWindow(int pos)
	{
		RemoveFrameRange(ref allowsRotation,allowsRotation[pos]);
		RemoveFloat(ref rotationSpeed,pos);
	}
	#endregion

	#region ADD/REMOVE WNDS
	/// <summary>
	/// Each ListAdd overload appends one element and treats null as empty. Array.Resize replaces
	/// the local reference, so callers must assign the returned array back.
	/// </summary>
	protected EffectWindow[] ListAdd(EffectWindow[] arrSrc, EffectWindow newInfo)
	{
		int len = arrSrc == null ? 0 : arrSrc.Length;
		System.Array.Resize(ref arrSrc,len+1);
		arrSrc[len] = newInfo;
		return arrSrc;
	}
	protected HitWindow[] ListAdd(HitWindow[] arrSrc, HitWindow newInfo)
	{
		int len = arrSrc == null ? 0 : arrSrc.Length;
		System.Array.Resize(ref arrSrc,len+1);
		arrSrc[len] = newInfo;
		return arrSrc;
	}
	protected CancelComboWindow[] ListAdd(CancelComboWindow[] arrSrc, CancelComboWindow newInfo)
	{
		int len = arrSrc == null ? 0 : arrSrc.Length;
		System.Array.Resize(ref arrSrc,len+1);
		arrSrc[len] = newInfo;
		return arrSrc;
	}
	protected DefenseWindow[] ListAdd(DefenseWindow[] arrSrc, DefenseWindow newInfo)
	{
		int len = arrSrc == null ? 0 : arrSrc.Length;
		System.Array.Resize(ref arrSrc,len+1);
		arrSrc[len] = newInfo;
		return arrSrc;
	}
	
	/// <summary>
	/// Each ListRemove overload drops the first element Array.IndexOf matches and keeps order. It
	/// returns the original array unchanged when that array is null, empty, or lacks the element.
	/// </summary>
	protected CancelComboWindow[] ListRemove(CancelComboWindow[] arrSrc, CancelComboWindow removeInfo)
	{
		int len = arrSrc == null ? 0 : arrSrc.Length;
		if(len == 0)
		{return arrSrc;}
		CancelComboWindow[] arrNew = new CancelComboWindow[len-1];
		int pos = System.Array.IndexOf(arrSrc,removeInfo);
		if(pos == -1)
		{return arrSrc;}
		System.Array.Copy(arrSrc, 0, arrNew, 0, pos);
		System.Array.Copy(arrSrc, pos+1, arrNew, pos, len-(pos+1));
		return arrNew;
	}
	protected EffectWindow[] ListRemove(EffectWindow[] arrSrc, EffectWindow removeInfo)
	{
		int len = arrSrc == null ? 0 : arrSrc.Length;
		if(len == 0)
		{return arrSrc;}
		EffectWindow[] arrNew = new EffectWindow[len-1];
		int pos = System.Array.IndexOf(arrSrc,removeInfo);
		if(pos == -1)
		{return arrSrc;}
		System.Array.Copy(arrSrc, 0, arrNew, 0, pos);
		System.Array.Copy(arrSrc, pos+1, arrNew, pos, len-(pos+1));
		return arrNew;
	}
	protected HitWindow[] ListRemove(HitWindow[] arrSrc, HitWindow removeInfo)
	{
		int len = arrSrc == null ? 0 : arrSrc.Length;
		if(len == 0)
		{return arrSrc;}
		HitWindow[] arrNew = new HitWindow[len-1];
		int pos = System.Array.IndexOf(arrSrc,removeInfo);
		if(pos == -1)
		{return arrSrc;}
		System.Array.Copy(arrSrc, 0, arrNew, 0, pos);
		System.Array.Copy(arrSrc, pos+1, arrNew, pos, len-(pos+1));
		return arrNew;
	}
	protected DefenseWindow[] ListRemove(DefenseWindow[] arrSrc, DefenseWindow removeInfo)
	{
		int len = arrSrc == null ? 0 : arrSrc.Length;
		if(len == 0)
		{return arrSrc;}
		DefenseWindow[] arrNew = new DefenseWindow[len-1];
		int pos = System.Array.IndexOf(arrSrc,removeInfo);
		if(pos == -1)
		{return arrSrc;}
		System.Array.Copy(arrSrc, 0, arrNew, 0, pos);
		System.Array.Copy(arrSrc, pos+1, arrNew, pos, len-(pos+1));
		return arrNew;
	}

	// SOUND
	protected SoundAnimWindow[] ListAdd(SoundAnimWindow[] arrSrc, SoundAnimWindow newInfo)
	{
		int len = arrSrc == null ? 0 : arrSrc.Length; 
		System.Array.Resize(ref arrSrc,len+1);
		arrSrc[len] = newInfo;
		return arrSrc;
	}
	protected MessageAnimWindow[] ListAdd(MessageAnimWindow[] arrSrc, MessageAnimWindow newInfo)
	{
		int len = arrSrc == null ? 0 : arrSrc.Length; 
		System.Array.Resize(ref arrSrc,len+1);
		arrSrc[len] = newInfo;
		return arrSrc;
	}
	#endregion

	/// <summary>
	/// True after ApplyCooldown until the next SetUncheckeds.
	/// </summary>
	public bool triggeredCostsAndCd(){ return triggeredCd; }

	#region CDs,CHECKEDS ETC
	public void ApplyCooldown()
	{
		triggeredCd = true;
		// Stores an absolute time. With Time.time at 12 and cd at 3, the ability is ready at 15.
		cdReadyAt = Time.time + cd;
	}
	public float ReadyIn()
	{
		// Returns the seconds left; zero or less means ready. With ready at 15 and now at 13.5 it
		// returns 1.5. Before any cooldown the result is negative.
		return cdReadyAt-Time.time;
	}

	/// <summary>
	/// Removes the window by swap-with-last. A window that is already gone leaves the array
	/// unchanged, so checking twice does no harm.
	/// </summary>
	public void Check(SoundAnimWindow wnd)
	{
		for(int i=0;i<uncheckedSound.Length;i++)
		{
			if(wnd==uncheckedSound[i])
			{
				uncheckedSound[i] = uncheckedSound[uncheckedSound.Length-1];
				System.Array.Resize(ref uncheckedSound,uncheckedSound.Length-1);
				return;
			}
		}
	}
	public void Check(MessageAnimWindow wnd)
	{
		for(int i=0;i<uncheckedMsg.Length;i++)
		{
			if(wnd==uncheckedMsg[i])
			{
				uncheckedMsg[i] = uncheckedMsg[uncheckedMsg.Length-1];
				System.Array.Resize(ref uncheckedMsg,uncheckedMsg.Length-1);
				return;
			}
		}
	}

	public void Check(EffectWindow wnd)
	{
		for(int i=0;i<uncheckedEff.Length;i++)
		{
			if(wnd==uncheckedEff[i])
			{
				uncheckedEff[i] = uncheckedEff[uncheckedEff.Length-1];
				System.Array.Resize(ref uncheckedEff,uncheckedEff.Length-1);
				return;
			}
		}
	}
	public void Check(DefenseWindow wnd)
	{
		for(int i=0;i<uncheckedDef.Length;i++)
		{
			if(wnd==uncheckedDef[i])
			{
				uncheckedDef[i] = uncheckedDef[uncheckedDef.Length-1];
				System.Array.Resize(ref uncheckedDef,uncheckedDef.Length-1);
				return;
			}
		}
	}

	/// <summary>
	/// Clears the cooldown flag and copies every configured window into its pending array. An array
	/// is reused when lengths match and reallocated otherwise. Both arrays of each pair are read
	/// for Length, so none may be null.
	/// </summary>
	public void SetUncheckeds()
	{
		triggeredCd = false;
		if(uncheckedSound.Length!=arrSoundWnds.Length)
		{
			uncheckedSound = new SoundAnimWindow[arrSoundWnds.Length];
		}
		for(int i=0;i<arrSoundWnds.Length;i++)
		{
			uncheckedSound[i] = arrSoundWnds[i];
		}
		if(uncheckedMsg.Length!=arrMsgWnds.Length)
		{
			uncheckedMsg = new MessageAnimWindow[arrMsgWnds.Length];
		}
		for(int i=0;i<arrMsgWnds.Length;i++)
		{
			uncheckedMsg[i] = arrMsgWnds[i];
		}
		if(uncheckedEff.Length!=arrEffWnds.Length)
		{
			uncheckedEff = new EffectWindow[arrEffWnds.Length];
		}
		for(int i=0;i<arrEffWnds.Length;i++)
		{
			uncheckedEff[i] = arrEffWnds[i];
		}
		if(uncheckedDef.Length!=arrDefWnds.Length)
		{
			uncheckedDef = new DefenseWindow[arrDefWnds.Length];
		}
		for(int i=0;i<arrDefWnds.Length;i++)
		{
			uncheckedDef[i] = arrDefWnds[i];
		}
	}
	#endregion
}

[System.Serializable]
public class DamageInfo
{
	// OUTER GRADUATION
	public float Damage;
	public int comboScore;
	// DAMAGING PROCESS
	public AttackType attackType;
	public DamageType damageType;
	public bool bApplyAlways;
	public bool onlyGrounded;
	public bool ignoresDodging;
	// HIT EFFectS
	public GameObject alternativeHitEffect,invulnerableHitEffect;
	// HIDDEN STUFF
	[HideInInspector]
	public bool reducedDmg;
	[HideInInspector]
	public WeakSpot  fromWeakPoint;
	public GameObject gobjSender,cubeHit;
	[HideInInspector]
	public Vector3 hitPoint;
	[HideInInspector]
	public Vector3 hitDirection;

	// ATTACK SPECIAL EFFECTS
	public bool showsDamage=true;
	/// <summary>
	/// Only zeonPoison has an explicit initializer; the other flags are false by default anyway.
	/// </summary>
	public bool hpPoison,kiPoison,zeonPoison=false;
	public bool confuses,seals,delayedBomb;
	public float dizzy=0;
	public int hitNum=0;
	public float messengerMult=0;

	/// <summary>
	/// Shorter constructors chain down to this one. They default ApplyAlways to false, the hit
	/// point to Vector3.forward and the damage type to PHYSICAL. The parameterless form gives 10
	/// damage of type SOFT.
	/// </summary>
	public DamageInfo(float Damage, AttackType attackType, DamageType damageType, bool ApplyAlways, Vector3 HitPoint)
	{
		this.Damage			= Damage;
		this.attackType		= attackType;
		this.damageType		= damageType;
		this.bApplyAlways	= ApplyAlways;
		this.hitPoint		= HitPoint;
	}
	public DamageInfo(float Damage, AttackType attackType, DamageType damageType, bool ApplyAlways) : this( Damage, attackType, damageType, ApplyAlways, Vector3.forward)
	{}
	public DamageInfo(float Damage, AttackType attackType, DamageType damageType) : 
		this( Damage, attackType, damageType, false)
	{}
	public DamageInfo(float Damage, AttackType attackType) : 
		this(Damage, attackType,DamageType.PHYSICAL)
	{}
	/// <summary>
	/// Copy from reference
	/// </summary>
	public DamageInfo(ref DamageInfo copia)
	{
		// Every field is copied one by one; the GameObject fields end up pointing at the same
		// objects as the source.
		Damage = copia.Damage;
		attackType = copia.attackType;
		damageType = copia.damageType;
		bApplyAlways = copia.bApplyAlways;
		onlyGrounded = copia.onlyGrounded;
		ignoresDodging = copia.ignoresDodging;
		alternativeHitEffect = copia.alternativeHitEffect;
		invulnerableHitEffect = copia.invulnerableHitEffect;
		hpPoison = copia.hpPoison;
		kiPoison = copia.kiPoison;
		zeonPoison = copia.zeonPoison;
		confuses = copia.confuses;
		seals = copia.seals;
		delayedBomb = copia.delayedBomb;
		dizzy = copia.dizzy;
		hitPoint = copia.hitPoint;
		hitDirection = copia.hitDirection;
		gobjSender= copia.gobjSender;
		fromWeakPoint = copia.fromWeakPoint;
		cubeHit = copia.cubeHit;
		reducedDmg = copia.reducedDmg;
		showsDamage = copia.showsDamage;
		hitNum = copia.hitNum;
		messengerMult = copia.messengerMult;
		comboScore = copia.comboScore;
	}
	public DamageInfo() : 
		this(10f,AttackType.SOFT)
	{}
}
