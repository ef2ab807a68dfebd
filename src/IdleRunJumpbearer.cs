/*
 * Feeds stick input to an Animator each frame. It turns the object toward the camera-relative
 * input direction and sets the Speed and Direction parameters.
 */
using UnityEngine;

public class IdleRunJumpbearer : MonoBehaviour 
{
	public float DirectionDampTime = .25f;
    public bool ApplyGravity = true;
	
	public  float   rotationSpeed = 0.25f; 
	
	protected	Animator	animator;
	protected	Camera		cam;
	protected	CommandController		cmdCtrl;
	
	private void Start () 
	{
		cam = Camera.main;
		cmdCtrl = GetComponent<CommandController>();
		
		animator = GetComponent<Animator>();
	    // When the Animator has a second layer, its weight is set to full.
	    if(animator.layerCount >= 2)
	        animator.SetLayerWeight(1, 1);
	}

	void Update()
	{
	    if (animator)
	    {
			float h = Input.GetAxis("Horizontal");
			float v = Input.GetAxis("Vertical");
			
			Vector3	direction = cam.transform.TransformDirection(new Vector3(h, 0.0f, v));
			// Flattening the direction keeps the turn horizontal however the camera is tilted.
			direction.y = 0.0f;
			
			if (direction != Vector3.zero) {
				// The lerp factor is small, about 0.004 per frame at 60 fps with 0.25, so turning
				// is gradual.
				transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(direction), Time.deltaTime * rotationSpeed);
			}
			
			// This is a squared magnitude and is not clamped. A full diagonal gives 2.
			float twoStickAxisMov = h * h + v * v;
			
			// Weak stick input is raised to 0.15 whenever any of the four direction commands is
			// active.
			if (twoStickAxisMov < 0.15f)
				if (cmdCtrl.IsCommand("left") || cmdCtrl.IsCommand("right") || cmdCtrl.IsCommand("up") || cmdCtrl.IsCommand("down"))
					twoStickAxisMov = 0.15f;
			
			animator.SetFloat("Speed", twoStickAxisMov);
			animator.SetFloat("Direction", h, DirectionDampTime, Time.deltaTime);
	    }
	}    
}
