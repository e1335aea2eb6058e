/*
 * Holds a ranking-info response: a rank-in flag, a version string, raw shop and event entry
 * arrays, and separately stored VO lists used for lookups. The raw arrays and the VO lists are
 * independent, since nothing here builds one from the other. So GetRankingInfoShop,
 * GetRankingInfoEvent and IsRankIn(code, isEvent) see only what SetRankingInfoShops and
 * SetRankingInfoEvents were given. IsRankIn() without arguments reads only the response flag, not
 * the lists.
 */
using System.Collections.Generic;

namespace Game.VO
{
    /// <summary>
    /// ランキング情報ＶＯ.
    /// </summary>
    public class RankingInfoVO
    {
        /* enum */

        /* const */

        /* params */

        /// <summary>
        /// 内容データ
        /// </summary>
        private Data m_data;

        /// <summary>
        /// ピックアップショップリスト
        /// </summary>
        private List<RankingInfoShopVO> m_rankingInfoShops;

        /// <summary>
        /// イベント情報リスト
        /// </summary>
        private List<RankingInfoEventVO> m_rankingInfoEvents;

        /* property */

        /* function */

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="data"></param>
        public RankingInfoVO(Data data)
        {
            m_data = data;
        }

        /// <summary>
        /// 内容データ型
        /// </summary>
        public struct Data
        {
            public bool rank_in;
            public string ranking_version;
            public RankingInfoShopVO.Data[] shops;
            public RankingInfoEventVO.Data[] events;
        }

        /// <summary>
        /// ランキング内ショップの情報データ取得
        /// </summary>
        /// <returns></returns>
        public RankingInfoShopVO.Data[] GetShops()
        {
            return m_data.shops;
        }

        /// <summary>
        /// ランキング内イベントの情報データ取得
        /// </summary>
        /// <returns></returns>
        public RankingInfoEventVO.Data[] GetEvents()
        {
            return m_data.events;
        }

        /// <summary>
        /// ランキング内かどうか取得
        /// </summary>
        /// <returns></returns>
        public bool IsRankIn()
        {
            return m_data.rank_in;
        }

        /// <summary>
        /// ランキング内ショップ情報リストセット
        /// </summary>
        /// <param name="values"></param>
        public void SetRankingInfoShops(List<RankingInfoShopVO> values)
        {
            m_rankingInfoShops = values;
        }

        /// <summary>
        /// ランキング内イベント情報リストセット
        /// </summary>
        /// <param name="values"></param>
        public void SetRankingInfoEvents(List<RankingInfoEventVO> values)
        {
            m_rankingInfoEvents = values;
        }

        /// <summary>
        /// ランキング内ショップ情報取得
        /// </summary>
        /// <param name="shopCode"></param>
        /// <returns></returns>
        public RankingInfoShopVO GetRankingInfoShop(
            int shopCode,
            int rankingType,
            int shopLevelType)
        {
            if (m_rankingInfoShops == null) { return null; }

            // List.Find returns the first entry that matches all three keys, or null when none
            // does, so callers must handle null both for no match and for a list that was never
            // set.
            return m_rankingInfoShops.Find(a =>
            {
                return
                    (a.GetShopCode() == shopCode) &&
                    (a.GetRankingType() == rankingType) &&
                    (a.GetShopLevelType() == shopLevelType);
            });
        }

        public RankingInfoEventVO GetRankingInfoEvent(
            int eventCode,
            int rankingType)
        {
            if (m_rankingInfoEvents == null) { return null; }

            // Unlike the shop lookup, no shop level type takes part here; the first entry matching
            // both code and ranking type wins, otherwise the result is null.
            return m_rankingInfoEvents.Find(a =>
            {
                return
                    (a.GetEventCode() == eventCode) &&
                    (a.GetRankingType() == rankingType);
            });
        }

        /// <summary>
        /// ランキング内かどうか取得
        /// </summary>
        /// <param name="code"></param>
        /// <param name="isEvent"></param>
        /// <returns></returns>
        public bool IsRankIn(int code, bool isEvent)
        {
            // True when any entry with this code has a positive rank, across every ranking type
            // and shop level type. For example, a shop ranked 0 in one ranking type and 4 in
            // another gives true. The list for the chosen branch must have been set first, because
            // this overload calls FindAll on it directly.
            if (isEvent)
            {
                var rankingInfoEvents =
                    m_rankingInfoEvents.FindAll(a =>
                    {
                        return
                            a.GetEventCode() == code;
                    });

                if (rankingInfoEvents == null)
                {
                    return false;
                }

                // An empty match list makes Exists return false, so an unknown code reads as not
                // ranked.
                return rankingInfoEvents.Exists(a =>
                    { return a.IsRankIn(); });
            }
            else
            {
                var rankingInfoShops =
                    m_rankingInfoShops.FindAll(a =>
                    {
                        return
                            a.GetShopCode() == code;
                    });

                if (rankingInfoShops == null)
                {
                    return false;
                }

                return rankingInfoShops.Exists(a =>
                    { return a.IsRankIn(); });
            }
        }

    }
}
