// Stand-in for the Google Play Games plug-in (GooglePlayGames.PlayGamesPlatform): sign-in and
// achievements. Authenticate signs in a test player at once (answer at the next frame), unless a
// test sets SignInDeclined, which answers false as a player who closed the sign-in dialog.
// ReportProgress, while signed in, records the highest progress reported per achievement id
// (ReportedProgress) and answers true; signed out it answers false. ShowAchievementsUI is logged.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		public static bool SignInDeclined;

		private static PlayGamesPlatform s_instance;
		private static readonly Dictionary<string, double> s_progress = new Dictionary<string, double>();
		private bool m_authenticated;

		public static PlayGamesPlatform Instance
		{
			get
			{
				if (s_instance == null)
				{
					s_instance = new PlayGamesPlatform();
				}
				return s_instance;
			}
		}

		/// <summary>The progress (0-100) recorded per achievement id.</summary>
		public static IReadOnlyDictionary<string, double> ReportedProgress { get { return s_progress; } }

		public static PlayGamesPlatform Activate()
		{
			return Instance;
		}

		public void Authenticate(Action<bool> callback)
		{
			bool result = !SignInDeclined;
			Engine.Post(() =>
			{
				m_authenticated = result;
				Engine.Log("[PlayGames] sign-in " + (result ? "ok" : "declined"));
				if (callback != null)
				{
					callback(result);
				}
			});
		}

		public bool IsAuthenticated()
		{
			return m_authenticated;
		}

		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			bool ok = m_authenticated && !string.IsNullOrEmpty(achievementID);
			if (ok)
			{
				double old;
				if (!s_progress.TryGetValue(achievementID, out old) || old < progress)
				{
					s_progress[achievementID] = progress;
				}
				Engine.Log("[PlayGames] progress " + achievementID + " " + progress);
			}
			Engine.Post(() =>
			{
				if (callback != null)
				{
					callback(ok);
				}
			});
		}

		public void ShowAchievementsUI()
		{
			Engine.Log("[PlayGames] achievements UI");
		}
	}
}
