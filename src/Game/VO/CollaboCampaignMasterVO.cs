/*
 * Keeps one collaboration campaign master record as a struct copied in by the constructor, and
 * hands out its code, name, detail URL and reward URL through getters; CollaboCampaignVO reads the
 * code and both URLs from it.
 */
using Core;

namespace Game.VO
{
    /// <summary>
    /// コラボキャンペーンマスタ情報
    /// </summary>
    public class CollaboCampaignMasterVO
    {
        /// <summary>
        /// コラボキャンペーンマスタ情報
        /// </summary>
        public struct Data
        {
            public int code; // キャンペーンコード
            public string campaign_name; // キャンペーン名
            public string detail_url; // コラボ先の公式サイトなどのURL
            public string reward_url; // 景品詳細情報用URL
            public long start_utime; // コラボ開始日時
            public long end_utime; // コラボ終了日時
            public long display_end_utime; // コラボ広告の表示終了日時
        }
        private Data m_data;
        public CollaboCampaignMasterVO(Data data)
        {
            // Data is a struct, so this object keeps its own copy, and later edits to the caller's
            // value do not show here.
            m_data = data;
        }

        /// <summary>
        /// キャンペーンコード
        /// </summary>
        public int GetCode()
        {
            return m_data.code;
        }

        /// <summary>
        /// キャンペーン名
        /// </summary>
        public string GetCampaignName()
        {
            return m_data.campaign_name;
        }

        /// <summary>
        /// コラボ先の公式サイトなどのURL
        /// </summary>
        public string GetDetailUrl()
        {
            return m_data.detail_url;
        }

        /// <summary>
        /// 景品詳細情報用URL
        /// </summary>
        public string GetRewardUrl()
        {
            return m_data.reward_url;
        }
    }
}
