using UnityEngine;

public class TimeStop : MonoBehaviour 
{
	private	LevelEnemies	lvlEnemies = null;
	private float			initTimeScale = 1.0f;
	private	float			lerpTime = 1.0f;
	private	float			speedTime = 6.0f;
	
	private	void Start() 
	{
		lvlEnemies = LevelEnemies.GetLevelEnemies();
		initTimeScale = lvlEnemies.GetTimeScale();
		
		initTimeScale *= 0.3f;
	}
	
	private void Update()
	{
		if (lerpTime > 0.0f) {
			// The scale drops from 30% of the level's time scale to zero in about a sixth of a
			// second (1.0 / 6 per second), then stays at zero.
			lerpTime -= Time.deltaTime * speedTime;			
		}
		
		if (lerpTime <= 0.01f) {
			lerpTime = 0.0f;
		}
		
		lvlEnemies.SetTimeScale(initTimeScale * lerpTime);
	}
}
