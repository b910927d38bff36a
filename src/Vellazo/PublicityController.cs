/*
 * Manages Google Mobile Ads. Awake creates and loads an interstitial, a menu banner and a game
 * banner, all anchored at the bottom of the screen. AppController calls ShowBanner, ShowBannerGame
 * or DestroyBanners on each scene load to choose what is visible. Every 60 seconds, an
 * interstitial that has not finished loading is replaced.
 */
using UnityEngine;
using GoogleMobileAds.Api;

namespace Vellazo
{
	public class PublicityController : MonoBehaviour 
	{
		InterstitialAd interstitial;
	    BannerView bannerView;
	    BannerView bannerViewGame;
	    dfLabel banner;
	    dfLabel bannerGame;

		void Awake()
		{
			// The labels are looked up only in the scene that is open when this component is
			// added. A missing label leaves its field null.
			GameObject bannerGO = GameObject.Find("Banner");
			GameObject bannerGameGO = GameObject.Find("BannerGame");

			if(bannerGO != null)
			{
				banner = bannerGO.GetComponent<dfLabel>();
			}

			if(bannerGameGO != null)
			{
				bannerGame = bannerGameGO.GetComponent<dfLabel>();
			}

			Interstitial();
			BannerMainMenu();
			BannerGame();

			InvokeRepeating("LoadInterstitial",60,60);
		}

		void Start() 
		{
		}

		public void BannerMainMenu()
		{
			// Screens at most 480 high or 320 wide get a fixed 300x50 banner. Larger screens use
			// the standard banner size.
			if(Screen.height <= 480 || Screen.width <= 320)
			{
				AdSize adSize = new AdSize(300,50);
				bannerView = new BannerView("YOUR_MENU_BANNER_AD_UNIT_ID", adSize,AdPosition.Bottom);
			}
			else
			{
				bannerView = new BannerView("YOUR_MENU_BANNER_AD_UNIT_ID",AdSize.Banner, AdPosition.Bottom);
			}

			AdRequest request = new AdRequest.Builder().Build();
            bannerView.LoadAd(request);
		}

		public void BannerGame()
		{
			AdSize adSize = bannerGame != null ? new AdSize((int)bannerGame.Width,(int)bannerGame.Height) : AdSize.SmartBanner;
			bannerViewGame = new BannerView("YOUR_GAME_BANNER_AD_UNIT_ID",AdSize.SmartBanner, AdPosition.Bottom);
			
			AdRequest request = new AdRequest.Builder().Build();
            bannerViewGame.LoadAd(request);
		}
		
		public void Interstitial()
		{
			interstitial = new InterstitialAd("YOUR_INTERSTITIAL_AD_UNIT_ID");
            AdRequest request = new AdRequest.Builder().Build();
            interstitial.LoadAd(request);
		}

		public void ShowBanner()
		{
			if(bannerViewGame != null && bannerView != null)
    		{
				bannerViewGame.Hide();
				bannerView.Show();
    		}
		}

		public void ShowBannerGame()
		{
			if(bannerView != null && bannerViewGame != null)
    		{
				bannerView.Hide();
				bannerViewGame.Show();
    		}
		}

		/// <summary>
		/// Hides both banners without destroying them, so a later Show call reuses the loaded
		/// views.
		/// </summary>
		public void DestroyBanners()
		{
			if(bannerView != null && bannerViewGame != null)
    		{
				bannerView.Hide();
				bannerViewGame.Hide();
    		}
		}

		public void ShowInterstitial()
		{
			if(interstitial != null && interstitial.IsLoaded())
			{
				interstitial.Show();
			}
		}

		private void LoadInterstitial()
		{
			// A loaded interstitial is kept until it is shown. One still unloaded after the
			// interval is destroyed and requested again.
			if(interstitial != null && !interstitial.IsLoaded())
			{
				interstitial.Destroy();
				Interstitial();
			}
			else
			{
			}
		}
	}
}
