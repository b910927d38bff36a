/*
 * Runs the survival version of stage one, with the same tap, spawn and trigger-exit flow as the
 * story stage, but spawning never stops at a capture target and the round ends only when lives
 * reach zero. Captures feed ballsCapturedSurvival for achievements. A new best in
 * maxBallsCapturedSurvivalStage1 is saved and, when the player is signed in, posted to a
 * leaderboard. The speed step is never set from the difficulty here, so it keeps its field or
 * inspector value.
 */
using UnityEngine;
using System.Collections.Generic;
using GooglePlayGames;
using UnityEngine.SocialPlatforms;


namespace Vellazo 
{
	public class StageControllerStage1Survival : MonoBehaviour 
	{
		public GameObject[] balls;
		public GameObject[] Clouds;
		public GameObject[] positionInitialBalls;
		public GameObject[] positionInitialClouds;
		public GameObject ballsWhite;

		//velocity
		public float velocityBallIncrement = 1;
		/// <summary>
		/// Both the force on each new ball and the value the spawn-interval thresholds compare
		/// against.
		/// </summary>
		public float speedBall = 250;
		public float speedCloud = 45;
		private float timeBall = 0.4f;
		private float timeCloud = 7;

		//ui
		public dfLabel label;
		public dfButton buttonPause;
		public dfLabel labelPause;
		public GameObject EffectBall;

		private List<GameObject> ballsList = new List<GameObject>();
		private List<GameObject> cloudList = new List<GameObject>();
		/// <summary>
		/// Bag of unused spawn-point indices, drained at random and refilled when empty, so each
		/// point is used once before any repeats.
		/// </summary>
		private List<int> positionInitialBallsAux = new List<int>();
		private List<int> positionInitialCloudsAux = new List<int>();

		private AppController appController;
		private User user;
		private SoundController soundController;
		private Stage1ViewControllerSurvival stageViewController;
		private PublicityController publicityController;
		/// <summary>
		/// Also set while paused, so taps are ignored both after a loss and during a pause.
		/// </summary>
		private bool gameOver;
		private int count;
		private int countTime;
		private Texture textureBall;

		/// <summary>
		/// One-shot flags so that each interval change restarts the spawn timer once per round.
		/// </summary>
		private bool instantiateBall = true;
		private bool instantiateBall2 = true;

		private GameanalyticsController gameanalyticsController = new GameanalyticsController();

		/// <summary>
		/// White-ball cooldown, closed on spawn and reopened 50 seconds later by EnableBallWhite.
		/// </summary>
		private bool enableBallWhite = true;

		void Start()
		{
			appController = AppController.GetInstance();
			if(appController != null)
			{
				user = appController.user;
				soundController = appController.soundController;
				publicityController = appController.publicityController;
				// Lives and captures are shared on the user object, so each round resets them.
				user.life = 3;
				user.ballsCaptured = 0;
			}
			GameObject go = GameObject.Find("StageViewController");

			if(go != null)
			{
				// The view is found by object name, so the scene's view object must be called
				// StageViewController and carry this component.
				stageViewController = go.GetComponent<Stage1ViewControllerSurvival>();
				stageViewController.UpdateLife();
				stageViewController.UpdateScore(textureBall);
			}

			EffectBall.gameObject.GetComponent<ParticleSystem>().renderer.material.shader = Shader.Find("Mobile/Particles/Alpha Blended");
			transform.position = Camera.main.ViewportToWorldPoint(new Vector3 (1.0f, 0.5f, 10));
			ListRandomBalls();
			ListRandomClouds();
			// Spawning starts four seconds later, after the start message.
			Invoke ("PlayGame", 4);
		}

		void PlayGame()
		{
			stageViewController.isVisibleMessage(false, null);
			InvokeRepeating("CreatorBalls", timeBall, timeBall);
			InvokeRepeating("CreatorClouds", timeCloud, timeCloud);
		}
    
		void Update()
		{
			if(Input.GetMouseButtonDown(0) && !gameOver)
			{
				RaycastHit2D[] hits = Physics2D.RaycastAll (Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
				
				// A tap over overlapping colliders does nothing, so one tap never captures two
				// balls.
				if (hits.Length > 1) 
				{
					return;
				}
				
				foreach(RaycastHit2D hit in hits)
				{
					if(hit.collider != null && hit.collider.gameObject.layer == 8)
					{
						// The flag is set and saved before unlocking, so each user attempts this
						// unlock only once.
						if(hit.collider.gameObject.tag == "1" && !user.achievementBlock[1] && ((PlayGamesPlatform)Social.Active).IsAuthenticated())
						{
							user.achievementBlock[1] = true;
							Persistence.SaveToDisk(user, "User");
							appController.achievementsController.UnlockLogro2();
						}

						// The texture is read before Destroy, because the score display and the
						// particle burst both use it.
						textureBall = hit.collider.gameObject.GetComponent<SpriteRenderer>().sprite.texture;
						if(hit.collider.gameObject.tag == "2")
						{
							// Adds a life, then the capture branch below also scores this ball.
							user.life++;
							stageViewController.UpdateLife();
						}
						if(hit.collider.gameObject.tag == "1")
						{
							soundController.PlaySoundErrorBall();
							// Costs a life but still scores; reaching zero lives ends the round.
							user.life--;
							user.ballsCaptured++;
							user.ballsCapturedSurvival++;
							stageViewController.UpdateLife();
							stageViewController.UpdateScore(textureBall);
							// Removed from ballsList before a possible GameOver, so the sleep loop
							// there skips it.
							ballsList.Remove(hit.collider.gameObject);
							CreateEffectBalls(hit.collider.gameObject);
							Destroy(hit.collider.gameObject);
							if(user.life <= 0)
							{
								user.life = 0;
								GameOver();
							}
						}
						else
						{
							if(hit.collider.gameObject.tag == "2")
							{
								soundController.PlaySoundWhiteBall();
							}
							else
							{
								soundController.PlaySoundBalls();
							}
							user.ballsCaptured++;
							stageViewController.UpdateScore(textureBall);
							ballsList.Remove(hit.collider.gameObject);
							CreateEffectBalls(hit.collider.gameObject);
							Destroy(hit.collider.gameObject);
							user.ballsCapturedSurvival++;
						}

						// Lifetime survival captures unlock achievements at 5000 and 50000, each
						// once per user.
						if(user.ballsCapturedSurvival >= 5000 && !user.achievementBlock[3] && ((PlayGamesPlatform)Social.Active).IsAuthenticated()){
							user.achievementBlock[3] = true;
							Persistence.SaveToDisk(user, "User");
							appController.achievementsController.UnlockLogro4();
						}
						
						if(user.ballsCapturedSurvival >= 50000 && !user.achievementBlock[6] && ((PlayGamesPlatform)Social.Active).IsAuthenticated()){
							user.achievementBlock[6] = true;
							Persistence.SaveToDisk(user, "User");
							appController.achievementsController.UnlockLogro7();
						}
					}
				}
			}
		}

		void CreateEffectBalls(GameObject ball)
		{
			GameObject g = (GameObject)Instantiate(EffectBall, new Vector3(ball.transform.position.x, ball.transform.position.y, -8), Quaternion.identity);
			g.gameObject.GetComponent<ParticleSystem>().renderer.material.shader = Shader.Find("Mobile/Particles/Alpha Blended");
			g.gameObject.GetComponent<ParticleSystem>().renderer.material.mainTexture = textureBall;
		}

		/// <summary>
		/// There is no capture cap here, so balls keep spawning until GameOver cancels the timer.
		/// </summary>
		void CreatorBalls()
		{
			// Speed steps once per twelve calls; at a step of 1, going from 250 to 300 takes 50
			// steps, or 600 calls, about 240 s at 0.4 s.
			if(count == 12)
			{
				speedBall += velocityBallIncrement;
				count = 0;
			}
			count++;
			if(speedBall >= 300 && instantiateBall)
			{
				instantiateBall = false;
				timeBall = 0.35f;
				CancelInvoke("CreatorBalls");
				InvokeRepeating("CreatorBalls", timeBall, timeBall);
			}

			if(speedBall >= 350 && instantiateBall2)
			{
				instantiateBall2 = false;
				timeBall = 0.30f;
				CancelInvoke("CreatorBalls");
				InvokeRepeating("CreatorBalls", timeBall, timeBall);
			}
			label.Text = speedBall.ToString() + " V " + timeBall.ToString();

			int ballAux = Random.Range(0, balls.Length);

			// Index 9 gets one redraw, which lowers its chance but does not exclude it.
			if(ballAux == 9)
			{
				ballAux = Random.Range(0, balls.Length);
			}
			int posicionInicial = Random.Range(0, positionInitialBallsAux.Count);
			GameObject g = null;

			// ran is 0 to 150, so a white ball has a 1 in 151 chance per spawn while the cooldown
			// is open.
			int ran = Random.Range(0,151);

			if(ran == 100 && enableBallWhite){
				enableBallWhite = false;
				Invoke("EnableBallWhite", 50);
				g = (GameObject)Instantiate(ballsWhite, positionInitialBalls[positionInitialBallsAux[posicionInicial]].transform.position, Quaternion.identity);
			}
			else{
				g = (GameObject)Instantiate(balls[ballAux], positionInitialBalls[positionInitialBallsAux[posicionInicial]].transform.position, Quaternion.identity);
			}
			
			// The index is removed only after it has been used to place the ball.
			positionInitialBallsAux.RemoveAt(posicionInicial);
			if(positionInitialBallsAux.Count == 0)
			{
				ListRandomBalls();
			}
			if(g != null)
			{
				ballsList.Add(g);
				// Later balls launch harder because the force follows the current speedBall.
				g.rigidbody2D.AddForce (Vector2.right * speedBall);
				g.rigidbody2D.AddTorque(20);
			}

		}

		void EnableBallWhite(){
			enableBallWhite = true;
		}
		
		void CreatorClouds()
		{
			int posicionInicial = Random.Range(0, positionInitialCloudsAux.Count);
			GameObject g = (GameObject)Instantiate(Clouds[Random.Range(0, Clouds.Length)], positionInitialClouds[positionInitialCloudsAux[posicionInicial]].transform.position, Quaternion.identity);
			positionInitialCloudsAux.RemoveAt(posicionInicial);
			if(positionInitialCloudsAux.Count == 0)
			{
				ListRandomClouds();
			}
			if(g != null)
			{
				cloudList.Add(g);
				g.rigidbody2D.AddForce (-Vector2.right * speedCloud);
			}
		}

		/// <summary>
		/// Appends, so it is called only on an empty bag.
		/// </summary>
		void ListRandomBalls()
		{
			for(int i = 0; i< positionInitialBalls.Length ; i++)
			{
				positionInitialBallsAux.Add(i);
			}
		}

		void ListRandomClouds()
		{
			for(int i = 0; i< positionInitialClouds.Length ; i++)
			{
				positionInitialCloudsAux.Add(i);
			}
		}

		void GameOver()
		{
			gameanalyticsController.SendAnalytics("SurvivalStageLose1", "Balls Capture " + user.ballsCaptured + " Stage1");
			publicityController.ShowInterstitial();

			CancelInvoke("CreatorBalls");
			CancelInvoke("CreatorClouds");
			gameOver = true;
			// The leaderboard is updated only when this round beats the stored best, and the best
			// is saved either way.
			if(user.ballsCaptured > user.maxBallsCapturedSurvivalStage1)
			{
				user.maxBallsCapturedSurvivalStage1 = user.ballsCaptured;
				SendCaptureBalls();
			}
			Persistence.SaveToDisk(user, "User");
			foreach (GameObject g in ballsList) 
			{
				// Freezes the remaining balls; the game-over panel follows one second later.
				g.rigidbody2D.Sleep();
			}
			Invoke("activePanel", 1);
		}

		private void SendCaptureBalls()
		{
			// Reports only when signed in, casting Social.Active to the Play Games platform.
			if(((GooglePlayGames.PlayGamesPlatform)Social.Active).IsAuthenticated ())
			{
				int points = (int)user.maxBallsCapturedSurvivalStage1;

				// The callback ignores the result, so a failed report is not retried.
				Social.ReportScore(points, "LEADERBOARD_ID", (bool success) => {
				});
			}
		}

		private void activePanel()
		{
			stageViewController.isVisiblePanelGameOver(true);
		}

		public void PauseGame()
		{
			// Pausing is refused at zero lives, so it cannot clear gameOver after a loss.
			if(user.life > 0)
			{
				soundController.PlaySoundButton();
				if(Time.timeScale != 0)
				{
					// A timeScale of 0 also stops physics and the spawn Invoke timers until it is
					// restored.
					Time.timeScale = 0;
					buttonPause.GetComponent<dfInteractiveBase>().BackgroundSprite = "buttons_Play";
					labelPause.IsVisible = true;
					gameOver = true;
				}
				else
				{
					Time.timeScale = 1;
					buttonPause.GetComponent<dfInteractiveBase>().BackgroundSprite = "buttons_Pause";
					labelPause.IsVisible = false;
					gameOver = false;
				}
			}
		}

		/// <summary>
		/// Resets the round in place; velocityBallIncrement, count and the spawn bags carry over,
		/// and PlayGame restarts spawning after four seconds.
		/// </summary>
		public void RetryGame()
		{
			soundController.PlaySoundButton();
			foreach(GameObject g in ballsList)
			{
				Destroy(g.gameObject);
			}
			ballsList.Clear();
			foreach(GameObject g in cloudList)
			{
				Destroy(g.gameObject);
			}
			cloudList.Clear();
			gameOver = false;
			stageViewController.isVisiblePanelGameOver(false);
			timeBall = 0.4f;
			speedBall = 250;
			user.life = 3;
			user.ballsCaptured = 0;
			instantiateBall = true;
			instantiateBall2 = true;
			stageViewController.UpdateLife();
			stageViewController.UpdateScore(textureBall);
			stageViewController.isVisibleMessage(true,  null);
			Invoke ("PlayGame", 4);
		}

		void OnTriggerExit2D(Collider2D other)
		{
			// An ordinary layer 8 ball leaving the trigger costs a life, while tag "1" and "2"
			// balls are removed without penalty.
			if(other.gameObject.layer == 8 && other.gameObject.tag != "1" && other.gameObject.tag != "2")
			{
				soundController.PlaySoundErrorBall();
				user.life--;
				stageViewController.UpdateLife();
				ballsList.Remove(other.gameObject);
				Destroy(other.gameObject);
				if(user.life <= 0)
				{
					user.life = 0;
					GameOver();
				}
			}
			else if(other.gameObject.layer == 8)
			{
				ballsList.Remove(other.gameObject);
				Destroy(other.gameObject);
			}
		}
	}
}
