/*
 * Builds the home screen's side menu: mailbox, results, ranking, bingo and profit buttons, SNS
 * share buttons, count badges and a banner carousel. Each menu button exists twice, once for the
 * normal layout and once for the cat layout. Both copies go to the same handler, which plays a tap
 * sound and passes a handle string to SafePerformButton. Share buttons first take a screenshot and
 * then hand it to the listener for their handle. InitPos arms a one-time slide-in that ShowMenu
 * performs. A coroutine from RunSafePerformButton runs while the object is enabled; the component
 * keeps at most one copy and stops it on disable.
 */
using Core;
using Game.Common;
using Game.Lib;
using Game.VO;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Game.View.HomeParts
{
		public class HomeMenu : BaseUIView
		{
				/// <summary>
				/// Handle strings the handlers pass to SafePerformButton and GetListener. Listeners
				/// must use these exact values. The bingo handle is the uppercase constant name,
				/// not a lowercase word like the others.
				/// </summary>
				public static readonly string MAILBOX_HANDLE = "mailbox";
				public static readonly string ACTUALRESULTS_HANDLE = "actualresults";
				public static readonly string RANKING_HANDLE = "ranking";
				public static readonly string BINGO_HANDLE = "BINGO_HANDLE";
				public static readonly string PROFIT_HANDLE = "profit";
				public static readonly string FACEBOOK_HANDLE = "facebook";
				public static readonly string TWITTER_HANDLE = "twitter";
				public static readonly string LINE_HANDLE = "line";
				[SerializeField]
				private BannerController
						m_bannerController;

				[SerializeField]
				private Button
						m_mailboxButton;

				[SerializeField]
				private Button
						m_actualresultsButton;

				[SerializeField]
				private Button
						m_rankingButton;

				[SerializeField]
				private Button
						m_fortuneButton;

				[SerializeField]
				private Button
						m_profitButton;

				[SerializeField]
				private Button
						m_mailboxCatButton;

				[SerializeField]
				private Button
						m_actualresultsCatButton;

				[SerializeField]
				private Button
						m_rankingCatButton;

				[SerializeField]
				private Button
						m_fortuneCatButton;

				[SerializeField]
				private Button
						m_profitCatButton;

				[SerializeField]
				private Button
						m_facebookButton;

				[SerializeField]
				private Button
						m_twitterButton;

				[SerializeField]
				private Button
						m_lineButton;

				[SerializeField]
				private GameObject
						m_facebookGemIcon;

				[SerializeField]
				private GameObject
						m_twitterGemIcon;

				[SerializeField]
				private GameObject
						m_lineGemIcon;

				[SerializeField]
				private GameObject
						m_mailCount;

				[SerializeField]
				private Text
						m_mailCountText;

				[SerializeField]
				private GameObject
						m_collectionCount;

				[SerializeField]
				private Text
						m_collectionCountText;

				[SerializeField]
				private GameObject
						m_rankInMark;

				[SerializeField]
				private Transform
						m_left;

				[SerializeField]
				private Transform
						m_right;

				[SerializeField]
				private GameObject[]
						m_normalUis;

				[SerializeField]
				private GameObject[]
						m_catUis;

				private UserInfoVO m_userInfo;

				private bool m_initialize = false;

				private Action<VO.BannerMasterVO> m_onClickBanner;

				private Action<string, Callback, Callback> m_onClickBannerDirectWebView;

				/// <summary>
				/// Starts true, unlike the header's flag, so the cat layout shows unless
				/// SetIsCatUI(false) runs before ShowMenu.
				/// </summary>
				private bool m_isCatUI = true;
				/// <summary>
				/// Handle of the running RunSafePerformButton coroutine. It is null when none runs;
				/// OnEnable and ShowMenu start one only if it is null.
				/// </summary>
				private Coroutine m_safePerformButton;

				/// <summary>
				/// The normal and cat copies of each menu button share one handler, so both layouts
				/// behave the same. The fortune buttons open the bingo handle.
				/// </summary>
				protected override void OnSetListeners()
				{
						this.SetButtonListener (this.m_mailboxButton, new Callback (this.OnMailboxButton));
						this.SetButtonListener (this.m_actualresultsButton, new Callback (this.OnActualresultsButton));
						this.SetButtonListener (this.m_rankingButton, new Callback (this.OnRankingButton));
						this.SetButtonListener (this.m_fortuneButton, new Callback (this.OnBingoButton));
						this.SetButtonListener (this.m_profitButton, new Callback (this.OnProfitButton));
						this.SetButtonListener (this.m_mailboxCatButton, new Callback (this.OnMailboxButton));
						this.SetButtonListener (this.m_actualresultsCatButton, new Callback (this.OnActualresultsButton));
						this.SetButtonListener (this.m_rankingCatButton, new Callback (this.OnRankingButton));
						this.SetButtonListener (this.m_fortuneCatButton, new Callback (this.OnBingoButton));
						this.SetButtonListener (this.m_profitCatButton, new Callback (this.OnProfitButton));
						this.SetButtonListener (this.m_facebookButton, new Callback (this.OnFacebookButton));
						this.SetButtonListener (this.m_twitterButton, new Callback (this.OnTwitterButton));
						this.SetButtonListener (this.m_lineButton, new Callback (this.OnLineButton));
				}

				/// <summary>
				/// Arms ShowMenu only if both side panels are assigned. Otherwise ShowMenu stays a
				/// no-op.
				/// </summary>
				public void InitPos()
				{
						if (this.m_left == null || this.m_right == null) {
								return;
						}
						this.m_initialize = true;
				}

				/// <summary>
				/// The badge hides at zero or below, but the count text is still written, so the
				/// label keeps the last value.
				/// </summary>
				public void ShowMailCounts(int mailNum)
				{
						this.SetActive (this.m_mailCount, (mailNum > 0));
						this.SetText (this.m_mailCountText, mailNum);
				}
				public void ShowGalleryCounts(int collectionNum)
				{
						this.SetActive (this.m_collectionCount, (collectionNum > 0));
						this.SetText (this.m_collectionCountText, collectionNum);
				}
				public void ShowRankIn(bool value)
				{
						this.SetActive (this.m_rankInMark, value);
				}

				public void SetIsCatUI(bool v)
				{
						m_isCatUI = v;
				}

				/// <summary>
				/// Runs once per InitPos. It turns the panels on a frame later and slides the left
				/// panel 250 units right and the right panel 214 units left over 0.5 seconds. Then
				/// it shows the layout chosen by m_isCatUI.
				/// </summary>
				public void ShowMenu()
				{
						if (!this.m_initialize) {
								return;
						}
						if (this.m_left == null || this.m_right == null) {
								return;
						}
						this.m_initialize = false;
						this.WaitFrame (1, delegate {
								this.SetActive (this.m_left, true);
								this.SetActive (this.m_right, true);
						});
						GameUtils.MoveByWithLinear (this.m_left.gameObject, 0.5f, new Vector3 (250f, 0f, 0f), string.Empty, null, 0f);
						GameUtils.MoveByWithLinear (this.m_right.gameObject, 0.5f, new Vector3 (-214f, 0f, 0f), string.Empty, null, 0f);
						SelectShowUI ();
						if (m_safePerformButton == null)
						{
								m_safePerformButton = RunSafePerformButton();
						}
				}
				/// <summary>
				/// Clearing the handle after stopping lets OnEnable start a new coroutine when the
				/// menu is shown again.
				/// </summary>
				private void OnDisable()
				{
						if (m_safePerformButton != null)
						{
								StopCoroutine(m_safePerformButton);
								m_safePerformButton = null;
						}
				}
				private void OnEnable()
				{
						if (m_safePerformButton == null)
						{
								m_safePerformButton = RunSafePerformButton();
						}
				}
				public void ActivationBanner()
				{
						if(this.m_bannerController != null)
								this.m_bannerController.Open ();
				}
				private void SelectShowUI()
				{
						foreach (GameObject gameObject in m_normalUis) {
								SetActive (gameObject, !m_isCatUI);
						}
						foreach (GameObject gameObject in m_catUis) {
								SetActive (gameObject, m_isCatUI);
						}
				}

				/// <summary>
				/// The profit button is hidden first and shown again only if user info exists and
				/// reports profit. With no user info it stays hidden. The SNS gem icons are
				/// refreshed either way.
				/// </summary>
				public void Reset()
				{
						SetActive (m_profitButton, false);
						UpdateSnsGemIcon ();
						if (m_userInfo == null) {
								return;
						}
						SetActive (m_profitButton, m_userInfo.ExistProfit ());
				}

				public void SetUserInfo(UserInfoVO value)
				{
						this.m_userInfo = value;
						Reset ();
				}

				/// <summary>
				/// A null or empty banner array hides the carousel. Otherwise the controller's
				/// Awake is called directly, then the banner data is set, the buttons are built and
				/// both click callbacks are wired.
				/// </summary>
				public void SetBanners(VO.BannerMasterVO[] banner)
				{
						if (banner == null || banner.Length == 0) {
								SetActive (this.m_bannerController, false);
								return;
						}
						if (this.m_bannerController == null) {
								return;
						}
						this.m_bannerController.Awake ();
						this.m_bannerController.SetBannerMastersVO (banner);
						this.m_bannerController.SetBannerButtons ();
						this.m_bannerController.SetOnclickBanner (new Action<VO.BannerMasterVO>(OnClickBanner));
						this.m_bannerController.SetOnclickBannerDirectWebView (new Action<string, Callback, Callback>(OnClickBannerDirectWebView));
				}

				public void SetOnClickBanner(Action<VO.BannerMasterVO> callback)
				{
						this.m_onClickBanner = callback;
				}

				public void SetOnClickBannerDirectWebView(Action<string, Callback, Callback> callback)
				{
						this.m_onClickBannerDirectWebView = callback;
				}

				/// <summary>
				/// A plain banner click goes through SafePerformButton like the menu buttons. A
				/// direct web-view request goes straight to SafePerform with its URL and its
				/// success and error callbacks.
				/// </summary>
				private void OnClickBanner(VO.BannerMasterVO banner)
				{
						this.SafePerformButton<VO.BannerMasterVO> (this.m_onClickBanner, banner);
				}

				private void OnClickBannerDirectWebView(string url, Callback success, Callback error)
				{
						MyMonoBehaviour.SafePerform<string, Callback, Callback> (this.m_onClickBannerDirectWebView, url, success, error);
				}

				private void OnMailboxButton()
				{
						SoundManager.getInstance.PlaySe (SoundManager.Se.Tap, null, false);
						this.SafePerformButton (HomeMenu.MAILBOX_HANDLE);
				}

				private void OnActualresultsButton()
				{
						SoundManager.getInstance.PlaySe (SoundManager.Se.Tap, null, false);
						this.SafePerformButton (HomeMenu.ACTUALRESULTS_HANDLE);
				}

				private void OnRankingButton()
				{
						SoundManager.getInstance.PlaySe (SoundManager.Se.Tap, null, false);
						this.SafePerformButton (HomeMenu.RANKING_HANDLE);
				}

				private void OnBingoButton()
				{
						SoundManager.getInstance.PlaySe (SoundManager.Se.Tap, null, false);
						this.SafePerformButton (HomeMenu.BINGO_HANDLE);
				}

				private void OnProfitButton()
				{
						SoundManager.getInstance.PlaySe (SoundManager.Se.Tap, null, false);
						this.SafePerformButton (HomeMenu.PROFIT_HANDLE);
				}

				/// <summary>
				/// The share handlers do not play the tap sound themselves. OnShareButton plays it
				/// when SafePerformButton calls it.
				/// </summary>
				private void OnFacebookButton()
				{
						this.SafePerformButton<string> (new Action<string>(this.OnShareButton), HomeMenu.FACEBOOK_HANDLE);
				}

				private void OnTwitterButton()
				{
						this.SafePerformButton<string> (new Action<string>(this.OnShareButton), HomeMenu.TWITTER_HANDLE);
				}

				private void OnLineButton()
				{
						this.SafePerformButton<string> (new Action<string>(this.OnShareButton), HomeMenu.LINE_HANDLE);
				}

				/// <summary>
				/// The screenshot is saved to GameUtils' screenshot path. The listener for this
				/// handle is passed in to receive the capture.
				/// </summary>
				private void OnShareButton(string handle)
				{
						SoundManager.getInstance.PlaySe (SoundManager.Se.Tap, null, false);
						this.CaptureScreenshot (GameUtils.GetScreenShotPath (), this.GetListener (handle));
				}

				/// <summary>
				/// Each icon reads a per-network share bonus flag that defaults to true. So the gem
				/// icon shows until that key has been stored as false.
				/// </summary>
				public void UpdateSnsGemIcon()
				{
						this.SetActive (this.m_facebookGemIcon, GamePrefs.GetBool (GameUtils.GetShareBonusKey (GameUtils.SNSType.FACEBOOK), true));
						this.SetActive (this.m_twitterGemIcon, GamePrefs.GetBool (GameUtils.GetShareBonusKey (GameUtils.SNSType.TWITTER), true));
						this.SetActive (this.m_lineGemIcon, GamePrefs.GetBool (GameUtils.GetShareBonusKey (GameUtils.SNSType.LINE), true));
				}

				public void StartAutoSlide()
				{
						if (m_bannerController == null)
						{
								return;
						}
						m_bannerController.StartAutoSlide();
				}

				public void StopAutoSlide()
				{
						if (m_bannerController == null)
						{
								return;
						}
						m_bannerController.StopAutoSlide();
				}
		}
}
