/*
 * Builds display rewards for a special login bonus from a bonus master, reward master rows and
 * per-day received flags. The rows for one login count are found by a linear scan and their gold
 * and gem amounts are summed. Several rows for one day therefore add up, and a day with no rows
 * yields zero.
 */
using System.Collections.Generic;

namespace Game.VO
{
	public class SpecialLoginBonusVO
	{
		public struct Reward
		{
			public int loginCount;
			public int coin;
			public int gem;
			public bool received;
			public int currentLoginCount;
		}

		private SpecialLoginBonusMastersVO m_bonus;
		private List<SpecialLoginRewardMastersVO> m_rewards = new List<SpecialLoginRewardMastersVO>();
		private bool[] m_received;
		private int m_currentLoginCount;

		public SpecialLoginBonusVO(SpecialLoginBonusMastersVO bonus, List<SpecialLoginRewardMastersVO> rewards, bool[] received, int currentLoginCount)
		{
			m_bonus = bonus;
			m_rewards = rewards;
			m_received = received;
			m_currentLoginCount = currentLoginCount;
		}
		
		public string GetMessage()
		{
			if (m_bonus == null) return string.Empty;
			return m_bonus.GetDescription();
		}

		public int GetCurrentLoginCount()
		{
			return m_currentLoginCount;
		}

		/// <summary>
		/// Received flags start at login count 1, so count 3 reads index 2; any count outside 1 to
		/// the array length returns false.
		/// </summary>
		public bool IsReceived(int loginCount)
		{
			int index = loginCount - 1;
			if (index < 0 || index >= m_received.Length) return false;
			return m_received[index];
		}

		public Reward GetCurrentReward()
		{
			return GetReward(m_currentLoginCount);
		}

		public Reward GetReward(int loginCount)
		{
			Reward reward = new Reward();
			SpecialLoginRewardMastersVO[] rewards = GetRewards(loginCount);

			reward.loginCount = loginCount;
			
			foreach (var r in rewards)
			{
				// The reward's coin total is built from each row's GetRewardGold value.
				reward.coin += r.GetRewardGold();
				reward.gem += r.GetRewardGem();
			}
			reward.received = IsReceived(loginCount);
			reward.currentLoginCount = GetCurrentLoginCount();
			return reward;
		}

		private SpecialLoginRewardMastersVO[] GetRewards(int loginCount)
		{
			return m_rewards.FindAll((vo) => {
				return vo.GetLoginCount() == loginCount;
			}).ToArray();
		}
	}
}
