/*
 * Popup describing a received ticket, with the same animation-driven close as the other stamp
 * windows.
 */
using Game.Common;

using UnityEngine;
using UnityEngine.UI;

using Game.VO;

namespace Game.View.MdCollabo.Stamp{
	public class MdMenuCardGetTicketWindow : BasePopup 
	{
		public static readonly string ON_CLOSE = "ON_CLOSE";
		public static GameObject Build()
		{
			return Build("Prefab/MdStampUI/GetTicketWindow");
		}

		[SerializeField]
		private Text m_description = null;

		public void Open(bool isSpecial , string name)
		{
			// The description's existing text is the template: {0} takes the name, and {1} takes
			// 20000 when isSpecial is true and 3000 otherwise.
			SetText(m_description, string.Format(m_description.text, name, isSpecial ? 20000 : 3000));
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
				Close(ON_CLOSE);
				return ;
			}

			m_windowAnimation.enabled = true;
		}
	}
}
