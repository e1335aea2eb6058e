using UnityEngine;

namespace Game.VO
{
    /// <summary>
    /// 스테이지 클리어 상태
    /// </summary>
    public class CollaboStageLevelStatusVO
    {
        /// <summary>
        /// 스테이지 클리어 상태
        /// </summary>
        public struct Data {
            public int level; // 스테이지 레벨
            public int score; // 점수
            public int max_earnings; // 획득 가능한 별의 최대 갯수
            public int coin; // 코인 획득 수
            public int earnings_stars; // 획득한 별의 갯수
            public int combo_count; // 콤보 회수
            public int perfect_count; // 퍼펙트 회수
        }
        private Data m_data;
        private ShopLevelMasterVO m_shopLevelMaster;
        private bool m_isStamped;
        private bool m_isOpened = false;  // Stage Ui에서 사용하는 값을 이곳에 잠시 저장해둠

        /// <summary>
        /// Only the level is set at first. Score, stars and the other counts stay zero until
        /// Update.
        /// </summary>
        public CollaboStageLevelStatusVO(int level)
        {
            m_data = CreateData(level);
        }

        private Data CreateData(int level)
        {
            return new Data
            {
                level = level,
            };
        }

        public void Update(Data data, int stampCount)
        {
            m_data = data;
            // A level counts as stamped once the stamp count reaches its level number. With 3
            // stamps, levels 1 to 3 are stamped and level 4 is not.
            m_isStamped = stampCount >= GetLevel();
        }

        public void SetShopLevelMaster(ShopLevelMasterVO value)
        {
            // May be null until set; GetShopLevelMaster returns whatever was stored.
            m_shopLevelMaster = value;
        }

        public ShopLevelMasterVO GetShopLevelMaster()
        {
            return m_shopLevelMaster;
        }

        /// <summary>
        /// 스테이지 레벨
        /// </summary>
        public int GetLevel()
        {
            return m_data.level;
        }

        /// <summary>
        /// 점수
        /// </summary>
        public int GetScore()
        {
            return m_data.score;
        }

        /// <summary>
        /// 코인 획득 수
        /// </summary>
        public int GetCoin()
        {
            return m_data.coin;
        }

        /// <summary>
        /// 획득한 별의 갯수
        /// </summary>
        public int GetEarningsStars()
        {
            return m_data.earnings_stars;
        }

        /// <summary>
        /// 콤보 회수
        /// </summary>
        public int GetCombo()
        {
            return m_data.combo_count;
        }

        /// <summary>
        /// 퍼펙트 회수
        /// </summary>
        public int GetPerfect()
        {
            return m_data.perfect_count;
        }

        public bool IsStamped()
        {
            return m_isStamped;
        }

        public bool IsOpened()
        {
            return m_isOpened;
        }

        public void SetIsOpened(bool value)
        {
            m_isOpened = value;
        }

        public bool IsCleared()
        {
            // Cleared means at least one star was earned. A score with zero stars does not count.
            return GetEarningsStars() > 0;
        }
    }
}
