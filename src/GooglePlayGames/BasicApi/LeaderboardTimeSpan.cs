namespace GooglePlayGames.BasicApi
{
	/// <summary>
	/// Time span that a leaderboard covers.
	/// </summary>
	public enum LeaderboardTimeSpan
	{
		/// <summary>
		/// Starts at 1, so default(LeaderboardTimeSpan) is 0 and not a named member.
		/// </summary>
		Daily = 1,
		Weekly = 2,
		AllTime = 3
	}
}
