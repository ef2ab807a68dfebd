/*
 * Draws a full-screen color fade with IMGUI, timed by real time so it keeps running while the time
 * scale is zero. The first half fades in over 0.5 s and sets halfReached. It then holds full cover
 * until LevelEnemies reports the screen loaded. Finally it fades out over 0.25 s and disables
 * itself.
 */
using UnityEngine;

public class LoadScreen : MonoBehaviour {
	
	private Texture2D black ;
	private Texture2D loadImg ;
	private float startTime ;
	public bool halfReached = false ;
	
	private LevelEnemies lvlEnemies ;
	private float lastTime ;
	private Color baseColor = Color.black ;
	
	void Start()
	{
		if (black == null)
			black =  (Texture2D) Resources.Load("Textures/black");
		loadImg = (Texture2D) Resources.Load("Textures/loading");
		
		startTime = Time.realtimeSinceStartup ;
		lastTime = startTime ;
		
		lvlEnemies = LevelEnemies.GetLevelEnemies();
	}
	
	public void SetColor( Color newColor )
	{
		if( newColor != Color.black )
		{	
			// Keeps the current alpha so a color change mid-fade does not jump. The white texture
			// lets GUI.color show the chosen tint.
			newColor.a = baseColor.a ;
			baseColor = newColor ;
			black = Resources.Load("Textures/white") as Texture2D ;
		}
	}
	
	void OnGUI () 
	{
		float alpha = 1 ;
		float curTime = Time.realtimeSinceStartup ;
		float timeRun = curTime - lastTime ;
		lastTime = curTime ;
		
		if( halfReached )
		{
			if( lvlEnemies != null )
			{	
				if( lvlEnemies.loadedScreen )
				{	
					// For example, 0.1 s after loading, alpha = 1 - 0.1/0.25 = 0.6.
					alpha = 1 - (curTime - startTime ) / 0.25f ;
				}
				else
				{	
					// Pushing startTime forward every frame holds alpha at 1 until loading ends.
					startTime = curTime + timeRun ;
				}
			}
			
			if( alpha > 0 )
			{	
				baseColor.a = alpha ;
				GUI.color = baseColor ;
				GUI.DrawTexture(new Rect(0, 0, Screen.width * 2, Screen.height * 2), black );
			}
			else if( lvlEnemies == null || lvlEnemies.loadedScreen )
			{
				this.enabled = false ;
			}
			
		}
		else
		{
			alpha = (( curTime ) - startTime ) / 0.5f ;
			
			if( alpha < 1 )
			{
				baseColor.a = alpha ;
				GUI.color = baseColor ;
				GUI.DrawTexture(new Rect(0, 0, Screen.width * 2, Screen.height * 2), black );
			}
			else
			{
				halfReached = true ;
				startTime = curTime + timeRun ;
			}
		}
	}
}
