using System;

namespace GooglePlayGames
{
	/// <summary>
	/// This class is responsible for providing methods to get the accessToken
	/// email and user Auth code.
	/// </summary>
	internal interface TokenClient
	{
		/// <summary>
		/// Gets the email.
		/// Blocks
		/// </summary>
		/// <returns>The email.</returns>
		string GetEmail();

		/// <summary>
		/// Non-blocking form of GetEmail; the status code tells success from failure.
		/// </summary>
		void GetEmail(Action<GooglePlayGames.BasicApi.CommonStatusCodes, string> callback);

		/// <summary>
		/// Gets the access token.
		/// </summary>
		/// <returns>The access token.</returns>
		string GetAccessToken();

		/// <summary>
		/// Gets the Id token asynchronously.
		/// </summary>
		/// <param name="serverClientId">Server client identifier.</param>
		/// <param name="idTokenCallback">ID callback.</param>
		void GetIdToken(string serverClientId, Action<string> idTokenCallback);

		/// <summary>
		/// Sets the rationale message to use for requesting the email permission.
		/// If not set, the default rationale will be used instead.
		/// This method can be called at anytime before a call to
		/// <see cref="GetEmail"/>
		/// </summary>
		/// <param name="rationale">The message ask the player on why this provider
		/// is requesting the email permission.</param>
		void SetRationale(string rationale);
	}
}
