/*
 * An info popup that, once its open animation ends, stops and disables the animation, raises
 * OPENED_WINDOW_HANDLE and binds the back key to OnClose. OnClose re-enables the animation, and
 * the end of that animation closes the window.
 */
using Core;
using Game.Common;
using Game.VO;
using UnityEngine;
using UnityEngine.UI;

namespace Game.View.UpgradeParts
{
    public class UpgradeInfoWindow : BasePopup
    {
        public static readonly string OPENED_WINDOW_HANDLE = "OPENED_WINDOW_HANDLE";

        public static GameObject Build()
        {
            return Build("Prefab/Upgrade/Common/UpgradeIconInfo");
        }

        protected override void FinishedOpenAnimation()
        {
            if (m_windowAnimation == null)
            {
                return;
            }

            m_windowAnimation.Stop();
            // OnClick이 두 번 불리는 현상을 방지하기 위해 Disable한다
            m_windowAnimation.enabled = false;
            Call(OPENED_WINDOW_HANDLE);
            SetBackButton(OnClose);
        }

        protected override void FinishedCloseAnimation()
        {
            // Closes without an event name, unlike the stamp windows that pass ON_CLOSE.
            Close();
        }
        #region Buttons
        public void OnClose()
        {
            if (m_windowAnimation == null)
            {
                // Without an animation, the window closes at once.
                Close();
                return;
            }

            m_windowAnimation.enabled = true;
        }
        #endregion
    }
}
