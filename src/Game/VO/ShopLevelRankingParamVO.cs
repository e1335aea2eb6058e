namespace Game.VO
{
    /// <summary>
    /// ショップレベルランキングパラメータＶＯ.
    /// </summary>
    public class ShopLevelRankingParamVO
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
        /// <param name="code"></param>
        /// <param name="shopLevel"></param>
        /// <param name="isExtra"></param>
        /// <param name="isEvent"></param>
        public ShopLevelRankingParamVO(
            int code = 0,
            int shopLevel = 0,
            bool isExtra = false,
            bool isEvent = false)
        {
            // The normal flag is derived as the opposite of isExtra, so there is no separate
            // normal field.
            m_data = new Data();

            SetCode(code);
            m_data.shopLevel = shopLevel;
            m_data.isExtra = isExtra;
            SetIsEvent(isEvent);
        }

        /// <summary>
        /// 内容データ型
        /// </summary>
        public struct Data
        {
            public int code;
            public int shopLevel;
            public bool isExtra;
            public bool isEvent;
        }

        /// <summary>
        /// コード取得.
        /// </summary>
        /// <returns></returns>
        public int GetCode()
        {
            return m_data.code;
        }

        /// <summary>
        /// ショップレベル取得.
        /// </summary>
        /// <returns></returns>
        public int GetShopLevel()
        {
            return m_data.shopLevel;
        }

        /// <summary>
        /// 通常かどうか取得.
        /// </summary>
        /// <returns></returns>
        public bool IsNormal()
        {
            return !m_data.isExtra;
        }

        /// <summary>
        /// エクストラフラグ取得.
        /// </summary>
        /// <returns></returns>
        public bool IsExtra()
        {
            return m_data.isExtra;
        }

        /// <summary>
        /// イベントかどうか取得
        /// </summary>
        /// <returns></returns>
        public bool IsEvent()
        {
            return m_data.isEvent;
        }

        /// <summary>
        /// コードセット
        /// </summary>
        /// <param name="value"></param>
        public void SetCode(int value)
        {
            m_data.code = value;
        }

        /// <summary>
        /// イベントかどうかセット
        /// </summary>
        /// <param name="value"></param>
        public void SetIsEvent(bool value)
        {
            m_data.isEvent = value;
        }

        /// <summary>
        /// パラメータ同士の比較
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool IsMatch(ShopLevelRankingParamVO value)
        {
            // A null argument never matches; all four fields must be equal.
            if (value == null) { return false; }

            if (GetCode() != value.GetCode()) { return false; }
            if (GetShopLevel() != value.GetShopLevel()) { return false; }
            if (IsExtra() != value.IsExtra()) { return false; }
            if (IsEvent() != value.IsEvent()) { return false; }

            return true;
        }

        /// <summary>
        /// クローン
        /// </summary>
        /// <returns></returns>
        public ShopLevelRankingParamVO Clone()
        {
            var vo = new ShopLevelRankingParamVO();

            // Data is a struct, so the clone gets its own copy.
            vo.m_data = m_data;

            return vo;
        }
    }
}
