/*
 * Shows a memory's title and text. ShowText freezes play (pause off, control off, time scale 0),
 * lowers ambient sound and starts narration. HideText undoes each of these steps and hides the
 * object. Update closes the view on cancel or Escape and scrolls long text.
 */
using UnityEngine;

public class MemoryReader : MonoBehaviour {

	public UILabel titleMemory ;
	public UILabel contentMemory ;
	public UIScrollBar scroll ;
	
	private LevelEnemies lvlEnemies ;
	private PersistentData pData ;
	private bool init = false ;
	
	public float scrollSpeed = 0.2F ;

	// Use this for initialization
	void Awake () {
		lvlEnemies = LevelEnemies.GetLevelEnemies() ;
		pData = PersistentData.FindPersistenData();
		
		init = true ;
	}
	
	public void ShowText( string title, string content, string narrationAudio )
	{	
		// Awake does not run on an inactive object, so ShowText initializes the references itself.
		if( !init )
			Awake() ;
		
		titleMemory.text = title ;
		contentMemory.text = content ;
		
		lvlEnemies.DisablePause();
		lvlEnemies.StopControl();
		lvlEnemies.SetTimeScale( 0 );
	
		gameObject.SetActive( true );
		pData.ReduceAmbientSounds( true, 0.25f, 0 ) ;
		lvlEnemies.PlayNarration( narrationAudio ) ; 
	}
	
	public void HideText()
	{	
		lvlEnemies.EnablePause();
		lvlEnemies.RestoreControl();
		lvlEnemies.SetTimeScale( 1 ) ;
		
		lvlEnemies.FadeOutNarration() ;
		pData.ReduceAmbientSounds( false, 0.25f, 0f ) ;

		gameObject.SetActive( false );
	}
	
	void Update()
	{	
		if( InputManager.CancelPadPressed() || Input.GetKeyDown( KeyCode.Escape ) )
		{	
			HideText() ;	
		}
		
		// scrolling
		if( scroll.barSize < 1 )
		{	
			if( pData.console == 0 )
			{
				scroll.value -= Input.GetAxis( "Mouse ScrollWheel" ) ;
			}
			
			if( pData.GetKey( "up" ) )
			{
				// Uses fixedDeltaTime because the time scale is zero here. Scaling by barSize
				// keeps longer text from scrolling faster; with fixedDeltaTime 0.02 and barSize
				// 0.5 the step is 0.002.
				scroll.value -= Time.fixedDeltaTime * scrollSpeed * scroll.barSize ;
			}
			if( pData.GetKey( "down" ) )
			{
				scroll.value += Time.fixedDeltaTime * scrollSpeed * scroll.barSize ;
			}
		}
	}

}
