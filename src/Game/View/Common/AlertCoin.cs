/*
 * Modal popup with a close button and a shop button. Close plays the tap sound and starts the
 * window close animation. Shop closes and destroys the popup, then runs the listener registered
 * under "shop".
 */
using UnityEngine;
using UnityEngine.UI;

using Game.Common;
using Game.Assets;
using Game.Model;
using Core;

namespace Game.View.Common
{
	public class AlertCoin : BasePopup
	{
		public static readonly string	SHOP_HANDLE			= "shop";

		[SerializeField] private Button		m_closeButton;
		[SerializeField] private Button		m_shopButton;

		public static GameObject Build()
		{
			// Modal with the full-screen backdrop and no fade-in.
			return BasePopup.Build("Prefab/Common/UI_common/AlertCoin", new Param(
				true,
				false,
				false
				));
		}

		protected override void OnSetListeners()
		{
			SetButtonListener(m_closeButton, OnClose);
			SetButtonListener(m_shopButton, OnShop);
		}

		public void OnClose()
		{
			PlaySe(SoundManager.Se.Tap);
			StartCloseAnimation();
		}

		private void OnShop() 
		{
			Close(SHOP_HANDLE, true, true);
		}
	}
}
