namespace GooglePlayGames.BasicApi
{
	/// <summary>
	/// Where a leaderboard listing starts.
	/// </summary>
	public enum LeaderboardStart
	{
		/// <summary>
		/// Starts at 1, so default(LeaderboardStart) is 0 and not a named member.
		/// </summary>
		TopScores = 1,
		PlayerCentered = 2
	}
}
