/*
 * Popup that shows a menu card's large stamp and a message naming its lottery. SetMenuCard must be
 * called before Open, because Open reads the stored card. Opening and closing follow the animation
 * pattern of the other stamp popups, and the popup closes with ON_CLOSE.
 */
using Game.Common;

using UnityEngine;
using UnityEngine.UI;

using Game.VO;
using Game.Assets;
using Core;

namespace Game.View.MdCollabo.Stamp{
	public class GetMenuCardWindow : BasePopup 
	{
		public static readonly string ON_CLOSE = "ON_CLOSE";
		public static GameObject Build()
		{
			return Build("Prefab/MdStampUI/GetMenuCardWindow");
		}	

		[SerializeField]
		private Transform m_cardImageParent = null;

		[SerializeField]
		private Text m_message = null;

		private MdCollaboMenuCardVO m_menuCardVO = null;

		public void SetMenuCard(MdCollaboMenuCardVO v)
		{
			m_menuCardVO = v;
		}

		public void Open()
		{
			if(m_cardImageParent == null)
			{
				return ;
			}
			// Clears any earlier card image so that repeated Open calls don't stack stamps under
			// the parent.
			UnityUtils.RemoveAllChildren(m_cardImageParent);
			AssetBundlesStorehouse.GetInstance.GetGameObject(m_menuCardVO.GetLargeStampName(), m_cardImageParent, false);

			// The message's current text serves as the format template, and the lottery name fills
			// placeholder {0}.
			SetText(m_message, string.Format(m_message.text , m_menuCardVO.GetLotteryName()));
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
