/*
 * Effect popup that shows either the normal or the special ticket object and keeps a callback from
 * the caller. Both close paths hand that callback to Close instead of an event name.
 */
using Game.Common;
using UnityEngine;



namespace Game.View.MdCollabo.Stamp{
	public class GetTicketEffect : BasePopup 
	{
		public static readonly string ON_CLOSE = "ON_CLOSE";

		[SerializeField]
		private GameObject m_ticket = null;

		[SerializeField]
		private GameObject m_specialTicket = null;

		private Callback m_callback;

		/// <summary>
		/// Exactly one of the two ticket objects is active afterwards. The callback is stored here,
		/// so Open must run before any close path uses it.
		/// </summary>
		public void Open(bool isSpecial, Callback callback)
		{
			SetActive(m_ticket, !isSpecial);
			SetActive(m_specialTicket, isSpecial);

			m_callback = callback;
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
			Close(m_callback);
		}

		public void OnClose()
		{
			if(m_windowAnimation == null)
			{
				Close(m_callback);
				return ;
			}

			m_windowAnimation.enabled = true;
		}
	}
}
