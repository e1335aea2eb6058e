/*
 * Holds a collaboration lottery server result (coin, free gems, completion flag and card records)
 * and applies it to menu cards supplied through SetMdCollaboMenuCards. Update stores the new data,
 * clears every card, then matches each record to a card by lottery code. Cards must be supplied
 * before Update, because records with no matching card are dropped.
 */
using UnityEngine;
using System.Collections.Generic;


namespace Game.VO
{
	public class MdCollaboLotteryVO
	{
		//
		//  Structs
		//
		public struct Data
		{
			public int coin;
			public int free_gem;
			public bool lottery_completion;
			public MdCollaboMenuCardVO.Data[] latest_lotteries;
			public MdCollaboMenuCardVO.Data new_lottery;
		}

		//
		//  Member Variables
		//
		private Data m_data;
		/// <summary>
		/// Starts empty so the lookups work before any cards are set. SetMdCollaboMenuCards
		/// replaces this list reference rather than filling it.
		/// </summary>
		private List<MdCollaboMenuCardVO> m_mdCollaboMenuCards = new List<MdCollaboMenuCardVO>();

		//
		//  Constructor
		//
		public MdCollaboLotteryVO( Data data )
		{
			m_data = data;
		}

		//
		//  Public Methods
		//
		public void SetMdCollaboMenuCards( List<MdCollaboMenuCardVO> values )
		{
			m_mdCollaboMenuCards = values;
		}

		public void Update( Data data )
		{
			m_data = data;

			// Order matters here. Clearing first stops counts and new flags from an earlier update
			// lingering. Applying new_lottery last with true makes it the card that
			// GetNewMdCollaboMenuCard finds.
			ResetLotteries();
			UpdateLotteries( m_data.latest_lotteries, false );
			UpdateLottery( m_data.new_lottery, true );
		}

		private void ResetLotteries()
		{
			List<MdCollaboMenuCardVO> MdCollaboMenuCards = GetMdCollaboMenuCards();

			foreach( MdCollaboMenuCardVO MdCollaboMenuCard in MdCollaboMenuCards )
			{
				if( MdCollaboMenuCard == null )
				{
					continue;
				}	// if

				MdCollaboMenuCard.Reset();
			}	// foreach
		}

		private void UpdateLotteries( MdCollaboMenuCardVO.Data[] datas, bool isNew )
		{
			if( datas == null )
			{
				return;
			}	// if

			foreach( MdCollaboMenuCardVO.Data data in m_data.latest_lotteries )
			{
				UpdateLottery( data, isNew );
			}	// foreach
		}

		private void UpdateLottery( MdCollaboMenuCardVO.Data data, bool isNew )
		{
			// A record whose code matches no card is ignored, for example code 5 when only cards 1
			// and 2 exist.
			MdCollaboMenuCardVO MdCollaboMenuCard = GetMdCollaboMenuCard( data.collabo_lottery_code );

			if( MdCollaboMenuCard == null )
			{
				return;
			}	// if

			MdCollaboMenuCard.Update( data );
			MdCollaboMenuCard.SetIsNew( isNew );
		}

		public int GetCoin()
		{
			return m_data.coin;
		}

		public int GetFreeGem()
		{
			return m_data.free_gem;
		}

		public bool IsLotteryCompletion()
		{
			return m_data.lottery_completion;
		}

		public List<MdCollaboMenuCardVO> GetMdCollaboMenuCards()
		{
			return m_mdCollaboMenuCards;
		}

		public MdCollaboMenuCardVO GetNewMdCollaboMenuCard()
		{
			if( m_mdCollaboMenuCards == null )
			{
				return null;
			}	// if

			// Returns the first card flagged new, or null if none is.
			return m_mdCollaboMenuCards.Find( ( MdCollaboMenuCardVO a ) =>
			{
				return a.IsNew();
			} );
		}

		//
		//  Accessor
		//
		private MdCollaboMenuCardVO GetMdCollaboMenuCard( int code )
		{
			if( m_mdCollaboMenuCards == null )
			{
				return null;
			}	// if

			return m_mdCollaboMenuCards.Find( ( MdCollaboMenuCardVO a ) =>
			{
				return a.GetCode() == code;
			} );
		}
	}
}
