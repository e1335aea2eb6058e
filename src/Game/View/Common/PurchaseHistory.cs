/*
 * Popup that shows paid, free and total gem counts, each capped at MAX_DISP_GEM for display.
 * Initialize hides the three indicator texts and binds the back button to OnClose, which closes
 * the popup and plays the cancel sound.
 */
using UnityEngine;
using UnityEngine.UI;
using Core;

namespace Game.View.Common
{
    /// <summary>
    /// 購入履歴
    /// </summary>
    public class PurchaseHistory : Game.Common.BasePopup
    {
        /// <summary>
        /// 表示する最大ジェム数
        /// </summary>
        private static readonly int MAX_DISP_GEM = 9999999;

        /// <summary>
        /// プレハブPath
        /// </summary>
        public static GameObject Build()
        {
            return Game.Common.BasePopup.Build("Prefab/Option/PurchaseHistory", new Game.Common.BasePopup.Param(true, false, false));
        }

        public void SetGem(int paidGem, int freeGem)
        {
            m_paidGemText.text = string.Format("{0}", Mathf.Min(MAX_DISP_GEM, paidGem));
            m_freeGemText.text = string.Format("{0}", Mathf.Min(MAX_DISP_GEM, freeGem));
            // The total is summed before capping. For example, paid 9,000,000 plus free 2,000,000
            // shows 9999999 even though neither part alone reaches the cap.
            m_totalGemText.text = string.Format("{0}", Mathf.Min(MAX_DISP_GEM, paidGem + freeGem));
        }

        protected override void Initialize() 
        {
            // A local flag fixed to false, so the indicator texts are always hidden.
            bool SHOW_DEBUG_TEXT = false;

            m_paidGemInd.gameObject.SetActive(SHOW_DEBUG_TEXT);
            m_freeGemInd.gameObject.SetActive(SHOW_DEBUG_TEXT);
            m_totalGemInd.gameObject.SetActive(SHOW_DEBUG_TEXT);

            SetBackButton(OnClose);
        }

        [SerializeField]
        private Text m_paidGemText;

        [SerializeField]
        private Text m_freeGemText;

        [SerializeField]
        private Text m_totalGemText;

        [SerializeField]
        private Text m_paidGemInd;

        [SerializeField]
        private Text m_freeGemInd;

        [SerializeField]
        private Text m_totalGemInd;

        /// <summary>
        /// 閉じる
        /// </summary>
        public void OnClose()
        {
            Close(true, true);
            Core.SoundManager.getInstance.PlaySe(Core.SoundManager.Se.Cancel);
        }
    }
}
