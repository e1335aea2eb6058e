using System;
using GooglePlayGames;

/// <summary>
/// The player's Google Play Games account: sign-in, achievement progress and the achievements
/// screen. The achievement ids come from the achievement masters (their Google Play ids, listed in
/// GPGSIds). Progress is reported only while signed in; a granted achievement is reported complete.
/// </summary>
public class AchievementManager
{
	private const double CompletedProgress = 100.0;

	private static AchievementManager s_instance;

	public static AchievementManager getInstance
	{
		get
		{
			if (s_instance == null)
			{
				PlayGamesPlatform.Activate();
				s_instance = new AchievementManager();
			}
			return s_instance;
		}
	}

	/// <summary>
	/// Signs in, unless signed in already; the callback gets whether the player is signed in.
	/// </summary>
	public void Authenticate(Action<bool> callback)
	{
		if (IsLoggedIn())
		{
			if (callback != null)
			{
				callback(true);
			}
			return;
		}
		PlayGamesPlatform.Instance.Authenticate(callback);
	}

	public bool IsLoggedIn()
	{
		return PlayGamesPlatform.Instance.IsAuthenticated();
	}

	/// <summary>
	/// Reports the achievement as complete; the callback gets whether the report was taken.
	/// </summary>
	public void ReportProgress(string achievementId, Action<bool> callback)
	{
		if (!IsLoggedIn() || string.IsNullOrEmpty(achievementId))
		{
			if (callback != null)
			{
				callback(false);
			}
			return;
		}
		PlayGamesPlatform.Instance.ReportProgress(achievementId, CompletedProgress, callback);
	}

	public void ShowAchievementsUI()
	{
		if (!IsLoggedIn())
		{
			return;
		}
		PlayGamesPlatform.Instance.ShowAchievementsUI();
	}
}
