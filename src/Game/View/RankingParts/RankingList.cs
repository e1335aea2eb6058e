/*
 * Feeds an array of ranking entries into ScrollList rows. SetRanking stores the array and chooses
 * the first visible item, and GetItemCount sizes the list from it. SetParam configures each row's
 * RankingItem in the order that RankingItem needs: the shop-level flag, then the extra flag, then
 * the entry. No previous rank is passed, so list rows never play the rank-up animation.
 */
using Game.Common;
using Game.View.Common;
using UnityEngine;
using UnityEngine.UI;

namespace Game.View.RankingParts
{
    public class RankingList : ScrollList
    {
        VO.RankingVO[] m_ranking;

        VO.RankingParamVO m_rankingParam;

        
        public void SetRanking(VO.RankingVO[] ranking, bool isTop = false)
        {
            m_ranking = ranking;

            if (isTop)
            {
                SetTopItem(0);
            }
            else 
            {
                // GetMyIndex is clamped at 0, so a negative result starts the list at the top.
                SetTopItem(Mathf.Max(0, VO.RankingVO.GetMyIndex(ranking)));
            }
        }

        public void SetRankingParam(VO.RankingParamVO value)
        {
            m_rankingParam = value;
        }

        protected override GameObject GetPanelPrefab()
        {
            return Assets.AssetBundlesStorehouse.GetInstance.GetPrefab(
                "Prefab/NewFriendRanking/NewRankingItem");
        }

        /// <summary>
        /// Returns false for a missing array, an index past the end or a prefab without a
        /// RankingItem.
        /// </summary>
        protected override bool SetParam(int index, GameObject go) 
        {
            if (m_ranking == null)
            {
                return false;
            }
            if (index >= m_ranking.Length)
            {
                return false;
            }

            RankingItem rankingItem = MyMonoBehaviour.GetComponent<RankingItem>(go, false);
            if (rankingItem == null)
            {
                return false;
            }

            rankingItem.SetIsShopLevel(false);
            // m_rankingParam must be set through SetRankingParam before rows are filled, because
            // it is read here without a check.
            rankingItem.SetIsExtra(m_rankingParam.IsExtra());
            rankingItem.SetRanking(m_ranking[index], -1);
            return true;
        }
        
        protected override int GetItemCount()
        {            
            if (m_ranking == null)
            {
                return 0;
            }

            return m_ranking.Length;
        }
    }
}
