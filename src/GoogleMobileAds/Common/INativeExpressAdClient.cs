using GoogleMobileAds.Api;
using System;

namespace GoogleMobileAds.Common
{
	/// <summary>
	/// Load, show, hide and destroy all act on the view made by CreateNativeExpressAdView.
	/// </summary>
	internal interface INativeExpressAdClient
	{
		// Native Express Ad callback handlers
		event EventHandler<EventArgs> OnAdLoaded;
		event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		event EventHandler<EventArgs> OnAdOpening;
		event EventHandler<EventArgs> OnAdClosed;
		event EventHandler<EventArgs> OnAdLeavingApplication;

		// Creates a native express ad view.
		void CreateNativeExpressAdView(String adUnitId, AdSize adSize,
			AdPosition position);

		/// <summary>
		/// This overload places the view at x, y instead of at a preset AdPosition.
		/// </summary>
		void CreateNativeExpressAdView(String adUnitId, AdSize adSize,
			int x, int y);

		// Loads a native express ad view.
		void LoadAd(AdRequest request);

		// Shows the native express ad view.
		void ShowNativeExpressAdView();

		// Hides the native express ad view.
		void HideNativeExpressAdView();

		// Destroy the native express ad view.
		void DestroyNativeExpressAdView();
	}
}
