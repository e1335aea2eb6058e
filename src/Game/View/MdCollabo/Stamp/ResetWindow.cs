/*
 * A popup whose only action is closing. When the open animation ends, it is stopped and the back
 * key is bound to OnClose. OnClose either closes at once or re-enables the animation, so that
 * FinishedCloseAnimation closes with ON_CLOSE.
 */
using Core;
using Game.Common;
using Game.VO;
using UnityEngine;
using UnityEngine.UI;

namespace Game.View.MdCollabo.Stamp
{
    public class ResetWindow : BasePopup
    {
        public static readonly string ON_CLOSE = "ON_CLOSE";

        public static GameObject Build()
        {
            return Build("Prefab/MdStampUI/ResetWindow");
        }

        protected override void FinishedOpenAnimation()
        {
            if (m_windowAnimation == null)
            {
                return;
            }

            m_windowAnimation.Stop();
            // Disabled after opening so that OnClose can enable it again to run the close.
            m_windowAnimation.enabled = false;

            SetBackButton(OnClose);
        }

        protected override void FinishedCloseAnimation()
        {
            Close(ON_CLOSE);
        }
        #region Buttons
        // 백키로 윈도우를 제거하도록 함
        public void OnClose()
        {
            if (m_windowAnimation == null)
            {
                Close();
                return;
            }

            m_windowAnimation.enabled = true;
        }
        #endregion
    }
}
