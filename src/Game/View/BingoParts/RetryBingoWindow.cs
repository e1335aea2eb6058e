/*
 * Asks for confirmation before a bingo retry and shows its coin price. The answer is reported
 * through the YES or NO handle, and the popup then plays its close animation. Back closes the
 * popup without sending either handle.
 */
using UnityEngine;
using UnityEngine.UI;
using Core;
using Game.Common;
using Game.Lib;
using Game.VO;

namespace Game.View.BingoParts
{
    /// <summary>
    /// リトライビンゴウィンドウ.
    /// </summary>
    public class RetryBingoWindow : Game.Common.BasePopup
    {
        #region ハンドル
        /// <summary>YESハンドル.</summary>
        public static readonly string YES_HANDLE = "YES_HANDLE";
        /// <summary>NOハンドル.</summary>
        public static readonly string NO_HANDLE = "NO_HANDLE";
        #endregion ハンドル

        #region プロパティ
        /// <summary>YESボタン.</summary>
        [SerializeField] Button m_yesButton = null;
        /// <summary>NOボタン.</summary>
        [SerializeField] Button m_noButton = null;
        /// <summary>コインテキスト.</summary>
        [SerializeField] Text m_coinText = null;
        #endregion プロパティ

        /// <summary>
        /// 構築
        /// </summary>
        /// <returns>構築したGameObject</returns>
        public static GameObject Build ()
        {
            return Game.Common.BasePopup.Build("Prefab/Bingo/RetryBingoWindow", new Game.Common.BasePopup.Param(true, false, false));
        }

        /// <summary>
        /// 価格設定.
        /// </summary>
        /// <param name="value">価格.</param>
        public void SetPriceCoin(int value)
        {
            // Shows the given coin price as text in the dialog.
            SetText(m_coinText, value);
        }

        /// <summary>
        /// ボタン生成.
        /// </summary>
        protected override void OnSetListeners()
        {
            SetButtonListener(m_yesButton, OnYes);
            SetButtonListener(m_noButton, OnNo);
        }

        /// <summary>
        /// YES.
        /// </summary>
        void OnYes()
        {
            PlaySe(Core.SoundManager.Se.Tap);
            // YES goes through SafePerformButton, while NO below uses Call. Both then close the
            // popup.
            SafePerformButton(YES_HANDLE);
            StartCloseAnimation();
        }

        /// <summary>
        /// NO.
        /// </summary>
        void OnNo()
        {
            PlaySe(Core.SoundManager.Se.Tap);
            Call(NO_HANDLE);
            StartCloseAnimation();
        }

        /// <summary>
        /// バック.
        /// </summary>
        public void OnBack()
        {
            PlaySe(Core.SoundManager.Se.Tap);
            // Back closes the popup without reporting NO_HANDLE.
            StartCloseAnimation();
        }
    }
}
