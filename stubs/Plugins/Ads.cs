// Stand-in for the Google Mobile Ads plug-in (GoogleMobileAds.Api): interstitial and rewarded-video
// ads. Nothing is shown and nothing is fetched: an ad loads at once (OnAdLoaded at the next frame).
// Show logs the ad and, at the next frame, raises OnAdOpening, then for a rewarded video
// OnAdRewarded with the reward (RewardType, RewardAmount), then OnAdClosed, as an ad watched to its
// end and closed. A shown ad is used up: it must be loaded again.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
	public class AdRequest
	{
		public class Builder
		{
			public AdRequest Build()
			{
				return new AdRequest();
			}
		}
	}

	public class AdFailedToLoadEventArgs : EventArgs
	{
		public string Message { get; set; }
	}

	public class Reward : EventArgs
	{
		public string Type { get; set; }
		public double Amount { get; set; }
	}

	/// <summary>What both kinds of ad share: an ad loads at once, and showing it uses it up.</summary>
	public abstract class BaseAd
	{
		protected string m_adUnitId;
		protected bool m_loaded;

		public event EventHandler<EventArgs> OnAdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		public event EventHandler<EventArgs> OnAdOpening;
		public event EventHandler<EventArgs> OnAdClosed;

		protected void Load()
		{
			m_loaded = true;
			Engine.Post(() => OnAdLoaded?.Invoke(this, EventArgs.Empty));
		}

		public bool IsLoaded()
		{
			return m_loaded;
		}

		/// <summary>Logs the ad; at the next frame it opens, is watched to its end (watched: the reward) and closes.</summary>
		protected void Show(string kind, Action watched)
		{
			if (!m_loaded)
			{
				return;
			}
			m_loaded = false;
			Engine.Log("[Ads] " + kind + " " + m_adUnitId);
			Engine.Post(() =>
			{
				OnAdOpening?.Invoke(this, EventArgs.Empty);
				watched?.Invoke();
				OnAdClosed?.Invoke(this, EventArgs.Empty);
			});
		}
	}

	public class InterstitialAd : BaseAd
	{
		public InterstitialAd(string adUnitId)
		{
			m_adUnitId = adUnitId;
		}

		public void LoadAd(AdRequest request)
		{
			Load();
		}

		public void Show()
		{
			Show("interstitial", null);
		}

		public void Destroy()
		{
			m_loaded = false;
		}
	}

	public class RewardBasedVideoAd : BaseAd
	{
		/// <summary>The reward a watched video gives.</summary>
		public static string RewardType = "reward";
		public static double RewardAmount = 1;

		private static readonly RewardBasedVideoAd s_instance = new RewardBasedVideoAd();

		public static RewardBasedVideoAd Instance { get { return s_instance; } }

		public event EventHandler<Reward> OnAdRewarded;

		public void LoadAd(AdRequest request, string adUnitId)
		{
			m_adUnitId = adUnitId;
			Load();
		}

		public void Show()
		{
			Show("reward video", () => OnAdRewarded?.Invoke(this, new Reward { Type = RewardType, Amount = RewardAmount }));
		}
	}
}
