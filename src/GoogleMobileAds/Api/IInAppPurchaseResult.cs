/*
 * Completed purchase result exposing its product id and a FinishPurchase step.
 */
namespace GoogleMobileAds.Api
{
	public interface IInAppPurchaseResult  {
		void FinishPurchase();
		string ProductId {get;}
	}
}
