/*
 * Shows a static popup that can only be closed, by its back button or by OnClose, playing the
 * cancel sound and giving no callback to the caller.
 */
using Core;
using Game.Common;
using UnityEngine;

namespace Game.View.GemShop
{
	public class GemShop02 : BasePopup
	{
		public static GameObject Build()
		{
			return BasePopup.Build("Prefab/GemShop/GemShop02", new BasePopup.Param(true, false, false));
		}

		protected override void Initialize()
		{
			base.SetBackButton(new MyMonoBehaviour.Callback(this.OnClose));
		}

		public void OnClose()
		{
			base.Close(true, true);
			global::Core.SoundManager.getInstance.PlaySe(global::Core.SoundManager.Se.Cancel, null, false);
		}
	}
}
