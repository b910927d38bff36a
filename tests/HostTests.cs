using Xunit;

public class HostTests
{
	// The host's command loop: start to the menu, Play, a tapped ball counted, then the balls that get away end the game.
	[Fact]
	public void HostRunsTheGameFromTypedCommands()
	{
		var game = new Game();
		string output = game.Do("wait 4", "click MainMenuViewController.OnButtonClikPlay", "wait 6", "tap Ball(Clone)", "screen");
		Assert.Contains("scene: Loading", game.Log);
		Assert.Contains("scene: MainMenu\n", output);
		Assert.Contains("GA: Story: Normal\nscene: Stage1\n", output);
		Assert.Contains("  LabelLife: 3 \n", output);
		Assert.Contains("  LabelScore: 1 \n", output);

		output = game.Do("wait 30", "screen");
		Assert.Contains("  PanelGameOver: \n", output);
		Assert.Contains("GA: StoryLose: Balls Capture 1 Stage1 Difficulty Normal\n", output);
		Assert.Contains("Ads: interstitial YOUR_INTERSTITIAL_AD_UNIT_ID shown\n", output);
		Assert.Equal(1, game.Saved.ballsCapturedStory);
	}
}
