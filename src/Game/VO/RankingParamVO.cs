namespace Game.VO
{
    /// <summary>
    /// ランキングパラメータＶＯ.
    /// </summary>
    public class RankingParamVO
    {
        /* enum */

        /// <summary>
        /// ターゲット種別.
        /// </summary>
        public enum Target
        {
            /// <summary>
            /// Numbering starts at 1, so a zero target matches neither Ranker nor Self.
            /// </summary>
            Ranker = 1,
            Self,
        }

        /// <summary>
        /// ショップレベル種別
        /// </summary>
        public enum ShopLevelType
        {
            /// <summary>
            /// These values are compared with the shop_level_type ints in ranking data, so they
            /// must keep their numbers.
            /// </summary>
            Normal = 1,
            Extra,
        }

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
        public RankingParamVO()
        {
            // A new instance queries the player's own row in the world ranking, normal level, code
            // 0, not an event.
            m_data = CreateDefaultData();
        }

        /// <summary>
        /// 内容データ型
        /// </summary>
        public struct Data
        {
            public int target;
            public int rankingType;
            public int code;
            public int shopLevelType;
            public bool isEvent;
        }

        /// <summary>
        /// ターゲットセット
        /// </summary>
        /// <param name="value"></param>
        public void SetTarget(int value)
        {
            // Setters take raw ints and do no range check; the Is helpers simply return false for
            // values outside the enums.
            m_data.target = value;
        }

        /// <summary>
        /// ランキング種別セット
        /// </summary>
        /// <param name="value"></param>
        public void SetRankingType(int value)
        {
            m_data.rankingType = value;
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
        /// ショップレベル種別セット
        /// </summary>
        /// <param name="value"></param>
        public void SetShopLevelType(int value)
        {
            m_data.shopLevelType = value;
        }

        /// <summary>
        /// イベントかどうかセット
        /// </summary>
        /// <param name="value"></param>
        public void SetIsEvent(bool value)
        {
            // Events have no extra tier, so turning the flag on forces the normal level type;
            // turning it off leaves the level type as it was.
            m_data.isEvent = value;
            if (value)
            {
                SetShopLevelType((int)ShopLevelType.Normal);
            }
        }

        /// <summary>
        /// ターゲット取得
        /// </summary>
        /// <returns></returns>
        public int GetTarget()
        {
            return m_data.target;
        }

        /// <summary>
        /// ランキング種別取得
        /// </summary>
        /// <returns></returns>
        public int GetRankingType()
        {
            return m_data.rankingType;
        }

        /// <summary>
        /// コード取得
        /// </summary>
        /// <returns></returns>
        public int GetCode()
        {
            return m_data.code;
        }

        /// <summary>
        /// ショップレベル種別取得
        /// </summary>
        /// <returns></returns>
        public int GetShopLevelType()
        {
            return m_data.shopLevelType;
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
        /// マイランキングかどうか
        /// </summary>
        /// <returns></returns>
        public bool IsRanker()
        {
            // This is true only for target Ranker; Self is reported separately by IsSelf.
            return IsRanker(GetTarget());
        }

        /// <summary>
        /// マイランキングかどうか
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        public bool IsRanker(int target)
        {
            return target == (int)Target.Ranker;
        }

        /// <summary>
        /// 自分ランキングかどうか
        /// </summary>
        /// <returns></returns>
        public bool IsSelf()
        {
            return IsSelf(GetTarget());
        }

        /// <summary>
        /// 自分ランキングかどうか
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        public bool IsSelf(int target)
        {
            return target == (int)Target.Self;
        }

        /// <summary>
        /// ワールドランキングかどうか
        /// </summary>
        /// <returns></returns>
        public bool IsWorld()
        {
            return IsWorld(GetRankingType());
        }

        /// <summary>
        /// ワールドランキングかどうか
        /// </summary>
        /// <param name="rankingType"></param>
        /// <returns></returns>
        public bool IsWorld(int rankingType)
        {
            // Each category check compares against RankingVO.CATEGORY, so reordering that enum
            // changes what these return.
            return rankingType == (int)RankingVO.CATEGORY.WORLD;
        }

        /// <summary>
        /// 国内ランキングかどうか
        /// </summary>
        /// <returns></returns>
        public bool IsCountry()
        {
            return IsCountry(GetRankingType());
        }

        /// <summary>
        /// 国内ランキングかどうか
        /// </summary>
        /// <param name="rankingType"></param>
        /// <returns></returns>
        public bool IsCountry(int rankingType)
        {
            return rankingType == (int)RankingVO.CATEGORY.COUNTRY;
        }

        /// <summary>
        /// 占いランキングかどうか
        /// </summary>
        /// <returns></returns>
        public bool IsConstellation()
        {
            return IsConstellation(GetRankingType());
        }

        /// <summary>
        /// 占いランキングかどうか
        /// </summary>
        /// <param name="rankingType"></param>
        /// <returns></returns>
        public bool IsConstellation(int rankingType)
        {
            return rankingType == (int)RankingVO.CATEGORY.CONSTELLATION;
        }

        /// <summary>
        /// 好きな動物ランキングかどうか
        /// </summary>
        /// <returns></returns>
        public bool IsFavoriteAnimal()
        {
            return IsFavoriteAnimal(GetRankingType());
        }

        /// <summary>
        /// 好きな動物ランキングかどうか
        /// </summary>
        /// <param name="rankingType"></param>
        /// <returns></returns>
        public bool IsFavoriteAnimal(int rankingType)
        {
            return rankingType == (int)RankingVO.CATEGORY.FAVORITE_ANIMAL;
        }

        /// <summary>
        /// 好きな料理ランキングかどうか
        /// </summary>
        /// <returns></returns>
        public bool IsFavoriteFood()
        {
            return IsFavoriteFood(GetRankingType());
        }

        /// <summary>
        /// 好きな料理ランキングかどうか
        /// </summary>
        /// <param name="rankingType"></param>
        /// <returns></returns>
        public bool IsFavoriteFood(int rankingType)
        {
            return rankingType == (int)RankingVO.CATEGORY.FAVORITE_FOOD;
        }

        /// <summary>
        /// フレンドランキングかどうか
        /// </summary>
        /// <returns></returns>
        public bool IsFriend()
        {
            return IsFriend(GetRankingType());
        }

        /// <summary>
        /// フレンドランキングかどうか
        /// </summary>
        /// <param name="rankingType"></param>
        /// <returns></returns>
        public bool IsFriend(int rankingType)
        {
            return rankingType == (int)RankingVO.CATEGORY.FRIEND;
        }

        /// <summary>
        /// 通常ショップ制覇かどうか
        /// </summary>
        /// <returns></returns>
        public bool IsNormal()
        {
            return IsNormal(GetShopLevelType());
        }
        /// <summary>
        /// 通常ショップ制覇かどうか
        /// </summary>
        /// <param name="shopLevelType"></param>
        /// <returns></returns>
        public bool IsNormal(int shopLevelType)
        {
            return shopLevelType == (int)ShopLevelType.Normal;
        }

        /// <summary>
        /// エクストラショップ制覇かどうか
        /// </summary>
        /// <returns></returns>
        public bool IsExtra()
        {
            return IsExtra(GetShopLevelType());
        }

        /// <summary>
        /// ショップ全制覇かどうか
        /// </summary>
        /// <returns></returns>
        public bool IsAll()
        {
            // Code equal to ShopMasterVO.TOTAL_SHOP_CODE means the all-shops ranking rather than a
            // single shop.
            return GetCode() == ShopMasterVO.TOTAL_SHOP_CODE;
        }

        /// <summary>
        /// エクストラショップ制覇かどうか
        /// </summary>
        /// <param name="shopLevelType"></param>
        /// <returns></returns>
        public bool IsExtra(int shopLevelType)
        {
            return shopLevelType == (int)ShopLevelType.Extra;
        }

        /// <summary>
        /// ランキングパラメータが同じかどうか
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool IsMatch(RankingParamVO value)
        {
            // All five fields must agree; a null argument throws here because it is not checked.
            if (GetCode() != value.GetCode()) { return false; }
            if (GetRankingType() != value.GetRankingType()) { return false; }
            if (GetShopLevelType() != value.GetShopLevelType()) { return false; }
            if (GetTarget() != value.GetTarget()) { return false; }
            if (IsEvent() != value.IsEvent()) { return false; }

            return true;
        }

        /// <summary>
        /// クローン
        /// </summary>
        /// <returns></returns>
        public RankingParamVO Clone()
        {
            // Data is a struct, so this assignment copies every field and the clone shares no
            // state with the original.
            var vo = new RankingParamVO();
            vo.m_data = m_data;
            return vo;
        }

        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="value"></param>
        public void Update(RankingParamVO value)
        {
            // A null value leaves the current settings untouched.
            if (value == null) { return; }
            m_data = value.m_data;
        }

        /// <summary>
        /// デフォルトデータ作成
        /// </summary>
        /// <returns></returns>
        private Data CreateDefaultData()
        {
            var res = new Data();

            res.target = (int)Target.Self;
            res.rankingType = (int)RankingVO.CATEGORY.WORLD;
            res.code = 0;
            res.shopLevelType = (int)ShopLevelType.Normal;
            res.isEvent = false;

            return res;
        }
    }
}
