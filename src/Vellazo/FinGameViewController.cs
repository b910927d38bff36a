/*
 * Game-over screen whose menu button plays the click sound and loads MainMenu, using the sound
 * controller that Start takes from AppController.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
namespace Vellazo {
	/*
	 * Clase Encargada de la vista cuando el juego termina
	 * */
	public class FinGameViewController : MonoBehaviour {

		private AppController appController;		
		private SoundController soundController;

		void Start () {
			appController = AppController.GetInstance();
			if(appController!=null){
				soundController = appController.soundController;
			}
		}
	
		public void OnMouseClickMenu() {
			// soundController is set only if AppController.GetInstance returned an instance in
			// Start.
			soundController.PlaySoundButton();
			Application.LoadLevel ("MainMenu");
		}
	}
}
