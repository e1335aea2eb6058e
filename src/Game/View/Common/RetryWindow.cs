using UnityEngine;
using Core;

namespace Game.View.Common
{
    /// <summary>
    /// リトライウィンドウ
    /// </summary>
    public class RetryWindow : Game.Common.BasePopup
    {
        /// <summary>
        /// コールバック
        /// </summary>
        public Game.Common.MyMonoBehaviour.Callback m_onRetry;

        /// <summary>
        /// コールバック
        /// </summary>
        public Game.Common.MyMonoBehaviour.Callback m_onBackTitle;

        /// <summary>
        /// ファクトリー
        /// </summary>
        /// <returns>The build.</returns>
        public static GameObject Build()
        {
            return Game.Common.BasePopup.Build("Prefab/Common/Window/Retry");
        }

        /// <summary>
        /// 初期化
        /// </summary>
        protected override void Initialize()
        {
        }

        /// <summary>
        /// コールバックセット
        /// </summary>
        /// <param name="restry">Restry.</param>
        /// <param name="backTitle">Back title.</param>
        public void SetCallbacks(Game.Common.MyMonoBehaviour.Callback restry, Game.Common.MyMonoBehaviour.Callback backTitle)
        {
            // These fields are public and can also be replaced directly; whichever is set last is
            // the one used.
            this.m_onRetry = restry;
            this.m_onBackTitle = backTitle;
        }

        /// <summary>
        /// リトライボタン
        /// </summary>
        public void OnRetry()
        {
            // Passes the retry callback to Close; the sound plays after Close is requested.
            this.Close(this.m_onRetry , true, true);
            
            // se.
            Core.SoundManager.getInstance.PlaySe(Core.SoundManager.Se.Tap);        
        }

        /// <summary>
        /// Retry this instance.
        /// </summary>
        private void Retry()
        {
        }

        /// <summary>
        /// タイトルバックボタン押下
        /// </summary>
        public void OnBackTitle()
        {
            // Same flow as OnRetry with the back-to-title callback and the cancel sound.
            this.Close(this.m_onBackTitle , true, true);
            
            // se.
            Core.SoundManager.getInstance.PlaySe(Core.SoundManager.Se.Cancel);      
        }
    }
}
