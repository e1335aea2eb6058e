/*
 * Drives the home screen. On start it gets the data proxies and builds the background. It then
 * runs the login popups alongside a fade-in that builds the header, menu, shop icons and cats.
 * After that it plays the entrance animations and ends with the ad offer, the push token update,
 * the first pending tutorial and the sale window. Almost every step takes a callback and passes it
 * on, so the base class helpers MultipleApiLoad, MultipleApiLoadWithSequence and
 * MultipleCallWithSequence can chain windows one after another. Later taps on shop icons, menu
 * buttons and banners open popups, and the select-level and ranking windows lead to GotoShop or
 * OnUpgrade, which load another scene.
 */
using Core;
using static Core.SoundManager;
using Game.Assets;
using Game.Common;
using Game.Lib;
using Game.Model;
using Game.Scene;
using Game.View;
using Game.View.BingoParts;
using Game.View.Common;
using Game.View.EventParts;
using Game.View.GalleryParts;
using Game.View.GemShop;
using Game.View.HomeParts;
using Game.View.RankingParts;
using Game.View.SelectLevel;
using Game.VO;
using static Game.VO.ResponseDataElements;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Game.View.Collaboration;
using Game.View.MdCollabo;
using UnityEngine;

namespace Game.Scene {
    /// <summary>
    /// Overrides the base scene's Initialize and OnBackKey hooks. The public ShowSelectLevel,
    /// GotoShop, OnTouchMdShop and ShowStampIcon are also passed out as callbacks, for example to
    /// MdCollabo.Init.
    /// </summary>
    public class HomeScene : CommonViewScene {
        // 猫の鳴き声
        private static readonly Core.SoundManager.Se[] CATS_SE = new Core.SoundManager.Se[] {
                    Core.SoundManager.Se.Cat_se_001,
                    Core.SoundManager.Se.Cat_se_002,
                    Core.SoundManager.Se.Cat_se_003,
                    Core.SoundManager.Se.Cat_se_004,
                    Core.SoundManager.Se.Cat_se_005,
                    Core.SoundManager.Se.Cat_se_006,
                    Core.SoundManager.Se.Cat_se_007,
                    Core.SoundManager.Se.Cat_se_008,
                };

        /// <summary>
        /// Set when the event top window is built and cleared in ClosedRankingEventTop.
        /// ShowRankingWindow and UpdatedProfile use it to close that window while it is still open.
        /// </summary>
        private RankingEventTop m_rankingEventTop = null;
        /// <summary>
        /// The running ranking event, captured in ShowRankingEventTop. OnTouchPlayButton and
        /// ShowEventRanking read its shop code and event code, so those handlers depend on the
        /// event top having been opened first.
        /// </summary>
        private RankingEventVO m_currentRankingEvent = null;
        /// <summary>
        /// Shop code the event top was opened for. LoadedRankingEventInfo uses it to fall back to
        /// the plain select-level window, and UpdatedProfile uses it to reopen the event top for
        /// the same shop.
        /// </summary>
        private int m_shopCode = 0;

        [SerializeField]
        private Transform m_headerParent;
        [SerializeField]
        private Transform m_menuParent;
        [SerializeField]
        private Transform m_bgParent;
        [SerializeField]
        private Transform m_decorationParent;
        /// <summary>
        /// Overlay hidden by DeleteUIMask as the last entrance step, so touches stay blocked while
        /// the entrance animations run.
        /// </summary>
        [SerializeField]
        private GameObject m_uiMask;
        /// <summary>
        /// Shown and hidden together with the background, decorations and header by EnabledHome.
        /// </summary>
        [SerializeField]
        private GameObject m_homeUIS;

        private GameObject m_header;
        private HomeHeader m_headerSource;
        private HomeMenu m_menuSource;
        private HomeProxy m_homeProxy;
        private MasterProxy m_masterProxy;
        private GalleryProxy m_galleryProxy;
        private UserProxy m_userProxy;
        private RankingEventProxy m_rankingEventProxy;
        private MdCollaboProxy m_mdCollaboProxy;
        private CollaboProxy m_collaboProxy;
        private UserVO m_user;
        /// <summary>
        /// Non-null while a select-level window exists. ShowSelectLevel returns early while it is
        /// set, and both select-level close handlers clear it.
        /// </summary>
        private SelectLevelWindow m_selectLevelWindow;
        private CollaboSelectLevel m_collaboSelectLevel;
        /// <summary>
        /// Guard set in OnTouchShop before the friend progress request, so repeated taps during
        /// loading open only one window. CloseSelectLevel, CloseRankingEventSelectLevel and
        /// ClosedRankingEventTop clear it.
        /// </summary>
        private bool m_opendSelectLevelWindow;
        /// <summary>
        /// Result of the last FindHomeTutorial pass. It is true when a tutorial window was opened,
        /// and then the automatic sale window is held back.
        /// </summary>
        private bool m_isTutorial;
        /// <summary>
        /// Stays false until the ad and push token steps at the end of startup have finished.
        /// OnBackKey ignores the key until then.
        /// </summary>
        private bool m_enableBackKey;
        /// <summary>
        /// Scene load held with activation pending. ShowNextScene releases it once.
        /// </summary>
        private AsyncOperation m_nextSceneAsync;

        /// <summary>
        /// Opens the ranking event top for a shop and does nothing when no event is running.
        /// Otherwise the loading indicator stays up while the mission progress and the event info
        /// are both requested through MultipleApiLoad, with LoadedRankingEventInfo as the
        /// completion. The window is built only after both loads have returned.
        /// </summary>
        private void ShowRankingEventTop(int shopCode) {
            if (!m_rankingEventProxy.ExistOpening()) {
                return;
            }
            ShowNowLoading(true);
            m_shopCode = shopCode;

            // Captured before the loads. The play and ranking buttons use this object, while the
            // window itself gets the proxy's event again after loading.
            m_currentRankingEvent = m_rankingEventProxy.GetRankingEvent();
            // Each wrapper turns a proxy load that takes a Definitions.Callback into the
            // MyMonoBehaviour.Callback form that MultipleApiLoad takes.
            Action<MyMonoBehaviour.Callback> loadedMission = (callback) => {
                m_rankingEventProxy.LoadRankingEventMissionProgresses(new Definitions.Callback(() => {
                    MyMonoBehaviour.SafePerform(callback);
                }));
            };
            Action<MyMonoBehaviour.Callback> loadedRankingEvent = (callback) => {
                m_rankingEventProxy.LoadRankingEventInfo(new Definitions.Callback(() => {
                    MyMonoBehaviour.SafePerform(callback);
                }));
            };

            MultipleApiLoad(LoadedRankingEventInfo, loadedMission, loadedRankingEvent);
        }

        /// <summary>
        /// Runs after both event loads. If the event has already finished, the player is sent
        /// elsewhere: when offline, to the normal select-level window for the stored shop; when
        /// online, to an error alert whose button returns to the title.
        /// </summary>
        private void LoadedRankingEventInfo() {
            if (m_rankingEventProxy.FinishedRankingEvent()) {
                ShowNowLoading(false);
                if (!Core.UnityUtils.IsOnline()) {
                    ShowSelectLevel(m_shopCode);
                }
                else {
                    AlertBox.Create(AlertBox.ALERTBOX_TYPE.NO, GameUtils.GetCommonErrorTitle(),
                    "ERROR_9_KONOIBENTOHASUDENISHURYOSHITEIMASU", new MyMonoBehaviour.Callback(BackTitle));
                }
                return;
            }

            // When the prefab or its RankingEventTop component is missing, the method stops
            // without opening anything. A built prefab without the component is destroyed first.
            var prefab = RankingEventTop.Build();
            if(prefab == null)
            {
                return;
            }
            m_rankingEventTop = prefab.GetComponent<RankingEventTop>();
            if (m_rankingEventTop == null)
            {
                Destroy(prefab);
                return;
            }
            // Wires the window's buttons. Close restores the home, the end of the opening
            // animation hides the home and offers a tutorial, play opens the event select-level
            // window, and the reward and ranking buttons open their own popups.
            var listeners = new Dictionary<string, MyMonoBehaviour.Callback>() {
                { RankingEventTop.CLOSE_HANDLE, new MyMonoBehaviour.Callback(ClosedRankingEventTop) },
                { RankingEventTop.FINISHED_START_ANIMATION, new MyMonoBehaviour.Callback(OpendRankingEventTop) },
                { RankingEventTop.ON_PLAY, new MyMonoBehaviour.Callback(OnTouchPlayButton) },
                { RankingEventTop.REWARD_DESCRIPTION_HANDLE, new MyMonoBehaviour.Callback(ShowRankingEventRewardDescriptionWindow) },
                { RankingEventTop.RANKING_HANDLE, new MyMonoBehaviour.Callback(ShowEventRanking) },
            };

            m_rankingEventTop.SetListeners(listeners);
            m_rankingEventTop.SetUser(m_user);
            m_rankingEventTop.SetRankingEventVO(m_rankingEventProxy.GetRankingEvent());
            m_rankingEventTop.SetOnProfile(new MyMonoBehaviour.Callback(OnProfile));

            // The window is registered as a popup before Open. The loading indicator is hidden
            // only after everything is set up.
            SetPopup(prefab);
            m_rankingEventTop.Open();
            ShowNowLoading(false);
        }

        /// <summary>
        /// Shows the profile setting prompt. Its second button opens the option profile editor, and
        /// after an update UpdatedProfile rebuilds the event top so it shows the new profile. Both
        /// the event top and the reward description window use it.
        /// </summary>
        private void OnProfile() {
            var prefab = CommonAlertWindow.Build("Prefab/RankingEvent/ProfileSettingWindow");
            if (prefab == null) {
                return;
            }
            var window = prefab.GetComponent<CommonAlertWindow>();
            if (window == null) {
                Destroy(prefab);
                return;
            }
            window.SetButton2Callback(new MyMonoBehaviour.Callback(() => {
                Option.OnProfile(new MyMonoBehaviour.Callback(UpdatedProfile));
            }));
            window.Open();
            SetPopup(prefab);
        }

        /// <summary>
        /// Closes the current event top and opens a new one for the stored shop code. When no event
        /// top is open, a profile change does nothing here.
        /// </summary>
        private void UpdatedProfile() {
            if (m_rankingEventTop == null) {
                return;
            }
            m_rankingEventTop.OnClickCloseButton();
            ShowRankingEventTop(m_shopCode);
        }

        /// <summary>
        /// Runs after the event top's opening animation, so the home behind it is hidden only once
        /// the window fully covers it.
        /// </summary>
        private void OpendRankingEventTop() {
            EnabledHome(false);
            OpenTutorialWindow(TutorialMasterVO.TutorialScene.SHOW_EVNET_TOP);
        }

        /// <summary>
        /// Passes true so ShowSelectLevel uses CloseRankingEventSelectLevel. That handler leaves
        /// the home hidden because the event top is still on screen.
        /// </summary>
        private void OnTouchPlayButton() {
            ShowSelectLevel(m_currentRankingEvent.GetShopCode(), true);
        }

        /// <summary>
        /// Also clears the select-level guard, because OnTouchShop sets it on the event path and
        /// CloseSelectLevel is not reached there.
        /// </summary>
        private void ClosedRankingEventTop() {
            EnabledHome(true);
            m_rankingEventTop = null;
            m_opendSelectLevelWindow = false;
        }

        /// <summary>
        /// The description popup's close handle is null, so closing only dismisses it. Its profile
        /// handle reuses OnProfile.
        /// </summary>
        private void ShowRankingEventRewardDescriptionWindow() {
            var window = RankingEventRewardDescriptionWindow.Build();
            var descriptionWindow = MyMonoBehaviour.GetComponent<RankingEventRewardDescriptionWindow>(window);
            if (descriptionWindow == null) {
                return;
            }
            var listeners = new Dictionary<string, MyMonoBehaviour.Callback>() {
                { RankingEventRewardDescriptionWindow.CLOSE_HANDLE, null },
                { RankingEventRewardDescriptionWindow.PROFILE_HANDLE, new MyMonoBehaviour.Callback(OnProfile) }
            };
            descriptionWindow.SetListeners(listeners);
            descriptionWindow.SetRankingEvent(m_rankingEventProxy.GetRankingEvent());
            SetPopup(window);
        }

        /// <summary>
        /// Builds a ranking request for the event's own code with the event flag set. It then goes
        /// through the same loading path as the normal ranking.
        /// </summary>
        private void ShowEventRanking() {
            RankingParamVO rankingParam = new RankingParamVO();
            rankingParam.SetCode(m_currentRankingEvent.GetCode());
            rankingParam.SetIsEvent(true);
            ShowRanking(rankingParam);
        }

        /// <summary>
        /// True only when the proxy holds a reward object and that object reports content.
        /// </summary>
        private bool HasRankingEventReward() {
            RankingEventRewardVO reward = GetRankingEventProxy().GetRankingEventReward();
            if (reward == null) {
                return false;
            }
            return reward.Exist();
        }

        /// <summary>
        /// One step of the startup popup sequence. When there is no reward or the window can't be
        /// built, the callback runs at once so the sequence moves on. Otherwise the callback is
        /// bound to the window's close handle, and the sequence waits until the player closes it.
        /// </summary>
        private void ShowRankingEventRewardWindow(MyMonoBehaviour.Callback callback) {
            if (!HasRankingEventReward()) {
                MyMonoBehaviour.SafePerform(callback);
                return;
            }
            var window = RankingEventRewardWindow.Build();
            var rankingRewardWindow = MyMonoBehaviour.GetComponent<RankingEventRewardWindow>(window, true);
            if (rankingRewardWindow == null) {
                MyMonoBehaviour.SafePerform(callback);
                return;
            }
            var listeners = new Dictionary<string, MyMonoBehaviour.Callback>() {
                { RankingEventRewardWindow.CLOSE_HANDLE, callback }
            };
            var reward = GetRankingEventProxy().GetRankingEventReward();

            rankingRewardWindow.SetListeners(listeners);
            rankingRewardWindow.SetRankingEventReward(reward);
            SetPopup(window);
        }

        /// <summary>
        /// Follows the same pattern as the reward window, with one more gate: the bonus window
        /// shows only when the reward holds a participation reward. All three skip paths call the
        /// callback at once.
        /// </summary>
        private void ShowRankingEventParticipationBonusWindow(MyMonoBehaviour.Callback callback) {
            if (!HasRankingEventReward()) {
                MyMonoBehaviour.SafePerform(callback);
                return;
            }
            var reward = GetRankingEventProxy().GetRankingEventReward();
            if (!reward.ExistParticipationReward()) {
                MyMonoBehaviour.SafePerform(callback);
                return;
            }
            var window = RankingEventParticipationBonusWindow.Build();
            var rankingRewardWindow = MyMonoBehaviour.GetComponent<RankingEventParticipationBonusWindow>(window, true);
            if (rankingRewardWindow == null) {
                MyMonoBehaviour.SafePerform(callback);
                return;
            }
            var listeners = new Dictionary<string, MyMonoBehaviour.Callback>() {
                { RankingEventParticipationBonusWindow.CLOSE_HANDLE, callback }
            };

            rankingRewardWindow.SetListeners(listeners);
            rankingRewardWindow.SetRankingEventReward(reward);
            SetPopup(window);
        }

        #region Live cycle
        /// <summary>
        /// Start of the scene. The proxies are fetched first, and without the home or gallery proxy
        /// the scene object is destroyed and nothing else runs. Next the background is built and
        /// MdCollabo gets its tutorial hooks and entry callbacks. Then the popup sequence and the
        /// fade-in are started together.
        /// </summary>
        protected override void Initialize() {
            m_homeProxy = HomeProxy.GetInstance;
            m_galleryProxy = GalleryProxy.GetInstance;
            m_userProxy = RootProxy.GetInstance.GetUserProxy();
            m_masterProxy = RootProxy.GetInstance.GetMasterProxy();
            m_rankingEventProxy = RootProxy.GetInstance.GetRankingEventProxy();
            m_mdCollaboProxy = RootProxy.GetInstance.GetMdCollaboProxy();
            m_collaboProxy = RootProxy.GetInstance.GetCollaboProxy();

            if (m_homeProxy == null || m_galleryProxy == null) {
                Destroy(this.gameObject);
                return;
            }
            m_user = m_homeProxy.GetUser();
            m_galleryProxy.LoadAchievements();

            CreateBg();
            // Each MdCollabo hook opens a tutorial scene. Init gets OnTouchMdShop, OnTouchShop and
            // ShowStampIcon, so the collabo component can drive shop entry and the stamp icon.
            var mdCollabo = MdCollabo.getInstance;
            mdCollabo.SetOnStamp(new MyMonoBehaviour.Callback(() => {
                OpenTutorialWindow(TutorialMasterVO.TutorialScene.MD_COLLABO_GET_STAMP);
            }));
            mdCollabo.SetOnAllStageCleared(new MyMonoBehaviour.Callback(() => {
                OpenTutorialWindow(TutorialMasterVO.TutorialScene.MD_COLLABO_ALL_CLEARED);
            }));
            mdCollabo.SetOnLockWindowOpened(new MyMonoBehaviour.Callback(() => {
                OpenTutorialWindow(TutorialMasterVO.TutorialScene.MD_COLLABO_OPEN2);
            }));
            mdCollabo.Init(OnTouchMdShop, OnTouchShop, ShowStampIcon);

            // The bingo window is the first popup in ShowPopupWindows, so the 1 second wait before
            // the fade is used only when a bingo exists. Without a bingo the delay is 0.
            BingoVO bingo = m_userProxy.GetBingo();
            float waitFadeTime = 1.0f;
            if (bingo == null) {
                waitFadeTime = 0.0f;
            }
            // OnFinishPopupWindows is the completion for two actions: the login popup sequence and
            // the delayed fade. The fade's FadeIn builds the header, menu, shop icons and cats,
            // and the home animations that follow read what it built.
            MultipleApiLoad(OnFinishPopupWindows, ShowPopupWindows, (callback) => {
                DelayAndRun(waitFadeTime, new MyMonoBehaviour.Callback(() => {
                    FadeIn(callback);
                }));
            });
            SoundManager.getInstance.PlayBgm(SoundManager.Bgm.Home);
        }

        protected override void OnBackKey() {
            // タイトルからの初回起動時、各ポップアップ終了後フェードインが終わる前に
            // 戻るボタンでアプリを落とされると後々対処するのが面倒になるため操作不能にする
            if (!m_enableBackKey) {
                return;
            }
            // Reached only after startup has finished. It asks whether to quit the application.
            QuitApplicationAlert();
        }

        /// <summary>
        /// Runs the four login popups in this order: first-time bingo, today's login bonus
        /// (followed by any comeback bonus), the ranking event reward, and the participation bonus.
        /// Each step calls its callback at once when it has nothing to show, so the sequence
        /// reaches its completion even with no popups.
        /// </summary>
        private void ShowPopupWindows(MyMonoBehaviour.Callback callback) {
            Action<MyMonoBehaviour.Callback>[] actions = new Action<MyMonoBehaviour.Callback>[] {
                ShowLoginBonusBingo,
                ShowTodayLoginBonus,
                ShowRankingEventRewardWindow,
                ShowRankingEventParticipationBonusWindow
            };
            MultipleApiLoadWithSequence(callback, actions);
        }

        /// <summary>
        /// Links the popup phase to the entrance animations. OnFinishHomeAnimations is the final
        /// step.
        /// </summary>
        private void OnFinishPopupWindows() {
            ShowHomeAnimations(OnFinishHomeAnimations);
        }

        /// <summary>
        /// Entrance sequence, each step finishing before the next starts: prebuild the select-level
        /// windows, make the cats appear one by one, show the new UI cat windows, play the shop
        /// icon animations, slide in the header and menu, and remove the touch mask. The mask is
        /// removed last so the home can't be touched until every animation has ended.
        /// </summary>
        private void ShowHomeAnimations(MyMonoBehaviour.Callback callback) {
            Action<MyMonoBehaviour.Callback>[] actions = new Action<MyMonoBehaviour.Callback>[] {
                CreatePreBuilds,
                AppearCats,
                ShowUICats,
                ShowShopIconAnimation,
                ShowUiAnimation,
                DeleteUIMask
            };
            MultipleApiLoadWithSequence(callback, actions);
        }

        /// <summary>
        /// Last startup phase, with every step chained: the ad offer, then the push token update,
        /// then the home tutorial search and the menu refresh. The sale window opens only when no
        /// tutorial started and the user is online, and only after GemShop.Recover has returned.
        /// </summary>
        private void OnFinishHomeAnimations() {
            DeleteAssetBundles();
            ShowAdMob(() => {
                UpdatePushToken(() => {
                    // ホーム画面のアニメーションと広告を優先するためチュートリアルの表示は最後にする
                    FindHomeTutorial();
                    UpdateMenu();

                    // オンラインだフルセールウィンドウを開く
                    if (!m_isTutorial && m_user.IsOnLine()) {
                        GemShop.Recover(new MyMonoBehaviour.Callback(() => {
                            if (IsOpenSaleWindow()) {
                                OnGemShop();
                            }
                        }));
                    }
                    // Set only here, inside the push token callback, so the back key stays
                    // disabled through every earlier step.
                    m_enableBackKey = true;
                });
            });
        }

        /// <summary>
        /// Refreshes the menu badges: banners, the mail count (0 when no user info is loaded), the
        /// gallery's unreceived count, and the rank-in mark, which is off when there is no ranking
        /// info.
        /// </summary>
        private void UpdateMenu() {
            if (m_menuSource == null) {
                return;
            }
            m_menuSource.ActivationBanner();
            UserInfoVO userInfoVO = m_userProxy.GetUserInfo();
            m_menuSource.ShowMailCounts(userInfoVO != null ? userInfoVO.GetMailCount() : 0);
            m_menuSource.ShowGalleryCounts(m_galleryProxy.GetNotReceivedCount());
            RankingInfoVO rankingInfo = GetRankingProxy().GetRankingInfo();
            if (rankingInfo == null) {
                m_menuSource.ShowRankIn(false);
            }
            else {
                m_menuSource.ShowRankIn(rankingInfo.IsRankIn());
            }
        }

        /// <summary>
        /// Sends the messaging token only when online and the token has changed. On success the
        /// token is saved locally; on failure it is not saved. Both outcomes continue with the
        /// callback.
        /// </summary>
        private void UpdatePushToken(MyMonoBehaviour.Callback callback) {
            if (UnityUtils.IsOnline() && MessagingManager.getInstance.IsTokenUpdated()) {
                m_userProxy.RequestUpdatePushToken(MessagingManager.getInstance.GetToken(), new Definitions.Callback(() => {
                    MessagingManager.getInstance.SaveToken();
                    MyMonoBehaviour.SafePerform(callback);
                }), new Definitions.Callback(() => {
                    MyMonoBehaviour.SafePerform(callback);
                }));
            }
            else {
                MyMonoBehaviour.SafePerform(callback);
            }
        }

        /// <summary>
        /// Offers an ad based on the advertisement master. With no master, it continues. For the
        /// reward type with a video loaded, a YES/NO prompt asks to watch: YES plays it and NO
        /// continues. With no video loaded, one is requested and startup goes on without waiting.
        /// For other types, a loaded interstitial is shown, or one is requested and startup
        /// continues.
        /// </summary>
        private void ShowAdMob(MyMonoBehaviour.Callback callback) {
            AdvertisementMasterVO vo = m_homeProxy.GetAdvertisementMaster();
            if (vo == null) {
                MyMonoBehaviour.SafePerform(callback);
                return;
            }

            // Shared close handler for both ad kinds. A rewarded close goes through the server
            // reward; any other close continues.
            AdMobManager.Callback onClosedAdMob = (rewarded) => {
                if (rewarded) {
                    RewardAdMob(callback);
                }
                else {
                    MyMonoBehaviour.SafePerform(callback);
                }
            };

            if (vo.IsAdTypeReward()) {
                if (AdMobManager.getInstance.IsRewardBasedVideoLoaded()) {
                    string title = Core.Utils.GetLocalizationString("ERROR_29_KOKOKUSHICHONOSASOI");
                    string message = Core.Utils.GetLocalizationString("ERROR_30_DOGAOMITEHOSHUOGETTOSHIYO");
                    MyMonoBehaviour.Callback okCallback = () => {
                        AdMobManager.getInstance.ShowRewardBasedVideo(onClosedAdMob);
                    };
                    AlertBox.Create(AlertBox.ALERTBOX_TYPE.YES_NO, title, message, okCallback, callback);
                }
                else {
                    AdMobManager.getInstance.RequestRewardBasedVideo();
                    MyMonoBehaviour.SafePerform(callback);
                }
            }
            else if (AdMobManager.getInstance.IsInterstitialLoaded()) {
                AdMobManager.getInstance.ShowInterstitial(onClosedAdMob);
            }
            else {
                AdMobManager.getInstance.RequestInterstitial();
                MyMonoBehaviour.SafePerform(callback);
            }
        }

        /// <summary>
        /// Asks the server for the ad reward while the loading overlay is up. A positive gem count
        /// shows the reward window and adds the gems to the local user. Zero or less continues with
        /// no window. The window opens before the gems are added, and the callback runs from its OK
        /// button.
        /// </summary>
        private void RewardAdMob(MyMonoBehaviour.Callback callback) {
            NowLoading.Open();
            m_homeProxy.RespondedAdvertisement((freeGem) => {
                NowLoading.Close();
                if (freeGem > 0) {
                    ShowAdMobReward(freeGem, callback);
                    m_userProxy.AddGemNum(freeGem);
                }
                else {
                    MyMonoBehaviour.SafePerform(callback);
                }
            });
        }

        /// <summary>
        /// Each failure path still calls the callback so startup isn't left waiting. A built prefab
        /// without the component is destroyed first.
        /// </summary>
        private void ShowAdMobReward(int freeGem, MyMonoBehaviour.Callback callback) {
            GameObject prefab = AdRewardWindow.Build();
            if (prefab == null) {
                MyMonoBehaviour.SafePerform(callback);
                return;
            }
            AdRewardWindow window = MyMonoBehaviour.GetComponent<AdRewardWindow>(prefab);
            if (window == null) {
                Destroy(prefab);
                MyMonoBehaviour.SafePerform(callback);
                return;
            }
            var listeners = new Dictionary<string, MyMonoBehaviour.Callback>() {
                { AdRewardWindow.OK_HANDLE, () => {
                    MyMonoBehaviour.SafePerform(callback);
                } }
            };

            window.SetListeners(listeners);
            window.SetReward(freeGem);
            SetPopup(prefab);
        }

        /// <summary>
        /// True when user info exists and holds at least one mail. With no user info it is false.
        /// </summary>
        private bool HasMail() {
            UserInfoVO userInfoVO = m_userProxy.GetUserInfo();
            if (userInfoVO == null) {
                return false;
            }
            return userInfoVO.GetMailCount() > 0;
        }

        /// <summary>
        /// True when the medal list exists and is not empty.
        /// </summary>
        private bool HasMedal() {
            List<MedalVO> datas = m_userProxy.GetMedals();
            if (datas == null) {
                return false;
            }
            return datas.Count > 0;
        }

        /// <summary>
        /// Opens at most one home tutorial, chosen by priority. The result of OpenTutorialWindow is
        /// kept in ret, and each later check runs only while ret is still false, so the first scene
        /// that actually opens wins. The order is: home intro, sushi cat, pending profit, upgraded
        /// shop icon, openable stage, rank-in, active offer, running event, finished event reward,
        /// medal, collabo, beacon collabo, bingo retry, present box. Several completions call
        /// FindHomeTutorial again, so the next pending scene follows the current one.
        /// </summary>
        private void FindHomeTutorial() {
            // When the home intro completes, it opens the select-level window for shop code 2.
            bool ret = OpenTutorialWindow(TutorialMasterVO.TutorialScene.HOME, () => {
                ShowSelectLevel(2);
            });

            List<TrophyVO> rewards = m_homeProxy.GetTrophys();
            RankingInfoVO rankingInfo = GetRankingProxy().GetRankingInfo();

            if (!ret && HaveSushiCat() == true) {
                ret = OpenTutorialWindow(TutorialMasterVO.TutorialScene.GET_CAT_INTO_HOME, OnGallery);
            }
            if (!ret && m_homeProxy.ExistProfit()) {
                ret = OpenTutorialWindow(TutorialMasterVO.TutorialScene.EXIST_PROFIT, OnProfitAccept);
            }
            if (!ret) {
                // Counts only shop-icon trophies above level 1.
                if (rewards.Exists((a) => { return a.IsShopIcon() && a.GetLevel() > 1; })) {
                    ret = OpenTutorialWindow(TutorialMasterVO.TutorialScene.GET_STAGE_ICON_INTO_HOME, FindHomeTutorial);
                }
            }
            if (!ret) {
                // Looks for a stage that is still closed but can now be opened.
                if (m_userProxy.GetShopProgresses().Exists((a) => { return a.IsOpen() == false && a.CanOpen(); })) {
                    ret = OpenTutorialWindow(TutorialMasterVO.TutorialScene.CAN_OPEN_NEW_STAGE, FindHomeTutorial);
                }
            }
            if (!ret && rankingInfo != null && rankingInfo.IsRankIn()) {
                ret = OpenTutorialWindow(TutorialMasterVO.TutorialScene.ACTIBATED_RANKING, ShowRanking);
            }
            var campaign = GemShopProxy.getInstance.GetCampaign();
            if (!ret && campaign != null && campaign.IsCampaign()) {
                ret = OpenTutorialWindow(TutorialMasterVO.TutorialScene.ACTIBATED_OFFER, OnGemShop);
            }
            if (!ret && m_rankingEventProxy.ExistOpening()) {
                ret = OpenTutorialWindow(TutorialMasterVO.TutorialScene.OPENED_EVENT, () => {
                    var eventMaster = m_rankingEventProxy.GetRankingEvent();
                    int shopCode = eventMaster.GetShopCode();
                    OnTouchShop(shopCode);
                });
            }
            if (!ret && HasRankingEventReward()) {
                ret = OpenTutorialWindow(TutorialMasterVO.TutorialScene.FINISHED_EVENT, () => {
                    ShowRanking();
                });
            }
            if (!ret && HasMedal() == true) {
                ret = OpenTutorialWindow(TutorialMasterVO.TutorialScene.EXIST_MEDAL, OnGallery);
            }
            if (!ret && m_collaboProxy.ExistCollabo) {
                ret = OpenTutorialWindow(TutorialMasterVO.TutorialScene.COLLABO_OPEN, FindHomeTutorial);
            }
            if (!ret && m_mdCollaboProxy.ExistMdCollabo() && BeaconManager.IsEnabledDevice()) {
                ret = OpenTutorialWindow(TutorialMasterVO.TutorialScene.MD_COLLABO_OPEN, () => {
                    MdCollabo.getInstance.ShowShopLockWindow();
                });
            }
            BingoVO bingo = m_userProxy.GetBingo();
            // Offered only when the user's coins exceed the bingo retry price; equal coins do not
            // count. For example, 500 coins against a price of 500 skips it, and 501 shows it.
            if (bingo != null && !ret && m_user.GetCoin() > bingo.GetPriceCoin()) {
                ret = OpenTutorialWindow(TutorialMasterVO.TutorialScene.CAN_RETRY_BINGO, FindHomeTutorial);
            }
            if (!ret && HasMail()) {
                ret = OpenTutorialWindow(TutorialMasterVO.TutorialScene.ACTIBATED_PRESENT_BOX, OnMailbox);
            }
            // IsOpenSaleWindow and OnFinishHomeAnimations read this to keep the sale window from
            // covering a tutorial.
            m_isTutorial = ret;
        }

        private void DisableTouch() {
            EnableTouch(false);
        }

        private void EnableTouch() {
            EnableTouch(true);
        }
        #endregion

        private void OnDestroy() {
        }

        #region Create Instances
        /// <summary>
        /// Decoration cats built in CreateDecorations. AppearCats animates them one by one.
        /// </summary>
        private List<Cat> m_cats = new List<Cat>();
        /// <summary>
        /// New header and menu cats collected in CreateDecorations. ShowUICats shows them one
        /// window at a time.
        /// </summary>
        private List<CatVO> m_getUiCat = new List<CatVO>();

        /// <summary>
        /// Builds the shared header under m_headerParent at the local origin and wires its menu and
        /// gem shop buttons. No null checks are made, so the prefab and its HomeHeader component
        /// must exist. EnabledHome treats a null m_header as the home not being built yet.
        /// </summary>
        private void CreateHeader() {
            m_header = AssetBundlesStorehouse.GetInstance.GetGameObject("Prefab/Common/Header/CommonHeader");
            m_header.transform.SetParent(m_headerParent);
            m_header.transform.localPosition = Vector3.zero;
            m_headerSource = m_header.GetComponent<HomeHeader>();

            m_headerSource.SetUser(m_homeProxy.GetUser());
            var campaignVO = GemShopProxy.getInstance.GetCampaign();
            m_headerSource.SetCampaign(campaignVO);
            m_headerSource.SetOnMenu(new MyMonoBehaviour.Callback(OnMenu));
            m_headerSource.SetOnGemShop(new MyMonoBehaviour.Callback(OnGemShop));
            m_headerSource.SetIsCatUI(m_userProxy.HaveHeaderCat());
        }

        /// <summary>
        /// Plays the loading screen's opening animation and disposes of it. It then builds the home
        /// through the CreateHomeIcons coroutine, which calls the callback at the end. The callback
        /// is reached only on this path, so a current Loading source is required.
        /// </summary>
        private void FadeIn(MyMonoBehaviour.Callback callback) {
            Loading loading = Loading.GetCurrentSource();
            if (loading == null) {
                return;
            }
            loading.OpenAnimation(new MyMonoBehaviour.Callback(() => {
                loading.Dispose();
                StartCoroutine(CreateHomeIcons(callback));
            }));
        }

        /// <summary>
        /// Last entrance step: hides the touch-blocking mask and continues.
        /// </summary>
        private void DeleteUIMask(MyMonoBehaviour.Callback callback) {
            SetActive(m_uiMask, false);
            MyMonoBehaviour.SafePerform(callback);
        }

        private void CreatePreBuilds(MyMonoBehaviour.Callback callback) {
            StartCoroutine(CreatePreBuildsWithCoroutine(callback));
        }

        /// <summary>
        /// Prebuilds the select-level windows before the player can tap a shop; the collabo window
        /// is prebuilt only while a collabo runs. The final yield waits one frame before
        /// continuing.
        /// </summary>
        private IEnumerator CreatePreBuildsWithCoroutine(MyMonoBehaviour.Callback callback) {
            if (m_collaboProxy.ExistCollabo) {
                CollaboSelectLevel.PreBuild();
                yield return new WaitForSeconds(0.3f); // layoutGroupのawakeが遅いので、待つ
            }
            SelectLevelWindow.PreBuild();
            yield return null;
            MyMonoBehaviour.SafePerform(callback);
        }

        /// <summary>
        /// Builds the home over three frames. The first frame builds the header and menu and then
        /// sets their start positions through InitUiPos. The next frame builds the shop icons and
        /// decorations, and one more frame passes before the callback. InitUiPos must follow
        /// CreateHeader and CreateMenuIcons because it works on the sources those two set.
        /// </summary>
        private IEnumerator CreateHomeIcons(MyMonoBehaviour.Callback callback) {
            CreateHeader();
            CreateMenuIcons();
            InitUiPos();
            yield return null;
            CreateShopIcons();
            CreateDecorations();
            yield return null;
            MyMonoBehaviour.SafePerform(callback);
        }

        /// <summary>
        /// Stops every child particle system, or restarts them when passed false. CloseSelectLevel
        /// passes false to resume effects on returning home.
        /// </summary>
        private void AnimationStop(bool stop = true) {
            ParticleSystem[] particleObjects = GetComponentsInChildren<ParticleSystem>();
            foreach (ParticleSystem data in particleObjects) {
                if (stop) {
                    data.Stop();
                }
                else {
                    data.Play();
                }
            }
        }

        /// <summary>
        /// Callback for GemShop.Start. It hides the sale icon when the campaign ends, if the header
        /// exists.
        /// </summary>
        private void OnCampaignFinished() {
            if (m_headerSource == null) {
                return;
            }
            m_headerSource.HideSaleIcon();
        }

        // メニューを開く
        private void OnMenu() {
            Option.ShowOption();
            Option.SetUpdatedLanguage(new MyMonoBehaviour.Callback(UpdatedLanguage));
        }

        /// <summary>
        /// Opens level selection for a shop. Only one window can exist, so a non-null
        /// m_selectLevelWindow stops the call. The selected shop code is stored in the home proxy
        /// first, because OnSelectedLevel, ShowRankingWindow, GotoShop and OnUpgrade read it back.
        /// isRankingEvent chooses the close handler and the sorting order.
        /// </summary>
        public void ShowSelectLevel(int shopCode, bool isRankingEvent = false) {
            if (m_selectLevelWindow != null) {
                return;
            }
            m_homeProxy.SetSelectedShopCode(shopCode);
            m_homeProxy.ConfirmLevel(shopCode);
            // The close and home buttons share one handler. Normally CloseSelectLevel restores the
            // home; for an event, the event top stays and only the references are cleared.
            MyMonoBehaviour.Callback close = new MyMonoBehaviour.Callback(CloseSelectLevel);
            if (isRankingEvent) {
                close = new MyMonoBehaviour.Callback(CloseRankingEventSelectLevel);
            }
            var listeners = new Dictionary<string, MyMonoBehaviour.Callback>() {
                { SelectLevelWindow.CLOSE_HANDLE, close },
                { SelectLevelWindow.HOME_HANDLE, close },
                { SelectLevelWindow.UPGRADE_HANDLE, new MyMonoBehaviour.Callback(OnUpgrade) },
                { SelectLevelWindow.RANKING_HANDLE, new MyMonoBehaviour.Callback(OnTouchEventRanking) },
                { SelectLevelWindow.FINISHED_START_ANIMATION, new MyMonoBehaviour.Callback(() => {
                    // After the opening animation the home is hidden. If the SELECT_LEVEL tutorial
                    // is shown, its completion picks level 1 as non-extra and nothing else runs.
                    // Otherwise the extra stage window appears only when the shop master exists
                    // and its extra stage has been earned.
                    EnabledHome(false);
                    bool ret = OpenTutorialWindow(TutorialMasterVO.TutorialScene.SELECT_LEVEL, () => {
                        OnSelectedLevel(1, false);
                    });
                    if (ret) {
                        return;
                    }
                    ShopMasterVO shopMaster = m_homeProxy.GetShopMaster(shopCode);
                    if (shopMaster == null) {
                        return;
                    }
                    if (!IsGotExtra(shopMaster)) {
                        return;
                    }
                    ShowExtraStageWindowWithTutorial(isRankingEvent, shopMaster);
                }) },
            };

            GameObject go = SelectLevelWindow.Build();
            if (go == null) {
                return;
            }
            m_selectLevelWindow = MyMonoBehaviour.GetComponent<SelectLevelWindow>(go, false);
            if (m_selectLevelWindow == null) {
                return;
            }
            // If the window already reports an open request, nothing more is configured or
            // registered.
            if (m_selectLevelWindow.IsOpenRequested()) {
                return;
            }
            // Resets the flag that ShowUICat sets to true when a new cat window opens.
            GamePrefs.SetBool("TrophyVO.USER_GET_TOROPHY_OR_CAT", false);
            ShopProgressVO progress = m_homeProxy.GetShopProgressVO(shopCode);

            m_selectLevelWindow.SetShopProgressVO(progress);
            m_selectLevelWindow.SetListeners(listeners);
            m_selectLevelWindow.SetOnSelected(OnSelectedLevel);
            m_selectLevelWindow.SetFoodUpgradeMasters(m_masterProxy.GetFoodUpgradeMastersWithoutBonus(shopCode));
            m_selectLevelWindow.SetShopLevelProgresses(m_homeProxy.GetShopLevelProgresses(shopCode));
            // Shows the reward closest to the shop's highest cleared level. progress is used here
            // without a null check.
            m_selectLevelWindow.SetShopLevelReward(m_masterProxy.GetShopLevelRewardClosestToClearedLevel(shopCode, progress.GetHighestCleardLevel()));
            m_selectLevelWindow.SetCatMasters(m_masterProxy.GetCatMasters());
            m_selectLevelWindow.SetTotalStarNum(m_userProxy.GetTotalStarNum());
            m_selectLevelWindow.SetFriends(m_homeProxy.GetFriends());
            m_selectLevelWindow.Open(true, isRankingEvent);
            SetPopup(go);
            // Only the event path raises the sorting order to 2. On that path the event top is
            // still open.
            if (isRankingEvent) {
                ChangeOrderInLayer(go, 2);
            }
        }

        /// <summary>
        /// Shows the new food popup for a foodstuff. It returns quietly for a null master and
        /// destroys a prefab that lacks the component. Its OK handle is null, so OK only closes it.
        /// </summary>
        private void ShowAddFoodWindow(FoodstuffMasterVO foodstuffMaster) {
            if (foodstuffMaster == null) {
                return;
            }
            GameObject prefab = AddFoodWindow.Build();
            AddFoodWindow source = MyMonoBehaviour.GetComponent<AddFoodWindow>(prefab, false);
            if (source == null) {
                if (prefab != null) {
                    Destroy(prefab);
                }
                return;
            }
            var listeners = new Dictionary<string, MyMonoBehaviour.Callback>() {
                { AddFoodWindow.OK_HANDLE, null },
            };

            source.SetListeners(listeners);
            source.SetFoodstuffMaster(foodstuffMaster);
            SetPopup(prefab);
        }

        /// <summary>
        /// Event version of the close handler. It clears the guard and the window reference but
        /// leaves the home hidden and the particles stopped, because the event top still covers the
        /// home.
        /// </summary>
        private void CloseRankingEventSelectLevel() {
            m_opendSelectLevelWindow = false;
            m_selectLevelWindow = null;
        }

        /// <summary>
        /// Normal close: clears the state, restarts the particles and shows the home again.
        /// </summary>
        private void CloseSelectLevel() {
            m_opendSelectLevelWindow = false;
            m_selectLevelWindow = null;
            AnimationStop(false);
            EnabledHome(true);
        }

        /// <summary>
        /// Stores the chosen level and extra flag for GotoShop, then shows the friend ranking
        /// before the stage.
        /// </summary>
        private void OnSelectedLevel(int level, bool isExtra) {
            m_homeProxy.SetSelectedShopLevel(level);
            m_homeProxy.SetIsExtra(isExtra);
            m_homeProxy.GetSelectedShopLevel();
            ShowRankingWindow();
        }

        /// <summary>
        /// Shows the pre-stage ranking for the selected shop and level. If an event runs on this
        /// shop, the ranking is requested under the event's code with the event flag set; otherwise
        /// under the shop code with the flag off. For example, shop 3 with an event coded 101 gives
        /// the param (101, level, extra, true); with no event it gives (3, level, extra, false).
        /// The shop master is always looked up by the shop code.
        /// </summary>
        private void ShowRankingWindow() {
            int shopCode = m_homeProxy.GetSelectedShopCode();
            bool isEvent = GetRankingEventProxy().ExistOpening(shopCode);
            int level = m_homeProxy.GetSelectedShopLevel();
            bool isExtra = m_homeProxy.IsExtra();
            ShowFriendRankingWindow((window, listeners) => {
                // Home closes every window that led here: the select-level window and, if open,
                // the event top.
                listeners[RankingWindow.HOME_HANDLE] = () => {
                    if (m_selectLevelWindow != null) {
                        m_selectLevelWindow.OnCloseButton();
                    }
                    if (m_rankingEventTop != null) {
                        m_rankingEventTop.OnClickCloseButton();
                    }
                };
                listeners[RankingWindow.PLAY_HANDLE] = () => {
                    GotoShop();
                };
                // Changing the Facebook login rebuilds this ranking window so it shows the new
                // link state.
                listeners[RankingWindow.CHANGE_FACEBOOK_LOGIN_HANDLE] = () => {
                    ShowRankingWindow();
                };
                // After the opening animation, two tutorials can chain; finishing the second
                // starts the stage.
                listeners[RankingWindow.FINISHED_START_ANIMATION] = () => {
                    OpenTutorialWindow(TutorialMasterVO.TutorialScene.BEFORE_STAGE, () => {
                        OpenTutorialWindow(TutorialMasterVO.TutorialScene.STAGE_START, () => {
                            GotoShop();
                        });
                    });
                };
                int code = shopCode;
                RankingEventVO rankingEvent = null;
                if (GetRankingEventProxy().ExistOpening(code)) {
                    rankingEvent = GetRankingEventProxy().GetRankingEvent();
                    if (isEvent) {
                        code = rankingEvent.GetCode();
                    }
                }
                else {
                    isEvent = false;
                }
                ShopLevelRankingParamVO rankingParam = new ShopLevelRankingParamVO(code, level, isExtra, isEvent);
                window.SetRankingEvent(rankingEvent);
                window.SetShopMaster(m_masterProxy.GetShopMaster(shopCode));
                window.SetShopLevelRankingParam(rankingParam);
                window.SetIsFacebookLogin(m_userProxy.IsLinkedFacebook());
                SetUpdateRankingCallback(window);
            }, false);
        }

        /// <summary>
        /// Shows the stage tips loading screen. When its closing animation ends, it writes the
        /// level, shop code and extra (endless) mode into CookingProxy and then loads the stage
        /// scene. If no Loading source exists after ShowLoading, nothing more happens.
        /// </summary>
        public void GotoShop() {
            ShowLoading(true, GetStageTipsScene());
            Loading loading = Loading.GetCurrentSource();
            if (loading != null) {
                loading.CloseAnimation(new MyMonoBehaviour.Callback(() => {
                    CookingProxy proxy = CookingProxy.GetInstance;
                    proxy.SetLevel(m_homeProxy.GetSelectedShopLevel());
                    proxy.SetShopCode(m_homeProxy.GetSelectedShopCode());
                    proxy.SetEndlessMode(m_homeProxy.IsExtra());
                    LoadScene(SCENE_NAME_RELOAD_STAGE, LoadLevelOnComplete);
                }));
            }
        }

        /// <summary>
        /// Receives the scene load operation and activates it at once through ShowNextScene.
        /// </summary>
        private void LoadLevelOnComplete(AsyncOperation async) {
            m_nextSceneAsync = async;
            ShowNextScene();
        }

        private void FadeComplete(bool isFadeIn) {
            ShowNextScene();
        }

        /// <summary>
        /// Allows activation once and clears the field. Later calls, from FadeComplete or a
        /// repeated load, do nothing until a new operation is stored.
        /// </summary>
        private void ShowNextScene() {
            if (m_nextSceneAsync != null) {
                m_nextSceneAsync.allowSceneActivation = true;
                m_nextSceneAsync = null;
            }
        }

        /// <summary>
        /// Handles a shop icon tap. Missing progress is ignored. A locked shop shows an error when
        /// offline, and the unlock window otherwise. The beacon collabo shop opens its lock window
        /// instead. For an open shop, friend progress is loaded first, then the select-level window
        /// opens, or the event top when an event is running on that shop.
        /// </summary>
        private void OnTouchShop(int shopCode) {
            ShopProgressVO progress = m_homeProxy.GetShopProgressVO(shopCode);
            if (progress == null) {
                return;
            }
            if (!progress.IsOpen()) {
                if (!UnityUtils.IsOnline()) {
                    ShowCommonErrorWindow();
                    return;
                }
                ShowShopLock(shopCode, progress);
                return;
            }
            if (m_mdCollaboProxy.ExistMdCollabo() && m_mdCollaboProxy.GetMdCollabo().GetShopCode() == shopCode) {
                MdCollabo.getInstance.ShowShopLockWindow();
                return;
            }
            if (m_opendSelectLevelWindow) {
                return;
            }
            // Set before the request so taps during loading are ignored. Whichever window opens
            // clears it on close.
            m_opendSelectLevelWindow = true;
            ShowNowLoading(true);
            m_homeProxy.LoadFriendProgresses(shopCode, new MyMonoBehaviour.Callback(() => {
                ShowNowLoading(false);
                if (!m_rankingEventProxy.ExistOpening(shopCode)) {
                    ShowSelectLevel(shopCode);
                    return;
                }
                ShowRankingEventTop(shopCode);
            }));
        }

        /// <summary>
        /// Handles a collabo icon tap. When offline, a retry prompt either calls this method again
        /// or returns to the title. When online, the collabo rewards are checked first. Success
        /// opens the collabo level window with the returned rewards, an unavailable collabo returns
        /// to the title, and any other error offers a retry.
        /// </summary>
        private void OnCollaboIconTached() {
            if (!m_collaboProxy.ExistCollabo) {
                return;
            }
            if (!UnityUtils.IsOnline()) {
                PopupRetry(new MyMonoBehaviour.Callback(OnCollaboIconTached), new MyMonoBehaviour.Callback(BackTitle));
                return;
            }
            ShowNowLoading(true);
            RootProxy.GetInstance.GetCollaboProxy().RequestCheckReward((rewards) => {
                ShowNowLoading(false);
                ShowCollaboSelectLevelWindow(m_collaboProxy.ShopCode, rewards);
            }, (code) => {
                ShowNowLoading(false);
                if (code == ErrorCode.Collabo_CollaboUnavailable) {
                    AlertBox.Create(AlertBox.ALERTBOX_TYPE.NO, GameUtils.GetCommonErrorTitle(),
                        "ERROR_9_KONOIBENTOHASUDENISHURYOSHITEIMASU", new MyMonoBehaviour.Callback(BackTitle));
                    return;
                }
                PopupRetry(new MyMonoBehaviour.Callback(OnCollaboIconTached), new MyMonoBehaviour.Callback(BackTitle));
            });
        }

        private void OnShipIconTached() {
        }

        /// <summary>
        /// False when no event is open; otherwise the running event decides whether this shop is
        /// discounted.
        /// </summary>
        private bool IsDiscountShop(ShopProgressVO progress) {
            if (!m_rankingEventProxy.ExistOpening()) {
                return false;
            }
            RankingEventVO rankingEvent = m_rankingEventProxy.GetRankingEvent();
            return rankingEvent.IsDiscountShop(progress);
        }

        /// <summary>
        /// Unlock window for a locked shop. The unlock button goes through OnUnlockShop. After the
        /// opening animation a tutorial appears, using the discounted-event version when the event
        /// marks this shop. The window gets the event only when the event belongs to this shop.
        /// </summary>
        private void ShowShopLock(int shopCode, ShopProgressVO progress) {
            GameObject prefab = ShopLock.Build();
            if (prefab == null) {
                return;
            }
            ShopLock shopLock = MyMonoBehaviour.GetComponent<ShopLock>(prefab, false);
            if (shopLock == null) {
                Destroy(prefab);
                return;
            }
            var listeners = new Dictionary<string, MyMonoBehaviour.Callback>() {
                { ShopLock.UNLOCK_HANDLE, new MyMonoBehaviour.Callback(() => {
                    OnUnlockShop(shopCode);
                }) },
                { ShopLock.FINISHED_OPEN_ANIMATION, new MyMonoBehaviour.Callback(() => {
                    if (IsDiscountShop(progress)) {
                        OpenTutorialWindow(TutorialMasterVO.TutorialScene.UNRELEASED_EVENT_STAGE);
                        return;
                    }
                    OpenTutorialWindow(TutorialMasterVO.TutorialScene.SHOW_UNLOCK_WINDOW);
                }) },
            };

            shopLock.SetListeners(listeners);
            RankingEventVO rankingEvent = GetRankingEventProxy().GetRankingEvent();
            if (rankingEvent == null || rankingEvent.GetShopCode() != shopCode) {
                shopLock.SetParams(progress, null);
            }
            else {
                shopLock.SetParams(progress, rankingEvent);
            }
            SetPopup(prefab);
        }

        /// <summary>
        /// Unlock request. When offline it shows the offline window, and a missing shop master
        /// stops it. Otherwise the request runs under the loading overlay, with OnErrorUnlockedShop
        /// handling failures.
        /// </summary>
        private void OnUnlockShop(int shopCode) {
            if (!m_user.IsOnLine()) {
                ShowOfflineModeWindow();
                return;
            }
            ShopMasterVO shopMaster = m_homeProxy.GetShopMaster(shopCode);
            if (shopMaster == null) {
                return;
            }
            ShowNowLoading(true);
            m_userProxy.RequestUnlockShop(shopCode, new Definitions.Callback(() => {
                OnUnlockedShop(shopCode);
            }), OnErrorUnlockedShop);
        }

        /// <summary>
        /// After unlocking, it removes the first ShopLock found under the scene. It refreshes the
        /// gallery badge when the achievement count returns and then announces the new shop icon.
        /// </summary>
        private void OnUnlockedShop(int shopCode) {
            ShowNowLoading(false);
            ShopLock shopLock = GetComponentInChildren<ShopLock>();
            if (shopLock != null) {
                shopLock.Destroy();
            }
            m_galleryProxy.RequestAchievementCount(new MyMonoBehaviour.Callback(() => {
                m_menuSource.ShowGalleryCounts(m_galleryProxy.GetNotReceivedCount());
            }));
            ShowAddShopIconWindow(m_homeProxy.GetShopIconMaster(shopCode));
        }

        /// <summary>
        /// The coin and gem shortage prompts send the player here, and it ends in OnGemShop.
        /// </summary>
        private void OnShop() {
            OnDiscount();
        }

        /// <summary>
        /// New shop icon popup, where OK swaps the shop's icon on the home. If the user proxy says
        /// this shop's clear level triggers a review request, the review window opens right after
        /// it.
        /// </summary>
        private void ShowAddShopIconWindow(ShopIconMasterVO shopIconMaster) {
            if (shopIconMaster == null) {
                return;
            }
            GameObject prefab = AddShopIconWindow.Build();
            AddShopIconWindow window = MyMonoBehaviour.GetComponent<AddShopIconWindow>(prefab, false);
            if (window == null) {
                Destroy(prefab);
                return;
            }
            var listeners = new Dictionary<string, MyMonoBehaviour.Callback>() {
                { AddShopIconWindow.OK_HANDLE, new MyMonoBehaviour.Callback(() => {
                    CangeShopIcon(shopIconMaster.GetShopCode());
                }) },
            };

            window.SetListeners(listeners);
            window.SetShopIconMaster(shopIconMaster);
            SetPopup(prefab);
            UserProxy proxy = RootProxy.GetInstance.GetUserProxy();
            if (proxy.IsReviewShopClearLevel(shopIconMaster.GetShopCode())) {
                ShowReviewWindow(proxy.GetReviewMaster(shopIconMaster.GetShopCode()));
            }
        }

        private void CangeShopIcon(int shopCode) {
            ShopIcon shopIcon = GetShopIcon(shopCode);
            if (shopIcon == null) {
                return;
            }
            shopIcon.ChangeIcon();
        }

        /// <summary>
        /// Unlock failures. Coin and gem shortages offer the shop. An ended event returns to the
        /// title. An existing-event conflict returns to the title only if the player agrees. Any
        /// other code shows a plain OK alert.
        /// </summary>
        private void OnErrorUnlockedShop(ErrorCode code) {
            ShowNowLoading(false);
            switch (code) {
                case ErrorCode.User_NotEnoughCoinError:
                    ShowCoinErrorWindow(OnShop);
                    break;
                case ErrorCode.User_NotEnoughGemError:
                    ShowGemErrorWindow(OnShop);
                    break;
                case ErrorCode.Event_EventUnavailable:
                    AlertBox.Create(AlertBox.ALERTBOX_TYPE.NO, GameUtils.GetCommonErrorTitle(),
                        "ERROR_9_KONOIBENTOHASUDENISHURYOSHITEIMASU", new MyMonoBehaviour.Callback(BackTitle));
                    break;
                case ErrorCode.Event_ExistAvailableEvent:
                    AlertBox.Create(AlertBox.ALERTBOX_TYPE.YES_NO, GameUtils.GetCommonErrorTitle(),
                        "ERROR_33_GENZAIOFURAIMMODODEDOSASHITEIRUTAMEKONOKINOUORIYOSURUKOTOGADEKIMASENTAITORUNIMODORIMASUKA",
                        new MyMonoBehaviour.Callback(BackTitle), null);
                    break;
                default:
                    AlertBox.Create(AlertBox.ALERTBOX_TYPE.OK);
                    break;
            }
        }

        /// <summary>
        /// Linear search of the child icons. It returns the first icon with that shop code, or null
        /// when none matches.
        /// </summary>
        private ShopIcon GetShopIcon(int shopCode) {
            ShopIcon[] shopIcons = GetComponentsInChildren<ShopIcon>();
            foreach (ShopIcon shopIcon in shopIcons) {
                if (shopIcon.GetShopCode() == shopCode) {
                    return shopIcon;
                }
            }
            return null;
        }

        /// <summary>
        /// Places the background at the parent's local origin and ignores a failed load.
        /// </summary>
        private void CreateBg() {
            GameObject gameObj = AssetBundlesStorehouse.GetInstance.GetGameObject("Prefab/Home/HomeBg", m_bgParent);
            if (gameObj != null) {
                gameObj.transform.localPosition = Vector3.zero;
            }
        }

        /// <summary>
        /// Builds the home cats from the proxy's dictionary of cat lists. New UI cats are queued
        /// for ShowUICats. Each list is then sorted by level, highest first, and only its top entry
        /// is used: a non-UI cat gets a Cat prefab, while a top UI cat gets none. For example,
        /// levels 1, 3 and 2 sort to 3, 2, 1, and the level-3 cat is shown. The cat sound loop
        /// starts only when at least one decoration cat exists.
        /// </summary>
        private void CreateDecorations() {
            Dictionary<int, List<CatVO>> cats = m_homeProxy.GetCats();
            if (cats == null) {
                return;
            }
            foreach (KeyValuePair<int, List<CatVO>> param in cats) {
                foreach (CatVO item in param.Value) {
                    if (item.IsUICat() && item.IsNew()) {
                        // 今のところ一匹分しかデータを持たないヘッダーとメニューの猫
                        m_getUiCat.Add(item);
                    }
                }
            }

            foreach (int id in cats.Keys) {
                cats[id].Sort((a, b) => { return b.GetLevel() - a.GetLevel(); });
                CatVO data = cats[id][0];
                if (!data.IsUICat()) {
                    GameObject gameObj = CreatePrefab("Prefab/Home/Cat");
                    Cat decoration = MyMonoBehaviour.GetComponent<Cat>(gameObj);
                    decoration.SetCat(data);
                    m_cats.Add(decoration);
                }
            }
            if (m_cats.Count > 0) {
                StartCoroutine(PlayCatSe());
            }
        }

        /// <summary>
        /// Plays a random cat sound for as long as Unity keeps this coroutine running. Each round
        /// waits a whole number of seconds from 30 to 59, since Next excludes its upper bound. It
        /// then picks an index and plays that sound on this object.
        /// </summary>
        private IEnumerator PlayCatSe() {
            while (true) {
                var rand = new System.Random();
                int delay = rand.Next(30, 60);
                yield return new WaitForSeconds(delay);
                rand = new System.Random();
                int index = rand.Next(0, 7);
                if (CATS_SE.Length >= index) {
                    SoundManager.getInstance.PlaySe(CATS_SE[index], this.gameObject, false);
                }
            }
        }

        /// <summary>
        /// Cats appear strictly one after another. Each Appear call gets the callback that starts
        /// the next cat.
        /// </summary>
        private void AppearCats(MyMonoBehaviour.Callback callback) {
            MultipleCallWithSequence(callback, AppearCat, m_cats.ToArray());
        }

        private void AppearCat(MyMonoBehaviour.Callback callback, Cat cat) {
            if (cat == null) {
                MyMonoBehaviour.SafePerform(callback);
                return;
            }
            cat.Appear(callback);
        }

        /// <summary>
        /// New UI cats are announced one window at a time. The sequence moves on when the player
        /// presses OK.
        /// </summary>
        private void ShowUICats(MyMonoBehaviour.Callback callback) {
            MultipleCallWithSequence(callback, ShowUICat, m_getUiCat.ToArray());
        }

        /// <summary>
        /// Sets the trophy-or-cat flag that ShowSelectLevel later resets. The window is opened with
        /// the online state, deactivated, and reactivated one frame later; it is registered as a
        /// popup in between.
        /// </summary>
        private void ShowUICat(MyMonoBehaviour.Callback callback, CatVO cat) {

            if (cat == null) {
                MyMonoBehaviour.SafePerform(callback);
                return;
            }

            GameObject go = AddCatWindow.Build();
            AddCatWindow window = MyMonoBehaviour.GetComponent<AddCatWindow>(go);
            if (window == null) {
                if (go != null) {
                    Destroy(go);
                }
                MyMonoBehaviour.SafePerform(callback);
                return;
            }
            GamePrefs.SetBool("TrophyVO.USER_GET_TOROPHY_OR_CAT", true);

            var listeners = new Dictionary<string, MyMonoBehaviour.Callback>() {
                { AddCatWindow.OK_HANDLE, callback },
            };

            window.SetCatMaster(cat.GetCatMaster());
            window.SetListeners(listeners);
            window.Open(UnityUtils.IsOnline());
            SetActive(go, false);
            WaitOneFrame(new MyMonoBehaviour.Callback(() => {
                SetActive(go, true);
            }));
            SetPopup(go);
        }

        /// <summary>
        /// Beacon collabo entry. It stores the shop, the level and non-extra mode, then goes
        /// straight to the stage, skipping the select-level and ranking windows.
        /// </summary>
        public void OnTouchMdShop(int code, int level) {
            m_homeProxy.SetSelectedShopCode(code);
            m_homeProxy.SetSelectedShopLevel(level);
            m_homeProxy.SetIsExtra(false);
            GotoShop();
        }

        /// <summary>
        /// Home icon slot taken over by the beacon collabo shop. CreateShopIcons sets it only while
        /// that collabo runs.
        /// </summary>
        private ShopIcon m_mdShopIcon = null;

        /// <summary>
        /// Shows the stamp mark on the collabo icon and hides it again when MdCollabo's select
        /// animation ends. It uses m_mdShopIcon, so it must not run before CreateShopIcons has set
        /// it.
        /// </summary>
        public void ShowStampIcon() {
            m_mdShopIcon.ShowStampIcon(true);
            MdCollabo.getInstance.SetOnSelectAnimationFinish(new MyMonoBehaviour.Callback(() => {
                m_mdShopIcon.ShowStampIcon(false);
            }));
        }

        /// <summary>
        /// Sets up every shop icon already placed in the scene. While a beacon collabo runs, the
        /// icon with code 6 becomes the collabo shop. When none runs, an icon still carrying the
        /// last collabo code is set back to 6. Each icon then gets its progress, closest reward,
        /// event badge and touch handlers under its final code. The event icon and ship icon are
        /// set up last, if present.
        /// </summary>
        private void CreateShopIcons() {
            List<ShopProgressVO> shopProgresses = m_homeProxy.GetShopProgressesWithAttachProfit();
            ShopIcon[] shopIcons = GetComponentsInChildren<ShopIcon>();
            EventIcon eventIcon = GetComponentInChildren<EventIcon>();
            ShipIcon shipIcon = GetComponentInChildren<ShipIcon>();
            
            RankingEventVO rankingEvent = GetRankingEventProxy().GetRankingEvent();
            foreach (ShopIcon source in shopIcons) {
                source.ShowGauge(true);
                if (m_mdCollaboProxy.ExistMdCollabo()) {
                    if (source.GetShopCode() == 6) {
                        int shopCode = m_mdCollaboProxy.GetMdCollabo().GetShopCode();
                        ShopProgressVO targetProgress = shopProgresses.Find((a) => { return a.GetShopCode() == source.GetShopCode(); });
                        // The slot's own progress decides the release. Any pending profit is moved
                        // onto the collabo shop's progress, with its shop code changed to the
                        // collabo code.
                        if (targetProgress.CanOpen()) {
                            source.ReleaseShop();
                        }
                        if (targetProgress.HaveProfit()) {
                            ShopProgressVO mdCollaboProgress = shopProgresses.Find((a) => { return a.GetShopCode() == shopCode; });
                            ShopProgressVO.Profit profit = targetProgress.GetProfit();
                            profit.shop_code = shopCode;
                            mdCollaboProgress.SetProfit(profit);
                        }
                        // From here on the icon reports the collabo code, so the lookups below use
                        // the collabo shop's progress.
                        source.SetShopCode(shopCode);
                        source.ShowGauge(false);
                        source.SetEventPeriod(m_mdCollaboProxy.GetMdCollabo().GetFinishDateMD());
                        source.ShowStampIcon(m_mdCollaboProxy.GetMdCollabo().IsStampable());
                        m_mdShopIcon = source;
                        MdCollabo.getInstance.SetOnSelectAnimationFinish(new MyMonoBehaviour.Callback(() => {
                            m_mdShopIcon.ShowStampIcon(false);
                        }));
                    }
                }
                else {
                    if (source.GetShopCode() == m_mdCollaboProxy.GetLastShopCode()) {
                        source.SetShopCode(6);
                    }
                }
                // Progress is used here without a check, so it must exist for each icon's final
                // code.
                ShopProgressVO progress = shopProgresses.Find((a) => { return a.GetShopCode() == source.GetShopCode(); });
                ShopLevelRewardMasterVO reward = m_masterProxy.GetShopLevelRewardClosestToClearedLevel(source.GetShopCode(), progress.GetHighestCleardLevel());
                // Only the icon of the event's shop gets the event badge and end date.
                if (rankingEvent != null && rankingEvent.GetShopCode() == source.GetShopCode()) {
                    source.SetEvent(rankingEvent);
                    source.SetEventPeriod(rankingEvent.GetFinishDate());
                }
                source.SetShopLevelReward(reward);
                source.SetUser(m_userProxy.GetUser());
                source.SetProgress(progress, true);
                source.SetOnTouched(OnTouchShop);
                source.SetOnProfit(new MyMonoBehaviour.Callback(OnProfitAccept));
            }

            // The event icon learns whether a hotel cat is owned and, while a collabo runs, gets
            // the collabo code. ChangeImage then shows that state.
            if (eventIcon != null) {
                eventIcon.SetHaveHotelCat(m_userProxy.HaveHotelCat());
                eventIcon.SetOnCollaboIconTached(new MyMonoBehaviour.Callback(OnCollaboIconTached));
                if (m_collaboProxy.ExistCollabo) {
                    eventIcon.SetCollaboCode(m_collaboProxy.CollaboCode);
                    eventIcon.SetOnCollaboIconTached(new MyMonoBehaviour.Callback(OnCollaboIconTached));
                }
                eventIcon.ChangeImage();
            }
            if (shipIcon != null) {
                shipIcon.SetHaveShipCat(m_userProxy.HaveShipCat());
                shipIcon.SetOnShipIconTached(new MyMonoBehaviour.Callback(OnShipIconTached));
                shipIcon.ChangeImage();
            }
        }

        /// <summary>
        /// Plays each shop icon's entrance animation in sequence.
        /// </summary>
        private void ShowShopIconAnimation(MyMonoBehaviour.Callback callback) {
            ShopIcon[] shopIcons = GetComponentsInChildren<ShopIcon>();
            MultipleCallWithSequence(callback, ShowShopIconAnimation, shopIcons);
        }

        private void ShowShopIconAnimation(MyMonoBehaviour.Callback callback, ShopIcon shopIcon) {
            if (shopIcon == null) {
                MyMonoBehaviour.SafePerform(callback);
                return;
            }
            shopIcon.ShowAnimation(callback);
        }

        private void DeleteAssetBundles() {
        }

        /// <summary>
        /// Shows or hides the home layers behind full-screen windows. It does nothing while the
        /// decoration parent, the background parent or the header is missing. So before
        /// CreateHeader has run, for example during the first bingo popup, calls have no effect.
        /// </summary>
        private void EnabledHome(bool flg) {
            if (m_decorationParent == null || m_bgParent == null || m_header == null) {
                return;
            }
            m_decorationParent.gameObject.SetActive(flg);
            m_bgParent.gameObject.SetActive(flg);
            m_header.SetActive(flg);
            m_homeUIS.SetActive(flg);
        }

        /// <summary>
        /// Builds the menu buttons and wires each one to its handler. The share buttons refresh the
        /// SNS gem icon after sharing. Banners come from the master list, filtered by the user's
        /// display banners.
        /// </summary>
        private void CreateMenuIcons() {
            GameObject gameObj = AssetBundlesStorehouse.GetInstance.GetGameObject("Prefab/HomeUI/MenuButtons", m_menuParent);

            if (gameObj == null) {
                return;
            }
            gameObj.transform.localPosition = Vector3.zero;

            m_menuSource = gameObj.GetComponent<HomeMenu>();
            var listeners = new Dictionary<string, MyMonoBehaviour.Callback>() {
                { HomeMenu.MAILBOX_HANDLE, new MyMonoBehaviour.Callback(OnMailbox) },
                { HomeMenu.ACTUALRESULTS_HANDLE, new MyMonoBehaviour.Callback(OnGallery) },
                { HomeMenu.RANKING_HANDLE, new MyMonoBehaviour.Callback(OnTouchRanking) },
                { HomeMenu.BINGO_HANDLE, new MyMonoBehaviour.Callback(OnBingo) },
                { HomeMenu.PROFIT_HANDLE, new MyMonoBehaviour.Callback(OnProfitAccept) },
                { HomeMenu.FACEBOOK_HANDLE, () => {
                    OnShareFacebook(() => {
                        if (m_menuSource != null) {
                            m_menuSource.UpdateSnsGemIcon();
                        }
                    });
                } },
                { HomeMenu.TWITTER_HANDLE, () => {
                    OnShareTwitter(() => {
                        if (m_menuSource != null) {
                            m_menuSource.UpdateSnsGemIcon();
                        }
                    });
                } },
                { HomeMenu.LINE_HANDLE, () => {
                    OnShareLine(() => {
                        if (m_menuSource != null) {
                            m_menuSource.UpdateSnsGemIcon();
                        }
                    });
                } },
            };

            m_menuSource.SetListeners(listeners);
            m_menuSource.SetUserInfo(m_homeProxy.GetUserInfo());
            m_menuSource.SetIsCatUI(m_userProxy.HaveMenuCat());

            // Registered with the base scene so a closed banner makes the menu resume sliding.
            SetOnCloseBanner(new MyMonoBehaviour.Callback(m_menuSource.StartAutoSlide));
            m_menuSource.SetBanners(m_masterProxy.GetBannerMasters(m_userProxy.GetDisplayBanners()).ToArray());
            m_menuSource.SetOnClickBanner(OnClickBanner);
            m_menuSource.SetOnClickBannerDirectWebView(ShowVerticalWebViewWindow);
        }

        private void OnDiscount() {
            OnGemShop();
        }

        /// <summary>
        /// Opens the gem shop when online. On close, if the previous tutorial was the offer
        /// tutorial, its follow-up is shown and its completion reopens the gem shop.
        /// OnCampaignFinished hides the header sale icon when the campaign ends.
        /// </summary>
        private void OnGemShop() {
            if (!m_user.IsOnLine()) {
                ShowOfflineModeWindow();
                return;
            }
            MyMonoBehaviour.Callback closeCallback = new MyMonoBehaviour.Callback(() => {
                if (!IsPrevTutorialScene(TutorialMasterVO.TutorialScene.ACTIBATED_OFFER)) {
                    return;
                }
                OpenTutorialWindow(TutorialMasterVO.TutorialScene.ACTIBATED_OFFER_NEXT, OnGemShop);
            });

            GemShop.Start(OnCampaignFinished, closeCallback);
        }

        /// <summary>
        /// Requests achievements under the loading overlay. Success opens the gallery; failure
        /// shows the common error.
        /// </summary>
        private void OnGallery() {
            if (!m_user.IsOnLine()) {
                ShowOfflineModeWindow();
                return;
            }
            ShowNowLoading(true);
            m_galleryProxy.RequestAchievements(ShowGallery, () => {
                ShowNowLoading(false);
                ShowCommonErrorWindow();
            });
        }

        /// <summary>
        /// Scans the trophies for a cat trophy with that code and returns false when none is found.
        /// </summary>
        private bool HaveSushiCat() {
            List<TrophyVO> rewards = m_homeProxy.GetTrophys();
            foreach (TrophyVO data in rewards) {
                if (data.IsCat() == true && data.GetCode() == 1) { // 寿司猫のid
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Builds the gallery and chooses what runs after its opening animation. After the medal
        /// tutorial, two more medal tutorials chain, which open the medal list and remove medal 1.
        /// Otherwise, if the sushi cat trophy is owned, the collection tutorial accepts achievement
        /// code 1; if that tutorial isn't shown, the gallery-from-home tutorial is tried instead.
        /// In any other case the handle stays null.
        /// </summary>
        private void ShowGallery() {
            ShowNowLoading(false);
            List<TrophyVO> rewards = m_homeProxy.GetTrophys();
            GameObject gameObj = GalleryList.Build();
            GalleryList source = MyMonoBehaviour.GetComponent<GalleryList>(gameObj);
            if (source == null) {
                return;
            }
            MyMonoBehaviour.Callback handle = null;
            if (IsPrevTutorialScene(TutorialMasterVO.TutorialScene.EXIST_MEDAL)) {
                handle = new MyMonoBehaviour.Callback(() => {
                    OpenTutorialWindow(TutorialMasterVO.TutorialScene.EXIST_MEDAL_2, () => {
                        source.OnMedalList();
                        OpenTutorialWindow(TutorialMasterVO.TutorialScene.EXIST_MEDAL_3, () => {
                            source.OnRemoveMedal(1);
                        });
                    });
                });
            }
            else if (rewards.Exists(a => a.IsCat() == true) && HaveSushiCat() == true) {
                handle = new MyMonoBehaviour.Callback(() => {
                    bool ret = OpenTutorialWindow(TutorialMasterVO.TutorialScene.GET_CAT_INTO_COLLECTION, () => {
                        AchievementVO achievement = m_galleryProxy.GetAchievements().Find(a => a.GetCode() == 1);
                        OnAcceptAchievement(achievement);
                    });
                    if (ret == false) {
                        OpenTutorialWindow(TutorialMasterVO.TutorialScene.OPEN_GALLERY_FROM_HOME);
                    }
                });
            }

            var listeners = new Dictionary<string, MyMonoBehaviour.Callback>() {
                { GalleryList.ACHIEVEMENT_HANDLE, new MyMonoBehaviour.Callback(() => OnAchievement(source))},
                { GalleryList.FINISHED_OPEN_ANIMATION, handle },
                { GalleryList.SELECTED_MEDAL, new MyMonoBehaviour.Callback(() => {
                    OpenTutorialWindow(TutorialMasterVO.TutorialScene.EQUIPMENT_MEDAL);
                })},
            };

            source.SetListeners(listeners);
            source.SetOnClose(new MyMonoBehaviour.Callback(CloseGallery));
            source.SetAchievements(m_galleryProxy.GetAchievements());
            source.SetMedals(m_userProxy.GetMedals());
            source.SetSelectedMedals(m_galleryProxy.GetSelectedMedals());
            source.SetSaveSelectedMedals(SaveSelectedMedals);
            source.SetOnAccept(OnAcceptAchievement);
            source.SetOnUpdateList(OnGalleryUpdateList);
            source.SetAchievementLoggedIn(AchievementManager.getInstance.IsLoggedIn());
            source.Open();
            SetPopup(gameObj);
        }

        /// <summary>
        /// Marks each unconfirmed trophy of the given type as confirmed and sends the changed
        /// records to the user proxy.
        /// </summary>
        private void OnGalleryUpdateList(TrophyVO.ETrophyType trophyType) {
            List<TrophyVO> datas = m_userProxy.GetTrophys((int)trophyType);
            if (datas == null) {
                return;
            }
            List<TrophyVO> unconfirmedDatas = datas.FindAll(a => a.IsConfirmed() == false);
            if (unconfirmedDatas == null) {
                return;
            }
            foreach (TrophyVO data in unconfirmedDatas) {
                if (data == null) {
                    continue;
                }
                data.SetIsConfirmed(true);
            }
            m_userProxy.UpdateTrophyRecords(unconfirmedDatas);
        }

        private void SaveSelectedMedals(Dictionary<int, MedalVO> selected) {
            m_galleryProxy.SaveSelectedMedals(selected, SavedSelectedMedals);
        }

        private void SavedSelectedMedals() {
        }

        /// <summary>
        /// Requires online and then authentication; a failed login only hides the overlay. On
        /// success the gallery learns it is logged in, the achievements are synced, and
        /// AchievementManager shows its achievements UI.
        /// </summary>
        private void OnAchievement(GalleryList source) {
            if (!UnityUtils.IsOnline()) {
                ShowCommonErrorWindow();
                return;
            }
            ShowNowLoading(true);
            AchievementManager.getInstance.Authenticate((result) => {
                if (!result) {
                    ShowNowLoading(false);
                    return;
                }
                if (source != null) {
                    source.SetAchievementLoggedIn(true);
                }
                m_galleryProxy.SyncAchievements(() => {
                    ShowNowLoading(false);
                    AchievementManager.getInstance.ShowAchievementsUI();
                });
            });
        }

        /// <summary>
        /// Claims an achievement on the server, then shows the accepted window. When that window
        /// closes, OnAcceptedAchievement refreshes the gallery list and tries a tutorial.
        /// </summary>
        private void OnAcceptAchievement(AchievementVO achievement) {
            ShowNowLoading(true);
            m_galleryProxy.RequestReceivedAchievement(achievement, () => {
                ShowNowLoading(false);
                ShowAcceptedAchievementWindow(achievement, OnAcceptedAchievement);
            }, OnErrorAcceptedAchievement);
        }

        private void OnAcceptedAchievement() {
            GalleryList source = GetComponentInChildren<GalleryList>();
            if (source != null) {
                source.UpdateList();
            }
            OpenTutorialWindow(TutorialMasterVO.TutorialScene.OPEN_GALLERY_FROM_HOME);
        }

        /// <summary>
        /// A null achievement or a failed build goes straight to the callback.
        /// </summary>
        private void ShowAcceptedAchievementWindow(AchievementVO value, MyMonoBehaviour.Callback callback) {
            if (value == null) {
                MyMonoBehaviour.SafePerform(callback);
                return;
            }
            GameObject prefab = AcceptedAchievementWindow.Build();
            AcceptedAchievementWindow window = MyMonoBehaviour.GetComponent<AcceptedAchievementWindow>(prefab);
            if (window == null) {
                if (prefab != null) {
                    Destroy(prefab);
                }
                MyMonoBehaviour.SafePerform(callback);
                return;
            }
            var listeners = new Dictionary<string, MyMonoBehaviour.Callback>() {
                { AcceptedAchievementWindow.OK_HANDLE, callback },
            };

            window.SetListeners(listeners);
            window.SetAchievement(value);
            SetPopup(prefab);
        }

        private void OnErrorAcceptedAchievement() {
            ShowNowLoading(false);
            ShowCommonErrorWindow();
        }

        /// <summary>
        /// Refreshes the gallery badge and looks for the next home tutorial once the gallery has
        /// closed.
        /// </summary>
        private void CloseGallery() {
            m_menuSource.ShowGalleryCounts(m_galleryProxy.GetNotReceivedCount());
            FindHomeTutorial();
        }

        private void OnTouchEventRanking() {
            OnTouchRanking();
        }

        /// <summary>
        /// Offline users get the offline window instead of the ranking.
        /// </summary>
        private void OnTouchRanking() {
            if (!m_user.IsOnLine()) {
                ShowOfflineModeWindow();
                return;
            }
            ShowRanking();
        }

        private void ShowRanking() {
            ShowRanking(GetRankingProxy().GetRankingParam());
        }

        /// <summary>
        /// Loads in two steps: the ranking info first, then the ranking list for the given param.
        /// Missing info or a null list ends in the common error. The window is then built with the
        /// proxy's current param, not with the argument.
        /// </summary>
        private void ShowRanking(RankingParamVO rankingParam) {
            ShowNowLoading(true);
            MyMonoBehaviour.Callback getRanking = () => {
                if (GetRankingProxy().GetRankingInfo() == null) {
                    ShowNowLoading(false);
                    ShowCommonErrorWindow();
                    return;
                }
                GetRankingProxy().RequestRanking(rankingParam, (ranking) => {
                    ShowNowLoading(false);
                    if (ranking == null) {
                        ShowCommonErrorWindow();
                        return;
                    }
                    ShowRanking(GetRankingProxy().GetRankingParam(), ranking);
                });
            };
            GetRankingProxy().RequestRankingInfo(new Definitions.Callback(() => {
                MyMonoBehaviour.SafePerform(getRanking);
            }));
        }

        /// <summary>
        /// Ranking window. After its opening animation one tutorial is chosen. After the finished
        /// event tutorial it is the event ranking check. For non-event rankings, the endless
        /// ranking tutorial is used when any shop has its extra open. After that comes the rank-in
        /// follow-up, and otherwise the general ranking tutorial. The list is filled one frame
        /// after Open.
        /// </summary>
        private void ShowRanking(RankingParamVO rankingParam, List<RankingVO> ranking) {
            GameObject go = Ranking.Build();
            Ranking source = MyMonoBehaviour.GetComponent<Ranking>(go);
            if (source == null) {
                return;
            }
            var listeners = new Dictionary<string, MyMonoBehaviour.Callback>() {
                { Ranking.FINISHED_START_ANIMATION, new MyMonoBehaviour.Callback(() => {
                    List<ShopProgressVO> progresses = m_userProxy.GetShopProgresses();
                    if (IsPrevTutorialScene(TutorialMasterVO.TutorialScene.FINISHED_EVENT)) {
                        OpenTutorialWindow(TutorialMasterVO.TutorialScene.CHECK_EVENT_RANKING);
                        return;
                    }
                    if (!rankingParam.IsEvent()) {
                        bool ret = false;
                        if (progresses.Exists(prog => prog.IsOpenExtra())) {
                            ret = OpenTutorialWindow(TutorialMasterVO.TutorialScene.ENDLESS_RANKING);
                        }
                        if (ret) {
                            return;
                        }
                    }
                    if (IsPrevTutorialScene(TutorialMasterVO.TutorialScene.ACTIBATED_RANKING)) {
                        OpenTutorialWindow(TutorialMasterVO.TutorialScene.ACTIBATED_RANKING_NEXT);
                        return;
                    }
                    OpenTutorialWindow(TutorialMasterVO.TutorialScene.OPEN_RANKING_FROM_HOME);
                }) },
                { Ranking.LOGIN_HANDLE, new MyMonoBehaviour.Callback(() => {
                    // After a Facebook login, the link state is refreshed and the ranking is
                    // reloaded for the window's current param.
                    RequestFaceBookLogin(() => {
                        source.SetIsLinkedFacebook(m_userProxy.IsLinkedFacebook());
                        OnSwitchRanking(source.GetRankingParam());
                    });
                })},
            };
            source.SetListeners(listeners);
            source.SetRankingParam(rankingParam);
            source.SetRankingInfo(GetRankingProxy().GetRankingInfo());
            source.SetUser(m_user);
            source.SetRankingEvent(GetRankingEventProxy().GetRankingEvent());
            source.SetPastRankingEvent(GetRankingEventProxy().GetPastRankingEvent());
            source.SetShopProgresses(m_userProxy.GetShopProgresses());
            source.SetOnRanking(OnSwitchRanking);
            source.SetIsLinkedFacebook(m_userProxy.IsLinkedFacebook());
            source.Open();
            WaitOneFrame(new MyMonoBehaviour.Callback(() => {
                source.SetRanking(ranking);
            }));
            SetPopup(go);
        }

        /// <summary>
        /// Reloads the ranking for another param; OnRequestedRanking fills the open window.
        /// </summary>
        private void OnSwitchRanking(RankingParamVO rankingParam) {
            ShowNowLoading(true);
            GetRankingProxy().RequestRanking(rankingParam, OnRequestedRanking);
        }

        /// <summary>
        /// On a failed load the window is set back to the proxy's param and redrawn, so it shows
        /// the last valid selection.
        /// </summary>
        private void OnRequestedRanking(List<RankingVO> ranking) {
            Ranking source = GetComponentInChildren<Ranking>();
            if (source == null) {
                return;
            }
            if (ranking == null) {
                ShowNowLoading(false);
                ShowCommonErrorWindow();
                source.SetRankingParam(GetRankingProxy().GetRankingParam());
                source.UpdateUI();
                return;
            }
            source.SetRanking(ranking);
            ShowNowLoading(false);
        }
        #endregion

        #region UI effect
        /// <summary>
        /// Puts the header and menu in their start positions before ShowUiAnimation moves them in.
        /// </summary>
        private void InitUiPos() {
            if (m_headerSource != null) {
                m_headerSource.InitPos();
            }
            if (m_menuSource != null) {
                m_menuSource.InitPos();
            }
        }

        /// <summary>
        /// Starts both slide-ins and continues after 0.7 seconds, without waiting on the animations
        /// themselves.
        /// </summary>
        private void ShowUiAnimation(MyMonoBehaviour.Callback callback) {
            if (m_headerSource != null) {
                m_headerSource.ShowHeader();
            }
            if (m_menuSource != null) {
                m_menuSource.ShowMenu();
            }

            DelayAndRun(0.7f, callback, true);
        }
        #endregion
        #region Bingo
        /// <summary>
        /// Bingo from the menu. Offline is checked first, and then a missing bingo shows an OK
        /// alert. SetIsFirst(false) marks the bingo as seen, and the window opens with no callback
        /// because nothing waits on it.
        /// </summary>
        private void OnBingo() {
            BingoVO bingo = m_userProxy.GetBingo();
            if (!m_user.IsOnLine()) {
                ShowOfflineModeWindow();
                return;
            }
            if (bingo == null) {
                AlertBox.Create(AlertBox.ALERTBOX_TYPE.OK);
                return;
            }
            bingo.SetIsFirst(false);
            ShowBingoWindow(null);
        }
        #endregion

        #region Mail Box
        /// <summary>
        /// Mailbox window. Receiving all mails or a single mail ends by fetching the mail list
        /// again and handing it to the window, so received mails drop out. The closures check
        /// source for null before updating it.
        /// </summary>
        private void ShowMailBox(List<MailVO> values) {
            MailBox source = MyMonoBehaviour.GetComponent<MailBox>(MailBox.Build(), true);
            if (source == null) {
                return;
            }
            source.SetMails(values);
            source.SetOnClickReceiveAllButton(new MyMonoBehaviour.Callback(() => {
                OnClickReceiveAllButton(() => {
                    RequestMails((mails) => {
                        ShowNowLoading(false);
                        if (source == null) {
                            return;
                        }
                        source.SetMails(mails);
                    });
                });
            }));
            source.SetOnClickReceiveButton((mail) => {
                OnReceiveMailButton(mail, () => {
                    RequestMails((mails) => {
                        ShowNowLoading(false);
                        if (source == null) {
                            return;
                        }
                        source.SetMails(mails);
                    });
                });
            });
            source.SetOnClickUrlButton(OnClickUrlButton);
            source.SetOnCopy(OnCopyClipbord);
            source.SetOnClose(new MyMonoBehaviour.Callback(CloseMailBox));
            source.Open();
            SetPopup(source);
        }

        /// <summary>
        /// Each mail request shows the overlay. Success callbacks hide it, and OnErrorMail hides it
        /// on failure.
        /// </summary>
        private void RequestMails(Action<List<MailVO>> callback) {
            ShowNowLoading(true);
            m_userProxy.RequestMails(callback, OnErrorMail);
        }

        private void OnRequestMails(List<MailVO> values, MailBox source) {
            if (source == null) {
                return;
            }
            source.SetMails(values);
        }

        /// <summary>
        /// Mail errors: a resource overflow gets a mail-specific message, a missing mail sends the
        /// player back to the title, and anything else gets the common error.
        /// </summary>
        private void OnErrorMail(ErrorCode code) {
            ShowNowLoading(false);
            switch (code) {
                case ErrorCode.User_ResourceOverflowError:
                    AlertBox.Create(AlertBox.ALERTBOX_TYPE.OK, GameUtils.GetMailBoxReceivedErrorMassage());
                    break;
                case ErrorCode.Play_MailNotFoundError:
                    AlertBox.Create(AlertBox.ALERTBOX_TYPE.OK, GameUtils.GetTitleErrorMessage(),
                        new MyMonoBehaviour.Callback(BackTitle));
                    break;
                default:
                    ShowCommonErrorWindow();
                    break;
            }
        }

        /// <summary>
        /// Receives every mail bonus in one request; the result goes through the same handler as a
        /// single mail.
        /// </summary>
        private void OnClickReceiveAllButton(MyMonoBehaviour.Callback callback) {
            ShowNowLoading(true);
            m_userProxy.ReceiveMailBonuses((mail) => {
                OnReceivedMailBonus(mail, callback);
            }, OnErrorMail);
        }

        /// <summary>
        /// Opens the mailbox after loading the mail list. Offline users get the offline window.
        /// </summary>
        private void OnMailbox() {
            if (!m_user.IsOnLine()) {
                ShowOfflineModeWindow();
                return;
            }
            RequestMails((mails) => {
                ShowNowLoading(false);
                ShowMailBox(mails);
            });
        }

        /// <summary>
        /// Shows what was received, and closing it runs the callback that reloads the list. A
        /// failed build returns without calling it.
        /// </summary>
        private void ShowReceivedMailWindow(MailReceivedVO received, MyMonoBehaviour.Callback callback) {
            GameObject prefab = ReceivedMailWindow.Build();
            if (prefab == null) {
                return;
            }
            ReceivedMailWindow window = prefab.GetComponent<ReceivedMailWindow>();
            if (window == null) {
                Destroy(prefab);
                return;
            }
            var listeners = new Dictionary<string, MyMonoBehaviour.Callback>() {
                { ReceivedMailWindow.CLOSE_HANDLE, callback }
            };

            window.SetListeners(listeners);
            window.SetMailReceivedVO(received);
            window.Open();
            SetPopup(prefab);
        }

        private void OnClickUrlButton(MailVO mail) {
            if (mail == null) {
                return;
            }
            ShowWebViewWindow(mail.GetUrl());
        }

        /// <summary>
        /// Copies the mail's lottery id to the clipboard and shows a confirmation whose localized
        /// text includes that id.
        /// </summary>
        private void OnCopyClipbord(MailVO mail) {
            if (mail == null) {
                return;
            }
            UniClipboard.SetText(mail.GetLotteryId());
            AlertBox.Create(
                AlertBox.ALERTBOX_TYPE.OK,
                "当選ID確認",
                string.Format(Core.Utils.GetLocalizationString("EVENT_32_TOSENID0OKURIPPUBODONIKOPISHIMASHITAURLBOTANOTAPPUSHITESUKUENIMEMBAZUNONYURYOKUFUOMUYORITOSENIDTOHASSOSAK"), mail.GetLotteryId()));
        }

        private void OnReceiveMailButton(MailVO mail, MyMonoBehaviour.Callback callback) {
            ShowNowLoading(true);
            m_userProxy.RequestReceiveMailBonus(mail, (receiveMail) => {
                OnReceivedMailBonus(receiveMail, callback);
            }, OnErrorMail);
        }

        private void OnReceivedMails(List<MailVO> values) {
            ShowNowLoading(false);
        }

        /// <summary>
        /// An error result shows a localized limit message instead of the received window. Both
        /// paths pass the callback on, so the list is reloaded.
        /// </summary>
        private void OnReceivedMailBonus(MailReceivedVO mailReceived, MyMonoBehaviour.Callback callback) {
            ShowNowLoading(false);
            string message = "MAIL_8_SEIGENOKOERUTAMEUKETOREMASEN";
            if (mailReceived.IsError()) {
                AlertBox.Create(AlertBox.ALERTBOX_TYPE.OK, GameUtils.GetCommonErrorTitle(),
                    Core.Utils.GetLocalizationString(message), callback);
                return;
            }
            ShowReceivedMailWindow(mailReceived, callback);
        }

        private void OnErrorReceivedMailBonus() {
            ShowNowLoading(false);
            ShowCommonErrorWindow();
        }

        /// <summary>
        /// Closing the mailbox sets the menu's mail badge to 0.
        /// </summary>
        private void CloseMailBox() {
            if (m_menuSource == null) {
                return;
            }
            m_menuSource.ShowMailCounts(0);
        }
        #endregion

        #region profit
        /// <summary>
        /// Collects the shop profits under the loading overlay.
        /// </summary>
        private void OnProfitAccept() {
            ShowNowLoading(true);
            m_homeProxy.ProfitsAccept(ProfitAccepted, OnErrorProfitAccepted);
        }

        /// <summary>
        /// Resets the menu after collecting. With a total of 0 or less nothing more happens.
        /// Otherwise the shop icons play their collect effect, then the result window opens and the
        /// coins are added to the local user.
        /// </summary>
        private void ProfitAccepted(ProfitAccepted data) {
            ShowNowLoading(false);
            if (m_menuSource != null) {
                m_menuSource.Reset();
            }
            if (data.total_coin <= 0) {
                return;
            }

            StartCoroutine(ProfitAcceptedEffect(() => {
                GameObject prefab = AcceptedProfit.Build();
                SetPopup(prefab);
                AcceptedProfit source = prefab.GetComponent<AcceptedProfit>();
                if (source != null) {
                    source.SetOnClose(ClosedProfitWindow);
                    source.SetProfitNum(data.total_coin);
                }
                m_user.AddCoin(data.total_coin);
            }));
        }

        /// <summary>
        /// After the profit window, the accepted-profit tutorial runs, and its completion searches
        /// for the next home tutorial.
        /// </summary>
        private void ClosedProfitWindow() {
            OpenTutorialWindow(TutorialMasterVO.TutorialScene.ACCEPTED_PROFIT, () => {
                FindHomeTutorial();
            });
        }

        private void OnErrorProfitAccepted() {
            ShowNowLoading(false);
            ShowCommonErrorWindow();
        }

        /// <summary>
        /// Walks the shop icons and waits 0.1 seconds after each one whose ProfitAccepted returns
        /// true. For example, three icons with profit give a 0.3 second effect before finished
        /// runs.
        /// </summary>
        private IEnumerator ProfitAcceptedEffect(MyMonoBehaviour.Callback finished) {
            ShopIcon[] shopIcons = GetComponentsInChildren<ShopIcon>();
            foreach (ShopIcon shopIcon in shopIcons) {
                if (shopIcon.ProfitAccepted()) {
                    yield return new WaitForSeconds(0.1f);
                }
            }
            MyMonoBehaviour.SafePerform(finished);
        }
        #endregion

        /// <summary>
        /// Upgrade from the select-level window. When offline it shows the offline window and tells
        /// the select window the action failed. When online, the upgrade loading screen closes, the
        /// selected shop code goes to CookingProxy, and the upgrade scene loads.
        /// </summary>
        private void OnUpgrade() {
            if (!m_user.IsOnLine()) {
                ShowOfflineModeWindow();
                if (m_selectLevelWindow != null) {
                    m_selectLevelWindow.OnHandleError();
                }
                return;
            }

            ShowLoading(true, TipsMasterVO.DisplayScene.GotoUpgrade);
            Loading loading = Loading.GetCurrentSource();
            if (loading != null) {
                loading.CloseAnimation(new MyMonoBehaviour.Callback(() => {
                    CookingProxy proxy = CookingProxy.GetInstance;
                    proxy.SetShopCode(m_homeProxy.GetSelectedShopCode());
                    LoadScene(SCENE_NAME_GOTO_UPGRADE, LoadLevelOnComplete);
                }));
            }
        }

        /// <summary>
        /// Review prompt. Accepting records the review request and opens the store; closing only
        /// dismisses it.
        /// </summary>
        private void ShowReviewWindow(ReviewMasterVO reviewMaster) {
            GameObject prefab = ReviewWindow.Build();
            ReviewWindow window = MyMonoBehaviour.GetComponent<ReviewWindow>(prefab);
            if (window == null) {
                if (prefab != null) {
                    Destroy(prefab);
                }
                return;
            }
            var listeners = new Dictionary<string, MyMonoBehaviour.Callback>() {
                { ReviewWindow.REVIEW_HANDLE, new MyMonoBehaviour.Callback(OnReview) },
                { ReviewWindow.CLOSE_HANDLE, null },
            };
            window.SetListeners(listeners);
            window.SetReviewMaster(reviewMaster);
            SetPopup(prefab);
        }

        private void OnReview() {
            UserProxy proxy = RootProxy.GetInstance.GetUserProxy();
            proxy.RequestReview();
            RootProxy.GetInstance.OpenStore();
        }

        #region LoginBonus
        /// <summary>
        /// First popup of startup. It shows the bingo only when one exists and is flagged as first;
        /// otherwise it continues at once.
        /// </summary>
        private void ShowLoginBonusBingo(MyMonoBehaviour.Callback callback) {
            BingoVO bingo = m_userProxy.GetBingo();
            if (bingo == null) {
                MyMonoBehaviour.SafePerform(callback);
                return;
            }
            if (bingo.IsFirst() == false) {
                MyMonoBehaviour.SafePerform(callback);
                return;
            }
            ShowBingoWindow(callback);
        }

        /// <summary>
        /// Bingo window with all its handlers. Closing continues the startup sequence when a
        /// callback is given. The home is hidden after the opening animation and shown again when
        /// closing starts. The retry, bonus and big-hit buttons open windows that call back into
        /// this one. Roulette, result and preview events run tutorials that move the window
        /// forward.
        /// </summary>
        private void ShowBingoWindow(MyMonoBehaviour.Callback callback) {
            GameObject prefab = BingoWindow.Build();
            var source = MyMonoBehaviour.GetComponent<BingoWindow>(prefab);
            if (source == null) {
                if (prefab != null) {
                    Destroy(prefab);
                }
                MyMonoBehaviour.SafePerform(callback);
                return;
            }
            MyMonoBehaviour.Callback callback_FINISH_OPEN_ANIMATION = () => {
                EnabledHome(false);
            };
            MyMonoBehaviour.Callback callback_START_CLOSE_ANIMATION = () => {
                EnabledHome(true);
            };
            var listeners = new Dictionary<string, MyMonoBehaviour.Callback>() {
                { BingoWindow.CLOSE_HANDLE, callback },
                { BingoWindow.FINISHED_OPEN_ANIMATION, callback_FINISH_OPEN_ANIMATION },
                { BingoWindow.START_CLOSE_ANIMATION, callback_START_CLOSE_ANIMATION },
                { BingoWindow.RETRY_HANDLE, new MyMonoBehaviour.Callback(() => {
                    ShowRetryBingoWindow(() => {
                        RetryBingo(source);
                    });
                })},
                { BingoWindow.BINGO_BONUS_HANDLE, new MyMonoBehaviour.Callback(() => {
                    ShowBingoBonusWindow(() => {
                        source.PopupedBingoBonusWindow();
                    });
                })},
                { BingoWindow.FOOD_URL_HANDLE, new MyMonoBehaviour.Callback(() => {
                    ShowWebViewWindow(source.GetSelectFood().GetUrl());
                })},
                { BingoWindow.BIG_HIT_HANDLE, new MyMonoBehaviour.Callback(() => {
                    ShowBigHitWindow(source.FinishBigHitEffect);
                })},
                { BingoWindow.BANNER_HANDLE, new MyMonoBehaviour.Callback(() => {
                    ShowWebViewWindow(source.GetBannerUrl());
                })},
                { BingoWindow.FACEBOOK_HANDLE, () => {
                    OnShareFacebook(() => {
                        if (source != null) {
                            source.UpdateSnsGemIcon();
                        }
                    });
                } },
                { BingoWindow.TWITTER_HANDLE, () => {
                    OnShareTwitter(() => {
                        if (source != null) {
                            source.UpdateSnsGemIcon();
                        }
                    });
                } },
                { BingoWindow.LINE_HANDLE, () => {
                    OnShareLine(() => {
                        if (source != null) {
                            source.UpdateSnsGemIcon();
                        }
                    });
                } },
                { BingoWindow.START_ROULETTE_HANDLE, new MyMonoBehaviour.Callback(() => {
                    OpenTutorialWindow(TutorialMasterVO.TutorialScene.START_BINGO_ROULLETE, source.StopRoulette);
                })},
                { BingoWindow.RESULTED_HANDLE, new MyMonoBehaviour.Callback(() => {
                    OpenTutorialWindow(TutorialMasterVO.TutorialScene.OPEN_FORTUNE_RESULT, () => {
                        source.ShowPreview(false);
                    });
                })},
                { BingoWindow.PREVIEWED_HANDLE, new MyMonoBehaviour.Callback(() => {
                    // OPEN_BINGO_SEAT closes the window on completion. When the current seat index
                    // isn't 1, the second-seat tutorial is also requested right after it.
                    OpenTutorialWindow(TutorialMasterVO.TutorialScene.OPEN_BINGO_SEAT, source.OnClose);
                    if (m_userProxy.GetBingo().GetBingoSeatIndex() != 1) {
                        OpenTutorialWindow(TutorialMasterVO.TutorialScene.OPEN_SECOND_BINGO_SEAT);
                    }
                })},
            };

            source.SetListeners(listeners);
            source.SetBingo(m_userProxy.GetBingo());
            source.SetUser(m_user);
            source.Open();
            SetPopup(prefab);
        }

        /// <summary>
        /// Buys another bingo sheet, and on success the window gets the new bingo. A coin shortage
        /// offers the shop. The month, day and all-opened limits return to the title. Anything else
        /// shows an OK alert.
        /// </summary>
        private void RetryBingo(BingoWindow source) {
            if (source == null) {
                return;
            }
            ShowNowLoading(true);
            m_userProxy.RequestOneMoreBingo(() => {
                ShowNowLoading(false);
                source.Retry(m_userProxy.GetBingo());
            }, (code) => {
                ShowNowLoading(false);
                switch (code) {
                    case ErrorCode.User_NotEnoughCoinError:
                        ShowCoinErrorWindow(OnShop);
                        break;
                    case ErrorCode.User_BingoExtendMonth:
                        AlertBox.Create(AlertBox.ALERTBOX_TYPE.OK, GameUtils.GetTitleErrorMessage(),
                            new MyMonoBehaviour.Callback(BackTitle));
                        break;
                    case ErrorCode.User_AllBingoAlreadyOpened:
                        AlertBox.Create(AlertBox.ALERTBOX_TYPE.OK, GameUtils.GetTitleErrorMessage(),
                            new MyMonoBehaviour.Callback(BackTitle));
                        break;
                    case ErrorCode.User_BingoExtendDay:
                        AlertBox.Create(AlertBox.ALERTBOX_TYPE.OK, GameUtils.GetTitleErrorMessage(),
                            new MyMonoBehaviour.Callback(BackTitle));
                        break;
                    default:
                        AlertBox.Create(AlertBox.ALERTBOX_TYPE.OK);
                        break;
                }
            });
        }

        /// <summary>
        /// Bingo bonus window showing the prize gem count. Its close calls back into the bingo
        /// window. A failed build calls the callback at once.
        /// </summary>
        private void ShowBingoBonusWindow(MyMonoBehaviour.Callback callback) {
            GameObject go = BingoBonusWindow.Build();
            BingoBonusWindow window = MyMonoBehaviour.GetComponent<BingoBonusWindow>(go, true);
            if (window == null) {
                MyMonoBehaviour.SafePerform(callback);
                return;
            }
            var listeners = new Dictionary<string, MyMonoBehaviour.Callback>() {
                { BingoBonusWindow.ON_CLOSE, callback },
            };

            window.SetListeners(listeners);
            SetPopup(window);
            window.SetGemsNum(m_userProxy.GetBingo().GetBingoPrizeGem());
            window.Open();
        }

        /// <summary>
        /// Retry confirmation showing the coin price. Only YES runs the retry; NO just closes. A
        /// failed build returns without retrying.
        /// </summary>
        private void ShowRetryBingoWindow(MyMonoBehaviour.Callback callback) {
            RetryBingoWindow window = MyMonoBehaviour.GetComponent<RetryBingoWindow>(RetryBingoWindow.Build(), true);
            if (window == null) {
                return;
            }
            var listeners = new Dictionary<string, MyMonoBehaviour.Callback>() {
                { RetryBingoWindow.YES_HANDLE, callback },
                { RetryBingoWindow.NO_HANDLE, null },
            };

            window.SetListeners(listeners);
            window.SetPriceCoin(m_userProxy.GetBingo().GetPriceCoin());
            SetPopup(window);
        }

        /// <summary>
        /// Big hit window, whose close finishes the bingo window's effect. A failed build finishes
        /// the effect at once.
        /// </summary>
        private void ShowBigHitWindow(MyMonoBehaviour.Callback callback) {
            BigHitWindow window = MyMonoBehaviour.GetComponent<BigHitWindow>(BigHitWindow.Build());
            if (window == null) {
                MyMonoBehaviour.SafePerform(callback);
                return;
            }
            var listeners = new Dictionary<string, MyMonoBehaviour.Callback>() {
                { BigHitWindow.CLOSE_HANDLE, callback },
            };

            window.SetListeners(listeners);
            SetPopup(window);
        }
        #endregion

        #region TodayLoginBonus
        /// <summary>
        /// Today's login bonus, shown only when one exists and IsAccept is true. Closing it leads
        /// to the comeback bonus when a special bonus exists, and otherwise to the next startup
        /// step. The opening-animation handler runs the login bonus tutorial and closes the window
        /// when that tutorial ends.
        /// </summary>
        private void ShowTodayLoginBonus(MyMonoBehaviour.Callback callback) {
            LoginBonusVO loginBonus = m_homeProxy.GetLoginBonus();
            if (loginBonus == null || !loginBonus.IsAccept()) {
                MyMonoBehaviour.SafePerform(callback);
                return;
            }
            GameObject prefab = LoginBonus.Build();
            if (prefab == null) {
                MyMonoBehaviour.SafePerform(callback);
                return;
            }
            LoginBonus source = prefab.GetComponent<LoginBonus>();
            if (source == null) {
                Destroy(prefab);
                MyMonoBehaviour.SafePerform(callback);
                return;
            }
            MyMonoBehaviour.Callback closedLoginBonus = () => {
                SpecialLoginBonusVO specialLoginBonus = m_homeProxy.GetSpecialLoginBonus();
                if (specialLoginBonus != null) {
                    ShowComebackLoginBonus(specialLoginBonus, callback);
                    return;
                }
                MyMonoBehaviour.SafePerform(callback);
            };

            // These handles are plain string keys, not constants, so they must match the names the
            // LoginBonus window raises.
            var listeners = new Dictionary<string, MyMonoBehaviour.Callback>() {
                { "onClose", closedLoginBonus },
                { "FINISHED_OPEN_ANIMATION", () => {
                    OpenTutorialWindow(TutorialMasterVO.TutorialScene.OPEN_LOGIN_BONUS, () => {
                        source.OnClose();
                    });
                }},
            };

            source.SetLoginBonus(loginBonus);
            source.SetListeners(listeners);
            source.Open();
            SetPopup(prefab);
        }

        /// <summary>
        /// Comeback bonus window. The startup callback isn't bound here; it passes through
        /// openReceived to the received window, so the sequence continues only after that second
        /// window closes.
        /// </summary>
        private void ShowComebackLoginBonus(SpecialLoginBonusVO bonus, MyMonoBehaviour.Callback callback) {
            GameObject prefab = ComebackLoginBonus.Build();
            if (prefab == null) {
                MyMonoBehaviour.SafePerform(callback);
                return;
            }
            ComebackLoginBonus source = prefab.GetComponent<ComebackLoginBonus>();
            if (source == null) {
                Destroy(prefab);
                MyMonoBehaviour.SafePerform(callback);
                return;
            }
            // closeComeback lets the received window close this comeback window.
            MyMonoBehaviour.Callback openReceived = () => {
                MyMonoBehaviour.Callback closeComeback = () => {
                    source.Close(true, true);
                };
                ShowComebackLoginBonusReceived(bonus, callback, closeComeback);
            };

            source.SetReward(bonus);
            source.SetOpenReceivedCallback(openReceived);
            source.Open();
            SetPopup(prefab);
        }

        /// <summary>
        /// Received window for the comeback bonus. Any build failure continues at once, and its
        /// close handle continues the startup sequence.
        /// </summary>
        private void ShowComebackLoginBonusReceived(SpecialLoginBonusVO bonus, MyMonoBehaviour.Callback callback, MyMonoBehaviour.Callback closeComebackCallback) {
            GameObject prefab = ComebackLoginBonusReceived.Build();
            if (prefab == null) {
                MyMonoBehaviour.SafePerform(callback);
                return;
            }
            ComebackLoginBonusReceived window = prefab.GetComponent<ComebackLoginBonusReceived>();
            if (window == null) {
                Destroy(prefab);
                MyMonoBehaviour.SafePerform(callback);
                return;
            }
            var listeners = new Dictionary<string, MyMonoBehaviour.Callback>() {
                { ComebackLoginBonusReceived.CLOSE_HANDLE, callback}
            };

            window.SetListeners(listeners);
            window.Open(bonus, closeComebackCallback);
            SetPopup(prefab);
        }
        #endregion

        /// <summary>
        /// Collabo level window. As in the normal path, the selected shop is stored first. After
        /// the opening animation for the active collabo shop, the buttons are disabled while the
        /// next-level open animation plays. When it plays, the first-time food picture and food
        /// windows follow, then the buttons come back, the shop is marked as seen and the collabo
        /// stage tutorial runs. If no animation plays, the buttons come back at once.
        /// </summary>
        private void ShowCollaboSelectLevelWindow(int shopCode, List<CollaboRewardVO> rewards) {
            m_homeProxy.SetSelectedShopCode(shopCode);
            m_homeProxy.ConfirmLevel(shopCode);

            GameObject go = CollaboSelectLevel.Build();
            if (go == null) {
                return;
            }
            m_collaboSelectLevel = MyMonoBehaviour.GetComponent<CollaboSelectLevel>(go, false);
            if (m_collaboSelectLevel == null) {
                return;
            }
            MyMonoBehaviour.Callback close = new MyMonoBehaviour.Callback(CloseSelectLevel);
            ShopProgressVO progress = m_homeProxy.GetShopProgressVO(shopCode);

            var listeners = new Dictionary<string, MyMonoBehaviour.Callback>() {
                { CollaboSelectLevel.CLOSE_HANDLE, close },
                { CollaboSelectLevel.HOME_HANDLE, close },
                { CollaboSelectLevel.DETAIL_HANDLE, OpenCollaboBanner },
                { CollaboSelectLevel.FINISHED_START_ANIMATION, () => {
                    EnabledHome(false);
                    if (m_collaboProxy.IsCollabo(shopCode)) {
                        m_collaboSelectLevel.DisableButton();
                        if (!m_collaboSelectLevel.PlayNextLevelOpenAnimation(() => {
                            GotFoodPictureWindowLauncher(() => {
                                GotFoodWindowLauncher(() => {
                                    m_collaboSelectLevel.EnableButton();
                                    // Marked only after both launchers have run, because each one
                                    // checks isFirstTime and would skip its window if the code
                                    // were stored earlier.
                                    applyFirstTime(shopCode);
                                    OpenTutorialWindow(TutorialMasterVO.TutorialScene.COLLABO_STAGE_START);
                                });
                            });
                        })) {
                            m_collaboSelectLevel.EnableButton();
                        }
                    }
                }},
                { CollaboSelectLevel.FACEBOOK_HANDLE, () => {
                    OnShareFacebook(() => {
                        if (m_collaboSelectLevel != null) {
                            m_collaboSelectLevel.UpdateSnsGemIcon();
                        }
                    });
                }},
                { CollaboSelectLevel.TWITTER_HANDLE, () => {
                    OnShareTwitter(() => {
                        if (m_collaboSelectLevel != null) {
                            m_collaboSelectLevel.UpdateSnsGemIcon();
                        }
                    });
                }},
                { CollaboSelectLevel.LINE_HANDLE, () => {
                    OnShareLine(() => {
                        if (m_collaboSelectLevel != null) {
                            m_collaboSelectLevel.UpdateSnsGemIcon();
                        }
                    });
                }},
            };

            m_collaboSelectLevel.SetShopProgressVO(progress);
            m_collaboSelectLevel.SetListeners(listeners);
            m_collaboSelectLevel.SetOnSelected(OnSelectedLevelCollaboration);
            m_collaboSelectLevel.SetFoodUpgradeMasters(m_masterProxy.GetFoodUpgradeMastersWithoutBonusCollabo(shopCode));
            // The third argument tells the window whether this is the first visit.
            m_collaboSelectLevel.SetStageProgress(progress.GetHighestCleardLevel(), 0, isFirstTime(shopCode));
            m_collaboSelectLevel.Open(true);
            SetPopup(go);
        }

        /// <summary>
        /// A first visit means the stored previous collabo shop differs from this one and the shop
        /// has no cleared level, or no progress at all. For example, stored 12, shop 15 and highest
        /// cleared 0 gives true; with cleared 3 it gives false; with stored 15 it gives false.
        /// </summary>
        private bool isFirstTime(int shopCode) {
            int prevShopCode = GamePrefs.GetInt("PrevCollaboShopCode");
            if (prevShopCode != shopCode) {
                ShopProgressVO progress = m_homeProxy.GetShopProgressVO(shopCode);
                if (progress == null) {
                    return true;
                } else if (progress.GetHighestCleardLevel() > 0) {
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Stores the shop code so isFirstTime returns false for it from now on.
        /// </summary>
        private void applyFirstTime(int shopCode) {
            int prevShopCode = GamePrefs.GetInt("PrevCollaboShopCode");
            if (prevShopCode != shopCode) {
                GamePrefs.SetInt("PrevCollaboShopCode", shopCode);
            }
        }

        /// <summary>
        /// A collabo level choice goes straight to the stage, with no ranking window.
        /// </summary>
        private void OnSelectedLevelCollaboration(int level, bool isExtra) {
            m_homeProxy.SetSelectedShopLevel(level);
            m_homeProxy.SetIsExtra(isExtra);
            m_homeProxy.GetSelectedShopLevel();
            GotoShop();
        }
        #region OpenSaleWindow
        /// <summary>
        /// Decides whether the sale window opens, at most once per calendar day. It says no during
        /// a tutorial, or when there is no campaign with an expiry above 0. The time stored under
        /// X-App-Time is compared with the last stored open time, and a missing or unparsable value
        /// counts as a new day. On a new day the current time is stored and true is returned. For
        /// example, a last open at noon and now the same evening gives false, while now the next
        /// morning gives true.
        /// </summary>
        private bool IsOpenSaleWindow() {
            if (m_isTutorial == true) {
                return false;
            }
            var campaign = GemShopProxy.getInstance.GetCampaign();
            if (campaign == null || campaign.GetExpire() <= 0) {
                return false;
            }
            string timestamp = GamePrefs.GetString("X-App-Time", string.Empty);
            string lastOpenTime = GamePrefs.GetString("LastSaleWindowOpenTime", string.Empty);
            if (lastOpenTime == string.Empty) {
                GamePrefs.SetString("LastSaleWindowOpenTime", timestamp);
                return true;
            }
            long time;
            long lastOpen;
            if (!long.TryParse(timestamp, out time) || !long.TryParse(lastOpenTime, out lastOpen)) {
                GamePrefs.SetString("LastSaleWindowOpenTime", timestamp);
                return true;
            }
            DateTimeOffset day = Core.Utils.ToUnixTime(time);
            DateTimeOffset lastOpenDay = Core.Utils.ToUnixTime(lastOpen);
            // Only the year, month and day are compared, so the time within the day doesn't
            // matter.
            if (day.Year != lastOpenDay.Year || day.Month != lastOpenDay.Month || day.Day != lastOpenDay.Day) {
                GamePrefs.SetString("LastSaleWindowOpenTime", timestamp);
                return true;
            }
            return false;
        }
        #endregion

        /// <summary>
        /// First-visit food picture window for the collabo. It is skipped when this isn't the first
        /// visit, when there is no level-0 foodstuff, or when that foodstuff has neither an image
        /// name nor a URL. When the window opens, the callback runs from its OK button; if it
        /// couldn't be built, the callback runs at once.
        /// </summary>
        private void GotFoodPictureWindowLauncher(System.Action callback) {
            int displayShopCode = m_collaboProxy.ShopCode;
            if (!isFirstTime(displayShopCode)) {
                callback();
            } else {
                FoodstuffMasterVO foodstuffMaster = m_collaboProxy.CollaboVO.FoodstuffMVOs.FirstOrDefault(mvo => mvo.GetLevel() == 0);
                if (foodstuffMaster == null) {
                    callback();
                } else if (string.IsNullOrEmpty(foodstuffMaster.GetImageName()) && string.IsNullOrEmpty(foodstuffMaster.GetImageUrl())) {
                    callback();
                } else {
                    if (ShowCollaboAddClbfoodWindow(callback, foodstuffMaster.GetImageUrl(), foodstuffMaster.GetImageName())) {
                        return;
                    } else {
                        callback();
                    }
                }
            }
        }

        /// <summary>
        /// First-visit new food window. The level-0 foodstuff is shown unless it is missing or a
        /// bonus, with the same callback rule as the picture window.
        /// </summary>
        private void GotFoodWindowLauncher(System.Action callback) {
            int displayShopCode = m_collaboProxy.ShopCode;
            if (!isFirstTime(displayShopCode)) {
                callback();
            } else {
                FoodstuffMasterVO foodstuffMaster = m_collaboProxy.CollaboVO.FoodstuffMVOs.FirstOrDefault(mvo => mvo.GetLevel() == 0);
                if (ShowGotFoodWindowCollaboration(foodstuffMaster, callback)) {
                    return;
                } else {
                    callback();
                }
            }
        }

        /// <summary>
        /// Returns whether the window opened, so the caller knows whether its callback now runs
        /// from the OK button.
        /// </summary>
        private bool ShowCollaboAddClbfoodWindow(System.Action callback, string url, string text) {
            GameObject prefab = CollaboAddClbfoodWindow.Build();
            CollaboAddClbfoodWindow source = MyMonoBehaviour.GetComponent<CollaboAddClbfoodWindow>(prefab, false);
            if (source == null) {
                if (prefab != null) {
                    Destroy(prefab);
                }
                return false;
            }
            var listeners = new Dictionary<string, MyMonoBehaviour.Callback>() {
                { CollaboAddClbfoodWindow.OK_HANDLE, () => {
                    callback();
                } },
            };
            source.SetListeners(listeners);
            source.SetParams(url, text);
            SetPopup(prefab);
            return true;
        }

        /// <summary>
        /// Returns false for a missing or bonus foodstuff or a failed build. Returns true once the
        /// window is registered and OK will run the callback.
        /// </summary>
        private bool ShowGotFoodWindowCollaboration(FoodstuffMasterVO foodstuffMaster, System.Action callback) {
            if (foodstuffMaster == null) {
                return false;
            }
            if (foodstuffMaster.IsBonus()) {
                return false;
            }
            GameObject prefab = AddFoodWindow.Build();
            AddFoodWindow source = MyMonoBehaviour.GetComponent<AddFoodWindow>(prefab, false);
            if (source == null) {
                if (prefab != null) {
                    Destroy(prefab);
                }
                return false;
            }
            var listeners = new Dictionary<string, MyMonoBehaviour.Callback>() {
                { AddFoodWindow.OK_HANDLE, () => {
                    callback();
                } },
            };

            source.SetListeners(listeners);
            source.SetFoodstuffMaster(foodstuffMaster);
            SetPopup(prefab);
            return true;
        }
    }
}
