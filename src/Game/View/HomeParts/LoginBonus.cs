/*
 * Shows today's login bonus in a popup. Build creates it from a prefab, and SetLoginBonus must run
 * before Open, because Open reads the stored bonus to choose which panel to show and fill its
 * money and gem labels. When the open animation ends, it raises FINISHED_OPEN_ANIMATION. Closing
 * plays the window animation when there is one, then closes with the onClose event.
 */
using Core;
using Game.Common;
using UnityEngine;
using UnityEngine.UI;
using Game.VO;

namespace Game.View.HomeParts
{
		public class LoginBonus : BasePopup
		{
				public const string ON_CLOSE = "onClose";

				public const string FINISHED_OPEN_ANIMATION = "FINISHED_OPEN_ANIMATION";

				[SerializeField]
				private GameObject
						m_contentMoney;

				[SerializeField]
				private GameObject
						m_contentMoneyAndGem;

				[SerializeField]
				private GameObject
						m_contentGem;

				[SerializeField]
				private Text[]
						m_moneyNums;

				[SerializeField]
				private Text[]
						m_gemNums;

		protected LoginBonusVO m_loginBonus;

		public static GameObject Build()
		{
			return BasePopup.Build("Prefab/Common/Window/LoginBonus/TodayLoginBonus", new BasePopup.Param(true, false, false));
		}

		public void SetLoginBonus(LoginBonusVO v)
		{
			this.m_loginBonus = v;
		}

		public void Open()
		{
			this.PlayOpenAnimation();
			this.ShowBonus();
		}

				/// <summary>
				/// All three panels are hidden first, then only the one matching the bonus type is
				/// shown. A type other than these three leaves all hidden. Money and gem labels are
				/// filled in every case, whether or not their panel is visible.
				/// </summary>
				private void ShowBonus()
				{
						this.SetActive (this.m_contentMoney, false);
						this.SetActive (this.m_contentMoneyAndGem, false);
						this.SetActive (this.m_contentGem, false);
			switch (this.m_loginBonus.GetBonusContents())
						{
				case LoginBonusVO.BonusContentsType.MONEY:
								this.SetActive (this.m_contentMoney, true);
								break;
				case LoginBonusVO.BonusContentsType.GEM:
								this.SetActive (this.m_contentGem, true);
								break;
				case LoginBonusVO.BonusContentsType.MONEY_AND_GEM:
								this.SetActive (this.m_contentMoneyAndGem, true);
								break;
						}
						foreach (Text text in this.m_moneyNums)
						{
				this.SetText (text, this.m_loginBonus.GetNum (LoginBonusVO.AttachType.MONEY));
						}
						foreach (Text text in this.m_gemNums)
						{
								this.SetText (text, this.m_loginBonus.GetNum (LoginBonusVO.AttachType.FREE_GEM));
						}
				}

				/// <summary>
				/// Stopping and disabling the animation holds the window open. OnClose later
				/// re-enables it to play the close.
				/// </summary>
				protected override void FinishedOpenAnimation()
				{
						if (this.m_windowAnimation == null) {
								return;
						}
						this.m_windowAnimation.Stop ();
						this.m_windowAnimation.enabled = false;
			this.Call ("FINISHED_OPEN_ANIMATION");
				}

				public void OnClose()
				{
						this.PlaySe (SoundManager.Se.Cancel);
			// With no window animation FinishedCloseAnimation runs at once. Otherwise re-enabling
			// the animation plays the close, and FinishedCloseAnimation then closes it.
			if (this.m_windowAnimation == null) {
								this.FinishedCloseAnimation ();
						} else {
								this.m_windowAnimation.enabled = true;
						}
				}

				/// <summary>
				/// The event name matches ON_CLOSE.
				/// </summary>
				protected override void FinishedCloseAnimation()
				{
						this.Close ("onClose", true, true);
				}
		}
}
