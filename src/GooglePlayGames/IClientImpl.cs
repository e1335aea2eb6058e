/*
 * Platform hook that creates a PlatformConfiguration and TokenClient, and fetches player stats
 * through a callback using a native API client pointer.
 */
using System;

namespace GooglePlayGames
{
	internal interface IClientImpl
	{
		Native.PInvoke.PlatformConfiguration CreatePlatformConfiguration();

		TokenClient CreateTokenClient(string playerId, bool reset);
		void GetPlayerStats(IntPtr apiClientPtr,
			Action<GooglePlayGames.BasicApi.CommonStatusCodes,
				GooglePlayGames.BasicApi.PlayerStats> callback);
	}
}
