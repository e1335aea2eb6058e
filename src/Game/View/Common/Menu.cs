/*
 * Menu popup that pauses the cooking timer and disables touches on initialize. OnClose resumes the
 * timer and closes with the stored callback.
 */
using Core;
using Game.Assets;
using Game.Common;
using Game.Lib;
using UnityEngine;

namespace Game.View.Common
{
	public class Menu : BasePopup
	{
		public Callback m_onClose;

		public static GameObject Build()
		{
			return BasePopup.Build("Prefab/Common/UI_common/Menu");
		}

		protected override void Initialize()
		{
			GameUtils.StopCookingTime();
			TouchListener.DisabledTouches();
		}

		public void SetOnClose(Callback callback)
		{
			m_onClose = callback;
		}

		public void OnClose()
		{
			// Restarts the timer before closing, undoing the pause done in Initialize.
			GameUtils.RunCookingTime();
			Close(m_onClose, true, true);
		}
	}
}
