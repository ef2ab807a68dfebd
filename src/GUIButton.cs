/*
 * Turns on-screen touches into key-like state for one GUI quad. updateInput picks a touch by index
 * whose position falls inside the quad's rectangle, widened by a margin. It then either tracks a
 * press (getKeyDown and getKey) or a swipe in a set direction (getKey once the distance is
 * reached). Releasing the touch or leaving the area resets everything through stopButton. The fade
 * coroutines separately move the tint alpha between 0 and 0.25.
 */
using UnityEngine;
using System.Collections;

public class GUIButton :  GUIQuadObj
{	
	/// <summary>
	/// getKey stays true while the touch is held. getKeyDown is true only on the update whose touch
	/// phase is Began.
	/// </summary>
	public bool getKey = false, getKeyDown = false;
	public int dir = -1;
	public float distance;
	public bool moveButton = false;
	public float increasedSize = 15.0f;
	public ImproveSkill skill = ImproveSkill.TOTAL;
	
	[HideInInspector]
	public int idTouch = -1;
	private bool inFade = false;
	private bool fadeDone = false;
	
	/// <summary>
	/// Vector2.zero marks that no swipe start has been recorded yet.
	/// </summary>
	private Vector2 startPoint;
	
	public bool isInFade ()
	{
		return inFade;
	}
	
	public bool completlyFaded()
	{
		return fadeDone;
	}
	
	public void noMoreFade(){
		inFade = false;
	}

	public void updateInput ()
	{
		if (idTouch == -1 || idTouch >= Input.touchCount) {
			for (int i = 0; i < Input.touchCount; i++) {
				Touch touch = Input.GetTouch (i);
				if (isInside (touch.position)) {
					idTouch = i;
					break;
				}	
			}
		}
		
		//Se asegura de volver a permitir el input para que pueda tocar de nuevo.
		if (idTouch == -1 || idTouch >= Input.touchCount) {
			if (getKey || getKeyDown)
				stopButton ();
		}
		
		if (moveButton) {
			updateMove ();
		} else {
			updateButton ();
		}
	}
	
	public void Fade (bool fadeIn)
	{
		if (fadeIn)
			StartCoroutine ("FadeIn", 0.75f);
		else
			StartCoroutine ("FadeOut", 0.75f);
	}
	
	/// <summary>
	/// Cancels any running fade started by name and restarts it almost instantly, after the first
	/// 0.05 s wait.
	/// </summary>
	public void ForceFade (bool fadeIn)
	{
		StopCoroutine ("FadeIn");
		StopCoroutine ("FadeOut");

		if (fadeIn)
			StartCoroutine ("FadeIn", 0.01f);
		else
			StartCoroutine ("FadeOut", 0.01f);
	}
	
	/// <summary>
	/// Despite its name, this moves alpha from 0.25 down to 0. It marks fadeDone at the start,
	/// while FadeOut clears fadeDone and only FadeOut clears inFade.
	/// </summary>
	private IEnumerator FadeIn (float duration)
	{
		inFade = true;
		fadeDone = true;
		Color curr = new Color (Tint.r, Tint.g, Tint.b, 0.25f);
		Color target = new Color (Tint.r, Tint.g, Tint.b, 0.0f);

		float startTime = Time.time;
		while (Tint != target) {
			Tint = Color.Lerp (curr, target, (Time.time - startTime) / duration);
			yield return new WaitForSeconds (0.05f);
		}
	}
	
	private IEnumerator FadeOut (float duration)
	{
		fadeDone = false;
		Color curr = new Color (Tint.r, Tint.g, Tint.b, 0.0f);
		Color target = new Color (Tint.r, Tint.g, Tint.b, 0.25f);
		
		float startTime = Time.time;
		while (Tint != target) {
			Tint = Color.Lerp (curr, target, (Time.time - startTime) / duration);
			yield return new WaitForSeconds (0.05f);
		}		
		
		inFade = false;
	}
	
	private bool isInside (Vector2 touch)
	{
		// Converts quad coordinates to screen pixels and flips y for touch space. Example: screen
		// width 1920, parent width 960 (scale 2), mLocation.x 100, mWidth 50, mScale.x 1. This
		// accepts x from 200 − 50 − 15 = 135 to 265.
		float scaleWidth = (float)Screen.width / pGUIQuadMgr.GetParentWidth ();
		float scaleHeight = (float)Screen.height / pGUIQuadMgr.GetParentHeight ();
		float scale_X = mScale.x * scaleWidth;
		float scale_Y = mScale.y * scaleHeight;

		return (touch.x >= mLocation.x * scaleWidth - mWidth * scale_X / 2 - increasedSize
		        && touch.x <= mLocation.x * scaleWidth + mWidth * scale_X / 2 + increasedSize
		        && touch.y >= Screen.height - mLocation.y * scaleHeight - mHeight * scale_Y / 2 - increasedSize
		        && touch.y <= Screen.height - mLocation.y * scaleHeight + mHeight * scale_Y / 2 + increasedSize);
	}
	
	private void updateMove ()
	{
		if (idTouch == -1 && startPoint != Vector2.zero)
			stopButton ();

		if (idTouch != -1 && idTouch < Input.touchCount) {
			Touch currTouch = Input.GetTouch (idTouch);	
			if (startPoint == Vector2.zero)
				startPoint = currTouch.position;

			if (currTouch.phase == TouchPhase.Canceled || currTouch.phase == TouchPhase.Ended) {
				stopButton ();
			}
			else if (!isInside (currTouch.position)) {
				stopButton ();
			} else if (checkDir (currTouch.position)) {
				getKey = true;
			}
		}
	}
	
	/// <summary>
	/// Touch y grows upward. Example: distance 50, start (100,100), current (100,160). UP, VERTICAL
	/// and ANY are true; DOWN is false.
	/// </summary>
	private bool checkDir (Vector2 currPoint)
	{
		switch (dir) {
		case -1: //ANY
			return Mathf.Abs (currPoint.x - startPoint.x) >= distance 
				|| Mathf.Abs (currPoint.y - startPoint.y) >= distance;		
		case 0: //UP
			return currPoint.y - startPoint.y >= distance;		
		case 1: //RIGHT
			return currPoint.x - startPoint.x >= distance;			
		case 2: //DOWN
			return startPoint.y - currPoint.y >= distance;		
		case 3: //LEFT
			return startPoint.x - currPoint.x >= distance; 
		case 4: //HORIZONTAL
			return Mathf.Abs (currPoint.x - startPoint.x) >= distance;
		case 5: //VERTICAL
			return Mathf.Abs (currPoint.y - startPoint.y) >= distance;
		default:
			return false;
		}
	}
		
	private void updateButton ()
	{
		if (idTouch != -1 && idTouch < Input.touchCount) {
			Touch currTouch = Input.GetTouch (idTouch);
			if (getKeyDown)
				getKeyDown = false;
			if (currTouch.phase == TouchPhase.Began)
				getKeyDown = true;

			getKey = true;
			if (currTouch.phase == TouchPhase.Canceled || currTouch.phase == TouchPhase.Ended) {
				stopButton ();
			} else if (getKey || getKeyDown) {
				if (!isInside (currTouch.position)) {
					stopButton ();
				}
			}
		}
	}
	
	public void stopButton ()
	{
		idTouch = -1;

		getKey = false;
		getKeyDown = false;
		startPoint = Vector2.zero;
	}
}
