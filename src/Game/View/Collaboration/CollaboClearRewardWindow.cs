/*
 * One class serves two popup prefabs, a gem reward and a coin reward, picked by BuildGem or
 * BuildCoin. SetParams fills the stage and quantity into the labels, and the OK button closes with
 * OK_HANDLE after a tap sound.
 */
using UnityEngine;
using UnityEngine.UI;
using Core;
using Game.Lib;
using Game.Common;

namespace Game.View.Collaboration
{
    public class CollaboClearRewardWindow : BasePopup
    {
        public static readonly string OK_HANDLE = "OK_HANDLE";
        [SerializeField]
        private Text m_conditionText;
        [SerializeField]
        private Text m_descriptionText;
        [SerializeField]
        private Text m_numText;
        [SerializeField]
        private Button m_okButton;

        public static GameObject BuildGem()
        {
            return BasePopup.Build("Prefab/Collaboration/ClearRewardGemWindow", new BasePopup.Param(true, false, false));
        }

        public static GameObject BuildCoin()
        {
            return BasePopup.Build("Prefab/Collaboration/ClearRewardCoinWindow", new BasePopup.Param(true, false, false));
        }

        protected override void OnSetListeners()
        {
            SetButtonListener(m_okButton, OnClose);
        }

        public void SetParams(int stage, int quantity)
        {
            // The label's current text is the format template, so "Stage {0}" with stage 5 becomes
            // "Stage 5". The template is overwritten, so a second call on the same instance finds
            // no placeholder.
            m_conditionText.text = string.Format(m_conditionText.text, stage);
            m_descriptionText.text = string.Format(m_descriptionText.text, quantity);
            m_numText.text = quantity.ToString();
        }

        protected override void FinishedOpenAnimation()
        {
            base.FinishedOpenAnimation();

            PlaySe(SoundManager.Se.General_se_019);
        }

        public void OnClose()
        {
            PlaySe(SoundManager.Se.Tap);
            Close(OK_HANDLE, true, true);
        }
    }
}
