// Jobs 69-71: the puzzles, the platforms and the area managers, each in a level built as the scene
// holds it (LevelTest, in SwitchTests.cs). Messages that cutscenes, talks and switches send are
// sent as they would send them.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class PuzzleTests : LevelTest
{
	const E_PSwitchs A = E_PSwitchs.PS_DUNGEON2A1, B = E_PSwitchs.PS_DUNGEON2A2;

	// Job 69
	[Fact]
	public void TheCathedralDoorOpensOnItsSymbolSequenceAndClosesOnAWrongOne()
	{
		GameObject shown = Hidden("Shown"), open = Scene.Object("Open"), closed = Scene.Object("Closed");
		InteractArea cut = Cutscene(shown);
		GameObject go = Scene.Object("Door");
		AudioSource audio = go.AddComponent<AudioSource>();
		PuertaCatedral door = Scene.Add<PuertaCatedral>(go, d =>
		{
			d.openDoor = open;
			d.closedDoor = closed;
			d.puerta = Scene.Object("Puerta", go.transform).AddComponent<Animator>();
			d.camera = cut;
			d.correctSymbols = new[] { 2, 0, 1 };
			d.closeDoorSound = new AudioClip("close", 1f);
		});
		Level();
		Assert.False(open.activeSelf);

		foreach (string s in new[] { "Symbol1", "Symbol2", "Symbol0", "Symbol1" }) go.SendMessage(s);
		Engine.Run(0.5f);
		Assert.True(open.activeSelf);
		Assert.False(closed.activeSelf);
		Assert.True(shown.activeSelf);

		go.SendMessage("Symbol1");
		Assert.False(open.activeSelf);
		Assert.Equal("close", audio.m_Played.Last().name);
		Assert.Empty(Engine.Errors);
	}
}
