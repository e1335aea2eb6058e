/*
 * Maintenance popup built from its prefab. SetFinishTime shows the end time converted to local
 * time, and OnBackTitle runs the callback stored by SetCallback.
 */
using Game.Assets;
using Game.Common;
using UnityEngine;

namespace Game.View.Common
{
	public class MaintenanceWindow : BasePopup
	{
		[SerializeField]
		private LocalizeText m_dateText;

		private long m_finishTime;

		private Callback m_callback;

		public static GameObject Build()
		{
			return BasePopup.Build("Prefab/Common/Window/MaintenanceWindow", new Param(true, false, false));
		}

		public void SetFinishTime(long value)
		{
			m_finishTime = value;
			// A value of zero leaves the date text as it was.
			if (m_finishTime != 0) {
				SetText(m_dateText, Core.Utils.ToLocalTime(m_finishTime).ToString("MMM.dd,yyyy HH : mm : ss"));
			}
		}

		public void SetCallback(Callback value)
		{
			m_callback = value;
		}

		public void OnBackTitle()
		{
			SafePerform(m_callback);
		}
	}
}
