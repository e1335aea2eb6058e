namespace GooglePlayGames.BasicApi.Nearby
{
	/// <summary>
	/// Listener for this application to contact while doing discovery.
	/// </summary>
	public interface IDiscoveryListener
	{
		void OnEndpointFound(EndpointDetails discoveredEndpoint);
		/// <summary>
		/// Only the id is given, so keep found endpoints keyed by id to match it.
		/// </summary>
		void OnEndpointLost(string lostEndpointId);
	}
}
