/*
 * Shows one rank range and its medal. SetRankingEventTypeRankingRange reads the medal data from
 * the range. It then shows either a rank icon or a start-to-end rank text, and starts an
 * asynchronous load of the medal prefab under m_medalIcon.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Game.VO;
using Game.Assets;

namespace Game.View.EventParts
{
	/// <summary>
	/// 新ランキングイベント ランキングイベント報酬
	/// </summary>
	public class RankingEventRankingReward : Game.Common.MyMonoBehaviour
	{
		[SerializeField] private Text m_startText;
		[SerializeField] private Text m_endText;
		[SerializeField] private List<GameObject> m_rankIcons;
		[SerializeField] private GameObject m_rankText;
		[SerializeField] private GameObject m_medalIcon;

		private RankingEventTypeRankingRangeVO m_rankingEventTypeRankingRange;
		private MedalMasterVO m_medalMaster;


		/// <summary>
		/// 新ランキングイベント ランキングイベント報酬
		/// </summary>
		public void SetRankingEventTypeRankingRange(RankingEventTypeRankingRangeVO value)
		{
			m_rankingEventTypeRankingRange = value;
			m_medalMaster = m_rankingEventTypeRankingRange.GetMedalMaster();

			UpdateUI();
		}
		private void UpdateUI()
		{
			if(m_rankingEventTypeRankingRange == null) return;

			SetRank();
			LoadMedalIcon();
		}
		private void SetRank()
		{
			// Every icon and the text are hidden first, so only the element chosen below ends up
			// visible.
			foreach(GameObject rankIcon in m_rankIcons)
			{
				SetActive(rankIcon, false);
			}
			SetActive(m_rankText, false);

			// Upper ranks 1 to 3 turn on the icon at index upper-1; for example, a range starting
			// at 2 shows m_rankIcons[1]. From rank 4 on, the upper and lower ranks are written as
			// the start and end texts.
			if(m_rankingEventTypeRankingRange.GetUpperRank() <= 3)
			{
				SetActive(m_rankIcons[m_rankingEventTypeRankingRange.GetUpperRank() - 1], true);
			}
			else
			{
				SetActive(m_rankText, true);
				SetText(m_startText, m_rankingEventTypeRankingRange.GetUpperRank());
				SetText(m_endText, m_rankingEventTypeRankingRange.GetLowerRank());
			}
		}
		private void LoadMedalIcon()
		{
			// Without medal data, no load is started and the medal area stays empty.
			if(m_medalMaster == null) return;
			AssetBundlesStorehouse.AsyncLoad param = new AssetBundlesStorehouse.AsyncLoad();
			param.callback = LoadedMedalIcon;
			param.assetBundleName = m_medalMaster.GetAssetBundleName();
			param.SetPrefabName = m_medalMaster.GetPrefabPath();
			param.originalPosition = true;
			// Parent指定する方法が不明なので
			param.parent = m_medalIcon.transform;
			AssetBundlesStorehouse.GetInstance.LoadAndGetGameObjectAsync(param, false);
		}
		private void LoadedMedalIcon(Dictionary<string, GameObject> gameObjects)
		{
		}
	}
}
