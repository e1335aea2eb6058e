// Stand-in for the Firebase Unity SDK (Firebase, Firebase.Messaging): push messaging.
// The dependencies are always Available. There is no push service: no message ever arrives, and the
// registration token is a Guid made once per process, raised to each TokenReceived handler as soon as
// it is attached (inside the `+=`), as the SDK reports the token once it has one.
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
		static readonly string s_token = Guid.NewGuid().ToString("N");

		public static event EventHandler<MessageReceivedEventArgs> MessageReceived;

		static EventHandler<TokenReceivedEventArgs> s_tokenReceived;

		public static event EventHandler<TokenReceivedEventArgs> TokenReceived
		{
			add
			{
				s_tokenReceived += value;
				if (value != null)
				{
					value(null, new TokenReceivedEventArgs(s_token));
				}
			}
			remove
			{
				s_tokenReceived -= value;
			}
		}
	}
}
