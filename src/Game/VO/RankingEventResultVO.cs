/*
 * Holds one ranking result (ranking type, type code, rank, reward codes) and resolves its medal
 * through the ranking reward masters attached afterwards.
 */
using System.Collections.Generic;

namespace Game.VO
{
	public class RankingEventResultVO
	{
		public struct Data
		{
			public int ranking_type;
			public int type_code;
			public int rank;
			public int[] reward_codes;
		}

		private Data m_data;
		private List<RankingRewardMasterVO> m_rankingRewardMasters;

		public RankingEventResultVO( Data data )
		{
			m_data = data;
		}

		public int GetRankingType()
		{
			return m_data.ranking_type;
		}

		public int GetTypeCode()
		{
			return m_data.type_code;
		}

		public int GetRank()
		{
			return m_data.rank;
		}

		public int[] GetRewardCodes()
		{
			return m_data.reward_codes;
		}

		public void SetRankingRewardMasters( List<RankingRewardMasterVO> values )
		{
			m_rankingRewardMasters = values;
		}

		public List<RankingRewardMasterVO> GetRankingRewardMasters()
		{
			return m_rankingRewardMasters;
		}

		public MedalMasterVO GetMedalMaster()
		{
			// Returns the medal of the first reward that is a medal, and null when masters were
			// never set or none is a medal.
			if( m_rankingRewardMasters == null ) { return null; }
			RankingRewardMasterVO master = m_rankingRewardMasters.Find( a => a.IsMedal() );
			if( master == null ) { return null; }
			return master.GetMedalMaster();
		}
	}
}
