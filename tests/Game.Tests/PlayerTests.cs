// Jobs 31-41: the player as the game joins it on each character (PlayerAnimationController,
// AnimationController, CommandController, InputManager, PlayerAttributes, PlayerBehaviour), in a
// level from Scene.BuildLevel, driven from Update by keys and axes. What the animator's assets do
// (a transition entering a state, the clip's root motion) the test does through the stand-in's
// animator; animation events are the states' own message windows.
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayerTests : GameTest
{
	const float RunSpeed = 6f;
	LevelEnemies lvl;
	PersistentData pData;

	GameObject Player { get { return lvl.PlayerGObj; } }
	PlayerAnimationController Ctrl { get { return lvl.playerInfo; } }
	PlayerAttributes Attr { get { return Player.GetComponent<PlayerAttributes>(); } }
	Animator Anim { get { return Player.GetComponent<Animator>(); } }

	/// <summary>An animation's inspector data: a looping state that lets the character turn, with
	/// its cancel windows (command, condition, next state) open over the whole clip.</summary>
	static AnimInfo State(string name, params string[] combos)
	{
		AnimInfo a = new AnimInfo(name)
		{
			isLoop = true,
			bRootMotion = true,
			allowsRotation = new[] { new FrameRange(0f, 99f) },
			rotationSpeed = new[] { 1f },
			arrSoundWnds = new SoundAnimWindow[0], uncheckedSound = new SoundAnimWindow[0],
			arrMsgWnds = new MessageAnimWindow[0], uncheckedMsg = new MessageAnimWindow[0],
			uncheckedEff = new EffectWindow[0], uncheckedDef = new DefenseWindow[0],
			transformWindow = new TransformWindow(), allowedSkills = new SkillWindow[0], assignedSkills = new SkillWindow[0],
			reducedCosts = new int[0], skillSpeeds = new float[0],
			arrComboWnds = Enumerable.Range(0, combos.Length / 3).Select(i => new CancelComboWindow
			{
				iOnFrame = 0f, iOffFrame = 99f, command = combos[3 * i], sCancelCondition = combos[3 * i + 1], nextAnim = combos[3 * i + 2]
			}).ToArray()
		};
		return a;
	}

	/// <summary>Messages the state sends ("name" at its start, "name@seconds" later), on each loop
	/// if it loops, as its animation events would.</summary>
	static AnimInfo Events(AnimInfo a, bool loop, params string[] messages)
	{
		a.isLoop = loop;
		a.arrMsgWnds = messages.Select(m => new MessageAnimWindow(0, m.Split('@')[0], MsgStyle.Timed) { iFrame = m.Contains('@') ? float.Parse(m.Split('@')[1]) : 0f }).ToArray();
		return a;
	}

	/// <summary>A command issued by pressing the key of the same name.</summary>
	static ActionCommand Command(string name)
	{
		return new ActionCommand { name = name, condition = new[] { new CmdCondition { keyNames = new[] { name }, pressStyle = new[] { PressStyle.DOWN } } } };
	}

	/// <summary>The level with both characters carrying these states and the usual commands; the
	/// player is running the first state ("IdleRun", moving by the run clip at Speed).</summary>
	void Level(params AnimInfo[] states)
	{
		lvl = Scene.BuildLevel(players: p =>
		{
			p.GetComponent<PlayerAnimationController>().arrAnimInfo = states;
			p.GetComponent<PlayerBehaviour>().commands = new[] { "jump", "dodge", "attack", "transformation", "skill0", "skill1" }.Select(Command).ToArray();
			p.GetComponent<PlayerAnimationController>().skillBlockedSound = new AudioClip("blocked", 0.3f);
		});
		pData = PersistentData.pData;
		Engine.Step();
		Enter("IdleRun");
	}

	void Enter(string state, float length = 1f)
	{
		if (state == "IdleRun") Anim.Enter(state, length, Vector3.forward * RunSpeed, "Speed");
		else Anim.Enter(state, length);
		Engine.Step();
	}

	void Hold(KeyCode key, float seconds)
	{
		Input.SetKey(key, true);
		Engine.Run(seconds);
		Input.SetKey(key, false);
	}

	// ---------------------------------------------------------------- 31. Movement

	[Theory]
	[InlineData(KeyCode.W, false, 1f, 0f, 0f)]
	[InlineData(KeyCode.D, false, 0f, -1f, 1f)]
	[InlineData(KeyCode.W, true, -1f, 0f, 0f)]
	[InlineData(KeyCode.D, true, 0f, 1f, -1f)]
	public void MoveKeysTurnAndRunTheCharacterRelativeToTheCamera(KeyCode key, bool confused, float x, float z, float direction)
	{
		Level(State("IdleRun"));
		MouseCamera.GetMouseCamera().SetCamRot(Quaternion.Euler(0f, 90f, 0f));
		Engine.Run(0.5f);
		Attr.Confused = confused;

		Hold(key, 3f);

		Vector3 way = new Vector3(x, 0f, z);
		Assert.True(Anim.GetFloat("Speed") > 0.9f);
		Assert.Equal(direction, Anim.GetFloat("Direction"));
		Assert.True(Vector3.Dot(Player.transform.forward, way) > 0.99f);
		Assert.True(Vector3.Dot(Player.transform.position, way) > 10f && Player.transform.position.magnitude < 20f);
		Assert.Empty(Engine.Errors);
	}

	// ---------------------------------------------------------------- 32. Jump

	void Jumping(params AnimInfo[] more)
	{
		Level(new[] { State("IdleRun", "jump", "jump", "Subida"), Events(State("Subida", "jump", "doublejump", "doublejump"), false, "MakeJump"),
			Events(State("doublejump"), false, "MakeJump"), Events(State("land"), false, "ResetDoubleJump") }.Concat(more).ToArray());
	}

	/// <summary>The height at which the rise at jump speed ends (the arc then tops out under
	/// gravity).</summary>
	float RiseEnd()
	{
		Assert.True(Engine.RunUntil(() => Ctrl.getJumpState() == JumpState.GoingDown, 2f));
		return Player.transform.position.y;
	}

	[Fact]
	public void JumpKeyJumpsAndJumpsAgainInTheAir()
	{
		Jumping();
		Press(KeyCode.Space);
		Engine.Step();
		Assert.True(Anim.GetBool("jump"));
		Enter("Subida", 2f);
		Assert.InRange(RiseEnd(), 8f, 10f);
		Assert.True(Anim.GetBool("doubleJAvailable"));
		Assert.False(Anim.GetBool("doubleJDone"));

		Press(KeyCode.Space);
		Engine.Step();
		Assert.True(Anim.GetBool("doublejump"));
		float from = Player.transform.position.y;
		Enter("doublejump", 2f);
		Assert.True(Anim.GetBool("doubleJDone"));
		Assert.InRange(RiseEnd(), from + 8f, from + 10f);

		Assert.True(Engine.RunUntil(() => Ctrl.IsGrounded, 6f));
		Enter("land");
		Assert.False(Anim.GetBool("doubleJDone"));
		Assert.Equal(0f, Player.transform.position.y, 3);
		Assert.Empty(Engine.Errors);
	}

	[Theory]
	[InlineData(false, 8f)]
	[InlineData(true, 11f)]
	public void HoldingJumpRisesHigher(bool held, float height)
	{
		Jumping();
		Input.SetKey(KeyCode.Space, true);
		Engine.Step();
		Input.SetKey(KeyCode.Space, held);
		Enter("Subida", 2f);
		Assert.InRange(RiseEnd(), height, height + 2f);
	}

	// ---------------------------------------------------------------- 33. Dodge and fly

	[Fact]
	public void DodgeKeyDodges()
	{
		Level(State("IdleRun", "dodge", "dodge", "dodge"), Events(State("dodge"), false, "StartDodge", "FinishDodge@0.4"));
		Press(KeyCode.LeftShift);
		Engine.Step();
		Assert.True(Anim.GetBool("dodge"));

		Enter("dodge");
		Assert.True(Attr.IsDodging);
		Assert.Equal(20, Player.layer);
		Engine.Run(0.5f);
		Assert.False(Attr.IsDodging);
		Assert.Empty(Engine.Errors);
	}

	[Theory]
	[InlineData(0, 1000f)]
	[InlineData(1, 750f)]
	public void HoldingDodgeWhileRunningFliesOnKiThenWaitsThreeSeconds(int runSphere, float cost)
	{
		Level(State("IdleRun"), Events(State("fly"), true, "ConsumeKiFly"));
		pData.FindSphere(ImproveSkill.BRun).nivel = runSphere;
		Attr.zeroKi();
		Attr.AddKi(cost * 1.5f);
		Input.SetKey(KeyCode.W, true);
		Input.SetKey(KeyCode.LeftShift, true);
		Assert.True(Engine.RunUntil(() => Anim.GetBool("fly"), 1f));

		Enter("fly", 0.5f);
		Assert.InRange(Attr.KiPower, cost * 0.5f - 1f, cost * 0.5f + 30f);
		Assert.True(Engine.RunUntil(() => !Anim.GetBool("fly"), 1f));
		float blockedAt = Time.time;
		Enter("IdleRun");
		Assert.InRange(Attr.KiPower, cost * 0.5f, cost * 0.5f + 30f);
		Assert.True(Engine.RunUntil(() => Anim.GetBool("fly"), 4f));
		Assert.InRange(Time.time - blockedAt, 3f, 3.1f);
	}
}
