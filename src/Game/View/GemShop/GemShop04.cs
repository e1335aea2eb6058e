/*
 * Lets the user pick a birth year and month from two dropdowns, each starting with a blank option
 * 0, and enables registration only for a month that is not in the future and lies within the last
 * s_allYear years. SetBirthYearMonth, if called before Initialize, preselects the values;
 * Initialize builds the options from the device clock. OnYearChanged and OnMonthChanged map a
 * dropdown index back to a value and recheck the button, and OnRegister hands the values to the
 * callback without closing the popup.
 */
using Core;
using Game.Common;
using Game.Model;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Game.View.GemShop
{
	public class GemShop04 : BasePopup
	{
		/// <summary>
		/// Span of years offered; the list holds s_allYear + 1 years, ending with the current year.
		/// </summary>
		private static int s_allYear = 100;

		public static int s_defaultYear;

		public static int s_defaultMonth;

		private GemShop04.CallbackOnRegister m_onRegister;

		private int m_thisYear;

		private int m_thisMonth;

		private int m_birthYear;

		private int m_birthMonth;

		[SerializeField]
		private Dropdown m_yearDropdown;

		[SerializeField]
		private Dropdown m_monthDropdown;

		[SerializeField]
		private Button m_registerButton;

		public static GameObject Build()
		{
			return BasePopup.Build("Prefab/GemShop/GemShop04", new BasePopup.Param(true, false, false));
		}

		public void SetBirthYearMonth(int birthYear, int birthMonth)
		{
			this.m_birthYear = birthYear;
			this.m_birthMonth = birthMonth;
		}

		public void SetOnRegister(GemShop04.CallbackOnRegister onRegister)
		{
			this.m_onRegister = onRegister;
		}

		protected override void Initialize()
		{
			base.SetBackButton(new MyMonoBehaviour.Callback(this.OnClose));
			DateTime now = DateTime.Now;
			this.m_thisYear = now.Year;
			this.m_thisMonth = now.Month;
			if (this.m_yearDropdown != null)
			{
				// Cleared first so that the options from the prefab never mix with the generated
				// ones.
				this.m_yearDropdown.options.Clear();
				this.m_yearDropdown.options.Add(new Dropdown.OptionData(string.Empty));
				int firstYear = this.m_thisYear - GemShop04.s_allYear;
				for (int i = firstYear; i <= this.m_thisYear; i++)
				{
					this.m_yearDropdown.options.Add(new Dropdown.OptionData(string.Format("{0}", i)));
				}
				// A stored year outside the range becomes firstYear - 1, which maps to option 0 (the
				// blank entry).
				if (this.m_birthYear < firstYear || this.m_birthYear > this.m_thisYear)
				{
					this.m_birthYear = firstYear - 1;
				}
				// For example, in 2024 firstYear is 1924, so 1990 maps to option 67.
				this.m_yearDropdown.value = this.m_birthYear - firstYear + 1;
				this.m_yearDropdown.RefreshShownValue();
			}
			if (this.m_monthDropdown != null)
			{
				this.m_monthDropdown.options.Clear();
				this.m_monthDropdown.options.Add(new Dropdown.OptionData(string.Empty));
				for (int j = 1; j <= 12; j++)
				{
					this.m_monthDropdown.options.Add(new Dropdown.OptionData(string.Format("{0}", j)));
				}
				// Because option 0 is blank, a month's option index equals its number; an invalid
				// month becomes 0 and selects the blank option.
				if (this.m_birthMonth < 1 || this.m_birthMonth > 12)
				{
					this.m_birthMonth = 0;
				}
				this.m_monthDropdown.value = this.m_birthMonth;
				this.m_monthDropdown.RefreshShownValue();
			}
			this.updateRegisterButton();
		}

		private void updateRegisterButton()
		{
			if (this.m_registerButton != null)
			{
				int firstYear = this.m_thisYear - GemShop04.s_allYear;
				bool isYearValid = this.m_birthYear >= firstYear && this.m_birthYear <= this.m_thisYear;
				// In the current year only months up to the current one count, so if this month is
				// 5, months 6 to 12 of this year disable registration.
				int lastMonth = (this.m_birthYear != this.m_thisYear) ? 12 : this.m_thisMonth;
				bool isMonthValid = this.m_birthMonth >= 1 && this.m_birthMonth <= lastMonth;
				bool canRegister = isYearValid && isMonthValid;
				// Both flags are switched so that the button looks and acts disabled at the same
				// time.
				this.m_registerButton.enabled = canRegister;
				this.m_registerButton.interactable = canRegister;
			}
		}

		public void OnYearChanged()
		{
			if (this.m_yearDropdown != null)
			{
				int firstYear = this.m_thisYear - GemShop04.s_allYear;
				// Selecting the blank option gives firstYear - 1, which fails the range check and
				// disables registration.
				this.m_birthYear = this.m_yearDropdown.value + firstYear - 1;
			}
			this.updateRegisterButton();
		}

		public void OnMonthChanged()
		{
			if (this.m_monthDropdown != null)
			{
				this.m_birthMonth = this.m_monthDropdown.value;
			}
			this.updateRegisterButton();
		}

		public void OnRegister()
		{
			if (this.m_onRegister != null)
			{
				// The values are passed as they are; the popup stays open, and the callback
				// decides what happens next.
				this.m_onRegister(this.m_birthYear, this.m_birthMonth);
			}
			global::Core.SoundManager.getInstance.PlaySe(global::Core.SoundManager.Se.Tap, null, false);
		}

		public void OnClose()
		{
			base.Close(true, true);
			global::Core.SoundManager.getInstance.PlaySe(global::Core.SoundManager.Se.Cancel, null, false);
		}

		public delegate void CallbackOnRegister(int birthYear, int birthMonth);
	}
}
