/*
 * Lets the player pick a survival stage. Start caches the sound controller from AppController, and
 * each button method plays the click sound and then asks for the matching scene by name, from
 * Stage1Survival to Stage4Survival, or MainMenu. The names must match the ones the host registers.
 */
using UnityEngine;
/*
 * Este Controlador nos lleva a las etapas del modo Survival
 */
namespace Vellazo {
	public class SurvivalViewController : MonoBehaviour {

		private AppController appController;
		private SoundController soundController;

		void Start () {
			appController = AppController.GetInstance ();
			soundController = appController.soundController;
		}

		public void OnButtonClikStage1(){
			soundController.PlaySoundButton();
			Application.LoadLevel ("Stage1Survival");
		}

		public void OnButtonClikStage2(){
			soundController.PlaySoundButton();
			Application.LoadLevel ("Stage2Survival");
		}

		public void OnButtonClikStage3(){
			soundController.PlaySoundButton();
			Application.LoadLevel ("Stage3Survival");
		}

		public void OnButtonClikStage4(){
			soundController.PlaySoundButton();
			Application.LoadLevel ("Stage4Survival");
		}

		public void OnButtonClikMenu(){
			soundController.PlaySoundButton();
			Application.LoadLevel ("MainMenu");
		}
	}
}
