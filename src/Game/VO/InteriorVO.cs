/*
 * Models one interior item of a shop at a given level, combining per-user state in Data with level
 * rules taken from an InteriorMasterVO. Levels form a chain of InteriorVO objects linked through
 * PreInteriorVO and NextInteriorVO, and Upgrade moves this object one step along that chain by
 * taking the next node's level and master. Upgrade timing is kept as a start time plus a remaining
 * duration, which GetNowRemainTime counts down against the current Unix time. The master and shop
 * master must be assigned through MasterVO and SetShopMasterVO before most getters and the
 * prefab-path methods are used, because those dereference them without checks.
 */
using System.Collections.Generic;
using Core;

namespace Game.VO
{
    public class InteriorVO : UpgradeVO
    {
        /// <summary>
        /// Source of most level values. Only GetUpgradeMasterVO tolerates this being null; every
        /// other getter that delegates to it throws if it is unset.
        /// </summary>
        InteriorMasterVO m_masterVO;

        /// <summary>
        /// Neighbours in the level chain; Upgrade advances the next link but leaves the previous
        /// link as it was.
        /// </summary>
        InteriorVO m_preInteriorVO;
        InteriorVO m_nextInteriorVO;

        ShopMasterVO m_shopMasterVO;

        Data m_data;

        /// <summary>
        /// Starts false; IsEnable and IsShowUpgradeList both report it, and only SetEnable changes
        /// it.
        /// </summary>
        bool m_isEnable = false;

        /// <summary>
        /// is_construction holds a bool as 0 or 1 through SetConstruction; on_upgraded_at and
        /// remain_time together describe a running upgrade.
        /// </summary>
        public struct Data
        {
            public int shop_code;
            public int position;
            public int level;
            public long on_upgraded_at;
            public int is_construction;
            public int remain_time;
        }

        public InteriorVO(Data data = default(Data))
        {
            m_data = data;
        }

        public Data GetData()
        {
            return m_data;
        }

        public InteriorMasterVO MasterVO
        {
            set { m_masterVO = value; }
        }

        public InteriorVO PreInteriorVO
        {
            get { return m_preInteriorVO; }
            set { m_preInteriorVO = value; }
        }

        public InteriorVO NextInteriorVO
        {
            get { return m_nextInteriorVO; }
            set { m_nextInteriorVO = value; }
        }
        /// <summary>
        /// Despite its name, this property both reads and writes the shop master that the prefab
        /// paths are built from.
        /// </summary>
        public ShopMasterVO SetShopMasterVO
        {
            get { return m_shopMasterVO; }
            set{ m_shopMasterVO = value; }
        }

        public UpgradeMasterVO GetUpgradeMasterVO()
        {
            if(m_masterVO == null) return null;

            return m_masterVO.GetUpgradeMaster();
        }
        public int GetShopCode()
        {
            return m_masterVO.GetShopCode();
        }

        public int GetPosition()
        {
            return m_data.position;
        }

        public int GetCode()
        {
            return m_masterVO.GetCode();
        }

        public int GetLevel()
        {
            return m_data.level;
        }

        public int GetUpgradeExp()
        {
            return m_masterVO.GetUpgradeExp();
        }

        public string GetName()
        {
            return m_masterVO.GetName();
        }

        public int GetPriceCoin()
        {
            return m_masterVO.GetPriceCoin();
        }
        
        public int GetAddCustomerNum()
        {
            return m_masterVO.GetUpCustomer();
        }

        public float GetUpTime()
        {
            return m_masterVO.GetUpTime();
        }

        public int GetAddTips()
        {
            return m_masterVO.GetUpTip();
        }

        public float GetUpEvalutionTime()
        {
            return m_masterVO.GetUpEvalutionTime();
        }

        public ShopMasterVO GetShopMaster()
        {
            return m_shopMasterVO;
        }

        /// <summary>
        /// Builds the path from the shop type, so m_shopMasterVO must be set; the file name comes
        /// from GetPrefabFileName.
        /// </summary>
        public string GetPrefabName()
        {
            string shopType = m_shopMasterVO.GetShopType();

            return "Prefab/Stage/" + shopType + "/Upgrade/textures/interior/" + GetPrefabFileName();
        }

        /// <summary>
        /// Same as GetPrefabName but under the panel subfolder; the result does not vary with
        /// isLocked.
        /// </summary>
        public string GetListPanelPrefabName(bool isLocked = false)
        {
            string shopType = m_shopMasterVO.GetShopType();

            return "Prefab/Stage/" + shopType + "/Upgrade/textures/interior/panel/" + GetPrefabFileName();
        }

        /// <summary>
        /// Joins position and level, each passed through Utils.ZeroPadding with width 2, as
        /// interior_&lt;position&gt;_&lt;level&gt;.
        /// </summary>
        public string GetPrefabFileName()
        {
            string positionStr = Utils.ZeroPadding(GetPosition(), 2);
            string levelStr    = Utils.ZeroPadding(GetLevel()   , 2);

            return "interior_" + positionStr + "_" + levelStr;
        }

        /// <summary>
        /// Calls through m_nextInteriorVO directly, so a next level must exist;
        /// GetNextListPanelPrefabName returns an empty string at the last level instead.
        /// </summary>
        public string GetNextPrefabName()
        {
            return m_nextInteriorVO.GetPrefabName();
        }

        public string GetNextListPanelPrefabName()
        {
            if (m_nextInteriorVO == null)
            {
                return string.Empty;
            }
            return m_nextInteriorVO.GetListPanelPrefabName(false);
        }

        public int GetReqTime()
        {
            return m_masterVO.GetReqTime();
        }

        public long GetOnUpgradedAt()
        {
            return m_data.on_upgraded_at;
        }

        public void SetOnUpgradeAt(long value)
        {
            m_data.on_upgraded_at = value;
        }

        public void SetRemainTime(int value)
        {
            m_data.remain_time = value;
        }

        public bool IsShowUpgradeList()
        {
            return IsEnable();
        }

        public bool IsEnable()
        {
            return m_isEnable;
        }

        public void SetEnable(bool enable)
        {
            m_isEnable = enable;
        }

        /// <summary>
        /// A non-positive duration finishes at once: the construction flag, start time and
        /// remaining time are all set to 0. Otherwise it records now as the start, so
        /// StartUpgrade(600) at time T leaves 500 remaining at T+100.
        /// </summary>
        public void StartUpgrade(int remainTime)
        {
            if (remainTime <= 0)
            {
                SetConstruction(false);
                SetOnUpgradeAt(0);
                SetRemainTime(0);
            }
            else
            {
                SetConstruction(true);
                SetOnUpgradeAt(Utils.GetNowUnixTime());
                SetRemainTime(remainTime);
            }
        }

        public bool IsConstruction()
        {
            return !(GetConstruction() == 0);
        }

        public void SetConstruction(bool value)
        {
            m_data.is_construction = value ? 1 : 0;
        }

        public int GetConstruction()
        {
            return m_data.is_construction;
        }

        /// <summary>
        /// Uses only the clock, not the is_construction flag. After a reset to 0 and 0, the
        /// remaining time is 0 minus now, so this is false.
        /// </summary>
        public bool IsUpgrading()
        {
            return GetNowRemainTime() > 0;
        }

        /// <summary>
        /// Stored duration minus the time elapsed since on_upgraded_at. The value goes negative
        /// once the duration has passed; for example, 600 started at T reads -50 at T+650.
        /// </summary>
        public long GetNowRemainTime()
        {
            long remainTime = GetRemainTime();

            long passed = Utils.GetNowUnixTime() - GetOnUpgradedAt();

            remainTime -= passed;

            return remainTime;
        }

        public int GetRemainTime()
        {
            return m_data.remain_time;
        }

        //-------------------------------------------------
        // UpgradeVO overe pass
        //-------------------------------------------------

        public bool IsInterior()
        {
            return true;
        }

        public bool IsFood()
        {
            return false;
        }

        public bool IsShowBg()
        {
            return true;
        }

        /// <summary>
        /// Does nothing at the last level. Otherwise it copies the next node's level and master and
        /// clears the construction state, then steps m_nextInteriorVO forward. The next node's
        /// master must be read before that last step replaces the reference. Position and shop code
        /// stay as they were.
        /// </summary>
        public void Upgrade()
        {
            if(m_nextInteriorVO == null)
            {
                return;
            }

            m_data.level = m_nextInteriorVO.GetLevel();
            m_masterVO = m_nextInteriorVO.m_masterVO;

            SetConstruction(false);
            SetOnUpgradeAt(0);
            SetRemainTime(0);            

            m_nextInteriorVO = m_nextInteriorVO.NextInteriorVO;

        }

        /// <summary>
        /// Matches on level and position only, so items from different shops with the same values
        /// compare equal; a null argument throws.
        /// </summary>
        public bool IsEqual(InteriorVO interior)
        {
            return interior.GetLevel() == GetLevel() && interior.GetPosition() == GetPosition();
        }

        public int GetPriceGem()
        {
            return m_masterVO.GetPriceGem();
        }

        public UpgradeVO GetNext()
        {
            return m_nextInteriorVO;
        }

        public int GetArticleCode()
        {
            return m_masterVO.GetArticleCode();
        }

        /// <summary>
        /// Same source as GetReqTime, offered under the UpgradeVO member name.
        /// </summary>
        public int GetUpgradeTime()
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

        /// <summary>
        /// Interiors do not cook, so the cooking-related UpgradeVO members report 0 or false.
        /// </summary>
        public float GetCookTime()
        {
            return 0;
        }

        public int GetAmount()
        {
            return 0;
        }

        public int GetCost()
        {
            return 0;
        }

        public bool IsBonus()
        {
            return false;
        }

        public int GetNoTimeUpgradeGem()
        {
            return m_masterVO.GetNoTimeUpgradeGem();
        }

        public bool IsCookware()
        {
            return false;
        }

        public bool IsFoodstuff()
        {
            return false;
        }

        public int GetCategory()
        {
            return m_masterVO.GetInteriorCategory();
        }

        public List<int> GetCategories()
        {
            return m_masterVO.GetInteriorCategories();
        }
        public string GetParam(int category)
        {
            return m_masterVO.GetParam(category);
        }
        public string GetCategoryDescription(int category)
        {
            return m_masterVO.GetInteriorCategoryDescription(category);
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

        public int GetRequireClearLevel()
        {
            return m_masterVO.GetRequireClearLevel();
        }

        /// <summary>
        /// Follows GetNext recursively to the last node; for a chain at levels 1, 2 and 3 this
        /// returns 3 from any node.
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
    }
}
