/*
 * A purchase that exposes its product id and records one of four PurchaseResolutionType outcomes.
 */
namespace GoogleMobileAds.Api
{
	public interface ICustomInAppPurchase
	{
		string ProductId  { get; }
		void RecordResolution (PurchaseResolutionType resolution);
	}

	public enum PurchaseResolutionType {
		Failure,
		Success,
		Cancelled,
		InvalidProduct,
	}
}
