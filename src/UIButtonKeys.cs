/*
 * Handles keyboard or controller navigation for a UI element, with an explicit neighbour for each
 * arrow direction. Each Get method first sends an optional named message to that direction's
 * target object. It then returns either the base class result, when useNavMov is set, or the
 * linked neighbour. With skipToActive set, inactive neighbours are skipped along the same
 * direction. OnNavigate calls the matching Get method at most once per frame, hovers the result
 * through UICamera and can shorten the key-repeat delay. Enabling the element can block all
 * UICamera control for a real-time delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIButtonKeys : UIKeyNavigation
{
	public string msgOnUp = string.Empty;
	public string msgOnDown = string.Empty;
	public string msgOnLeft = string.Empty;
	public string msgOnRight = string.Empty;
	/// <summary>
	/// Divisor for the repeat speed-up in OnNavigate: 1 gives none, and larger values approach a
	/// quarter second.
	/// </summary>
	public int speedUpMsg = 1;
	
	public UIButtonKeys selectOnClick;
	
	public UIButtonKeys selectOnUp;
	public UIButtonKeys selectOnDown;
	public UIButtonKeys selectOnLeft;
	public UIButtonKeys selectOnRight;
	public bool selectLastOnKeys = false;
	
	public GameObject msgTargetUp;
	public GameObject msgTargetDown;
	public GameObject msgTargetLeft;
	public GameObject msgTargetRight;
	
	public bool fastH = false;
	public bool fastV = false;
	public bool skipToActive = false;
	/// <summary>
	/// Seconds of real time that UICamera control stays blocked after each enable; zero or less
	/// leaves input alone.
	/// </summary>
	public float disableInputFor = 0;
	
	public bool useNavMov = false;
	
	public override void OnEnable()
	{
		if (disableInputFor>0)
		{
			UICamera.blockControl = true;
			StartCoroutine( EnableInputIn(disableInputFor) );
		}
		
		base.OnEnable();
	}
	
	void OnDisable()
	{
		// Closing the menu stops EnableInputIn, so the block it would have ended ends here.
		if (disableInputFor>0) UICamera.blockControl = false;
	}
	
	public void SelectNow(){
		// Makes this object both the last selected and the hovered one, and stops UICamera
		// choosing the next itself.
		UICamera.lastSelected = UICamera.hoveredObject = gameObject;
		UICamera.autoSelectNext = false;
	}
	
	IEnumerator EnableInputIn(float waitTime)
	{
		// Real time rather than scaled time, so the delay still ends while timeScale is zero.
		float startTime = Time.realtimeSinceStartup;
		while( Time.realtimeSinceStartup < startTime + waitTime)
		{
			yield return 0;
		}
		
		UICamera.blockControl = false;
	}
	
	private void OldOnKey(KeyCode key)
	{
		if ( (enabled) && (NGUITools.GetActive(gameObject)) && (!UICamera.blockControl) )
		{
			switch (key)
			{
			case KeyCode.LeftArrow:
				if (selectLastOnKeys && UICamera.lastSelected != null && UICamera.lastSelected.activeInHierarchy) 
					UICamera.selectedObject = UICamera.lastSelected;
				else
					SelectObject(key, selectOnLeft);
				
				if (!string.IsNullOrEmpty(msgOnLeft) && msgTargetLeft != null)
				{
					msgTargetLeft.SendMessage(msgOnLeft);
				}
				break;
			case KeyCode.RightArrow:
				if (selectLastOnKeys && UICamera.lastSelected != null && UICamera.lastSelected.activeInHierarchy) 
					UICamera.selectedObject = UICamera.lastSelected;
				else
					SelectObject(key, selectOnRight);
				
				if (!string.IsNullOrEmpty(msgOnRight) && msgTargetRight != null)
				{
					msgTargetRight.SendMessage(msgOnRight);
				}
				break;
			case KeyCode.UpArrow:
				if (selectLastOnKeys && UICamera.lastSelected != null && UICamera.lastSelected.activeInHierarchy) 
					UICamera.selectedObject = UICamera.lastSelected;
				else
					SelectObject(key, selectOnUp);
				
				if (!string.IsNullOrEmpty(msgOnUp) && msgTargetUp != null)
				{
					msgTargetUp.SendMessage(msgOnUp);
				}
				break;
			case KeyCode.DownArrow:
				if (selectLastOnKeys && UICamera.lastSelected != null && UICamera.lastSelected.activeInHierarchy) 
					UICamera.selectedObject = UICamera.lastSelected;
				else
					SelectObject(key, selectOnDown);
				
				if (!string.IsNullOrEmpty(msgOnDown) && msgTargetDown != null)
				{
					msgTargetDown.SendMessage(msgOnDown);
				}
				break;
			}
		}
	} 
	
	/// <summary>
	/// Returns the neighbour's object if that object is itself active and, when
	/// activeChecksCollider is set, its collider is enabled. Otherwise, with skipToActive set, it
	/// walks further in the same direction. It returns null when nothing qualifies.
	/// </summary>
	GameObject SelectObject (KeyCode keyDir, UIButtonKeys selectedGob)
	{
		if (selectedGob != null) 
		{
			if (selectedGob.gameObject.activeSelf) { 
				if ( ( !activeChecksCollider )  || selectedGob.GetComponent<Collider>().enabled)
					return selectedGob.gameObject;
			}
			
			if (skipToActive)
			{
				UIButtonKeys selectActiveGob = GetActiveKeyWithDir (keyDir, selectedGob);
				if (selectActiveGob != null) return selectActiveGob.gameObject;
			}
		}
		
		return null;
	}
	
	UIButtonKeys GetActiveKeyWithDir(KeyCode keyDir, UIButtonKeys offGob)
	{
		// The walk stops at a missing link or on reaching this element again, so a chain looping
		// back here yields null.
		if (offGob == null || offGob == this) return null;
		
		if (offGob.gameObject.activeSelf) { 
			if ( ( !activeChecksCollider )  || offGob.GetComponent<Collider>().enabled) return offGob;
		}
		
		 // Example: pressing down with B inactive and B.selectOnDown pointing to an active C
		 // returns C.
		 if (keyDir == KeyCode.UpArrow)
			return GetActiveKeyWithDir (keyDir, offGob.selectOnUp);
		 
		 if (keyDir == KeyCode.DownArrow)
			return GetActiveKeyWithDir (keyDir, offGob.selectOnDown);
		
		 if (keyDir == KeyCode.RightArrow)
			return GetActiveKeyWithDir (keyDir, offGob.selectOnRight);
		 
		 if (keyDir == KeyCode.LeftArrow)
			return GetActiveKeyWithDir (keyDir, offGob.selectOnLeft);
			
			return null;
	}
	
	public override GameObject GetLeft()
	{
				// The message is sent even when no neighbour is found or useNavMov hands over to
				// the base class.
				if (!string.IsNullOrEmpty(msgOnLeft) && msgTargetLeft != null)
				{
					msgTargetLeft.SendMessage(msgOnLeft);
				}
				
		if (useNavMov)
			return base.GetLeft();
		else
			return SelectObject (KeyCode.LeftArrow, selectOnLeft);
	}
	
	public override GameObject GetRight()
	{
				if (!string.IsNullOrEmpty(msgOnRight) && msgTargetRight != null)
				{
					msgTargetRight.SendMessage(msgOnRight);
				}
				
		if (useNavMov)
			return base.GetRight();
		else
			return SelectObject (KeyCode.RightArrow, selectOnRight);
	}
	
	public override GameObject GetUp()
	{
				if (!string.IsNullOrEmpty(msgOnUp) && msgTargetUp != null)
				{
					msgTargetUp.SendMessage(msgOnUp);
				}
				
		if (useNavMov)
			return base.GetUp();
		else
			return SelectObject (KeyCode.UpArrow, selectOnUp);
	}
	
	public override GameObject GetDown()
	{
				if (!string.IsNullOrEmpty(msgOnDown) && msgTargetDown != null)
				{
					msgTargetDown.SendMessage(msgOnDown);
				}
				
		if (useNavMov)
			return base.GetDown();
		else
			return SelectObject (KeyCode.DownArrow, selectOnDown);
	}
	
	public override void OnNavigate (KeyCode key)
	{
		if (UIPopupList.isOpen) return;
		
		// Only the first navigation call in a frame acts; later calls in the same frame return
		// early.
		if (mLastFrame == Time.frameCount) return;
		mLastFrame = Time.frameCount;
		
		GameObject selectedGob = null;
		
		switch (key)
		{
		case KeyCode.LeftArrow:		selectedGob = GetLeft();		break;
		case KeyCode.RightArrow:	selectedGob = GetRight();		break;
		case KeyCode.UpArrow:		selectedGob = GetUp();			break;
		case KeyCode.DownArrow:		selectedGob = GetDown();		break;
		}
		
		// A null result leaves the hovered object unchanged.
		if (selectedGob != null)
		{
			UICamera.keyboardHover = true;
			UICamera.hoveredObject = selectedGob;
		}
		
		// Example: speedUpMsg 1 gives 0, 2 gives 0.125, and 4 gives 0.1875.
		float speedUpVal = 0.25F - (0.25F/speedUpMsg);
		
		if ( ( fastH && ( key == KeyCode.LeftArrow || key == KeyCode.RightArrow ) ) || ( fastV && ( key == KeyCode.UpArrow || key == KeyCode.DownArrow ) ) )
		{
			// Moves UICamera.mNextEvent earlier by speedUpVal, only for axes flagged by fastH or
			// fastV.
			UICamera.mNextEvent -= speedUpVal;
		}
	}
	
	/// <summary>
	/// These expose the linked neighbours as game objects for the base navigation, or null when a
	/// link is unset.
	/// </summary>
	public override GameObject onUp
	{
		get { return selectOnUp != null ? selectOnUp.gameObject : null; }
	}
	
	public override GameObject onDown
	{
		get { return selectOnDown != null ? selectOnDown.gameObject : null; }
	}
	
	public override GameObject onLeft
	{
		get { return selectOnLeft != null ? selectOnLeft.gameObject : null; }
	}
	
	public override GameObject onRight
	{
		get { return selectOnRight != null ? selectOnRight.gameObject : null; }
	}
	
	public override GameObject onClick
	{
		get { return selectOnClick != null ? selectOnClick.gameObject : null; }
	}
}
