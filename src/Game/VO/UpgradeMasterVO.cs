/*
 * One kitchen upgrade master row: shop, upgrade type and type code, coin and gem prices, required
 * time, gem cost to skip the time, exp gained, order, grade and clear requirements. It can also
 * hold a linked ShopMasterVO whose shop type goes into prefab paths. The type predicates compare
 * upgrade_type with UPGRADE_TYPE, and only foodstuff upgrades produce a prefab name.
 */
namespace Game.VO
{
    public class UpgradeMasterVO
    {
        private Data m_data;
        /// <summary>
        /// Null until SetShopMaster is called; GetShopType, and through it the prefab path, depend
        /// on it.
        /// </summary>
        private ShopMasterVO m_shopMaster;
    
        public struct Data
        {
            public int code;
            public int shop_code;
            public int upgrade_type;
            public int type_code;
            public int price_coin;
            public int price_gem;
            public int req_time;
            public int no_time_upgrade_gem;
            public int gain_exp;
            public int upgrade_order;
            public int article_code;
            public int grade;
            public int require_clear_level;
            public int require_type_code;
        }

        public struct Response
        {
            public Data[] upgrade_masters;
        }

        public enum UPGRADE_TYPE
        {
            FOODSTUFF = 1,
            COOKWARE = 2,
            INTERIOR = 3,
        }

        /// <summary>
        /// The default argument is a zeroed Data, so an upgrade built without arguments has type 0
        /// and matches none of the type predicates.
        /// </summary>
        public UpgradeMasterVO(Data data = new Data())
        {
            m_data = data;
        }

        /// <summary>
        /// Replaced on every call, and null is accepted, which makes GetShopType empty again.
        /// </summary>
        public void SetShopMaster(ShopMasterVO value)
        {
            m_shopMaster = value;
        }

        public int GetArticleCode()
        {
            return m_data.article_code;
        }

        public int GetShopCode()
        {
            return m_data.shop_code;
        }
        public int GetUpgradeType()
        {
            return m_data.upgrade_type;
        }

        public int GetTypeCode()
        {
            return m_data.type_code;
        }

        public int GetPriceCoin()
        {
            return m_data.price_coin;
        }

        public int GetPriceGem()
        {
            return m_data.price_gem;
        }

        public int GetReqTime()
        {
            return m_data.req_time;
        }

        /// <summary>
        /// An upgrade_type outside 1 to 3 makes IsFoodstuff, IsCookware and IsInterior all false.
        /// </summary>
        public bool IsFoodstuff()
        {
            return GetUpgradeType() == (int)UPGRADE_TYPE.FOODSTUFF;
        }

        public bool IsCookware()
        {
            return GetUpgradeType() == (int)UPGRADE_TYPE.COOKWARE;
        }

        public bool IsInterior()
        {
            return GetUpgradeType() == (int)UPGRADE_TYPE.INTERIOR;
        }

        public int GetRequireClearLevel()
        {
            return m_data.require_clear_level;
        }

        public int GetGrade()
        {
            return m_data.grade;
        }

        public int GetNoTimeUpgradeGem()
        {
            return m_data.no_time_upgrade_gem;
        }

        public int GetGainExp()
        {
            return m_data.gain_exp;
        }

        public int GetUpgradeOrder()
        {
            return m_data.upgrade_order;
        }

        public ShopMasterVO GetShopMaster()
        {
            return m_shopMaster;
        }

        public string GetShopType()
        {
            ShopMasterVO value = GetShopMaster();
            if (value == null)
            {
                return string.Empty;
            }

            // Comes from the linked shop master and is used as a folder segment in
            // GetFoodPrefabName.
            return value.GetShopType();
        }

        public string GetPrefabName()
        {
            // Cookware, interior and unknown types all fall through to an empty string.
            if (IsFoodstuff())
                return GetFoodPrefabName();

            return string.Empty;
        }

        private string GetFoodPrefabName()
        {
            // E.g. shop type "Cafe" with type code 7 gives
            // "Prefab/SelectLevel/Cafe/EmergeFood_7_01".
            return "Prefab/SelectLevel/" + GetShopType() + "/EmergeFood_" + GetTypeCode() + "_01";
        }
    }
}
