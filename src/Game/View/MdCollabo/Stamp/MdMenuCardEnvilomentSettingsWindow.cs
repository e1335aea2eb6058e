/*
 * Popup with two buttons: one forwards ON_BEACAP and the other ON_LOCATION, both through
 * SafePerformButton. Open enables each button only while Core.Bluetooth or Core.Location reports
 * off. After the closing animation the window closes and then raises CLOSED_HANDLE.
 */
using Game.Common;

using Core;
using UnityEngine.UI;
using UnityEngine;

namespace Game.View.MdCollabo.Stamp{
	public class MdMenuCardEnvilomentSettingsWindow : BasePopup 
	{
		public static readonly string ON_BEACAP = "ON_BEACAP";
		public static readonly string ON_LOCATION = "ON_LOCATION";
		public static readonly string CLOSED_HANDLE = "CLOSED_HANDLE";

		[SerializeField]
		private Button m_becapButton = null;

		[SerializeField]
		private Button m_locationButton = null;

		public static GameObject Build()
		{
			return Build("Prefab/MdStampUI/MdMenuCardEnvilomentSettingsWindow");
		}

		public void Open()
		{
			// Both flags are read once, in Open, so a setting changed while the window is up
			// leaves the buttons as they were.
			SetInteractable(m_becapButton, Core.Bluetooth.IsOff());
			SetInteractable(m_locationButton, Core.Location.IsStatusOff());
		}

		public void OnBecap()
		{
			SafePerformButton(ON_BEACAP);
		}

		public void OnLocation()
		{
			SafePerformButton(ON_LOCATION);
		}
		protected override void FinishedOpenAnimation()
		{
			if(m_windowAnimation == null)
			{
				return;
			}
			
			m_windowAnimation.Stop();
			m_windowAnimation.enabled = false;

			SetBackButton(new Callback(OnClose));
		}

		protected override void FinishedCloseAnimation()
		{
			Close();
			Call(CLOSED_HANDLE);
		}

		public void OnClose()
		{
			if(m_windowAnimation == null)
			{
				Close();
				return ;
			}

			m_windowAnimation.enabled = true;
		}
	}
}
