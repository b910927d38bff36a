/*
 * Runs the fourth survival stage: after a four-second delay it spawns balls from Inspector spawn
 * points at a rising speed and clouds on a slower timer, turns clicks on balls into captures or
 * life changes on the shared User, and ends the round when life reaches zero. Spawning runs
 * through InvokeRepeating on CreatorBalls and CreatorClouds, so changing an interval means
 * CancelInvoke followed by a new InvokeRepeating. ballsList tracks live balls so GameOver can
 * freeze them and RetryGame can destroy them; every removal path takes a ball out of the list
 * before destroying it.
 */
using Vellazo;
using UnityEngine;
using System.Collections.Generic;
using GooglePlayGames;
using UnityEngine.SocialPlatforms;

namespace Vellazo {
	/*
	 * Clase Encargada de modificar los diferentes aspectos del juego 
	 * */
	public class StageControllerStage4Survival : MonoBehaviour {	
		
		public GameObject[] balls;
		public GameObject[] Clouds;		
		public GameObject[] positionInitialBalls;		
		public GameObject[] positionInitialClouds;
		public GameObject ballsWhite;
		/// <summary>
		/// Added to speedBall once per 12 spawns; see CreatorBalls.
		/// </summary>
		public float velocityBallIncrement = 1f;
		public GameObject cloudInitialPosition;
		public GameObject cloudInitial;
		public float speedBall = 250;
		public float speedCloud = 45;

		/// <summary>
		/// Seconds between ball spawns; CreatorBalls lowers it to 0.35 and then 0.3 as speedBall
		/// passes 300 and 350.
		/// </summary>
		private float timeBall = 0.4f;
		private float timeCloud = 20;
		
		private List<GameObject> ballsList = new List<GameObject> ();		
		private List<GameObject> cloudList = new List<GameObject>();		
		/// <summary>
		/// Bags of unused spawn-point indexes: each spawn removes one at random and the bag refills
		/// when empty, so with 4 points all 4 are used in random order before any repeats.
		/// </summary>
		private List<int> positionInitialBallsAux = new List<int>();
		private List<int> positionInitialCloudsAux = new List<int>();		
		/// <summary>
		/// One-shot guards so each interval change in CreatorBalls happens only once per round.
		/// </summary>
		private bool instantiateBall = true;
		private bool instantiateBall2 = true;
		
		private AppController appController;
		private User user;

		private SoundController soundController;
		private Stage4ViewControllerSurvival stageViewController;
		public dfLabel label;
		private PublicityController publicityController;
		private GameanalyticsController gameanalyticsController = new GameanalyticsController();
		
		
		/// <summary>
		/// Blocks click handling in Update; set at game over and also while paused.
		/// </summary>
		private bool gameOver;

		public dfButton buttonPause;
		public dfLabel labelPause;
		public GameObject EffectBall;
		/// <summary>
		/// Spawns since the last speed increase.
		/// </summary>
		private int count;
		private int countTime;
		/// <summary>
		/// False for 50 seconds after a white ball spawns, so at most one white ball appears in
		/// that window.
		/// </summary>
		private bool enableBallWhite = true;

		/// <summary>
		/// Texture of the last clicked ball, used for the score sprite and the capture effect;
		/// still null at the first UpdateScore in Start.
		/// </summary>
		Texture textureBall;

		void Start () {
			appController = AppController.GetInstance ();
			if(appController!=null){
				user =appController.user;				
				soundController = appController.soundController;
				publicityController = appController.publicityController;
				// Each entry into the stage starts at 3 lives and zero captures, whatever the User
				// held before.
				user.life = 3;
				user.ballsCaptured = 0;
				
			}				
			//obtengo el panel del controlador de vista
			GameObject stageObjectView = GameObject.Find ("StageViewController");

			// The scene needs an object named StageViewController; PlayGame, Update and GameOver
			// call stageViewController without null checks.
			if (stageObjectView != null) {
				stageViewController = stageObjectView.GetComponent<Stage4ViewControllerSurvival>();
				stageViewController.UpdateLife();
				stageViewController.UpdateScore(textureBall);
			}						

			EffectBall.gameObject.GetComponent<ParticleSystem>().renderer.material.shader = Shader.Find("Mobile/Particles/Alpha Blended");
			
			// Places this controller at the right edge and vertical middle of the view, 10 units
			// from the camera; its trigger drives OnTriggerExit2D.
			transform.position = Camera.main.ViewportToWorldPoint (new Vector3 (1, 0.5f, 10f));
			ListRandomBalls ();
			ListRandomClouds ();
			// Same 4-second lead-in that RetryGame uses.
			Invoke ("PlayGame", 4f);			
		}

		void PlayGame(){		  
			
			if(cloudInitialPosition!=null){
				CloudInitial();
			}			
			
			
			stageViewController.isVisibleMessage (false, null);
			// First ball after timeBall (0.4 s) and then every 0.4 s; first cloud after 20 s and
			// then every 20 s.
			InvokeRepeating ("CreatorBalls", timeBall, timeBall);
			InvokeRepeating ("CreatorClouds", timeCloud, timeCloud);
		}
		
		void CloudInitial(){
			GameObject cloud = Instantiate (cloudInitial, cloudInitialPosition.transform.position, Quaternion.identity)as GameObject;
			cloudList.Add (cloud);
		}

		void Update () {
			if(Input.GetMouseButtonDown(0) && !gameOver){
				
				var mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
				// A zero direction makes this a point test that returns every collider under the
				// tap.
				RaycastHit2D[] hits = Physics2D.RaycastAll(mousePosition, Vector2.zero);
				// Makes sure that only one Raycast is allowed.
				if (hits.Length > 1)
				{
					// Overlapping colliders at the tap point make the tap do nothing.
					return;
				}
				foreach (RaycastHit2D hit in hits) {
					// Layer 8 holds the balls; a tag "1" ball costs a life when clicked and a tag
					// "2" ball grants one.
					if (hit.collider != null && hit.collider.gameObject.layer == 8) {	

						//google play
						if (hit.collider.gameObject.tag == "1" && !user.achievementBlock[1] && ((PlayGamesPlatform) Social.Active).IsAuthenticated()){
							// The flag is set and saved before unlocking so the unlock is
							// requested once per saved User.
							user.achievementBlock[1] = true;
							Persistence.SaveToDisk(user, "User");
							appController.achievementsController.UnlockLogro2();
						}						
						
						// Read before the tag checks so UpdateScore and CreateEffectBalls below
						// use this ball's texture.
						textureBall = hit.collider.gameObject.GetComponent<SpriteRenderer>().sprite.texture;
						
						if (hit.collider.gameObject.tag == "2") {
							// A tag "2" ball adds a life here and then, not being tag "1", is also
							// counted as a capture in the else branch.
							user.life++;
							stageViewController.UpdateLife(); 
						}
						
						if (hit.collider.gameObject.tag == "1") {
							soundController.PlaySoundErrorBall();		
							// Clicking a tag "1" ball still counts as a capture while costing a
							// life; with 1 life left, a click brings life to 0 and calls GameOver.
							user.life --;	
							user.ballsCaptured++;
							user.ballsCapturedSurvival++;
							stageViewController.UpdateLife(); 
							stageViewController.UpdateScore(textureBall);
							
							
							// Removed from the list before Destroy so GameOver and RetryGame never
							// reach a destroyed ball.
							ballsList.Remove(hit.collider.gameObject);
							CreateEffectBalls(hit.collider.gameObject);							
							Destroy (hit.collider.gameObject);
							
							//si su vida es  cero termina el juego						
							if(user.life<=0){		
								user.life = 0;
							    GameOver();							
							}							
							
						} else {
							
							if (hit.collider.gameObject.tag == "2") {
								soundController.PlaySoundWhiteBall();
							}else{
								soundController.PlaySoundBalls();	
							}
							
							
							user.ballsCaptured ++;	
							stageViewController.UpdateScore(textureBall);
							
							ballsList.Remove(hit.collider.gameObject);
							CreateEffectBalls(hit.collider.gameObject);
							Destroy (hit.collider.gameObject);	
							
							user.ballsCapturedSurvival++;
						}

						//google play
						if (user.ballsCapturedSurvival>=5000 && !user.achievementBlock[3] && ((PlayGamesPlatform) Social.Active).IsAuthenticated()){
							user.achievementBlock[3] = true;
							Persistence.SaveToDisk(user, "User");
							appController.achievementsController.UnlockLogro4();
						}
						
						//google play
						if (user.ballsCapturedSurvival>=50000 && !user.achievementBlock[6] && ((PlayGamesPlatform) Social.Active).IsAuthenticated()){
							user.achievementBlock[6] = true;
							Persistence.SaveToDisk(user, "User");
							appController.achievementsController.UnlockLogro7();
						}
					}
				}

			}
		}

		void CreateEffectBalls(GameObject ball){
			//Instanciamos el efecto de la bola capturada
			GameObject effect = Instantiate (EffectBall, new Vector3(ball.transform.position.x, ball.transform.position.y, -8), Quaternion.identity)as GameObject;		
			effect.gameObject.GetComponent<ParticleSystem>().renderer.material.shader = Shader.Find("Mobile/Particles/Alpha Blended");
			effect.gameObject.GetComponent<ParticleSystem> ().renderer.material.mainTexture = textureBall;		
		}
		
		

		void CreatorBalls(){	
			// Speed rises once per 12 spawns: count runs 1 to 12, and the 13th call adds
			// velocityBallIncrement and restarts the count. With the defaults 250 and 1, speedBall
			// reaches 300 after 50 raises, about 600 spawns.
			if (count == 12) {
				speedBall += velocityBallIncrement;
				count = 0;
			}
			count ++;


			// InvokeRepeating keeps the interval it started with, so the schedule is cancelled and
			// restarted with the shorter one; the guard makes this happen once per round.
			if (speedBall >= 300 && instantiateBall) {
				instantiateBall  = false;
				timeBall = 0.35f;
				CancelInvoke("CreatorBalls");
				InvokeRepeating ("CreatorBalls", timeBall, timeBall);
			}

			if (speedBall >= 350 && instantiateBall2) {
				instantiateBall2  = false;
				timeBall = 0.3f;
				CancelInvoke("CreatorBalls");
				InvokeRepeating ("CreatorBalls", timeBall, timeBall);
			}

			// Shows speed and interval, e.g. "300 V 0.35".
			label.Text = speedBall.ToString() + " V " + timeBall.ToString();
			
			//obtenemos un numero realtivo a el tamaño de nuestro arreglo de balls;			
			int rBall = UnityEngine.Random.Range (0, balls.Length);
			// A first draw of index 9 is redrawn once, so that prefab is picked less often but can
			// still appear.
			if(rBall == 9){
				rBall = UnityEngine.Random.Range (0, balls.Length);
			}
			
			//obtenemos un numero realtivo a el tamaño de nuestro arreglo positionInitialBallsAux;
			int rpositionInitial = UnityEngine.Random.Range (0, positionInitialBallsAux.Count);	
			
			GameObject go = null;
			// The int overload excludes 151, giving 0 to 150: a 1-in-151 chance per spawn of a
			// white ball while enableBallWhite is true.
			int rBallWhite = UnityEngine.Random.Range(0, 151);
			if(rBallWhite == 100 && enableBallWhite){
				enableBallWhite = false;


				Invoke("EnableBallWhite", 50);
				//Instanciamos la bola blanca dependendiendo del arreglo positionInitialBallsAux y positionInitialBalls
				go = Instantiate (ballsWhite, positionInitialBalls [positionInitialBallsAux [rpositionInitial]].transform.position, Quaternion.identity)as GameObject;
			}else{
				//Instanciamos la bola dependendiendo del arreglo positionInitialBallsAux y positionInitialBalls
				go = Instantiate (balls [rBall], positionInitialBalls [positionInitialBallsAux [rpositionInitial]].transform.position, Quaternion.identity)as GameObject;
			}						
			
			
			//removemos la posicion que ya utilizamos y salimos de este procedimiento
			positionInitialBallsAux.RemoveAt(rpositionInitial);
			
			// Refill the bag once every spawn point has been used.
			if(positionInitialBallsAux.Count == 0){
				ListRandomBalls();				
			}
			
			if(go!=null){
				//guardamos la bola en nuestra lista ballsList y le aplicamos la fuerza para moverse
				ballsList.Add(go);
				// One push right scaled by the current speedBall, plus a fixed spin of 20.
				go.rigidbody2D.AddForce(Vector2.right * speedBall);	
				go.rigidbody2D.AddTorque(20);
			}			
		}

		void EnableBallWhite(){
			enableBallWhite = true;
		}
		
		
		/// <summary>
		/// Same spawn-point bag as the balls, but with a random cloud prefab each time and a
		/// leftward push of speedCloud.
		/// </summary>
		void CreatorClouds(){
			
			//obtenemos un numero realtivo a el tamaño de nuestro arreglo positionInitialCloudsAux;
			int rpositionInitial = UnityEngine.Random.Range (0, positionInitialCloudsAux.Count);		
			
			
			//Instanciamos la nube dependendiendo del arreglo positionInitialCloudsAux y positionInitialClouds
			GameObject go = Instantiate (Clouds[UnityEngine.Random.Range (0, Clouds.Length)], positionInitialClouds [positionInitialCloudsAux [rpositionInitial]].transform.position, Quaternion.identity)as GameObject;
			//removemos la posicion que ya utilizamos y salimos de este procedimiento
			positionInitialCloudsAux.RemoveAt(rpositionInitial);
			
			if(positionInitialCloudsAux.Count == 0){
				ListRandomClouds();				
			}
			
			//Hacemos que la nube se mueva
			if(go!=null){
				cloudList.Add(go);
				go.rigidbody2D.AddForce(-Vector2.right * speedCloud);	
			}			
		}
		
		//permite mover de forma ramdonizada las bolitas por el tablero
		void ListRandomBalls(){
			
			// Appends every index without clearing, so it is only called on an empty bag.
			for(int i=0; i<positionInitialBalls.Length; i++){
				positionInitialBallsAux.Add(i);				
			}
		}
		
		void ListRandomClouds(){
			
			for(int i=0; i<positionInitialClouds.Length; i++){
				positionInitialCloudsAux.Add(i);				
			}
		}
		
		void GameOver(){
			// Records this round's capture count before the spawners stop.
			gameanalyticsController.SendAnalytics ("SurvivalStageLose4", "Balls Capture " + user.ballsCaptured + " Stage4" );
			publicityController.ShowInterstitial ();
			
			// Stop both spawners; gameOver also blocks further clicks in Update.
			CancelInvoke ("CreatorBalls");
			CancelInvoke ("CreatorClouds");
			gameOver = true;
			
			// A new best is stored and reported to the leaderboard; the User is saved whether or
			// not the best changed.
			if(user.ballsCaptured > user.maxBallsCapturedSurvivalStage4){
				user.maxBallsCapturedSurvivalStage4 = user.ballsCaptured;

				SendCaptureBalls();
			}
			
			Persistence.SaveToDisk (user, "User");			
			
			foreach(GameObject ball in ballsList){
				// Puts each remaining ball's body to sleep so the balls stop moving.
				ball.gameObject.rigidbody2D.Sleep();	
			}
			
			// The game-over panel appears one second later.
			Invoke ("activePanel", 1);
		}

		void SendCaptureBalls(){

			if(((PlayGamesPlatform) Social.Active).IsAuthenticated()){
				// The float best is truncated to int for ReportScore; the callback ignores the
				// result.
				int capturedBalls = (int)user.maxBallsCapturedSurvivalStage4; 
				
				Social.ReportScore(capturedBalls, "YOUR_LEADERBOARD_ID", (bool success) => {});					
			}			
		}
		
		
		void activePanel(){
			stageViewController.isVisiblePanelGameOver (true);			
		}
		
		public void PauseGame(){
			// Ignored once life is 0. Toggles Time.timeScale between 0 and 1 and swaps the button
			// sprite; gameOver doubles as the pause flag, so clicks on balls are ignored while
			// paused.
			if(user.life > 0){
				soundController.PlaySoundButton();
				if(Time.timeScale != 0){
					Time.timeScale = 0;
					buttonPause.GetComponent<dfInteractiveBase> ().BackgroundSprite = "buttons_Play";
					labelPause.IsVisible = true;
					gameOver = true;
				}else{
					Time.timeScale = 1;
					buttonPause.GetComponent<dfInteractiveBase> ().BackgroundSprite = "buttons_Pause";
					labelPause.IsVisible = false;
					gameOver = false;
				}				
			}						
		}
		
		public void RetryGame(){	
			
			soundController.PlaySoundButton();
			// Destroys every tracked ball and cloud and clears both lists; GameOver has already
			// cancelled the spawners, and PlayGame restarts them after 4 seconds.
			foreach(GameObject obj in ballsList){
				Destroy(obj.gameObject);
			}
			
			ballsList.Clear();			
			
			foreach(GameObject obj in cloudList){
				Destroy(obj.gameObject);
			}
			
			cloudList.Clear();			
			
			gameOver = false;
			stageViewController.isVisiblePanelGameOver (false);
			
			// Interval, speed, lives, captures and the interval guards return to their start
			// values; count, enableBallWhite and the spawn-point bags carry over.
			timeBall = 0.4f;

			speedBall = 250;
			user.life = 3;
			user.ballsCaptured = 0;
			instantiateBall = true;
			instantiateBall2 = true;

			stageViewController.UpdateLife();
			stageViewController.UpdateScore(textureBall);
			
			// Shows the message label with its current text until PlayGame hides it.
			stageViewController.isVisibleMessage (true, null);
			Invoke ("PlayGame", 4f);
		}				
		
		//destruye las bolas que salen del centro de visualizacion
		void OnTriggerExit2D(Collider2D other) {
			
			// A plain ball leaving this trigger costs a life; tag "1" and "2" balls leave without
			// penalty and are only removed. With 1 life left, an escaping plain ball brings life
			// to 0 and calls GameOver.
			if(other.gameObject.layer == 8 && other.gameObject.tag != "1" && other.gameObject.tag != "2") {
				//disminuye la vida del usuario por bolas perdidas
				soundController.PlaySoundErrorBall();			
				user.life --;	
				
				stageViewController.UpdateLife(); 
				
				ballsList.Remove(other.gameObject);				
				Destroy(other.gameObject);	
				
				//si su vida es  cero termina el juego
				if(user.life<=0){		
					user.life = 0;
				    GameOver();
				}
				
			}
			else if(other.gameObject.layer == 8){
				ballsList.Remove(other.gameObject);				
				Destroy(other.gameObject);	
			}
			
		}
	}
}
