/*
 * Wraps one shop entry of a ranking response as a read-only value holding a shop code, ranking
 * type, shop level type and rank, where IsRankIn treats any positive rank as ranked.
 */
namespace Game.VO
{
    /// <summary>
    /// ランキング情報ショップＶＯ.
    /// </summary>
    public class RankingInfoShopVO
    {
        /* enum */

        /* const */

        /* params */

        /// <summary>
        /// 内容データ
        /// </summary>
        private Data m_data;


        /* property */

        /* function */

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="data"></param>
        public RankingInfoShopVO(Data data)
        {
            m_data = data;
        }

        /// <summary>
        /// 内容データ型
        /// </summary>
        public struct Data
        {
            public int shop_code;
            public int ranking_type;
            public int rank;
            public int shop_level_type;
        }

        public int GetShopCode()
        {
            return m_data.shop_code;
        }

        public int GetRankingType()
        {
            return m_data.ranking_type;
        }

        public int GetRank()
        {
            return m_data.rank;
        }

        /// <summary>
        /// Rank 0 or any negative value counts as outside the ranking; for example rank 1 gives
        /// true and rank 0 gives false.
        /// </summary>
        public bool IsRankIn()
        {
            return GetRank() > 0;
        }

        public int GetShopLevelType()
        {
            return m_data.shop_level_type;
        }

    }
}
