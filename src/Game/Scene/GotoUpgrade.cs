/*
 * Loads the current shop's bundles and the stage masters side by side, then activates the upgrade
 * scene once both are ready. The masters are loaded by callbacks handed to ThreadManager, while a
 * coroutine polls m_isLoadedMaster. The bundle path ends in LoadScene and LoadLevelOnComplete.
 * Both paths call OnComplete, which counts arrivals and activates the scene on the second.
 */
using Core;
using Game.Model;
using Game.VO;
using Game.Common;
using Game.Assets;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Game.Scene {
    public class GotoUpgrade : BaseScene {
        /// <summary>
        /// Set by LoadedMasters and polled by MonitoringLoadedMaster.
        /// </summary>
        private bool m_isLoadedMaster = false;
        private AsyncOperation m_nextSceneAsync;

        protected override void Initialize() {
            if (Loading.GetCurrentSource() == null) {
                ShowLoading (true, TipsMasterVO.DisplayScene.GotoUpgrade);
                Loading source = Loading.GetCurrentSource();
                if (source != null) {
                    // Bundles start after the new loading screen's close animation, or at once
                    // when a screen already exists.
                    source.CloseAnimation(LoadAssets);
                }
            } else {
                LoadAssets();
            }
            StartTips(TipsMasterVO.DisplayScene.GotoUpgrade);

            LoadMasters();
            SoundManager.getInstance.PlayBgm(SoundManager.Bgm.Home);
            ShowNowLoading(true);
        }

        private void LoadMasters() {
            StartCoroutine(MonitoringLoadedMaster());

            CookingProxy proxy = CookingProxy.GetInstance;
            List<System.Action> callbacks =
                new List<System.Action>() {
                    proxy.LoadStageMasters,
                    proxy.ResetCookwareVO,
                    LoadedMasters,
                };
            ThreadManager manager = ThreadManager.Create();
            manager.AddCallbacks(callbacks);
        }

        private void LoadedMasters() {
            m_isLoadedMaster = true;
        }

        private IEnumerator MonitoringLoadedMaster() {
            // WaitUntil checks the flag once per frame until it turns true.
            yield return new WaitUntil(
                ()=> {
                    return m_isLoadedMaster;
                }
            );
            OnComplete();
        }

        private void LoadAssets() {
            ShopMasterVO shopMasterVO = CookingProxy.GetInstance.GetShopMaster();

            // The lowercased shop type is the folder prefix, e.g. type "Cafe" gives
            // "cafe/kitchen".
            string shopName = shopMasterVO.GetShopType().ToLower();
            int    shopCode = shopMasterVO.GetCode();

            string[] names = GetShopAssetBundleName(shopName, shopCode);
            string[] assetNames = AssetBundlePairs.GetAssetBundlePairsToArray(names);

            AssetBundlesStorehouse.GetInstance.LoadAssetBundles(LoadScene, assetNames, names);
        }

        private string[] GetShopAssetBundleName(string shopName, int shopCode) {
            List<string> assetNames = new List<string>() {
                shopName + "/kitchen",
                shopName + "/foods",
                shopName + "/interior",
                shopName + "/upgrade_interior",
                shopName + "/upgrade_kitchen",
                shopName + "/cookware_textures",
                "stage_common",
                "upgrade_common",
                "upgrade_window",
                "upgrade_timer",
                "header",
                "tutorial",
                "gem_shop",
                "ranking",
                "window/friend_ranking",
                "window/option",
                "banner",
                "window/select_level" };
            return assetNames.ToArray();
        }

        private void LoadScene() {
            // Collects garbage before the next scene starts loading.
            System.GC.Collect();
            LoadScene(SCENE_NAME_UPGRADE, LoadLevelOnComplete);
        }
        
        private void LoadLevelOnComplete(AsyncOperation async) {
            m_nextSceneAsync = async;
            OnComplete();
        }
        
        /// <summary>
        /// Counts the two completion paths, masters and scene load. In either order the scene load
        /// has stored m_nextSceneAsync before the count reaches 2.
        /// </summary>
        private int m_counter = 0;
        private void OnComplete() {
            ++m_counter;
            if (m_counter < 2) return;

            ShowNowLoading(false);
            m_nextSceneAsync.allowSceneActivation = true;
        }
    }
}
