/*
 * Reports each of eight fixed achievements as fully complete on the active social platform, one
 * method per achievement. Each method first checks that the player is signed in through Google
 * Play Games and does nothing otherwise. The menu and end-game scripts set the matching
 * User.achievementBlock entry and save it before calling, so each achievement is reported once.
 */
using UnityEngine;
using GooglePlayGames;
using UnityEngine.SocialPlatforms;

namespace Vellazo
{
	public class AchievementsController : MonoBehaviour 
	{
		public void UnlockLogro1()
		{
			if(((PlayGamesPlatform)Social.Active).IsAuthenticated() == true)
			{
				// A progress of 100.0 marks the achievement as unlocked. The callback discards the
				// result.
				Social.ReportProgress("YOUR_ACHIEVEMENT_ID_1",100.0,(bool success)=>{});
			}
		}

		public void UnlockLogro2()
		{
			if(((PlayGamesPlatform)Social.Active).IsAuthenticated() == true)
			{
				Social.ReportProgress("YOUR_ACHIEVEMENT_ID_2",100.0,(bool success)=>{});
			}
		}

		public void UnlockLogro3()
		{
			if(((PlayGamesPlatform)Social.Active).IsAuthenticated() == true)
			{
				Social.ReportProgress("YOUR_ACHIEVEMENT_ID_3",100.0,(bool success)=>{});
			}
		}

		public void UnlockLogro4()
		{
			if(((PlayGamesPlatform)Social.Active).IsAuthenticated() == true)
			{
				Social.ReportProgress("YOUR_ACHIEVEMENT_ID_4",100.0,(bool success)=>{});
			}
		}

		public void UnlockLogro5()
		{
			if(((PlayGamesPlatform)Social.Active).IsAuthenticated() == true)
			{
				Social.ReportProgress("YOUR_ACHIEVEMENT_ID_5",100.0,(bool success)=>{});
			}
		}

		public void UnlockLogro6()
		{
			if(((PlayGamesPlatform)Social.Active).IsAuthenticated() == true)
			{
				Social.ReportProgress("YOUR_ACHIEVEMENT_ID_6",100.0,(bool success)=>{});
			}
		}

		public void UnlockLogro7()
		{
			if(((PlayGamesPlatform)Social.Active).IsAuthenticated() == true)
			{
				Social.ReportProgress("YOUR_ACHIEVEMENT_ID_7",100.0,(bool success)=>{});
			}
		}

		public void UnlockLogro8()
		{
			if(((PlayGamesPlatform)Social.Active).IsAuthenticated() == true)
			{
				Social.ReportProgress("YOUR_ACHIEVEMENT_ID_8",100.0,(bool success)=>{});
			}
		}
	}
}
