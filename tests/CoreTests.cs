using UnityEngine;
using Xunit;

public class CoreTests : GameTest
{
	[Fact]
	public void MainMenuStartsWithIntro()
	{
		Load("MainMenu");
		Run("frame");
		Assert.Contains("DrawTexture  \"Intro 1\"", Screen());
	}
}
