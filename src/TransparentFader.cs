using UnityEngine;
using System.Collections;

public class TransparentFader : MonoBehaviour {
	
	Renderer meshRenderer = null;

	private bool isFading = false;
	private bool fadeOnEnable = false;
	private float enableFade = 0f;
	private bool enableSameStart = false;

	public bool disableAfterOut = true;

	private string faderColor = "_Fader";
	void Awake()
	{
		meshRenderer = gameObject.GetComponent<Renderer>();
	}
	/// <summary>
	/// A coroutine cannot start on an inactive object, so a Fade requested while inactive is stored
	/// and started here.
	/// </summary>
	void OnEnable()
	{
		if( fadeOnEnable )
		{
			fadeOnEnable = false;
			StartCoroutine(BlendCoroutine(enableFade, enableSameStart));
		}
	}
	public bool IsFading()
	{
		return isFading;
	}
	public void Fade(float fBlendSpeed)
	{
		Fade(fBlendSpeed, false);
	}
	public void Fade(float fBlendSpeed, bool onlyIfSameStart)
	{		
		if( meshRenderer != null && !meshRenderer.enabled ) 
			meshRenderer.enabled = true; 

		StopAll();
		// While inactive, only the last requested fade is kept and replayed.
		if( gameObject.activeInHierarchy )
			StartCoroutine(BlendCoroutine(fBlendSpeed, onlyIfSameStart));
		else
		{
			enableFade = fBlendSpeed;
			enableSameStart = onlyIfSameStart;
			fadeOnEnable = true;
		}
	}
	public IEnumerator BlendCoroutine(float fBlendSpeed, bool onlyIfSameStart)
	{		
		// This shader uses a float from 0 to 1 instead of a colour alpha. Fade-in starts at 0 and
		// fade-out starts at 1.
		float alphaTransparent = (fBlendSpeed > 0) ? 0f : 1f;		
		
		bool doTheFade = true;
		/* Caso passado parâmetro de que só funcione caso o material atual tenha alpha igual o valor StartAlpha, computa aqui */
		if( onlyIfSameStart )
		{
			if( meshRenderer.materials[0].HasProperty(faderColor) )
			{
				float checkColor = meshRenderer.materials[0].GetFloat( faderColor );
				// Clamp before comparing, because a finished fade can leave the value slightly
				// past 0 or 1.
				if( Mathf.Min(Mathf.Max(checkColor, 0), 1) != alphaTransparent )
					doTheFade = false;
			}
			else
				if( alphaTransparent != 1f )
					doTheFade = false;
		}

		if( doTheFade )
		{
			isFading = true;	// Guarda o estado em também na variável de classe

			/* Muda uma única vez, não precisa ficar mudado o campo o tempo todo */
			foreach( Material mat in GetMaterials() )
			{
				if( mat != null && mat.HasProperty( faderColor ) )
					mat.SetFloat( faderColor, alphaTransparent );
			}	
			
			// The last value written can pass 1 or 0 by one frame's step, since the value is not
			// clamped.
			while(	(fBlendSpeed > 0 && alphaTransparent < 1)
				 || (alphaTransparent > 0 && fBlendSpeed <= 0))	 // Slower than
			{
				yield return 0;	// Permite "aparecer" de pouco em pouco
			
				alphaTransparent += Time.deltaTime * fBlendSpeed;
				foreach( Material mat in GetMaterials() )
				{
					if( mat != null )
						mat.SetFloat( faderColor, alphaTransparent );
				}	
			}
			// After a fade-out the whole rig is switched off, starting at the nearest ancestor (or
			// self) that has an Animator, or only this object when none has one.
			if( disableAfterOut && fBlendSpeed < 0 )
			{
				Transform rigRoot = FindParent(transform);
				(rigRoot != null ? rigRoot : transform).gameObject.SetActive(false);
			}
			isFading = false;	// Reseta
		}
		else
			yield return null;
	}

	/* Funções para manipulação direta do material, quando necessário */
	public virtual void SetMaterial( Material[] mat )
	{
		if( meshRenderer != null )
			meshRenderer.materials = mat;
	}
	public virtual Material GetMaterial( int index )
	{
		if( meshRenderer != null )
			return meshRenderer.materials[index];
		return null;
	}
	public virtual Material[] GetMaterials()
	{		
		if( meshRenderer != null )
			return meshRenderer.materials;
		return null;
	}

	private void StopAll()
	{
		if( isFading )
			isFading = false;
		StopAllCoroutines();
	}

	/* Acha o pai do objeto que tenha o componente Animator */
	private Transform FindParent(Transform son)
	{
		// Walks up the hierarchy. The result is null when no ancestor has an Animator.
		if( son == null || son.GetComponent<Animator>() != null )
			return son;
		
		return FindParent(son.parent);
	}
}
