/*
 * Describes one grade band in a ranking, with score and rank bounds, a ranking code, an HTML
 * colour string and an optional ranking master that supplies the medal.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game.VO
{
	public class RankingEventTypeRankingRangeVO
	{
		public struct Data
		{
			public int lower_score;
			public int upper_score;
			public int lower_rank;
			public int upper_rank;
			public int ranking_code;
			public string grade_color;
		}

		private Data m_data;
		private RankingMasterVO m_rankingMaster;

		public RankingEventTypeRankingRangeVO( Data data )
		{
			m_data = data;
		}

		public int GetRankingCode()
		{
			return m_data.ranking_code;
		}

		public int GetLowerScore()
		{
			// Negative lower scores are clamped to 0; for example -1 is reported as 0.
			if( m_data.lower_score < 0 ) { return 0; }
			return m_data.lower_score;
		}

		public int GetUpperScore()
		{
			return m_data.upper_score;
		}

		public int GetLowerRank()
		{
			return m_data.lower_rank;
		}

		public int GetUpperRank()
		{
			return m_data.upper_rank;
		}

		public Color GetColor()
		{
			Color color;
			// Parses an HTML colour string such as "#FF8800"; a value that fails to parse falls
			// back to white.
			if( !ColorUtility.TryParseHtmlString( m_data.grade_color , out color ) ) {
				return Color.white;
			}
			return color;
		}

		public int GetRankingMasterCode()
		{
			// Returns the same field as GetRankingCode.
			return m_data.ranking_code;
		}

		public void SetRankingMaster( RankingMasterVO v )
		{
			m_rankingMaster = v;
		}

		public RankingMasterVO GetRankingMaster()
		{
			return m_rankingMaster;
		}

		public MedalMasterVO GetMedalMaster()
		{
			if( m_rankingMaster == null ) { return null; }
			// Without a ranking master there is no medal; otherwise the first medal reward in the
			// master's list wins.
			List<RankingRewardMasterVO> masters = m_rankingMaster.GetRankingRewords();
			if( masters.Count <= 0 ) { return null; }
			foreach( RankingRewardMasterVO master in masters ) {
				if( master.IsMedal() ) {
					return master.GetMedalMaster();
				}
			}
			return null;
		}
	}
}
