using UnityEngine;
using System.Collections;

/// <summary>
/// Each child is a barrier. Closing turns the light on and shows the barriers; opening turns the
/// light off, plays the end animation if playOnEnd, then hides them.
/// </summary>
public class ClosedZone : MonoBehaviour 
{
    public Animation        anim;
	public	bool		playOnStart = false;
	public	bool		invertStart = false;
	public	bool		playOnEnd = false;
	public	bool		invertEnd = false;
	public	float		animSpeed = 1.0f;
	
	private GameObject[]	arrBarriersGObj;
	private LevelEnemies	lvlEnemies;
	
	
	
	private void Start ()
	{
		lvlEnemies = LevelEnemies.GetLevelEnemies();
		
        // The array is sized at Start. The child count must not grow afterwards, because
        // SetBarriersActive writes one slot per child.
        arrBarriersGObj = new GameObject[transform.childCount];
		
		SetBarriersActive(false);
	}
	
	public void OpenZone()
	{
		StartCoroutine(_deactiveZone());
	}
	
    public void CloseZone()
    {
        lvlEnemies.TurnLight(true);
        SetBarriersActive(true);
		
	    if (this.playOnStart && this.anim != null) {
			// See if it's on the first or last frame, and start it accordingly.
			this.anim[this.anim.clip.name].speed = ((invertStart ? this.animSpeed * -1 : this.animSpeed));
			// Negative speed starts at the clip's end so the reversed play runs the full clip; for
			// example invertStart with speed 1 gives speed -1 and time = length.
			if (invertStart ? this.animSpeed > 0 : this.animSpeed < 0) {
				this.anim[this.anim.clip.name].time = this.anim.clip.length;
			}
			this.anim.Play();
	    }
    }

    IEnumerator _deactiveZone()
    {
        lvlEnemies.TurnLight(false);

		// A fixed 0.73 s passes between the light going off and the barrier animation.
		yield return new WaitForSeconds(0.73f);
		
		if (this.playOnEnd && this.anim != null) {
			// See if it's on the first or last frame, and start it accordingly.
			this.anim[this.anim.clip.name].speed = ((invertEnd ? this.animSpeed * -1 : this.animSpeed));
			if (invertEnd ? this.animSpeed > 0 : this.animSpeed < 0) {
				this.anim[this.anim.clip.name].time = this.anim.clip.length;
			}
			this.anim.Play();
			
			// Barriers are hidden only after this wait; for example a 2 s clip at speed 2 waits 1
			// s.
			yield return new WaitForSeconds(Mathf.Abs(this.anim.clip.length / this.animSpeed));
		}
		
		SetBarriersActive(false);	
    }
	
	private void SetBarriersActive(bool newState) {
		for (int i = 0; i < gameObject.transform.childCount; i++) {
			arrBarriersGObj[i] = transform.GetChild(i).gameObject;
			arrBarriersGObj[i].SetActive(newState);
		}		
	}
	
	/// <summary>
	/// This loops until stopped, and every child needs a Renderer. Reading material gives each
	/// renderer its own instance.
	/// </summary>
	private IEnumerator UpdateShaderPosition() {
		Material[] shaders = new Material[gameObject.transform.childCount];
		
        for (int i = 0; i < gameObject.transform.childCount; i++)
            shaders[i] = transform.GetChild(i).GetComponent<Renderer>().material;
        
        while (true)
        {            
            foreach (var m in shaders)
                m.SetVector("_Position", lvlEnemies.PlayerGObj.transform.position);
                
            yield return 0;
        }
    }
}
