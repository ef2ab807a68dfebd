// The music themes and their fades, the sound players and their volumes, the steps
// by the ground's tag, and the ambient sound dropping while a memory is narrated.
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Every test starts from the GameTest helpers (StartGame, NewProcess or Scene.BuildLevel) and
/// drives time only through Engine.Step, Run and RunUntil.
/// </summary>
public class SoundTests : GameTest
{
	/// <summary>
	/// Each theme lasts 60 s, longer than any test here runs, so no theme ends on its own during a
	/// check.
	/// </summary>
	static readonly AudioClip Main = new AudioClip("main", 60f), Battle = new AudioClip("battle", 60f), Boss = new AudioClip("boss", 60f);

	/// <summary>The scene's MusicHandler with its two themes, awake and playing.</summary>
	static AudioSource Music()
	{
		StartGame();
		MusicHandler music = Scene.Music();
		// The themes are assigned before Scene.Activate so the handler already has them when it
		// wakes, and the single step after it lets the main theme start.
		music.mainTheme = Main;
		music.battleTheme = Battle;
		music.battleThemeVolume = 0.6f;
		Scene.Activate();
		Engine.Step();
		return music.GetComponent<AudioSource>();
	}

	[Fact]
	public void TheMusicFadesOutAndInBetweenMainBattleAndCustomThemes()
	{
		AudioSource source = Music();
		MusicHandler music = MusicHandler.GetMusicHandler();
		Assert.Equal(Main, source.clip);
		Assert.Equal(0.5f, source.volume);

		music.SetBattleTheme();
		Engine.Run(0.2f);
		Assert.Equal(Main, source.clip);
		// While fading out, the old clip keeps playing at a lowered volume; the clip is swapped
		// only once the volume reaches 0, and the new clip then fades in from there.
		Assert.InRange(source.volume, 0.01f, 0.4f);
		Assert.True(Engine.RunUntil(() => source.clip == Battle, 1f));
		Assert.Equal(0f, source.volume);
		Engine.Run(1.5f);
		Assert.Equal(0.3f, source.volume);  // music 0.5 x battle theme 0.6
		Assert.True(source.isPlaying && source.loop);

		music.SetMusic(Boss, 0.8f);
		Engine.Run(1.5f);
		Assert.Equal(Boss, source.clip);
		// 0.4 is the music volume 0.5 times the 0.8 passed to SetMusic, just as the battle theme's
		// 0.6 gave 0.3.
		Assert.Equal(0.4f, source.volume);

		music.SetMainTheme();
		// Three seconds cover both the fade-out of the boss theme and the fade-in of the main
		// theme back to 0.5.
		Engine.Run(3f);
		Assert.Equal(Main, source.clip);
		Assert.Equal(0.5f, source.volume);
	}

	[Fact]
	public void TheMusicAndMusicSoundsFollowTheMusicOptionAndTheLevelFadesOutInRealTime()
	{
		Level();
		AudioSource source = MusicHandler.GetMusicHandler().GetComponent<AudioSource>();
		// A music sound is scaled by the music option rather than the sfx one, so a slider at 0.2
		// and the sound's own 0.5 give the expected 0.1.
		AudioSource song = Sound(s => { s.isSfx = false; s.isMusic = true; });
		UIIntergate ui = PauseTests.Options();

		ui.musicScroll.value = 0.2f;
		Engine.Step();
		Assert.Equal(0.2f, source.volume);
		Assert.Equal(0.1f, song.volume, 4);

		// The pause stopped the clock (time scale 0): the fade-out runs in real time.
		MusicHandler.GetMusicHandler().FadeOutLevel();
		Engine.Run(0.25f);
		// After 0.25 s the listener is at about half volume, and after 0.55 s in total it is
		// silent.
		Assert.Equal(0.5f, AudioListener.volume, 1);
		Engine.Run(0.3f);
		Assert.Equal(0f, AudioListener.volume);
	}

	[Fact]
	public void AMusicSoundPlayedAsTheSceneWakesAlsoFollowsTheMusicOption()
	{
		StartGame();
		Scene.Music();
		AudioSource song = Sound(s => { s.isSfx = false; s.isMusic = true; s.triggerMode = TriggerMode.Enable; });
		GameConfig.Instance.MusicVolume = 0.2f;
		// UpdateVolume pushes the new option to a sound that began playing before the change: 0.2
		// × 0.5 = 0.1.
		MusicHandler.GetMusicHandler().UpdateVolume();
		Assert.Equal(0.1f, song.volume, 4);
	}

	/// <summary>A PlaySound on a new object, set up before it wakes, playing a 4 s clip.</summary>
	static AudioSource Sound(System.Action<PlaySound> setup)
	{
		GameObject go = Scene.Object("Sound");
		// setup runs after the defaults, so a caller can override the clip or the volume of 0.5.
		Scene.Add<PlaySound>(go, s => { s.playAudio = new AudioClip("sound", 4f); s.volume = 0.5f; setup(s); });
		Scene.Activate();
		Engine.Step();
		return go.GetComponent<AudioSource>();
	}

	/// <summary>
	/// The expected volume is the category's option times the sound's 0.5: sfx 0.4 gives 0.2, music
	/// 0.6 gives 0.3, voice 0.8 gives 0.4, and no category leaves 0.5. In the "Loading" level the
	/// volume is still set but the sound does not play.
	/// </summary>
	[Theory]
	[InlineData(true, false, false, "Test", 0.2f)]
	[InlineData(false, true, false, "Test", 0.3f)]
	[InlineData(false, false, true, "Test", 0.4f)]
	[InlineData(false, false, false, "Test", 0.5f)]
	[InlineData(true, false, false, "Loading", 0.2f)]
	public void PlaySoundPlaysAtItsCategorysVolumeExceptWhileLoading(bool sfx, bool music, bool voice, string level, float volume)
	{
		NewProcess(level);
		GameConfig config = GameConfig.Instance;
		config.SfxVolume = 0.4f;
		config.MusicVolume = 0.6f;
		config.VoiceVolume = 0.8f;

		AudioSource source = Sound(s => { s.isSfx = sfx; s.isMusic = music; s.isVoice = voice; });

		Assert.Equal(volume, source.volume, 4);
		Assert.Equal(level != "Loading", source.isPlaying);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void AVolumeCurveLerpsBetweenItsKeysFromTheFirstOnAndTheSoundGoesWhenTheClipEndsOnlyIfAsked(bool destroy)
	{
		AudioSource source = Sound(s => { s.volumeAtTime = new[] { new Vector2(1f, 0.5f), new Vector2(3f, 0f) }; s.destroyAfterSound = destroy; });
		float sfx = GameConfig.Instance.SfxVolume;

		Engine.Run(0.5f);
		Assert.Equal(0.75f * 0.5f * sfx, source.volume, 2);  // from 1 toward the first key
		Engine.Run(1.5f);
		Assert.Equal(0.25f * 0.5f * sfx, source.volume, 2);  // halfway from (1, 0.5) to (3, 0)
		Engine.Run(1.5f);
		Assert.Equal(0f, source.volume);
		// By now 3.5 s have passed; 0.6 s more reaches 4.1 s, past the 4 s clip, so the object is
		// gone only when destroyAfterSound is set.
		Engine.Run(0.6f);
		Assert.Equal(destroy, source == null);
	}

	[Fact]
	public void SoundUpdaterKeepsItsSoundsAtTheCurrentVolume()
	{
		AudioSource source = Sound(s => { });
		Scene.Add<SoundUpdater>(Scene.Object("Updater"), u => u.soundsAfected = new[] { source.GetComponent<PlaySound>() });
		Scene.Activate();

		GameConfig.Instance.SfxVolume = 0.2f;
		Engine.Step();

		// The sound keeps its default category, and this result shows that it follows SfxVolume:
		// 0.2 × 0.5 = 0.1.
		Assert.Equal(0.1f, source.volume, 4);
	}

	[Fact]
	public void RunningStepsSoundAsTheGroundsTagAndTheDefaultElsewhere()
	{
		LevelEnemies lvl = Scene.BuildLevel();
		StepSoundManager steps = Object.FindObjectOfType<StepSoundManager>();
		steps.soundTags = new[] { "Water" };
		steps.soundClips = new[] { new AudioClip("water", 0.2f) };
		BoxCollider lake = new GameObject("Lake") { tag = "Water" }.AddComponent<BoxCollider>();
		// The lake spans x from 140 to 160 with its top at y 0, so the position (150, 0, 0) used
		// below stands on it.
		lake.center = new Vector3(150f, -0.5f, 0f);
		lake.size = new Vector3(20f, 1f, 20f);
		Transform player = lvl.PlayerGObj.transform;
		Animator anim = player.GetComponent<Animator>();
		anim.Enter("land", 0.3f);

		// The landing plays the clip from the animation's own sound window rather than a step
		// sound.
		AudioClip own = player.GetComponent<PlayerAnimationController>().FindListItem("land").arrSoundWnds[0].acSound;
		// A clip counts as sounded once any PlaySound under the player carries it, within 1 s.
		System.Func<AudioClip, bool> sounds = clip => Engine.RunUntil(() => player.GetComponentsInChildren<PlaySound>().Any(p => p.playAudio == clip), 1f);
		Assert.True(sounds(own));
		anim.Enter("run", 0.5f);
		player.position = new Vector3(150f, 0f, 0f);
		Assert.True(sounds(steps.soundClips[0]));
		player.position = Vector3.zero;
		// Back at the origin, off the lake, half a second of running passes before the default
		// step clip is expected.
		Engine.Run(0.5f);
		Assert.True(sounds(steps.defaultClip));
	}

	[Fact]
	public void AmbientSoundsDropWhileAMemoryIsNarratedAndComeBackAfter()
	{
		AudioClip tale = new AudioClip("tale", 30f);
		// The resource name "tale" is the third argument to ShowText below.
		Resources.Put("Sounds/MessengerTales/tale", tale);
		LevelEnemies lvl = Scene.BuildLevel();
		Engine.Step();
		MemoryReader reader = TextManager.FindTextManager().memoryReader;
		AudioSource music = MusicHandler.GetMusicHandler().GetComponent<AudioSource>();
		Assert.Equal(0.5f, music.volume);

		reader.ShowText("title", "content", "tale");
		Engine.Run(1f);
		Assert.Equal(0f, music.volume);
		// During the narration both the music source and SfxMusicVolumes drop to 0; after HideText
		// both return, to 0.5 and 1.
		Assert.Equal(0f, GameConfig.Instance.SfxMusicVolumes);
		Assert.Contains(Object.FindObjectsOfType<AudioSource>(), s => s.clip == tale && s.isPlaying);

		reader.HideText();
		Engine.Run(1f);
		Assert.Equal(0.5f, music.volume);
		Assert.Equal(1f, GameConfig.Instance.SfxMusicVolumes);
		Assert.DoesNotContain(Object.FindObjectsOfType<AudioSource>(), s => s.clip == tale && s.isPlaying);
	}
}
