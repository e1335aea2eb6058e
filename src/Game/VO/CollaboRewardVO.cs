/*
 * Holds a collaboration reward's code and its coin and free gem amounts from the server; an
 * optional matching CollaboRewardMasterVO supplies only the reward type.
 */
using UnityEngine;

namespace Game.VO
{
	public class CollaboRewardVO
	{
		// コンストラクタ
		public CollaboRewardVO(Data data)
		{
			m_data = data;
			m_collaboRewardMaster = null;
		}

		public int GetCode() { return m_data.code; }

		// 獲得できるコイン数
		public int GetCoin() { return m_data.coin; }

		// 獲得できる無料ジュエル数
		public int GetFreeGem() { return m_data.free_gem; }

		// セット
		public void SetCollaboRewardMaster(CollaboRewardMasterVO value)
		{
			if (value == null) { return; }
			if (GetCode() != value.GetCode()) { return; }

			m_collaboRewardMaster = value;
		}

		// 報酬の種類を取得
		public CollaboRewardMasterVO.RewardType GetRewardType()
		{
			// Without a master, the type defaults to LotteryTicket.
			if (m_collaboRewardMaster == null) { return CollaboRewardMasterVO.RewardType.LotteryTicket; }
			return m_collaboRewardMaster.GetRewardType();
		}

		public struct Data
		{
			public int code; // 報酬コード
			public int coin; // 獲得できるコイン数
			public int free_gem; // 獲得できる無料ジュエル数
		}

		private Data m_data;
		private CollaboRewardMasterVO m_collaboRewardMaster;
	}
}
