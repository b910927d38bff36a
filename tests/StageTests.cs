using System.Linq;
using UnityEngine;
using Vellazo;
using Xunit;

public class StageTests
{
	// Job 11: after 4 s the message hides and balls come; a tapped ball scores with effect and sound; at the target "Level Complete", then Stage2 after 2 s.
	[Fact]
	public void StoryStage1ScoresTappedBallsAndCompletesAtItsTarget()
	{
		var game = new Game().Menu();
		Assert.Contains("GA: Story: Normal\nscene: Stage1\n", game.Do("click MainMenuViewController.OnButtonClikPlay", "wait 3.9"));
		var message = game.Find<dfLabel>("LabelMessage");
		Assert.True(message.IsVisible);
		Assert.Null(GameObject.Find("Ball(Clone)"));
		game.Do("wait 0.2");
		Assert.False(message.IsVisible);

		game.User.maxBallsCapturedStage1 = 2;
		game.WaitFor("Ball(Clone)");
		string output = game.Do("tap Ball(Clone)", "screen");
		Assert.Contains("  LabelScore: 1 \n", output);
		Assert.Contains("  ProgressBarScore: 0.5\n", output);
		Assert.Contains("  playing: SoundBalls\n", output);
		Assert.NotNull(GameObject.Find("EffectBall(Clone)"));
		Assert.Equal(1, game.User.ballsCapturedStory);

		game.WaitFor("Ball(Clone)");
		game.Do("tap Ball(Clone)");
		Assert.True(message.IsVisible);
		Assert.Equal("Level Complete", message.Text);
		Assert.DoesNotContain("scene: Stage2", game.Do("wait 1.9"));
		Assert.Contains("scene: Stage2", game.Do("wait 0.2"));
	}

	// Job 12: score and lives carried into Stage2, its initial cloud, Stage3 at its target; Retry goes back to Stage1.
	[Fact]
	public void StoryStage2CarriesScoreAndLivesShowsItsCloudAndLeadsToStage3()
	{
		var game = new Game().Menu().Story(2);
		Assert.Equal("1 ", game.Text("LabelScore"));
		Assert.Equal("3 ", game.Text("LabelLife"));
		game.Do("wait 4");
		Assert.NotNull(GameObject.Find("CloudInitial(Clone)"));

		game.User.maxBallsCapturedStage2 = 2;
		game.WaitFor("Ball(Clone)");
		Assert.Contains("scene: Stage3", game.Do("tap Ball(Clone)", "wait 2.1"));
		Assert.Contains("scene: Stage1", game.Do("click StageControllerStage3.RetryGame"));
	}

	// Job 13: at the Stage3 target "Game Complete", then FinGame.
	[Fact]
	public void StoryStage3CompletesTheGame()
	{
		var game = new Game().Menu().Story(3);
		game.User.maxBallsCapturedStage3 = 3;
		game.WaitFor("Ball(Clone)");
		game.Do("tap Ball(Clone)");
		Assert.Equal(1, game.Find<dfProgressBar>("ProgressBarScore").Value);
		Assert.Equal("Game Complete", game.Text("LabelMessage"));
		Assert.Contains("scene: FinGame", game.Do("wait 2.1"));
	}

	// Job 14: on Normal and signed in, Hard is unlocked and saved with achievement 6; analytics; no banner; 55 balls; Menu.
	[Fact]
	public void FinGameUnlocksHardAndGoesBackToTheMenu()
	{
		var game = new Game().Menu().SignIn().Story(3);
		game.User.maxBallsCapturedStage3 = 3;
		game.WaitFor("Ball(Clone)");
		string output = game.Do("tap Ball(Clone)", "wait 2.1", "screen");
		Assert.Contains("scene: FinGame\nAds: banner YOUR_MENU_BANNER_AD_UNIT_ID hidden\nAds: banner YOUR_GAME_BANNER_AD_UNIT_ID hidden\n", output);
		Assert.Contains("GA: CompleteGame: Normal\n", output);
		Assert.Contains("  LabelMessage: Hard difficulty unlocked\n", output);
		Assert.True(game.Saved.difficultyHardBlock);
		Assert.Equal(100, game.Platform.Achievements["YOUR_ACHIEVEMENT_ID_6"]);

		game.Do("wait 10.9");
		Assert.NotNull(GameObject.Find("BallMenu0(Clone)") ?? GameObject.Find("BallMenu1(Clone)") ?? GameObject.Find("BallMenu2(Clone)") ?? GameObject.Find("BallMenu3(Clone)"));
		game.Do("wait 3");
		Assert.DoesNotContain(Engine.Objects, g => g.name.StartsWith("BallMenu") && g.name.EndsWith("(Clone)"));
		Assert.Contains("scene: MainMenu", game.Do("click FinGameViewController.OnMouseClickMenu"));
	}

	// Job 15: pause holds every stage (no tap counts), resume goes on.
	[Theory]
	[InlineData(1, "StageController")]
	[InlineData(2, "StageControllerStage2")]
	[InlineData(3, "StageControllerStage3")]
	[InlineData(-1, "StageControllerStage1Survival")]
	[InlineData(-2, "StageControllerStage2Survival")]
	[InlineData(-3, "StageControllerStage3Survival")]
	[InlineData(-4, "StageControllerStage4Survival")]
	public void PauseHoldsTheStageAndResumeGoesOn(int stage, string controller)
	{
		var game = new Game().Menu();
		if (stage > 0) game.Story(stage);
		else game.Survival(-stage);
		var ball = game.WaitFor("Ball(Clone)");
		string score = game.Text("LabelScore");
		game.Do("click " + controller + ".PauseGame");
		Assert.Equal(0, Time.timeScale);
		Assert.True(game.Find<dfLabel>("LabelPause").IsVisible);
		Assert.Equal("buttons_Play", game.Find<dfButton>("ButtonPause").BackgroundSprite);
		float x = ball.transform.position.x;
		game.Do("wait 1", "tap Ball(Clone)");
		Assert.Equal(x, ball.transform.position.x);
		Assert.Equal(score, game.Text("LabelScore"));

		game.Do("click " + controller + ".PauseGame", "wait 0.1");
		Assert.Equal(1, Time.timeScale);
		Assert.False(game.Find<dfLabel>("LabelPause").IsVisible);
		Assert.Equal("buttons_Pause", game.Find<dfButton>("ButtonPause").BackgroundSprite);
		Assert.True(ball.transform.position.x > x);
	}

	// Job 15: Retry after game over restarts in place in Stage1 and survival; Menu from the panel.
	[Theory]
	[InlineData(1, "StageController", "StageViewController")]
	[InlineData(-1, "StageControllerStage1Survival", "Stage1ViewControllerSurvival")]
	public void RetryAfterGameOverRestartsInPlaceAndMenuLeaves(int stage, string controller, string view)
	{
		var game = new Game().Menu();
		if (stage > 0) game.Story(stage);
		else game.Survival(-stage);
		game.WaitFor("Ball(Clone)");
		game.Do("tap Ball(Clone)", "wait 30");
		var panel = game.Find<dfPanel>("PanelGameOver");
		Assert.True(panel.IsVisible);

		Assert.DoesNotContain("scene:", game.Do("click " + controller + ".RetryGame"));
		Assert.False(panel.IsVisible);
		Assert.Equal("3 ", game.Text("LabelLife"));
		Assert.Equal("0 ", game.Text("LabelScore"));
		Assert.True(game.Find<dfLabel>("LabelMessage").IsVisible);
		Assert.NotNull(game.WaitFor("Ball(Clone)"));
		Assert.Contains("scene: MainMenu", game.Do("click " + view + ".OnButtonCLickMenu"));
	}

	// Job 19: clouds come moving left and are removed once out of the screen; the effect goes after 0.6 s.
	[Fact]
	public void CloudsCrossTheScreenAndEffectsFade()
	{
		var game = new Game().Menu().Story(1);
		game.User.life = 1000;
		var cloud = game.WaitFor("Cloud(Clone)");
		float x = cloud.transform.position.x;
		game.Do("wait 1");
		Assert.True(cloud.transform.position.x < x);
		game.Do("wait 25");
		Assert.True(cloud == null);

		game.WaitFor("Ball(Clone)");
		game.Do("tap Ball(Clone)");
		var effect = GameObject.Find("EffectBall(Clone)");
		Assert.Equal("Ball", effect.GetComponent<Renderer>().material.mainTexture.name);
		game.Do("wait 0.5");
		Assert.False(effect == null);
		game.Do("wait 0.2");
		Assert.True(effect == null);
	}

	// The bad ball costs a life (at one life the game ends, achievement 2 when signed in); the white ball gives one.
	[Fact]
	public void BadBallCostsALifeAndWhiteBallGivesOne()
	{
		var game = new Game().Menu().SignIn().Story(1);
		game.User.life = 1000;
		game.WaitFor("WhiteBall(Clone)");
		float life = game.User.life;
		game.Do("tap WhiteBall(Clone)");
		Assert.Equal(life + 1, game.User.life);

		game.WaitFor("BadBall(Clone)");
		game.User.life = 1;
		string output = game.Do("tap BadBall(Clone)", "wait 1.1");
		Assert.Equal("0 ", game.Text("LabelLife"));
		Assert.True(game.Find<dfPanel>("PanelGameOver").IsVisible);
		Assert.Contains("PlayGames: achievement YOUR_ACHIEVEMENT_ID_2 100\n", output);
		Assert.Contains("GA: StoryLose:", output);
		Assert.True(game.Saved.achievementBlock[1]);
	}

	// A tap on two overlapping colliders is ignored, and so is a tap after game over.
	[Fact]
	public void TapCountsOnlyOnASingleBallWhilePlaying()
	{
		var game = new Game().Menu().Story(1);
		var first = game.WaitFor("Ball(Clone)");
		game.Do("wait 0.4");
		var second = Engine.Objects.First(g => g.name.EndsWith("Ball(Clone)") && g != first);
		second.transform.position = first.transform.position;
		game.Do("tap Ball(Clone)");
		Assert.Equal("0 ", game.Text("LabelScore"));

		game.Do("wait 30");
		Assert.True(game.Find<dfPanel>("PanelGameOver").IsVisible);
		Assert.NotNull(GameObject.Find("Ball(Clone)"));
		game.Do("tap Ball(Clone)");
		Assert.Equal("0 ", game.Text("LabelScore"));
	}

	// Speed grows by 1 on Normal and 2 on Hard every 12 balls; the interval drops to 0.35 at 300 and 0.3 at 350.
	[Theory]
	[InlineData(false, 1)]
	[InlineData(true, 2)]
	public void SpeedGrowsEveryTwelveBallsByDifficulty(bool hard, int increment)
	{
		var game = new Game().Menu();
		game.User.difficultyHard = hard;
		game.User.difficultyNormal = !hard;
		game.Story(1);
		game.User.life = 1000;
		game.Do("wait 9.1");
		Assert.Equal(250 + increment + " V 0.4", game.Text("LabelSpeed"));

		var stage = game.Find<StageController>("StageController");
		stage.speedBall = 300 - increment;
		game.Do("wait 4.8");
		Assert.Equal("300 V 0.35", game.Text("LabelSpeed"));
		stage.speedBall = 350 - increment;
		game.Do("wait 4.2");
		Assert.Equal("350 V 0.3", game.Text("LabelSpeed"));
	}
}
