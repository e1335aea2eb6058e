/*
 * Builds the ranking view for one ranking category: the constructor wraps each raw range into a
 * RankingEventTypeRankingRangeVO and sorts them, and GetOwnRange then locates the band that
 * contains the user's own rank. A static helper maps category numbers to title keys.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game.VO
{
	public class RankingEventTypeRankingVO
	{
		public struct Data
		{
			public RankingVO.CATEGORY ranking_type;
			public RankingEventTypeRankingRangeVO.Data[] ranges;
			public int self_rank;
			public int self_score;
		}

		private Data m_data;
		private List<RankingEventTypeRankingRangeVO> m_ranges = new List<RankingEventTypeRankingRangeVO>();
		private UserVO m_user;

		public RankingEventTypeRankingVO( Data data )
		{
			m_data = data;
			m_ranges.Clear();
			// Requires a non-null ranges array; iterating null throws.
			foreach( RankingEventTypeRankingRangeVO.Data value in m_data.ranges ) {
				m_ranges.Add( new RankingEventTypeRankingRangeVO( value ) );
			}
			// Sorted descending by lower rank, so the band with the largest lower rank comes
			// first; for example lower ranks 10, 100, 50 become 100, 50, 10.
			m_ranges.Sort( ( a , b ) => b.GetLowerRank() - a.GetLowerRank() );
		}

		private int GetProfileCode()
		{
			// Returns 0 without a user and -1 for the WORLD category, which skips the per-category
			// profile lookup.
			if( m_user == null ) { return 0; }
			if( GetRankingType() == RankingVO.CATEGORY.WORLD ) { return -1; }
			return m_user.GetProfileCode( GetRankingType() );
		}

		public RankingEventTypeRankingRangeVO GetOwnRange()
		{
			foreach( RankingEventTypeRankingRangeVO range in m_ranges ) {
				// A band holds ranks between upper (smaller number) and lower (larger number);
				// with upper 1 and lower 10 a self rank of 5 matches, and the first match in
				// sorted order wins.
				if( range.GetLowerRank() >= GetSelfRank() && range.GetUpperRank() <= GetSelfRank() ) {
					return range;
				}
			}
			return null;
		}

		public RankingEventTypeRankingRangeVO[] GetRanges()
		{
			return m_ranges.ToArray();
		}

		public RankingVO.CATEGORY GetRankingType()
		{
			return m_data.ranking_type;
		}

		public int GetSelfScore()
		{
			return m_data.self_score;
		}

		public int GetSelfRank()
		{
			return m_data.self_rank;
		}

		public static string GetTitleKey( int type )
		{
			// Unknown categories yield an empty key; the keys match those in
			// RankingEventVO.RANKING_TEXT.
			switch( ( RankingVO.CATEGORY )type ) {
				case RankingVO.CATEGORY.WORLD:
					return "RANKING_24_SOGO";
				case RankingVO.CATEGORY.COUNTRY:
					return "RANKING_25_KUNICHIIKI";
				case RankingVO.CATEGORY.CONSTELLATION:
					return "RANKING_26_SEIZA";
				case RankingVO.CATEGORY.FAVORITE_FOOD:
					return "RANKING_29_SUKINATABEMONO";
				case RankingVO.CATEGORY.FAVORITE_ANIMAL:
					return "RANKING_30_SUKINADOBUTSU";
				default: return string.Empty;
			}
		}
	}
}
