// Stand-in for the Google Mobile Ads plug-in (GoogleMobileAds.Api; an ad service, not rebuilt):
// every request, show, hide and destroy is printed instead of sent.
using System;

namespace GoogleMobileAds.Api
{
	public enum AdPosition { Top, Bottom }

	public class AdSize
	{
		public static readonly AdSize Banner = new AdSize(320, 50);
		public static readonly AdSize SmartBanner = new AdSize(0, 0);

		public AdSize(int width, int height) { }
	}

	public class AdRequest
	{
		public class Builder
		{
			public AdRequest Build() => new AdRequest();
		}
	}

	public class BannerView
	{
		readonly string adUnitId;

		public BannerView(string adUnitId, AdSize adSize, AdPosition position) => this.adUnitId = adUnitId;

		public void LoadAd(AdRequest request) => Console.WriteLine("Ads: banner " + adUnitId + " loaded");
		public void Show() => Console.WriteLine("Ads: banner " + adUnitId + " shown");
		public void Hide() => Console.WriteLine("Ads: banner " + adUnitId + " hidden");
	}

	public class InterstitialAd
	{
		readonly string adUnitId;
		bool loaded;

		public InterstitialAd(string adUnitId) => this.adUnitId = adUnitId;

		public void LoadAd(AdRequest request)
		{
			loaded = true;
			Console.WriteLine("Ads: interstitial " + adUnitId + " loaded");
		}

		public bool IsLoaded() => loaded;

		// Once shown it is no longer loaded.
		public void Show()
		{
			loaded = false;
			Console.WriteLine("Ads: interstitial " + adUnitId + " shown");
		}

		public void Destroy()
		{
			loaded = false;
			Console.WriteLine("Ads: interstitial " + adUnitId + " destroyed");
		}
	}
}
