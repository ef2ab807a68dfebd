/*
 * While bActive is set, spins the object each frame around vectorAround, scaled by frame time;
 * stopIt eases the spin to a halt.
 */
using UnityEngine;
using System.Collections;

public class RuecaAnimation : MonoBehaviour 
{   
	private bool stop ;
	
	public float fAngularSpeed = 0.8f;
	public bool bActive= true;
	public bool bAroundLocal = true;
	public Vector3 vectorAround = Vector3.forward;
 
	void Start(){	}

	void Update (){
		if (bActive){
			if (stop)
		       transform.RotateAroundLocal(-vectorAround, fAngularSpeed * Time.deltaTime);
			else
				if (bAroundLocal)
					transform.RotateAroundLocal(vectorAround, fAngularSpeed * Time.deltaTime);
				else
					transform.Rotate(vectorAround, fAngularSpeed * Time.deltaTime);
		}
	}
	
	public void stopIt(){
       StartCoroutine(stopNow());
	}
	
	IEnumerator stopNow () {
		float originalSpeed = fAngularSpeed;
		for (int i= 1; i <= 10; i++){
			// Each step removes a tenth of the starting speed, e.g. 0.8, 0.72, 0.64, reaching zero
			// after ten 0.2 s waits.
			fAngularSpeed = fAngularSpeed - (originalSpeed*0.1f);
			yield return new WaitForSeconds(0.2f);
		}
		fAngularSpeed=0;
	}
}
