/*
 * Runs the survival round of stage 3, which has no capture target and lasts until lives run out.
 * Start resets lives to 3 and captures to 0; four seconds later PlayGame starts repeating timers
 * that spawn balls at shuffled start points and clouds on a slower cycle. Clicks in Update score
 * captures and change lives in the shared User object, shown through Stage3ViewControllerSurvival,
 * and balls that leave this object's trigger can cost lives. GameOver stops the timers, keeps the
 * best capture count and reports it to a Play Games leaderboard. RetryGame resets the round in
 * place instead of reloading the scene.
 */
using System.Collections.Generic;
using UnityEngine;
using GooglePlayGames;

namespace Vellazo{
	public class StageControllerStage3Survival : MonoBehaviour {
		
		/// <summary>
		/// Normal ball prefabs; CreatorBalls picks one at random for each spawn.
		/// </summary>
		public GameObject[] balls;
		public GameObject[] Clouds;
		public GameObject[] positionInitialBalls;
		public GameObject[] positionInitialClouds;
		public GameObject ballsWhite;
		public GameObject cloudInitialPosition;
		public GameObject cloudInitial;
		public dfLabel label;
		public dfButton buttonPause;
		public dfLabel labelPause;
		public GameObject EffectBall;
		
		/// <summary>
		/// Added to speedBall every 12 spawns; nothing here sets it from difficulty, so the
		/// inspector value applies.
		/// </summary>
		public float velocityBallIncrement = 1;
		public float speedBall = 250f;
		public float speedCloud = 45f;
		/// <summary>
		/// Seconds between CreatorBalls calls; drops to 0.35 and then 0.3 as speedBall reaches 300
		/// and 350, and RetryGame restores 0.4.
		/// </summary>
		private float timeBall = 0.4f;
		private float timeCloud = 15f;
		private AppController appController;
		private User user;
		private SoundController soundController;
		private Stage3ViewControllerSurvival stageViewController;
		private PublicityController publicityController;
		/// <summary>
		/// Balls and clouds that are still tracked, all destroyed by RetryGame; a ball also leaves
		/// its list when it is clicked or leaves the trigger.
		/// </summary>
		private List<GameObject> ballsList = new List<GameObject>();
		private List<GameObject> cloudList = new List<GameObject>();
		/// <summary>
		/// Pools of unused start-point indices; each spawn draws and removes one, and a pool is
		/// refilled only when empty, so every point is used before any repeats.
		/// </summary>
		private List<int> positionInitialBallsAux = new List<int>();
		private List<int> positionInitialCloudsAux = new List<int>();
		/// <summary>
		/// Blocks clicks in Update; set by GameOver and by pausing, cleared by RetryGame and
		/// unpausing.
		/// </summary>
		private bool gameOver;
		/// <summary>
		/// Spawns since the last speed increase.
		/// </summary>
		private int count;
		/// <summary>
		/// Texture of the last clicked ball, used for the score display and the burst effect; null
		/// before the first click.
		/// </summary>
		private Texture textureBall;
		
		/// <summary>
		/// Make each interval step in CreatorBalls happen once per round; RetryGame sets them back
		/// to true.
		/// </summary>
		private bool instantiateBall = true;
		private bool instantiateBall2 = true;
		
		private int countTime;
		private GameanalyticsController gameanalyticsController = new GameanalyticsController();
		/// <summary>
		/// False for 50 seconds after a white ball spawns.
		/// </summary>
		bool enableBallWhite = true; 
		
		void Start(){
			
			appController = AppController.GetInstance();
			
			if(appController != null){
				user = appController.user;
				soundController = appController.soundController;
				publicityController = appController.publicityController;

				// Every survival round starts from 3 lives and 0 captures, overwriting whatever
				// the shared User held.
				user.life = 3;
				user.ballsCaptured = 0;
			}
			
			// Needs an object named StageViewController carrying a Stage3ViewControllerSurvival;
			// later calls rely on it.
			GameObject stageManagerObj = GameObject.Find("StageViewController");
			
			if(stageManagerObj != null){
				
				stageViewController  = stageManagerObj.GetComponent<Stage3ViewControllerSurvival>();
				stageViewController.UpdateLife();
				stageViewController.UpdateScore(textureBall);
				
			}

			
			EffectBall.gameObject.GetComponent<ParticleSystem>().renderer.material.shader = Shader.Find ("Mobile/Particles/Alpha Blended");
			// Places this object at the right edge of the view at mid-height; balls are pushed
			// right, so OnTriggerExit2D here handles the ones that get past.
			transform.position = Camera.main.ViewportToWorldPoint(new Vector3(1,0.5f,10));
			ListRandomBalls();
			ListRandomClouds();
			// PlayGame starts after this delay, both here and after RetryGame.
			Invoke("PlayGame",4f);			
		}

		private void PlayGame(){
			
			if(cloudInitialPosition != null){				
				
				CloudInitial();
				
			}
			
			stageViewController.isVisibleMessage(false,null);
			// Balls come every timeBall seconds and clouds every 15 seconds; GameOver cancels both
			// timers.
			InvokeRepeating("CreatorBalls",timeBall,timeBall);
			InvokeRepeating("CreatorClouds", timeCloud,timeCloud);			
		}
		
		private void CloudInitial(){	
			
			GameObject cloud = Instantiate(cloudInitial, cloudInitialPosition.transform.position, Quaternion.identity) as GameObject;		
			cloudList.Add(cloud);	
			
		}
		
		void Update () {
			
			if(Input.GetMouseButtonDown(0) && !gameOver){
				// A zero-length ray returns every 2D collider under the click point.
				RaycastHit2D[] rayHits = Physics2D.RaycastAll(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
				
				// A click that hits more than one collider is ignored.
				if(rayHits.Length > 1){
					
					return;
					
				}
				
				foreach(RaycastHit2D hit in rayHits){
					
					if(hit.collider != null){
						
						// Layer 8 holds the balls: tag 1 costs a life, tag 2 gives one, and any
						// other tag is a normal ball.
						if(hit.collider.gameObject.layer == 8){
							
							if(hit.collider.gameObject.tag == "1" && !user.achievementBlock[1] && ((PlayGamesPlatform)Social.Active).IsAuthenticated()){
								
								user.achievementBlock[1] = true;
								Persistence.SaveToDisk(user, "User");
								appController.achievementsController.UnlockLogro2();
							}
							
							textureBall = hit.collider.gameObject.GetComponent<SpriteRenderer>().sprite.texture;
							
							// A tag-2 ball gains a life and then also scores in the capture branch
							// below.
							if(hit.collider.gameObject.tag == "2"){								
								user.life++;
								stageViewController.UpdateLife();
							}
							
							// A tag-1 ball costs a life but still counts toward captures and the
							// survival total.
							if(hit.collider.gameObject.tag == "1"){
								
								soundController.PlaySoundErrorBall();
								user.life--;
								user.ballsCaptured++;
								user.ballsCapturedSurvival++;
								stageViewController.UpdateLife();
								stageViewController.UpdateScore(textureBall);						
								ballsList.Remove(hit.collider.gameObject);	
								CreateEffectBalls(hit.collider.gameObject);							
								Destroy(hit.collider.gameObject);								
								
								if(user.life <= 0){
									
									user.life = 0;
									GameOver();
									
								}
								
							}else{
								if(hit.collider.gameObject.tag == "2"){
									soundController.PlaySoundWhiteBall();
								}else{
									soundController.PlaySoundBalls();
								}
								user.ballsCaptured++;
								stageViewController.UpdateScore(textureBall);
								ballsList.Remove(hit.collider.gameObject);
								CreateEffectBalls(hit.collider.gameObject);
								Destroy(hit.collider.gameObject);
								user.ballsCapturedSurvival++;
							}
							
							#region achievementsCatchBallsSurvival
							
							// Lifetime survival thresholds of 5000 and 50000; each unlocks once
							// while signed in, and its flag is saved.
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

							#endregion
						}
						
					}
				}
			}
		}
		
		void CreateEffectBalls(GameObject ball){
			
			GameObject effect = Instantiate(EffectBall, new Vector3(ball.transform.position.x, ball.transform.position.y, -8), Quaternion.identity) as GameObject;
			effect.gameObject.GetComponent<ParticleSystem>().renderer.material.shader = Shader.Find ("Mobile/Particles/Alpha Blended");
			effect.gameObject.GetComponent<ParticleSystem>().renderer.material.mainTexture = textureBall;
		}
		
		void CreatorBalls(){
			
			// count is tested before it is incremented, so speed first rises on the 13th call and
			// then every 12th. With no target here, speed keeps climbing past 350, while the
			// interval stays at 0.3.
			if(count == 12){
				speedBall = speedBall + velocityBallIncrement;
				count = 0;
			}
			
			count++;
			
			if(speedBall >= 300 && instantiateBall){
				
				instantiateBall = false;	
				timeBall = 0.35f;
				// The repeating timer is cancelled and restarted, because an InvokeRepeating keeps
				// the interval it started with.
				CancelInvoke("CreatorBalls");
				InvokeRepeating("CreatorBalls",timeBall,timeBall);
			}
			
			if(speedBall >= 350 && instantiateBall2){
				
				instantiateBall2 = false;			
				timeBall = 0.3f;
				CancelInvoke("CreatorBalls");
				InvokeRepeating("CreatorBalls",timeBall,timeBall);
			}
			
			label.Text = speedBall.ToString() + " V " + timeBall.ToString();
			
			int index = Random.Range(0,balls.Length);
			
			// One redraw for index 9 makes that prefab rarer: with 10 prefabs, its chance falls
			// from 1 in 10 to 1 in 100.
			if(index == 9){
				
				index = Random.Range(0,balls.Length);
				
			}
			
			int indexRandomPositionBall = Random.Range(0,positionInitialBallsAux.Count);
			
			GameObject ball = null;
			
			// Draws 0 to 150, because the integer maximum is excluded, so a white ball comes once
			// in 151 spawns on average while it is enabled.
			int indexBallWhite = Random.Range(0,151);
			
			if(indexBallWhite == 100 && enableBallWhite ){
				
				enableBallWhite = false;	
				Invoke("EnableBallWhite",50);
				ball = Instantiate(ballsWhite, positionInitialBalls[positionInitialBallsAux[indexRandomPositionBall]].transform.position, Quaternion.identity) as GameObject;	
				
			}else{
				
				ball = Instantiate(balls[index], positionInitialBalls[positionInitialBallsAux[indexRandomPositionBall]].transform.position, Quaternion.identity) as GameObject;	
				
			}
			
			// Removes the used start point; the pool refills only once all points have been used.
			positionInitialBallsAux.RemoveAt(indexRandomPositionBall);
			
			if(positionInitialBallsAux.Count == 0){
				
				ListRandomBalls();			
			}
			
			if(ball != null){
				
				ballsList.Add(ball);
				// A faster speedBall means a stronger push to the right.
				ball.rigidbody2D.AddForce(Vector2.right * speedBall);
				ball.rigidbody2D.AddTorque(20);	
				
			}
			
		}
		
		void EnableBallWhite(){
			
			enableBallWhite = true;
			
		}
		
		
		void CreatorClouds(){
			
			// Clouds draw their start point from the same kind of pool and are pushed left.
			int indexRandomPositionCloud = Random.Range(0,positionInitialCloudsAux.Count);
			
			GameObject cloud = Instantiate(Clouds[Random.Range(0,Clouds.Length)], positionInitialClouds[positionInitialCloudsAux[indexRandomPositionCloud]].transform.position, Quaternion.identity) as GameObject;
			
			positionInitialCloudsAux.RemoveAt(indexRandomPositionCloud);
			
			if(positionInitialCloudsAux.Count == 0){
				
				ListRandomClouds();			
			}
			
			if(cloud != null){
				
				cloudList.Add(cloud);
				cloud.rigidbody2D.AddForce(-Vector2.right * speedCloud);
				
			}
			
		}
		
		void ListRandomBalls(){
			
			// Appends 0 to Length-1; called at Start and whenever the pool empties.
			for (int i = 0; i < positionInitialBalls.Length ; i++) {
				positionInitialBallsAux.Add(i);
			}
			
		}
		
		void ListRandomClouds(){
			
			for (int i = 0; i < positionInitialClouds.Length; i++) {
				positionInitialCloudsAux.Add(i);
			}
			
		}
		
		void GameOver(){
			
			// Sends this round's captures to analytics, then shows an interstitial ad.
			gameanalyticsController.SendAnalytics("SurvivalStageLose3", "Balls Capture "+ user.ballsCaptured + " Stage3");
			publicityController.ShowInterstitial();
			CancelInvoke("CreatorBalls");
			CancelInvoke("CreatorClouds");
			gameOver = true;
			
			// Only a new best is stored and reported: with a best of 120, a round of 150 records
			// 150, while a round of 90 leaves 120.
			if(user.ballsCaptured > user.maxBallsCapturedSurvivalStage3){
				
				user.maxBallsCapturedSurvivalStage3 = user.ballsCaptured;
				SendCaptureBalls();
				
			}
			
			// Saved after the best is updated, so the new record persists.
			Persistence.SaveToDisk(user, "User");
			
			foreach(GameObject obj in ballsList){
				
				obj.rigidbody2D.Sleep();
				
			}
			
			// The remaining balls sleep in place; the game-over panel appears after 1 second.
			Invoke("activePanel",1f);
		}
		
		private void SendCaptureBalls(){
			
			if(((PlayGamesPlatform)Social.Active).IsAuthenticated()){
				
				// The best is cast to int for ReportScore, which runs only while signed in; the
				// callback does nothing with the result.
				int score = (int)user.maxBallsCapturedSurvivalStage3;
				Social.ReportScore(score, "YOUR_LEADERBOARD_ID", (bool success) => {
				});
				
			}
		}
		
		void activePanel(){
			
			stageViewController.isVisiblePanelGameOver(true);
		}
		
		public void PauseGame(){

			// Works only while lives remain; a timeScale of 0 halts physics and Invoke timers, and
			// gameOver blocks clicks meanwhile.
			if(user.life > 0){

				soundController.PlaySoundButton();
				
				if(Time.timeScale != 0){

					Time.timeScale = 0;
					buttonPause.GetComponent<dfInteractiveBase>().BackgroundSprite = "buttons_Play";
					labelPause.IsVisible = true;
					gameOver = true;
					
				}else{

					Time.timeScale = 1;
					buttonPause.GetComponent<dfInteractiveBase>().BackgroundSprite = "buttons_Pause";
					labelPause.IsVisible = false;
					gameOver = false;
					
				}
			}
		}
		
		public void RetryGame(){
			
			soundController.PlaySoundButton();

			// Resets the round without reloading the scene: it destroys every tracked ball and
			// cloud and restores speed, interval, lives and captures. count, enableBallWhite and
			// the spawn-point pools carry over from the previous round.
			foreach(GameObject ball in ballsList){

				Destroy(ball.gameObject);
			}
			
			ballsList.Clear();
			
			foreach (GameObject cloud in cloudList) {

				Destroy (cloud.gameObject);
			}

			cloudList.Clear();
			gameOver = false;
			stageViewController.isVisiblePanelGameOver(false);
			timeBall = 0.4f;
			speedBall = 250f;
		    user.life = 3;
			user.ballsCaptured = 0;
			instantiateBall = true;
			instantiateBall2 = true;			
			stageViewController.UpdateLife();
			stageViewController.UpdateScore(textureBall);
			stageViewController.isVisibleMessage(true,null);
			
			// Spawning restarts after the same 4-second message delay as at Start.
			Invoke("PlayGame",4f);
		}
		
		void OnTriggerExit2D(Collider2D other) {
			
			// Only a normal ball that leaves the trigger costs a life and can end the round; tag 1
			// and tag 2 balls are just removed.
			if(other.gameObject.layer == 8){
				
				if(other.gameObject.tag != "1" && other.gameObject.tag != "2"){
					soundController.PlaySoundErrorBall();
					user.life--;
					stageViewController.UpdateLife();
					ballsList.Remove(other.gameObject);
					Destroy(other.gameObject);
					
					if(user.life <= 0){
						
						user.life = 0;
						GameOver();
						
					}
				}else{
					
					ballsList.Remove(other.gameObject);
					Destroy(other.gameObject);
					
				}
			}
		}
	}
}
