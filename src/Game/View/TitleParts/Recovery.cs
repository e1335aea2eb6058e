/*
 * Recovery confirmation popup: Build instantiates it from its prefab and SetOnRecovery stores a
 * callback. OnRecovery closes the popup and passes that callback to Close, while OnClose closes
 * without one. Both handlers play the tap sound after closing.
 */
using Game.Common;
using Game.Model;
using UnityEngine;
using UnityEngine.UI;
using Game.Assets;
using Core;

namespace Game.View.TitleParts
{
public class Recovery : BasePopup
	{
		private Callback	m_onRecovery = null;

		public static GameObject Build()
		{
			return	BasePopup.Build ( "Prefab/Common/Window/Recovery" , new BasePopup.Param ( true , false , false ) );
		}

		public void SetOnRecovery(Callback value)
		{
			m_onRecovery = value;
		}

		public void OnRecovery()
		{
		    Close(m_onRecovery, true, true);
		    Core.SoundManager.getInstance.PlaySe(Core.SoundManager.Se.Tap);
		}

		public void OnClose()
		{
		    Close(true, true);
		    Core.SoundManager.getInstance.PlaySe(Core.SoundManager.Se.Tap);
		}
	}
}
