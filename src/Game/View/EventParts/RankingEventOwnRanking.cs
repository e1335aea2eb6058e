/*
 * Shows the player's own rank and score for a ranking, and switches between a group of ranked
 * objects and a group of unranked objects.
 */
using Game.VO;
using UnityEngine;
using UnityEngine.UI;
using Game.View.Common;

namespace Game.View.EventParts
{
	/// <summary>
	/// 新ランキングイベント 自分のランキング
	/// </summary>
	public class RankingEventOwnRanking : Game.Common.MyMonoBehaviour
	{
		[SerializeField] private LocalizeTextAndImage m_rank;
		[SerializeField] private Text m_point;
		[SerializeField] private WWWImage m_faceImage;
		[SerializeField] private GameObject[] m_rankedObjects;
		[SerializeField] private GameObject[] m_unrankedObjects;

		public void UpdateOwnRank(RankingEventTypeRankingVO rankingVO)
		{
			m_rank.SetText(rankingVO.GetSelfRank());
			SetText(m_point, rankingVO.GetSelfScore());
			ShowObjects(true);
		}
		/// <summary>
		/// A positive score still gets the full ranked display. A score of 0 or less shows only the
		/// unranked objects.
		/// </summary>
		public void Unranked(RankingEventTypeRankingVO rankingVO)
		{
			if(rankingVO.GetSelfScore() > 0)
			{
				UpdateOwnRank(rankingVO);
			}
			else
			{
				ShowObjects(false);
			}
		}

		/// <summary>
		/// オブジェクトの表示(ランクインしているか)
		/// </summary>
		private void ShowObjects(bool ranked)
		{
			// Either array may be null and is then skipped. The two groups are always set to
			// opposite active states.
			if(m_rankedObjects != null)
			{
				foreach(GameObject rankObj in m_rankedObjects)
				{
					SetActive(rankObj, ranked);
				}
			}
			if(m_unrankedObjects != null)
			{
				foreach(GameObject unrankObj in m_unrankedObjects)
				{
					SetActive(unrankObj, !ranked);
				}
			}
		}
	}
}
