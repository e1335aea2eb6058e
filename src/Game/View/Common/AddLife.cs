/*
 * Popup offering an extra life. OnLife closes it passing the stored callback and then plays a tap
 * sound, while OnClose closes without any callback.
 */
namespace Game.View.Common
{
	using Game.Common;
	using Game.VO;
	using Game.Assets;

	using UnityEngine;
	using UnityEngine.UI;

	using Core;
	public class AddLife : BasePopup
	{
		private Callback	m_addLife;

		public static new GameObject Build()
		{
			return BasePopup.Build("Prefab/Window/AddLife");
		}

		public void SetAddLife(Callback value)
		{
			m_addLife = value;
		}

		public void OnClose()
		{
			Close(false, true);
		}

		public void OnLife()
		{
			Close(m_addLife, false, true);
			SoundManager.getInstance.PlaySe(SoundManager.Se.Tap);
		}
	}
}
