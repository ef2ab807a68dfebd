/*
 * Once waitTime seconds have passed since Awake, calls the linked ChangeScene's ForceEnter every
 * frame. Its guard ignores the repeats.
 */
using UnityEngine;

public class ChangeSceneTimed : MonoBehaviour 
{
	private	float	changeAt = 10.0f;
	public	float	waitTime = 10.0f;
	public	ChangeScene	nextLevel;
	
	private void Awake()
	{
		changeAt = Time.time + waitTime;
	}
	
	void Update()
	{
		if (Time.time >= changeAt) {
			nextLevel.ForceEnter();
		}
	}
}
