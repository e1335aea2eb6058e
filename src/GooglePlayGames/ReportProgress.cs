using System;

namespace GooglePlayGames
{
	// The ReportProgress function is to be used when reporting to
	// an achievement or leaderboard.
	// The given argument id, is the stringfy'd version of the
	// cstdint 64.
	internal delegate void ReportProgress (string id, double progress, Action<bool> callback);
}
