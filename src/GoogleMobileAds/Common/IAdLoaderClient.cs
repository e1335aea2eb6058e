/*
 * Ad loader client: LoadAd takes an AdRequest, and two events report a load failure or a loaded
 * custom native template.
 */
using GoogleMobileAds.Api;
using System;

namespace GoogleMobileAds.Common
{
	internal interface IAdLoaderClient
	{
		// AdLoader callback handlers
		event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		event EventHandler<CustomNativeEventArgs> OnCustomNativeTemplateAdLoaded;

		void LoadAd(AdRequest request);
	}
}
