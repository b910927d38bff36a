/*
 * Creates the application singleton while the loading scene shows, then loads MainMenu after three
 * seconds.
 */
using UnityEngine;
using GooglePlayGames;
using UnityEngine.SocialPlatforms;

namespace Vellazo
{
	public class LoadingController : MonoBehaviour 
	{
		//Controllers
		private AppController appController;

		void Start()
		{
			appController = AppController.GetInstance();

			Invoke("LoadingData",3f);
		}

		private void LoadingData()
		{	
	        Application.LoadLevel("MainMenu"); 	
		}
	}
}
