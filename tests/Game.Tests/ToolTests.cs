// The developer tools and effect scripts, the prototype controllers, and the small
// scripts that no other job's test covers, each doing its one part on its object.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Checks the developer tools, visual-effect scripts, prototype controllers and small
/// single-purpose scripts. Each test builds only the objects its script needs and drives time by
/// hand with Engine.Run and Engine.Step. Most scripts come from Make, which adds engine components,
/// applies the setup lambda and then activates the scene. Tests that need their own hierarchy call
/// Scene.Object, Scene.Add and Scene.Activate directly. Input is faked through Input's static
/// fields and setters, and printed output is captured by swapping Console.Out. Timed assertions
/// read a value part-way through an effect and again once it should be over.
/// </summary>
public class ToolTests : GameTest
{
	/// <summary>A scene object carrying the given engine components and the script, set before it wakes.</summary>
	static T Make<T>(Action<T> setup = null, params Type[] with) where T : Component
	{
		GameObject go = Scene.Object(typeof(T).Name);
		// Engine components go on before the script, so the setup lambda and the script's wake-up
		// can already reach them; IdleRunJumpbearer's setup reads its PlayerBehaviour this way.
		foreach (Type t in with) go.AddComponent(t);
		T c = Scene.Add(go, setup);
		// Work a script does on waking is already done when Make returns, which is why
		// StaticBatching's test asserts with no step.
		Scene.Activate();
		return c;
	}

	/// <summary>
	/// Rotation angle in degrees from the quaternion's w alone: angle = 2·acos(|w|). Math.Min stops
	/// a |w| that rounds just past 1 from making Acos return NaN. For 0.8 rad, w ≈ 0.921 and the
	/// result is about 45.8°; only angles up to 180° read back unchanged.
	/// </summary>
	static float Angle(Component c) { return 2f * (float)Math.Acos(Math.Min(1f, Math.Abs(c.transform.rotation.w))) * Mathf.Rad2Deg; }

	/// <summary>Stands for whatever listens to NGUI's selection on a key trigger.</summary>
	class SelectListener : MonoBehaviour
	{
		public bool selected;
		void OnSelect(bool isSelected) { selected = isSelected; }
	}

	[Fact]
	public void MessageSenderSendsItsMessageOnQ()
	{
		StartGame();
		RuecaAnimation wheel = Make<RuecaAnimation>();
		Make<MessageSender>(m => { m.target = wheel.gameObject; m.msg = "stopIt"; });
		Engine.Run(0.5f);
		// The wheel turns at 0.8 before any key is pressed; Q must deliver stopIt to it.
		Assert.Equal(0.8f, wheel.fAngularSpeed);

		Press(KeyCode.Q);
		// Checked after 2.2 seconds, so a gradual slowdown passes as well as an instant stop.
		Engine.Run(2.2f);

		Assert.Equal(0f, wheel.fAngularSpeed);
	}

	/// <summary>
	/// Instantiated copies carry Unity's "(Clone)" suffix, so an exact name match finds spawned
	/// cubes and not the "Cube" prefab.
	/// </summary>
	static GameObject[] Named(string name) { return UnityEngine.Object.FindObjectsOfType<GameObject>().Where(g => g.name == name).ToArray(); }

	[Fact]
	public void DamageCreatorSpawnsItsCubeAtThePlayerOnItsKey()
	{
		LevelEnemies lvl = Level();
		Make<DamageCreator>(d => { d.cubePrefab = Scene.Prefab("Cube"); d.onPressKey = KeyCode.K; });
		Engine.Run(0.5f);
		Assert.Empty(Named("Cube(Clone)"));

		// One step after K, Single() demands exactly one clone, and it must sit on the player.
		Press(KeyCode.K);
		Engine.Step();

		GameObject cube = Named("Cube(Clone)").Single();
		Assert.Equal(lvl.PlayerGObj.transform.position, cube.transform.position);
	}

	[Fact]
	public void WiggleGrowsNearASpotAndFadesOutOnRequest()
	{
		LevelEnemies lvl = Level();
		PP_Wiggle wiggle = Camera.main.gameObject.AddComponent<PP_Wiggle>();
		GameObject spot = new GameObject("Spot");
		// The spot sits 5 units from the player along x; this close, the wiggle starts enabled at
		// amplitude 0.008.
		spot.transform.position = lvl.PlayerGObj.transform.position + new Vector3(5f, 0f, 0f);
		WiggleManager w = Make<WiggleManager>(m => m.allWiggleMods = new[] { spot });
		Engine.Step();
		Assert.True(wiggle.enabled);
		Assert.Equal(0.008f, wiggle.amplitude, 4);

		// A one-second fade: half way through, amplitude has halved from 0.008 to 0.004. The spot
		// is then switched off, and by 1.1 s the effect must be disabled and at zero.
		w.FadeOut(1f);
		Engine.Run(0.5f);
		Assert.Equal(0.004f, wiggle.amplitude, 3);
		spot.SetActive(false);
		Engine.Run(0.6f);
		Assert.False(wiggle.enabled);
		Assert.Equal(0f, wiggle.amplitude);
	}

	[Fact]
	public void SwitchTesterWritesItsSwitchOnceAndTestingTriggerReadsItAtStart()
	{
		PersistentData pData = StartGame();
		SwitchTester tester = Make<SwitchTester>(t => { t.switchName = E_PSwitchs.MEHIRIM_DEFEATED; t.switchState = 3; });
		Engine.Step();
		// With updateIt unset, the tester leaves the switch untouched.
		Assert.False(pData.Switchs.IsActive(E_PSwitchs.MEHIRIM_DEFEATED));

		tester.updateIt = true;
		Engine.Step();
		Assert.True(pData.Switchs.EqualValue(E_PSwitchs.MEHIRIM_DEFEATED, 3));
		// After one write updateIt clears itself, so the tester doesn't overwrite the 1 set here
		// with its own 3.
		pData.Switchs.SetValue(E_PSwitchs.MEHIRIM_DEFEATED, 1);
		Engine.Step();
		Assert.False(tester.updateIt);
		Assert.True(pData.Switchs.EqualValue(E_PSwitchs.MEHIRIM_DEFEATED, 1));

		TestingTrigger trigger = Make<TestingTrigger>(t => t.trigger = E_PSwitchs.MEHIRIM_DEFEATED);
		Engine.Step();
		// The trigger read the switch at 1 while starting; clearing it to 0 afterwards still
		// leaves isActive true.
		pData.Switchs.SetValue(E_PSwitchs.MEHIRIM_DEFEATED, 0);
		Engine.Step();
		Assert.True(trigger.isActive);
	}

	[Fact]
	public void InputTestersAndTheDebuggerLogWhatHappens()
	{
		StartGame();
		// Two pads, the second with an empty name, which prints as "Pad 1 Name = " followed by a
		// line end.
		Input.s_JoystickNames = new[] { "Pad A", "" };
		UILabel label = Make<UILabel>();
		Make<Debugger>(d => d.label = label);
		TextWriter console = Console.Out;
		StringWriter log = new StringWriter();
		// The finally block restores the real console even if a step throws, so output from later
		// tests doesn't land in this StringWriter.
		Console.SetOut(log);
		try
		{
			Make<GetPadNames>();
			Make<TestingINput>();
			Input.SetButton("Fire2", true);
			Press(KeyCode.Mouse1);
			Engine.Step();
		}
		finally { Console.SetOut(console); }
		// Logged after the console is restored; the Debugger appends these to its label, each
		// followed by \n.
		Debugger.Log("one");
		Debugger.Log("two");

		string text = log.ToString();
		Assert.Contains("Pad 0 Name = Pad A", text);
		Assert.Contains("Pad 1 Name = " + Environment.NewLine, text);
		Assert.Contains("Fire2 pressed at", text);
		// Only Fire2 was set, so nothing about Fire1 may appear, while Mouse1 shows up as "Button
		// = 1".
		Assert.DoesNotContain("Fire1", text);
		Assert.Contains("Button = 1", text);
		Assert.Equal("one\ntwo\n", label.text);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void TheFrameRateShowsInDebugBuildsOnly(bool debugBuild)
	{
		StartGame();
		Debug.isDebugBuild = debugBuild;
		WhFPSCounter counter = Make<WhFPSCounter>(null, typeof(UILabel));
		// The second argument is the frame length: 1 / 0.125 = 8 frames a second over the 1.2 s
		// run. Outside debug builds the counter's object is inactive and its label stays empty.
		Engine.Run(1.2f, 0.125f);
		Assert.Equal(debugBuild, counter.gameObject.activeSelf);
		Assert.Equal(debugBuild ? "8 FPS" : "", counter.GetComponent<UILabel>().text);
	}

	[Theory]
	[InlineData(typeof(NavMesh_UI), "Basic Animator Controller, with NavMesh")]
	[InlineData(typeof(Follow_UI), "Bear revenge!!")]
	public void DemoLabelsAreDrawn(Type script, string first)
	{
		new GameObject("UI").AddComponent(script);
		// Cleared so only the labels drawn in this step are counted; each demo must draw exactly
		// two.
		GUILayout.s_Labels.Clear();
		Engine.Step();
		Assert.Equal(2, GUILayout.s_Labels.Count);
		Assert.Equal(first, GUILayout.s_Labels[0]);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void StaticBatchingCombinesTheListedObjectsElseTheRootsChildren(bool listed)
	{
		GameObject root = new GameObject("Root");
		Renderer a = Scene.Object("A", root.transform).AddComponent<MeshRenderer>();
		Renderer b = Scene.Object("B", root.transform).AddComponent<MeshRenderer>();
		Make<StaticBatching>(s =>
		{
			s.staticBatchRoot = root;
			// An empty list makes the script fall back to every child of the root, so b is batched
			// only then; with a listed, only a is.
			s.toCombine = listed ? new[] { a.gameObject } : new GameObject[0];
		});
		Assert.True(a.isPartOfStaticBatch);
		Assert.Equal(!listed, b.isPartOfStaticBatch);
	}

	[Fact]
	public void CameraAndSkyboxEffectsSetTheirValues()
	{
		Camera cam = Make<EnableCameraDepthInForward>(null, typeof(Camera)).GetComponent<Camera>();
		// A fresh skybox material, so _Blend holds only what this test's interpolator writes.
		RenderSettings.skybox = new Material();
		SkyboxInterpolator sky = Make<SkyboxInterpolator>(s => s.autoInterpolate = true);
		// Auto interpolation reaches 0.5 after 1.5 s; with it off, the next step copies
		// lerpInterpolation 0.2 straight into _Blend.
		Engine.Run(1.5f);
		Assert.Equal(DepthTextureMode.Depth, cam.depthTextureMode);
		Assert.Equal(0.5f, RenderSettings.skybox.GetFloat("_Blend"), 2);

		sky.autoInterpolate = false;
		sky.lerpInterpolation = 0.2f;
		Engine.Step();
		Assert.Equal(0.2f, RenderSettings.skybox.GetFloat("_Blend"));
	}

	[Theory]
	[InlineData(-2f)]
	[InlineData(2f)]
	public void MaterialFaderFadesCopiesOutAndHidesOrInAndRestores(float speed)
	{
		Material blend = new Material();
		blend.SetColor("_MainColor", Color.white);
		MaterialFader fader = Make<MaterialFader>(f => f.matBlend = new[] { blend }, typeof(MeshRenderer));
		Renderer r = fader.GetComponent<Renderer>();
		// The renderer's starting material, compared by reference once the fade ends.
		Material original = r.material;

		fader.Fade(speed);
		// At 2 per second, 0.25 s moves alpha by 0.5, so fading out from 1 and fading in from 0
		// both pass through 0.5.
		Engine.Run(0.25f);
		Assert.Equal(0.5f, r.material.GetColor("_MainColor").a, 1);
		Engine.Run(0.35f);

		// By 0.6 s the fade is done: fading out leaves the renderer disabled on a copied material,
		// fading in re-enables it with the original back. The shared blend material keeps alpha 1
		// either way, so the fade never writes to it.
		Assert.Equal(speed > 0, r.enabled);
		Assert.Equal(speed > 0, r.material == original);
		Assert.Equal(1f, blend.GetColor("_MainColor").a);
		Assert.False(fader.IsFading());
	}

	[Fact]
	public void MaterialFaderPassesOverMissingMaterialsAndRimsAgainOnceAFadeCutsADissolve()
	{
		// One blend slot and one dissolve slot are null, and none may throw. A fade at 100 per
		// second is started while the dissolve runs, then two rims are asked for; _RimColor must
		// still get red above zero.
		MaterialFader fader = Make<MaterialFader>(f => { f.matBlend = new Material[1]; f.matDissolve = new[] { new Material(), null }; }, typeof(MeshRenderer));
		fader.Dissolve(1f);
		Engine.Run(0.25f);
		fader.Fade(100f);
		Engine.Run(0.1f);

		fader.Rim(10f, 1);
		fader.Rim(10f, 0);
		Engine.Run(0.05f);
		Assert.True(fader.GetComponent<Renderer>().material.GetColor("_RimColor").r > 0f);
	}

	[Fact]
	public void TransparentFaderSwitchesTheRigOffAfterAFadeOutAndReplaysAFadeAskedWhileOff()
	{
		GameObject rig = Scene.Object("Rig");
		rig.AddComponent<Animator>();
		GameObject mesh = Scene.Object("Mesh", rig.transform);
		Renderer r = mesh.AddComponent<MeshRenderer>();
		// _Fader starts at 1; the fader goes on the child mesh, while the parent with the Animator
		// is the object expected to switch off.
		r.material.SetFloat("_Fader", 1f);
		TransparentFader fader = Scene.Add<TransparentFader>(mesh);
		Scene.Activate();

		fader.Fade(-2f);
		Engine.Run(0.6f);
		Assert.False(rig.activeSelf);
		Assert.True(r.material.GetFloat("_Fader") <= 0f);

		// The fade-in is asked for while the rig is still off and only then is the rig
		// reactivated; the request must survive and play through to _Fader ≥ 1.
		fader.Fade(2f);
		rig.SetActive(true);
		Engine.Run(0.6f);
		Assert.True(r.material.GetFloat("_Fader") >= 1f);
		Assert.False(fader.IsFading());
	}

	[Fact]
	public void TheBookDissolvesInAndOutAndItsBackPieceReturns()
	{
		GameObject book = Scene.Object("Book");
		book.AddComponent<MeshRenderer>();
		GameObject back = Scene.Object("Back");
		back.AddComponent<MeshRenderer>();
		Disolve d = Make<Disolve>(x =>
		{
			x.libro = book;
			x.libroBack = back;
			x.particles = x.gameObject.AddComponent<ParticleSystem>();
		});
		Material bookMat = book.GetComponent<Renderer>().material, backMat = back.GetComponent<Renderer>().material;
		// The book starts hidden so ApareceLibro has to show it.
		book.SetActive(false);

		d.ApareceLibro();
		// 0.2 s after appearing, the book is shown at _Amount 0 and the back piece reads 0.8.
		// After disappearing the book reads 0.8, and the back piece returns to 0 within a further
		// 2.5 s.
		Engine.Run(0.2f);
		Assert.True(book.activeSelf);
		Assert.Equal(0f, bookMat.GetFloat("_Amount"));
		Assert.Equal(0.8f, backMat.GetFloat("_Amount"));

		d.DesapareceLibro();
		Engine.Run(0.2f);
		Assert.False(book.activeSelf);
		Assert.Equal(0.8f, bookMat.GetFloat("_Amount"));
		Engine.Run(2.5f);
		Assert.Equal(0f, backMat.GetFloat("_Amount"));
	}

	static Camera MainCamera()
	{
		Camera cam = new GameObject("Main Camera").AddComponent<Camera>();
		// The tag is what lets Camera.main return this camera.
		cam.tag = "MainCamera";
		return cam;
	}

	[Fact]
	public void IdleRunJumpbearerAnimatesFromTheMoveKeysAndTurnsWithTheStick()
	{
		StartGame();
		// A command named left, bound to the key name "left" with no press styles, for
		// PlayerBehaviour to read.
		IdleRunJumpbearer bearer = Make<IdleRunJumpbearer>(b => b.GetComponent<PlayerBehaviour>().commands = new[]
		{
			new ActionCommand { name = "left", condition = new[] { new CmdCondition { keyNames = new[] { "left" }, pressStyle = new PressStyle[0] } } }
		}, typeof(Animator), typeof(PlayerBehaviour));
		Animator anim = bearer.GetComponent<Animator>();
		Input.SetKey(KeyCode.A, true);
		Engine.Step();
		// A alone gives Speed 0.15 after one step; a full Horizontal axis held for a second raises
		// it to 1 and turns the character toward +x.
		Assert.Equal(0.15f, anim.GetFloat("Speed"));

		Input.SetAxis("Horizontal", 1f);
		Engine.Run(1f);
		Assert.Equal(1f, anim.GetFloat("Speed"));
		Assert.True(bearer.transform.forward.x > 0.3f);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void MoveCharWalksWhereTheCameraLooksUnlessAMagicRootMotionPlays(bool magic)
	{
		// Yawed 90°, the camera looks along +x. Full Vertical input for 0.1 s moves the character
		// 3 units that way, 30 a second. With Magic set it stays put and root motion is on.
		MainCamera().transform.rotation = Quaternion.Euler(0f, 90f, 0f);
		MoveChar ch = Make<MoveChar>(null, typeof(Animator));
		ch.GetComponent<Animator>().SetBool("Magic", magic);
		Input.SetAxis("Vertical", 1f);
		Engine.Run(0.1f);
		Assert.Equal(magic ? 0f : 3f, ch.transform.position.x, 3);
		Assert.Equal(magic, ch.GetComponent<Animator>().applyRootMotion);
	}

	[Fact]
	public void MoveAndAnimSetsItsParametersAndSpawnsTheEffectWhenItsClipStarts()
	{
		GameObject effect = Scene.Prefab("Effect");
		effect.AddComponent<Light>();
		MoveAndAnim m = Make<MoveAndAnim>(x =>
		{
			x.nameConditions = new[] { "shoot" };
			x.keyConditions = new[] { KeyCode.Return };
			x.effectPrefab = effect;
			x.animationUsingEffect = "attack";
			x.effectWaitTime = 0.2f;
			x.effectPosition = new Vector3(0f, 0f, 1f);
		}, typeof(Animator));
		Animator anim = m.GetComponent<Animator>();
		// Horizontal 0.5 gives Speed 0.25; Return sets the shoot bool and turns root motion on.
		Input.SetAxis("Horizontal", 0.5f);
		Input.SetKey(KeyCode.Return, true);
		Engine.Step();
		Assert.Equal(0.25f, anim.GetFloat("Speed"));
		Assert.True(anim.GetBool("shoot") && anim.applyRootMotion);

		// The effect follows the attack clip after effectWaitTime 0.2 s: none at 0.1 s, one at 0.3
		// s placed at effectPosition. The first check also shows the prefab's own Light is not
		// counted.
		anim.Play("attack");
		Engine.Run(0.1f);
		Assert.Empty(UnityEngine.Object.FindObjectsOfType<Light>());
		Engine.Run(0.2f);
		Assert.Equal(new Vector3(0f, 0f, 1f), UnityEngine.Object.FindObjectsOfType<Light>().Single().transform.position);
	}

	/// <summary>
	/// The Touch is built by setting its m_Position and m_Phase fields directly.
	/// </summary>
	static Touch At(float x, float y, TouchPhase phase) { return new Touch { m_Position = new Vector2(x, y), m_Phase = phase }; }

	static GUIButton Button(bool move = false, int dir = -1)
	{
		// A 50 by 50 button whose x span is 100 to 150; as a swipe button, it reacts to moves of
		// distance 50.
		return Make<GUIButton>(b =>
		{
			b.mLocation = new Vector2(100f, 100f);
			b.mWidth = b.mHeight = 50;
			b.moveButton = move;
			b.dir = dir;
			b.distance = 50f;
		});
	}

	static void Touch(GUIButton b, Touch t)
	{
		// Exactly one touch per call, fed to the button straight through updateInput without
		// running a frame.
		Input.s_Touches.Clear();
		Input.s_Touches.Add(t);
		b.updateInput();
	}

	[Fact]
	public void GUIButtonIsPressedByATouchInsideItUntilTheTouchEnds()
	{
		GUIButton b = Button();
		// x 300 lies outside the button, so it isn't pressed; stopButton clears its state before
		// the next touch.
		Touch(b, At(300f, 620f, TouchPhase.Began));
		Assert.False(b.getKey);
		b.stopButton();

		Touch(b, At(110f, 630f, TouchPhase.Began));
		// Began gives getKeyDown and getKey; Stationary keeps getKey only; Ended releases the
		// button and idTouch goes back to -1.
		Assert.True(b.getKeyDown && b.getKey);
		Touch(b, At(110f, 630f, TouchPhase.Stationary));
		Assert.True(b.getKey && !b.getKeyDown);
		Touch(b, At(110f, 630f, TouchPhase.Ended));
		Assert.False(b.getKey);
		Assert.Equal(-1, b.idTouch);
	}

	[Theory]
	[InlineData(0, true)]
	[InlineData(2, false)]
	[InlineData(-1, true)]
	public void ASwipeButtonHoldsOnceTheTouchMovesFarEnoughItsWay(int dir, bool held)
	{
		GUIButton b = Button(true, dir);
		// The touch moves 55 pixels in y, past distance 50; directions 0 and -1 hold, direction 2
		// doesn't.
		Touch(b, At(100f, 590f, TouchPhase.Began));
		Touch(b, At(100f, 645f, TouchPhase.Moved));
		Assert.Equal(held, b.getKey);
	}

	// ---------------------------------------------------------------- the small scripts

	[Fact]
	public void SpinnersTurnByRadiansPerSecond()
	{
		ClosedAreaAnimation area = Make<ClosedAreaAnimation>();
		RuecaAnimation wheel = Make<RuecaAnimation>();
		// 0.8 rad/s for 1 s is about 45.8°, compared to the nearest whole degree.
		Engine.Run(1f);
		Assert.Equal(0.8f * Mathf.Rad2Deg, Angle(area), 0);
		Assert.Equal(0.8f * Mathf.Rad2Deg, Angle(wheel), 0);
	}

	[Fact]
	public void ParticlesRunOnRealTimeAndStopEmittingWhenAsked()
	{
		ParticleSystem ps = Make<ParticaleAnimator>(null, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
		ParticleManager mgr = Make<ParticleManager>(m =>
		{
			m.particleSystems = new[] { m.gameObject.AddComponent<ParticleSystem>() };
			m.particleEmitters = new[] { m.gameObject.AddComponent<ParticleEmitter>() };
			m.stopEmitIn = 0.5f;
		});
		// With time stopped, the animated system still advances a full second, so it runs on
		// unscaled time, while the manager's 0.5 s stop hasn't fired. Back at scale 1, the stop
		// turns off both the system and the legacy emitter.
		Time.timeScale = 0f;
		Engine.Run(1f);
		Assert.Equal(1f, ps.time, 1);
		Assert.True(mgr.particleSystems[0].enableEmission);

		Time.timeScale = 1f;
		Engine.Run(0.6f);
		Assert.False(mgr.particleSystems[0].enableEmission || mgr.particleEmitters[0].emit);
	}

	[Fact]
	public void ScrollUVAndFollowModelMoveWithTime()
	{
		Transform target = new GameObject("Target").transform;
		FollowModel follow = Make<FollowModel>(f => f.target = target);
		ScrollUV scroll = Make<ScrollUV>(null, typeof(MeshRenderer));
		// The target is moved before running; after a second the follower sits on it and the UV
		// offset has scrolled 0.5 in y.
		target.position = new Vector3(1f, 2f, 3f);
		Engine.Run(1f);
		Assert.Equal(target.position, follow.transform.position);
		Assert.Equal(0.5f, scroll.GetComponent<Renderer>().material.mainTextureOffset.y, 2);
	}

	[Fact]
	public void TheSealFadesOutThenIsDestroyed()
	{
		GameObject seal = Scene.Object("Seal");
		seal.AddComponent<MeshRenderer>().material.SetColor("_TintColor", Color.white);
		SelloDesaparece s = Scene.Add<SelloDesaparece>(seal);
		Scene.Activate();
		Engine.Step();

		s.FadeOut();
		// Half the tint alpha is gone after 0.75 s; by 1.55 s the object is destroyed, which
		// Unity's overloaded == reports as null.
		Engine.Run(0.75f);
		Assert.Equal(0.5f, seal.GetComponent<Renderer>().material.GetColor("_TintColor").a, 1);
		Engine.Run(0.8f);
		Assert.True(seal == null);
	}

	[Fact]
	public void TheBombThrowsItsPiecesDimsItsLightAndGoes()
	{
		// The bomb hangs under a holder so that Explode detaching it can be seen.
		GameObject holder = Scene.Object("Marionette");
		GameObject bomb = Scene.Object("Bomb", holder.transform);
		GameObject piece = Scene.Object("Piece", bomb.transform);
		piece.AddComponent<MeshRenderer>();
		piece.AddComponent<MeshCollider>().enabled = false;
		piece.AddComponent<MaterialFader>();
		MarionetteBomb m = Scene.Add<MarionetteBomb>(bomb, b =>
		{
			b.trozos = new[] { piece };
			b.fire = bomb.AddComponent<ParticleSystem>();
			b.light = bomb.AddComponent<Light>();
		});
		Scene.Activate();
		Engine.Step();
		Material mat = piece.GetComponent<Renderer>().material;

		// After 1.25 s the bomb is unparented and its fire is off. Each piece has a non-kinematic
		// Rigidbody of mass 0.4, an enabled collider and layer 24. The light is near 0.5, the
		// piece's alpha is between 0.2 and 0.3, and by 2.55 s the bomb is gone.
		m.Explode();
		Engine.Run(1.25f);
		Assert.Null(bomb.transform.parent);
		Assert.False(m.fire.enableEmission);
		Rigidbody rb = piece.GetComponent<Rigidbody>();
		Assert.False(rb.isKinematic);
		Assert.Equal(0.4f, rb.mass);
		Assert.True(piece.GetComponent<MeshCollider>().enabled);
		Assert.Equal(24, piece.layer);
		Assert.Equal(0.5f, m.light.intensity, 1);
		Assert.InRange(mat.GetColor("_MainColor").a, 0.2f, 0.3f);
		Engine.Run(1.3f);
		Assert.True(bomb == null);
	}

	[Theory]
	[InlineData(RootMotion.RootMotionStopType.NONE, 2f)]
	[InlineData(RootMotion.RootMotionStopType.LEFT, 0f)]
	[InlineData(RootMotion.RootMotionStopType.RIGHT, 2f)]
	public void RootMotionCarriesTheCharacterAlongItsPivotUnlessAnExcluderStopsIt(RootMotion.RootMotionStopType stop, float x)
	{
		GameObject helper = Scene.Prefab("RootMotionHelper");
		// The helper carries a one-second roll clip and the RootMotion_node child whose movement
		// the character copies.
		helper.AddComponent<Animation>().AddClip(new AnimationClip("roll", 1f), "roll");
		new GameObject("RootMotion_node").transform.parent = helper.transform;
		RootMotion rm = Make<RootMotion>(r => r.RootMotionGObj = helper, typeof(CharacterController));
		Engine.Step();
		// The excluder is entered before the clip starts. With LEFT, the node's 2-unit move along
		// +x leaves the character at 0; with NONE or RIGHT it follows to 2.
		rm.EnterExcluder(stop);

		rm.ExecuteRootAnimation("roll", 1f);
		Engine.Step();
		rm.RootMotionGObj.transform.Find("RootMotion_node").position += new Vector3(2f, 0f, 0f);
		Engine.Step();
		Assert.Equal(x, rm.transform.position.x, 3);
		// Once the one-second clip has run, root motion is off.
		Engine.Run(1f);
		Assert.False(rm.IsEnabled);
	}

	[Fact]
	public void LevelHelpersLightBothCharactersNameTheConsumablesAndTurnEnemiesToAPoint()
	{
		LevelEnemies lvl = Level();
		GameObject template = new GameObject("Light");
		template.AddComponent<Light>();
		// The template is inactive, yet the LightBringed child under each character must be active
		// at offsetAltura.
		template.SetActive(false);
		Make<LightBringer>(l => { l.attachedLight = template.GetComponent<Light>(); l.offsetAltura = new Vector3(0f, 2f, 0f); });
		// Consumable slot 0 holds 5, so its bar label must show the translation of gear5.
		PersistentData.pData.assignedConsumable[0] = 5;
		Make<OnEnableGetConsumable>();
		EnemyAnimationController enemy = Make<EnemyAnimationController>(null, typeof(Animator));
		Transform point = new GameObject("Point").transform;
		ForceLookRotation zone = Make<ForceLookRotation>(f =>
		{
			f.enemies = new[] { enemy };
			f.lookTarget = point;
			f.restoreLookOnExit = true;
			f.GetComponent<BoxCollider>().isTrigger = true;
		}, typeof(BoxCollider));
		// The zone sits 20 units out. The player entering sets the enemy's target to the point,
		// and leaving changes it again since restoreLookOnExit is on.
		zone.transform.position = new Vector3(20f, 0f, 0f);
		Engine.Step();

		foreach (GameObject p in new[] { lvl.GetBearer(), lvl.GetErgo() })
		{
			Transform light = p.transform.Find("LightBringed");
			Assert.True(light.gameObject.activeSelf);
			Assert.Equal(new Vector3(0f, 2f, 0f), light.localPosition);
		}
		Assert.Equal(TextManager.Translate("gear5"), BarManager.Instance.consumableName[0].text);
		lvl.PlayerGObj.transform.position = zone.transform.position;
		Engine.Step();
		Assert.Equal(point, enemy.currentTarget);
		lvl.PlayerGObj.transform.position = Vector3.zero;
		Engine.Step();
		Assert.NotEqual(point, enemy.currentTarget);
	}

	[Fact]
	public void MenuHelpersSelectRegisterAndValidate()
	{
		Level();
		KeysDirection key = Make<KeysDirection>(null, typeof(SelectListener));
		InventoryManager inv = PauseTests.Instance("inventory").GetComponent<InventoryManager>();
		ScrollReader reader = Make<ScrollReader>(s => { s.invMgr = inv; s.scroll = s.gameObject.AddComponent<UIScrollBar>(); });
		SliderMain slider = Make<SliderMain>();
		Assert.False(slider.isValid);

		// After the click and a step, the listener has seen OnSelect(true), the active reader
		// blocks trigger navigation and the slider is valid. Deactivating the reader gives
		// navigation back with no step.
		key.SendMessage("OnClick");
		Engine.Step();

		Assert.True(key.GetComponent<SelectListener>().selected);
		Assert.False(inv.TriggerNavigationAvailable);
		Assert.True(slider.isValid);
		reader.gameObject.SetActive(false);
		Assert.True(inv.TriggerNavigationAvailable);
	}
}
