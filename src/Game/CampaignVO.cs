/*
 * Tracks a timed campaign: the server's remaining seconds are counted down from the moment the
 * data arrives, and the campaign master and store list are attached afterwards. Update replaces
 * the data, restarts the clock and drops both attachments, so they have to be set again after each
 * Update.
 */
using System;
using System.Collections.Generic;

namespace Game
{
	namespace VO
	{
		public class CampaignVO
		{
			// コンストラクタ
			public CampaignVO(Data data)
			{
				Update(data);
			}

			public void Update(Data data)
			{
				m_data = data;
				m_startTime = DateTime.Now;
				m_campaignMaster = null;
				m_campaignStores = null;
			}

			//-------------
			// キャンペーン
			//-------------

			// キャンペーンのコード取得
			public int GetCode() { return m_data.code; }

			// キャンペーンの期限取得
			public int GetExpire() { return m_data.expire; }

			// キャンペーン 確認
			public bool IsCampaign()
			{
				// The campaign is active only with a positive code and time still left.
				if (m_data.code <= 0) { return false; }
				if (GetCampaignExpire() <= 0) { return false; }
				return true;
			}

			// セット
			public void SetCampaignMaster(CampaignMasterVO value)
			{
				if (value == null) { return; }
				if (GetCode() != value.GetCode()) { return; }
				m_campaignMaster = value;
			}

			// 取得
			public CampaignMasterVO GetCampaignMaster()
			{
				return m_campaignMaster;
			}

			// 残り何秒か[s]
			public int GetCampaignExpire()
			{
				// あと何秒か
				TimeSpan subSpan = DateTime.Now - m_startTime;
				// Elapsed time is truncated to whole seconds: expire 600 after 90.7 s gives 600 -
				// 90 = 510, and the result goes negative once the time has run out.
				return GetExpire() - (int)subSpan.TotalSeconds;
			}

			//-------------
			// キャンペーンストア
			//-------------

			public CampaignStoreVO.Data[] GetCampaignStores() { return m_data.campaign_stores; }

			public void SetCampaignStores(List<CampaignStoreVO> values)
			{
				m_campaignStores = values;
			}

			// 指定のデータを取得する
			public CampaignStoreVO GetCampaignStore(int storeCode)
			{
				if (m_campaignStores == null) { return null; }
				return m_campaignStores.Find((campaignStore) =>
				{
					// Matches the store code that the master provides, so a store with no master
					// attached reports 0 and matches only storeCode 0.
					return campaignStore.GetStoreCode() == storeCode;
				});
			}

			public struct Data
			{
				public int code; // キャンペーンCode
				public int expire; // キャンペーンの期限

				public CampaignStoreVO.Data[] campaign_stores; // ストアリスト
			}

			private Data m_data;
			private CampaignMasterVO m_campaignMaster;
			private DateTime m_startTime;
			private List<CampaignStoreVO> m_campaignStores;
		}
	}
}
