/*
 * Wraps a snapshot of a user's status data and answers yes/no and lookup questions about it:
 * unread mail, deficit alerts per shop, trophies, ranking rewards, event state, collaboration
 * flags, review and SNS posting availability, and banners. The constructor stores the given Data,
 * and every accessor then reads from that stored copy. The boolean helpers are built on the raw
 * getters by comparing counts or codes with zero. Data and its nested info types are structs, so
 * nested blocks such as event_info are always present with default values, while the array fields
 * can be null when unset.
 */
namespace Game.VO {
    public class UserInfoVO {
        /// <summary>
        /// The only state; held by value, so later changes to the caller's Data variable do not
        /// reach it, though the arrays inside are shared references.
        /// </summary>
        Data m_data;

        // 初期化（値のセット）
        public UserInfoVO(Data data) {
            m_data = data;
        }

        // ==================================================================
        // メール
        // ==================================================================
        // 未読メールの有無
        public bool ExistMail() {
            // Only a positive count counts as mail; zero or a negative count gives false.
            return GetMailCount() > 0;
        }

        // メール数取得
        public int GetMailCount() {
            return m_data.mail_count;
        }

        // ==================================================================
        // 赤字アラート
        // ==================================================================
        // 赤字アラートの有無
        public bool ExistProfit() {
            // There is no null check here, unlike ExistRankingReward, so profits must be non-null
            // before this is called or reading Length throws.
            return m_data.profits.Length > 0;
        }

        // 指定コードに赤字アラートがあれば返す
        public ShopProgressVO.Profit GetProfit(int shopCode) {
            // A linear scan that returns the first alert whose shop_code matches; if several share
            // a code, the later ones are never returned.
            foreach (var pro in m_data.profits) {
                if (pro.shop_code == shopCode) {
                    return pro;
                }
            }
            // With no match the caller gets a newly constructed Profit rather than null, so a
            // missing alert has to be recognised from its contents.
            return new ShopProgressVO.Profit();
        }

        // アラートをなくす
        public void ResetProfit() {
            // Replaces the array with an empty one, not null, so ExistProfit then returns false
            // and GetProfit falls through to its default without throwing; only this object's copy
            // changes.
            m_data.profits = new ShopProgressVO.Profit[0];
        }

        // ==================================================================
        // トロフィー
        // ==================================================================
        public bool IsExistTrophy() {
            // Like ExistProfit, this requires trophies to be non-null.
            return m_data.trophies.Length > 0;
        }

        public TrophyVO.Data[] GetTrophies() {
            // Returns the stored array itself, so any edits the caller makes to its elements are
            // seen here too.
            return m_data.trophies;
        }

        public int GetAchievementCount() {
            return m_data.achievement_count;
        }

        // 報酬有無
        public bool ExistRankingReward() {
            // Guards the case where the field was never set: null gives false, an empty array
            // gives false, and {3} gives true.
            if (GetRankingRewardCodes() == null) {
                return false;
            }
            return GetRankingRewardCodes().Length > 0;
        }

        // ランキングの報酬コード取得
        public int[] GetRankingRewardCodes() {
            return m_data.ranking_reward_codes;
        }

        // ==================================================================
        // イベントの有無
        // ==================================================================
        public int GetAvailableEvent() {
            return m_data.event_info.available;
        }

        public bool IsEventInSession() {
            // Any nonzero code counts as in session; available = 0 gives false, available = 12
            // gives true.
            return GetAvailableEvent() != 0;
        }

        public int GetAnnouncementEvent() {
            return m_data.event_info.announcement;
        }

        public bool IsAnnouncement() {
            return GetAnnouncementEvent() != 0;
        }

        public int GetPastRankingEvent() {
            return m_data.event_info.displayable_past_ranking;
        }

        public bool IsDisplayablePastRanking() {
            return GetPastRankingEvent() != 0;
        }

        // ==================================================================
        // コラボ関連
        // ==================================================================
        public int GetCollaboCode() {
            // Reads through two nested structs, which never hits a null and yields 0 when the data
            // carried no collaboration info.
            return m_data.collabo_info.available.collabo_code;
        }

        public bool IsParticipatingIn() {
            return m_data.collabo_info.available.participating_in;
        }

        public bool IsUnlocked() {
            return m_data.collabo_info.available.unlocked;
        }
        public bool IsStampable() {
            return m_data.collabo_info.available.stampable;
        }
        // ==================================================================

        // ==================================================================
        // レビュー
        // ==================================================================
        public bool IsReviewAvailable() {
            // Both review flags default to false when the data leaves them out.
            return m_data.review_present.available;
        }

        public bool IsReviewed() {
            return m_data.review_present.one_or_more_times_reviewed;
        }
        // ==================================================================

        // ==================================================================
        // SNS関連
        // ==================================================================
        public bool IsFacebookAvailable() {
            // These four flags sit in nested structs, so an absent SNS block reads as every
            // service unavailable.
            return m_data.sns_post_present.available.facebook;
        }

        public bool IsTwitterAvailable() {
            return m_data.sns_post_present.available.twitter;
        }

        public bool IsLineAvailable() {
            return m_data.sns_post_present.available.line;
        }
        
        public bool IsEveryplayAvailable() {
            return m_data.sns_post_present.available.everyplay;
        }
        // ==================================================================

        // ==================================================================
        // バナー
        // ==================================================================
        public int[] GetBannerCodes() {
            // Can be null if no banners were provided, so callers must check before iterating.
            return m_data.banners;
        }

        // ==================================================================
        // Struct Classes
        // ==================================================================
        // ブリッジ固有情報
        public struct BridgeNativeUser {
            public string native_tag_name;
        }

        // ==================================================================
        // 全体データ
        // ==================================================================
        public struct Data {
            // 未読通知数
            public int mail_count;
            // 未達成ステータス
            public ShopProgressVO.Profit[] profits;
            // 達成トロフィー
            public TrophyVO.Data[] trophies;
            // 達成済み実績数
            public int achievement_count;
            // ランキング報酬コード
            public int[] ranking_reward_codes;

            /// <summary>
            /// Holds the three codes read by the event getters; each defaults to 0, which those
            /// getters treat as off.
            /// </summary>
            public EventInfo event_info;

            // コラボ情報
            public CollaboInfo collabo_info;
            // 広告情報
            public CampaignVO.Data campaign;
            // バナー情報
            public int[] banners;

            // レビュー投稿
            public ReviewPresent review_present;
            public SnsPostPresent sns_post_present;
        }

        // ジェム情報
        public struct DisplayGem {
            // フリージェム
            public int free_gem;
            // 課金ジェム
            public int paid_gem;
        }

        // ==================================================================
        // コラボ情報
        // ==================================================================
        public struct CollaboInfo
        {
            public Available available;
        }

        /// <summary>
        /// Read only through the collaboration getters above; the code defaults to 0 and the flags
        /// to false.
        /// </summary>
        public struct Available
        {
            public int collabo_code;
            public bool participating_in;
            public bool unlocked;
            public bool stampable;
        }

        public struct EventInfo
        {
            public int announcement;
            public int available;
            public int displayable_past_ranking;
        }

        public struct ReviewPresent
        {
            public bool one_or_more_times_reviewed;
            public bool available;
        }

        public struct SnsPostPresent
        {
            public SnsPostPresentAvailable available;
        }

        public struct SnsPostPresentAvailable
        {
            public bool everyplay;
            public bool facebook;
            public bool twitter;
            public bool line;
        }
    }
}
