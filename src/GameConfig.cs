/*
 * Holds settings as public fields on one shared instance that Instance creates on first access.
 * DeleteInstance clears it, so the next access starts again from the field defaults. No loading or
 * saving is done in this class.
 */
using UnityEngine;


/// <summary>
/// MusicalCake game config class
/// </summary>

public class GameConfig
{
	#region SINGLETON
	protected GameConfig ()
	{
		// Any constructed instance, including one from a subclass, becomes the shared one and
		// replaces the previous one.
		_instance = this;
	}
	
	//-------------------------------------------------------------------------
	protected static GameConfig _instance = null;	
	static public GameConfig Instance {
		get {
			if (_instance == null) {
				_instance = new GameConfig ();
			}		
			return _instance;		
		}		
	}	
	//-------------------------------------------------------------------------
	#endregion	
	
	#region SAVED_DATA
	
	/// <summary>
	/// Number of the last extreme level unlocked.
	/// </summary>
	public int ExtremeUnlocked = 0;
	
	public float MusicVolume = 0.5f;
	public float SfxVolume = 0.5f;
	public float SfxMusicVolumes = 1.0f;
	public float VoiceVolume = 0.5f;
		
	public bool showEnemyDamages = true;
	public bool showPlayerDamages = true;
	public bool showEnemyLifebars = true;
	
	public bool autoRotateCam = true;
	public bool smoothCamMov = false;
	
	public bool showMinimap = true;
	#endregion
	
	#region SAVE MANIPULATION METHODS
	
	public void SetMusic (float newValue)
	{
		// Stores the value as given, with no clamping to a range.
		MusicVolume = newValue;
	}
	
	#endregion
		
	//-------------------------------------------------------------------------
	public static void DeleteInstance(){
		GameConfig._instance = null;
	}
	//-------------------------------------------------------------------------
}
