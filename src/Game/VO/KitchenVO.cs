/*
 * Models one kitchen slot, either cookware or a food or drink item, at its current level, pairing
 * per-user Data with a KitchenMasterVO for that level's rules. Each level links forward to the
 * next through SetNext, and Upgrade steps this object along that chain. It also tracks wear:
 * AddCookCount raises cook_count, which is compared against the master's durability to decide when
 * repair is needed, while SetUserCoin caches whether the player can pay for the repair. List-panel
 * prefab paths are built from the shop master, the base type and the level.
 */
using System.Collections.Generic;
using Core;

namespace Game.VO
{
    public class KitchenVO : UpgradeVO
    {
        Data m_data;

        /// <summary>
        /// Read by nearly every getter without a null check; only GetName guards against it being
        /// unset.
        /// </summary>
        KitchenMasterVO m_masterVO;
        KitchenVO m_nextVO;

        ShopMasterVO m_shopMasterVO;

        /// <summary>
        /// Display flags kept in memory only, outside Data; m_showKitchen is what IsShowBg and
        /// IsShowUpgradeList report.
        /// </summary>
        bool m_enable = false;
        bool m_showKitchen = false;

        /// <summary>
        /// Snapshot from the last SetUserCoin call; it does not follow later coin changes until
        /// that method is called again.
        /// </summary>
        bool m_canRepair = false;

        public struct Data
        {
            public int type;//kitchenに紐づいているタイプ01厨房によって変わる　レジ/調理台//料理ではない
            public int level;
            public long on_upgraded_at;
            public int is_construction;
            public int cook_count;//今回の厨房で調理した料理
            public int shop_code;
        }

        public KitchenVO(Data data = default(Data))
        {
            m_data = data;
        }

        public Data GetData()
        {
            return m_data;
        }

        public void SetMasterVO(KitchenMasterVO value)
        {
            m_masterVO = value;
        }

        public void SetNext(KitchenVO value)
        {
            m_nextVO = value;
        }

        public KitchenVO GetNextKitchen()
        {
            return m_nextVO;
        }

        public KitchenMasterVO GetMasterVO()
        {
            return m_masterVO;
        }

        public ShopMasterVO SetShopMasterVO
        {
            get { return m_shopMasterVO; }
            set { m_shopMasterVO = value; }
        }

        /// <summary>
        /// Comes from Data, not from the master, and is the type number used in panel names.
        /// </summary>
        public int GetBaseType()
        {
            return m_data.type;
        }

        public int GetShopCode()
        {
            return m_masterVO.GetShopCode();
        }

        public int GetCode()
        {
            return m_masterVO.GetCode();
        }

        public int GetLevel()
        {
            return m_data.level;
        }

        public float GetCookTime()
        {
            return m_masterVO.GetCookTime();
        }

        public int GetAmount()
        {
            return m_masterVO.GetAmount();
        }

        public int GetCost()
        {
            return m_masterVO.GetCost();
        }

        public int GetUpgradeExp()
        {
            return m_masterVO.GetUpgradeExp();
        }

        public float GetBurnedTime()
        {
            return m_masterVO.GetBurntTime();
        }

        public bool ExistBurnedTime()
        {
            return m_masterVO.GetBurntTime() > 0;
        }

        /// <summary>
        /// Cook time plus burnt time from the master; for example, 5 and 3 give 8.
        /// </summary>
        public float GetTotalBurendTime()
        {
            return m_masterVO.GetCookTime() + m_masterVO.GetBurntTime();
        }


        public bool IsEnable()
        {
            return m_enable;
        }

        public bool IsShowBg()
        {
            return m_showKitchen;
        }

		public bool IsShowUpgradeList()
		{
			return IsShowBg();
		}

        public void SetEnable(bool value)
        {
            m_enable = value;
        }

        public void SetShowKitchen(bool value)
        {
            m_showKitchen = value;
        }

        /// <summary>
        /// Drinks count as food here, which selects the Food_ panel names.
        /// </summary>
        public bool IsFood()
        {
            return m_masterVO.IsFood() || m_masterVO.IsDrink();
        }

		/// <summary>
		/// Food gives Food_&lt;type&gt;_&lt;level&gt;, or Lock_Food_&lt;type&gt; when isLocked;
		/// anything else gives Cookware_&lt;type&gt;_&lt;level&gt; whatever isLocked is. Type and
		/// level pass through Utils.ZeroPadding with width 2. With no shop master the prefix is
		/// empty, so the result starts with a slash.
		/// </summary>
		public string GetListPanelPrefabName(bool isLocked = false)
		{
            string prefabPath = GetPrefabPath();
            string typeStr  = Utils.ZeroPadding(GetBaseType(), 2);
            string levelStr = Utils.ZeroPadding(GetLevel() ,2);

			if(IsFood()){
				if(isLocked){
	                return prefabPath + "/Lock_Food_" + typeStr;
				}
                return prefabPath + "/Food_" + typeStr + "_" + levelStr;
            }

            return prefabPath + "/Cookware_" + typeStr + "_" + levelStr;
		}

		public string GetNextListPanelPrefabName()
		{
            if (m_nextVO == null) 
            {
                return string.Empty;
            }

            return m_nextVO.GetListPanelPrefabName(false);
		}

        /// <summary>
        /// Get the prefab path.
        /// </summary>
        /// <returns>The prefab path.</returns>
        private string GetPrefabPath()
        {
            // Returns empty rather than throwing when no shop master is assigned.
            if (m_shopMasterVO == null) 
            {
                return string.Empty;
            }

            string shopType = m_shopMasterVO.GetShopType();

            return "Prefab/Stage/" + shopType + "/Upgrade/Textures/kitchen/Panel";
        }

        public string GetName()
        {
            if (m_masterVO == null) 
            {
                return string.Empty;
            }

            return m_masterVO.GetName();
        }

        public bool IsInterior()
        {
            return false;
        }

        /// <summary>
        /// Takes the level and master from the next node and moves the link forward; unlike
        /// InteriorVO, it leaves is_construction and on_upgraded_at untouched. At the last level it
        /// returns without any change.
        /// </summary>
        public void Upgrade()
        {
            if(m_nextVO == null)
            {
                return;
            }

            m_data.level = m_nextVO.GetLevel();
            m_masterVO = m_nextVO.GetMasterVO();

            m_nextVO = m_nextVO.GetNextKitchenVO();
        }

        /// <summary>
        /// A durability equal to CookwareMasterVO.NO_TROUBLE means the item never needs repair.
        /// Otherwise repair is needed once cook_count reaches durability: with durability 10, a
        /// count of 10 is true and a count of 9 is false. ClearCookCount resets the count.
        /// </summary>
        public bool IsTrouble()
        {
            if(GetDurability() == CookwareMasterVO.NO_TROUBLE)
            {
                return false;
            }

            if(GetDurability() <= GetCookCount())
            {
                return true;
            }

            return false;
        }

        public int GetDurability()
        {
            return m_masterVO.GetDurability();
        }

        public int GetCookCount()
        {
            return m_data.cook_count;
        }

        public void AddCookCount(int value = 1)
        {
            m_data.cook_count += value;
        }
        public void ClearCookCount()
        {
            m_data.cook_count = 0;
        }

        public int GetRepairCost()
        {
            return m_masterVO.GetRepiarCost();
        }

        /// <summary>
        /// Caches whether coins cover the repair cost; a cost of 30 with exactly 30 coins allows
        /// repair.
        /// </summary>
        public void SetUserCoin(int value)
        {
            m_canRepair= value >= GetRepairCost();
        }

        public bool CanRepair()
        {
            return m_canRepair;
        }

        //-------------------------------------------------
        // UpgradeVO overe pass
        //-------------------------------------------------

        public bool IsBonus()
        {
            return m_masterVO.IsBonus();
        }

        public int GetPriceCoin()
        {
            return m_masterVO.GetPriceCoin();
        }

        public int GetPriceGem()
        {
            return m_masterVO.GetPriceGem();
        }

        public UpgradeVO GetNext()
        {
            return m_nextVO;
        }

        public int GetArticleCode()
        {
            return m_masterVO.GetArticleCode();
        }

        public int GetReqTime()
        {
            return m_masterVO.GetReqTime();
        }

        public int GetUpCustomer()
        {
            return m_masterVO.GetUpCustomer();
        }

        public int GetUpTip()
        {
            return m_masterVO.GetUpTip();
        }

        public float GetUpTime()
        {
            return m_masterVO.GetUpTime();
        }

        public int GetNoTimeUpgradeGem()
        {
            return m_masterVO.GetNoTimeUpgradeGem();
        }

        public bool IsCookware()
        {
            return m_masterVO.IsCookware();
        }

        public bool IsFoodstuff()
        {
            return m_masterVO.IsFoodstuff();
        }

        public int GetCategory()
        {
            return m_masterVO.GetCategory();
        }

        public List<int> GetCategories()
        {
            return m_masterVO.GetCategories();
        }

        public string GetParam(int category)
        {
            return m_masterVO.GetParam(category);
        }

        public string GetCategoryDescription(int category)
        {
            return m_masterVO.GetCategoryDescription(category);
        }

        public int GetTypeCode()
        {
            return m_masterVO.GetTypeCode();
        }

        public int GetUpgradeType()
        {
            return m_masterVO.GetUpgradeType();
        }

        public int GetUpgradeOrder()
        {
            return m_masterVO.GetUpgradeOrder();
        }

        public int GetGrade()
        {
            return m_masterVO.GetGrade();
        }

        /// <summary>
        /// Any nonzero is_construction counts as under construction.
        /// </summary>
        public bool IsConstruction()
        {
            return !(m_data.is_construction == 0);
        }

        /// <summary>
        /// Same reference as GetNextKitchen and GetNext; Upgrade uses this one to advance.
        /// </summary>
        public KitchenVO GetNextKitchenVO()
        {
            return m_nextVO;
        }

        public int GetRequireClearLevel()
        {
            return m_masterVO.GetRequireClearLevel();
        }

        public long GetOnUpgradedAt()
        {
            return m_data.on_upgraded_at;
        }

        public int GetConstruction()
        {
            return m_data.is_construction;
        }

        /// <summary>
        /// Times the upgrade from the next level's required time, since that is the level being
        /// built. A start time of 0 or less, or no next level, means not upgrading. For example, a
        /// required time of 300 started at T leaves 180 at T+120, so the result is true.
        /// </summary>
        public bool IsUpgrading()
        {
            if (GetOnUpgradedAt() <= 0)
            {
                return false;
            }

            UpgradeVO next = GetNext();
            if (next == null)
            {
                return false;
            }

            long remainTime = next.GetReqTime();

            long passedTime = Utils.GetNowUnixTime() - GetOnUpgradedAt();

            remainTime -= passedTime;

            return remainTime > 0;
        }

        /// <summary>
        /// Recurses through the chain and returns the last node's level, or this node's level when
        /// there is no next.
        /// </summary>
        public int GetMaxLevel()
        {
            UpgradeVO next = GetNext();
            if (next == null)
            {
                return GetLevel();
            }

            return next.GetMaxLevel();
        }

        public void StartUpgrade(int remainTime)
        {
        }
    }
}
