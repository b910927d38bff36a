/*
 * Runs the endless survival version of the second stage: balls keep spawning with rising speed
 * until lives run out, and there is no capture quota. Start resets the shared User to 3 lives and
 * 0 captures. PlayGame starts the repeating CreatorBalls and CreatorClouds timers four seconds
 * later. Update and OnTriggerExit2D change lives and counters as balls are tapped or escape.
 * GameOver records a new best, reports it to the Play Games leaderboard and saves. RetryGame then
 * restarts the run in the same scene without reloading it.
 */
using Vellazo;
using GooglePlayGames;
using System.Collections.Generic;
using UnityEngine;


namespace Vellazo
{

    public class StageControllerStage2Survival : MonoBehaviour {
        public GameObject[] balls;
        public GameObject[] Clouds;
        public GameObject[] positionInitialBalls;
        public GameObject[] positionInitialClouds;
        public GameObject ballsWhite;

        private AppController appController;
        private User user;
        private SoundController soundController;
        private Stage2ViewControllerSurvival stageViewController;
        private PublicityController publicityController;

        public GameObject cloudInitialPosition;
        public GameObject cloudInitial;
        /// <summary>
        /// Blocks taps in Update. It is set by GameOver and by PauseGame, and cleared by resuming
        /// or by RetryGame.
        /// </summary>
        private bool gameOver;
        /// <summary>
        /// Speed step applied every 12 spawns. Unlike the story stage, Start leaves the inspector
        /// value in place.
        /// </summary>
        public float velocityBallIncrement = 1f;

        /// <summary>
        /// Spawns since the last speed step. RetryGame does not reset it, so the step rhythm
        /// carries over into the next run.
        /// </summary>
        private int count = 0;
        private int countTime = 0;


        public float speedBall = 250f;
        public float speedCloud = 45f;
        /// <summary>
        /// Spawn interval in seconds: 0.4 at the start, then 0.35 and 0.30 past speeds of 300 and
        /// 350. RetryGame resets it to 0.4.
        /// </summary>
        private float timeBall = 0.4f;
        private float timeCloud = 15f;


        /// <summary>
        /// Live balls and clouds. RetryGame destroys everything in both lists; balls are also
        /// removed as they are tapped or escape.
        /// </summary>
        private List<GameObject> ballsList = new List<GameObject>();
        private List<GameObject> cloudList = new List<GameObject>();

        /// <summary>
        /// Unused spawn-point indices for the current cycle. They are refilled only when the pool
        /// runs empty, so they persist across retries.
        /// </summary>
        private List<int> positionInitialBallsAux = new List<int>();
        private List<int> positionInitialCloudsAux = new List<int>();

        /// <summary>
        /// One-shot guards for the two interval changes. RetryGame re-arms both.
        /// </summary>
        private bool instantiateBall = true;
        private bool instantiateBall2 = true;

        public dfLabel label;

        private GameanalyticsController gameanalyticsController = new GameanalyticsController();



        public dfButton buttonPause;
        public dfLabel labelPause;
        /// <summary>
        /// Texture of the last tapped ball, used by the score view and the tap effect. It is null
        /// before the first tap.
        /// </summary>
        private Texture textureBall;

        public GameObject EffectBall;

        /// <summary>
        /// White-ball cooldown flag. RetryGame leaves it as it is.
        /// </summary>
        private bool enableBallWhite = true;

        void Start(){
            appController = AppController.GetInstance();
            if(appController != null){
                user = appController.user;
                soundController = appController.soundController;
                publicityController = appController.publicityController;

                // Survival always starts at 3 lives and 0 captures, but only when AppController
                // was found.
                user.life = 3;
                user.ballsCaptured = 0;
            }
            
            GameObject objectStage = GameObject.Find("StageViewController");
            if (objectStage != null) {
                stageViewController = objectStage.GetComponent<Stage2ViewControllerSurvival>();
                stageViewController.UpdateLife();
                stageViewController.UpdateScore(textureBall);
            }

            EffectBall.gameObject.GetComponent<ParticleSystem>().renderer.material.shader = Shader.Find("Mobile/Particles/Alpha Blended");
            // Puts this object at the right edge, at mid-height; its OnTriggerExit2D decides when
            // a ball counts as lost.
            transform.position = Camera.main.ViewportToWorldPoint(new Vector3(1, 0.5f, 10));

            ListRandomBalls();
            ListRandomClouds();
            
            // RetryGame uses the same 4 s delay before calling PlayGame again.
            Invoke("PlayGame", 4f);

            /*PROGRAMMING THIS IN 4 SECONDS*/

        }

        void PlayGame() {

            if (cloudInitialPosition != null) {
                CloudInitial();
            }
            stageViewController.isVisibleMessage(false, null);
            // Registered fresh on each PlayGame call; GameOver cancels both timers first, so a
            // retry does not stack them.
            InvokeRepeating("CreatorBalls", timeBall, timeBall);
            InvokeRepeating("CreatorClouds", timeCloud, timeCloud);

        }

        void CloudInitial() {
            GameObject cloud = (GameObject)Instantiate(cloudInitial, cloudInitialPosition.transform.position, Quaternion.identity);
            cloudList.Add(cloud);
        }

        void Update()  {
            if (Input.GetMouseButtonDown(0) == true && gameOver == false) {
                RaycastHit2D[] hits = Physics2D.RaycastAll(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);

                // Overlapping hits cancel the whole tap, so at most one ball is handled per click.
                if (hits.Length > 1) {
                    return;
                }
                
                for (int i = 0; i < hits.Length; i ++) {
                    RaycastHit2D hitObject = hits[i];
                    if (hitObject.collider != null) {
                        // Only layer 8 objects respond to taps.
                        if (hitObject.collider.gameObject.layer == 8) {

                            if (hitObject.collider.gameObject.tag == "1") {
                                // Saved and unlocked only while Play Games is authenticated;
                                // otherwise a later tag "1" tap tries again.
                                if (!user.achievementBlock[1] && ((PlayGamesPlatform)Social.Active).IsAuthenticated()) {
                                    user.achievementBlock[1] = true;
                                    Persistence.SaveToDisk(user, "User");
                                    appController.achievementsController.UnlockLogro2();
                                }
                            }

                            // Captured before the score update and the tap effect, which both read
                            // it.
                            textureBall = hitObject.collider.gameObject.GetComponent<SpriteRenderer>().sprite.texture;

                            // Tag "2" adds a life here and still goes through the else branch
                            // below as a normal capture.
                            if (hitObject.collider.gameObject.tag == "2") {
                                user.life++;
                                stageViewController.UpdateLife();
                            }

                            // Tag "1" costs a life yet adds to both capture counters.
                            if (hitObject.collider.gameObject.tag == "1") {
                                soundController.PlaySoundErrorBall();
                                user.life--;
                                user.ballsCaptured++;
                                user.ballsCapturedSurvival++;

                                stageViewController.UpdateLife();
                                stageViewController.UpdateScore(textureBall);

                                // Removed from the list before Destroy so that neither GameOver's
                                // Sleep loop nor RetryGame touches it again.
                                ballsList.Remove(hitObject.collider.gameObject);
                                CreateEffectBalls(hitObject.collider.gameObject);
                                Destroy(hitObject.collider.gameObject);

                                if (user.life <= 0) {
                                    user.life = 0;
                                    GameOver();
                                }
                            }
                            else {

                                if (hitObject.collider.gameObject.tag == "2") {
                                    soundController.PlaySoundWhiteBall();
                                }
                                else {
                                    soundController.PlaySoundBalls();
                                }

                                user.ballsCaptured ++;
                                stageViewController.UpdateScore(textureBall);

                                ballsList.Remove(hitObject.collider.gameObject);
                                CreateEffectBalls(hitObject.collider.gameObject);
                                Destroy(hitObject.collider.gameObject);

                                user.ballsCapturedSurvival++;
                            }

                            // Lifetime survival thresholds of 5000 and 50000, each gated once by
                            // its achievementBlock slot.
                            if (user.ballsCapturedSurvival >= 5000)
                            {  if (!user.achievementBlock[3] && ((PlayGamesPlatform)Social.Active).IsAuthenticated())
                                {
                                    user.achievementBlock[3] = true;
                                    Persistence.SaveToDisk(user, "User");
                                    appController.achievementsController.UnlockLogro4();
                                }  }

                            if (user.ballsCapturedSurvival >= 50000)
                            {  if (!user.achievementBlock[6] && ((PlayGamesPlatform)Social.Active).IsAuthenticated())
                                {
                                    user.achievementBlock[6] = true;
                                    Persistence.SaveToDisk(user, "User");
                                    appController.achievementsController.UnlockLogro7();
                                }    }

                            

                        }
                    }
                }

                
             }

        }

        void CreateEffectBalls(GameObject ball) {
            // Spawns the particle effect at the ball's x and y with a fixed z of -8, tinted with
            // the tapped ball's texture.
            GameObject effectBall = (GameObject)Instantiate(EffectBall, new Vector3(ball.transform.position.x, ball.transform.position.y, -8f), Quaternion.identity);

            effectBall.gameObject.GetComponent<ParticleSystem>().renderer.material.shader = Shader.Find("Mobile/Particles/Alpha Blended");
            effectBall.gameObject.GetComponent<ParticleSystem>().renderer.material.mainTexture = textureBall;


        }

        /// <summary>
        /// There is no quota check here, so spawning goes on until GameOver cancels the timer.
        /// </summary>
        void CreatorBalls() {
            // The first step lands on call 13 and then every 12 calls. From 250 with a step of 1,
            // a speed of 300 is reached on call 601.
            if (count == 12) {
                speedBall += velocityBallIncrement;
                count = 0;
            }

            count += 1;

            if (speedBall >= 300 && instantiateBall) {
                instantiateBall = false;
                timeBall = 0.35f;
                // The timer is re-registered so that the shorter interval applies from the next
                // call.
                CancelInvoke("CreatorBalls");
                InvokeRepeating("CreatorBalls", timeBall, timeBall);
            }

            if (speedBall >= 350 && instantiateBall2) {
                instantiateBall2 = false;
                timeBall = 0.30f;
                CancelInvoke("CreatorBalls");
                InvokeRepeating("CreatorBalls", timeBall, timeBall);
            }

            label.Text = speedBall + " V " + timeBall;

            // One redraw only if index 9 comes up; the second draw is kept whatever it is.
            int ballIndex = Random.Range(0, balls.Length);
            if(ballIndex == 9){
                ballIndex = Random.Range(0, balls.Length);
            }

            // positionInitialBalls needs at least one entry for this draw to index the pool.
            int indexPosition = Random.Range(0, positionInitialBallsAux.Count);
            GameObject ball = null;


            // The range 0 to 150 gives a 1 in 151 chance of a white ball per spawn while the
            // cooldown allows it.
            int whiteBall = Random.Range(0, 151);

            if (whiteBall == 100 && enableBallWhite) {
                enableBallWhite = false;
                // The cooldown runs in scaled time, so it also stops while the game is paused.
                Invoke("EnableBallWhite", 50f);
                ball = (GameObject)Instantiate(ballsWhite, positionInitialBalls[positionInitialBallsAux[indexPosition]].transform.position, Quaternion.identity);
            }
            else {
                ball = (GameObject)Instantiate(balls[ballIndex], positionInitialBalls[positionInitialBallsAux[indexPosition]].transform.position, Quaternion.identity);
            }

            // Each anchor is used once before the pool is refilled. For example, 3 anchors give 3
            // distinct spawn points in a row.
            positionInitialBallsAux.RemoveAt(indexPosition);
            if( positionInitialBallsAux.Count == 0){
                ListRandomBalls();
            }

            if (ball != null) {
                ballsList.Add(ball);
                // A single push at spawn, scaled by the current speedBall, plus a fixed spin.
                ball.rigidbody2D.AddForce(Vector2.right * speedBall);
                ball.rigidbody2D.AddTorque(20f);
            }
        }

        void EnableBallWhite() {
            enableBallWhite = true;
        }

        void CreatorClouds() {
            //get position cloud random
            int indexPosition = Random.Range(0, positionInitialCloudsAux.Count);
            // Clouds use the same draw-and-refill pool, with a leftward push and no spin.
            GameObject cloud = (GameObject)Instantiate(Clouds[Random.Range(0, Clouds.Length)], positionInitialClouds[positionInitialCloudsAux[indexPosition]].transform.position, Quaternion.identity);

            positionInitialCloudsAux.RemoveAt(indexPosition);
            if( positionInitialCloudsAux.Count == 0){
                ListRandomClouds();
            }

            if (cloud != null) {
                cloudList.Add(cloud);
                cloud.rigidbody2D.AddForce(-Vector2.right * speedCloud);
            }
            
            
            
        }

        /// <summary>
        /// Appends the indices 0 to n-1. It is called at Start and when the pool empties, so no
        /// index is duplicated.
        /// </summary>
        void ListRandomBalls(){
            for (int i = 0; i < positionInitialBalls.Length; i++) {
                positionInitialBallsAux.Add(i);
            }
        }

        void ListRandomClouds(){
            for (int i = 0; i < positionInitialClouds.Length; i++) {
                positionInitialCloudsAux.Add(i);
            }
        }

        void GameOver(){
            gameanalyticsController.SendAnalytics("SurvivalStageLose2", "Balls Capture " + user.ballsCaptured + " Stage2");
            publicityController.ShowInterstitial();
            CancelInvoke("CreatorBalls");
            CancelInvoke("CreatorClouds");

            gameOver = true;
            // The best score only ever rises. The leaderboard is reported only when this run beats
            // it, and the user is saved either way.
            if(user.ballsCaptured > user.maxBallsCapturedSurvivalStage2){
                user.maxBallsCapturedSurvivalStage2 = user.ballsCaptured;
                SendCaptureBalls();
            }
            Persistence.SaveToDisk(user,"User");

            // Freezes the balls still on screen until RetryGame destroys them.
            foreach (var item in ballsList) {
                item.rigidbody2D.Sleep();
            }

            Invoke("activePanel", 1f);
        }

        void SendCaptureBalls() {
            if (((PlayGamesPlatform)Social.Active).IsAuthenticated()) {
                // The stored best is cast to int for ReportScore.
                int scoreConvert = (int)user.maxBallsCapturedSurvivalStage2;
                // The result callback is empty, so a failed report is not retried.
                Social.ReportScore(scoreConvert, "YOUR_LEADERBOARD_ID", (bool success) => {
                });
            }
        }

        void activePanel() {
            stageViewController.isVisiblePanelGameOver(true);
        }

        public void PauseGame() {
            
            // Pausing is ignored after lives reach 0. A timeScale of 0 also halts the Invoke
            // timers, and gameOver blocks taps until the game resumes.
            if(user.life > 0){
                soundController.PlaySoundButton();
                if (Time.timeScale != 0) {
                    Time.timeScale = 0;
                    buttonPause.GetComponent<dfInteractiveBase>().BackgroundSprite = "buttons_Play";
                    labelPause.IsVisible = true;
                    gameOver = true;
                } else {
                    Time.timeScale = 1;
                    buttonPause.GetComponent<dfInteractiveBase>().BackgroundSprite = "buttons_Pause";
                    labelPause.IsVisible = false;
                    gameOver = false;
                }
            }

        }

        /// <summary>
        /// Restarts in place instead of reloading the scene.
        /// </summary>
        public void RetryGame() {
            soundController.PlaySoundButton();

            // Destroys every tracked ball and cloud before the counters are reset.
            foreach (var ball in ballsList) {
                Destroy(ball.gameObject);
            }
            ballsList.Clear();

            foreach (var cloud in cloudList) {
                Destroy(cloud.gameObject);
            }
            cloudList.Clear();

            // Taps are re-enabled right away, but nothing spawns until the delayed PlayGame
            // restarts the timers.
            gameOver = false;
            stageViewController.isVisiblePanelGameOver(false);
            // Only the interval, the speed and the threshold guards return to their starting
            // values; count, the white-ball cooldown and the spawn pools keep their state.
            timeBall = 0.4f;
            speedBall = 250f;
            user.life = 3;
            user.ballsCaptured = 0;
            instantiateBall = true;
            instantiateBall2 = true;
            stageViewController.UpdateLife();
            stageViewController.UpdateScore(textureBall);
            // The message is shown again, and PlayGame hides it 4 s later.
            stageViewController.isVisibleMessage(true, null);
            Invoke("PlayGame", 4f);
        }

        void OnTriggerExit2D(Collider2D other) {
            // A plain layer 8 ball leaving the trigger costs a life and may end the run. Tag "1"
            // and tag "2" balls leaving are only removed.
            if (other.gameObject.layer == 8 && other.gameObject.tag != "1" && other.gameObject.tag != "2") {
                soundController.PlaySoundErrorBall();
                user.life--;
                stageViewController.UpdateLife();
                ballsList.Remove(other.gameObject);
                Destroy(other.gameObject);
                if (user.life <= 0) {
                    user.life = 0;
                    GameOver();
                }
            }
            else {
                if (other.gameObject.layer == 8) {
                    ballsList.Remove(other.gameObject);
                    Destroy(other.gameObject);
                }
            }
        }
    }
}
