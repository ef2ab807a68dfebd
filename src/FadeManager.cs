/*
 * Animates the alpha of one full-screen UITexture, where 0 is invisible and 1 covers the view.
 * Fade measures real time, so it keeps running while the time scale is zero.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FadeManager : MonoBehaviour {
	private float lerpFade;
	private Color fadeColor = Color.black;
	public UITexture black;
	public float Duration = 1;
	public float previousWait = 0;
	
	void Awake() {
		fadeColor.a = 0;
		black.color = fadeColor;
	}
	
	public void SetColor(Color newColor) {
		fadeColor = newColor;
	}
	
	public void InstantFadeOut() {
		fadeColor.a = 1;
		black.color = fadeColor;
	}
	
	public void InstantFadeIn() {
		fadeColor.a = 0;
		black.color = fadeColor;
	}
	
	public IEnumerator Fade()
	{
		float startFadeAt = Time.realtimeSinceStartup;
		while (Time.realtimeSinceStartup < startFadeAt + previousWait) {
			yield return 0.0f;
		}

		// The sign of Duration picks the direction. Duration 2 goes from clear to opaque and -2
		// from opaque to clear, each over two seconds, reaching alpha 0.5 after one second.
		float initLerp = Duration >= 0 ? 0.0f : 1.0f;
		float finalLerp = Duration >= 0 ? 1 : 0.0f;
		
		lerpFade = initLerp;
		fadeColor.a = lerpFade;
		black.color = fadeColor;

		startFadeAt = Time.realtimeSinceStartup;

		// The exact comparison ends the loop because lerpFade clamps to 1, and Lerp at 1 returns
		// finalLerp exactly.
		while (fadeColor.a != finalLerp)
		{
			yield return 0;
			lerpFade = (Time.realtimeSinceStartup - startFadeAt) / Mathf.Abs(Duration);
			if (lerpFade>1)
				lerpFade = 1;
			if (lerpFade < 0)
				lerpFade = 0;
			
			fadeColor.a =  Mathf.Lerp(initLerp, finalLerp, lerpFade);
			black.color = fadeColor;
		}
	}
	
}
