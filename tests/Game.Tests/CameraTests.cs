// The player's orbit camera, the scripted camera zones, the standalone camera rigs and the minimap.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Drives the player's orbit camera, the trigger zones that take the camera over, the standalone
/// camera rigs and the minimap with simulated input and engine time, then checks the resulting
/// angles, distances and object states. Most tests build the level through Level, give input with
/// Hold, Press or Input, and advance with Engine.Run or Engine.Step. Angles are compared through
/// Signed, so wrapped Euler values read from -180 to 180. Zone tests create their trigger objects
/// before the level is built, then use Walk to sample a condition before, during and after a visit.
/// The rig tests skip the level and build a bare scene around a camera tagged MainCamera.
/// </summary>
public class CameraTests : GameTest
{
	/// <summary>
	/// Looked up on every access, so each test reaches the camera of the level it has just built.
	/// </summary>
	static MouseCamera Cam { get { return MouseCamera.GetMouseCamera(); } }

	/// <summary>Signed pitch and yaw of a transform, in degrees.</summary>
	static float Pitch(Transform t) { return Signed(t.eulerAngles.x); }
	static float Yaw(Transform t) { return Signed(t.eulerAngles.y); }
	/// <summary>
	/// Maps any angle to -180..180, negative inputs included: 350 gives (530 % 360 + 360) % 360 -
	/// 180 = -10, and -190 gives 170.
	/// </summary>
	static float Signed(float a) { return ((a + 180f) % 360f + 360f) % 360f - 180f; }
	/// <summary>
	/// The clamp keeps Math.Acos inside its domain, since a rounded dot product slightly beyond ±1
	/// would otherwise give NaN.
	/// </summary>
	static float Angle(Vector3 a, Vector3 b) { return (float)(Math.Acos(Mathf.Clamp(Vector3.Dot(a.normalized, b.normalized), -1f, 1f)) * 180.0 / Math.PI); }

	/// <summary>
	/// Distance on the ground plane only, so a camera raised above the player still measures its
	/// pure horizontal reach.
	/// </summary>
	static float Flat(Vector3 a, Vector3 b) { return Vector3.Distance(new Vector3(a.x, 0f, a.z), new Vector3(b.x, 0f, b.z)); }

	/// <summary>The level, after its start fade, the camera settled behind the player.</summary>
	static LevelEnemies Level(Action<PersistentData> before = null)
	{
		LevelEnemies lvl = Scene.BuildLevel();
		// The callback gets the persistent data after the level exists but before FadeIn, so
		// options such as sensitivity and InvertY are already set when the camera is first driven.
		if (before != null) before(PersistentData.pData);
		FadeIn();
		return lvl;
	}

	static void Hold(string axis, float seconds)
	{
		// The axis is held at full deflection for the given time, then released for one more
		// second. The assertions therefore include that released second, and the expected values
		// assume the camera adds no turn in it.
		Input.SetAxis(axis, 1f);
		Engine.Run(seconds);
		Input.SetAxis(axis, 0f);
		Engine.Run(1f);
	}

	[Theory]
	[InlineData("Axis4", "Axis5", 0.7f, 0.5f, 1f, 226.125f)]
	[InlineData("Mouse X", "Mouse Y", 1f, 1f, -1f, 400f)]
	public void TheCameraOrbitsThePlayerWithStickOrMouseAtTheSensitivityAndInvertYSet(string xAxis, string yAxis, float yScale, float sensitivity, float invertY, float speed)
	{
		// The speed column is degrees per second at that sensitivity. A 0.25 s yaw hold turns
		// 226.125 × 0.25 ≈ 56.5° on the stick and 400 × 0.25 = 100° with the mouse.
		LevelEnemies lvl = Level(p => { p.SetSensibility(sensitivity); p.InvertY = invertY; });
		Transform cam = Camera.main.transform, player = lvl.PlayerGObj.transform;

		Hold(xAxis, 0.25f);
		Assert.Equal(speed * 0.25f, Yaw(cam), 0.5f);  // 135/s x lerp(0.25, 3.1, sensitivity), at most 100/s x lerp(1, 4, ...)
		Hold(yAxis, 0.1f);
		// The pitch scales by yScale and InvertY. The stick gives -226.125 × 0.7 × 0.1 × 1 ≈
		// -15.8°, and the inverted mouse gives -400 × 1 × 0.1 × -1 = +40°.
		Assert.Equal(-speed * yScale * 0.1f * invertY, Pitch(cam), 0.5f);
		// The yaw of the camera-to-player direction matches the camera's own yaw, so the orbit
		// keeps the player in front of the lens. The camera also keeps 6 units from a pivot 2
		// above the player.
		Assert.Equal(Yaw(cam), Signed(Quaternion.LookRotation(player.position - cam.position).eulerAngles.y), 0.5f);
		Assert.Equal(6f, Vector3.Distance(cam.position, player.position + Vector3.up * 2f), 0.1f);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void AfterTwoIdleSecondsOnTheMoveTheCameraLevelsOutOnlyWhenTheOptionIsOn(bool autoRotate)
	{
		LevelEnemies lvl = Level();
		GameConfig.Instance.autoRotateCam = autoRotate;
		// Raises the view so that the levelling can be seen. The same 0.2 s hold gives -31.7° in
		// the high-zone test.
		Hold("Axis5", 0.2f);
		float raised = Pitch(Camera.main.transform);

		// Keeping W down keeps the player moving with no camera input for 6 s, well past the two
		// idle seconds.
		Input.SetKey(KeyCode.W, true);
		Engine.Run(6f);

		Assert.Equal(-31.7f, raised, 0.5f);
		// Only with autoRotateCam set does the pitch return to level, within 1°. Otherwise it
		// stays where the stick left it.
		Assert.Equal(autoRotate ? 0f : raised, Pitch(Camera.main.transform), 1f);
	}

	[Fact]
	public void RestoreCameraRecentresBehindThePlayerAndLockOnFramesTheTarget()
	{
		LevelEnemies lvl = Level();
		Transform cam = Camera.main.transform, player = lvl.PlayerGObj.transform;
		Hold("Axis4", 0.3f);
		// Precision 0 compares values rounded to whole degrees, so the first check needs at least
		// half a degree of yaw and the second needs the recentred yaw under half a degree.
		Assert.NotEqual(0f, Yaw(cam), 0);

		Press(KeyCode.R);
		Engine.Run(1f);
		Assert.Equal(0f, Yaw(cam), 0);

		GameObject enemy = new GameObject("Enemy");
		enemy.transform.position = new Vector3(10f, 0f, 0f);
		lvl.SetTarget(enemy.transform);
		Engine.Run(2f);
		Assert.InRange(Yaw(cam), 80f, 85f);  // at the target, aimed a little to its left
		// An enemy at x = 10 puts the camera on the player's -x side, looking across the player
		// toward the target.
		Assert.True(cam.position.x < player.position.x);
	}

	[Fact]
	public void AfterAHardLockOnATargetAboveTheLockedCameraKeepsLookingUp()
	{
		// The target is 10 up and 10 ahead. The pitch is checked a second after the hard lock is
		// released, so the raised view has to survive the release.
		Level().SetTarget(Point("High", new Vector3(0f, 10f, 10f)));
		Cam.HardLock(true);
		Engine.Run(1f);
		Cam.HardLock(false);
		Engine.Run(1f);
		Assert.Equal(-30f, Pitch(Camera.main.transform), 1f);  // yLockedMin
	}

	[Fact]
	public void StartShakeShakesThePivotAndStopsAfterItsTurns()
	{
		Level();
		MouseCamera mc = Cam;
		// Min equals max for each shake setting, so the random picks are fixed and the peak offset
		// can be predicted.
		mc.minShakeSpeed = mc.maxShakeSpeed = 20f;
		mc.minShake = mc.maxShake = 0.5f;
		mc.minShakeTimes = mc.maxShakeTimes = 4;
		mc.maxShakeDistance = 1f;
		Vector3 rest = mc.target.position;

		mc.SendMessage("StartShake", 0.05f);
		float most = 0f;
		// Records the largest x offset of the pivot over 30 steps. The peak must reach the 0.5
		// amplitude to 2 decimals, and after another 0.5 s the pivot must sit back exactly at
		// rest.
		for (int i = 0; i < 30; i++)
		{
			Engine.Step();
			most = Mathf.Max(most, Mathf.Abs(mc.target.position.x - rest.x));
		}
		Engine.Run(0.5f);

		Assert.Equal(0.5f, most, 2);
		Assert.Equal(rest, mc.target.position);
	}

	[Theory]
	[InlineData("FarCamera", 11f, 5f)]
	[InlineData("SummonCamera", 11f, 2f)]
	public void DistanceMessagesMoveTheCameraOutAndRestoreDistanceBringsItBack(string message, float distance, float height)
	{
		LevelEnemies lvl = Level();
		Transform cam = Camera.main.transform, player = lvl.PlayerGObj.transform;

		// Each message sets a new distance and height: FarCamera 11 out and 5 up, SummonCamera 11
		// out and 2 up. NormalDistanceCamera brings the camera back to 6 within a second.
		player.SendMessage(message);
		Engine.Run(4f);
		Assert.Equal(distance, Flat(cam.position, player.position), 1f);  // easing out slows as it nears
		Assert.Equal(height, cam.position.y, 0.2f);

		player.SendMessage("NormalDistanceCamera");
		Engine.Run(1f);
		Assert.Equal(6f, Flat(cam.position, player.position), 0.1f);

		// DistanceCamIn(9, 1) only has to land between 8.2 and 9 after 4 s, because the approach
		// slows near its goal.
		Cam.DistanceCamIn(9f, 1f);
		Engine.Run(4f);
		Assert.InRange(Flat(cam.position, player.position), 8.2f, 9f);
	}

	[Fact]
	public void TheInversionDebuffTurnsTheViewOverForItsTime()
	{
		Level();
		Cam.StartCoroutine("InvertCoro");
		Engine.Step();
		// A 180° roll shows on the first step. The view is still upside down at 9.5 s and upright
		// again by 10.5 s, so the debuff ends inside that second.
		Assert.Equal(180f, Camera.main.transform.eulerAngles.z, 0.1f);

		Engine.Run(9.5f);
		Assert.True(Camera.main.transform.up.y < 0f);
		Engine.Run(1f);
		Assert.Equal(1f, Camera.main.transform.up.y, 0.01f);
	}

	/// <summary>A trigger box at a point, built before the level wakes.</summary>
	static GameObject Zone(string name, Vector3 at, Transform parent = null)
	{
		GameObject go = Scene.Object(name, parent);
		go.transform.position = at;
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.isTrigger = true;
		// A 6 × 4 × 6 trigger centred on the point, so a player teleported to that point is well
		// inside it.
		box.size = new Vector3(6f, 4f, 6f);
		return go;
	}

	static Transform Point(string name, Vector3 at, float pitch = 0f)
	{
		Transform t = Scene.Object(name).transform;
		t.position = at;
		// Only pitch is set, so a camera copying this transform looks along +z, tilted down by
		// that many degrees.
		t.rotation = Quaternion.Euler(pitch, 0f, 0f);
		return t;
	}

	/// <summary>The player walks from the start into the zone at `at` and back: the answers of
	/// `taken` before, inside and after.</summary>
	static bool[] Walk(LevelEnemies lvl, Vector3 at, Func<bool> taken)
	{
		Transform player = lvl.PlayerGObj.transform;
		// Teleports into the zone and back to the origin, allowing 3 s after each move, so both
		// entering and leaving have time to act before sampling.
		bool before = taken();
		player.position = at;
		Engine.Run(3f);
		bool inside = taken();
		player.position = Vector3.zero;
		Engine.Run(3f);
		return new[] { before, inside, taken() };
	}

	[Theory]
	[InlineData("Follow")]
	[InlineData("Point")]
	[InlineData("Distance")]
	[InlineData("High")]
	public void ACameraZoneTakesTheCameraWhileThePlayerIsInsideAndGivesItBack(string kind)
	{
		Vector3 at = new Vector3(20f, 0f, 0f);
		// The shot sits 8 up and 5 back from the zone, pitched 40° down. A zone that takes the
		// camera must put it exactly there.
		Transform shot = Point("Shot", new Vector3(20f, 8f, -5f), 40f);
		GameObject zone = Zone(kind, at);
		// Follow and Point zones get a child Entry trigger carrying CameraZoneSon at the same
		// spot. Distance and High zones get none.
		if (kind == "Follow" || kind == "Point")
			Scene.Add<CameraZoneSon>(Zone("Entry", at, zone.transform));
		if (kind == "Follow")
			Scene.Add<FollowCamera>(zone, f => { f.lerpSpeed = 1f; f.salidaSpeed = 100f; f.pathLines = new[] { zone }; f.camPos = new[] { shot.gameObject }; });
		if (kind == "Point")
			Scene.Add<PointCamera>(zone, p => p.camPosition = shot.gameObject);
		if (kind == "Distance")
			Scene.Add<DistanceCamera>(zone, d => { d.maxZoomPoints = new[] { zone.transform }; d.maxZoomZone = new[] { 2f }; d.gradualZoomZone = new[] { 6f }; d.newDistance = new[] { 10f }; });
		if (kind == "High")
			Scene.Add<HighCameraPoint>(zone);
		LevelEnemies lvl = Level();
		Transform cam = Camera.main.transform;

		// Follow and Point count as taking the camera only when the flag is set and the camera
		// matches the shot's position and rotation. Distance and High use their own signals.
		Func<bool> taken = () => Cam.otherMovingCamera && cam.position == shot.position && cam.rotation == shot.rotation;
		if (kind == "Distance") taken = () => Flat(cam.position, lvl.PlayerGObj.transform.position) > 9f;
		if (kind == "High") taken = () => lvl.HighCameraPoint;

		Assert.Equal(new[] { false, true, false }, Walk(lvl, at, taken));
		// Back at the origin, the camera is again 6 units, rounded, from the pivot 2 above the
		// player.
		Assert.Equal(6f, Vector3.Distance(cam.position, Vector3.up * 2f), 0);
	}

	[Fact]
	public void AFollowZoneWithNoExitSpeedGivesTheCameraBackAtOnce()
	{
		Vector3 at = new Vector3(20f, 0f, 0f);
		GameObject zone = Zone("Follow", at);
		Scene.Add<CameraZoneSon>(Zone("Entry", at, zone.transform));
		// Same layout as the Follow case above, but with salidaSpeed 0. The hand-back is still
		// expected to be done by Walk's final sample.
		Scene.Add<FollowCamera>(zone, f => { f.lerpSpeed = 1f; f.salidaSpeed = 0f; f.pathLines = new[] { zone }; f.camPos = new[] { Point("Shot", new Vector3(20f, 8f, -5f)).gameObject }; });
		LevelEnemies lvl = Level();
		Assert.Equal(new[] { false, true, false }, Walk(lvl, at, () => Cam.otherMovingCamera));
	}

	[Fact]
	public void InAHighCameraZoneThePitchFloorRisesToTheWaterLimit()
	{
		Vector3 at = new Vector3(20f, 0f, 0f);
		Scene.Add<HighCameraPoint>(Zone("High", at));
		LevelEnemies lvl = Level();
		lvl.PlayerGObj.transform.position = at;
		Engine.Run(1f);

		// This is the hold that gives -31.7° in the open. Inside a HighCameraPoint zone, the pitch
		// stops at 5°.
		Hold("Axis5", 0.2f);

		Assert.Equal(5f, Pitch(Camera.main.transform), 0.5f);  // -31.7 outside such a zone
	}

	[Fact]
	public void ZoneEntryKeepsThePlayersInputFrameAtTheOldViewUntilADirectionKeyChanges()
	{
		Vector3 at = new Vector3(20f, 0f, 0f);
		Transform shot = Point("Shot", new Vector3(20f, 8f, -5f), 40f);
		GameObject zone = Zone("Point", at);
		Scene.Add<CameraZoneSon>(Zone("Entry", at, zone.transform));
		Scene.Add<PointCamera>(zone, p => p.camPosition = shot.gameObject);
		LevelEnemies lvl = Level();
		// The view the player had before entering, which the forced input frame must keep.
		Quaternion view = Camera.main.transform.rotation;

		lvl.PlayerGObj.transform.position = at;
		Engine.Run(3f);
		// A single object named ForcedCamPos appears on entry. It keeps the old view's rotation
		// while the camera itself takes the shot's rotation.
		GameObject frame = UnityEngine.Object.FindObjectsOfType<GameObject>().Single(g => g.name == "ForcedCamPos");
		Assert.Equal(view, frame.transform.rotation);
		Assert.Equal(shot.rotation, Camera.main.transform.rotation);

		Press(KeyCode.D);
		Engine.Step();
		Engine.Step();
		// Compared with == so that a destroyed object counts as null. Two steps after a direction
		// key, the frame is gone.
		Assert.True(frame == null);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void FixedAndLineCamerasSwapInTheirCameraForTheAutoCameraInsideTheirZone(bool line)
	{
		Vector3 at = new Vector3(60f, 0f, 0f);
		GameObject zone = Scene.Object("Zone");
		zone.transform.position = at;
		GameObject prefab = Scene.Prefab("ZoneCam");
		if (line)
		{
			zone.transform.localScale = new Vector3(10f, 3f, 10f);
			// The line zone is scaled to 10 × 3 × 10. Its camera runs from (-5, 3, -6) to (5, 3,
			// -6) relative to the zone.
			Scene.Add<LineCamera>(zone, l => { l.startPos = new Vector3(-5f, 3f, -6f); l.finalPos = new Vector3(5f, 3f, -6f); l.cameraPrefab = prefab; });
		}
		else
		{
			// Only the fixed case adds a Camera to the prefab. The zone's camera is found by the
			// ZoneCam name prefix, which still matches an instantiated copy.
			prefab.AddComponent<Camera>();
			Scene.Add<FixedCamera>(zone, f => { f.focusZone = new Vector3(6f, 4f, 6f); f.camZone = Vector3.one; f.camPos = new Vector3(0f, 5f, -8f); f.cameraPrefab = prefab; });
		}
		LevelEnemies lvl = Scene.BuildLevel();
		GameObject main = Camera.main.gameObject;
		// The orbit camera is switched off and an AutoCamera follows the player at (0, 2, -6). The
		// zone swaps against this camera.
		Cam.enabled = false;
		AutoCamera auto = main.AddComponent<AutoCamera>();
		auto.target = lvl.PlayerGObj;
		auto.distance = new Vector3(0f, 2f, -6f);
		Engine.Step();

		Func<bool> taken = () =>
		{
			Camera other = UnityEngine.Object.FindObjectsOfType<Camera>().SingleOrDefault(c => c.name.StartsWith("ZoneCam"));
			// Taken means the main camera object is inactive and a ZoneCam camera aims within 1°
			// at a point 1.5 above the player.
			return !main.activeSelf && other != null
				&& Angle(other.transform.forward, lvl.PlayerGObj.transform.position + Vector3.up * 1.5f - other.transform.position) < 1f;
		};
		Assert.Equal(new[] { false, true, false }, Walk(lvl, at, taken));
		// After the visit, the AutoCamera is active again and back at its offset from the player
		// at the origin.
		Assert.Equal(new Vector3(0f, 2f, -6f), main.transform.position);
	}

	[Fact]
	public void LeavingAFixedCameraZoneMidTransitionGivesTheCameraBackOnceTheTransitionEnds()
	{
		GameObject zone = Scene.Object("Zone");
		zone.transform.position = new Vector3(60f, 0f, 0f);
		// With hasTransition set, the player leaves 0.5 s after entering, while the change is
		// still under way. The main camera must still come back within the next second.
		Scene.Add<FixedCamera>(zone, f => { f.focusZone = new Vector3(6f, 4f, 6f); f.camZone = Vector3.one; f.cameraPrefab = Scene.Prefab("ZoneCam"); f.hasTransition = true; });
		LevelEnemies lvl = Scene.BuildLevel();
		GameObject main = Camera.main.gameObject;
		Cam.enabled = false;
		main.AddComponent<AutoCamera>().target = lvl.PlayerGObj;
		Engine.Step();

		lvl.PlayerGObj.transform.position = zone.transform.position;
		Engine.Run(0.5f);
		Assert.False(main.activeSelf);
		lvl.PlayerGObj.transform.position = Vector3.zero;
		Engine.Run(1f);
		Assert.True(main.activeSelf);
	}

	[Fact]
	public void LookAtCameraTurnsAsTheCameraAndPositionInterpolatorKeepsNineTenthsTowardThePlayer()
	{
		Transform origin = Point("Origin", new Vector3(10f, 0f, 0f));
		LookAtCamera sign = Scene.Add<LookAtCamera>(Scene.Object("Sign"));
		PositionInterpolator between = Scene.Add<PositionInterpolator>(Scene.Object("Between"), p => p.origenPos = origin);
		LevelEnemies lvl = Level();
		Hold("Axis4", 0.3f);
		lvl.PlayerGObj.transform.position = new Vector3(0f, 0f, 5f);
		Engine.Run(1f);

		// The sign faces the way the camera faces. Its yaw is non-zero because the 0.3 s Axis4
		// hold turned the camera.
		Assert.Equal(0f, Angle(Camera.main.transform.forward, sign.transform.forward), 0.1f);
		Assert.NotEqual(0f, Yaw(sign.transform), 1f);
		// The interpolator sits nine tenths of the way from its origin to the player: (10,0,0) +
		// 0.9 × ((0,0,5) − (10,0,0)) = (1, 0, 4.5).
		Assert.Equal(new Vector3(1f, 0f, 4.5f), between.transform.position);
	}

	[Theory]
	[InlineData(KeyCode.E, 35f)]
	[InlineData(KeyCode.Q, -35f)]
	public void AutoCameraTurns35DegreesASecondAroundItsTargetOnQAndE(KeyCode key, float degrees)
	{
		GameObject target = Scene.Object("Target");
		GameObject cam = Scene.Object("Camera");
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		Scene.Add<AutoCamera>(cam, a => { a.target = target; a.distance = new Vector3(0f, 2f, -6f); });
		Scene.Activate();
		// Half a second lets the rig settle at its offset before the key goes down. The key then
		// stays down for the whole second.
		Engine.Run(0.5f);

		Input.SetKey(key, true);
		Engine.Run(1f);

		Vector3 off = cam.transform.position - target.transform.position;
		// The yaw from camera to target must be ±35° after one second. The offset must keep its
		// height of 2 and flat reach of 6, so the rig circles without drifting.
		Assert.Equal(degrees, Signed(Quaternion.LookRotation(-off).eulerAngles.y), 0);
		Assert.Equal(2f, off.y, 3);
		Assert.Equal(6f, Flat(off, Vector3.zero), 2);
	}

	[Fact]
	public void CameraViewerTurnsItsTargetWithTheMouseAndEachClickLightsTheNextLight()
	{
		GameObject model = Scene.Object("Model");
		GameObject[] lights = Enumerable.Range(0, 3).Select(i => Scene.Object("Light" + i)).ToArray();
		Scene.Add<CameraViewer>(Scene.Object("Viewer"), v => { v.target = model; v.luces = lights; });
		Scene.Activate();
		Engine.Step();
		// Only the first light starts on.
		Assert.Equal(new[] { true, false, false }, lights.Select(l => l.activeSelf));

		Input.SetAxis("Mouse X", 1f);
		Engine.Run(0.1f);
		Input.SetAxis("Mouse X", 0f);
		// A tenth of a second of Mouse X leaves the model at -90° yaw.
		Assert.Equal(-90f, Yaw(model.transform), 0);

		for (int i = 0; i < 3; i++)
		{
			Press(KeyCode.Mouse0);
			Engine.Step();
			// Each click moves the lit light to the next index and wraps around: 0 to 1, 1 to 2, 2
			// to 0.
			Assert.Equal(Enumerable.Range(0, 3).Select(j => j == (i + 1) % 3), lights.Select(l => l.activeSelf));
		}
	}

	[Fact]
	public void RotateAroundCameraKeepsTheCameraBeyondTheObjectFromThePlayer()
	{
		Transform obj = Point("Tower", new Vector3(0f, 0f, 20f));
		Transform player = Point("Player", Vector3.zero);
		GameObject cam = Scene.Object("Camera");
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		Scene.Add<RotateAroundCamera>(Scene.Object("Rig"), r => { r.rotateAroundObject = obj; r.playerPos = player; });
		Scene.Activate();
		Engine.Step();

		// With the tower at z = 20 and the player at the origin, the camera is placed at (0, 3.5,
		// 5) and faces +z within 0.1°.
		Assert.Equal(new Vector3(0f, 3.5f, 5f), cam.transform.position);
		Assert.Equal(0f, Angle(cam.transform.forward, Vector3.forward), 1);
	}

	/// <summary>A level with one floor zone, and the maps of the ground and of that floor on its
	/// minimap's panel.</summary>
	static LevelEnemies MinimapLevel(Vector3 floorAt)
	{
		// The floor zone is the same 6 × 4 × 6 trigger, here with PlayerInsider, so the level can
		// tell when the player is on that floor.
		PlayerInsider floor = Scene.Add<PlayerInsider>(Zone("Floor1", floorAt));
		return Scene.BuildLevel(null, null, l =>
		{
			l.floorColliders = new[] { floor };
			// The ground map and the floor map are index 0 and index 1 of floorMinimaps, both
			// under the panel that holds the map texture. They start inactive so the level has to
			// choose which one to show.
			l.floorMinimaps = new[] { "GroundMap", "FloorMap" }.Select(n => Scene.Object(n, l.mapTexture.parent)).ToArray();
			foreach (GameObject f in l.floorMinimaps) f.SetActive(false);
		});
	}

	static EnemyAttributes Enemy(Vector3 at)
	{
		GameObject go = Scene.Object("Enemy");
		go.transform.position = at;
		EnemyAttributes ea = Scene.Add<EnemyAttributes>(go, e => { e.hasSelfBar = false; e.bIsInvulnerable = true; });  // out of the player's aim, which would ask its IA
		Scene.Activate();
		// The enemy is added to the level's list after activation. The minimap marks enemies from
		// that list, as the removal below shows.
		LevelEnemies.GetLevelEnemies().AddEnemy(go);
		return ea;
	}

	[Fact]
	public void TheMinimapMovesUnderThePlayerTurnsItsArrowAndMarksEachEnemy()
	{
		LevelEnemies lvl = MinimapLevel(new Vector3(50f, 0f, 0f));
		Engine.Step();
		Transform player = lvl.PlayerGObj.transform;
		EnemyAttributes near = Enemy(new Vector3(13f, 0f, 5f));
		Enemy(new Vector3(10f, 0f, 9f));

		player.position = new Vector3(10f, 0f, 5f);
		player.rotation = Quaternion.Euler(0f, 90f, 0f);
		Engine.Step();

		// The map texture is offset by minus the player's position: the player at (10, 0, 5) puts
		// it at (-10, 0, -5) from its panel.
		Assert.Equal(new Vector3(-10f, 0f, -5f), lvl.mapTexture.position - lvl.mapTexture.parent.position);
		// A player yaw of 90° turns the arrow to 270° on z, the opposite sense.
		Assert.Equal(270f, lvl.playerArrow.localEulerAngles.z, 0.01f);
		Transform[] marks = lvl.playerArrow.parent.Cast<Transform>().Where(t => t.name.StartsWith("EnemyMark")).ToArray();
		// The marks' offsets from the arrow equal the enemies' world offsets from the player:
		// (13,0,5) − (10,0,5) = (3,0,0) and (10,0,9) − (10,0,5) = (0,0,4).
		Assert.Equal(new[] { new Vector3(3f, 0f, 0f), new Vector3(0f, 0f, 4f) }, marks.Select(m => m.position - lvl.playerArrow.position));
		Assert.All(marks, m => Assert.True(m.gameObject.activeSelf));

		// Removing an enemy from the level's list leaves a single mark, the one for the remaining
		// enemy.
		lvl.RemoveFromList(near.gameObject);
		Engine.Step();
		Assert.Equal(new Vector3(0f, 0f, 4f), lvl.playerArrow.parent.Cast<Transform>().Single(t => t.name.StartsWith("EnemyMark")).position - lvl.playerArrow.position);
	}

	[Fact]
	public void TheOptionHidesTheMinimapAndShowingItPicksTheMapOfTheFloorThePlayerIsOn()
	{
		Vector3 floor = new Vector3(50f, 0f, 0f);
		LevelEnemies lvl = MinimapLevel(floor);
		GameObject panel = lvl.mapTexture.parent.gameObject;
		GameObject[] maps = lvl.floorMinimaps;
		FadeIn();
		// At the start the player is on the ground, so only the ground map shows.
		Assert.Equal(new[] { true, false }, maps.Select(m => m.activeSelf));

		lvl.PlayerGObj.transform.position = floor;
		Enemy(floor + Vector3.forward);
		Engine.Step();
		// The option is turned off from the options menu while the player is on the floor zone and
		// one enemy is marked.
		UIIntergate ui = PauseTests.Options();
		ui.showMinimap.value = false;
		Engine.Step();
		Assert.False(panel.activeSelf);
		// The panel, the arrow and the enemy mark all hide with the option, and neither floor map
		// stays on.
		Assert.All(lvl.playerArrow.parent.Cast<Transform>(), t => Assert.False(t.gameObject.activeInHierarchy));  // the arrow and the mark
		Assert.Equal(new[] { false, false }, maps.Select(m => m.activeSelf));

		ui.showMinimap.value = true;
		Press(KeyCode.Escape);
		Engine.Step();
		Press(KeyCode.Escape);
		Engine.Step();
		Engine.Run(1f);
		Assert.True(panel.activeSelf);
		// After two Escape presses and a second, the panel is back, and the floor map replaces the
		// ground map because the player stands on that floor.
		Assert.Equal(new[] { false, true }, maps.Select(m => m.activeSelf));
	}

	[Theory]
	[InlineData(TriggerMode.TriggerEnter)]
	[InlineData(TriggerMode.Start)]
	public void MapUnlockerRaisesItsMapSwitchShowsItsPartAndIsGoneOnceTheSwitchIsSet(TriggerMode mode)
	{
		GameObject part = null, zone = null;
		// The Test scene factory runs on every load and rebuilds the part, the zone and the level.
		// The switch lives in persistent data, so it carries from the first visit to the second.
		Engine.Scenes["Test"] = () =>
		{
			part = Scene.Object("MapPart", Scene.Object("Minimap").transform);
			part.SetActive(false);
			zone = Zone("Unlocker", new Vector3(20f, 0f, 0f));
			Scene.Add<MapUnlocker>(zone, m => { m.triggerMode = mode; m.mapSwitch = E_PSwitchs.MAP_MANSION1ST; m.activateMinimapPart = part; });
			Scene.BuildLevel();
		};
		for (int visit = 0; visit < 2; visit++)
		{
			Application.LoadLevel("Test");
			Engine.Run(0.5f);
			// At load, only Start mode on the first visit shows the part, and it removes its own
			// zone. On the second visit the switch is already set, so the zone is gone in both
			// modes and the part stays hidden.
			Assert.Equal(mode == TriggerMode.Start && visit == 0, part.activeSelf);
			Assert.Equal(mode == TriggerMode.Start || visit == 1, zone == null);

			LevelEnemies.GetLevelEnemies().PlayerGObj.transform.position = new Vector3(20f, 0f, 0f);
			Engine.Run(0.1f);
			Assert.True(PersistentData.pData.Switchs.EqualValue(E_PSwitchs.MAP_MANSION1ST, 1));
			// Entering the zone sets the switch to 1. The part lights up only on the visit that
			// first set it, and no unlocker remains afterwards.
			Assert.Equal(visit == 0, part.activeSelf);
			Assert.True(zone == null);
		}
	}

	[Fact]
	public void TheStandaloneMinimapShiftsItsMapAndTurnsItsArrow()
	{
		Transform map = Point("Map", new Vector3(5f, 0f, 5f));
		Transform arrow = Point("Arrow", Vector3.zero);
		Scene.Add<Minimap>(Scene.Object("Minimap"), m => { m.mapTexture = map; m.playerArrow = arrow; });
		LevelEnemies lvl = Level();
		lvl.PlayerGObj.transform.position = new Vector3(2f, 0f, 3f);
		lvl.PlayerGObj.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
		Engine.Step();

		// The map shifts by minus the player's position, (5,0,5) − (2,0,3) = (3,0,2), and the
		// arrow turns to 270° for a yaw of 90°.
		Assert.Equal(new Vector3(3f, 0f, 2f), map.position);
		Assert.Equal(270f, arrow.localEulerAngles.z, 0.01f);
	}
}
