// Stand-in for Google Play Games' PlayGamesPlatform (a sign-in service, not rebuilt): sign-in always succeeds,
// and what the game reports is kept here (the best score of each leaderboard) and printed instead of sent.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesPlatform : ISocialPlatform, ILocalUser
	{
		bool authenticated;

		public Dictionary<string, double> Achievements { get; } = new Dictionary<string, double>();
		public Dictionary<string, long> Leaderboards { get; } = new Dictionary<string, long>();
		public ILocalUser localUser => this;

		// Makes the platform Social.Active, once.
		public static void Activate()
		{
			if (!(Social.Active is PlayGamesPlatform)) Social.Active = new PlayGamesPlatform();
		}

		public void Authenticate(Action<bool> callback)
		{
			authenticated = true;
			Console.WriteLine("PlayGames: signed in");
			callback(true);
		}

		public bool IsAuthenticated() => authenticated;

		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			if (authenticated)
			{
				Achievements[achievementID] = progress;
				Console.WriteLine("PlayGames: achievement " + achievementID + " " + progress);
			}
			callback(authenticated);
		}

		public void ReportScore(long score, string board, Action<bool> callback)
		{
			if (authenticated)
			{
				Leaderboards[board] = Math.Max(score, Leaderboards.GetValueOrDefault(board));
				Console.WriteLine("PlayGames: score " + board + " " + score);
			}
			callback(authenticated);
		}

		public void ShowAchievementsUI()
		{
			Console.WriteLine("PlayGames: achievements UI [" + string.Join(", ", Achievements.Keys) + "]");
		}

		public void ShowLeaderboardUI()
		{
			var boards = new List<string>();
			foreach (var kv in Leaderboards) boards.Add(kv.Key + " " + kv.Value);
			Console.WriteLine("PlayGames: leaderboard UI [" + string.Join(", ", boards) + "]");
		}
	}
}
