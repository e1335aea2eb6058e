/*
 * Wraps Firebase messaging in a lazily created singleton that persists across scenes, and sends
 * local notifications through an Android plugin class. Initialize subscribes the message and token
 * handlers once Firebase dependencies are available. Each received token is compared with the one
 * saved in PlayerPrefs, so callers can check IsTokenUpdated, read GetToken, then call SaveToken to
 * persist it and clear the flag.
 */
using UnityEngine;

using Firebase;
using Firebase.Messaging;

namespace Core {
	public class MessagingManager : MonoBehaviour {
		public static MessagingManager getInstance {
			get {
				// The first access creates a GameObject kept across scene loads and attaches the
				// single instance to it.
				if (s_instance == null) {
					s_parent = new GameObject("MessagingManager");
					DontDestroyOnLoad(s_parent);
					s_instance = s_parent.AddComponent<MessagingManager>();
				}

				return s_instance;
			}
		}

		public void Initialize() {
			if (m_initializing || m_initialized) {
				return;
			}

			m_dependencyStatus = FirebaseApp.CheckDependencies();
			// Only the Available case sets m_initialized, so after any other status a later call
			// checks dependencies again.
			if (m_dependencyStatus == DependencyStatus.Available) {
				InitializeFirebase();
				m_initialized = true;
			} else if (m_dependencyStatus == DependencyStatus.UnavailableUpdating) {
			}
		}

		private void InitializeFirebase() {
			FirebaseMessaging.MessageReceived += OnMessageReceived;
			FirebaseMessaging.TokenReceived += OnTokenReceived;
		}

		public void OnMessageReceived(object sender, MessageReceivedEventArgs e) {
			var notification = e.Message.Notification;
			if (notification != null) {
			}

			if (e.Message.From.Length > 0) {
			}

			if (e.Message.Data.Count > 0) {
				foreach (var iter in e.Message.Data) {
				}
			}
		}

		public void OnTokenReceived(object sender, TokenReceivedEventArgs e) {
			if (e.Token != null) {
				UpdateToken(e.Token);
			}
		}

		public void SendLocalNotification(string message) {
			var pluginClass = new AndroidJavaClass("com.daltalor.cookinglibs.LocalNotification");

			string title;
			string text;
			if (message.Length <= s_maxLength1) {
				title = message;
				text = string.Empty;
			} else {
				// Messages of 20 to 22 characters leave their last two characters for the text,
				// and longer ones split at 22. For example, 21 characters give a 19-character
				// title and a 2-character text, and 30 characters give 22 and 8.
				int point = message.Length <= s_maxLength2 ? message.Length - 2 : s_maxLength2;
				title = message.Substring(0, point);
				text = message.Substring(point, message.Length - point);
			}

			pluginClass.CallStatic("send", title, text);
		}

		private void UpdateToken(string token) {
			var loadedToken = LoadToken();
			// The comparison is with the last saved token, not the previous in-memory one, so the
			// flag stays true until SaveToken runs.
			m_tokenUpdated = loadedToken != token;
			m_token = token;
		}

		private string LoadToken() {
			var token = PlayerPrefs.GetString(s_deviceTokenKey);
			return token;
		}

		public void SaveToken() {
			PlayerPrefs.SetString(s_deviceTokenKey, m_token);
			m_tokenUpdated = false;
		}

		public string GetToken() {
			return m_token;
		}

		public bool IsTokenUpdated() {
			return m_tokenUpdated;
		}

		private static readonly string s_deviceTokenKey = "DeviceToken";

		private static readonly int s_maxLength1 = 19;
		private static readonly int s_maxLength2 = 22;

		private DependencyStatus m_dependencyStatus = DependencyStatus.UnavailableOther;

		private bool m_initializing;
		private bool m_initialized;

		private bool m_tokenUpdated;

		private string m_token;

		protected static MessagingManager s_instance;
		protected static GameObject s_parent;
	}
}
