using UnityEngine;
using System.Collections;
using System;

[AddComponentMenu("Celia/Effects/MaterialFader")]
public class MaterialFader : MonoBehaviour {

	/* Refêrencias iniciais */
	private Material[] matOriginal = null;		// Materiais. Inclusive para objetos com múltiplas malhas, que usam mais de um material

	/* Para o efeito de alfa/transparência */
	public string faderColor = "_MainColor";	// Propriedade do shader que será alterada no fade
	public Material[] matBlend = null;			// Material que será alterado
	public float highestAlpha = 1f;				// Valor de alfa máximo.
	public float lowestAlpha = 0f;				// Valor de alfa mínimo.

	/* Para o efeito de rim light */
	public string rimColor = "_RimColor";		// Propriedade do shader que será alterada no rim
	private float rimDuration = 0.05f;			// Tempo, em segundos, para ficar "acendendo" até o máximo
	public Material[] matDissolve = null;		// Material que será alterado

	/* Para o efeito de Dissolve*/
	public string dissolveProperty = "_Amount";
	public float minDissolve = 0f;				// Valor mínim do glow de dissolve
	public float maxDissolve = 1f;

	/* Flags, etc */
	public bool useOnFadeOut = true;		// Se marcado, é possível usar esta classe para efeitos de fadeout. Evite mudar
											// isto em tempo de execução!
	public Renderer[] meshRenderers;		// Renderer da malha que será afetada
	public bool bSelfDestruct = false;		// Marca para auto-destruição do objeto.
	public bool destroyParent = false;		// Destroi o objeto inteiro, e não só a parte
	public bool disableMesh = true;			// Desativa o Mesh Renderer deste objeto, ao invés de destruí-lo
	public bool useBaseRimColor = false;	// O material terá como cor base a atual. 

	private int isFading = 0;				// Estado do fade: 
											// Positivo: Fade in; Negativo: Fadeout; 0: Nada.
	private bool isRiming = false;			// Rimlight ou não-rimlight
	Material[] currRimMats = null;			// Materiais sendo usados no momento, para rimlight			
	Material[] currFadeMats = null;			// Materiais sendo usados no momento, para fade
	Material[] currDisolveMats = null;		// Materiais sendo usados no momento, para disolve
	private Color startRimColor = Color.black;   

	void Awake()
	{		
		// Reference setup
		if(GetRenderer() == null)
			SetRenderer(GetComponent<Renderer>());
		matOriginal = GetMaterials();

		// When useBaseRimColor is set, the rim rests at the colour the first renderer's material
		// already has, so the flash returns to that colour instead of black.
		SetBaseRimColor( useBaseRimColor ? GetRenderer().material.GetColor( rimColor ) : Color.black );
	}

	/* Seta qual a cor base para o rim, caso vá usar o mesmo material. */
	public void SetBaseRimColor(Color c)
	{
		startRimColor = c;
	}

	/* Faz o on/off innstatâneo dos Renderers. True para ligar, false para desligar */
	public void SetRendererState(bool newState)
	{
		foreach( Renderer mR in meshRenderers)
			mR.enabled = newState;
	}

	/* Faça a consulta, e saberá se está *em processo* de fade ou não */
	public bool IsFading()
	{
		return (isFading != 0);
	}

	/* Faça a consulta, e saberá se está *em processo* de de dissolving ou não */
	public bool IsDissolving()
	{
		return (currDisolveMats != null);
	}

	/* Inicia o processo de fade in/out */
	public void Fade(float fBlendSpeed)
	{
		Fade (fBlendSpeed, false);
	}

	/* Inicia o processo de fade in/out */
	public void Fade(float fBlendSpeed, bool onlyIfSameStart)
	{		
		// Stop first so an interrupted fade or rim puts its materials back before the renderers
		// are switched on and the new fade starts.
		StopAll();

		foreach( Renderer mR in meshRenderers )
			if( !mR.enabled ) mR.enabled = true; 

		StartCoroutine(BlendCoroutine(fBlendSpeed, onlyIfSameStart));
	}

	/* Pode ser usado externamente, para transicionar suavemente entre duas cores */
	public void ForceColor(string property, Color newColor)
	{
		StartCoroutine(ForceColorCoro(property, newColor, 0.5f));
	}

	IEnumerator ForceColorCoro(string property, Color newColor, float transitionDuration)
	{			
		// GetRimMats(-1) returns every material of the first non-null renderer only, and mats[0]
		// supplies the start colour for all of them.
		Material[] mats = GetRimMats(-1);
		float startTime = Time.time;
		Color currColor = mats[0].GetColor(property);
		float lerp = 0f;
		// Color.Lerp clamps t to 0..1, so the last frame writes newColor exactly even when lerp
		// passes 1.
		while(lerp < 1f)
		{
			yield return 0;
			// Here the transition takes a fixed 0.5 s no matter the frame rate.
			lerp = (Time.time - startTime)/transitionDuration;
			foreach(Material mat in mats)
				mat.SetColor(property, Color.Lerp(currColor, newColor, lerp));			
		}	
	}

	/* Recebe um parâmetro "matNum" para objeto que possuem suporte a múltiplos materiais. 
	 Se passado um índice negativo, todos serão usados */
	public void Rim(float fRimSpeed, int matNum)
	{
		// Não permite riming enquanto há fade in/fade out
		if( IsFading() || IsDissolving() )
			return;			

		StopAll();

		foreach( Renderer mR in meshRenderers )
			if( !mR.enabled ) mR.enabled = true; 

		// Se não for preciso uilizar materiais específicos, modifica todos
		StartCoroutine(RimCoroutine(fRimSpeed, GetRimMats(matNum)));
	}

	private Material[] GetRimMats( int matNum )
	{		
		Material[] mats = null;
		// A negative index takes all materials of the first renderer. Otherwise it takes slot
		// matNum from each renderer that has that slot.
		if( matNum < 0 )
			mats = GetMaterials();
		else
		{
			mats = new Material[0];
			foreach( Renderer mR in meshRenderers )
			{
				Material m = GetMaterial( matNum, GetMaterials(mR) );
				if( m == null ) continue;
				Array.Resize(ref mats, mats.Length + 1);
				mats[mats.Length-1] = m;
			}
		}
		return mats;
	}

	public void Dissolve(float fDissolveSpeed)
	{
		Dissolve( fDissolveSpeed, true );
	}

	/* Começa o efeito de dissolve */
	public void Dissolve(float fDissolveSpeed, bool restoreMat)
	{
		foreach( Renderer mR in meshRenderers )
			if( !mR.enabled ) mR.enabled = true; 

		StopAll();
		StartCoroutine(DissolveCoroutine(fDissolveSpeed, restoreMat));			
	}

	/* Monitora o rim do objeto */
	public IEnumerator RimCoroutine(float fRimSpeed, Material[] allowedMaterials)
	{		
		// Given no materials, the routine ends at once and isRiming stays false.
		if( allowedMaterials != null )
		{
			isRiming = true;
			currRimMats = allowedMaterials;

			Color endColor = Color.white;

			Color newColor = startRimColor;
			float lerp = 0f;
			// fRimSpeed is in units of t per second. With a speed of 4 the glow reaches white in
			// about 0.25 s, holds for rimDuration, then takes another 0.25 s to fall back.
			while(newColor != endColor)
			{
				lerp += Time.deltaTime*fRimSpeed;
				newColor = Color.Lerp(startRimColor, endColor, lerp);
				foreach(Material m in allowedMaterials)
					m.SetColor(rimColor, newColor);
				yield return 0;
			}

			yield return new WaitForSeconds(rimDuration);

			lerp = 0f;
			// The loop ends only when the lerp reaches t >= 1, because Lerp then returns
			// startRimColor exactly.
			while(newColor != startRimColor)
			{
				lerp += Time.deltaTime*fRimSpeed;
				newColor = Color.Lerp(endColor, startRimColor, lerp);
				foreach(Material m in allowedMaterials)
					m.SetColor(rimColor, newColor);
				yield return 0;
			}	

			// Clear the state so Rim and StopAll do not restore these materials again.
			isRiming = false;
			currRimMats = null;
		}
		else
			yield return null;
	}
	
	/* Retorna TRUE caso o material atual esteja em processo de fade ou tenha terminado um.
	 * Sempre retorna false para objetos com mais de um material na malha */
	public bool IsFaded()
	{
		int totalMaterials = GetMaterials().Length;
		if( totalMaterials > 0 )
		{
			// Only material 0 is checked, and a material without the fader property never counts
			// as faded.
			if( GetMaterial(0).HasProperty(faderColor) )
			{
				if( GetMaterial(0).GetColor( faderColor ).a < highestAlpha )
					return true;
			}
			else
				return false;
		}	

		return false;
	}

	/* Monitora o fading (alfa) do objeto */
	public IEnumerator BlendCoroutine(float fBlendSpeed, bool onlyIfSameStart)
	{		
		int totalMaterials = GetMaterials().Length;
		// A positive speed fades in from lowestAlpha up to highestAlpha, and a negative speed
		// fades out from highestAlpha down to lowestAlpha.
		float alphaColor = (fBlendSpeed > 0) ? lowestAlpha : highestAlpha;
		
		bool doTheFade = true;
		/* Caso passado parâmetro de que só funcione caso o material atual tenha alpha igual o valor StartAlpha, computa aqui */
		if( onlyIfSameStart && totalMaterials > 0 )
		{
			if( GetMaterial(0).HasProperty(faderColor) )
			{
				Color checkColor = GetMaterial(0).GetColor( faderColor );
				// Clamp the current alpha into range before comparing, so a material that overshot
				// on an earlier fade still matches its end value.
				if( Mathf.Min(Mathf.Max(checkColor.a, lowestAlpha), highestAlpha) != alphaColor)
					doTheFade = false;
			}
			else
			{
				// Without the property the object is taken as fully opaque, so only a fade-out may
				// start.
				if( alphaColor != highestAlpha )
					doTheFade = false;
			}
		}

		if( doTheFade )
		{
			isFading = (fBlendSpeed > 0) ? 1 : -1;	// Guarda o estado em também na variável de classe

			// Efeito global, para cada material
			currFadeMats = new Material[matBlend.Length];
			// Copies are faded so the shared matBlend assets keep their alpha. matOriginal is put
			// back on the renderer at the end of a fade-in.
			for( int i = 0; i < matBlend.Length; i++ ) // Instancia os efêmeros materiais
				currFadeMats[i] = (matBlend[i] != null ) ? Instantiate(matBlend[i]) : null;

			// Armazena, por padrão, as cores não alteradas, e as joga no material direto.
			Color[] colorTmp = new Color[matBlend.Length];                    
			for(int i = 0; i < matBlend.Length; i++)
			{
				if( currFadeMats[i] != null )
				{
					colorTmp[i] = currFadeMats[i].GetColor(faderColor);
					colorTmp[i].a = alphaColor;
					currFadeMats[i].SetColor(faderColor, colorTmp[i] );
				}
			}

			// Caso nada seja passado por parâmetro (nulo), entra o diferença
			if( currFadeMats.Length == 0 )
			{
				currFadeMats = GetAllMaterials();
				colorTmp = new Color[currFadeMats.Length];
				for(int i = 0; i < currFadeMats.Length; i++)
					colorTmp[i] = currFadeMats[i].GetColor(faderColor);
			}
			else
				SetMaterial( currFadeMats );	// <--- Joga os materiais, no renderer

			while(true)
			{
				// The alpha changes by fBlendSpeed per second. With a range of 0..1 and a speed of
				// 2 the fade lasts about 0.5 s.
				alphaColor += Time.deltaTime * fBlendSpeed;				

				for(int i = 0; i < currFadeMats.Length; i++) // Sempre todos! Veja o if lá em cima :)
				{					
					colorTmp[i].a = alphaColor;
					if( currFadeMats[i] != null ) currFadeMats[i].SetColor(faderColor, colorTmp[i] );
				}

				yield return 0;	// Permite "aparecer/sumir" de pouco em pouco
				
				/* FADE OUT */
				if( fBlendSpeed > 0 )
				{
					// Slower than
					if( alphaColor >= highestAlpha )
						break;
				}
				else
				{
					if( alphaColor <= lowestAlpha )
					{
						// Only one end action runs, in this order: destroy the parent, then
						// destroy self, then hide the meshes.
						if( destroyParent )
							Destroy(transform.parent.gameObject);
						else if(bSelfDestruct)
							Destroy(gameObject);
						else if( disableMesh )
							DisableMeshes();
						break;
					}
				}			
			}
			// Only a fade-in restores the original materials. A fade-out leaves the transparent
			// copies in place so the object stays invisible.
			if( fBlendSpeed > 0 ) SetMaterial( matOriginal );
			currFadeMats = null;
			isFading = 0;	// Reseta
		}
		yield return null;
	}

	public IEnumerator DissolveCoroutine(float fDissolveSpeed, bool restoreMat)
	{
		// Unlike Fade, Dissolve does not check whether a fade or rim is running. StopAll cancels
		// those first.
		int totalMaterials = matDissolve.Length;

		// Efeito global, para cada material
		currDisolveMats = new Material[totalMaterials];
		for( int i = 0; i < totalMaterials; i++ ) // Instancia os efêmeros materiais
			currDisolveMats[i] = (matDissolve[i] != null ) ? Instantiate(matDissolve[i]) : null;

		// Garante que o material primordial tenha o estado inical correto, para iniciar a variação
		float dissolveState = (fDissolveSpeed > 0) ? minDissolve : maxDissolve;
		for( int i = 0; i < totalMaterials; i++ )
			if( currDisolveMats[i] != null ) currDisolveMats[i].SetFloat(dissolveProperty, dissolveState);

		// Caso nada seja passado por parâmetro (nulo), entra o diferença
		if( currDisolveMats.Length == 0 )
			currDisolveMats = GetAllMaterials();
		else
			SetMaterial( currDisolveMats );	// <--- Joga os materiais, no renderer

		while(true)
		{
			dissolveState += Time.deltaTime * fDissolveSpeed;				

			for( int i = 0; i < currDisolveMats.Length; i++ ) // Sempre todos! Veja o if lá em cima :)
				if( currDisolveMats[i] != null ) currDisolveMats[i].SetFloat(dissolveProperty, dissolveState);

			yield return 0;	// Segue a rotina no próximo frame

			/* FADE OUT */
			if( fDissolveSpeed < 0 )
			{
				// Slower than
				if( dissolveState <= minDissolve )
					break;
			}
			else
			{
				// Reaching full dissolve only destroys when destroyParent or bSelfDestruct is set.
				// Otherwise the dissolved copies stay on the renderer.
				if( dissolveState >= maxDissolve )
				{
					if( destroyParent )
						Destroy(transform.parent.gameObject);
					else if(bSelfDestruct)
						Destroy(gameObject);
					break;
				}
			}			
		}
		// Only a reassembly puts matOriginal back, and only when restoreMat is true.
		if( fDissolveSpeed < 0 && restoreMat ) 
			SetMaterial( matOriginal );	
		currDisolveMats = null;

		yield return null;
	}

	/* Funções para manipulação direta do material, quando necessário */
	public virtual void SetMaterial( Material[] mat )
	{
		// Every renderer receives the same array, so all of them end up with identical material
		// slots.
		foreach( Renderer mR in meshRenderers )
			mR.materials = mat;
	}
	public virtual Material GetMaterial( int index )
	{		
		return GetMaterial( index, GetMaterials() );
	}
	public virtual Material GetMaterial( int index, Material[] materials )
	{		
		// Returns null for a null array or an index past the end, instead of throwing.
		if( materials != null )
		{
			if( materials.Length > index )
				return materials[index];
		}
		return null;
	}

	/* Retorna, de todos os renders, os materiais */
	private Material[] GetAllMaterials()
	{
		Material[] total = new Material[0];
		foreach( Renderer mR in meshRenderers )
			for( int i = 0; i < mR.materials.Length; i ++ )
			{
				// Null slots are skipped, so indices here need not match the renderer's slot
				// indices.
				if( mR.materials[i] != null )
				{
					Array.Resize(ref total, total.Length + 1);
					total[total.Length-1] = mR.materials[i];
				}
			}
		return total;
	}
	public virtual Material[] GetMaterials()
	{		
		return GetMaterials( GetRenderer() );
	}
	public virtual Material[] GetMaterials( Renderer meshRenderer )
	{		
		if( meshRenderer != null )
			return meshRenderer.materials;
		return null;
	}

	/* Funções internas */
	public void SetRenderer( Renderer meshRenderer )
	{
		meshRenderers = new Renderer[]{meshRenderer};
	}
	private Renderer GetRenderer()
	{
		// Returns the first non-null renderer, which is the one used by the single-renderer
		// queries.
		if( meshRenderers != null )
		{
			foreach( Renderer mR in meshRenderers )
				if( mR != null )
					return mR;
		}
			
		return null;
	}

	void DisableMeshes()
	{
		foreach( Renderer mR in meshRenderers )
			mR.enabled = false;
	}

	private void StopAll()
	{
		StopAllCoroutines();
		currDisolveMats = null;

		// An interrupted fade-in snaps to the originals. An interrupted fade-out forces alpha to 0
		// so the object stays hidden.
		if( IsFading() )
		{
			/* Sempre reseta para o original ao encerrar */
			if( isFading > 0 )			
				SetMaterial( matOriginal );
			else
			{
				if( currFadeMats != null )
					for( int i = 0; i < currFadeMats.Length; i ++ )
						if( currFadeMats[i] != null )
						{
							Color c = currFadeMats[i].GetColor(faderColor);
							c.a = 0f;
							currFadeMats[i].SetColor(faderColor, c );
						}
			}
			isFading = 0;
		}

		// Guarda as infos, caso interrompido um riming no meio
		if( isRiming )
		{
			/* Restaura para o original */			
			foreach(Material m in currRimMats)
				m.SetColor(rimColor, startRimColor);
			
			isRiming = false;
			currRimMats = null;
		}
	}	
}
