/*
 * Shows a gem reward count in a popup. The OK button plays a tap sound and starts the close
 * animation, and the popup closes with the OK_HANDLE string only after that animation ends.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game.View.HomeParts
{
    public class AdRewardWindow : Game.Common.BasePopup
    {
        [SerializeField] private Text m_gemText;
        [SerializeField] private Button m_okButton;

        public static readonly string OK_HANDLE = "OK_HANDLE";
        
        public static GameObject Build()
        {
            return Build("Prefab/HomeUI/AdRewardWindow");
        }

        public void SetReward(int freeGem)
        {
	        SetText(this.m_gemText, freeGem);
        }

        /// <summary>
        /// Binding the button to OnClose means the tap sound, animation and close handle all follow
        /// from one press.
        /// </summary>
        protected override void OnSetListeners()
        {
	        SetButtonListener(this.m_okButton, OnClose);
        }

        public void OnClose()
        {
	        PlaySe(Core.SoundManager.Se.Tap);
	        StartCloseAnimation();
        }

        protected override void FinishedCloseAnimation()
        {
	        Close(OK_HANDLE);
        }
    }
}
