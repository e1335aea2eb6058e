using GoogleMobileAds.Api;

/// <summary>
/// Interstitial and rewarded-video ads through Google Mobile Ads. Each kind is loaded ahead by its
/// Request method, shown only once loaded, and loaded again after it closes. The callback of a
/// Show method runs when the ad closes and gets whether the player earned the reward (always false
/// for an interstitial).
/// </summary>
public class AdMobManager
{
	public delegate void Callback(bool rewarded);

	private const string InterstitialAdUnitId = "ADMOB_INTERSTITIAL_AD_UNIT_ID";
	private const string RewardBasedVideoAdUnitId = "ADMOB_REWARD_BASED_VIDEO_AD_UNIT_ID";

	private static AdMobManager s_instance;

	private InterstitialAd m_interstitial;
	private Callback m_onInterstitialClosed;

	private bool m_rewardBasedVideoRequested;
	private bool m_rewarded;
	private Callback m_onRewardBasedVideoClosed;

	public static AdMobManager getInstance
	{
		get
		{
			if (s_instance == null)
			{
				s_instance = new AdMobManager();
			}
			return s_instance;
		}
	}

	private AdMobManager()
	{
		RewardBasedVideoAd rewardBasedVideo = RewardBasedVideoAd.Instance;
		rewardBasedVideo.OnAdFailedToLoad += (sender, args) => { m_rewardBasedVideoRequested = false; };
		rewardBasedVideo.OnAdRewarded += (sender, reward) => { m_rewarded = true; };
		rewardBasedVideo.OnAdClosed += (sender, args) => OnRewardBasedVideoClosed();
	}

	/// <summary>
	/// Loads an interstitial, unless one is loading or loaded.
	/// </summary>
	public void RequestInterstitial()
	{
		if (m_interstitial != null)
		{
			return;
		}
		InterstitialAd interstitial = new InterstitialAd(InterstitialAdUnitId);
		interstitial.OnAdFailedToLoad += (sender, args) =>
		{
			interstitial.Destroy();
			if (m_interstitial == interstitial)
			{
				m_interstitial = null;
			}
		};
		interstitial.OnAdClosed += (sender, args) => OnInterstitialClosed(interstitial);
		m_interstitial = interstitial;
		interstitial.LoadAd(new AdRequest.Builder().Build());
	}

	public bool IsInterstitialLoaded()
	{
		return m_interstitial != null && m_interstitial.IsLoaded();
	}

	public void ShowInterstitial(Callback onClosed)
	{
		if (!IsInterstitialLoaded())
		{
			RequestInterstitial();
			if (onClosed != null)
			{
				onClosed(false);
			}
			return;
		}
		m_onInterstitialClosed = onClosed;
		m_interstitial.Show();
	}

	/// <summary>
	/// Loads a rewarded video, unless one is loading or loaded.
	/// </summary>
	public void RequestRewardBasedVideo()
	{
		if (m_rewardBasedVideoRequested)
		{
			return;
		}
		m_rewardBasedVideoRequested = true;
		RewardBasedVideoAd.Instance.LoadAd(new AdRequest.Builder().Build(), RewardBasedVideoAdUnitId);
	}

	public bool IsRewardBasedVideoLoaded()
	{
		return RewardBasedVideoAd.Instance.IsLoaded();
	}

	public void ShowRewardBasedVideo(Callback onClosed)
	{
		if (!IsRewardBasedVideoLoaded())
		{
			RequestRewardBasedVideo();
			if (onClosed != null)
			{
				onClosed(false);
			}
			return;
		}
		m_onRewardBasedVideoClosed = onClosed;
		m_rewarded = false;
		RewardBasedVideoAd.Instance.Show();
	}

	private void OnInterstitialClosed(InterstitialAd interstitial)
	{
		interstitial.Destroy();
		if (m_interstitial == interstitial)
		{
			m_interstitial = null;
		}
		Callback onClosed = m_onInterstitialClosed;
		m_onInterstitialClosed = null;
		RequestInterstitial();
		if (onClosed != null)
		{
			onClosed(false);
		}
	}

	private void OnRewardBasedVideoClosed()
	{
		bool rewarded = m_rewarded;
		m_rewarded = false;
		m_rewardBasedVideoRequested = false;
		Callback onClosed = m_onRewardBasedVideoClosed;
		m_onRewardBasedVideoClosed = null;
		RequestRewardBasedVideo();
		if (onClosed != null)
		{
			onClosed(rewarded);
		}
	}
}
