/*
 * Shows the window for the comeback reward that was just received. Open takes the current day's
 * coin and gem from the VO, builds the same title as the bonus list, chooses a coin-only, gem-only
 * or both layout, and plays the open animation. Closing plays a sound and, once the close
 * finishes, closes the popup under CLOSE_HANDLE and then runs the comeback callback passed to
 * Open.
 */
using Core;
using Game.Common;
using UnityEngine;
using UnityEngine.UI;

namespace Game.View.HomeParts
{
	public class ComebackLoginBonusReceived : BasePopup
	{
	#region Properties

		private const string PREFAB_NAME = "Prefab/Common/Window/LoginBonus/ComebackBonusWindow";

		[SerializeField]
		private GameObject m_moneyOnly;

		[SerializeField]
		private GameObject m_gemOnly;

		[SerializeField]
		private GameObject m_moneyAndGem;

		[SerializeField]
		private Text m_moneyOnlyNum;

		[SerializeField]
		private Text m_gemOnlyNum;

		[SerializeField]
		private Text m_moneyFullNum;

		[SerializeField]
		private Text m_gemFullNum;

		[SerializeField]
		private Text m_title;

		private Callback m_closeComebackCallback;

	#endregion	// Properties

	#region Static functions

		/// <summary>
		/// Listener key passed to Close when the window finishes closing.
		/// </summary>
		public static string CLOSE_HANDLE = "onClose";

	#endregion	// Static functions

	#region Methods

		/// <summary>
		/// モジュール化.
		/// </summary>
		public static GameObject Build()
		{
			return BasePopup.Build( ComebackLoginBonusReceived.PREFAB_NAME, new Param( true, false ) );
		}

		/// <summary>
		/// 開く.
		/// </summary>
		public void Open(VO.SpecialLoginBonusVO vo, Callback closeComeback)
		{
			// Uses the reward for the current login count only.
			var reward = vo.GetCurrentReward();

			m_closeComebackCallback = closeComeback;

			SetText( m_title, ComebackLoginBonus.GetTitleString( vo ) );

			Open( reward.coin, reward.gem );
		}

		/// <summary>
		/// 開く.
		/// </summary>
		private void Open(int money, int gem)
		{
			Display( money, gem );
			PlayOpenAnimation();
		}

		/// <summary>
		/// 表示処理.
		/// </summary>
		private void Display(int money, int gem)
		{
			// Unlike ComebackLoginBonusItem, the "only" checks use <= 0, so a negative amount
			// counts as none.
			SetActive( m_moneyOnly, IsMoneyOnly( money, gem ) );
			SetActive( m_gemOnly, IsGemOnly( money, gem ) );
			SetActive( m_moneyAndGem, IsMoneyAndGem( money, gem ) );

			var moneyText = GetMoneyText( money, gem );

			// GetMoneyText always returns a field. This check only matters when that serialized
			// Text is not assigned. For a gem-only reward, money 0 is still written into the
			// hidden coin-only text.
			if ( moneyText != null )
			{
				SetText( moneyText, money );
			}

			var gemText = GetGemText( money, gem );

			if ( gemText != null )
			{
				SetText( gemText, gem );
			}
		}

		private bool IsMoneyAndGem( int money, int gem )
		{
			return money > 0 && gem > 0;
		}

		private bool IsMoneyOnly( int money, int gem )
		{
			return money > 0 && gem <= 0;
		}

		private bool IsGemOnly( int money, int gem )
		{
			return gem > 0 && money <= 0;
		}

		private Text GetMoneyText( int money, int gem)
		{
			if ( IsMoneyAndGem( money, gem ) )
			{
				return m_moneyFullNum;
			}

			return m_moneyOnlyNum;
		}

		private Text GetGemText( int money, int gem )
		{
			if ( IsMoneyAndGem( money, gem ) )
			{
				return m_gemFullNum;
			}

			return m_gemOnlyNum;
		}

		/// <summary>
		/// 閉じる.
		/// </summary>
		public void OnClose()
		{
			PlaySe( SoundManager.Se.Cancel );
			// With a window animation the close plays and its event calls FinishedCloseAnimation;
			// without one FinishedCloseAnimation runs at once. Either way the close listener and the
			// comeback callback run once.
			if ( m_windowAnimation == null )
			{
				FinishedCloseAnimation();
			}
			else
			{
				m_windowAnimation.enabled = true;
			}
		}

		protected override void FinishedOpenAnimation()
		{
			// Adds nothing beyond the base behaviour.
			base.FinishedOpenAnimation();
		}

		protected override void FinishedCloseAnimation()
		{
			// The popup is closed with the close handle first, and the comeback callback runs
			// after that.
			Close( ComebackLoginBonusReceived.CLOSE_HANDLE, true, true );
			MyMonoBehaviour.SafePerform( m_closeComebackCallback );
		}

	#endregion	// Methods
	}
}
