/*
 * Adds shared popup helpers for scenes: a friend ranking window with login and share buttons, a
 * chained Facebook login, an extra-stage unlock window with a per-shop saved flag, a coroutine
 * that reloads localized text, web view popups and banner detail popups. The ranking window starts
 * from a full map of empty listeners, which the caller's callback and this class then overwrite
 * before SetListeners is called. Facebook login runs as login, then user info, then account link,
 * then friend list, and each step starts the next from its success callback. A failure at any step
 * shows the same alert and hides the loader. SetOnCloseBanner stores the close callback in
 * m_onCloseBanner, and it is attached to each banner window opened after that.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Game.Common;
using static Game.Common.Definitions;
using Game.Model;
using Game.Scene;
using Game.View.Common;
using Game.View.HomeParts;
using Game.View.SelectLevel;
using Game.VO;
using UnityEngine;

namespace Game.Scene
{
	public class CommonViewScene : BaseScene
	{
		/// <summary>
		/// Prefix for per-shop preference keys; the shop code is appended, so shop code "A01" gives
		/// the key "CommonViewScene.GOT_EXTRA_STAGE" followed by "A01".
		/// </summary>
		protected const string GOT_EXTRA_STAGE = "CommonViewScene.GOT_EXTRA_STAGE";
		private readonly string CONNECT_ERROR_MESSAGE = "ERROR_2_TSUSHINERAGAHASSEISHIMASHITATSUSHINKANKYONOYOITOKORODESAIDOSETSUZOKUOTAMESHITEMITEKUDASAI";
		protected MyMonoBehaviour.Callback m_onCloseBanner;

		private UserProxy GetUserProxy {
			get {
				return RootProxy.GetInstance.GetUserProxy ();
			}
		}

		protected void SetUpdateRankingCallback (IRankingWindow window)
		{
			if (window == null) {
				return;
			}
			// The ranking window calls this with new parameters, and the friend ranking is fetched
			// for them. Offline, the result goes straight to the window that registered the
			// callback. Online, the result is applied only if the scene still exists and the popup
			// now on screen is that same window, so a late response for a closed or replaced
			// window is dropped.
			Action<ShopLevelRankingParamVO> callback = delegate(ShopLevelRankingParamVO shopLevelRankingParam) {
				GetRankingProxy ().RequestShopLevelFriendRanking (shopLevelRankingParam, delegate(List<RankingVO> ranking) {
					//オフラインならそのまま
					if (!Core.UnityUtils.IsOnline()) {
						window.SetRanking(ranking);
						return;
					}
					//オフライン以外なら
					if (this == null) {
						// Unity's overloaded equality makes this true once the scene component has
						// been destroyed while the request was pending.
						return;
					}
					//表示しているか
					var showWindow = GetPopupWindow<IRankingWindow>();
					if (showWindow == null) {
						return;
					}
					//違うウィンドウなら
					if (window != showWindow) {
						return;
					}
					
					showWindow.SetRanking(ranking);
				});
			};
			window.SetUpdateRanking (callback);
		}

		protected delegate void SetRankingWindowParamCallback(IRankingWindow window, Dictionary<string, MyMonoBehaviour.Callback> listeners);

		/// <summary>
		/// Returns null and shows nothing when setParamCallback is null, the window cannot be
		/// built, or the window has no IRankingWindow component; otherwise returns the opened popup
		/// object.
		/// </summary>
		protected GameObject ShowFriendRankingWindow(SetRankingWindowParamCallback setParamCallback, bool isRankupEffect)
		{
			if (setParamCallback == null){
				return null;
			}
			//リスナー群
			Dictionary<string, MyMonoBehaviour.Callback> listeners = CreateFriendRankingListeners();
			//オンラインか？
			var isOnline = Core.UnityUtils.IsOnline();
			//ウィンドウ生成
			GameObject rankingWindow = RankingWindowBuilder.Build(isOnline);
			if (rankingWindow == null) {
				return null;
			}
			IRankingWindow window = rankingWindow.GetComponent<IRankingWindow>();
			if (window == null) {
				return null;
			}
			
			//リスナー群に必要な初期化
			setParamCallback(window, listeners);
			
			// window.LoginFaceBook is the callback that RequestFaceBookLogin runs once the friend
			// list has arrived.
			listeners[RankingWindow.LOGIN_FACEBOOK_HANDLE] = () => { RequestFaceBookLogin(window.LoginFaceBook); };	
			listeners[RankingWindow.FINISHED_START_ANIMATION] += () => {
				if (!GetUserProxy.IsLinkedFacebook()) {
					OpenTutorialWindow(TutorialMasterVO.TutorialScene.FACEBOOK_LOGOUT, null);
				}
			};
			// Each share handler passes a completion callback that refreshes the window's SNS gem
			// icon after the share method finishes.
			listeners[RankingWindow.FACEBOOK_HANDLE] = () => {
				OnShareFacebook(()=>{ window.UpdateSnsGemIcon(); });
			};
			listeners[RankingWindow.TWITTER_HANDLE] = () => {
				OnShareTwitter(()=>{ window.UpdateSnsGemIcon(); });
			};	
			listeners[RankingWindow.LINE_HANDLE] = () => {
				OnShareLine(()=>{ window.UpdateSnsGemIcon(); });
			};
			//ウィンドウコンテンツの初期化
			BaseView view = rankingWindow.GetComponent<BaseView>();
			// Listeners are handed over only after all edits are done; the window then opens with
			// the rank-up effect flag and is registered as the popup.
			view.SetListeners(listeners);
			window.Open(isRankupEffect);
			SetPopup(rankingWindow);
			return rankingWindow;
		}

		/// <summary>
		/// Every handle starts with an empty handler so that its key exists. This lets
		/// ShowFriendRankingWindow use += on FINISHED_START_ANIMATION, because reading a missing
		/// key through the indexer throws KeyNotFoundException.
		/// </summary>
		private Dictionary<string, MyMonoBehaviour.Callback> CreateFriendRankingListeners()
		{
			Dictionary<string, MyMonoBehaviour.Callback> listeners = new Dictionary<string, MyMonoBehaviour.Callback>();
			listeners.Add(RankingWindow.FINISHED_START_ANIMATION, () => {
			});		
			listeners.Add(RankingWindow.HOME_HANDLE, () => {
			});
			listeners.Add(RankingWindow.PLAY_HANDLE, () => {
			});	
			listeners.Add(RankingWindow.FACEBOOK_HANDLE, () => {
				
			});
			listeners.Add(RankingWindow.TWITTER_HANDLE, () => {
				
			});
			listeners.Add(RankingWindow.LINE_HANDLE, () => {
			});
			listeners.Add(RankingWindow.CLOSE_HANDLE, () => {

			});
			listeners.Add(RankingWindow.MOVIE_HANDLE, () => {
			});
			listeners.Add(RankingWindow.CHANGE_FACEBOOK_LOGIN_HANDLE, () => {
			});				
			return listeners;
		}

		// フレンドランキング画面から戻ってきた時更新したいためCommonView内で処理を実行
		protected void RequestFaceBookLogin (MyMonoBehaviour.Callback callback)
		{			
			// The loader shown here stays up until either the friend list arrives or one of the
			// error handlers hides it.
			ShowNowLoading (true);
			GetUserProxy.RequestFacebookLogin (() => {
				OnRequestFacebookLogin (callback);
			}, OnErrorRequestFacebookLogin);
		}

		private void OnRequestFacebookLogin (MyMonoBehaviour.Callback callback)
		{
			//ユーザー情報の取得のリクエスト
			GetUserProxy.RequestFacebookUserInfo (delegate(FacebookResponseDataElements.ResponseUserInfo response) {
				OnRequestFacebookUserInfo (response, callback);
			}, OnErrorRequestFacebookUserInfo);
		}

		/// <summary>
		/// Each of the three error handlers shows the same OK alert and hides the loader; the chain
		/// stops there, and the caller's callback is not run.
		/// </summary>
		private void OnErrorRequestFacebookLogin ()
		{
			AlertBox.Create (AlertBox.ALERTBOX_TYPE.OK, CONNECT_ERROR_MESSAGE);
			ShowNowLoading (false);
		}

		private void OnRequestFacebookUserInfo (FacebookResponseDataElements.ResponseUserInfo response, MyMonoBehaviour.Callback callback)
		{
			//Facebookのuserid、pictureurlで連携
			GetUserProxy.RequestLinkFacebook (response.id, response.picture.data.url, () => {
				OnRequestLinkFacebook (callback);
			}, OnErrorRequestLinkFacebook);
		}

		private void OnErrorRequestFacebookUserInfo ()
		{
			AlertBox.Create (AlertBox.ALERTBOX_TYPE.OK, CONNECT_ERROR_MESSAGE);
			ShowNowLoading (false);
		}

		private void OnRequestLinkFacebook (MyMonoBehaviour.Callback callback)
		{
			//フレンドリストのリクエスト
			GetUserProxy.RequestFriends (() => {
				ShowNowLoading (false);
				// The loader is hidden before the callback passed to RequestFaceBookLogin runs.
				SafePerform (callback);
			});
		}

		private void OnErrorRequestLinkFacebook ()
		{
			AlertBox.Create (AlertBox.ALERTBOX_TYPE.OK, CONNECT_ERROR_MESSAGE);
			ShowNowLoading (false);
		}

		/// <summary>
		/// A null shop reads as false; otherwise this reads the per-shop flag, which defaults to
		/// false if it was never stored.
		/// </summary>
		protected bool IsGotExtra(ShopMasterVO shopMaster)
		{
			if (shopMaster == null) {
				return false;
			}
			return GamePrefs.GetBool (GOT_EXTRA_STAGE + shopMaster.GetCode (), false);
		}
		
		protected void SaveGotExtraAnimation(ShopMasterVO shopMaster) {
			if (shopMaster == null) {
				return;
			}
			GamePrefs.SetBool(GOT_EXTRA_STAGE + shopMaster.GetCode(), true);
		}
		
		protected bool ShowExtraStageWindowWithTutorial(bool isRankingEvent, ShopMasterVO shopMaster) {
			//チュートリアルを開く
			MyMonoBehaviour.Callback openTutorialCallback = () => {
				OpenTutorialWindow(TutorialMasterVO.TutorialScene.OPEND_EXTRA_MODE, null);
			};
			return ShowExtraStageWindow(isRankingEvent, openTutorialCallback, shopMaster);			
		}
		
		/// <summary>
		/// Returns true only when the window was actually shown. During a ranking event it stores
		/// true for this shop and shows nothing. If the built object has no ExtraStageWindow
		/// component, the object is destroyed and false is returned. GetExtraStage becomes the OK
		/// button handler; ShowExtraStageWindowWithTutorial passes one that opens the extra-mode
		/// tutorial.
		/// </summary>
		protected bool ShowExtraStageWindow(bool isRankingEvent, MyMonoBehaviour.Callback GetExtraStage, ShopMasterVO shopMaster) {
			//ランキングイベント中なら
			if (isRankingEvent) {
				//取得アニメーションを終わらせる
				SaveGotExtraAnimation(shopMaster);
				return false;
			}
			
			//エキストラが解除できたウィンドウを表示。
			GameObject extraStageWindow = ExtraStageWindow.Build();
			ExtraStageWindow window = MyMonoBehaviour.GetComponent<ExtraStageWindow>(extraStageWindow, false);
			if(window == null)
			{
				if(extraStageWindow != null)
				{
					GameObject.Destroy(extraStageWindow);
				}
				return false;
			}
			
			Dictionary<string, MyMonoBehaviour.Callback> listeners = new Dictionary<string, MyMonoBehaviour.Callback>() {
				{ExtraStageWindow.OK_HANDLE, GetExtraStage}
			};
			
			//エキストラステージ情報を引き渡し
			window.SetShopMaster(shopMaster);
			
			//ウィンドウの初期化
			window.SetListeners(listeners);
			SetPopup(extraStageWindow);
			
			//再表示防止
			GamePrefs.SetBool(GOT_EXTRA_STAGE + shopMaster.GetCode(), false);
			
			return true;
		}
		
		protected void UpdatedLanguage()
		{
			// Runs as a coroutine so the reload work is spread over frames rather than done in
			// one.
			StartCoroutine(ChangeDefaultLanguage());
		}

		IEnumerator ChangeDefaultLanguage()
		{
			ShowNowLoading(true);
			if(this.gameObject == null)
			{
				yield break;
			}
			// Only active children are found, because includeInactive defaults to false. The
			// coroutine waits one frame after each reload, so 30 texts and 10 targets take about
			// 40 frames, with the loader shown the whole time.
			LocalizeText[] texts = this.gameObject.GetComponentsInChildren<LocalizeText>();
			foreach (LocalizeText text in texts) 
			{
				if(text != null)
				{
					text.Relead ();
					yield return null;
				}
			}
			
			LocalizeTargetObject[] targets = this.gameObject.GetComponentsInChildren<LocalizeTargetObject>();
			foreach(LocalizeTargetObject target in targets)
			{
				if(target != null)
				{
					target.ReloadText();
					yield return null;
				}
			}
			ShowNowLoading(false);
		}
		
		/// <summary>
		/// If the device is offline, the url is null or empty, or the window cannot be created,
		/// opendWebviewError is called and nothing opens. Otherwise the url is converted through
		/// RootProxy.MakeCdnUrl before it opens, and onClosedWebview runs when the window closes.
		/// </summary>
		protected void ShowWebViewWindow(string url,
			MyMonoBehaviour.Callback onClosedWebview = null, MyMonoBehaviour.Callback opendWebviewError = null)
		{
			///ネットに接続されていない場合二エラー表示
			if(!Core.UnityUtils.IsOnline())
			{
				SafePerform(opendWebviewError);
				return;
			}

			if (String.IsNullOrEmpty (url)) {
				SafePerform(opendWebviewError);
				return;
			}

			WebViewWindow window =
				MyMonoBehaviour.GetComponent<WebViewWindow>(WebViewWindow.Build(),true);
			
			//WebViewの生成に失敗したら抜ける
			if(window == null)
			{
				SafePerform(opendWebviewError);
				return;
			}

			window.SetOnClose(onClosedWebview);
			window.Open(RootProxy.MakeCdnUrl(url));
			SetPopup(window);
		}
		
		/// <summary>
		/// Builds from the vertical prefab path, opens the url as given without MakeCdnUrl, and
		/// registers the popup through SetPopupRunningScene instead of SetPopup.
		/// </summary>
		protected void ShowVerticalWebViewWindow(string url, MyMonoBehaviour.Callback onClosedWebview = null,
		                                         MyMonoBehaviour.Callback opendWebviewError = null)
		{
			///ネットに接続されていない場合二エラー表示
			if (!Core.UnityUtils.IsOnline())
			{
				SafePerform(opendWebviewError);
				return;
			}
			if (String.IsNullOrEmpty (url)) {
				SafePerform(opendWebviewError);
				return;
			}
			GameObject webViewWindow = WebViewWindow.Build ("Prefab/Common/Window/VerticalWebViewWindow");
			WebViewWindow webViewWindowComponent = webViewWindow.GetComponent<WebViewWindow> ();
			if (webViewWindowComponent == null) {
				return;
			}
			webViewWindowComponent.Open (url);
			SetPopupRunningScene (webViewWindow);
		}

		/// <summary>
		/// When offline, the offline-mode window is shown instead. A built object with no
		/// DetailBanner component is destroyed. A tap on the banner detail opens its url through
		/// ShowWebViewWindow with no callbacks. The close handler is whatever m_onCloseBanner holds
		/// at open time, so a later SetOnCloseBanner call does not change a window that is already
		/// open.
		/// </summary>
		protected void OnClickBanner (BannerMasterVO banner)
		{
			if (!Core.UnityUtils.IsOnline())
			{
				ShowOfflineModeWindow();
				return;
			}
			
			GameObject banenrWindow = DetailBanner.Build ();
			DetailBanner window = MyMonoBehaviour.GetComponent<DetailBanner> (banenrWindow, false);
			if (window == null) {
				GameObject.Destroy (banenrWindow);
				return;
			}
			window.SetBannerMaster (banner);
			window.SetDetailBanner ();
			window.SetOnClickDetailBanner (OnClickDetailBanner);
			window.SetOnClose (m_onCloseBanner);
			window.Open ();
			SetPopup (banenrWindow);
		}

		protected void SetOnCloseBanner (MyMonoBehaviour.Callback callback)
		{
			m_onCloseBanner = callback;
		}

		private void OnClickDetailBanner (string url)
		{
			ShowWebViewWindow (url);
		}
		
		/// <summary>
		/// Looks up the banner for the current collabo code and opens it only when master data has
		/// one.
		/// </summary>
		protected void OpenCollaboBanner()
		{
			MasterProxy masterProxy = RootProxy.GetInstance.GetMasterProxy();
			CollaboProxy collaboProxy = RootProxy.GetInstance.GetCollaboProxy();
			
			BannerMasterVO bannerMaster = masterProxy.GetBannerMasterForCollabo(collaboProxy.CollaboVO.GetCode());
			
			if (bannerMaster != null)
			{
				OnClickBanner (bannerMaster);
			}
		}
	}
}
