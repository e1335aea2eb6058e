/*
 * Loads the questionnaire masters and current state, then the questionnaire bundle, then the
 * scene. It activates the scene only after a fade-out prefab finishes. Control passes by callbacks
 * from LoadDatas to LoadAssets, LoadScene, LoadLevelOnComplete and finally OnComplete.
 */
using Core;
using Game.Model;
using Game.VO;
using Game.Common;
using Game.Assets;
using Game.View;
using UnityEngine;

namespace Game.Scene {
    public class GotoQuestionnaire : BaseScene {
        /// <summary>
        /// Kept until the fade ends, when OnComplete enables activation.
        /// </summary>
        private AsyncOperation m_nextSceneAsync;

        protected override void Initialize() {
            ShowLoading(false, TipsMasterVO.DisplayScene.Disable);
            LoadDatas();
        }

        private void LoadDatas () {
            ShowNowLoading(true);
            QuestionnaireProxy proxy = QuestionnaireProxy.GetInstance;
            if (proxy != null) {
                MultipleApiLoadWithSequence(
                    new MyMonoBehaviour.Callback (LoadAssets),
                    new System.Action<MyMonoBehaviour.Callback>[] {
                        proxy.LoadQuestionnaireMasters,
                        proxy.LoadCurrentQuestionnaireState,
                    }
                );
            }
        }

        private void LoadAssets() {
            // Hides the now-loading indicator once the data calls are done, before the bundle
            // load.
            ShowNowLoading(false);
            string[] names = new string[] {
                "questionnaire"
            };

            // Passes an empty asset name array with the single bundle name.
            AssetBundlesStorehouse.GetInstance.LoadAssetBundles(LoadScene, new string[] {}, names);
        }

        private void LoadScene() {
            LoadScene(SCENE_NAME_QUESTIONNAIRE, LoadLevelOnComplete);
        }
        
        private void LoadLevelOnComplete(AsyncOperation async) {
            m_nextSceneAsync = async;

            GameObject prefab = AssetBundlesStorehouse.GetInstance.GetPrefab("Prefab/Common/Fade/FadeOut");
            Vector3    pos    = Vector3.zero;

            GameObject gameObject = (GameObject)Instantiate(prefab, pos, Quaternion.identity);
            if (gameObject != null) {
                FadeInOut fadeInOut     = gameObject.GetComponent<FadeInOut>();
                       // Activation waits for the fade-out to finish rather than happening on
                       // load.
                       fadeInOut.SetOnComplete = OnComplete;
            }
        }

        private void OnComplete() {
            m_nextSceneAsync.allowSceneActivation = true;
        }
    }
}
