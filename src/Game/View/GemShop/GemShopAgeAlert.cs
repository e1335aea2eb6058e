/*
 * Shows an alert that, when closed by the back button or by OnClose, runs the caller's callback
 * through SafePerform and then closes with the cancel sound.
 */
using Core;
using Game.Common;
using UnityEngine;

namespace Game.View.GemShop
{
	public class GemShopAgeAlert : BasePopup
	{
		private MyMonoBehaviour.Callback m_onClosed;

		public static GameObject Build()
		{
			return BasePopup.Build("Prefab/GemShop/GemShopAgeAlert", new BasePopup.Param(true, false, false));
		}

		public void SetOnClosed(MyMonoBehaviour.Callback onClosed)
		{
			this.m_onClosed = onClosed;
		}

		protected override void Initialize()
		{
			base.SetBackButton(new MyMonoBehaviour.Callback(this.OnClose));
		}

		public void OnClose()
		{
			MyMonoBehaviour.SafePerform(this.m_onClosed);
			base.Close(true, true);
			global::Core.SoundManager.getInstance.PlaySe(global::Core.SoundManager.Se.Cancel, null, false);
		}
	}
}
