using UnityEngine;
using Xunit;
public class TmpTests : GameTest
{
	[Fact]
	public void Probe()
	{
		LevelEnemies lvl = Scene.BuildLevel();
		Engine.Run(1f);
		Assert.Empty(Engine.Errors);
		Assert.NotNull(lvl.PlayerGObj);
		System.Console.WriteLine("title " + lvl.titleLabel.text + "|" + lvl.subtitleLabel.text + " " + lvl.levelTitle.gameObject.activeSelf + " " + Application.loadedLevelName);
	}
}
