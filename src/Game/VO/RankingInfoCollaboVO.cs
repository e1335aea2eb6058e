/*
 * Wraps one collaboration ranking response entry, made of a collaboration code, a ranking type and
 * a rank, behind read-only getters. The data is fixed once constructed.
 */
namespace Game.VO
{
	/**
	 * データクラス: コラボ用ランキング情報のレスポンス結果格納
	 */
	public class RankingInfoCollaboVO
	{
		//
		//  Structs
		//
		public struct Data
		{
			public int collabo_code;
			public int ranking_type;
			public int rank;
		}


		//=========================================================================
		//  Member Variables
		//
		private Data						m_data;


		//=========================================================================
		//  Constructor
		//
		public RankingInfoCollaboVO( Data data )
		{
			// Data is a struct, so this stores its own copy, and later changes to the caller's
			// value don't reach it.
			m_data = data;
		}


		//=========================================================================
		//  Public Methods
		//

		//-----------------------------------------------
		//  コラボコード
		public int GetCollaboCode()
		{
			return m_data.collabo_code;
		}



		//-----------------------------------------------
		//  ランキングタイプ
		public int GetRankingType()
		{
			return m_data.ranking_type;
		}



		//-----------------------------------------------
		//  Rank
		public int GetRank()
		{
			return m_data.rank;
		}



		//-----------------------------------------------
		//  入賞か？
		public bool IsRankIn()
		{
			// A rank of 0 or below counts as not placed: rank 3 gives true, rank 0 gives false.
			return ( GetRank() > 0 );
		}

	}


}
