/*
 * Aggregates reward entries from the API and sums attach_num for each reward type, with gems
 * counted as free plus paid. Add appends more entries by rebuilding the array.
 */
using System.Collections.Generic;

namespace Game.VO
{
	public class BonusVO
	{
		// コンストラクタ
		public BonusVO(Data[] datas)
		{
			m_datas = datas;
		}

		// 報酬：コイン
		public int GetCoin()	{ return CountAttach(ATTACH_TYPE.COIN); }

		// 報酬：宝石
		public int GetGem()		{ return (GetFreeGem() + GetPaidGem()); }

		// 報酬：無料宝石
		public int GetFreeGem() { return CountAttach(ATTACH_TYPE.FREE_GEM); }

		// 報酬：有料宝石
		public int GetPaidGem() { return CountAttach(ATTACH_TYPE.PAID_GEM); }

		// 報酬：経験値
		public int GetExp()		{ return CountAttach(ATTACH_TYPE.EXP); }

		// 報酬が存在するか
		public bool Exist() { return (m_datas.Length > 0); }

		// 後から報酬を追加
		public void Add(Data[] datas)
		{
			var tmpDatas = new List<Data>(m_datas);

			foreach (Data data in datas)
			{
				tmpDatas.Add(data);
			}

			m_datas = tmpDatas.ToArray();
		}

		// 報酬個数を計算.
		private int CountAttach(ATTACH_TYPE attachType)
		{
			int count = 0;
			foreach (Data data in m_datas)
			{
				if (data.attach_type == (int)attachType)
				{
					// Example: entries with type and amount (2, 10), (3, 5) and (2, 1) give
					// GetFreeGem 11, GetPaidGem 5 and GetGem 16.
					count += data.attach_num;
				}
			}
			return count;
		}

		private enum ATTACH_TYPE
		{
			/// <summary>
			/// The values match attach_type: coin 1, free gem 2, paid gem 3 and experience 4.
			/// </summary>
			COIN = 1, // コイン
			FREE_GEM, // 無料宝石
			PAID_GEM, // 有料宝石
			EXP, // 経験値
		}

		// APIデータ用構造体
		public struct Data
		{
			public int attach_type;
			/// <summary>
			/// attach_code is not used in any count.
			/// </summary>
			public int attach_code;
			public int attach_num;
		}

		private Data[] m_datas;
	}
}
