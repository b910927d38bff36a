/*
 * Drives the main menu. It drops 45 random balls from two alternating spawn points, then releases
 * the floor, the left wall and the left leg so the balls fall away. Half a second later it freezes
 * the floor and leg again. After hard mode is unlocked, it shows a difficulty toggle that switches
 * between Normal and Hard and changes the per-stage ball targets. A sound toggle switches the
 * background music. Both settings are saved to the User file at once.
 */
using UnityEngine;
using System.Collections.Generic;
using GooglePlayGames;
using UnityEngine.SocialPlatforms;

namespace Vellazo
{
	public class MainMenuController : MonoBehaviour 
	{
		public GameObject[] ballsMenu;
		public GameObject[] positionBallMenu;
		public GameObject wallsLeft;
		public GameObject legLeft;
		public GameObject Floor;

		//Buttons Dif
		public dfButton buttonChangeDifficulty;
		public dfPanel panelDifficulty;

		//Buttons Sound
	    public dfButton buttonSound;

		//Controllers
		private AppController appController;
		private User user;
		private SoundController soundController;

		//Balls Menu
		private int count = 0;
		private int instantiateBall = 0;
		private List<GameObject> ballsMenuAll = new List<GameObject>();

		void Start() 
		{
			appController = AppController.GetInstance();
			soundController = appController.soundController;
			user = appController.user;

			// difficultyHardBlock is set by the end-game scene after finishing on Normal. Until
			// then, the panel is not made visible here.
			if(user.difficultyHardBlock == true)
			{
				panelDifficulty.IsVisible = true;
				ChangeViewDifficulty();
			}

			SoundActive();
			InvokeRepeating("CreateBallsMenu",0.2f,0.2f);
		}

		private void CreateBallsMenu()
		{
			GameObject ballInstantiate = (GameObject)Instantiate(ballsMenu[Random.Range(0,ballsMenu.Length)],positionBallMenu[instantiateBall].transform.position,Quaternion.identity);
			ballsMenuAll.Add(ballInstantiate);

			count++;
			// Spawns alternate between the first two positions. 45 calls at 0.2 s take about nine
			// seconds.
			if(instantiateBall == 1)
			{
				instantiateBall = 0;
			}
			else
			{
				instantiateBall++;
			}

			if(count >= 45)
			{
				//Se termina de llamar al metodo que crean las pelotitas
			   	CancelInvoke("CreateBallsMenu");
				//Se envia las bolitas hacia abajo y que deja de aparecer y eleven la pared de la derecha
			    Floor.GetComponent<Rigidbody2D>().isKinematic = false;
				//Se envia la pared de la izquierda hacia arriba
    			wallsLeft.GetComponent<Rigidbody2D>().isKinematic = false;
				//Se rota la bandeja de anclado y se envia hacia arriba
			    legLeft.transform.Rotate(0,0,-90);
			    legLeft.GetComponent<Rigidbody2D>().isKinematic = false;
			    //Tiempo de duracion del efecto
			    Invoke("FinAnimation",0.5f);

			    // The first finished drop while signed in unlocks the first achievement. The flag
			    // is saved before reporting, so this happens only once.
			    if(((PlayGamesPlatform)Social.Active).IsAuthenticated() == true && user.achievementBlock[0] == false)
				{
					user.achievementBlock[0] = true;
					Persistence.SaveToDisk(user, "User");

					appController.achievementsController.UnlockLogro1();
				}
			}
		}

		private void FinAnimation()
		{
			// Once the 0.5 s effect ends, the floor and leg stop responding to gravity again,
			// while the left wall stays dynamic.
			Floor.GetComponent<Rigidbody2D>().isKinematic = true;
    		legLeft.GetComponent<Rigidbody2D>().isKinematic = true;
		}

		//Evita que se caigan las pelotitas por el lado izquierdo
		void OnTriggerEnter2D(Collider2D other)
		{
			// A ball on layer 12 that enters this trigger gets a gravityScale of -1, so it rises
			// instead of falling.
			if(other.gameObject.layer == 12)
			{
				other.gameObject.GetComponent<Rigidbody2D>().gravityScale = -1;
			}
		}
		
		/**
	     * Buttons
	     **/
	    public void ChangeViewDifficulty()
	    {
	    	// Normal wins if both flags are set. With neither set, the label is left unchanged.
	    	if(user.difficultyNormal == true)
	    	{
				buttonChangeDifficulty.Text = "Normal";
	    	}
	    	else if(user.difficultyHard == true)
	    	{
	    		buttonChangeDifficulty.Text = "Hard";
	    	}
	    }

	    public void ChangeDifficulty()
	    {
	    	soundController.PlaySoundButton();

	    	if(user.difficultyNormal == true)
	    	{
	    		user.difficultyNormal = false;
	    		user.difficultyHard = true;
	    		buttonChangeDifficulty.Text = "Hard";

				// Hard raises the stage targets from 400/800/1150 to 500/1000/1450, and switching
				// back restores the Normal values.
				user.maxBallsCapturedStage1 = 500;
				user.maxBallsCapturedStage2 = 1000;
				user.maxBallsCapturedStage3 = 1450;

	    		Persistence.SaveToDisk(user, "User");
	    	}
	    	else if(user.difficultyHard == true)
	    	{
	    		user.difficultyNormal = true;
	    		user.difficultyHard = false;
	    		buttonChangeDifficulty.Text = "Normal";

				user.maxBallsCapturedStage1 = 400;
				user.maxBallsCapturedStage2 = 800;
				user.maxBallsCapturedStage3 = 1150;

	    		Persistence.SaveToDisk(user, "User");
	    	}
	    }

	    public void SoundOnOff()
	    {
	    	soundController.PlaySoundButton();

	    	if(user.soundActive == true)
	    	{
	    		user.soundActive = false;
	    		soundController.StopSoundBackground();
	    	}
	    	else
	    	{
	    		user.soundActive = true;
	    		soundController.PlaySoundBackground();
	    	}

	    	SoundActive();

	    	// If the save fails, the change still holds in memory for this session.
	    	if(Persistence.SaveToDisk(user, "User") == true)
	    	{
	    	}
	    }

	    /// <summary>
	    /// Called from Start and after each toggle so the button sprite matches user.soundActive.
	    /// </summary>
	    private void SoundActive()
	    {
	    	if(user.soundActive == true)
	    	{
	    		buttonSound.GetComponent<dfInteractiveBase>().BackgroundSprite = "soundButtonsBackgroundEnable";
	    	}
	    	else
	    	{
	    		buttonSound.GetComponent<dfInteractiveBase>().BackgroundSprite = "soundButtonsBackgroundDisable";
	    	}
	    }
	}
}
