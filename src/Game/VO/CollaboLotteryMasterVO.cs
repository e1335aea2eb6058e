/*
 * Holds one collaboration lottery master record and, when constructed, turns its three
 * comma-separated strings into parallel integer lists. A reward query takes a count, finds where
 * that count sits in the send-reward-counts list, and reads the reward type and amount at the same
 * index. For example, with counts "3,5", types "1,2" and amounts "100,10", GetCoin(3) finds index
 * 0 and type Coin and returns 100. GetFreeGem(3) returns 0, GetFreeGem(5) returns 10, and
 * GetCoin(4) finds no index and returns 0. The other getters read the record as stored.
 */
using System;
using System.Collections.Generic;
using Core;

namespace Game.VO
{
    /// <summary>
    /// コラボくじマスタ情報
    /// </summary>
    public class CollaboLotteryMasterVO
    {
        /// <summary>
        /// 報酬とコレクション数との関係
        /// </summary>
        private enum RewardType
        {
            /// <summary>
            /// These are the integers expected in reward_types. GetRewartType casts the stored
            /// integer directly, so any other number becomes a value that no Is or Get check
            /// matches, and those queries return false or 0.
            /// </summary>
            None = 0, // 無い
            Coin = 1, // コインを報酬に導入
            FreeGem = 2, // 無料ジェムを報酬に導入
            PaidGem = 3, // 有料ジェムを報酬に導入
        }

        /// <summary>
        /// マスタ情報
        /// </summary>
        public struct Data
        {
            public int code; // 登録コード
            public int campaign_code; // キャンペーンコード
            public int display_order; // 表示順
            public string lottery_name; // くじ名
            public string lottery_icon_name; // アイコン画像
            public string prize_detail_url; // 賞品詳細URL
            public int max_count; // 入手できる最大回数
            public double weight_ratio; //排出率
            /// <summary>
            /// This field and the next two are comma-separated integer lists that are read together
            /// by position.
            /// </summary>
            public string send_reward_counts; // 報酬を送る回数
            public string reward_types; // 報酬タイプ
            public string reward_nums; // 報酬数
            public long display_start_utime; // 表示開始日時
            public long display_end_utime; // 表示終了日時
            public int common_mail_code; // 一般メールコード
        }

        private Data m_data;
        /// <summary>
        /// The constructor fills this from send_reward_counts. Its entries are the counts that can
        /// be looked up, and their positions index the other two lists.
        /// </summary>
        private List<int> m_sendRewardCounts = new List<int>();
        private List<int> m_rewardTypes = new List<int>();
        private List<int> m_rewardNums = new List<int>();
        /// <summary>
        /// The three lists are built in turn. Each Create method clears its list and fills it with
        /// int.Parse, so a non-integer item, such as the empty item in "1,,2", throws and
        /// construction fails.
        /// </summary>
        public CollaboLotteryMasterVO(Data data)
        {
            m_data = data;
            CreateSendRewardCounts();
            CreateRewardTypes();
            CreateRewardNums();
        }

        public int GetCode()
        {
            return m_data.code;
        }

        /// <summary>
        /// キャンペーンコード
        /// </summary>
        public int GetCampaignCode()
        {
            return m_data.campaign_code;
        }

        /// <summary>
        /// 表示順
        /// </summary>
        public int GetDisplayOrder()
        {
            return m_data.display_order;
        }

        /// <summary>
        /// くじ名
        /// </summary>
        public string GetLotteryName()
        {
            return m_data.lottery_name;
        }

        /// <summary>
        /// 入手できる最大回数
        /// </summary>
        public int GetTotalCollectionNum()
        {
            return m_data.max_count;
        }

        /// <summary>
        /// アイコン画像
        /// </summary>
        public string GetImageUrl()
        {
            return m_data.lottery_icon_name;
        }

        /// <summary>
        /// 賞品詳細URL
        /// </summary>
        public string GetDescriptionUrl()
        {
            return m_data.prize_detail_url;
        }

        /// <summary>
        /// 報酬を送る回数
        /// </summary>
        public List<int> GetSendRewardCount()
        {
            // Returns the internal list itself, so a caller that changes it also changes later
            // reward lookups.
            return m_sendRewardCounts;
        }

        /// <summary>
        /// コインが報酬
        /// </summary>
        public bool IsCoin(int count)
        {
            return GetRewartType(count) == RewardType.Coin;
        }

        /// <summary>
        /// フリージェムが報酬
        /// </summary>
        public bool IsFreeGem(int count)
        {
            return GetRewartType(count) == RewardType.FreeGem;
        }

        /// <summary>
        /// ペイドジェムが報酬
        /// </summary>
        public bool IsPaidGem(int count)
        {
            return GetRewartType(count) == RewardType.PaidGem;
        }

        /// <summary>
        /// 報酬となるコイン量
        /// </summary>
        public int GetCoin(int count)
        {
            // Checking the type first keeps an amount of one currency from being reported as
            // another.
            if (GetRewartType(count) != RewardType.Coin)
            {
                return 0;
            }
            return GetRewardCount(count);
        }

        /// <summary>
        /// 報酬となるフリージェム量
        /// </summary>
        public int GetFreeGem(int count)
        {
            if (GetRewartType(count) != RewardType.FreeGem)
            {
                return 0;
            }
            return GetRewardCount(count);
        }

        /// <summary>
        /// 報酬となるペイドジェム量
        /// </summary>
        public int GetPaidGem(int count)
        {
            if (GetRewartType(count) != RewardType.PaidGem)
            {
                return 0;
            }
            return GetRewardCount(count);
        }

        /// <summary>
        /// 報酬を送る回数検索
        /// </summary>
        private int GetSendRewardCountIndex(int count)
        {
            if (m_sendRewardCounts == null)
            {
                return -1;
            }
            // FindIndex returns the first match, so with duplicate counts only the first position
            // is used; no match gives -1.
            return m_sendRewardCounts.FindIndex(a => a == count);
        }

        /// <summary>
        /// 報酬タイプ検索
        /// </summary>
        private RewardType GetRewartType(int count)
        {
            int index = GetSendRewardCountIndex(count);
            if (m_rewardTypes == null)
            {
                return RewardType.None;
            }
            // A count that is not listed gives -1 and so None.
            if (index < 0)
            {
                return RewardType.None;
            }
            // The lists are parsed separately and can differ in length, so a count whose position
            // lies past the end of the types list also gives None.
            if (index >= m_rewardTypes.Count)
            {
                return RewardType.None;
            }
            return (RewardType)m_rewardTypes[index];
        }

        /// <summary>
        /// 報酬となる量検索
        /// </summary>
        private int GetRewardCount(int count)
        {
            int index = GetSendRewardCountIndex(count);
            if (index < 0)
            {
                return 0;
            }
            // The same length guard applies to the amounts list, so a missing amount reads as 0
            // even when the type matched.
            if (index >= m_rewardNums.Count)
            {
                return 0;
            }
            return m_rewardNums[index];
        }

        private void CreateSendRewardCounts()
        {
            if (m_sendRewardCounts == null)
            {
                m_sendRewardCounts = new List<int>();
            }
            m_sendRewardCounts.Clear();
            // A null or empty string leaves the list empty, so every lookup against it misses and
            // reports None or 0.
            if (string.IsNullOrEmpty(m_data.send_reward_counts))
            {
                return;
            }
            string[] values = m_data.send_reward_counts.Split(new char[] { ',' });
            foreach (string v in values)
            {
                // int.Parse allows surrounding spaces, so "3, 5" yields 3 and 5.
                m_sendRewardCounts.Add(int.Parse(v));
            }
        }

        private void CreateRewardTypes()
        {
            if (m_rewardTypes == null)
            {
                m_rewardTypes = new List<int>();
            }
            m_rewardTypes.Clear();
            if (string.IsNullOrEmpty(m_data.reward_types))
            {
                return;
            }
            string[] values = m_data.reward_types.Split(new char[] { ',' });
            foreach (string v in values)
            {
                m_rewardTypes.Add(int.Parse(v));
            }
        }

        private void CreateRewardNums()
        {
            if (m_rewardNums == null)
            {
                m_rewardNums = new List<int>();
            }
            m_rewardNums.Clear();
            if (string.IsNullOrEmpty(m_data.reward_nums))
            {
                return;
            }
            string[] values = m_data.reward_nums.Split(new char[] { ',' });
            foreach (string v in values)
            {
                m_rewardNums.Add(int.Parse(v));
            }
        }
    }
}
