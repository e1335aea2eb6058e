/*
 * Draws one day's cell in the comeback bonus list. It switches between coin-only, gem-only and
 * coin-and-gem layouts and writes the amounts into the matching texts. Past days are greyed out.
 * For the current day it plays two effect animations one after the other, and IsAnimationFinished
 * reports when both are done. Days already received show a check mark instead.
 */
using Core;
using Game.Common;
using UnityEngine;
using UnityEngine.UI;

namespace Game.View.HomeParts
{
	public class ComebackLoginBonusItem : MyMonoBehaviour
	{
	#region Properties

		[SerializeField]
		private GameObject m_moneyAndGem;

		[SerializeField]
		private GameObject m_moneyOnly;

		[SerializeField]
		private GameObject m_gemOnly;

		[SerializeField]
		private GameObject m_effect1;

		[SerializeField]
		private GameObject m_effect2;

		[SerializeField]
		private Text m_coinText_MoneyAndGem;

		[SerializeField]
		private Text m_gemText_MoneyAndGem;

		[SerializeField]
		private Text m_coinText_MoneyOnly;

		[SerializeField]
		private Text m_gemText_GemOnly;

		[SerializeField]
		private GameObject m_checkMark;

		[SerializeField]
		private GameObject m_disable;

		private bool m_isAnimationFinished = false;

	#endregion

	#region Public functions

		/// <summary>
		/// アニメーションが終了しているか.
		/// </summary>
		public bool IsAnimationFinished
		{
			get
			{
				return m_isAnimationFinished;
			}
		}

		/// <summary>
		/// 初期化.
		/// </summary>
		public void Init( VO.SpecialLoginBonusVO.Reward reward )
		{
			Init( reward.loginCount, reward.coin, reward.gem, reward.received, reward.currentLoginCount );
		}

		/// <summary>
		/// 初期化.
		/// </summary>
		public void Init( int loginCount, int coin, int gem, bool received, int currentLoginCount )
		{
			// Resets the flag so a reused item does not report an earlier animation as finished.
			m_isAnimationFinished = false;

			// With both amounts zero, none of the three layouts is active.
			SetActive( m_moneyAndGem, IsMoneyAndGem( coin, gem ) );
			SetActive( m_moneyOnly, IsMoneyOnly( coin, gem ) );
			SetActive( m_gemOnly, IsGemOnly( coin, gem ) );
			// The disabled overlay covers only days before the current login count.
			SetActive( m_disable, loginCount < currentLoginCount );

			SetText( GetCoinText( coin, gem ), coin );
			SetText( GetGemText( coin, gem ), gem );

			// 現在日数アイテムのみエフェクトを表示する
			if ( loginCount == currentLoginCount )
			{
				SetActive( m_effect1, true );
				WaitForFinishAnimator( MyMonoBehaviour.GetComponent<Animator>( m_effect1 ), () =>
				{
					SetActive( m_effect1, false );
					SetActive( m_effect2, true );

					WaitForFinishAnimator( MyMonoBehaviour.GetComponent<Animator>( m_effect2 ), () =>
					{
						m_isAnimationFinished = true;
					} );
				} );
			}
			else if ( ! received )
			{
				SetActive( m_effect1, false );
				SetActive( m_effect2, false );
			}
			else
			{
				// A past day that was received shows its check mark straight away.
				SkipCheckMarkAnimation();
			}
		}

		/// <summary>
		/// チェックマークアニメーションをスキップ
		/// </summary>
		public void SkipCheckMarkAnimation() {
			if ( m_checkMark == null ) {
				return;
			}

			// アニメーションをスキップするため隠れているアイテムとならないようにする
			m_checkMark.transform.SetParent( transform );

			SetActive( m_checkMark, true );
		}

	#endregion	// Public functions

	#region Private functions

		/// <summary>
		/// Returns null for a gem-only reward. With coin and gem both zero it falls through and
		/// returns the coin-only text.
		/// </summary>
		private Text GetCoinText( int coin, int gem )
		{
			if ( IsGemOnly( coin, gem ) )
			{
				return null;
			}

			if ( IsMoneyAndGem( coin, gem ) )
			{
				return m_coinText_MoneyAndGem;
			}

			return m_coinText_MoneyOnly;
		}

		private Text GetGemText( int coin, int gem )
		{
			if ( IsMoneyOnly( coin, gem ) )
			{
				return null;
			}

			if ( IsMoneyAndGem( coin, gem ) )
			{
				return m_gemText_MoneyAndGem;
			}

			return m_gemText_GemOnly;
		}

		private bool IsMoneyAndGem( int coin, int gem )
		{
			return coin > 0 && gem > 0;
		}

		private bool IsMoneyOnly( int coin, int gem )
		{
			return coin > 0 && gem == 0;
		}

		private bool IsGemOnly( int coin, int gem )
		{
			return coin == 0 && gem > 0;
		}

	#endregion Private functions
	}
}
