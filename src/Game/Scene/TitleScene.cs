/*
 * Drives the title screen: on start it picks the connection server, loads the platform asset
 * bundles and relocalizes every text under the scene, then loads the stored user and sets up
 * buttons, music and the first-launch movie. Tapping start walks a chain of gates (guidelines,
 * language choice with license agreement, name registration); each agreement handler saves its
 * flag in GamePrefs and re-enters OnGameStart until a user check passes and the home scene loads.
 * Side buttons cover data recovery, device transfer through a locally written HTML page, support,
 * a full asset download and the Facebook link. Most handlers rely on the proxies and user cached
 * by InitParams, so they assume the startup chain has finished.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Core;
using Game.Common;
using static Game.Common.Definitions;
using Game.Lib;
using Game.Model;
using Game.VO;
using Game.View;
using Game.View.Common;
using Game.View.TitleParts;
using Game.Assets;

namespace Game.Scene
{
    public class TitleScene : BaseScene
    {
        /// <summary>
        /// 空き容量足りなくて起動を拒否するサイズ.
        /// </summary>
        /// <remarks>
        /// 端末上に空き領域がない場合新規増改築セーブでフリーズする点の回避対応。端末空き領域が100MB未満を基準とする
        /// </remarks>
        private const ulong REJECT_STORAGE_FREE_SPACE = 104857600 ;

        /// <summary>
        /// ガイドライン同意キー.
        /// </summary>
        private const string AGREED_GUIDELINES = "TitleScene.AgreedGuidelines";

        /// <summary>
        /// エンドユーザーライセンス同意キー.
        /// </summary>
        private const string AGREED_END_USER_LICENSE = "TitleScene.AgreedEndUserLicense";

        /// <summary>
        /// ムービー表示キー.
        /// </summary>
        private const string SHOW_MOVIE = "TitleScene.SHOW_MOVIE";

        /// <summary>
        /// ムービー名.
        /// </summary>
        private const string MOVIE_NAME = "tim_170330_v10_vbr_2.mp4";

        /// <summary>
        /// 選択済み言語キー.
        /// </summary>
        private const string SELECTED_LANGUAGE = "TitleScene.SELECTED_LANGUAGE";

        /// <summary>
        ///すべてデータダウンロード済みアセットバンドルバージョンキー.
        /// </summary>
        private const string ALL_DOWNLOADED_ASSET_VERSION = "TitleScene.ALL_DOWNLOADED_ASSET_VERSION";

        //////////////////////////////////////////////
        /// Members
        //////////////////////////////////////////////
        [SerializeField]
        private Button m_recoveryButton;

        [SerializeField]
        private Button m_changeDeviceButton;

        [SerializeField]
        private Button m_queryButton;

        [SerializeField]
        private Button m_loginButton;

        [SerializeField]
        private Button m_logoutButton;

        [SerializeField]
        private Text m_version;

        [SerializeField]
        private Text m_uuid;

        [SerializeField]
        private GameObject m_titleLogoJ;

        [SerializeField]
        private GameObject m_titleLogoW;

        /// <summary>
        /// Kept disabled by Initialize and enabled only in InitParams, so the title animation
        /// starts after loading and localization finish.
        /// </summary>
        [SerializeField]
        private Animator m_titleAnimation;

        /// <summary>
        /// Interactable only while the recorded fully downloaded asset version differs from a
        /// non-zero current version; see SetButtons.
        /// </summary>
        [SerializeField]
        private Button m_allDownloadButton;

        /// <summary>
        /// Cached from RootProxy in InitParams; nothing assigns these before then.
        /// </summary>
        private RootProxy m_rootProxy;
        private UserProxy m_userProxy;
        private MasterProxy m_masterProxy;
        /// <summary>
        /// Snapshot taken once after LoadUser in InitParams; ExistUser asks the proxy each time
        /// instead of reading this field.
        /// </summary>
        private UserVO m_user;
        /// <summary>
        /// Guards GotoHomeScene so repeated taps or callbacks start the user check only once; only
        /// InitParams sets it back to false.
        /// </summary>
        private bool m_runGotoHomeScene;
        /// <summary>
        /// Scene-load operation handed back by LoadScene; it is allowed to activate only once
        /// m_closeTitleScene is also true.
        /// </summary>
        private AsyncOperation m_nextSceneAsync;
        /// <summary>
        /// Set by the loading screen's close-animation callback; together with m_nextSceneAsync it
        /// gates activation in LoadHomeComplete.
        /// </summary>
        private bool m_closeTitleScene;

        public TitleScene()
        {
        }

        //////////////////////////////////////////////
        /// Method
        //////////////////////////////////////////////
        protected override void Initialize()
        {
            // Startup state: animation stopped, Facebook buttons hidden and user-dependent buttons
            // disabled until InitParams knows whether a user exists.
            SetEnable(m_titleAnimation, false);

            // The flag is fixed at false, so the W logo is shown and the J logo hidden.
            bool isJapanese = false;
            SetActive(m_titleLogoJ, isJapanese);
            SetActive(m_titleLogoW, !isJapanese);

            SetActive(m_loginButton, false);
            SetActive(m_logoutButton, false);

            SetInteractable(m_recoveryButton, false);
            SetInteractable(m_queryButton, false);

            // The indicator stays up across the whole asynchronous startup chain and is cleared in
            // LoadedInitializeApis.
            ShowNowLoading(true);

            // Both outcomes continue to LoadAssetVersions; on failure the hosts RootProxy already
            // had are kept.
            LoadConnectionServer(
                (string ap_server, string cdn_server) =>
                {
                    //指定サーバーへ切り替える
                    RootProxy.ServerHost = ap_server;
                    RootProxy.CdnServerHost = cdn_server;
                    RootProxy.DbName = ap_server;
                    // Reload runs only after all three values are assigned, so it sees the new
                    // server settings together.
                    RootProxy.Reload();
                    LoadAssetVersions();
                },
                () =>
                {
                    //何らかの原因で取得失敗
                    LoadAssetVersions();
                }
            );
        }

        //アセットバージョン関連までロード
        private void LoadAssetVersions()
        {
            ShowNowLoading(true);

            //ターゲットプラットフォーム読み込み
            AssetBundlesStorehouse.GetInstance.LoadTargetAssetBundles(() => { ChangeLanguage(); });
        }

        //言語を切り替え
        private void ChangeLanguage()
        {
            // When every text has been reloaded the coroutine's callback hands over to
            // LoadedInitializeApis.
            StartCoroutine(ChangeLanguageWithCoroutine(() => { LoadedInitializeApis(); }));
        }

        //初期化アイテムの読み込み後に実行
        private void LoadedInitializeApis()
        {
            ShowNowLoading(false);

            // InitParams runs only after the language masters and texts are ready.
            InitParams();
        }

        //言語を切り替え
        private IEnumerator ChangeLanguageWithCoroutine(Common.MyMonoBehaviour.Callback callback)
        {
            var masterProxy  = RootProxy.GetInstance.GetMasterProxy();
            var userProxy = RootProxy.GetInstance.GetUserProxy();

            // If either proxy is missing the language work is skipped, but the callback still
            // fires so startup goes on.
            if (masterProxy == null || userProxy == null)
            {
                Common.MyMonoBehaviour.SafePerform(callback);
                yield break;
            }

            // Waits for the bundled language masters before reading the user's language from the
            // proxy.
            yield return masterProxy.CreateBundleLanguageMasters();

            //言語を取ってくる
            var language = (int)userProxy.GetOwnLanguage();
            //取得した言語でOwnlanguageを作っておく
            masterProxy.CreateOwnLanguages((LanguageMasterVO.LANGUAGE)(int)Enum.ToObject(typeof(LanguageMasterVO.LANGUAGE), language));

            //言語切り分け
            //background-locと一緒だが、再ダウンロードと切りわけ
            var texts = gameObject.GetComponentsInChildren<LocalizeText>(true);

            // Texts were gathered including inactive children; each one reloads on its own frame,
            // so a long list spreads across many frames before the callback.
            foreach (var text in texts)
            {
                if (text != null)
                {
                    text.Relead();
                    yield return null;
                }
            }

            // Reached only after every LocalizeText has been reloaded.
            Common.MyMonoBehaviour.SafePerform(callback);                                       
        }

        //各々の初期化
        private void InitParams()
        {
            SetEnable(m_titleAnimation, true);

            m_rootProxy = RootProxy.GetInstance;
            m_masterProxy = m_rootProxy.GetMasterProxy();
            m_userProxy = m_rootProxy.GetUserProxy();
            // LoadUser comes before GetUser so m_user holds the stored data.
            m_userProxy.LoadUser();
            m_user = m_userProxy.GetUser();

            // Button state needs m_userProxy, which is assigned only just above.
            SetButtons();

            GemShopProxy.getInstance.Init();

            SoundManager.getInstance.PlayBgm(SoundManager.Bgm.Home);

            // ストレージ空き容量がしきい値を下回っていたら起動を弾く
            CheckStorageFreeSpace();

            // Pre-builds the name window with country, constellation, animal and food master lists
            // so ShowInputName can open it later.
            PrepareInputName();

            // Cleared here so a fresh title visit can go home again.
            m_runGotoHomeScene = false;

            // The movie plays only on first launch; the flag is saved before playing, so a skipped
            // or interrupted movie is not shown again.
            if (!GamePrefs.GetBool(SHOW_MOVIE, false))
            {
                GamePrefs.SetBool(SHOW_MOVIE, true);
                OnPlayMovie();
            }

            SetVersionAndContactId();

            SetButtons();
        }

        //ボタンの初期化
        private void SetButtons()
        {
            // New users see neither Facebook button; otherwise exactly one of login or logout is
            // shown.
            UpdateFacebookButton();
            var existUser = ExistUser();
            
            // 新規の場合は出ない
            SetInteractable(m_recoveryButton, existUser);
            // Recovery and support need a registered user.
            SetInteractable(m_queryButton, existUser);
            
            // すべてダウンロードの項目.
            var downloadedVersion = GamePrefs.GetInt(ALL_DOWNLOADED_ASSET_VERSION, 0);    // ダウンロード済みアセットバージョン、未ダウンロードに0を入れるのでデフォルトを0にする.
            var currentVersion = DownloadProxy.GetCurrentAssetVersion();    // 現在のアセットバージョン.
            // Example: never downloaded (0) with current 12 enables the button; saved 12 with
            // current 12 disables it; current 0 disables it whatever was saved.
            var enableAllDownload = currentVersion != 0 && downloadedVersion != currentVersion; // ダウンロード済みバージョンと現在のバージョンが違うなら有効化.
            SetInteractable(m_allDownloadButton, enableAllDownload);
        }

        //戻るキーが押されたら終了ポップアップ表示
        protected override void OnBackKey()
        {
            // The back key on this screen asks to quit the application instead of navigating.
            QuitApplicationAlert();
        }

        /// <summary>
        /// ストレージ空き容量のチェック
        /// </summary>
        private void CheckStorageFreeSpace()
        {
            // Threshold is 100 × 1024 × 1024 bytes. Only an alert with an empty message is opened;
            // InitParams carries on with its setup afterwards.
            if (GameUtils.GetStorageFreeSpace() < REJECT_STORAGE_FREE_SPACE)
            {
                var window = CommonAlertWindow.Build(string.Empty);
                // If the window or its component cannot be built the check ends silently.
                if (window == null)
                {
                    return;
                }

                var script = window.GetComponent<CommonAlertWindow>();
                if (script == null)
                {
                    return;
                }
                script.Open();
            }
        }

        public void OnPlayMovie()
        {
            // CancelOnInput lets a tap end the movie early.
            var completed = Handheld.PlayFullScreenMovie(MOVIE_NAME, Color.black, FullScreenMovieControlMode.CancelOnInput);
        }

        /// <summary>
        /// Facebookと連携しているかどうか.
        /// </summary>
        private bool IsLinkedFacebook()
        {
            // Linked only when the proxy's flag is set and the current user exists with a
            // non-empty Facebook ID; any one missing counts as not linked.
            if(!m_userProxy.IsLinkedFacebook())
            {
                return false;
            }

            var user = m_userProxy.GetUser();
            if (user == null)
            {
                return false;
            }
            if (string.IsNullOrEmpty(user.GetFacebookId()))
            {
                return false;
            }

            return true;
        }

        //Facebook連携状況に合わせてボタンの表示を切り替える
        private void UpdateFacebookButton()
        {
            // 新規の場合はすべて非表示
            if (!ExistUser())
            {
                SetActive(m_loginButton,  false);
                SetActive(m_logoutButton, false);
                return;
            }
            
            if (!IsLinkedFacebook())
            {
                SetActive(m_loginButton, true);
                SetActive(m_logoutButton, false);          
            }
            else
            {
                SetActive(m_loginButton, false);
                SetActive(m_logoutButton, true);
            }
        }

        public void OnGameStart()
        {
            SoundManager.getInstance.PlaySe(SoundManager.Se.Tap);

            // Gates are checked in order and every agreement handler calls OnGameStart again, so
            // one tap advances past each gate already met. Example: fresh install, guidelines
            // unset → ShowGuidelines saves the flag at once → re-entry finds the license unset →
            // language or license window opens and the chain waits for input.
            if (!GamePrefs.GetBool(AGREED_GUIDELINES, false))
            {
                ShowGuidelines();
            }
            else if (!GamePrefs.GetBool(AGREED_END_USER_LICENSE, false))
            {
                ShowEndUserLicenseRegist();
            }
            else if (!ExistUser())
            {
                ShowInputName();
            }
            else
            {
                GotoHomeScene();
            }
        }

        public void OnRecovery()
        {
            SoundManager.getInstance.PlaySe(SoundManager.Se.Tap);
            // The window's confirm action runs RunRecovery, which resets the bundles and reloads
            // this scene.
            var win = Recovery.Build();

            if (win == null)
            {
                return;
            }

            var script = Common.MyMonoBehaviour.GetComponent<Recovery>(win, false);
            if (script != null)
            {
                script.SetOnRecovery(() => { RunRecovery(); });
                SetPopup(win);
            }
        }

        public void OnChangeDevice()
        {
            // Does nothing before InitParams has loaded the user.
            if (m_user == null)
            {
                return;
            }

            GameObject window = WebViewWindow.Build(string.Empty);
            WebViewWindow script = Common.MyMonoBehaviour.GetComponent<WebViewWindow>(window, false);

            if (script == null)
            {
                return;
            }

            /* サーバーでの登録状況に合わせて更新・登録の処理を切り分ける */
            string bridge_api      = string.Empty;
            string bridge_html_pas = string.Empty;

            // Registered users get the registration API and page; a device without a user first
            // receives a fresh UUID and uses the update API and page.
            if (ExistUser())
            {
                bridge_api      = GameUrls.BRIDGE_BACKUP_REG_URL;
                bridge_html_pas = Path.Combine(UnityUtils.GetPersistentDataPath(), "change_device_reg.html");
            }
            else
            {
                m_user.SetUUID(Utils.CreateUUID());
                bridge_api      = GameUrls.BRIDGE_BACKUP_UPDATE_URL;
                bridge_html_pas = Path.Combine(UnityUtils.GetPersistentDataPath(), "change_device_update.html");
            }

            // BRIDGE_URL plus the API string is the format, with the device type filling its
            // placeholder.
            string url   = string.Format(GameUrls.BRIDGE_URL + bridge_api, GameUtils.GetDeviceType());

            Dictionary<string, string> data = new Dictionary<string, string>();
            // Only the UUID is posted; for a new user it is the one just generated.
            data.Add("UUID", m_user.GetUUID());

            // The page is written under the persistent data path and then opened through a file
            // URL, so it must be written before Open.
            Utils.CreatePostHtml(bridge_html_pas, url, data);
            script.Open("file://" + bridge_html_pas);
            // On close, OnChangedDevice tries to pull the transferred data.
            script.SetOnClose(() => { OnChangedDevice(); });

            SetPopup(window);
        }

        private void OnChangedDevice()
        {
            // A registered user skips recovery; only a device without a user loads the transferred
            // data and then goes home on success.
            if (ExistUser())
            {
                return;
            }

            ShowNowLoading(true);
            StartCoroutine(m_userProxy.RecoveryData(RecoveriedUserData, RecoveriedError));
        }

        private void RecoveriedUserData()
        {
            ShowNowLoading(false);
            GotoHomeScene();
        }

        private void RecoveriedError()
        {
            // Failure only hides the indicator and leaves the player on the title.
            ShowNowLoading(false);
        }

        public void OnQuery()
        {
            SoundManager.getInstance.PlaySe(SoundManager.Se.Tap);
            var proxy = RootProxy.GetInstance.GetUserProxy();
            if (proxy == null) {
                return; }
            
            ShowNowLoading(true);
            
            // Both callbacks hide the indicator; only a successful tag lookup opens the support
            // page.
            proxy.LoadBridgeUserNativeTagName(
                tag =>
                {
                    ShowNowLoading(false);
                    ShowSupport(tag);
                },
                () =>
                {
                    ShowNowLoading(false);
                }
            );
        }

        private void ShowSupport(string tag)
        {
            var window = WebViewWindow.Build(string.Empty);
            var script = Common.MyMonoBehaviour.GetComponent<WebViewWindow>(window, false);

            if (script == null)
            {
                return;
            }

            // The tag and a keyword derived from it are posted to the support URL through a
            // locally written page, as in OnChangeDevice.
            string keyword = GameUtils.GetSupportKeyword(tag);
            string html    = Path.Combine(UnityUtils.GetPersistentDataPath(), "support.html");

            var data = new Dictionary<string, string>();
            data.Add("tagname", tag);
            data.Add("k", keyword);
            
            Utils.CreatePostHtml(html, GameUrls.GetSupportUrl(), data);
            script.Open("file://" + html);       
            SetPopup(window);
        }

        /// <summary>
        /// データDLボタン押下時の動作
        /// </summary>
        public void OnDownloadData()
        {
            PlaySe(SoundManager.Se.Tap);

            // Only the yes choice has an action; no passes null.
            ShowDataDownloadWindow(
                () => { StartDownload(); },
                null
            );
        }

        private void ShowDataDownloadWindow(Common.MyMonoBehaviour.Callback onYes, Common.MyMonoBehaviour.Callback onNo)
        {
            var win = Common.MyMonoBehaviour.GetComponent<DataDownloadWindow>(DataDownloadWindow.Build(), true);
            if (win == null) { return; }
            
            // Callbacks are keyed by the window's own handle constants.
            var cdic = new Dictionary<string, Common.MyMonoBehaviour.Callback>()
            {
                { DataDownloadWindow.YES_HANDLE, onYes  },
                { DataDownloadWindow.NO_HANDLE , onNo   },
            };
            
            win.SetListeners(cdic);
            SetPopup(win);      
        }
        
        public void OnInfomation()
        {
            // Uses the vertical web view prefab; the URL is chosen from the system language mapped
            // from the user's language.
            var window = WebViewWindow.Build("Prefab/Common/Window/VerticalWebViewWindow");
            var script = Common.MyMonoBehaviour.GetComponent<WebViewWindow>(window, false);

            if (script == null)
            {
                return;
            }
            var language = m_userProxy.GetOwnLanguage();
            script.Open(GameUrls.GetInfomationUrl(LanguageMasterVO.GetOwnSystemLanguage(language)));
            SetPopup(window);
        }

        /// <summary>
        /// 全データダウンロード実行
        /// </summary>
        private void StartDownload()
        {
            // The indicator stays up through both bundle loads until OnFinishDownload.
            ShowNowLoading(true);

            //ターゲットプラットフォーム読み込み
            AssetBundlesStorehouse.GetInstance.LoadTargetAssetBundles(() => { DownloadAssetBundles(); });
        }

        /// <summary>
        /// アセットの読み込み処理
        /// </summary>
        private void DownloadAssetBundles()
        {
            // Loads every bundle in COMMON_ASSETBUNDLES, then finishes in OnFinishDownload.
            AssetBundlesStorehouse.GetInstance.LoadAllAssetbundles(AssetBundlesStorehouse.COMMON_ASSETBUNDLES, () => { OnFinishDownload(); });
        }

        /// <summary>
        /// ダウンロード完了
        /// </summary>
        private void OnFinishDownload()
        {
            LocalizeText.LoadedAllFont();
            // 現在のアセットバージョンを保存しておく
            GamePrefs.SetInt(ALL_DOWNLOADED_ASSET_VERSION, DownloadProxy.GetCurrentAssetVersion());
            SetInteractable(m_allDownloadButton, false);
            ShowNowLoading(false);
        }

        public void OnLogIn()
        {
            ShowNowLoading(true);

            // Login chain: login, then fetch user info, then link on the server; each step's error
            // handler shows the common error, refreshes the buttons and hides the indicator.
            m_userProxy.RequestFacebookLogin(OnRequestFacebookLogin, OnErrorRequestFacebookLogin);
        }

        public void OnLogOut()
        {
            ShowNowLoading(true);

            // Success and failure both refresh button visibility and hide the indicator.
            m_userProxy.RequestUnlinkFacebook(OnRequestUnlinkFacebook, OnErrorRequestUnlinkFacebook);
        }

        private void OnRequestUnlinkFacebook()
        {
            UpdateFacebookButton();
            ShowNowLoading(false);
        }

        private void OnErrorRequestUnlinkFacebook()
        {
            ShowCommonErrorWindow();
            UpdateFacebookButton();
            ShowNowLoading(false);
        }

        private void OnRequestFacebookLogin()
        {
            ShowNowLoading(true);

            m_userProxy.RequestFacebookUserInfo(OnRequestFacebookUserInfo, OnErrorRequestFacebookUserInfo);
        }

        private void OnErrorRequestFacebookLogin()
        {
            ShowNowLoading(false);
            ShowCommonErrorWindow();
            UpdateFacebookButton();
        }

        private void OnRequestFacebookUserInfo(FacebookResponseDataElements.ResponseUserInfo response)
        {
            // Sends the Facebook id and profile picture URL to the server link request.
            m_userProxy.RequestLinkFacebook(response.id, response.picture.data.url, OnRequestLinkFacebook, OnErrorRequestLinkFacebook);
        }

        private void OnErrorRequestFacebookUserInfo()
        {
            ShowCommonErrorWindow();
            UpdateFacebookButton();
            ShowNowLoading(false);
        }

        private void OnRequestLinkFacebook()
        {
            UpdateFacebookButton();
            ShowNowLoading(false);
        }

        private void OnErrorRequestLinkFacebook()
        {
            ShowNowLoading(false);
            ShowCommonErrorWindow();
            UpdateFacebookButton();
        }

        private void GotoHomeScene()
        {
            // Later calls return at once until InitParams resets the flag.
            if (m_runGotoHomeScene)
            {
                return;
            }
            m_runGotoHomeScene = true;

            ShowNowLoading(true);

            #region ユーザーチェック
            UserCheck();
            #endregion
        }

        /// <summary>
        /// サーバー先取得叩き直し
        /// </summary>
        private void LoadConnectionServer(System.Action<string, string> callback, Common.MyMonoBehaviour.Callback error)
        {
            // Runs the proxy's coroutine on this component; success forwards both hosts unchanged
            // and failure goes through SafePerform.
            StartCoroutine(
                Model.RootProxy.GetInstance.GetUserProxy().LoadConnectionServer(
                    (ap, cdn) => { callback(ap, cdn); },
                    () => { Common.MyMonoBehaviour.SafePerform(error); }));
        }

        //接続先サーバーの読み込みが終わった
        private void LoadedConnectionServer(string connectionServer)
        {
            // Saves the server under a fixed prefs key and switches the host before checking the
            // user; this path does not pass through the GotoHomeScene guard.
            GamePrefs.SetString("UserSettingKeys.CONNECTION_SERVER", connectionServer);
            RootProxy.ServerHost = connectionServer;

            UserCheck();
        }

        //ユーザーを調査
        //前段のサーバー指定を通っている状態で調査に移行したい
        private void UserCheck()
        {
            // On success CheckedUser loads home; on failure NessesaryLoadError reports the
            // download failure.
            StartCoroutine(m_userProxy.CheckUser(CheckedUser, NessesaryLoadError, true));
        }

        //ユーザ調査の完了イベント
        private void CheckedUser()
        {
            ShowNowLoading(false);

            // Scene load and loading screen start together; whichever of the load callback or the
            // close animation finishes last calls LoadHomeComplete with both conditions met.
            LoadScene(SCENE_NAME_GOTO_HOME, LoadLevelOnComplete);
            BaseScene.ShowLoading(true, TipsMasterVO.DisplayScene.GotoHome);
            var loading = Loading.GetCurrentSource();
            // Without a current loading source the close flag is never set here, so activation
            // waits.
            if (loading != null)
            {
                loading.CloseAnimation(() => { m_closeTitleScene = true; LoadHomeComplete(); });
            }
        }

        //ユーザ調査中に止まった
        private void NessesaryLoadError()
        {
            BaseScene.GameDataDownloadFailed();
            ShowNowLoading(false);
        }

        // Home画面の読み込み完了通知
        private void LoadLevelOnComplete(AsyncOperation async)
        {
            // Stores the operation, then checks whether the close animation has already finished.
            m_nextSceneAsync = async;
            LoadHomeComplete();
        }

        // Titleシーン終了のチェック
        private void LoadHomeComplete()
        {
            // Example: load finishes first → m_closeTitleScene is false → returns; later the
            // animation callback sets the flag and calls again → activation allowed.
            if (m_nextSceneAsync == null || m_closeTitleScene == false)
            {
                return;
            }

            // 非同期処理を実行
            m_nextSceneAsync.allowSceneActivation = true;
        }

        private void RegisterUserInfo(UserVO.Info userInfo)
        {
            // Builds own-language data from the chosen language before registering; each call
            // registers with a new UUID.
            m_masterProxy.CreateOwnLanguages((LanguageMasterVO.LANGUAGE)(int)Enum.ToObject(typeof(LanguageMasterVO.LANGUAGE), userInfo.language));
            m_userProxy.UserRegistration(Core.Utils.CreateUUID(), userInfo, OnRegisterUserInfo, OnErrorRegisterUserInfo);
        }

        private void OnRegisterUserInfo()
        {
            ShowNowLoading(false);
            GotoHomeScene();
        }

        private void OnErrorRegisterUserInfo(ErrorCode code)
        {
            ShowNowLoading(false);
            // An invalid name gets its own localized alert so the user can retry; every other code
            // shows the common error.
            switch (code)
            {
                case ErrorCode.User_InvalidNameError:
                    AlertBox.Create(AlertBox.ALERTBOX_TYPE.OK, Core.Utils.GetLocalizationString("ERROR_35_NYURYOKUSARETANAMAEHASHIYOSURUKOTOGADEKIMASENBETSUNONAMAEONYURYOKUSHITEKUDASAI"));
                    break;
                default:
                    ShowCommonErrorWindow();
                    break;
            }
        }

        /// <summary>
        /// ユーザーの存在チェック.
        /// </summary>
        /// <returns>有効なら <c>true</c>、それ以外は <c>false</c>.</returns>
        private bool ExistUser()
        {
            var user = m_userProxy.GetUser();
            if (user == null)
            {
                return false;
            }

            // A user exists only with an id above zero; a null user or id 0 counts as new.
            return user.GetId() > 0;
        }

        private void ShowGuidelines()
        {
            // No guideline window is shown; agreement is recorded at once.
            OnGuidelinesAgree();
        }

        private void OnGuidelinesAgree()
        {
            // Saving first keeps OnGameStart from coming back to this gate.
            GamePrefs.SetBool(AGREED_GUIDELINES, true);
            OnGameStart();
        }

        private void ShowEndUserLicenseRegist()
        {
            //言語設定を選択していなかったら言語設定後にEULAの表示 
            // 最初に選択した言語が反映されます.
            if(GamePrefs.GetBool(SELECTED_LANGUAGE, false) == false)
            {
               // SelectedLanguage calls this method again once a language is chosen.
               ShowSelectLanguage();
               return;
            }

            GameObject window = EndUserLicense.Build();
            if (window == null)
            {
                UnityEngine.Object.Destroy(window);
                return;
            }
            EndUserLicense script = window.GetComponent<EndUserLicense>();
            if (script == null)
            {
                return;
            }
            // Terms and privacy open web views; agree records consent and re-enters OnGameStart.
            var cdic = new Dictionary<string, Common.MyMonoBehaviour.Callback>()
            {
                { "onTerms"  , new Common.MyMonoBehaviour.Callback(ShowTerms) },
                { "onPrivacy", new Common.MyMonoBehaviour.Callback(ShowPrivacy) },
                { "onAgree"  , new Common.MyMonoBehaviour.Callback(OnLicenseAgree) },
            };

            script.SetListeners(cdic);
            script.Open();
            SetPopup(window);
        }

        private void ShowTerms()
        {
            string version = DownloadProxy.GetResourceVersionToString();
            LanguageMasterVO.LANGUAGE language = m_userProxy.GetOwnLanguage();
            // Terms URL combines the resource version and system language and is turned into a CDN
            // URL.
            OnWebView(RootProxy.MakeCdnUrl(GameUrls.GetTermsUrl(version,LanguageMasterVO.GetOwnSystemLanguage(language))), null);
        }

        private void ShowPrivacy()
        {
            OnWebView(GameUrls.GetPlaivacyPolicyUrl(), null);
        }

        private void OnLicenseAgree()
        {
            GamePrefs.SetBool(AGREED_END_USER_LICENSE, true);
            OnGameStart();
        }

        private void PrepareInputName()
        {
            InputName.PreBuild(
                m_masterProxy.GetCountryMastersToList(),
                m_masterProxy.GetConstellationMastersToList(),
                m_masterProxy.GetFavoriteAnimalMastersToList(),
                m_masterProxy.GetFavoriteFoodMastersToList()
            );
        }

        private void ShowInputName()
        {
            var win = InputName.Build();
            var script = Common.MyMonoBehaviour.GetComponent<InputName>(win, false);
            if (script != null)
            {
                script.SetDefaultLanguage((int)m_userProxy.GetOwnLanguage());
                script.SetOnPushOkButton(OnPushOkButton);
                script.Open();
                SetPopup(win);
            }
        }

        private void ShowSelectLanguage()
        {
            // Without m_user no window opens and the start chain stops at this gate.
            if (m_user == null)
            {
                return;
            }
            GameObject window = InputLanguage.Build();
            if (window == null)
            {
                return;
            }
            InputLanguage script = window.GetComponent<InputLanguage>();
            if (script == null)
            {
                return;
            }
            var initType = (int)m_userProxy.GetOwnLanguage();
            script.SetDefaultLanguage(initType);
            script.SetOnSelected(SelectedLanguage);
            script.Open();
            SetPopup(window);
        }
        private void SelectedLanguage (int language)
        {
            if (m_user == null){ return; }
            int lang = (int)m_userProxy.GetOwnLanguage();
            // Saved before branching, so the next ShowEndUserLicenseRegist call opens the license
            // instead of returning here.
            GamePrefs.SetBool(SELECTED_LANGUAGE, true);
            // Same language: persist it and show the license without reloading any text.
            if( lang == language)
            {
                m_userProxy.UpdateDefaultLanguage(language);
                ShowEndUserLicenseRegist();
                return;
            }

            // A different language reloads texts in a coroutine, which then shows the license;
            // StartCoroutine runs it up to its first yield before the next line.
            StartCoroutine(ChangeDefaultLanguage(language));
            m_userProxy.UpdateDefaultLanguage(language);
        }
        private IEnumerator ChangeDefaultLanguage(int language)
        {
            ShowNowLoading(true);
            // The user's language is set before the masters are rebuilt, so reloaded texts use it.
            m_user.SetLanguage(language);
            m_userProxy.UpdateDefaultLanguage(language);
            yield return StartCoroutine(m_masterProxy.CreateBundleLanguageMasters());
            // Unlike ChangeLanguageWithCoroutine, inactive children are not included here.
            LocalizeText[] texts = gameObject.GetComponentsInChildren<LocalizeText>();
            foreach (LocalizeText text in texts) { text.Relead(); yield return null; }
            ShowNowLoading(false);
            ShowEndUserLicenseRegist();
            // 言語の切替を反映する
            var inputName = GetCacheParent().GetComponentInChildren<InputName>();
            if (inputName != null)
            {
                inputName.ReloadList();
            }
        }

        private void OnPushOkButton(UserVO.Info userInfo)
        {
            ShowNowLoading(true);
            RegisterUserInfo(userInfo);
        }

        private void RunRecovery()
        {
            ShowNowLoading(true);
            // Bundles are reset first; reloading the title scene then runs the whole startup
            // again.
            AssetBundlesStorehouse.GetInstance.ResetAssetBundles(ReloadTitle);
        }

        private void ReloadTitle()
        {
            LoadScene(SCENE_NAME_GOTO_TITLE, null);
            ShowNowLoading(false);
        }

        private void SetVersionAndContactId()
        {
            // バージョン表示はユーザー登録があっても無くても表示する.
            var version = Application.version;
            // The ID line appears only for registered users; the version line always does.
            if (ExistUser())
            {
                var tag = m_user.GetTagName();
                SetText(m_uuid, "ID : " + tag);
            }
            
            SetText(m_version, "Version : " + version);
        }
    }
}
