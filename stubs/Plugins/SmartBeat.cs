// Stand-in for the SmartBeat SDK (SmartBeat.SmartBeat, crash reporting): every call does nothing.
namespace SmartBeat
{
	public static class SmartBeat
	{
		public static void init(string apiKey, bool enabled)
		{
		}

		public static void enableLog()
		{
		}

		public static void setUserId(string userId)
		{
		}

		public static void addExtraData(string key, string value)
		{
		}

		public static void leaveBreadcrumb(string breadcrumb)
		{
		}

		public static void onPause(bool pause)
		{
		}
	}
}
