/*
 * Popup built from its prefab that shows a description text and an image loaded from a URL, both
 * set through SetParams with null arguments replaced by empty strings. A sound plays once the open
 * animation ends. The OK button plays a tap sound and closes the popup with OK_HANDLE.
 */
using UnityEngine;
using UnityEngine.UI;
using Core;
using Game.Common;
using Game.Lib;

namespace Game.View.Collaboration
{
    public class CollaboAddClbfoodWindow : BasePopup
    {
        public static readonly string OK_HANDLE = "OK_HANDLE";
        [SerializeField]
        private WWWImage m_wwwImage;
        [SerializeField]
        private Text m_descriptionText;
        [SerializeField]
        private Button m_okButton;

        public static GameObject Build()
        {
            return BasePopup.Build("Prefab/Collaboration/AddClbfoodWindow", new BasePopup.Param(true, false, false));
        }

        protected override void OnSetListeners()
        {
            SetButtonListener(m_okButton, OnClose);
        }

        public void SetParams(string url, string text)
        {
            m_descriptionText.text = text ?? string.Empty;
            m_wwwImage.SetImageUrl(url ?? string.Empty);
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
