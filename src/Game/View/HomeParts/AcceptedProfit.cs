/*
 * Shows a profit amount in a popup, and once the close animation ends it closes with a callback
 * the caller supplied.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game.View.HomeParts
{
    public class AcceptedProfit : Game.Common.BasePopup
    {
        [SerializeField] private Text m_num;

        private int m_profitNum;

        private Game.Common.MyMonoBehaviour.Callback m_onClose;

        public static GameObject Build()
        {
            return Build("Prefab/Home/AcceptedProfit");
        }

        public void SetOnClose(Game.Common.MyMonoBehaviour.Callback v)
        {
            this.m_onClose = v;
        }

        /// <summary>
        /// Stores the value and redraws the text right away, so it can be called after Build and
        /// again later to update the shown number.
        /// </summary>
        public void SetProfitNum(int value)
        {
            this.m_profitNum = value;
            this.SetTexts();
        }

        private void SetTexts()
        {
            m_num.text = m_profitNum.ToString();
        }

        public void OnClose()
        {
            Core.SoundManager.getInstance.PlaySe(Core.SoundManager.Se.Tap);
            StartCloseAnimation();
        }

        protected override void FinishedCloseAnimation()
        {
            // Runs only after StartCloseAnimation has finished; the callback is null if SetOnClose
            // was never called.
            Close(this.m_onClose);
        }
    }
}
