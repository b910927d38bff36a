/*
 * Creates one AudioSource per named clip on this game object in Start, loading each clip from the
 * "Sound/" resources path, and exposes one play method per clip so the stage controllers can
 * trigger effects. The background source loops and depends on the user's sound setting, while the
 * effect sources stay silent until called.
 */
using UnityEngine;

namespace Vellazo 
{
	public class SoundController : MonoBehaviour
	{
		public const string soundBackground = "Retired_Retro_Retard";
		public const string soundButton = "SoundButton";
		public const string soundBalls = "SoundBalls";
		public const string soundErrorBall = "ErrorBall";
		public const string soundWhiteBall = "WhiteBall";

		private AppController appController;
		private User user;

		private AudioSource sourceBackground;
		private AudioSource sourceButton;
		private AudioSource sourceBalls;
		private AudioSource sourceErrorBall;
		private AudioSource sourceWhiteBall;

		void Start() 
		{
			appController = AppController.GetInstance();
			if(appController != null)
			{
				user = appController.user;
			}

			//AudioSource Background
			sourceBackground = gameObject.AddComponent<AudioSource>();
			// Each clip is looked up by the constant name above, so a constant must match a clip
			// under a Resources/Sound folder.
			sourceBackground.clip = Resources.Load<AudioClip>("Sound/"+soundBackground);
			sourceBackground.volume = 0.3f;
			// Called only after the clip is assigned; it reads user, so user must already be taken
			// from the app controller above.
			PlaySoundBackground();

			//AudioSource Button
			sourceButton = gameObject.AddComponent<AudioSource>();
			sourceButton.clip = Resources.Load<AudioClip>("Sound/"+soundButton);
			sourceButton.playOnAwake = false;

			//AudioSource Balls
			sourceBalls = gameObject.AddComponent<AudioSource>();
			sourceBalls.clip = Resources.Load<AudioClip>("Sound/"+soundBalls);
			sourceBalls.playOnAwake = false;

			//AudioSource ErrorBall
			sourceErrorBall = gameObject.AddComponent<AudioSource>();
			sourceErrorBall.clip = Resources.Load<AudioClip>("Sound/"+soundErrorBall);
			sourceErrorBall.playOnAwake = false;

			//AudioSource WhiteBall
			sourceWhiteBall = gameObject.AddComponent<AudioSource>();
			sourceWhiteBall.clip = Resources.Load<AudioClip>("Sound/"+soundWhiteBall);
			sourceWhiteBall.playOnAwake = false;
		}

		public void PlaySoundBackground()
		{
			// Only the background checks soundActive; the effect methods below play regardless of
			// the setting, and Stop works whatever the flag.
			if(user.soundActive)
			{
				sourceBackground.loop = true;
				sourceBackground.Play();
			}
		}

		public void StopSoundBackground()
		{
			sourceBackground.Stop();
		}

		public void PlaySoundButton()
		{
			sourceButton.Play();
		}

		public void PlaySoundBalls()
		{
			sourceBalls.Play();
		}

		public void PlaySoundErrorBall()
		{
			sourceErrorBall.Play();
		}

		public void PlaySoundWhiteBall()
		{
			sourceWhiteBall.Play();
		}
	}
}
