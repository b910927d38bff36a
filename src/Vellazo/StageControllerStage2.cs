/*
 * Runs the second story stage, in which the player taps balls that fly rightward before they leave
 * the play area. Start reads the shared User, sound and ad controllers from AppController and
 * fills two pools of spawn-point indices. Four seconds later, PlayGame starts two repeating
 * timers: CreatorBalls launches balls from the ball pool and CreatorClouds launches clouds from
 * the cloud pool. Update handles taps and OnTriggerExit2D handles escaped balls; both change the
 * User's lives and counters and refresh the view. The run ends in GameOver when lives reach 0, or
 * in LevelComplete when the capture quota is met, which loads Stage3. Both endings cancel the
 * timers and set gameOver.
 */
using Vellazo;
using GooglePlayGames;
using System.Collections.Generic;
using UnityEngine;

namespace Vellazo
{

    public class StageControllerStage2 : MonoBehaviour {
        /// <summary>
        /// Ball prefabs. CreatorBalls picks one uniformly and draws again, once, if index 9 comes
        /// up.
        /// </summary>
        public GameObject[] balls;
        public GameObject[] Clouds;
        /// <summary>
        /// Spawn anchors for balls. They are chosen by index through positionInitialBallsAux, so
        /// each anchor is used once per cycle.
        /// </summary>
        public GameObject[] positionInitialBalls;
        public GameObject[] positionInitialClouds;

        /// <summary>
        /// Rare prefab that CreatorBalls spawns instead of a normal ball, at most once per
        /// 50-second cooldown.
        /// </summary>
        public GameObject ballsWhite;

        private AppController appController;
        private User user;
        private SoundController soundController;
        private Stage2ViewController stageViewController;
        private PublicityController publicityController;

        public GameObject cloudInitialPosition;
        public GameObject cloudInitial;
        /// <summary>
        /// Blocks tap handling in Update. It is set at game end and also by PauseGame while the
        /// game is paused.
        /// </summary>
        private bool gameOver;
        /// <summary>
        /// Amount added to speedBall every 12 spawns. Start overwrites it (2 on hard, 1 otherwise),
        /// so the inspector value is not used.
        /// </summary>
        public float velocityBallIncrement = 1f;

        /// <summary>
        /// Number of spawns since the last speed step; CreatorBalls resets it to 0 after each step.
        /// </summary>
        private int count = 0;
        private int countTime = 0;


        /// <summary>
        /// Magnitude of the push given to each new ball. It only grows during a run.
        /// </summary>
        public float speedBall = 250f;
        public float speedCloud = 45f;
        /// <summary>
        /// Seconds between ball spawns. It drops to 0.35 and then 0.30 as speedBall passes 300 and
        /// 350.
        /// </summary>
        private float timeBall = 0.4f;
        private float timeCloud = 15f;


        /// <summary>
        /// Balls still in play, used to freeze them when the run ends. An entry is removed before
        /// its ball is destroyed.
        /// </summary>
        private List<GameObject> ballsList = new List<GameObject>();
        private List<GameObject> cloudList = new List<GameObject>();

        /// <summary>
        /// Spawn-point indices not yet used in the current cycle; drawing from here samples without
        /// replacement.
        /// </summary>
        private List<int> positionInitialBallsAux = new List<int>();
        private List<int> positionInitialCloudsAux = new List<int>();

        /// <summary>
        /// One-shot guards so that each interval change in CreatorBalls happens once.
        /// </summary>
        private bool instantiateBall = true;
        private bool instantiateBall2 = true;

        public dfLabel label;

        private GameanalyticsController gameanalyticsController = new GameanalyticsController();


        public dfButton buttonPause;
        public dfLabel labelPause;
        /// <summary>
        /// Texture of the most recently tapped ball, passed to the score view and the tap effect.
        /// It is null until the first tap.
        /// </summary>
        private Texture textureBall;

        public GameObject EffectBall;


        /// <summary>
        /// White-ball cooldown flag, cleared on spawn and set again by EnableBallWhite 50 seconds
        /// later.
        /// </summary>
        private bool enableBallWhite = true;

        void Start(){
            appController = AppController.GetInstance();
            if(appController != null){
                user = appController.user;
                soundController = appController.soundController;
                publicityController = appController.publicityController;
                
            }

            // Hard doubles the speed step. Any other setting, including no difficulty flag, uses
            // 1.
            if(user.difficultyHard){
                velocityBallIncrement = 2f;
            }else{
                velocityBallIncrement = 1f;
            }

            
            GameObject objectStage = GameObject.Find("StageViewController");
            if (objectStage != null) {
                stageViewController = objectStage.GetComponent<Stage2ViewController>();
                stageViewController.UpdateLife();
                // textureBall is still null here, so the score view is refreshed without a ball
                // texture.
                stageViewController.UpdateScore(textureBall);
            }

            // Sets the shader on the prefab's material; CreateEffectBalls sets it again on each
            // clone.
            EffectBall.gameObject.GetComponent<ParticleSystem>().renderer.material.shader = Shader.Find("Mobile/Particles/Alpha Blended");
            // Moves this object to the right edge, at mid-height, 10 units from the camera.
            // OnTriggerExit2D on this object decides when a ball counts as lost.
            transform.position = Camera.main.ViewportToWorldPoint(new Vector3(1, 0.5f, 10));

            ListRandomBalls();
            ListRandomClouds();

            // PlayGame hides the intro message and starts spawning after this delay.
            Invoke("PlayGame", 4f);

            /*PROGRAMMING THIS IN 4 SECONDS*/

        }

        void PlayGame() {

            if (cloudInitialPosition != null) {
                CloudInitial();
            }
            stageViewController.isVisibleMessage(false, null);
            // The first ball comes timeBall (0.4 s) after PlayGame and the first scheduled cloud
            // after 15 s.
            InvokeRepeating("CreatorBalls", timeBall, timeBall);
            InvokeRepeating("CreatorClouds", timeCloud, timeCloud);

        }


        void CloudInitial() {
            GameObject cloud = (GameObject)Instantiate(cloudInitial, cloudInitialPosition.transform.position, Quaternion.identity);
            cloudList.Add(cloud);
        }

        void Update()  {
            if (Input.GetMouseButtonDown(0) == true && gameOver == false) {
                // A zero-direction ray acts as a point query that returns every collider under the
                // tap.
                RaycastHit2D[] hits = Physics2D.RaycastAll(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);

                // A tap over two or more overlapping colliders is ignored entirely, so at most one
                // object is handled per tap.
                if (hits.Length > 1) {
                    return;
                }
                
                for (int i = 0; i < hits.Length; i ++) {
                    RaycastHit2D hitObject = hits[i];
                    if (hitObject.collider != null) {
                        // Only layer 8 objects react to taps; hits on anything else do nothing.
                        if (hitObject.collider.gameObject.layer == 8) {

                            if (hitObject.collider.gameObject.tag == "1") {
                                // Unlocked only while Play Games is signed in. Otherwise the flag
                                // stays false and a later tag "1" tap tries again.
                                if (!user.achievementBlock[1] && ((PlayGamesPlatform)Social.Active).IsAuthenticated()) {
                                    user.achievementBlock[1] = true;
                                    Persistence.SaveToDisk(user, "User");
                                    appController.achievementsController.UnlockLogro2();
                                }
                            }

                            // This must be read before UpdateScore and CreateEffectBalls below,
                            // which both use it.
                            textureBall = hitObject.collider.gameObject.GetComponent<SpriteRenderer>().sprite.texture;

                            // A tag "2" ball adds a life here, then also takes the else branch
                            // below, so it counts as a capture with the white-ball sound.
                            if (hitObject.collider.gameObject.tag == "2") {
                                user.life++;
                                stageViewController.UpdateLife();
                            }

                            // A tag "1" ball costs a life but still counts toward the quota and
                            // the story total.
                            if (hitObject.collider.gameObject.tag == "1") {
                                soundController.PlaySoundErrorBall();
                                user.life--;
                                user.ballsCaptured++;
                                user.ballsCapturedStory++;

                                stageViewController.UpdateLife();
                                stageViewController.UpdateScore(textureBall);

                                // The ball is removed from the list before Destroy so that
                                // GameOver's Sleep loop skips it. CreateEffectBalls reads its
                                // position before it is destroyed.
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

                                user.ballsCapturedStory++;


                            }

                            // Lifetime story thresholds of 5000 and 10000 captures. Each is gated
                            // by its own achievementBlock slot, so the save and the unlock happen
                            // once.
                            if (user.ballsCapturedStory >= 5000 )
                            {  if (!user.achievementBlock[2] && ((PlayGamesPlatform)Social.Active).IsAuthenticated())
                                {
                                    user.achievementBlock[2] = true;
                                    Persistence.SaveToDisk(user, "User");
                                    appController.achievementsController.UnlockLogro3();
                                }   }

                            if (user.ballsCapturedStory >= 10000)
                            {  if (!user.achievementBlock[4] && ((PlayGamesPlatform)Social.Active).IsAuthenticated())
                                {
                                    user.achievementBlock[4] = true;
                                    Persistence.SaveToDisk(user, "User");
                                    appController.achievementsController.UnlockLogro5();
                                }  }

                            // Per-run quota. ballsCaptured grows on every tapped layer 8 ball,
                            // whatever its tag.
                            if (user.ballsCaptured >= user.maxBallsCapturedStage2) {
                                LevelComplete();
                            }
                        }
                    }
                }

                
             }

        }

        void CreateEffectBalls(GameObject ball) {
            // Keeps the tapped ball's x and y and places the effect at a fixed z of -8.
            GameObject effectBall = (GameObject)Instantiate(EffectBall, new Vector3(ball.transform.position.x, ball.transform.position.y, -8f), Quaternion.identity);

            effectBall.gameObject.GetComponent<ParticleSystem>().renderer.material.shader = Shader.Find("Mobile/Particles/Alpha Blended");
            effectBall.gameObject.GetComponent<ParticleSystem>().renderer.material.mainTexture = textureBall;


        }

        //PLAY
        void CreatorBalls() {
            // Once the quota is met, the timer keeps firing but spawns nothing.
            if(user.ballsCaptured >= user.maxBallsCapturedStage2){
                return;
            }

            // Worked numbers: count reaches 12 on call 12, so call 13 applies the first step and
            // sets count back to 1. Steps then land on calls 13, 25, 37 and so on. Going from 250
            // to 300 with a step of 1 takes 50 steps, reached on call 601, which is about 240 s at
            // 0.4 s per call.
            if (count == 12) {
                speedBall += velocityBallIncrement;
                count = 0;
            }

            count += 1;

            if (speedBall >= 300 && instantiateBall) {
                instantiateBall = false;
                timeBall = 0.35f;
                // The timer is cancelled and registered again so that the shorter interval takes
                // effect; the next call comes timeBall seconds later.
                CancelInvoke("CreatorBalls");
                InvokeRepeating("CreatorBalls", timeBall, timeBall);
            }

            if (speedBall >= 350 && instantiateBall2) {
                instantiateBall2 = false;
                timeBall = 0.30f;
                CancelInvoke("CreatorBalls");
                InvokeRepeating("CreatorBalls", timeBall, timeBall);
            }

            label.Text = speedBall + " V "+ timeBall;

            // Draws from the pool of unused spawn points. positionInitialBalls must have at least
            // one entry, or the pool stays empty.
            int indexPosition = Random.Range(0, positionInitialBallsAux.Count);

            // Only one redraw, so index 9 can still come out of the second draw.
            int ballIndex = Random.Range(0, balls.Length);
            if(ballIndex == 9){
                ballIndex = Random.Range(0, balls.Length);
            }

            GameObject ball = null;

            // The integer Random.Range excludes its maximum, giving 0 to 150, so while enabled
            // each spawn has a 1 in 151 chance of being white.
            int whiteBall = Random.Range(0, 151);

            if (whiteBall == 100 && enableBallWhite) {
                enableBallWhite = false;
                Invoke("EnableBallWhite", 50f);
                ball = (GameObject)Instantiate(ballsWhite, positionInitialBalls[positionInitialBallsAux[indexPosition]].transform.position, Quaternion.identity);
            }
            else {
                ball = (GameObject)Instantiate(balls[ballIndex], positionInitialBalls[positionInitialBallsAux[indexPosition]].transform.position, Quaternion.identity);
            }

            // Refilling only when the pool is empty means, for example, that 4 anchors are each
            // used once over 4 consecutive spawns before any repeats.
            positionInitialBallsAux.RemoveAt(indexPosition);
            if( positionInitialBallsAux.Count == 0){
                ListRandomBalls();
            }

            if (ball != null) {
                ballsList.Add(ball);
                // The push is applied once at spawn; after that, physics carries the ball.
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
            // Uses the same pool-without-replacement scheme as the balls, with a constant leftward
            // push and no spin.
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
        /// Appends the indices 0 to n-1. It is called only at Start and when the pool is empty, so
        /// no index appears twice.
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
            // If both difficulty flags are set, "Normal" wins; if neither is set, the label stays
            // empty.
            string difficulty = string.Empty;
            if(user.difficultyHard){
                difficulty = "Hard";
            }
            if (user.difficultyNormal) {
                difficulty = "Normal";
            }
            gameanalyticsController.SendAnalytics("StoryLose", "Balls Capture " + user.ballsCaptured + " Stage2 Difficulty " + difficulty);
            publicityController.ShowInterstitial();
            CancelInvoke("CreatorBalls");
            CancelInvoke("CreatorClouds");

            gameOver = true;
            Persistence.SaveToDisk(user,"User");

            // Sleep freezes the remaining balls where they are behind the game-over panel.
            foreach (var item in ballsList) {
                item.rigidbody2D.Sleep();
            }

            // The game-over panel appears 1 s after the ending.
            Invoke("activePanel", 1f);
        }

        /// <summary>
        /// Unlike GameOver, this sends no analytics and does not save the user.
        /// </summary>
        void LevelComplete() {

            CancelInvoke("CreatorBalls");
            CancelInvoke("CreatorClouds");

            gameOver = true;

            foreach (var item in ballsList) {
                item.rigidbody2D.Sleep();
            }
            stageViewController.isVisibleMessage(true, "Level Complete");
            // The 2 s delay leaves the "Level Complete" message on screen before Stage3 loads.
            Invoke("LoadLevelComplete", 2f);
        }

        void LoadLevelComplete() {
            Application.LoadLevel("Stage3");
        }


        void activePanel() {
            stageViewController.isVisiblePanelGameOver(true);
        }

        public void PauseGame() {  
            // Ignored once lives reach 0. Invoke timers use scaled time, so a timeScale of 0 also
            // halts the spawners and cooldowns. gameOver is reused here to block taps while
            // paused.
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

        public void RetryGame() {
            soundController.PlaySoundButton();

            // Retrying reloads the scene named "Stage1".
            Application.LoadLevel("Stage1");
        }

        void OnTriggerExit2D(Collider2D other) {
            // A layer 8 ball without tag "1" or "2" that leaves this trigger costs a life. Tagged
            // balls leaving are removed without penalty, and non-layer-8 objects are ignored.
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
