/*
 * Shows the chosen birth year and month for confirmation, formatted into one text. OnRegister runs
 * the caller's register callback and leaves the popup open; OnClose runs the close callback and
 * then closes. Both values must be set before Initialize, which writes the text only once.
 */
using Core;
using Game.Common;
using UnityEngine;
using UnityEngine.UI;

namespace Game.View.GemShop
{
	public class GemShop05 : BasePopup
	{
		private static readonly string s_format = "{0}年{1}月生まれ";

		private int m_birthYear;

		private int m_birthMonth;

		private MyMonoBehaviour.Callback m_onRegister;

		private MyMonoBehaviour.Callback m_onClose;

		[SerializeField]
		private Text m_birthYearMonth;

		public static GameObject Build()
		{
			return BasePopup.Build("Prefab/GemShop/GemShop05", new BasePopup.Param(true, false, false));
		}

		public void SetBirthYearMonth(int birthYear, int birthMonth)
		{
			this.m_birthYear = birthYear;
			this.m_birthMonth = birthMonth;
		}

		public void SetOnRegister(MyMonoBehaviour.Callback onRegister)
		{
			this.m_onRegister = onRegister;
		}

		public void SetOnClose(MyMonoBehaviour.Callback onClose)
		{
			this.m_onClose = onClose;
		}

		protected override void Initialize()
		{
			base.SetBackButton(new MyMonoBehaviour.Callback(this.OnClose));
			if (this.m_birthYearMonth != null)
			{
				this.m_birthYearMonth.text = string.Format(GemShop05.s_format, this.m_birthYear, this.m_birthMonth);
			}
		}

		public void OnRegister()
		{
			if (this.m_onRegister != null)
			{
				this.m_onRegister();
			}
			global::Core.SoundManager.getInstance.PlaySe(global::Core.SoundManager.Se.Tap, null, false);
		}

		public void OnClose()
		{
			// The caller's close callback runs before the popup closes, both from the back button
			// and from OnClose.
			if (this.m_onClose != null)
			{
				this.m_onClose();
			}
			base.Close(true, true);
			global::Core.SoundManager.getInstance.PlaySe(global::Core.SoundManager.Se.Cancel, null, false);
		}
	}
}
