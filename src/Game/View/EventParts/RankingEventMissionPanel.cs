/*
 * Fills a ranking event mission panel. SetRankingEventMission stores the mission and redraws at
 * once. The title is built from the mission name key, with the localized collect-item name as its
 * argument. Then one reward prefab is instantiated per collect reward master and parented into the
 * next slot of m_missionRewards, in list order.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Game.VO;

namespace Game.View.EventParts
{
	/// <summary>
	/// 新ランキングイベント ミッション一覧
	/// </summary>
	public class RankingEventMissionPanel : Game.Common.MyMonoBehaviour
	{
		[SerializeField] private LocalizeText m_titleText;
		[SerializeField] private List<GameObject> m_missionRewards;

		private RankingEventMissionVO m_rankingEventMission;


		/// <summary>
		/// 新ランキングイベント ミッション一覧
		/// </summary>
		public void SetRankingEventMission(RankingEventMissionVO value)
		{
			m_rankingEventMission = value;

			UpdateUI();
		}
		private void UpdateUI()
		{
			if (m_rankingEventMission == null) return;

			SetText(m_titleText
				, m_rankingEventMission.GetMissionNameKey()
				, Core.Utils.GetLocalizationString(m_rankingEventMission.GetCollectItemName()));

			List<CollectRewardMasterVO> collectRewardMasters = m_rankingEventMission.GetCollectRewardMasters();
			if(collectRewardMasters == null) return;

			int index = 0;
			GameObject prefab = Game.Assets.AssetBundlesStorehouse.GetInstance.GetPrefab("Prefab/RankingEvent/RankingEventMissionReward");
			foreach(CollectRewardMasterVO collectRewardMaster in collectRewardMasters)
			{
				// The index advances only after a reward is placed, so a prefab without the reward
				// component does not use up a slot. With 3 slots and 5 rewards, the last 2 rewards
				// are not shown.
				if(index >= m_missionRewards.Count) break;
				GameObject missionReward = GameObject.Instantiate(prefab);
				RankingEventMissionReward reward = GetComponent<RankingEventMissionReward>(missionReward, false);
				if(reward == null) continue;

				reward.SetCollectRewardMaster(collectRewardMaster);
				SetParent(missionReward, m_missionRewards[index], false);
				index++;
			}
		}
	}
}
