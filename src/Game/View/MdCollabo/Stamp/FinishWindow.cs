/*
 * A popup that, once its opening animation has finished, stops the animation and binds the back
 * button to OnClose. Closing re-enables the animation, and FinishedCloseAnimation then closes the
 * popup with ON_CLOSE.
 */
using Game.Common;

using UnityEngine;

namespace Game.View.MdCollabo.Stamp{
	public class FinishWindow : BasePopup 
	{
		public static readonly string ON_CLOSE = "ON_CLOSE";
		public static GameObject Build()
		{
			return Build("Prefab/MdStampUI/FinishWindow");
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
			Close(ON_CLOSE);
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
