// Stand-in for the TUNE SDK (TuneSDK.Tune, TuneEvent: install and event attribution): every
// measurement does nothing; a TuneEvent only holds what the game sets on it.
namespace TuneSDK
{
	public static class Tune
	{
		public static void Init(string advertiserId, string conversionKey)
		{
		}

		public static void SetPackageName(string packageName)
		{
		}

		public static void MeasureSession()
		{
		}

		public static void MeasureEvent(string eventName)
		{
		}

		public static void MeasureEvent(TuneEvent tuneEvent)
		{
		}
	}

	public class TuneEvent
	{
		public string name;
		public double revenue;
		public string currencyCode;
		public string receipt;
		public string advertiserRefId;

		public TuneEvent(string name)
		{
			this.name = name;
		}
	}
}
