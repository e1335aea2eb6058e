/*
 * Wraps a finished ranking event's reward payload: score, per-ranking results and participation
 * coins and gems, plus an optional event master for the shop name. The raw results array and the
 * wrapped result objects are stored separately, so SetRankingEventResults has to be called before
 * GetRankingEventResults returns anything. The Exist methods let callers decide which reward
 * sections to show.
 */
using System.Collections.Generic;

namespace Game.VO
{
	public class RankingEventRewardVO
	{
		public struct Response
		{
			/// <summary>
			/// Top-level response shape whose ranking_event field carries the Data below.
			/// </summary>
			public Data ranking_event;
		}

		public struct Data
		{
			public int event_code;
			public int score;
			/// <summary>
			/// Raw result entries; ExistRankingReward checks these, not the wrapped list set
			/// through SetRankingEventResults.
			/// </summary>
			public RankingEventResultVO.Data[] results;
			public ParticipationRewards participation_rewards;
		}

		public struct ParticipationRewards
		{
			public int coin;
			public int free_gem;
		}

		private Data m_data;
		private RankingEventMasterVO m_rankingEventMaster;
		private List<RankingEventResultVO> m_rankingEventResults;

		public RankingEventRewardVO( Data data )
		{
			m_data = data;
		}

		public void SetRankingEventMaster( RankingEventMasterVO value )
		{
			m_rankingEventMaster = value;
		}

		public int GetEventCode()
		{
			return m_data.event_code;
		}

		public int GetScore()
		{
			return m_data.score;
		}

		public int GetCoin()
		{
			return m_data.participation_rewards.coin;
		}

		public int GetFreeGem()
		{
			return m_data.participation_rewards.free_gem;
		}

		public RankingEventResultVO.Data[] GetResults()
		{
			return m_data.results;
		}

		public void SetRankingEventResults( List<RankingEventResultVO> values )
		{
			m_rankingEventResults = values;
		}

		public List<RankingEventResultVO> GetRankingEventResults()
		{
			return m_rankingEventResults;
		}

		public bool Exist()
		{
			// A default-initialised Data has event_code 0, which is taken to mean no event
			// payload.
			return m_data.event_code != 0;
		}

		public bool ExistRankingReward()
		{
			// A missing results array counts the same as an empty one.
			if( m_data.results == null ) { return false; }
			return m_data.results.Length > 0;
		}

		public bool ExistParticipationReward()
		{
			// Either currency alone is enough; both 0 means no participation reward.
			return GetCoin() > 0 || GetFreeGem() > 0;
		}

		public string GetShopName()
		{
			if( m_rankingEventMaster == null ) { return string.Empty; }
			return m_rankingEventMaster.GetShopName();
		}
	}
}
