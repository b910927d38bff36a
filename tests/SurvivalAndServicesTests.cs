/*
 * Drives a scripted `Game` harness through the menu, optional sign-in and story or survival
 * stages, then checks its `Log`, saved data, `User` counters and `Platform` leaderboards and
 * achievements. Each test first calls `Menu()`, then optionally `SignIn()`, then `Story` or
 * `Survival` to enter a stage. `Do` runs taps, clicks and waits in order and returns the log text
 * they produce. Assertions cover survival best scores, achievement thresholds, which banner each
 * scene shows, and interstitial loading.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class SurvivalAndServicesTests
{
	/// <summary>
	/// Picks the saved survival best for stages 1 to 4: stage 3 gives index 2, which is
	/// maxBallsCapturedSurvivalStage3. Any other stage throws IndexOutOfRangeException.
	/// </summary>
	static float Best(Game game, int stage)
	{
		var saved = game.Saved;
		return new[] { saved.maxBallsCapturedSurvivalStage1, saved.maxBallsCapturedSurvivalStage2, saved.maxBallsCapturedSurvivalStage3, saved.maxBallsCapturedSurvivalStage4 }[stage - 1];
	}

	// Job 16: each survival stage from the survival menu; at game over its best score saved and sent, analytics, interstitial.
	[Theory]
	[InlineData(1, "LEADERBOARD_ID")]
	[InlineData(2, "YOUR_LEADERBOARD_ID")]
	[InlineData(3, "YOUR_LEADERBOARD_ID")]
	[InlineData(4, "YOUR_LEADERBOARD_ID")]
	public void SurvivalStageSavesAndSendsItsBestScoreAtGameOver(int stage, string board)
	{
		// Signing in before entering the stage is what lets the game-over score reach the
		// leaderboard.
		var game = new Game().Menu().SignIn().Survival(stage);
		Assert.Contains("scene: Survival\n", game.Log);
		Assert.Contains("scene: Stage" + stage + "Survival\n", game.Log);
		game.WaitFor("Ball(Clone)");
		// One tap captures one ball, and the 30 s wait runs out the round, so the lose event
		// reports 1 ball.
		string output = game.Do("tap Ball(Clone)", "wait 30");
		Assert.Contains("GA: SurvivalStageLose" + stage + ": Balls Capture 1 Stage" + stage + "\n", output);
		Assert.Contains("Ads: interstitial YOUR_INTERSTITIAL_AD_UNIT_ID shown\n", output);
		Assert.Equal(1, Best(game, stage));
		// Stage 1 posts to a different board id than stages 2 to 4, as the inline data shows.
		Assert.Equal(1, game.Platform.Leaderboards[board]);

		// After a retry, a single tap leaves the progress bar at 1, not 2, so the score restarts
		// with each round.
		game.Do("click StageControllerStage" + stage + "Survival.RetryGame");
		game.WaitFor("Ball(Clone)");
		game.Do("tap Ball(Clone)");
		Assert.Equal(1, game.Find<dfProgressBar>("ProgressBarScore").Value);
	}

	// A survival best score is kept only when beaten, and sent only when signed in.
	[Fact]
	public void SurvivalBestIsKeptOnlyWhenBeatenAndSentOnlyWhenSignedIn()
	{
		// Not signed in, so the score is saved locally but never posted.
		var game = new Game().Menu().Survival(2);
		game.WaitFor("Ball(Clone)");
		game.Do("tap Ball(Clone)", "wait 30");
		Assert.Equal(1, Best(game, 2));
		// A retry with no tap scores 0, which does not beat 1, so the saved best stays at 1.
		game.Do("click StageControllerStage2Survival.RetryGame", "wait 30");
		Assert.Equal(1, Best(game, 2));
		Assert.DoesNotContain("PlayGames: score", game.Log);

		game.Do("click Stage2ViewControllerSurvival.OnButtonCLickMenu", "wait 0.1");
		game.SignIn().Survival(2);
		game.WaitFor("Ball(Clone)");
		// Now signed in, but a score of 1 only ties the best, so nothing is posted.
		game.Do("tap Ball(Clone)", "wait 30");
		Assert.DoesNotContain("PlayGames: score", game.Log);
		game.Do("click StageControllerStage2Survival.RetryGame");
		game.WaitFor("Ball(Clone)");
		game.Do("tap Ball(Clone)");
		game.WaitFor("Ball(Clone)");
		// Two taps score 2, which beats 1, so it is both posted and saved.
		Assert.Contains("PlayGames: score YOUR_LEADERBOARD_ID 2\n", game.Do("tap Ball(Clone)", "wait 30"));
		Assert.Equal(2, Best(game, 2));
	}

	// Job 17: achievements for story balls 5000 (3) and 10000 (5), survival balls 5000 (4) and 50000 (7).
	[Fact]
	public void AchievementsForTheBallTotals()
	{
		var game = new Game().Menu().SignIn().Story(1);
		foreach (int total in new[] { 4999, 9999 })
		{
			// Each total is set one below a threshold, so one tap crosses it, for example 4999 + 1
			// = 5000.
			game.User.ballsCapturedStory = total;
			game.WaitFor("Ball(Clone)");
			game.Do("tap Ball(Clone)");
		}
		game.Do("click StageViewController.OnButtonCLickMenu", "wait 0.1");
		game.Survival(3);
		foreach (int total in new[] { 4999, 49999 })
		{
			game.User.ballsCapturedSurvival = total;
			game.WaitFor("Ball(Clone)");
			game.Do("tap Ball(Clone)");
		}
		// Key order matches report order: story achievements first, then survival.
		Assert.Equal(new[] { "YOUR_ACHIEVEMENT_ID_3", "YOUR_ACHIEVEMENT_ID_5", "YOUR_ACHIEVEMENT_ID_4", "YOUR_ACHIEVEMENT_ID_7" }, game.Platform.Achievements.Keys);
		var saved = game.Saved.achievementBlock;
		// Block indices are one below the achievement number, for example achievement 3 is index
		// 2.
		Assert.True(saved[2] && saved[4] && saved[3] && saved[6]);
	}

	// Each achievement is reported once, and only when signed in.
	[Fact]
	public void AchievementIsReportedOnceAndOnlyWhenSignedIn()
	{
		var game = new Game().Menu().Story(1);
		game.User.ballsCapturedStory = 4999;
		game.WaitFor("Ball(Clone)");
		game.Do("tap Ball(Clone)");
		// Crossing the threshold while signed out leaves the flag unset, so the report can still
		// happen after sign-in.
		Assert.False(game.User.achievementBlock[2]);
		Assert.DoesNotContain("PlayGames: achievement", game.Log);

		game.Do("click StageViewController.OnButtonCLickMenu", "wait 0.1");
		game.SignIn().Story(1);
		for (int tap = 0; tap < 2; tap++)
		{
			game.WaitFor("Ball(Clone)");
			game.Do("tap Ball(Clone)");
		}
		// Two more captures while signed in produce exactly one report.
		Assert.Single(game.Log.Split('\n'), line => line.StartsWith("PlayGames: achievement"));
		Assert.Equal(100, game.Platform.Achievements["YOUR_ACHIEVEMENT_ID_3"]);
	}

	// Job 18: the menu banner on MainMenu and Survival, the game banner in the stages, none on Credits.
	[Fact]
	public void BannerShownForEachScene()
	{
		var game = new Game().Menu();
		// Entering a scene hides the other banner before showing its own.
		Assert.Contains("scene: MainMenu\nAds: banner YOUR_GAME_BANNER_AD_UNIT_ID hidden\nAds: banner YOUR_MENU_BANNER_AD_UNIT_ID shown\n", game.Log);
		Assert.EndsWith("scene: Credits\nAds: banner YOUR_MENU_BANNER_AD_UNIT_ID hidden\nAds: banner YOUR_GAME_BANNER_AD_UNIT_ID hidden\n",
			game.Do("click MainMenuViewController.OnButtonClikCredits", "wait 0.1"));
		Assert.EndsWith("scene: MainMenu\nAds: banner YOUR_GAME_BANNER_AD_UNIT_ID hidden\nAds: banner YOUR_MENU_BANNER_AD_UNIT_ID shown\n",
			game.Do("click CreditsController.OnButtonClikMenu", "wait 0.1"));
		// The Survival menu keeps the menu banner, and a survival stage swaps to the game banner.
		string output = game.Do("click MainMenuViewController.OnButtonClikSurvival", "wait 0.1", "click SurvivalViewController.OnButtonClikStage4", "wait 0.1");
		Assert.Contains("scene: Survival\nAds: banner YOUR_GAME_BANNER_AD_UNIT_ID hidden\nAds: banner YOUR_MENU_BANNER_AD_UNIT_ID shown\n", output);
		Assert.EndsWith("scene: Stage4Survival\nAds: banner YOUR_MENU_BANNER_AD_UNIT_ID hidden\nAds: banner YOUR_GAME_BANNER_AD_UNIT_ID shown\n", output);
	}

	// The interstitial is shown only when loaded, and reloaded every 60 s once shown.
	[Fact]
	public void InterstitialShowsOnlyWhenLoadedAndIsReloaded()
	{
		var game = new Game().Menu().Survival(1);
		Assert.Contains("interstitial YOUR_INTERSTITIAL_AD_UNIT_ID shown", game.Do("wait 30"));
		// Only 20 s after the first show, no new interstitial has loaded yet, so game over shows
		// none.
		Assert.DoesNotContain("interstitial", game.Do("click StageControllerStage1Survival.RetryGame", "wait 20"));
		Assert.Contains("PanelGameOver", game.Do("screen"));
		// This brings the waiting to 60 s in total (30 + 20 + 10), and at that point the
		// interstitial reloads.
		Assert.Contains("interstitial YOUR_INTERSTITIAL_AD_UNIT_ID loaded", game.Do("wait 10"));
		Assert.Contains("interstitial YOUR_INTERSTITIAL_AD_UNIT_ID shown", game.Do("click StageControllerStage1Survival.RetryGame", "wait 30"));

		// Started in a scene without the "BannerGame" label, the ads are set up all the same, the reload timer too.
		Engine.Reset(game.Cache);
		AppController.GetInstance().publicityController.ShowInterstitial();
		Assert.Contains("interstitial YOUR_INTERSTITIAL_AD_UNIT_ID loaded", game.Do("wait 60.1"));
	}
}
