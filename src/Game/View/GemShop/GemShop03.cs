/*
 * Shows the caller's registered birth year and month and this month's charge total in a single
 * text block. The setters must be called before Initialize runs, because the text is built only
 * once there.
 */
using Core;
using Game.Common;
using Game.Model;
using UnityEngine;
using UnityEngine.UI;

namespace Game.View.GemShop
{
	public class GemShop03 : BasePopup
	{
		private static readonly string s_text = "生年月登録情報：未登録\n当月の課金額：0円";

		private static readonly string s_format = "生年月登録情報：{0}年　{1}月　生まれ\n当月の課金額：{2}円";

		/// <summary>
		/// Starts at the proxy's initial values, which Initialize reads as "not registered" until
		/// the setters replace them.
		/// </summary>
		private int m_birthYear = GemShopProxy.s_initialBirthYear;

		private int m_birthMonth = GemShopProxy.s_initialBirthMonth;

		private int m_chargeMoneyThisMonth;

		[SerializeField]
		private Text m_bodyText;

		public static GameObject Build()
		{
			return BasePopup.Build("Prefab/GemShop/GemShop03", new BasePopup.Param(true, false, false));
		}

		protected override void Initialize()
		{
			base.SetBackButton(new MyMonoBehaviour.Callback(this.OnClose));
			if (this.m_bodyText != null)
			{
				// If either the year or the month is still at its initial value, the fixed text is
				// shown instead, and the charge set by the caller is not displayed.
				if (this.m_birthYear == GemShopProxy.s_initialBirthYear || this.m_birthMonth == GemShopProxy.s_initialBirthMonth)
				{
					this.m_bodyText.text = GemShop03.s_text;
				}
				else
				{
					this.m_bodyText.text = string.Format(GemShop03.s_format, this.m_birthYear, this.m_birthMonth, this.m_chargeMoneyThisMonth);
				}
			}
		}

		public void SetBirthYear(int birthYear)
		{
			this.m_birthYear = birthYear;
		}

		public void SetBirthMonth(int birthMonth)
		{
			this.m_birthMonth = birthMonth;
		}

		public void SetChargeMoneyThisMonth(int chargeMoneyThisMonth)
		{
			this.m_chargeMoneyThisMonth = chargeMoneyThisMonth;
		}

		public void OnClose()
		{
			base.Close(true, true);
			global::Core.SoundManager.getInstance.PlaySe(global::Core.SoundManager.Se.Cancel, null, false);
		}
	}
}
