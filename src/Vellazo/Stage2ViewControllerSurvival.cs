/*
 * Keeps the survival stage 2 display in step with the user's state. The host fills the public
 * control fields before Start runs. Start caches the user and sound controller from AppController
 * and reads the life bar's full width. The update methods then rewrite the bars and labels from
 * the user's life and captured balls, with the score measured against the survival stage 2
 * maximum.
 */
using UnityEngine;
/*
 * Clase encargada de manejar los diferentes objetos grafico que son modificados durante la partida
 * */
namespace Vellazo {
	public class Stage2ViewControllerSurvival : MonoBehaviour {
		
		public dfProgressBar progressBarLife;
		public dfProgressBar progressBarScore;
		
		public dfLabel life;
		public dfLabel score;
		public dfLabel message;
		public dfPanel panelGameOver; 
		public dfTextureSprite spriteBall;		
		
		private AppController appController;
		private User user;
		private SoundController soundController;
		
		private dfTweenFloat tweenFloat;
		private float sizeBarLife;

		void Start () {
			appController = AppController.GetInstance ();
			
			if(appController!=null){
			    user = appController.user;
				soundController = appController.soundController;
			}			
			
			// Read once here, so the bar must already be sized.
			sizeBarLife = progressBarLife.Width;
			tweenFloat = progressBarLife.GetComponent<dfTweenFloat>();
		}
		
		public void EffectLife(){
			tweenFloat.EndValue = sizeBarLife;
			tweenFloat.Play();		
		}

		public void isVisiblePanelGameOver(bool visible){
			panelGameOver.IsVisible = visible;
		}

		/// <summary>
		/// A null msg keeps the earlier text, so isVisibleMessage(true) alone shows whatever the
		/// label held, such as the host's 'Ready'.
		/// </summary>
		public void isVisibleMessage(bool visible, string msg = null){
			if(msg != null){
				message.Text = msg;				
			}
			
			message.IsVisible = visible;		   
		}
		
		public void UpdateLife() {
			EffectLife();
			// The tween has just been sent to the full width saved in Start; the bar then takes
			// the life-to-maxlife ratio, and the label shows life followed by a space.
			progressBarLife.Value = user.life / user.maxlife;
			life.Text = user.life + " ";
		}
		
		public void UpdateScore(Texture spriteBallAux) {
			progressBarScore.Value = user.ballsCaptured / user.maxBallsCapturedSurvivalStage2;
			score.Text = user.ballsCaptured + " ";
			spriteBall.Texture = spriteBallAux;
		}

		public void OnButtonCLickMenu() {
			soundController.PlaySoundButton();
			Application.LoadLevel ("MainMenu");
		}
	}
}
