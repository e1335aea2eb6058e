// Stand-in for the Firebase Unity SDK (Firebase, Firebase.Messaging): push messaging.
// The dependencies are always Available. There is no push service: no message ever arrives, and the
// registration token is the app install's: a Guid made on the first start and kept in the data folder
// (firebase_token), raised to each TokenReceived handler as soon as it is attached (inside the `+=`),
// as the SDK reports the token once it has one.
using System;
using System.Collections.Generic;

namespace Firebase
{
	public enum DependencyStatus
	{
		Available,
		UnavailableUpdating,
		UnavailableOther,
	}

	public sealed class FirebaseApp
	{
		public static DependencyStatus CheckDependencies()
		{
			return DependencyStatus.Available;
		}
	}
}

namespace Firebase.Messaging
{
	public sealed class FirebaseNotification
	{
	}

	public sealed class FirebaseMessage
	{
		public string From { get; private set; } = "";
		public FirebaseNotification Notification { get; private set; }
		public IDictionary<string, string> Data { get; private set; } = new Dictionary<string, string>();
	}

	public sealed class MessageReceivedEventArgs : EventArgs
	{
		public MessageReceivedEventArgs(FirebaseMessage message)
		{
			Message = message;
		}

		public FirebaseMessage Message { get; private set; }
	}

	public sealed class TokenReceivedEventArgs : EventArgs
	{
		public TokenReceivedEventArgs(string token)
		{
			Token = token;
		}

		public string Token { get; private set; }
	}

	public static class FirebaseMessaging
	{
		static string s_token;

		static string Token()
		{
			string path = System.IO.Path.Combine(UnityEngine.Application.persistentDataPath, "firebase_token");
			if (s_token == null && System.IO.File.Exists(path)) s_token = System.IO.File.ReadAllText(path).Trim();
			if (string.IsNullOrEmpty(s_token))
			{
				s_token = Guid.NewGuid().ToString("N");
				System.IO.File.WriteAllText(path, s_token);
			}
			return s_token;
		}

		public static event EventHandler<MessageReceivedEventArgs> MessageReceived;

		static EventHandler<TokenReceivedEventArgs> s_tokenReceived;

		public static event EventHandler<TokenReceivedEventArgs> TokenReceived
		{
			add
			{
				s_tokenReceived += value;
				if (value != null)
				{
					value(null, new TokenReceivedEventArgs(Token()));
				}
			}
			remove
			{
				s_tokenReceived -= value;
			}
		}
	}
}
