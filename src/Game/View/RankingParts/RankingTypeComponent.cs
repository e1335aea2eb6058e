/*
 * Holds a ranking category set in the inspector, WORLD by default, and exposes it.
 */
using UnityEngine;

namespace Game.View.RankingParts
{
    public class RankingTypeComponent : Game.Common.MyMonoBehaviour
    {
        [SerializeField]
        VO.RankingVO.CATEGORY m_category = VO.RankingVO.CATEGORY.WORLD;

        public VO.RankingVO.CATEGORY GetRankingType()
        {
            return m_category;
        }
    }
}
