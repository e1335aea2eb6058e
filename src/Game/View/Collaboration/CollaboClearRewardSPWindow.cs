/*
 * Popup that shows only an image loaded from the URL passed to SetParams, with a null URL replaced
 * by an empty string. It plays a sound when its open animation finishes, and its OK button plays a
 * tap sound and closes with OK_HANDLE.
 */
using UnityEngine;
using UnityEngine.UI;
using Core;
using Game.Lib;
using Game.Common;

namespace Game.View.Collaboration
{
    public class CollaboClearRewardSPWindow : BasePopup
    {
        public static readonly string OK_HANDLE = "OK_HANDLE";
        [SerializeField]
        private WWWImage m_wwwImage;
        [SerializeField]
        private Button m_okButton;

        public static GameObject Build()
        {
            return BasePopup.Build("Prefab/Collaboration/ClearRewardSPWindow", new BasePopup.Param(true, false, false));
        }

        protected override void OnSetListeners()
        {
            SetButtonListener(m_okButton, OnClose);
        }

        public void SetParams(string url)
        {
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
