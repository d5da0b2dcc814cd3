using UnityEngine;
using Xunit;

public class BootTests {
	[Fact]
	public void StartLoadsMenuSceneAndItsEnvironment() {
		TestGame.Boot();
		Assert.Equal(GameModes.campaign, GameManager.singleton.currentGameMode);
		Assert.False(GameManager.singleton.loadingScreen.activeSelf);
	}
}
