/*
 * Runs a collaboration event as a persistent singleton, tying beacon stamps, a shop lock window, a
 * stage select window and reward popups together. Beacon, Bluetooth and location callbacks only
 * set flags while holding the proxy's s_sync lock; Update takes the same lock, reads the flags and
 * acts on the windows. Stage progress moves in a chain: StageStatus asks the proxy for status,
 * CheckReward then fetches rewards, and the result either opens the select window or is added to
 * the one already open. The shop code is saved in PlayerPrefs, and Init restarts beacon scanning
 * only when the saved code matches the current event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Game.Common;
using static Game.Common.Definitions;
using Game.View.Common;
using Game.Scene;
using Game.Lib;
using Game.Model;
using Core;
using Game.VO;
using Game.View.HomeParts;

namespace Game.View.MdCollabo
{
	/// <summary>
	/// コラボクラス
	/// </summary>
	public class MdCollabo : SubScene
	{
		// ロジック
		private Model.MdCollaboProxy         m_proxy             = null;
		// ウィンドウ
		private MdCollaboShopLockWindow      m_shopLockWindow    = null;
		/// <summary>
		/// Stays non-null while the select window is open and is set back to null by
		/// OnSelectLevelWindowClosed; many branches use it to decide between opening a new window
		/// and updating the open one.
		/// </summary>
		private MdCollaboSelectLevelWindow   m_selectLevelWindow = null;
		// 結果
		private MdCollaboResult              m_result            = null;
		// バーガーを押した直後の値
		private int                          m_lastLevel         = int.MaxValue;
		// コールバック
		private MyMonoBehaviour.Callback     m_onBackHome        = null;
		/// <summary>
		/// OnSelectLevel uses this once and then sets it to null, so a new callback must be set
		/// through Init or SetOnSelect before another stage can be launched.
		/// </summary>
		private CallbackOnSelect             m_onSelect          = null;
		private MyMonoBehaviour.Callback     m_showStampIcon     = null;
		private ShopIcon.OnTouched           m_onHamburgerStage  = null;
		// フラグ
		private bool                         m_stampPressedForeground = false;
		/// <summary>
		/// Set when a stamp arrives while no select window is open; Update then shows the stamp
		/// icon if it is on the home scene.
		/// </summary>
		private bool                         m_stampPressedOutside    = false;
		private bool                         m_updateParams           = false;
		private bool                         m_fromStage              = false;
		/// <summary>
		/// Becomes true when a level is launched; ReturnFromStage does nothing unless it is set.
		/// </summary>
		private bool                         m_onStage                = false;
		/// <summary>
		/// Decides whether a stamp leads to a local notification (app paused) or to in-game
		/// handling in Update.
		/// </summary>
		private bool                         m_pauseStatus            = false;
		/// <summary>
		/// Marks a loading screen opened through OpenNowLoading, so that resuming the app closes
		/// it.
		/// </summary>
		private bool                         m_nowLoading             = false;
		// 最後のアニメーションコールバック
		private MyMonoBehaviour.Callback     m_onStampAnimationFinish    = null;
		private MyMonoBehaviour.Callback     m_onAllStageCleared         = null;
		private MyMonoBehaviour.Callback     m_onLockWindowOpened        = null;
		private MyMonoBehaviour.Callback     m_onSelectAnimationFinish   = null;
		// 店舗コード保存用キー
		private static readonly string       s_mdCollaboCodeKey = "MdCollaboCode";
		// Singleton
		protected static MdCollabo      s_instance = null;
		protected static GameObject     s_parent   = null;

		/// <summary>
		/// Creates the instance lazily on a new GameObject marked DontDestroyOnLoad, so it survives
		/// scene changes, and attaches the proxy before returning it.
		/// </summary>
		public static MdCollabo getInstance
		{
			get
			{
				if (s_instance == null) {
					s_parent = new GameObject("MdCollabo");
					DontDestroyOnLoad(s_parent);

					s_instance = s_parent.AddComponent<MdCollabo>();
					s_instance.SetProxies();
				}
				return s_instance;
			}
		}

		/// <summary>
		/// 単体シーン用のProxyをセットする.
		/// </summary>
		public void SetProxies()
		{
			m_proxy = Model.RootProxy.GetInstance.GetMdCollaboProxy();
		}

		/// <summary>
		/// コラボを初期化する.
		/// </summary>
		/// <param name="onSelect">選択時のコールバック.</param>
		/// <param name="onHamburgerStage">ハンバーガー画面に戻る.</param>
		/// <param name="showStampIcon">スタンプアイコンを表示.</param>
		public void Init(CallbackOnSelect onSelect,
		                 ShopIcon.OnTouched onHamburgerStage,
		                 MyMonoBehaviour.Callback showStampIcon)
		{
			this.SetOnSelect(onSelect);
			m_onHamburgerStage = onHamburgerStage;
			m_showStampIcon    = showStampIcon;
			
			// The server host is updated before any event query below is made.
			m_proxy.UpdateServerHost();

			bool existMdCollabo = m_proxy.ExistMdCollabo();
			// PlayerPrefs.GetInt gives 0 for a missing key, so with no saved code, stored is true
			// only if the event's code is 0.
			bool stored         = existMdCollabo && m_proxy.GetMdCollaboCode() == this.LoadMdCollaboCode();
			// Bluetooth and location watchers are registered only when an event exists and the
			// device supports beacons; their callbacks just raise m_updateParams.
			if (existMdCollabo && BeaconManager.IsEnabledDevice()) {
				Bluetooth.Initialize(OnBluetoothStateChanged);
				if (BeaconManager.IsLocationUsed()) {
					Location.Initialize(OnLocationStatusChanged);
				}
			}
			// Scanning resumes only for the shop the player has already joined; otherwise any
			// running scan is stopped.
			if (stored) {
				this.StartBeacapp();
			} else {
				this.StopBeacapp();
			}
		}

		/// <summary>
		/// 選択時のコールバックをセットする.
		/// </summary>
		/// <param name="onSelect">コールバック.</param>
		public void SetOnSelect(CallbackOnSelect onSelect)
		{
			m_onSelect = onSelect;
		}

		/// <summary>
		/// スタンプのコールバックをセットする.
		/// </summary>
		/// <param name="callback">コールバック.</param>
		public void SetOnStamp(MyMonoBehaviour.Callback callback)
		{
			m_onStampAnimationFinish = callback;
		}

		/// <summary>
		/// ステージ全クリアの際にコールバックをセットする.
		/// </summary>
		/// <param name="callback">コールバック.</param>
		public void SetOnAllStageCleared(MyMonoBehaviour.Callback callback)
		{
			m_onAllStageCleared = callback;
		}

		/// <summary>
		/// 鍵画像をロック解除した後のステージ選択に移るまでの処理を設定する.
		/// </summary>
		/// <param name="callback">コールバック.</param>
		public void SetOnLockWindowOpened(MyMonoBehaviour.Callback callback)
		{
			m_onLockWindowOpened = callback;
		}

		/// <summary>
		/// ステージ選択が開始した際のコールバックをセットする.
		/// </summary>
		/// <param name="callback">コールバック.</param>
		public void SetOnSelectAnimationFinish(MyMonoBehaviour.Callback callback)
		{
			m_onSelectAnimationFinish = callback;
		}

		/// <summary>
		/// スタンプを押す.
		/// </summary>
		/// <param name="shopId">ショップID.</param>
		public void PressStamp(string shopId)
		{
			// StartBeacapp registers this method as the beacon callback, so a detected beacon
			// arrives here with its shop id.
			m_proxy.PressStamp(shopId, this.OnStampPressed);
		}

		//------------------------------------------------------------
		// リスナー
		//------------------------------------------------------------

		/// <summary>
		/// スタンプが押された
		/// </summary>
		private void OnStampPressed()
		{
			// Holds the same lock as Update, so the flags set here are never half-read there.
			lock (Model.MdCollaboProxy.s_sync) {
				if (m_shopLockWindow != null) {
					m_shopLockWindow.Participate();
				}
				if (m_selectLevelWindow == null) {
					m_stampPressedOutside = true;
				}
				// While the app is paused the player gets a local notification and the foreground
				// flag stays unset, so Update will not refresh the windows for this stamp.
				if (m_pauseStatus) {
					MessagingManager.getInstance.SendLocalNotification("EvdeViaのスタンプ入手可能！ゲームをプレイして確認しよう！");
				} else {
					m_stampPressedForeground = true;
				}
			}
		}

		/// <summary>
		/// 位置情報のステータスが変更された.
		/// </summary>
		private void OnLocationStatusChanged()
		{
			// Only raises a flag; Update later calls UpdateParams(false), which refreshes only the
			// shop lock window.
			lock (Model.MdCollaboProxy.s_sync) {
				m_updateParams = true;
			}
		}

		/// <summary>
		/// Bluetoothの状態が変更された.
		/// </summary>
		private void OnBluetoothStateChanged()
		{
			lock (Model.MdCollaboProxy.s_sync) {
				m_updateParams = true;
			}
		}

		/// <summary>
		/// 更新処理.
		/// </summary>
		protected override void Update()
		{
			// Work is done in a fixed order. A pending foreground stamp refreshes the lock window
			// if it is open, otherwise re-fetches status for the select window, otherwise tries
			// the notice popup. Its result then decides whether the stamp icon is shown.
			lock (Model.MdCollaboProxy.s_sync) {
				bool showPushNoticeWindow = false;
				if (m_stampPressedForeground) {
					if (m_shopLockWindow != null) {
						m_shopLockWindow.SetParams();
					} else if (m_selectLevelWindow != null) {
						this.StageStatus();
					} else if(m_proxy.ExistMdCollabo() && !this.IsBusy()) {
						showPushNoticeWindow = this.ShowPushNoticeWindow();
					}
					m_stampPressedForeground = false;
				}
				if (m_stampPressedOutside) {
					// When the notice popup was opened, the icon is skipped here because the popup
					// fires m_showStampIcon itself when it opens.
					if (!showPushNoticeWindow && BaseScene.GetRunningScene() is HomeScene) {
						MyMonoBehaviour.SafePerform(m_showStampIcon);
					}
					m_stampPressedOutside = false;
				}
				if (m_updateParams) {
					this.UpdateParams(false);
					m_updateParams = false;
				}
			}
		}

		/// <summary>
		/// 他の画面が動作中かどうか.
		/// </summary>
		/// <returns>True:動作中 / False:非動作中.</returns>
		private bool IsBusy()
		{
			// Returns true while loading or while a navigator or tutorial object is found by its
			// clone name. In HomeScene it returns false unless one of four popups is open. In
			// StageScene it returns false only when a stage select window is open. In UpgradeScene
			// it always returns false. In any other scene it returns true.
			Transform popupParentTransform = BaseScene.GetPopupParentRunningScene();
			object scene                   = BaseScene.GetRunningScene();
			// 共通.
			if (NowLoading.IsOpen()) {
				return true;
			}
			if (GameObject.Find("CircleNavigator(Clone)") != null) {
				return true;
			}
			if (GameObject.Find("CommonTutorialWindow(Clone)") != null) {
				return true;
			}
			if (GameObject.Find("FingerNavigator(Clone)") != null) {
				return true;
			}
			if (GameObject.Find("StageTutorialWindow(Clone)") != null) {
				return true;
			}
			// ホーム.
			if (scene is HomeScene) {
				if (popupParentTransform.GetComponentInChildren<MailBox>() != null) {
					return true;
				}
				if (popupParentTransform.GetComponentInChildren<BingoParts.BingoWindow>() != null) {
					return true;
				}
				if (popupParentTransform.GetComponentInChildren<GemShop.GemShop01>() != null) {
					return true;
				}
				if (popupParentTransform.GetComponentInChildren<Common.Option01>() != null) {
					return true;
				}
				return false;
			// ステージ.
			} else if (scene is StageScene) {
				if (popupParentTransform.GetComponentInChildren<SelectLevel.SelectLevelWindow>() != null) {
					return false;
				} else if (popupParentTransform.GetComponentInChildren<Collaboration.CollaboSelectLevel>() != null) {
					return false;
				}
			// 強化.
			} else if (scene is UpgradeScene) {
				return false;
			}
			return true;
		}

		/// <summary>
		/// 案内ウィンドウを表示する.
		/// </summary>
		/// <returns>True:表示成功 / False:表示失敗.</returns>
		private bool ShowPushNoticeWindow()
		{
			// Returns false when the prefab cannot be built, or when the built prefab lacks the
			// window component, in which case the object is destroyed first.
			GameObject prefab = MdCollaboPushNoticeWindow.Build();
			if (prefab == null) {
				return false;
			}
			MdCollaboPushNoticeWindow pushNoticeWindow = prefab.GetComponent<MdCollaboPushNoticeWindow>();
			if (pushNoticeWindow == null) {
				UnityEngine.Object.Destroy(prefab);
				return false;
			}

			pushNoticeWindow.SetOnOpen(m_showStampIcon);
			BaseScene.SetPopupRunningScene(prefab);
			return true;
		}

		/// <summary>
		/// 日付ロックウィンドウを表示する.
		/// </summary>
		public void ShowShopLockWindow()
		{
			// Clearing this makes BackHomeFromStage do nothing for failures reached through this
			// window.
			m_fromStage = false;

			if (!m_proxy.ExistMdCollabo()) {
				return;
			}
			// Only one lock window exists at a time; OnShopLockWindowClosed clears the reference
			// so another can open.
			if (m_shopLockWindow != null) {
				return;
			}
			GameObject prefab = MdCollaboShopLockWindow.Build();
			if (prefab == null) {
				return;
			}
			m_shopLockWindow = prefab.GetComponent<MdCollaboShopLockWindow>();
			if (m_shopLockWindow == null) {
				UnityEngine.Object.Destroy(prefab);
				return;
			}

			// The lambda reads m_onLockWindowOpened when the window opens, so a callback set after
			// this point still fires.
			m_shopLockWindow.SetOnOpen(() => {
				if (m_onLockWindowOpened == null) {
					return;
				}
				m_onLockWindowOpened();
			});
			m_shopLockWindow.SetOnClose(this.OnShopLockWindowClosed);
			m_shopLockWindow.SetOnUnlock(this.OnUnlockStage);
			m_shopLockWindow.SetOnPlay(this.StageStatus);
			m_shopLockWindow.SetOnHamburgerStage(m_onHamburgerStage);
			m_shopLockWindow.SetOpenNowLoading(this.OpenNowLoading);
			m_shopLockWindow.SetFinishDate(m_proxy.GetMdCollabo().GetFinishDate());
			if (m_proxy.GetMdCollabo().IsUnlocked()) {
				m_shopLockWindow.Unlock();
			}
			// The shop code is saved once the player has joined, so the next Init resumes scanning
			// for this event.
			if (m_proxy.GetMdCollabo().IsParticipatingIn()) {
				this.SaveMdCollaboCode(m_proxy.GetMdCollaboCode());
				m_shopLockWindow.Participate();
			}
			// Scanning starts only when location is not off and Bluetooth is on.
			if (!Location.IsStatusOff() && Bluetooth.GetState() == Bluetooth.State.On) {
				this.StartBeacapp();
			}
			// SetParams runs after every setter and state change, so the window draws its final
			// state.
			m_shopLockWindow.SetParams();

			BaseScene.SetPopupRunningScene(prefab);
		}

		/// <summary>
		/// ショップロックウィンドウが消滅したことにして参照を消す.
		/// </summary>
		private void OnShopLockWindowClosed()
		{
			m_shopLockWindow = null;
		}
		
		/// <summary>
		/// コラボのステージを解放する.
		/// </summary>
		private void OnUnlockStage()
		{
			// On success the loading screen closes, the lock window is unlocked and refreshed, and
			// one reward popup opens: coins if coin is greater than 0, otherwise the gem popup,
			// even when freeGem is 0. On failure only the loading screen closes.
			NowLoading.Open();
			m_proxy.UnlockStage((
				int coin,
				int freeGem
			) => {
				NowLoading.Close();
				m_shopLockWindow.Unlock();
				m_shopLockWindow.SetParams();
				if (coin > 0) {
					this.ShowGetCoinWindow(coin);
				} else {
					this.ShowGetGemWindow(freeGem);
				}
			}, NowLoading.Close);
		}

		/// <summary>
		/// 獲得したコインを表示する.
		/// </summary>
		/// <param name="coin">コイン.</param>
		private void ShowGetCoinWindow(int coin)
		{
			GameObject       prefab     = MdCollaboGetCoinWindow.Build();
			if (prefab == null) {
				return;
			}
			MdCollaboGetCoinWindow window = prefab.GetComponent<MdCollaboGetCoinWindow>();
			if (window == null) {
				UnityEngine.Object.Destroy(prefab);
				return;
			}
			window.SetCoin(coin);
			BaseScene.SetPopupRunningScene(prefab);
		}

		/// <summary>
		/// 獲得したフリーストーンを表示する.
		/// </summary>
		/// <param name="freeGem">フリーストーン.</param>
		private void ShowGetGemWindow(int freeGem)
		{
			GameObject       prefab     = MdCollaboGetGemWindow.Build();
			if (prefab == null) {
				return;
			}
			MdCollaboGetGemWindow window = prefab.GetComponent<MdCollaboGetGemWindow>();
			if (window == null) {
				UnityEngine.Object.Destroy(prefab);
				return;
			}
			window.SetGem(freeGem);
			BaseScene.SetPopupRunningScene(prefab);
		}

		/// <summary>
		/// ステージから戻ってくる.
		/// </summary>
		/// <param name="onBackHome">ホームに戻った時のコールバック.</param>
		public void ReturnFromStage(MyMonoBehaviour.Callback onBackHome)
		{
			// Calls made without a stage launched through OnSelectLevel are ignored.
			if (!m_onStage) {
				return;
			}
			m_onStage  = false;
			// m_fromStage and m_onBackHome let the offline or missing-event paths in StageStatus
			// send the player home.
			m_fromStage = true;
			m_onBackHome = onBackHome;
			this.StageStatus();
		}

		/// <summary>
		/// ステージの状態を取得する.
		/// </summary>
		private void StageStatus()
		{
			// Offline with no window open shows an alert whose actions are BaseScene.BackTitle and
			// BackHomeFromStage; offline with a window open does nothing.
			if (!UnityUtils.IsOnline()) {
				if (m_selectLevelWindow == null) {
					AlertBox.Create(AlertBox.ALERTBOX_TYPE.OFFLINE, GameUtils.GetOfflineModeErrorMessage(), BaseScene.BackTitle, this.BackHomeFromStage);
				}
				return;
			}
			if (!m_proxy.ExistMdCollabo()) {
				this.BackHomeFromStage();
				return;
			}

			// The loading screen is shown only when a new window will be opened; an open window
			// just receives AddResult later.
			if (m_selectLevelWindow == null) {
				NowLoading.Open();
			}
			m_proxy.StageStatus((
				bool stampUpdated,
				int  stampCount,
				int  level
			) => {
				m_result              = new MdCollaboResult();
				m_result.stampUpdated = stampUpdated;
				m_result.stampCount   = stampCount;
				m_result.level        = level;
				// A stage counts as cleared only when the level rose since the last status result.
				m_result.stageCleared = m_lastLevel < level;
				m_lastLevel = level;
				this.CheckReward();
			}, (
				ErrorCode errorCode
			) => {
				if (m_selectLevelWindow == null) {
					NowLoading.Close();
				}
				// Only CollaboUnavailable shows an alert, which leads back to the title; other
				// error codes get no further handling.
				switch (errorCode) {
				case ErrorCode.Collabo_CollaboUnavailable:
					AlertBox.Create(AlertBox.ALERTBOX_TYPE.NO, GameUtils.GetCommonErrorTitle(), "ERROR_9_KONOIBENTOHASUDENISHURYOSHITEIMASU", BaseScene.BackTitle);
					break;
				default:
					break;
				}
			});
		}
		
		/// <summary>
		/// ステージからホームに戻る
		/// </summary>
		private void BackHomeFromStage()
		{
			// Only the stage-return path, which sets m_fromStage, invokes the home callback.
			if (m_fromStage) {
				MyMonoBehaviour.SafePerform(m_onBackHome);
			}
		}

		/// <summary>
		/// コラボステージの報酬を手に入れたか.
		/// </summary>
		private void CheckReward()
		{
			// Fills the m_result built in StageStatus with the rewards, then either closes loading
			// and opens the select window or adds the result to the window already open. On
			// failure it closes the loading screen.
			m_proxy.CheckReward((List<MdCollaboReward> rewards) =>
			{
				m_result.rewards = rewards;
				if (m_selectLevelWindow == null) {
					NowLoading.Close();
					this.ShowSelectLevelWindow();
				} else {
					m_selectLevelWindow.AddResult(m_result);
				}
			}, () =>
			{
				NowLoading.Close();
			});
		}

		/// <summary>
		/// ステージ選択を表示する.
		/// </summary>
		private void ShowSelectLevelWindow()
		{
			// Uses the same guard as the other popups: the method stops if the build fails, and
			// destroys the object and stops if the component is missing.
			GameObject prefab = MdCollaboSelectLevelWindow.Build();
			if (prefab == null) {
				return;
			}
			m_selectLevelWindow = prefab.GetComponent<MdCollaboSelectLevelWindow>();
			if (m_selectLevelWindow == null) {
				UnityEngine.Object.Destroy(prefab);
				return;
			}

			// After any share action the window's SNS gem icon is refreshed. The start-animation
			// callback reaches m_onSelectAnimationFinish only on the home scene.
			Dictionary<string, MyMonoBehaviour.Callback> callbacks = new Dictionary<string, MyMonoBehaviour.Callback> {
				{ MdCollaboSelectLevelWindow.FACEBOOK_HANDLE, () => { this.OnShareFacebook(() => {
					m_selectLevelWindow.UpdateSnsGemIcon();
				});} },
				{ MdCollaboSelectLevelWindow.TWITTER_HANDLE,  () => { this.OnShareTwitter(() => {
                    m_selectLevelWindow.UpdateSnsGemIcon();
                });} },
				{ MdCollaboSelectLevelWindow.LINE_HANDLE,     () => { this.OnShareLine(() => {
                    m_selectLevelWindow.UpdateSnsGemIcon();
                });} },
				{ MdCollaboSelectLevelWindow.FINISHED_START_ANIMATION, () => { if (BaseScene.GetRunningScene() is HomeScene) {
					MyMonoBehaviour.SafePerform(m_onSelectAnimationFinish);
				}} },
			};

			MdCollaboSelectLevelWindow window = m_selectLevelWindow;
			window.SetMdCollabo(m_proxy.GetMdCollabo());
			window.SetOnStamp(m_onStampAnimationFinish);
			window.SetOnAllCleared(m_onAllStageCleared);
			// m_onBackHome is null unless ReturnFromStage has run.
			window.SetOnBackHome(m_onBackHome);
			window.SetOnSelect(this.OnSelectLevel);
			window.SetOnClose(this.OnSelectLevelWindowClosed);
			window.SetOpenNowLoading(this.OpenNowLoading);
			window.SetResult(m_result);
			window.SetFromStage(m_fromStage);
			window.SetListeners(callbacks);

			BaseScene.SetPopupRunningScene(prefab);
		}
		
		/// <summary>
		/// ステージが選択された
		/// </summary>
		/// <param name="level">選択されたステージ.</param>
		private void OnSelectLevel(int level)
		{
			// A launch happens only while m_onSelect is set. Setting it to null blocks a second
			// launch from repeated taps, and m_onStage lets ReturnFromStage act later.
			if (m_onSelect != null) {
				m_onSelect(m_proxy.GetMdCollabo().GetShopCode(), level);
				m_onSelect = null;
				m_onStage = true;
			}
		}

		/// <summary>
		/// ステージ選択ウィンドウが消滅したことにして参照を消す.
		/// </summary>
		private void OnSelectLevelWindowClosed()
		{
			m_selectLevelWindow = null;
		}

		/// <summary>
		/// 店舗コードを読み込む.
		/// </summary>
		/// <returns>店舗コード.</returns>
		private int LoadMdCollaboCode()
		{
			// Returns 0 when nothing has been saved yet.
			int code = PlayerPrefs.GetInt(s_mdCollaboCodeKey);
			return code;
		}

		/// <summary>
		/// 店舗コードを保存する.
		/// </summary>
		/// <param name="code">店舗コード.</param>
		private void SaveMdCollaboCode(int code)
		{
			PlayerPrefs.SetInt(s_mdCollaboCodeKey, code);
		}

		/// <summary>
		/// ロード処理を開始する.
		/// </summary>
		public void OpenNowLoading()
		{
			// The flag lets OnApplicationPause close this loading screen when the app resumes.
			NowLoading.Open();
			m_nowLoading = true;
		}

		/// <summary>
		/// ポーズ状態が変更された.
		/// </summary>
		/// <param name="pauseStatus">ポーズ状態.</param>
		private void OnApplicationPause(bool pauseStatus)
		{
			// Unity passes true on pause and false on resume. Pausing only records the state;
			// resuming refreshes with resumed set to true and closes a loading screen opened
			// through OpenNowLoading.
			lock (Model.MdCollaboProxy.s_sync) {
				m_pauseStatus = pauseStatus;
				if (m_pauseStatus) {
					return;
				}
				this.UpdateParams(true);
				if (m_nowLoading) {
					NowLoading.Close();
					m_nowLoading = false;
				}
			}
		}
		
		/// <summary>
		/// 状態が変わった時の更新処理
		/// </summary>
		/// <param name="resumed">再開かどうか.</param>
		private void UpdateParams(bool resumed)
		{
			// When the lock window is open, it takes priority: it is refreshed, scanning restarts
			// if location and Bluetooth allow it, and the select window is left alone.
			if (m_shopLockWindow != null) {
				m_shopLockWindow.SetParams();
				if (!Location.IsStatusOff() && Bluetooth.GetState() == Bluetooth.State.On) {
					this.StartBeacapp();
				}
				return;
			}
			// Calls from the Bluetooth or location flags stop here; only a resume re-fetches
			// status for an open select window.
			if (!resumed) {
				return;
			}
			if (m_selectLevelWindow != null) {
				this.StageStatus();
			}
		}

		/// <summary>
		/// Beacappを開始する.
		/// </summary>
		private void StartBeacapp()
		{
			// When RequestPermission returns false, scanning is not started.
			if (!Location.RequestPermission()) {
				return;
			}
			BeaconManager.getInstance.StartBeacapp(this.PressStamp);
		}

		/// <summary>
		/// Beacappを終了する.
		/// </summary>
		private void StopBeacapp()
		{
			BeaconManager.getInstance.StopBeacapp();
		}

		/// <summary>
		/// ステージ選択時のコールバック.
		/// </summary>
		/// <param name="code">店舗コード.</param>
		/// <param name="level">選択されたステージ.</param>
		public delegate void CallbackOnSelect(int code, int level);
	}
}
