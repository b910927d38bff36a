/*
 * Scrolls the credits list by 4 units every 0.1 seconds, starting after one second, until the
 * position reaches 590. A press on the list pauses the scroll and releasing it resumes. Escape and
 * the menu button both play the button sound and load MainMenu.
 */
using UnityEngine;

namespace Vellazo
{
	public class CreditsController : MonoBehaviour 
	{
	    public dfListbox listboxCredits;
		
		//Controllers
		private AppController appController;
	    private SoundController soundController;
	    
		private bool checkCompleteScroll;

		void Start() 
		{
			appController = AppController.GetInstance();
			if(appController != null)
			{
				soundController = appController.soundController;
			}

	    	InvokeRepeating("AutoScroll",1f,0.1f);
		}

		void Update()
		{
	        if(Input.GetKeyDown(KeyCode.Escape))
	        {
	        	soundController.PlaySoundButton();
	            Application.LoadLevel("MainMenu");
	        } 
		}

	    /**
	     * CLICKS - SCROLL
	     **/
	    public void OnButtonClikUp()
	    {
	        // The flag is true only while auto-scroll is stopped, by a press or at the end. A
	        // release therefore restarts a stopped timer and never starts a second one.
	        if(checkCompleteScroll == true)
	        {
	        	checkCompleteScroll = false;
	        	InvokeRepeating("AutoScroll",1f,0.1f);
	        }
	    }

	    public void OnButtonClikDown()
	    {
	        CancelInvoke ("AutoScroll");
	        checkCompleteScroll = true;
	    }

	    public void AutoScroll()
	    {
	        listboxCredits.ScrollPosition += 4f;
	        if (listboxCredits.ScrollPosition >= 590f)
	        {
	            checkCompleteScroll = true;
	            CancelInvoke("AutoScroll");
	        }
	    }

	    public void OnButtonClikMenu()
	    {
	    	soundController.PlaySoundButton();
	        Application.LoadLevel("MainMenu");
	    }
	}
}
