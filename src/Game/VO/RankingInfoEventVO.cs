/*
 * Wraps one event ranking entry, with event code, ranking type and rank, and treats any rank above
 * zero as placed.
 */
namespace Game.VO
{
	public class RankingInfoEventVO
	{
		public struct Data
		{
			public int event_code;
			public int ranking_type;
			public int rank;
		}

		private Data m_data;

		public RankingInfoEventVO( Data data )
		{
			m_data = data;
		}

		public int GetEventCode()
		{
			return m_data.event_code;
		}

		public int GetRankingType()
		{
			return m_data.ranking_type;
		}

		public int GetRank()
		{
			return m_data.rank;
		}

		public bool IsRankIn()
		{
			// Rank 0 or below means the user did not rank in.
			return GetRank() > 0;
		}
	} 
}
