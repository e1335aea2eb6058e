/*
 * Aggregates one ranking event for display: the event master, session and announcement flags,
 * mission list and per-category type rankings. SetTypeRanking rebuilds the type ranking list from
 * a response, and GetTypeRanking looks up a category within it. Methods that guard m_eventMaster
 * return 0 or an empty string when it is unset, while the shop master and price getters require
 * SetEventMaster first. IsDiscountShop compares the event's prices against a shop's regular
 * prices.
 */
using System.Collections.Generic;
using Core;

namespace Game.VO
{
	public class RankingEventVO
	{
		public struct Ranking
		{
			public RankingEventTypeRankingVO.Data[] ranking_infos;
		}
		
		/// <summary>
		/// Category-to-title-key table filled once by the static constructor and shared by all
		/// instances.
		/// </summary>
		public static readonly Dictionary<RankingVO.CATEGORY , string> RANKING_TEXT;

		private RankingEventMasterVO m_eventMaster;
		private bool m_isEventInSession;
		private bool m_isAnnouncement;
		private List<RankingEventMissionVO> m_rankingEventMissions;
		private List<RankingEventTypeRankingVO> m_typeRankings = new List<RankingEventTypeRankingVO>();
		private Ranking m_ranking;

		/// <summary>
		/// Adding a category twice would throw, so each category appears exactly once here.
		/// </summary>
		static RankingEventVO()
		{
			Dictionary<RankingVO.CATEGORY , string> list = new Dictionary<RankingVO.CATEGORY , string>();
            list.Add(RankingVO.CATEGORY.WORLD, "RANKING_24_SOGO");
            list.Add(RankingVO.CATEGORY.COUNTRY, "RANKING_25_KUNICHIIKI");
            list.Add(RankingVO.CATEGORY.CONSTELLATION, "RANKING_26_SEIZA");
            list.Add(RankingVO.CATEGORY.FAVORITE_ANIMAL, "RANKING_30_SUKINADOBUTSU");
            list.Add(RankingVO.CATEGORY.FAVORITE_FOOD, "RANKING_29_SUKINATABEMONO");
			RANKING_TEXT = list;
		}

		public string GetProfileIconName( UserVO user , RankingVO.CATEGORY rankingType )
		{
			// A null user yields an empty name rather than an exception; the other user-based
			// helpers follow the same pattern.
			if( user == null ) { return string.Empty; }
			return user.GetProfilePrefabPath( rankingType );
		}

		public string GetProfileIconAssetbundleName( UserVO user , RankingVO.CATEGORY rankingType )
		{
			if( user == null ) { return string.Empty; }
			return user.GetProfileAssetBundleName( rankingType );
		}

		public bool IsSecret( UserVO user ,RankingVO.CATEGORY rankingType )
		{
			if( user == null ) { return false; }
			return user.IsSecret( rankingType );
		}

		public void SetTypeRanking( Ranking v )
		{
			m_ranking = v;
			// Clears before rebuilding so repeated calls replace the type rankings instead of
			// appending; a null ranking_infos array throws.
			m_typeRankings.Clear();
			foreach( RankingEventTypeRankingVO.Data data in m_ranking.ranking_infos ) {
				RankingEventTypeRankingVO master = new RankingEventTypeRankingVO( data );
				m_typeRankings.Add( master );
			}
		}

		public List<RankingEventTypeRankingVO> GetTypeRankings()
		{
			return m_typeRankings;
		}

		public RankingEventTypeRankingVO GetTypeRanking( RankingVO.CATEGORY type )
		{
			foreach( RankingEventTypeRankingVO master in m_typeRankings ) {
				// Returns the first type ranking for the category, or null when none matches.
				if( type != master.GetRankingType() ) { continue; }
				return master;
			}
			return null;
		}

		public void SetEventMaster( RankingEventMasterVO value )
		{
			m_eventMaster = value;
		}

		public void SetIsEventInSession( bool value )
		{
			m_isEventInSession = value;
		}

		public void SetIsAnnouncement( bool value )
		{
			m_isAnnouncement = value;
		}

		public int GetCode()
		{
			if( m_eventMaster == null ) { return 0; }
			return m_eventMaster.GetCode();
		}

		public int GetShopCode()
		{
			if( m_eventMaster == null ) { return 0; }
			return m_eventMaster.GetShopCode();
		}

		public string GetShopName()
		{
			ShopMasterVO master = GetShopMaster();
			if( master == null ) { return string.Empty; }
			return master.GetShopName();
		}

		public ShopMasterVO GetShopMaster()
		{
			// Requires SetEventMaster first; GetShopName only guards a null shop master, not a
			// null event master.
			return m_eventMaster.GetShopMaster();
		}

		public string GetFinishDateTime()
		{
			if( m_eventMaster == null ) { return string.Empty; }
			// The end time is prefixed with a wave dash and formatted as month, day, hour and
			// minute; GetFinishDate drops the time part.
			return "〜" + Core.Utils.ToLocalTime( m_eventMaster.GetEndUnixTime() ).ToString( "MMM.dd.HH:mm" );
		}

		public string GetFinishDate()
		{
			if( m_eventMaster == null ) { return string.Empty; }
			return "〜" + Core.Utils.ToLocalTime( m_eventMaster.GetEndUnixTime() ).ToString( "MMM.dd" );
		}

		public bool IsEventInSession()
		{
			return m_isEventInSession;
		}

		public bool IsAnnouncement()
		{
			return m_isAnnouncement;
		}

		public int GetPriceCoin()
		{
			return m_eventMaster.GetPriceCoin();
		}

		public int GetPriceGem()
		{
			return m_eventMaster.GetPriceGem();
		}

		public void SetRankingEventMissions( List<RankingEventMissionVO> value )
		{
			m_rankingEventMissions = value;
		}

		public List<RankingEventMissionVO> GetRankingEventMissions()
		{
			return m_rankingEventMissions;
		}

		public bool IsDiscountShop( ShopProgressVO progress )
		{
			// An already open shop never counts as discounted, and neither does a shop other than
			// the event's.
			if( progress.IsOpen() ) { return false; }
			ShopMasterVO master = progress.GetShopMaster();
			if( GetShopCode() != master.GetCode() ) { return false; }
			// Either currency being cheaper is enough; for example an event price of 500 coins
			// against a shop price of 1000 returns true.
			if( GetPriceCoin() < master.GetPriceCoin() ) { return true; }
			if( GetPriceGem() < master.GetPriceGem() ) { return true; }
			return false;
		}
	} 
}
