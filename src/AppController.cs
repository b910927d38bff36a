/*
 * Keeps one application object alive across scenes: it loads the saved User or creates and saves a
 * new one, attaches the achievement, sound and advertising components to itself, and activates
 * Google Play Games. Other scripts reach it through GetInstance, which builds the object on first
 * use. On every scene load it picks which banner is visible by scene index. AuthenticateGoogle
 * signs in and can then open the leaderboard or achievements screen.
 */
using UnityEngine;
using GooglePlayGames;
using UnityEngine.SocialPlatforms;
using Vellazo;

public class AppController : MonoBehaviour 
{
	public const string gameObjectId = "AppController";
	public const string nameFileUserPersistence = "User";

	//Persistence
	public User user {get; set;}

	//Controllers
	public AchievementsController achievementsController { get; private set;}
	public SoundController soundController { get; private set;}
	public PublicityController publicityController { get; private set;}

	//Gameanalytics
	private GameanalyticsController gameanalyticsController = new GameanalyticsController();
	
	//Singleton
	private static AppController appController = null;
	/// <summary>
	/// Lazy singleton. AddComponent runs Awake at once, so user and the controllers are set before
	/// this returns.
	/// </summary>
	public static AppController GetInstance()
	{ 
		if(appController == null)
		{
			GameObject appControllerObject = new GameObject(gameObjectId);
			appController = appControllerObject.AddComponent<AppController>();
		}

		return appController;
	}

	void Awake()
	{
		User userPersistence = (User)Persistence.LoadFromDisk(nameFileUserPersistence);
		if(userPersistence != null)
		{
			user = userPersistence;
		}
		else
		{
			// There is no saved file yet, so the new User is written at once and the next launch
			// loads it.
			user = new User();
			Persistence.SaveToDisk(user, nameFileUserPersistence);
		}

		achievementsController = gameObject.AddComponent<AchievementsController>();
		soundController = gameObject.AddComponent<SoundController>();
		publicityController = gameObject.AddComponent<PublicityController>();

		PlayGamesPlatform.Activate();
        // Keeps the controllers and the loaded user through every Application.LoadLevel call.
        DontDestroyOnLoad(gameObject);
	}

	void Start()
	{
		// A stored 2 is written only after a successful sign-in, so later launches sign in again
		// without a button press.
		if(PlayerPrefs.GetInt("Authenticate") == 2)
		{
			AuthenticateGoogle();
		}
	}

	/// <summary>
	/// Scenes 2 and 10 hide both banners, 1 and 11 show the menu banner, and 3 to 9 show the game
	/// banner. Any other index leaves the banners as they were.
	/// </summary>
	void OnLevelWasLoaded(int level)
    {
    	if(level == 2 || level == 10)
    	{
    		publicityController.DestroyBanners();
    	}

    	if(level == 1 || level == 11)
    	{
    		publicityController.ShowBanner();
    	}

    	if(level == 3 || level == 4 || level == 5 || level == 6 || level == 7 || level == 8 || level == 9)
    	{
    		publicityController.ShowBannerGame();
    	}
	}

	public void AuthenticateGoogle(bool leaderboard = false, bool achievements = false)
	{
		PlayGamesPlatform.Activate();

		// Sign-in is asynchronous, so the screens open only inside this callback after success. A
		// failed sign-in changes nothing, including the stored flag.
		Social.localUser.Authenticate((bool success)=>
		{
			if (success) 
			{
				if(PlayerPrefs.GetInt("Authenticate") != 2)
				{
					PlayerPrefs.SetInt("Authenticate",2);
				}

				if(leaderboard == true)
				{
					gameanalyticsController.SendAnalytics("Ranking","RankingView");
					((PlayGamesPlatform)Social.Active).ShowLeaderboardUI();
				}

				if(achievements == true)
				{
					gameanalyticsController.SendAnalytics("Achievements","AchievementsView");
					((PlayGamesPlatform)Social.Active).ShowAchievementsUI();
				}
			}
			else 
			{
			}
		});
	}
}
