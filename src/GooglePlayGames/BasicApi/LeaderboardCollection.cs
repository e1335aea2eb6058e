namespace GooglePlayGames.BasicApi
{
	/// <summary>
	/// Which set of players a leaderboard is drawn from.
	/// </summary>
	public enum LeaderboardCollection
	{
		/// <summary>
		/// Starts at 1, so default(LeaderboardCollection) is 0 and not a named member.
		/// </summary>
		Public = 1,
		Social = 2
	}
}
