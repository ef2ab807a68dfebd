using UnityEngine;
using System.Collections;

/**
 * Script de sello pirata de Erin que desvanece el sello y después
 * destruye el objeto en el que está incluido.
 */
public class SelloDesaparece : MonoBehaviour 
{

	public float fadeDuration = 1.5f;
	Material mat;
	
	void Start() 
	{
		mat = GetComponent<Renderer>().material;
	}

	public void FadeOut()
	{
        StartCoroutine(this.DesapareceCoro());
    }

    IEnumerator DesapareceCoro()
    {
    	Color sealColor = mat.GetColor("_TintColor");

    	float startAt = Time.time;
    	float alphaStart = sealColor.a;

    	// The loop ends once the lerp reaches zero at fadeDuration; a starting alpha of zero
    	// destroys the object at once.
    	while (sealColor.a > 0)
    	{
    		// Time is measured from the start, e.g. 0.75 s into a 1.5 s fade with a start alpha of
    		// 1 gives 0.5.
    		sealColor.a = Mathf.Lerp(alphaStart, 0, (Time.time - startAt) / fadeDuration);
    		mat.SetColor("_TintColor", sealColor);
    		yield return 0;
    	}
    	Destroy(gameObject);
    }
}
