/*
 * Holds game server response payloads as structs with public fields, one struct per kind of reply,
 * with fields named in the response's lowercase underscore style. Several replies reuse shared
 * pieces. Exp carries experience and rank data for achievements, clears, collabo results, play
 * logs and upgrades. ClearReward adds free gems, and CollectItem and AdjustStageData give per-item
 * and per-stage details. Gem amounts are kept as separate free_gem and paid_gem fields wherever
 * both appear.
 */
namespace Game.VO
{
	/// <summary>
	/// レスポンスを表す定義
	/// garageから使用可能
	/// </summary>
	public static class ResponseDataElements
	{
        public struct AchievementNotReceivedCount
        {
            public int achievement_count;
        }
        /// <summary>
        /// Rewards from receiving an achievement: coin, free gems and an Exp block.
        /// </summary>
        public struct AchievementRecieved
        {
            public int coin;
            public int free_gem;
            public ResponseDataElements.Exp exp;
        }

        /// <summary>
        /// Per-stage values returned in PlayLogs.adjust_stage_datas. Here code is a string, while
        /// the codes in the other structs are ints.
        /// </summary>
        public struct AdjustStageData
        {
            public string code;
            public int score;
            public int earnings_stars;
            public int combo_count;
            public int max_earnings;
        }

        public struct ChargeBonus
        {
            public int charged_bonus;
            public int free_gem;
            public int paid_gem;
        }

        /// <summary>
        /// Stage clear reply. collect_item lists items with their counts and reward codes, next to
        /// event_code and event_status.
        /// </summary>
        public struct ClearResponse
        {
            public int coin;
            public ResponseDataElements.Exp exp;
            public int event_code;
            public ResponseDataElements.CollectItem[] collect_item;
            public int event_status;
            public ResponseDataElements.ClearReward clear_reward;
        }

        public struct ClearReward
        {
            public int free_gem;
        }

        /// <summary>
        /// コラボ 報酬獲得時のレスポンス
        /// </summary>
        public struct CollaboCollectReward
        {
            /// <summary>
            /// Entries here are CollaboRewardVO.Data, not the MdCollaboReward structs that
            /// MdCollaboCollectReward uses for the same kind of reply.
            /// </summary>
            public CollaboRewardVO.Data[] collect_rewards;
        }

        /// <summary>
        /// コラボ リザルトレスポンス
        /// </summary>
        public struct CollaboResultResponse
        {
            /// <summary>
            /// Shaped like ClearResponse, but with collabo_code and collabo_status in place of the
            /// event fields, and with no items or clear reward.
            /// </summary>
            public int coin;
            public ResponseDataElements.Exp exp;
            public int collabo_code;
            public int collabo_status;
        }

        public struct CollectItem
        {
            public int code;
            public int count;
            public int[] reward_codes;
        }

        public struct ConnectionServer
        {
            public string ap_server;
            public string cdn_server;
        }

        /// <summary>
        /// exp is a long while gain, rank and the bonus fields are int, so only the total can go
        /// beyond int range.
        /// </summary>
        public struct Exp
        {
            public int gain;
            public bool rankup;
            public int rank;
            /// <summary>
            /// 経験値情報
            /// </summary>
            public long exp;
            public int bonus_coin;
            public int bonus_gem;
            public int additional_bonus_gem;
        }

        /// <summary>
        /// エクストラ判定リザルト情報
        /// </summary>
        public struct ExtraResultResponse
        {
            public bool extra_stage_result;
        }

        /// <summary>
        /// One friend's ranking row, keyed by facebook_id. score_updated is a long, and medals
        /// holds the selected MedalVO entries.
        /// </summary>
        public struct FBRanking
        {
            public string facebook_id;
            public int score;
            public int country;
            public string movie_url;
            public long score_updated;
            public int coin;
            public int combo_count;
            public int perfect_count;
            public int play_time;
            public MedalVO.Selected[] medals;
            public string name;
            public bool dummy;
            public int fortune_rank;
        }

        public struct FriendShopProgressDatas
        {
            public FriendVO.ShopProgressData[] friends;
        }

        public struct Friends
        {
            public FriendVO.Data[] friends;
        }

        public struct MasterVersions
        {
            public string[] masters;
        }

        /// <summary>
        /// Reply to play-log submission: three int arrays named success, accepted and error, stage
        /// corrections, and the same coin, Exp and ClearReward fields that ClearResponse has.
        /// </summary>
        public struct PlayLogs
        {
            public int[] success;
            public int[] accepted;
            public int[] error;
            public ResponseDataElements.AdjustStageData[] adjust_stage_datas;
            public int coin;
            public ResponseDataElements.Exp exp;
            public ResponseDataElements.ClearReward clear_reward;
        }

        /// <summary>
        /// Carries total_coin next to per-shop entries, each pairing a shop_code with its coin.
        /// </summary>
        public struct ProfitAccepted
        {
            public int total_coin;
            public ResponseDataElements.ProfitAcceptedDetail[] profits;
        }

        public struct ProfitAcceptedDetail
        {
            public int shop_code;
            public int coin;
        }

        public struct ResponseEventFBRanking
        {
            public ResponseDataElements.ResponseEventFBRankingSelf self;
            public ResponseDataElements.FBRanking[] friends;
        }

        /// <summary>
        /// The player's own row has no facebook_id, name, country, play_time, dummy or fortune_rank
        /// fields, unlike the FBRanking rows for friends.
        /// </summary>
        public struct ResponseEventFBRankingSelf
        {
            public int score;
            public string movie_url;
            public long score_updated;
            public int coin;
            public int combo_count;
            public int perfect_count;
            public MedalVO.Selected[] medals;
        }

        public struct ResponseFBRanking
        {
            public ResponseDataElements.FBRanking[] friends;
        }

        public struct ShareMovie
        {
            public bool stored;
        }

        public struct UnlockBonus
        {
            public int free_gem;
            public int paid_gem;
        }

        public struct UnlockShop
        {
            public int coin;
            public int free_gem;
            public int paid_gem;
        }

        /// <summary>
        /// Upgrade reply with the currency amounts, remain_time and an Exp block.
        /// </summary>
        public struct Upgrade
        {
            public int coin;
            public int free_gem;
            public int paid_gem;
            public int remain_time;
            public ResponseDataElements.Exp exp;
        }

        public struct UpgradeImmediately
        {
            public int free_gem;
            public int paid_gem;
            public bool applied;
        }

        /// <summary>
        /// Ties an article_code to its remaining upgrade time and grade. UpgradeStatuses wraps an
        /// array of these.
        /// </summary>
        public struct UpgradeStatus
        {
            public int article_code;
            public int remain_time;
            public int grade;
        }

        public struct UpgradeStatuses
        {
            public ResponseDataElements.UpgradeStatus[] upgrades;
        }
	}
}
