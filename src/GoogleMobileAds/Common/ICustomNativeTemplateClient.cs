using System.Collections.Generic;

namespace GoogleMobileAds.Common
{
	// Interface for native custom format ads.
	internal interface ICustomNativeTemplateClient
	{
		// Get CustomNativeTemplate id.
		string GetTemplateId();
		// Get the image corresponding to the passed key.
		byte[] GetImageByteArray(string key);
		// Get all available asset names
		List<string> GetAvailableAssetNames();
		// Get the string corresponding to the passed key.
		string GetText(string key);
		// Performs the click action.
		void PerformClick(string assetName);
		// Records impressions on a native custom format ad.
		void RecordImpression();
	}
}
