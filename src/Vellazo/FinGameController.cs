/*
 * Runs the end-of-game scene. It may unlock hard difficulty, sends a CompleteGame event tagged
 * with the current difficulty, and then spawns 55 random balls every 0.2 seconds.
 */
using UnityEngine;
using GooglePlayGames;
using UnityEngine.SocialPlatforms;

namespace Vellazo
{
	public class FinGameController : MonoBehaviour 
	{
		public dfLabel labelMessage;
		public GameObject[] ballsMenu;
		public GameObject[] positionBallMenu;

		//Controllers
		private AppController appController;
		private User user;

		//Balls Menu
		private int count = 0;
		private int instantiateBall = 0;

		//Gameanalytics
		private GameanalyticsController gameanalyticsController = new GameanalyticsController();

		void Start()
		{
			appController = AppController.GetInstance();
			user = appController.user;

			// Runs once: after finishing on Normal while signed in. The achievementBlock flag,
			// saved to disk, stops this on later completions.
			if(user.difficultyNormal == true && user.achievementBlock[5] == false && ((PlayGamesPlatform)Social.Active).IsAuthenticated() == true)
			{
				user.achievementBlock[5] = true;

				labelMessage.IsVisible = true;
				labelMessage.Text = "Hard difficulty unlocked";

				user.difficultyHardBlock = true;
				Persistence.SaveToDisk(user, "User");

				appController.achievementsController.UnlockLogro6();
			}

			//Gameanalytics
			string valueGameanalytics = string.Empty;
			if(user.difficultyHard == true)
			{
				valueGameanalytics = "Hard";
			}

			// Normal is checked last, so it wins if both flags are set. With neither flag set, an
			// empty value is sent.
			if(user.difficultyNormal == true)
			{
				valueGameanalytics = "Normal";
			}
			gameanalyticsController.SendAnalytics("CompleteGame",valueGameanalytics);

			InvokeRepeating("CreateBallsMenu",0.2f,0.2f);
		}

		private void CreateBallsMenu()
		{
			Instantiate(ballsMenu[Random.Range(0,ballsMenu.Length)],positionBallMenu[instantiateBall].transform.position,Quaternion.identity);

			count++;
			// The index toggles 0, 1, 0, 1, so only the first two spawn points are used.
			if(instantiateBall == 1)
			{
				instantiateBall = 0;
			}
			else
			{
				instantiateBall++;
			}

			if(count >= 55)
			{
			   	CancelInvoke("CreateBallsMenu");
			}
		}
	}
}
