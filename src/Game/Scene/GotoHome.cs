/*
 * Prepares everything the home scene needs, then switches to it. Initialize makes sure a loading
 * screen is up, and a coroutine waits for the home masters, giving up after a time budget or at
 * once when offline with no initialized masters. After that, the user load and the font load start
 * together. When the user load succeeds, shop progresses and the API chain start, and asset
 * bundles start once the font is also done. Four completion flags are set by their callbacks, and
 * OnComplete, which each callback calls, loads the home scene only when all four are true.
 */
using Core;
using Game.Common;
using static Game.Common.Definitions;
using Game.Model;
using Game.VO;
using static Game.VO.FacebookResponseDataElements;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Scene {

    public class GotoHome: BaseScene {
        public static bool s_isHomeMastersLoaded = false;

        /// <summary>
        /// Pairs with m_loadedFont so that, on a successful user load, whichever of LoadedUser and
        /// LoadedFont finishes second starts the asset bundle load.
        /// </summary>
        private bool m_isLoadedUser = false;
        /// <summary>
        /// These four flags are the full condition checked in OnComplete before the home scene is
        /// loaded.
        /// </summary>
        private bool m_loadedApis = false;
        private bool m_loadedShopProgresses = false; 
        private bool m_loadedFont = false;
        private bool m_loadedAssets = false;
        private AsyncOperation m_nextSceneAsync;

        /// <summary>
        /// Seconds left to wait for the home masters, reduced by Time.deltaTime each frame in
        /// LoadMaster; at 60 fps that is roughly 7200 frames.
        /// </summary>
        private float m_waitLoadMasterTime = 120.0f;

        protected override bool ReturnToTitleAfterLoading() {
            return false;
        }

        /// <summary>
        /// With no loading screen yet, one is created and LoadMaster starts only after its close
        /// animation; an existing screen is reused and loading starts at once.
        /// </summary>
        protected override void Initialize() {
            if (Loading.GetCurrentSource() == null) {
                ShowLoading(true, TipsMasterVO.DisplayScene.GotoHome);
                Loading source = Loading.GetCurrentSource();
                if (source != null) {
                    source.CloseAnimation(() => {
                        StartCoroutine(LoadMaster());
                    });
                }
            } else {
                StartCoroutine(LoadMaster());
            }
        }

        private IEnumerator LoadMaster() {

            // Fails immediately only when there is no network and the masters were never
            // initialized; a device that initialized them before carries on offline.
            bool bOffline = Core.UnityUtils.IsOnline() == false && GamePrefs.GetBool(BaseScene.IS_INITIALIZZE_MASTERS, default(bool)) == false;
            if (bOffline) {
                BaseScene.GameDataDownloadFailed();
                yield break;
            }
 
            MasterProxy masterProxy = RootProxy.GetInstance.GetMasterProxy();
            while (masterProxy.IsLoadedHomeMasters() == false) {
                // Stops waiting only when the pref is explicitly false; a missing key defaults to
                // true here, unlike the offline check above, so waiting goes on.
                if(GamePrefs.GetBool(IS_INITIALIZZE_MASTERS, true) == false)
                    break;

                this.m_waitLoadMasterTime -= Time.deltaTime;
                if (this.m_waitLoadMasterTime < 0.0f) { 
                    BaseScene.GameDataDownloadFailed();
                    yield break;
                }

                // Resumes next frame, so the countdown advances by one frame's delta per pass.
                yield return null;
            }
            // Reached when the masters are loaded or the pref check breaks out of the loop.
            LoadHomeDatas();
        }

        /// <summary>
        /// Both loads run side by side; the flags make the order in which they finish irrelevant.
        /// </summary>
        private void LoadHomeDatas() {
            LoadUser();
            LoadFont();
        }
        
        private void LoadUser() {
            // The now-loading indicator stays up until LoadLevelOnComplete hides it.
            ShowNowLoading(true);
            
            HomeProxy proxy = HomeProxy.GetInstance;
            proxy.LoadUser(new MyMonoBehaviour.Callback(LoadedUser), new MyMonoBehaviour.Callback(LoadUserError));
        }

        private void LoadFont() {
            // The key is set only after a successful font load, so a font file found without it is
            // deleted before loading and fetched again.
            string saveKey  = "LoadedFont." + LocalizeText.GetFontAssetbundleName();
            string fontName = LocalizeText.GetFontAssetbundleName();
            string path     = DownloadProxy.GetDownlodFileSavePath() + fontName;
            if (GamePrefs.GetBool(saveKey, false) == false && System.IO.File.Exists(path)) {
                System.IO.File.Delete(path);
            }

            Assets.AssetBundlesStorehouse.GetInstance.LoadBackground(fontName, LoadedFont);
        }

        /// <summary>
        /// The font counts as done even when loaded is false, so loading is not blocked; only
        /// success records the pref.
        /// </summary>
        private void LoadedFont(bool loaded) {
            if(loaded) {
                string saveKey = "LoadedFont." + LocalizeText.GetFontAssetbundleName();
                GamePrefs.SetBool(saveKey, true);
            }

            m_loadedFont = true;
            LocalizeText.UpdateFont();
            
            OnComplete();
            
            // If the user is already loaded, this callback finished second and starts the bundles.
            if(m_isLoadedUser)
                LoadAssetBundles();
        }

        /// <summary>
        /// Starts the bundles only if the font finished first; shop progresses and APIs start at
        /// once.
        /// </summary>
        private void LoadedUser() {
            m_isLoadedUser = true;
            if(m_loadedFont)
                LoadAssetBundles();
            LoadShopProgresses();
            LoadApis();
        }

        /// <summary>
        /// Falls back to cached data when masters were downloaded on an earlier run, loading
        /// bundles without waiting for the font; otherwise reports a download failure.
        /// </summary>
        private void LoadUserError() {
            if (GamePrefs.GetBool("UserSettingKeys.DOWNLOADED_MASTERS", false)) {
                LoadAssetBundles();
                LoadShopProgresses();
                LoadApis();
            } else {
                BaseScene.GameDataDownloadFailed();
            }
        }

        private void LoadShopProgresses() {
            // Records the flag that LoadUserError checks on later runs.
            GamePrefs.SetBool("UserSettingKeys.DOWNLOADED_MASTERS", true);

            HomeProxy proxy = HomeProxy.GetInstance;
            proxy.LoadProgresses(LoadedShopProgresses);
        }

        private void LoadedShopProgresses() {
            m_loadedShopProgresses = true;
            OnComplete();
        }

        /// <summary>
        /// Three loaders are handed to MultipleApiLoadWithSequence with LoadedApis as the final
        /// callback; each loader gets a callback it calls when done.
        /// </summary>
        private void LoadApis() {
            List<Action<MyMonoBehaviour.Callback>> apiList = new List<Action<MyMonoBehaviour.Callback>>() {
                LoadLoginBonus,
                RequestCheckReward,
                LoadUserInfos
            };

            MultipleApiLoadWithSequence(new MyMonoBehaviour.Callback(LoadedApis), apiList.ToArray());
        }

        private void LoadedApis() {
            m_loadedApis = true;
            OnComplete();
        }

        /// <summary>
        /// Every branch calls complete on success and on failure, so the API chain moves on
        /// whatever Facebook returns. Not logged in completes at once, a login with no stored id
        /// unlinks, and otherwise the fetched id and picture URL are linked.
        /// </summary>
        private void RequestFacebookUserInfo(MyMonoBehaviour.Callback complete) {
            UserProxy proxy = RootProxy.GetInstance.GetUserProxy();
            if (!proxy.IsLoggedInFaceBook()) {
                MyMonoBehaviour.SafePerform(complete);
                return;
            }

            string fbId = proxy.GetUser().GetFacebookId();
            if (string.IsNullOrEmpty(fbId)) {
                proxy.RequestUnlinkFacebook(
                    delegate () {
                        MyMonoBehaviour.SafePerform(complete);
                    },
                    delegate () {
                        MyMonoBehaviour.SafePerform(complete);
                    }
                );
                return;
            }

            proxy.RequestFacebookUserInfo(
                delegate (ResponseUserInfo response) {
                    proxy.RequestLinkFacebook(
                        response.id,
                        response.picture.data.url, 
                        delegate () {
                            MyMonoBehaviour.SafePerform(complete);
                        },
                        delegate () {
                            MyMonoBehaviour.SafePerform(complete);
                        }
                    );
                },
                delegate () {
                    MyMonoBehaviour.SafePerform(complete);
                }
            );
        }

        /// <summary>
        /// Groups the login bonus and the Facebook sync; callback runs after the group finishes.
        /// </summary>
        private void LoadLoginBonus(MyMonoBehaviour.Callback callback) {
            HomeProxy homeProxy = HomeProxy.GetInstance;
            List<Action<MyMonoBehaviour.Callback>> finishes = new List<Action<MyMonoBehaviour.Callback>>() {
                homeProxy.LoadLoginBonus,
                RequestFacebookUserInfo
            };

            MultipleApiLoad(callback, finishes.ToArray());
        }

        private void RequestCheckReward(MyMonoBehaviour.Callback callback) {
            // Adapts the ranking event request to the callback shape the API list expects.
            GetRankingEventProxy().RequestCheckReward(() => {
                MyMonoBehaviour.SafePerform(callback);
            });
        }

        /// <summary>
        /// Six requests are grouped under one callback.
        /// </summary>
        private void LoadUserInfos(MyMonoBehaviour.Callback callback) {
            HomeProxy homeProxy = HomeProxy.GetInstance;
            List<Action<MyMonoBehaviour.Callback>> finishes = new List<Action<MyMonoBehaviour.Callback>>() {
                homeProxy.LoadUserInfo,
                GalleryProxy.GetInstance.RequestAchievementCount,
                homeProxy.LoadFriends,
                homeProxy.SendPlayLogs,
                RequestRankingInfo,
                homeProxy.CheckAdvertisement
            };

            MultipleApiLoad(callback, finishes.ToArray());
            // Sent outside the group, so its completion is not waited for.
            homeProxy.SendClearedTutorials();
        }

        private void RequestRankingInfo(MyMonoBehaviour.Callback callback) {
            GetRankingProxy().RequestRankingInfo(() => {
                MyMonoBehaviour.SafePerform(callback);
            });
        }

        /// <summary>
        /// An empty name list skips straight to LoadedAsstes; otherwise each name is expanded by
        /// AssetBundlePairs before loading.
        /// </summary>
        private void LoadAssetBundles() {
            string[] names = GetLoadAssets();
            if (names.Length <= 0) {
                LoadedAsstes();
            } else {
                List<string> assetNames      = AssetBundlePairs.GetAssetBundlePairs(names);
                Assets.AssetBundlesStorehouse.GetInstance.LoadAssetBundles(LoadedAsstes, assetNames.ToArray(), names);
            }
        }

        /// <summary>
        /// Fixed list of 15 bundle names needed by the home scene and its windows.
        /// </summary>
        private string[] GetLoadAssets() {
            List<string> assetNames = new List<string>() {
                "home_pack",
                "home_effect",
                "ranking",
                "header",
                "tutorial",
                "gem_shop",
                "ranking_event",
                "ranking_event_reward",
                "accepted_profit",
                "window/select_level",
                "window/friend_ranking",
                "home_window",
                "window/option",
                "bingo",
                "banner" };
            return assetNames.ToArray();
        }

        private void LoadedAsstes() {
            m_loadedAssets = true;
            OnComplete();
        }

        /// <summary>
        /// m_isLoadedUser is not checked here; shop progresses and APIs only start after the user
        /// step, whether it succeeds or falls back to cache.
        /// </summary>
        private void OnComplete() {
            bool done = m_loadedApis && m_loadedShopProgresses && m_loadedFont && m_loadedAssets;
            if (!done) return;
            
            LoadHome();
        }

        private void LoadHome() {
            LoadScene(SCENE_NAME_HOME, LoadLevelOnComplete);
        }
        
        private void LoadLevelOnComplete(AsyncOperation async) {
            m_nextSceneAsync = async;

            // Activates the home scene as soon as it is loaded.
            m_nextSceneAsync.allowSceneActivation = true;
            ShowNowLoading(false);
        }
    }
}
