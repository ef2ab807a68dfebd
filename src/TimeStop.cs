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
			// The scale drops from 30% of the level's time scale towards zero. deltaTime is scaled
			// by that same scale, so the drop slows as it goes: about 2.5 real seconds until the
			// snap to zero below, where it stays.
			lerpTime -= Time.deltaTime * speedTime;			
		}
		
		if (lerpTime <= 0.01f) {
			lerpTime = 0.0f;
		}
		
		lvlEnemies.SetTimeScale(initTimeScale * lerpTime);
	}
}
