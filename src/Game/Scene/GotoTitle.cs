/*
 * Goes to the title scene without loading data, hiding the tips and activating the scene as soon
 * as its load callback arrives.
 */
using Core;
using Game.Model;
using Game.VO;
using Game.Common;
using Game.Assets;
using UnityEngine;

namespace Game.Scene {
    public class GotoTitle : BaseScene {
        protected override void Initialize() {
            ShowLoading(false, TipsMasterVO.DisplayScene.Disable);
            LoadTitle();
        }
        
        private void LoadTitle() {
            LoadScene(SCENE_NAME_TITLE, LoadLevelOnComplete);
        }
        
        private void LoadLevelOnComplete(AsyncOperation async) {
            async.allowSceneActivation = true;
            ShowNowLoading(false);
        }
    }
}
