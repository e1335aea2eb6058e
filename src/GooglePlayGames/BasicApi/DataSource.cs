namespace GooglePlayGames.BasicApi
{
	/// <summary>
	/// Where to read the data from.
	/// </summary>
	public enum DataSource
	{
		/// Read from the cache and go to network if cache is stale.
		ReadCacheOrNetwork,

		/// Go to the network directly
		ReadNetworkOnly
	}
}
