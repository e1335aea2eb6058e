/*
 * Popup that lists a friend or event ranking for one shop level, built from a list of RankingVO
 * entries. The owner configures it through the Set* methods and then calls Open, which plays the
 * open animation and fills the header. When that animation finishes and a window animation exists,
 * the window hands m_shopLevelRankingParam to the update callback. SetRanking then rebuilds the
 * rows in a coroutine that spreads item creation across frames, scrolls to the player's own entry
 * and starts that row's animation. Button handlers report back through Call with the string
 * handles in RankingWindow, and closing chooses between the close listener and the Facebook-login
 * listener.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Game.Lib;
using Game.VO;
using Game.View.RankingParts;
using Game.Common;
using Game.Assets;
using Core;

namespace Game.View.SelectLevel
{
public class FriendRankingWindow : BasePopup, IRankingWindow
	{
		[SerializeField]
		Transform	 m_loading;
		
		[SerializeField]
		LocalizeText m_titleText;
		
		[SerializeField]
		Text		m_stageLevelText;
		
		[SerializeField]
		ScrollRect	m_scrollRect;
		
		[SerializeField]
		GameObject	m_snsButtons;
		
		[SerializeField]
		GameObject	m_facebookGemIcon;
		
		[SerializeField]
		GameObject	m_twitterGemIcon;
		
		[SerializeField]
		GameObject	m_lineGemIcon;
		
		[SerializeField]
		GameObject	m_homeButton;
		
		[SerializeField]
		GameObject	m_backButton;
		
		[SerializeField]
		GameObject	m_titleBg;
		
		[SerializeField]
		GameObject	m_eventTitleBg;
		
		[SerializeField]
		GameObject  m_eventIcon;
		
		[SerializeField]
		Button		m_switchButton;
		
		[SerializeField]
		LocalizeText	m_switchButtonText;
		
		[SerializeField]
		GameObject	m_signInButton;
		
		/// <summary>
		/// Entries in display order. Null entries are skipped both when rows are built and when
		/// FindMyIndex counts positions.
		/// </summary>
		List<RankingVO> m_rankings;
		/// <summary>
		/// Row built for an entry whose IsOwn is true; if several match, the last one wins. Its
		/// animation starts once the list has scrolled.
		/// </summary>
		RankingItem		m_myRankingItem;
		ShopMasterVO	m_shopMaster;
		RankingEventVO	m_rankingEvent;
		ShopLevelRankingParamVO m_shopLevelRankingParam;
		
		System.Action<ShopLevelRankingParamVO> m_updateRanking;
		
		/// <summary>
		/// Holds -1 when no previous rank is known. It is passed to every row's SetRanking and
		/// reset to -1 whenever the ranking type is switched.
		/// </summary>
		private int m_preRank = -1;
		private bool m_isRankupEffect;
		/// <summary>
		/// Set by LoginFaceBook. It makes the close path hand over the Facebook-login change
		/// listener instead of the plain close listener.
		/// </summary>
		private bool m_isLoggined;
		/// <summary>
		/// Handle of the running CreateRankingItem, so a new SetRanking can stop a half-built list.
		/// It is cleared only when a build completes.
		/// </summary>
		Coroutine m_createRankingCoroutine;
		public static GameObject Build()
		{
			return BuildNonModal("Prefab/NewFriendRanking/NewFriendRanking", true, false);
		}		
		
		protected override void Initialize()
		{
		}
		
		public void SetRankingEvent(RankingEventVO value)
		{
			m_rankingEvent = value;
		}
		
		public void SetShopMaster(ShopMasterVO value)
		{
			m_shopMaster = value;
		}
		
		public void SetPreRank(int value)
		{
			m_preRank = value;
		}
		
		public void SetRanking(List<RankingVO> rankings)
		{
			m_rankings = rankings;
			// Stopping the previous build first keeps two coroutines from appending rows to the
			// same content at once. The new build clears any rows already added.
			if (m_createRankingCoroutine != null)
			{
				StopCoroutine(m_createRankingCoroutine);
			}
			m_createRankingCoroutine = StartCoroutine(CreateRankingItem());
		}
		
		public void SetUpdateRanking(System.Action<ShopLevelRankingParamVO> value)
		{
			m_updateRanking = value;
		}
		
		public void SetShopLevelRankingParam(ShopLevelRankingParamVO value)
		{
			m_shopLevelRankingParam = value;
		}

		public void ShowSnsButtons()
		{
			SetActive(m_snsButtons, true);
			UpdateSnsGemIcon();
		}
		
		public void UpdateSnsGemIcon()
		{
			// Each share-bonus flag defaults to true, so each gem icon shows until its key is
			// stored as false.
			SetActive(m_facebookGemIcon, GamePrefs.GetBool(GameUtils.GetShareBonusKey(GameUtils.SNSType.FACEBOOK), true));
			SetActive(m_twitterGemIcon, GamePrefs.GetBool(GameUtils.GetShareBonusKey(GameUtils.SNSType.TWITTER), true));
			SetActive(m_lineGemIcon, GamePrefs.GetBool(GameUtils.GetShareBonusKey(GameUtils.SNSType.LINE), true));
		}
		
		public void HideBackButton()
		{
			SetActive(m_backButton, false);
		}
		
		public void HideHomeButton()
		{
			SetActive(m_homeButton, false);
		}
		
		IEnumerator CreateRankingItem()
		{
			// A null list ends the loading state with no rows. The other early exits below leave
			// the loading indicator and the existing rows untouched, so SetShopLevelRankingParam
			// must be called before SetRanking.
			if (m_rankings == null)
			{
				SetActive(m_loading, false);
				yield break;
			}
			GameObject panel = GetItemPrefab();
			if (panel == null)
			{
				yield break;
			}
			if (m_scrollRect == null)
			{
				yield break;
			}
			if (m_shopLevelRankingParam == null)
			{
				yield break;
			}
			
			UnityUtils.RemoveAllChildren(m_scrollRect.content);
			// Pushing the viewport 5000 units sideways hides the list while rows are added.
			// ToScroll moves it back to 0 after the scroll position is set.
			SetLocalPositionX(m_scrollRect.viewport.gameObject, 5000);
			float time = Time.realtimeSinceStartup;
			// Per-frame time budget: at 60 fps it is about 0.0167 s, so rows are created until
			// that much real time passes and then the coroutine yields a frame. A targetFrameRate
			// of -1 gives a negative budget, which means a yield after every entry.
			float oneFrameTime = 1f / Application.targetFrameRate;
			
			foreach (RankingVO ranking in m_rankings)
			{
				if (ranking == null)
				{
					if (Time.realtimeSinceStartup - time >= oneFrameTime)
					{
						yield return null;
						time = Time.realtimeSinceStartup;
					}
					continue;
				}
				GameObject go = GameObject.Instantiate(panel) as GameObject;
				RankingItem item = go.GetComponent<RankingItem>();
				if (item == null)
				{
					if (Time.realtimeSinceStartup - time >= oneFrameTime)
					{
						yield return null;
						time = Time.realtimeSinceStartup;
					}
					continue;
				}
				if (ranking.IsOwn())
				{
					m_myRankingItem = item;
				}
				item.SetIsShopLevel(true);
				item.SetIsExtra(m_shopLevelRankingParam.IsExtra());
				item.SetRanking(ranking, m_preRank);
				SetParent(go, m_scrollRect.content, true);
				if (Time.realtimeSinceStartup - time >= oneFrameTime)
				{
					yield return null;
					time = Time.realtimeSinceStartup;
				}
			}
		
			// Waits one frame after the last row before the scroll target is computed from the
			// content's rect.
			yield return null;
			OnCreatedRankingItem();
		}

		void OnCreatedRankingItem()
		{
			SetActive(m_loading, false);

			int index = FindMyIndex();
			SetStartIndex(index);
			m_createRankingCoroutine = null;
		}
		
		/// <summary>
		/// Sets the index of the start.
		/// </summary>
		/// <param name="index">Index.</param>
		private void SetStartIndex(int index)
		{
			// Converts the own row's index into a vertical normalized position, where 1 is the
			// top. Example: index 10, row minHeight 100, content 3000 and viewport 800 after
			// padding give 1000 / 2200 ≈ 0.45, so the target is about 0.55. When the content is
			// shorter than the viewport the ratio clamps to 0 and the list stays at the top.
			GameObject go = GetItemPrefab();
			LayoutElement item = go.GetComponent<LayoutElement>();
			VerticalLayoutGroup layout = m_scrollRect.content.GetComponent<VerticalLayoutGroup>();
			var scrollHeight = m_scrollRect.content.rect.height - (layout.padding.top + layout.padding.bottom);
			var viewHeight = m_scrollRect.viewport.rect.height - (layout.padding.top + layout.padding.bottom);
			float height = index * item.minHeight;
			// A duration of 0 makes ToScroll jump straight to the target on its first step.
			StartCoroutine(ToScroll(0, 1, 1 - Mathf.Clamp(height / (scrollHeight - viewHeight), 0, 1)));
		}

		/// <summary>
		/// Moves verticalNormalizedPosition linearly from start to end over time seconds,
		/// accumulating Time.deltaTime. With time 0 it sets end once and leaves the loop.
		/// </summary>
		IEnumerator ToScroll(float time, float start, float end)
		{
			float value = start;
			float totalTime = 0;
			float diff = end - start;
			while (true)
			{
				totalTime += Time.deltaTime;
				if (time <= 0)
				{
					value = end;
				}
				else
				{
					value = start + (diff * Mathf.Min(1, (totalTime / time)));
				}
				m_scrollRect.verticalNormalizedPosition = Mathf.Clamp(value, 0, 1);
				if (totalTime >= time)
				{
					break;
				}
				yield return null;
			}
			
			// Restores the viewport to x 0 one frame after the final position is set. It then
			// waits another frame before queuing the own row's animation through DelayAndRun with
			// no delay.
			yield return null;
			SetLocalPositionX(m_scrollRect.viewport.gameObject, 0);
			yield return null;

			DelayAndRun(0, () =>
			{
				if (m_myRankingItem != null)
				{
					m_myRankingItem.StartAnimation();
				}
			});
		}
		
		/// <summary>
		/// Returns the position of the first IsOwn entry among non-null entries. It returns 0 (the
		/// top) when no entry matches or the list is null.
		/// </summary>
		private int FindMyIndex()
		{
			int index = 0;
			if (m_rankings == null )
			{
				return 0;
			}
			foreach (RankingVO ranking in m_rankings)
			{
				if (ranking == null)
				{
					continue;
				}
				if (ranking.IsOwn())
				{
					return index;
				}
				index++;
			}
			
			return 0;
		}
		
		private GameObject GetItemPrefab()
		{
			return AssetBundlesStorehouse.GetInstance.GetPrefab("Prefab/NewFriendRanking/NewRankingItem");
		}
		
		public void Open(bool isRankupEffect = false)
		{
			// While this is true, the play button closes the window instead of reporting
			// PLAY_HANDLE.
			m_isRankupEffect = isRankupEffect;
			PlayOpenAnimation();
			SetButtonListener(m_switchButton, OnSwitchRanking);
			UpdateUI();
		}
		
		void UpdateUI()
		{
			// Needs both the ranking param and the shop master; until both are set the header is
			// left as it is.
			if (m_shopLevelRankingParam == null)
			{
				return;
			}
			if (m_shopMaster == null)
			{
				return;
			}

			SetActive(m_titleBg, !m_shopLevelRankingParam.IsEvent());
			SetActive(m_eventTitleBg, m_shopLevelRankingParam.IsEvent());
			SetActive(m_eventIcon, m_shopLevelRankingParam.IsEvent());
			// The switch button appears only when an event is set, and OnSwitchRanking depends on
			// this when it reads the event's code.
			SetActive(m_switchButton, !(m_rankingEvent == null));
			SetText(m_switchButtonText, m_shopLevelRankingParam.IsEvent() ? "RANKING_11_FURENDORANKINGU" : "EVENT_183_IBENTORANKINGU");
			// Extra levels add 40 to the shop level before padding. For example, shop level 3
			// displays from 43 in extra mode and from 3 otherwise.
			if (m_shopLevelRankingParam.IsExtra())
			{
				SetText(m_stageLevelText, (m_shopLevelRankingParam.GetShopLevel() + 40).ZeroPadding(2));	
			}
			else
			{
				SetText(m_stageLevelText, m_shopLevelRankingParam.GetShopLevel().ZeroPadding(2));	
			}
			SetText(m_titleText, m_shopMaster.GetShopName());
		}
		
		public void OnCloseButton()
		{
			PlaySe(Core.SoundManager.Se.Cancel);
			OnClose();
		}
		
		public void OnBackHome()
		{
			PlaySe(Core.SoundManager.Se.Tap);
			CallOneTimeOnlyClickable(RankingWindow.HOME_HANDLE);
			OnClose();
		}
		
		public void OnPlay()
		{
			PlaySe(Core.SoundManager.Se.Tap);
			if (m_isRankupEffect)
			{
				OnClose();
				return;
			}
			Call(RankingWindow.PLAY_HANDLE);
		}
		
		public void OnEveryPlay()
		{
			PlaySe(Core.SoundManager.Se.Tap);
			Call(RankingWindow.MOVIE_HANDLE);
		}
		
		public void OnTwitter()
		{
			OnShareScreenShot(RankingWindow.TWITTER_HANDLE);
		}
		
		public void OnFaceBook()
		{
			OnShareScreenShot(RankingWindow.FACEBOOK_HANDLE);
		}
		
		public void OnLine()
		{
			OnShareScreenShot(RankingWindow.LINE_HANDLE);
		}
		
		private void OnShareScreenShot(string handle)
		{
			PlaySe(Core.SoundManager.Se.Tap);
			// The share handle is reported only from the capture callback, so listeners run after
			// CaptureScreenshot has invoked its completion callback.
			CaptureScreenshot(GameUtils.GetScreenShotPath(), () => 
			{
				Call(handle);                     	
			});
		}
		
		private void OnClose()
		{
			// Without a window animation FinishedCloseAnimation runs at once. Otherwise the close
			// waits on the animation, which FinishedOpenAnimation had disabled.
			if (m_windowAnimation == null)
			{
				FinishedCloseAnimation();
				return;
			}
			m_windowAnimation.enabled = true;
		}
		
		protected override void FinishedCloseAnimation()
		{
			// Picks the plain close listener unless LoginFaceBook started this close, in which
			// case the Facebook-login change listener is passed to Close.
			Callback l = GetListener(RankingWindow.CLOSE_HANDLE);
			if (m_isLoggined) 
			{
				l = GetListener(RankingWindow.CHANGE_FACEBOOK_LOGIN_HANDLE);
			}

			Close(l, true, true);
		}
		
		void OnSwitchRanking()
		{
			// Resets the previous rank, flips between friend and event ranking and points the
			// param's code at the event or the shop. The loading indicator it shows stays up until
			// the next SetRanking build finishes.
			m_preRank = -1;
			m_shopLevelRankingParam.SetIsEvent(!m_shopLevelRankingParam.IsEvent());
			if (m_shopLevelRankingParam.IsEvent())
			{
				m_shopLevelRankingParam.SetCode(m_rankingEvent.GetCode());
			}
			else
			{
				m_shopLevelRankingParam.SetCode(m_shopMaster.GetCode());
			}
		    SafePerform(m_updateRanking, m_shopLevelRankingParam);
			
			SetActive(m_loading, true);
			UpdateUI();
		}
		
		protected override void FinishedOpenAnimation()
		{
			Call(RankingWindow.FINISHED_START_ANIMATION);
			// Ranking data is requested here only when a window animation exists. The animation is
			// stopped and disabled so that OnClose can re-enable it to play the close.
			if (m_windowAnimation == null)
			{
				return;
			}
			
			m_windowAnimation.Stop();
			m_windowAnimation.enabled = false;
            SafePerform(m_updateRanking, m_shopLevelRankingParam);
		}

		public void LoginFaceBook ()
		{
			m_isLoggined = true;
			OnClose();
		}
		
		public void OnLoginFaceBook ()
		{
			Call(RankingWindow.LOGIN_FACEBOOK_HANDLE);
		}

		public void SetIsFacebookLogin (bool value)
		{
			// The sign-in button is visible only while the player is not logged in.
			SetActive(m_signInButton, !value);
		}
		
	}
	
	/// <summary>
	/// String keys that ranking windows pass to Call and look up with GetListener.
	/// </summary>
	public class RankingWindow
	{
		public static readonly string FINISHED_START_ANIMATION = "FINISHED_START_ANIMATION";
		public static readonly string HOME_HANDLE	= "HOME_HANDLE";
		public static readonly string PLAY_HANDLE	= "PLAY_HANDLE";
		public static readonly string FACEBOOK_HANDLE	= "FACEBOOK_HANDLE";
		public static readonly string TWITTER_HANDLE = "TWITTER_HANDLE";
		public static readonly string LINE_HANDLE = "LINE_HANDLE";
		public static readonly string MOVIE_HANDLE = "MOVIE_HANDLE";
		public static readonly string CLOSE_HANDLE = "CLOSE_HANDLE";
		public static readonly string LOGIN_FACEBOOK_HANDLE = "LOGIN_FACEBOOK_HANDLE";
		public static readonly string CHANGE_FACEBOOK_LOGIN_HANDLE = "CHANGE_FACEBOOK_LOGIN_HANDLE";
	}
}
