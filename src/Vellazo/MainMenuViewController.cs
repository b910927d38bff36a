/*
 * Main menu: each button handler plays the click sound, then loads a scene, opens a Google Play
 * Games screen, or asks AppController to sign in. Start caches the sound controller and User from
 * AppController, so every handler relies on Start having run first. Escape opens an exit panel
 * whose two buttons either hide it or quit the application.
 */
using UnityEngine;
using GooglePlayGames;
using UnityEngine.SocialPlatforms;
/*
 * Este Controlador nos lleva a las demas escenas de la aplicacion
 */
namespace Vellazo {
	public class MainMenuViewController : MonoBehaviour {	
			
		
		private AppController appController;
		private SoundController soundController;
		private User user;
		private GameanalyticsController gameanalyticsController = new GameanalyticsController();
		
		public dfButton buttonGoolePlay;
		public dfPanel panelExit;
		
		void Start () {
			
			appController = AppController.GetInstance ();			
			soundController = appController.soundController;
			user = appController.user;
			
			// A stored "Authenticate" value of 2 hides the Google Play button; any other value
			// leaves it as set in the scene.
			if(PlayerPrefs.GetInt("Authenticate") == 2){
				buttonGoolePlay.IsVisible = false;
			}
			
		}		
		
		void Update () {					
			if (Input.GetKeyDown(KeyCode.Escape)) {
				
				soundController.PlaySoundButton();
				
				panelExit.IsVisible = true;
			}
		}

		public void OnButtonClikPlay(){
			soundController.PlaySoundButton();

			// If both flags are true, Normal wins because it is checked last; if neither is, an
			// empty difficulty string is sent.
			string difficulty = string.Empty;
			if(user.difficultyHard){difficulty = "Hard";}
			if(user.difficultyNormal){difficulty = "Normal";}
			gameanalyticsController.SendAnalytics ("Story", difficulty);

			Application.LoadLevel ("Stage1");
		}

		public void OnButtonClikSurvival(){
			soundController.PlaySoundButton();
			Application.LoadLevel ("Survival");
		}

		public void OnButtonClikRanking(){
			soundController.PlaySoundButton();
			
			// The cast requires Play Games to be the active social platform, or it throws
			// InvalidCastException. Signed-in players see the leaderboard; others go to
			// AppController's sign-in with this button's flag pair.
			if(((PlayGamesPlatform) Social.Active).IsAuthenticated()){
				gameanalyticsController.SendAnalytics ("Ranking", "RankingView");
				((PlayGamesPlatform) Social.Active).ShowLeaderboardUI ();
			}else{
				appController.AuthenticateGoogle(true, false);
			}
			
		}

		public void OnButtonClikAchievements(){
			soundController.PlaySoundButton();
			if(((PlayGamesPlatform) Social.Active).IsAuthenticated()){
				gameanalyticsController.SendAnalytics ("Achievements", "AchievementsView");
				((PlayGamesPlatform) Social.Active).ShowAchievementsUI ();
			}else{				
				// Same pattern as ranking, with the other flag pair passed to sign-in.
				appController.AuthenticateGoogle(false, true);
			}
		}

		public void OnButtonClikCredits(){
			soundController.PlaySoundButton();
			Application.LoadLevel ("Credits");
		}

		public void OnButtonClikGooglePlay(){
			soundController.PlaySoundButton();
			gameanalyticsController.SendAnalytics ("GooglePlay", "ButtonGooglePlay");
			// Sign-in starts only when not already authenticated; the analytics event is sent
			// either way.
			if(!((PlayGamesPlatform) Social.Active).IsAuthenticated()){
				appController.AuthenticateGoogle(false, false);
			}
		}
		
		public void OnButtonClikPanelExitContinue(){
			soundController.PlaySoundButton();
			panelExit.IsVisible = false;
		}
		
		public void OnButtonClikPanelExitClose(){
			soundController.PlaySoundButton();
			
			Application.Quit();
		}
		
	}
}
