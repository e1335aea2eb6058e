/*
 * A title-screen popup that shows a gem count and forwards refund and fund-settlement button taps,
 * each with a tap sound, as named events; closing plays a cancel sound and closes with
 * CLOSE_HANDLE.
 */
using Game.Common;
using UnityEngine;
using Game.VO;
using UnityEngine.UI;

namespace Game.View.TitleParts
{
    public class RefundsWindow : BasePopup
    {
        public static readonly string REFUNDS_HANDLE = "REFUNDS_HANDLE";
        public static readonly string FUND_SETTLEMENT_LAW_HANDLE = "FUND_SETTLEMENT_LAW_HANDLE";
        public static readonly string CLOSE_HANDLE = "CLOSE_HANDLE";

        [SerializeField] private Text m_gemText;
        [SerializeField] private UnityEngine.UI.Button m_refundsButton;

        public static GameObject Build()
        {
            // 툴바는 베이스로 사라지지 않아 터치 방지로 만든다
            return Build("Prefab/Common/Window/RefundsWindow", new Param(true, false, false));
        }

        public void SetGemNum(int value)
        {
            SetText(m_gemText, value);
            // The refund button is usable only for a positive count; 0 or a negative value
            // disables it.
            SetInteractable(m_refundsButton, value > 0);
        }

        #region Buttons
        public void OnRefunds()
        {
            PlaySe(Core.SoundManager.Se.Tap);
            SafePerformButton(REFUNDS_HANDLE);
        }
  
        public void OnFundSettlementLaw()
        {
            PlaySe(Core.SoundManager.Se.Tap);
            SafePerformButton(FUND_SETTLEMENT_LAW_HANDLE);
        }

        public void OnClose()
        {
            PlaySe(Core.SoundManager.Se.Cancel);
            Close(CLOSE_HANDLE);
        }
        #endregion
    }
}
