/*
 * Tracks one ranking-event collect-item mission: the collected count, the reward codes earned, and
 * the item and reward masters attached afterwards. The reward masters are kept sorted by required
 * count, which lets the current-target, completion and star methods scan them in order and stop at
 * the first threshold not yet reached. Update overloads refresh the count and reward codes from
 * two response shapes, and ToHash serialises the raw data struct.
 */
using System.Collections.Generic;
using Core;

namespace Game.VO
{
	public class RankingEventMissionVO
	{
		/// <summary>
		/// Combined with the collect item code in GetTableName to form a per-item key.
		/// </summary>
		public static readonly string COLLECT_ITEM_TABLE_NAME = "collect_item";

		public struct Response
		{
			public ResponseData[] collect_items;
		}

		public struct ResponseData
		{
			public int code;
			public int count;
		}

		public struct Data
		{
			public int event_code;
			public int collect_item_code;
			public int count;
			public int[] reward_codes;

			public Data( int eventCode , int collectItemCode )
			{
				event_code = eventCode;
				collect_item_code = collectItemCode;
				count = 0;
				// Starts with an empty reward array so GetRewardCodes never copies from null after
				// construction.
				reward_codes = new int[0];
			}
		}

		private Data m_data;
		private CollectItemMasterVO m_collectItemMaster;
		private List<CollectRewardMasterVO> m_collectRewardMasters = new List<CollectRewardMasterVO>();

		public RankingEventMissionVO( Data data )
		{
			m_data = data;
		}

		public void Update( ResponseData value )
		{
			SetCollectItemCount( value.count );
			// Calling the params method with no arguments assigns an empty array, so this response
			// shape clears any earlier reward codes.
			SetRewardCodes();
		}

		public void Update( ResponseDataElements.CollectItem value )
		{
			SetCollectItemCount( value.count );
			SetRewardCodes( value.reward_codes );
		}

		public void SetRewardCodes( params int[] values )
		{
			m_data.reward_codes = values;
		}

		public void SetCollectItemMaster( CollectItemMasterVO value )
		{
			if( value == null ) { return; }
			// A master whose code differs from this mission's collect item is ignored silently,
			// keeping the previous master.
			if( value.GetCode() != GetCollectItemCode() ) { return; }
			m_collectItemMaster = value;
		}

		public CollectItemMasterVO GetCollectItemMaster()
		{
			return m_collectItemMaster;
		}

		public void SetCollectRewardMasters( List<CollectRewardMasterVO> value )
		{
			if( value == null ) { return; }
			m_collectRewardMasters = value;
			// Sorted ascending by required count in place on the caller's list; the current-target
			// and star methods depend on this order.
			m_collectRewardMasters.Sort( ( a , b ) => a.GetCollectItemCount() - b.GetCollectItemCount() );
		}

		public int GetEventCode()
		{
			return m_data.event_code;
		}

		public int GetCollectItemCode()
		{
			return m_data.collect_item_code;
		}

		public int GetCollectItemCount()
		{
			return m_data.count;
		}

		public void AddCollectItemCount( int value )
		{
			SetCollectItemCount( GetCollectItemCount() + value );
		}

		public void SetCollectItemCount( int value )
		{
			m_data.count = value;
		}

		public string GetCollectItemName()
		{
			if( m_collectItemMaster == null ) { return string.Empty; }
			return m_collectItemMaster.GetName();
		}

		public List<int> GetItemCodes()
		{
			if( m_collectItemMaster == null ) { return new List<int>(); }
			return m_collectItemMaster.GetItemCodes();
		}

		public bool IsPerson()
		{
			// Requires SetCollectItemMaster to have accepted a master, unlike GetCollectItemName
			// and GetItemCodes, which fall back when none is set.
			return m_collectItemMaster.IsPerson();
		}

		public bool IsRecipe()
		{
			return m_collectItemMaster.IsRecipe();
		}

		public int GetMaxCollectItemCount()
		{
			int max = 0;
			if( m_collectRewardMasters == null ) { return 0; }
			foreach( CollectRewardMasterVO master in m_collectRewardMasters ) {
				// Picks the largest threshold, which is also the last one after the ascending
				// sort.
				max = UnityEngine.Mathf.Max( max , master.GetCollectItemCount() );
			}
			return max;
		}

		public string GetTableName()
		{
			// For example, collect item code 5 gives "collect_item.5".
			return COLLECT_ITEM_TABLE_NAME + "." + GetCollectItemCode();
		}

		public Dictionary<string , object> ToHash()
		{
			return Utils.ToHash( m_data );
		}

		public List<int> GetRewardCodes()
		{
			// Returns a new list so callers cannot modify the stored array through it.
			List<int> list = new List<int>( m_data.reward_codes );
			return list;
		}

		public string GetMissionNameKey()
		{
			return m_collectItemMaster.GetMissionNameKey();
		}

		public List<CollectRewardMasterVO> GetCollectRewardMasters()
		{
			return m_collectRewardMasters;
		}

		public bool IsComplete()
		{
			// True once the count has reached every threshold, and also true when no reward
			// masters are set.
			return GetCurrentCollectRewardMasterVO() == null;
		}

		public CollectRewardMasterVO GetCurrentCollectRewardMasterVO( int count , bool isNotNull = false )
		{
			foreach( CollectRewardMasterVO master in m_collectRewardMasters ) {
				// Thresholds are checked in ascending order, so the first one strictly above the
				// count is the next target; with thresholds 10, 30, 50 and count 30 the 50 master
				// is returned.
				if( master.GetCollectItemCount() > count ) {
					return master;
				}
			}
			if( isNotNull ) {
				// With isNotNull the highest threshold is returned after all are reached; an empty
				// list makes this index -1 and throws.
				return m_collectRewardMasters[ m_collectRewardMasters.Count - 1 ];
			}
			return null;
		}

		public CollectRewardMasterVO GetCurrentCollectRewardMasterVO( bool isNotNull = false )
		{
			CollectRewardMasterVO current = GetCurrentCollectRewardMasterVO( GetCollectItemCount() , isNotNull );
			return current;
		}

		public int GetCurrentCollectRewardMasterCount()
		{
			CollectRewardMasterVO master = GetCurrentCollectRewardMasterVO();
			if( master == null ) { return 0; }
			return master.GetCollectItemCount();
		}

		public int GetStarNum( int collectNum = -1 )
		{
			int count = collectNum;
			// Zero or a negative value, including an explicit 0, falls back to the stored collect
			// count.
			if( count <= 0 ) {
				count = GetCollectItemCount();
			}
			int i = 0;
			foreach( CollectRewardMasterVO master in m_collectRewardMasters ) {
				if( master.GetCollectItemCount() > count ) {
					// The index of the first unmet threshold is the star count; with thresholds
					// 10, 30, 50 and count 35 this returns 2.
					return i;
				}
				i++;
			}
			// Returns 3 whenever every threshold is met, regardless of how many reward masters
			// there are.
			return 3;
		}
	}
}
