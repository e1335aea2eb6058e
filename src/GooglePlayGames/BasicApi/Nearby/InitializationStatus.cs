namespace GooglePlayGames.BasicApi.Nearby
{
	/// <summary>
	/// Initialization status returned by <see cref="GooglePlayGames.BasicApi.Nearby.INearbyConnectionClient.Initialize()"/>
	/// </summary>
	public enum  InitializationStatus
	{
		/// <summary>
		/// Success is 0 and so the default; an unset status reads as success.
		/// </summary>
		Success,
		VersionUpdateRequired,
		InternalError,
	}
}
