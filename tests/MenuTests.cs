using UnityEngine;
using Vellazo;
using Xunit;

public class MenuTests
{
	// Job 1: Loading for 3 s, then the menu with its music and banner; the user created and saved, then loaded at the next start.
	[Fact]
	public void StartLoadsForThreeSecondsThenShowsTheMenuWithMusicAndBanner()
	{
		var game = new Game();
		Assert.DoesNotContain("scene: MainMenu", game.Do("wait 2.9"));
		string output = game.Do("wait 0.2", "screen");
		Assert.Contains("scene: MainMenu\nAds: banner YOUR_GAME_BANNER_AD_UNIT_ID hidden\nAds: banner YOUR_MENU_BANNER_AD_UNIT_ID shown\n", output);
		Assert.Contains("  playing: Retired_Retro_Retard\n", output);
		Assert.Equal(0, game.Saved.ballsCapturedStory);

		game.User.ballsCapturedStory = 7;
		Persistence.SaveToDisk(game.User, "User");
		Assert.Equal(7, new Game(game.Cache).Menu().User.ballsCapturedStory);
	}

	// Job 2: after a sign-in, the next start signs in by itself and hides the Google Play button.
	[Fact]
	public void SignInIsKeptForTheNextStart()
	{
		var game = new Game().Menu().SignIn();
		Assert.True(game.Find<dfButton>("ButtonGooglePlay").IsVisible);

		var next = new Game(game.Cache).Menu();
		Assert.Contains("PlayGames: signed in", next.Log);
		Assert.True(next.Platform.IsAuthenticated());
		Assert.False(next.Find<dfButton>("ButtonGooglePlay").IsVisible);
	}

	// Job 3: 45 balls poured, then floor, wall and leg let go, held again after 0.5 s; achievement 1 once, saved.
	[Fact]
	public void MenuAnimationPoursFortyFiveBallsThenLetsThemGo()
	{
		var game = new Game().Menu().SignIn();
		var floor = GameObject.Find("Floor").rigidbody2D;
		var wall = GameObject.Find("WallLeft").rigidbody2D;
		var leg = GameObject.Find("LegLeft").rigidbody2D;
		game.Do("wait 8.8");
		Assert.True(floor.isKinematic);
		Assert.DoesNotContain("YOUR_ACHIEVEMENT_ID_1", game.Log);

		game.Do("wait 0.3");
		Assert.False(floor.isKinematic);
		Assert.False(wall.isKinematic);
		Assert.False(leg.isKinematic);
		Assert.Contains("PlayGames: achievement YOUR_ACHIEVEMENT_ID_1 100\n", game.Log);
		Assert.True(game.Saved.achievementBlock[0]);

		game.Do("wait 0.5");
		Assert.True(floor.isKinematic);
		Assert.True(leg.isKinematic);
		Assert.False(wall.isKinematic);

		game.Do("wait 3");
		Assert.DoesNotContain(Engine.Objects, g => g.name.StartsWith("BallMenu") && g.name.EndsWith("(Clone)"));
		Assert.Equal(2, game.Log.Split("YOUR_ACHIEVEMENT_ID_1").Length);
	}

	// Job 4: the sound button stops or starts the music, changes its sprite and is saved.
	[Fact]
	public void SoundToggleStopsAndStartsTheMusicAndIsSaved()
	{
		var game = new Game().Menu();
		Assert.DoesNotContain("playing: Retired_Retro_Retard", game.Do("click MainMenuController.SoundOnOff", "screen"));
		Assert.Equal("soundButtonsBackgroundDisable", game.Find<dfButton>("ButtonSound").BackgroundSprite);
		Assert.False(game.Saved.soundActive);

		var next = new Game(game.Cache).Menu();
		Assert.DoesNotContain("playing: Retired_Retro_Retard", next.Do("screen"));
		Assert.Contains("playing: Retired_Retro_Retard", next.Do("click MainMenuController.SoundOnOff", "screen"));
		Assert.Equal("soundButtonsBackgroundEnable", next.Find<dfButton>("ButtonSound").BackgroundSprite);
		Assert.True(next.Saved.soundActive);
	}

	// Job 5: the difficulty toggle shows once Hard is unlocked and switches the targets, saved.
	[Fact]
	public void DifficultyToggleShowsOnceHardIsUnlockedAndSwitchesTheTargets()
	{
		var game = new Game().Menu();
		Assert.Contains("  ButtonSound:", game.Do("screen"));
		Assert.DoesNotContain("ButtonDifficulty", game.Do("screen"));
		game.User.difficultyHardBlock = true;
		Persistence.SaveToDisk(game.User, "User");

		var next = new Game(game.Cache).Menu();
		Assert.Contains("  ButtonDifficulty: Normal\n", next.Do("screen"));
		next.Do("click MainMenuController.ChangeDifficulty");
		Assert.Equal("Hard", next.Find<dfButton>("ButtonDifficulty").Text);
		var saved = next.Saved;
		Assert.True(saved.difficultyHard);
		Assert.Equal(new[] { 500f, 1000f, 1450f }, new[] { saved.maxBallsCapturedStage1, saved.maxBallsCapturedStage2, saved.maxBallsCapturedStage3 });

		next.Do("click MainMenuController.ChangeDifficulty");
		Assert.Equal("Normal", next.Find<dfButton>("ButtonDifficulty").Text);
		saved = next.Saved;
		Assert.True(saved.difficultyNormal);
		Assert.Equal(new[] { 400f, 800f, 1150f }, new[] { saved.maxBallsCapturedStage1, saved.maxBallsCapturedStage2, saved.maxBallsCapturedStage3 });
	}

	// Job 6: the Google Play button sends its event, signs in and keeps it in PlayerPrefs.
	[Fact]
	public void GooglePlayButtonSignsInAndKeepsIt()
	{
		var game = new Game().Menu();
		Assert.Contains("GA: GooglePlay: ButtonGooglePlay\nPlayGames: signed in\n", game.Do("click MainMenuViewController.OnButtonClikGooglePlay"));
		Assert.Equal(2, PlayerPrefs.GetInt("Authenticate"));
	}

	// Jobs 7 and 8: when signed out, sign in first; then the event and the view.
	[Theory]
	[InlineData("OnButtonClikRanking", "GA: Ranking: RankingView\nPlayGames: leaderboard UI")]
	[InlineData("OnButtonClikAchievements", "GA: Achievements: AchievementsView\nPlayGames: achievements UI")]
	public void RankingAndAchievementsSignInFirstThenShowTheirView(string button, string shown)
	{
		var game = new Game().Menu();
		Assert.Contains("PlayGames: signed in\n" + shown, game.Do("click MainMenuViewController." + button));
		string again = game.Do("click MainMenuViewController." + button);
		Assert.DoesNotContain("signed in", again);
		Assert.Contains(shown, again);
	}

	// Job 9: Escape shows the exit panel, Continue hides it, Close quits.
	[Fact]
	public void ExitPanelContinuesOrQuits()
	{
		var game = new Game().Menu();
		var panel = game.Find<dfPanel>("PanelExit");
		game.Do("key Escape");
		Assert.True(panel.IsVisible);
		game.Do("click MainMenuViewController.OnButtonClikPanelExitContinue");
		Assert.False(panel.IsVisible);

		Assert.DoesNotContain("screen:", game.Do("key Escape", "click MainMenuViewController.OnButtonClikPanelExitClose", "screen"));
		Assert.True(Engine.Quit);
	}

	// Job 10: the credits scroll by 4 every 0.1 s until 590; a press stops them, the release starts them again; Menu and Escape go back.
	[Fact]
	public void CreditsScrollUntilTheEndAndGoBack()
	{
		var game = new Game().Menu();
		game.Do("click MainMenuViewController.OnButtonClikCredits", "wait 1.05");
		var list = game.Find<dfListbox>("ListboxCredits");
		Assert.Equal(4, list.ScrollPosition);
		game.Do("click CreditsController.OnButtonClikDown", "wait 2");
		Assert.Equal(4, list.ScrollPosition);
		game.Do("click CreditsController.OnButtonClikUp", "wait 0.9");
		Assert.Equal(4, list.ScrollPosition);
		game.Do("wait 0.15");
		Assert.Equal(8, list.ScrollPosition);
		game.Do("wait 20");
		Assert.Equal(592, list.ScrollPosition);

		Assert.Contains("scene: MainMenu", game.Do("key Escape"));
		Assert.Contains("scene: MainMenu", game.Do("wait 0.1", "click MainMenuViewController.OnButtonClikCredits", "wait 0.1", "click CreditsController.OnButtonClikMenu"));
	}
}
