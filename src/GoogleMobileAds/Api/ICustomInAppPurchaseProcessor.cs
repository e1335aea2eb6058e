/*
 * Handler that is given an ICustomInAppPurchase to process.
 */
namespace GoogleMobileAds.Api
{
	public interface ICustomInAppPurchaseProcessor  {

		void ProcessInAppPurchase(ICustomInAppPurchase purchase);
	}
}
