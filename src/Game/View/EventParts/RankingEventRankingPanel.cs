/*
 * Lists the rewards of one ranking type. SetRankingType chooses the title key, and
 * SetRankingEventTypeRanking redraws the panel. A null ranking shows the secret cover; otherwise
 * one reward prefab per rank range is placed into the slots of m_rankingRewards. SetRankingType
 * must come first, because the title is only written during the redraw.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Game.VO;

namespace Game.View.EventParts
{
	/// <summary>
	/// 新ランキングイベント ランキング一覧
	/// </summary>
	public class RankingEventRankingPanel : Game.Common.MyMonoBehaviour
	{
		[SerializeField] private LocalizeText m_titleText;
		[SerializeField] private GameObject m_secret;
		[SerializeField] private Button m_profileButton;
		[SerializeField] private List<GameObject> m_rankingRewards;

		private RankingEventTypeRankingVO m_rankingEventTypeRanking;
		private int m_rankingType;
		private Game.Common.MyMonoBehaviour.Callback m_onProfile;


		/// <summary>
		/// 新ランキングイベント ランキング一覧
		/// </summary>
		public void SetRankingType(int value)
		{
			m_rankingType = value;
		}
		public void SetRankingEventTypeRanking(RankingEventTypeRankingVO value)
		{
			m_rankingEventTypeRanking = value;

			UpdateUI();
		}
		public void SetOnProfile(Game.Common.MyMonoBehaviour.Callback value)
		{
			m_onProfile = value;
			// The profile button listener is attached only here, together with the callback it
			// calls.
			SetButtonListener(m_profileButton, OnProfile);
		}
		private void OnProfile()
		{
			SafePerform(m_onProfile);
		}
		private void UpdateUI()
		{
			SetText(m_titleText, RankingEventTypeRankingVO.GetTitleKey(m_rankingType));

			if (m_rankingEventTypeRanking == null)
			{
				SetActive(m_secret, true);
				return;
			}
			SetActive(m_secret, false);

			RankingEventTypeRankingRangeVO[] rankings = m_rankingEventTypeRanking.GetRanges();

			int index = 0;
			GameObject prefab = Game.Assets.AssetBundlesStorehouse.GetInstance.GetPrefab("Prefab/RankingEvent/RankingEventRankingReward");
			// Ranges are ordered by ascending upper rank, so ranges with upper ranks 11, 1 and 4
			// fill the slots as 1, 4, 11, and the top range takes the first slot.
			rankings = Core.Utils.SortArray(rankings, (RankingEventTypeRankingRangeVO a, RankingEventTypeRankingRangeVO b) =>
			{
				return a.GetUpperRank() - b.GetUpperRank();
			});
			foreach(RankingEventTypeRankingRangeVO ranking in rankings)
			{
				// Ranges beyond the number of slots are not shown.
				if(index >= m_rankingRewards.Count) break;
				GameObject missionReward = GameObject.Instantiate(prefab);
				RankingEventRankingReward reward = GetComponent<RankingEventRankingReward>(missionReward, false);

				reward.SetRankingEventTypeRankingRange(ranking);
				SetParent(missionReward, m_rankingRewards[index], false);
				index++;
			}
		}
		private void LoadMedalIcon(GameObject parent, MedalMasterVO medalMaster)
		{
			Game.Assets.AssetBundlesStorehouse.AsyncLoad param = new Game.Assets.AssetBundlesStorehouse.AsyncLoad();
			param.callback = LoadedMedalIcon;
			param.assetBundleName = medalMaster.GetAssetBundleName();
			param.SetPrefabName = medalMaster.GetPrefabPath();
			param.originalPosition = true;
			param.parent = parent.transform;
			Game.Assets.AssetBundlesStorehouse.GetInstance.LoadAndGetGameObjectAsync(param, false);
		}
		private void LoadedMedalIcon(Dictionary<string, GameObject> gameObjects)
		{
		}
	}
}
