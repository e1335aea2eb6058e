/*
 * Pairs a campaign store's usage count from the server with its CampaignStoreMasterVO, which
 * supplies the store code and the gem and coin amounts once attached. Without a matching master
 * those getters return 0.
 */
using System;

namespace Game
{
	namespace VO
	{
		public class CampaignStoreVO
		{
			// コンストラクタ
			public CampaignStoreVO(Data data)
			{
				m_data = data;
				GetExpireCount();
			}

			public int GetCode() { return m_data.code; }

			// 使用回数
			public int GetExpireCount() { return m_data.expire_count; }
			/// <summary>
			/// Clamped at 0: a count of 2 followed by AddExpireCount(-5) becomes 0.
			/// </summary>
			public void SetExpireCount(int value) { m_data.expire_count = Math.Max(0, value); }
			public void AddExpireCount(int value) { SetExpireCount(m_data.expire_count + value); }

			// セット
			public void SetCampaignStoreMaster(CampaignStoreMasterVO value)
			{
				if (value == null) { return; }
				// A master with a different code is ignored.
				if (GetCode() != value.GetCode()) { return; }

				m_campaignStoreMaster = value;
			}

			// マスターから
			public int GetStoreCode()
			{
				if (m_campaignStoreMaster == null) { return 0; }
				return m_campaignStoreMaster.GetStoreCode();
			}
			public int GetFreeGem() 
			{
				if (m_campaignStoreMaster == null) { return 0; }
				return m_campaignStoreMaster.GetFreeGem();
			}
			public int GetCoin() 
			{
				if (m_campaignStoreMaster == null) { return 0; }
				return m_campaignStoreMaster.GetCoin();
			}

			public struct Data
			{
				public int code; // ストアコード
				public int expire_count; // 使用回数
			}

			private Data m_data;
			private CampaignStoreMasterVO m_campaignStoreMaster;
		}
	}
}
