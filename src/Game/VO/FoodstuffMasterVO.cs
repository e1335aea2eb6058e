/*
 * Describes one ingredient as a kitchen upgrade item. Its own Data supplies the cooking, topping,
 * drag and category values. Price, unlock level, timing and upgrade ordering come from an
 * UpgradeMasterVO, and the shop type and name from a ShopMasterVO; both are attached after
 * construction through SetUpgradeMaster and SetShopMaster. Getters handle a missing attachment
 * differently: the price, article, required-time and clear-level getters return 0, while the type,
 * grade, exp, order and gem getters and every shop getter dereference it directly. Cookware-only
 * values, such as cook time, durability and repair cost, are fixed.
 */
using System.Collections.Generic;
using UnityEngine;
using Core;

namespace Game.VO
{
    /// <summary>
    /// 食材マスター
    /// </summary>
    public class FoodstuffMasterVO : KitchenMasterVO
    {
        #region Define

        /// <summary>
        /// IsProcessSingle, IsProcessBase and IsNotProcess test three of these values; HEAT_OPTION
        /// has no helper.
        /// </summary>
        public enum ProcessType
        {
            HEAT_SINGLE,    //!< 個別加熱
            HEAT_BASE,      //!< 基本食材加熱
            HEAT_OPTION,    //!< トッピング加熱
            NOT_HEAT,       //!< 非加熱
        }

        public enum ToppingType
        {
            NOT_TOPPING,    //!< 非トッピング
            STACK,          //!< トッピングスタック
            EXCAHNGE,       //!< トッピング交換
        }

        /// <summary>
        /// NOT_ADD is 0, so data without add_timing makes both CanBeforeTopping and CanAfterTopping
        /// false.
        /// </summary>
        public enum AddTiming
        {
            NOT_ADD = 0,    //!< 加算しない
            BEFORE,         //!< トッピング前に加算する
            AFTER,          //!< トッピング後に加算する
        }

        /// <summary>
        /// IsFood counts BASE_FOOD, TOPPING and BONUS as food; DRINK and the default NONE are not.
        /// </summary>
        public enum Category
        {
            NONE = 0,       //!< 指定なし
            BASE_FOOD,      //!< 基本食品
            TOPPING,        //!< トッピング
            DRINK,          //!< 飲み物
            BONUS,          //!< ボーナス食品
        }

        public struct Response
        {
            public Data[] foodstuff_masters;
        }

        public struct Data
        {
            public int code;
            public int shop_code;
            public int foodstuff_type;
            public int level;
            public string name;
            public string prefab_name;
            public string note;
            public ProcessType process_type;
            public ToppingType topping_type;
            public int add_order;
            public int cost;
            /// <summary>
            /// Whole-unit offsets that GetDragOffset turns into a Vector2.
            /// </summary>
            public int drag_offset_X;
            public int drag_offset_Y;
            public AddTiming add_timing;
            public int prefab_order;
            /// <summary>
            /// A single scale factor that GetDragScale applies to both x and y.
            /// </summary>
            public double drag_scale;
            public Category foodstuff_category;
            public int gain_exp;
            public string image_url;
            public string image_name;
        }
        #endregion

        #region PrivateField
        /// <summary>
        /// Null until SetShopMaster receives a master whose code equals shop_code.
        /// </summary>
        private ShopMasterVO m_shopMaster;
        private UpgradeMasterVO m_upgradeMasterVO;
        private Data m_data;
        #endregion


        #region Initialize
        /// <summary>
        /// The default argument gives zeroed fields: category NONE, process HEAT_SINGLE, topping
        /// NOT_TOPPING and add timing NOT_ADD.
        /// </summary>
        public FoodstuffMasterVO(Data data = new Data())
        {
            m_data = data;
        }
        #endregion

        #region Override
        #region UpgradeMaster
        /// <summary>
        /// アップグレードマスターのセット
        /// </summary>
        /// <param name="value"></param>
        public void SetUpgradeMaster(UpgradeMasterVO value)
        {
            // The argument must not be null, because it is dereferenced here before it is stored.
            value.GetUpgradeType();

            m_upgradeMasterVO = value;
        }
        #endregion

        #region ShopMaster
        /// <summary>
        /// ショップマスターのセット
        /// </summary>
        /// <param name="value">ショップマスター</param>
        public void SetShopMaster(ShopMasterVO value)
        {
            if (value == null)
            {
                return;
            }

            // A master for another shop is ignored and the previous value is kept, so the field
            // only ever holds this ingredient's own shop.
            if (value.GetCode() != GetShopCode())
            {
                return;
            }

            m_shopMaster = value;
        }

        public string GetShopName()
        {
            // Requires a matching shop master to have been set first; otherwise m_shopMaster is
            // null.
            return m_shopMaster.GetShopName();
        }
        #endregion

        public int GetRequireClearLevel()
        {
            if (m_upgradeMasterVO == null)
            {
                return 0;
            }
            else
            {
                return m_upgradeMasterVO.GetRequireClearLevel();
            }
        }

        public int GetCode()
        {
            return m_data.code;
        }

        public int GetShopCode()
        {
            return m_data.shop_code;
        }
        public int GetBaseType()
        {
            return m_data.foodstuff_type;
        }

        public int GetLevel()
        {
            return m_data.level;
        }

        /// <summary>
        /// Ingredients carry no amount, so 0 is returned.
        /// </summary>
        public int GetAmount()
        {
            return 0;
        }

        public string GetName()
        {
            return m_data.name;
        }

        public string GetPrefabName()
        {
            return m_data.prefab_name;
        }

        public ProcessType GetProcessType()
        {
            return m_data.process_type;
        }


        #region トッピング

        public ToppingType GetToppingType()
        {
            return m_data.topping_type;
        }

        public bool IsToppingTypeExchange()
        {
            return (m_data.topping_type == ToppingType.EXCAHNGE);
        }

        #endregion

        public int GetCost()
        {
            return m_data.cost;

        }

        /// <summary>
        /// Ingredients have no cook time, so 0 is returned.
        /// </summary>
        public float GetCookTime()
        {
            return 0f;
        }

        /// <summary>
        /// Returns -1 for burnt time; nothing in this class sets another value.
        /// </summary>
        public float GetBurntTime()
        {
            return -1f;
        }

        public bool IsProcessSingle()
        {
            return GetProcessType() == ProcessType.HEAT_SINGLE;
        }

        public bool IsProcessBase()
        {
            return GetProcessType() == ProcessType.HEAT_BASE;
        }

        public bool IsNotProcess()
        {
            return GetProcessType() == ProcessType.NOT_HEAT;
        }

        /// <summary>
        /// Builds Prefab/Stage/&lt;shop type&gt;/Foods/Drag/Food_&lt;base type&gt;_&lt;level&gt;,
        /// with each number passed through Utils.ZeroPadding at width 2. The shop type is read from
        /// the attached shop master, so SetShopMaster must have succeeded first.
        /// </summary>
        public string GetDragPrefabName()
        {
            string shopType = m_shopMaster.GetShopType();


            return "Prefab/Stage/" + shopType + "/Foods/Drag/Food_" + Utils.ZeroPadding(GetBaseType(), 2) + "_" + Utils.ZeroPadding(GetLevel(), 2);
        }
        public string GetUpgradeListPrefab()
        {
            return string.Empty;
        }
        public bool IsBaseFood()
        {
            return (m_data.foodstuff_category == Category.BASE_FOOD);
        }

        public bool IsFood()
        {
            return ((m_data.foodstuff_category == Category.BASE_FOOD) || (m_data.foodstuff_category == Category.TOPPING) || (m_data.foodstuff_category == Category.BONUS));
        }

        public bool IsDrink()
        {
            return (m_data.foodstuff_category == Category.DRINK);
        }

        public bool IsBonus()
        {
            return (m_data.foodstuff_category == Category.BONUS);
        }


        #region トッピング
        public AddTiming GetAddTiming()
        {
            return m_data.add_timing;
        }

        public bool CanBeforeTopping()
        {
            return (m_data.add_timing == AddTiming.BEFORE);
        }

        public bool CanAfterTopping()
        {
            return (m_data.add_timing == AddTiming.AFTER);
        }
        
        public int GetPrefabOrder()
        {
            return m_data.prefab_order;
        }
        #endregion

        public Vector2 GetDragOffset()
        {
            return new Vector2(m_data.drag_offset_X, m_data.drag_offset_Y);
        }

        public Vector3 GetDragScale()
        {
            // A drag_scale of 1.5 gives (1.5, 1.5, 1); z stays 1 so depth is never scaled.
            return new Vector3((float)m_data.drag_scale, (float)m_data.drag_scale, 1f);
        }

        public int GetGainExp()
        {
            return m_data.gain_exp;
        }

        public string GetImageUrl()
        {
            return m_data.image_url;
        }

        public string GetImageName()
        {
            return m_data.image_name;
        }

        /// <summary>
        /// 耐久度
        /// </summary>
        /// <returns></returns>
        public int GetDurability()
        {
            //耐久度は無限
            return -1;

        }

        public int GetAddOrder()
        {
            return m_data.add_order;
        }

        public int GetRepiarCost()
        {
            //釜修理は食材にはないので0を返す
            return 0;
        }

        /// <summary>
        /// Without an upgrade master, the price is 0 rather than an error; the gem, article,
        /// required-time and clear-level getters follow the same rule.
        /// </summary>
        public int GetPriceCoin()
        {
            if (m_upgradeMasterVO == null)
            {
                return 0;
            }
            else
            {
                return m_upgradeMasterVO.GetPriceCoin();
            }
        }

        public int GetPriceGem()
        {
            if (m_upgradeMasterVO == null)
            {
                return 0;
            }
            else
            {
                return m_upgradeMasterVO.GetPriceGem();
            }
        }

        public int GetArticleCode()
        {
            if (m_upgradeMasterVO == null)
            {
                return 0;
            }
            else
            {
                return m_upgradeMasterVO.GetArticleCode();
            }
        }

        public int GetReqTime()
        {
            if (m_upgradeMasterVO == null)
            {
                return 0;
            }
            else
            {
                return m_upgradeMasterVO.GetReqTime();
            }
        }

        /// <summary>
        /// For ingredients, the upgrade gain is the sale cost itself, so GetUpTip, GetParam and
        /// GetCost all report the same number.
        /// </summary>
        public int GetUpTip()
        {
            return GetCost();
        }

        public int GetUpCustomer()
        {
            //食材にはないので、無条件で0を返す
            return 0;
        }

        public int GetUpTime()
        {
            //食材にはないので、無条件で0を返す
            return 0;
        }

        /// <summary>
        /// Unlike the price getters, this has no null check, so SetUpgradeMaster must have been
        /// called.
        /// </summary>
        public int GetNoTimeUpgradeGem()
        {
            return m_upgradeMasterVO.GetNoTimeUpgradeGem();
        }

        public bool IsCookware()
        {
            return false;
        }

        public bool IsFoodstuff()
        {
            return true;
        }

        /// <summary>
        /// Ingredients always report category 1, and GetCategories wraps it as the one-item list
        /// [1].
        /// </summary>
        public int GetCategory()
        {
            return 1;
        }

        public List<int> GetCategories()
        {
            return new List<int> { GetCategory() };
        }

        /// <summary>
        /// The category argument is ignored; the cost is returned as text for any value.
        /// </summary>
        public string GetParam(int category)
        {
            return GetCost().ToString();
        }

        /// <summary>
        /// Returns a localization key, not display text, whatever the category.
        /// </summary>
        public string GetCategoryDescription(int category)
        {
            //食品UPグレードのグレード値はコストの加算値
            return ("KITCHENUPG_1_HAMBAITANKA");
        }

        /// <summary>
        /// This and the following upgrade getters read the upgrade master without a null check.
        /// </summary>
        public int GetTypeCode()
        {
            return m_upgradeMasterVO.GetTypeCode();
        }

        public int GetUpgradeType()
        {
            return m_upgradeMasterVO.GetUpgradeType();
        }

        public int GetUpgradeExp()
        {
            return m_upgradeMasterVO.GetGainExp();
        }
        public int GetUpgradeOrder()
        {
            return m_upgradeMasterVO.GetUpgradeOrder();
        }

        public int GetGrade()
        {
            return m_upgradeMasterVO.GetGrade();
        }

        /// <summary>
        /// Depends on m_shopMaster in the same way as GetShopName.
        /// </summary>
        public string GetShopType()
        {
            return m_shopMaster.GetShopType();
        }

        #endregion
    }
}
