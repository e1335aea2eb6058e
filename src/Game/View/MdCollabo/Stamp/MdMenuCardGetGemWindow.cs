/*
 * Popup that shows a gem amount and a card count set by the caller. It stops its opening
 * animation, binds the back button, and closes with ON_CLOSE after the closing animation.
 */
using Game.Common;

using UnityEngine.UI;
using UnityEngine;

namespace Game.View.MdCollabo.Stamp{
	public class MdMenuCardGetGemWindow : BasePopup 
	{
		public static readonly string ON_CLOSE = "ON_CLOSE";
		[SerializeField]
		private Text[] m_gemNums = null;

		[SerializeField]
		private Text m_cardNum = null;

		public static GameObject Build()
		{
			return Build("Prefab/MdStampUI/GetGemWindow");
		}

		public void SetGemNum(int value)
		{
			// Every Text in m_gemNums gets the same value, so all gem labels stay in step.
			foreach(Text text in m_gemNums)
			{
				SetText(text, value);
			}
		}

		public void SetCardNum(int value)
		{
			SetText(m_cardNum, value);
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
