namespace GooglePlayGames.BasicApi.Nearby
{
	/// <summary>
	/// Listener which will be invoked when data is sent from another device running GooglePlayGames
    /// and invoking the <see cref="SendMessage(bool, string, string, byte)"/> or <see cref="SendMessageToAll(bool, string, byte)"/>
    /// methods.
	/// </summary>
	public interface IMessageListener
	{
		/// <summary>
		/// Called when any message is received from another application.
		/// </summary>
		/// <param name="remoteEndpointId">Remote endpoint identifier.</param>
		/// <param name="data">Data.</param>
		/// <param name="isReliableMessage">If set to <c>true</c> is reliable message.</param>       
		void OnMessageReceived(string remoteEndpointId, byte[] data,
			bool isReliableMessage);

		/// <summary>
		/// Called when remote endpoint is disconnected.
		/// </summary>
		/// <param name="remoteEndpointId">Remote endpoint identifier.</param>
		void OnRemoteEndpointDisconnected(string remoteEndpointId);
    }
}
