/*
 * Describes one interior item and the effects it grants. Its Data holds the tip, waiting-time,
 * customer-count and evaluation-time boosts. Price, required time, clear level and upgrade
 * ordering are delegated to an UpgradeMasterVO attached after construction. The category drives
 * the display: GetInteriorCategories splits the combined category, and for each part GetParam
 * formats the effect value while GetInteriorCategoryDescription returns a localization key. Every
 * getter that uses the upgrade master dereferences it without a null check, so SetUpgradeMaster
 * must come first.
 */
using System.Collections.Generic;
using UnityEngine;
using Core;

namespace Game.VO
{
    /// <summary>
    /// インテリアマスター
    /// </summary>
    public class InteriorMasterVO
    {
        #region Define
          public struct Data
        {
            public int code;            //!< インテリアコード
            public int shop_code;       //!< ショップコード
            public string name;         //!< インテリア名
            public string note;         //!< 備考
            public int position;        //!< 装飾位置
            public int level;           //!< インテリアレベル
            public int interior_category;//!< インテリアカテゴリ
            public int up_tip;          //!< アップ額
            /// <summary>
            /// Stored as a double and narrowed to float by GetUpTime; up_evaluation_time is handled
            /// the same way.
            /// </summary>
            public double up_time;      //!< アップ加算時間
            public int up_customer;     //!< アップ客数
            public double up_evaluation_time;//!< 評価アップ時間
        }

        public struct Response
        {
            public Data[] interior_masters;
        }
        
        /// <summary>
        /// Value 5 combines 1 and 4, but GetParam and GetInteriorCategoryDescription handle only 1
        /// to 4, so category 5 must be expanded first.
        /// </summary>
        public enum INTERIOR_CATEGORY
        {
            UP_TIP = 1,                         //!< 注文料理の合計金額アップ調理器具の効果
            UP_TIME = 2,                        //!< お客様の待ち時間アップの効果
            UP_CUSTOMER = 3,                    //!< ステージに来るお客様の人数を追加
            UP_EVALUATION_TIME = 4,             //!< 評価アップ時間(スマイルのお客様が増える)
            UP_TIP_AND_EVALUATION_TIME = 5,     //!< 注文料理の合計金額アップ調理器具、評価アップ時間
        }
        #endregion

        #region PrivateField
        private Data m_data;
        private UpgradeMasterVO m_upgradeMaster;
        #endregion

        #region Initialize
        /// <summary>
        /// Zeroed default data has interior_category 0, which GetInteriorCategories returns as [0]
        /// and both text methods answer with string.Empty.
        /// </summary>
        public InteriorMasterVO(Data data = new Data())
        {
            m_data = data;
        }

        /// <summary>
        /// Accepts any value, including null; the getters that delegate to it then throw
        /// NullReferenceException on use.
        /// </summary>
        public void SetUpgradeMaster(UpgradeMasterVO value)
        {
            m_upgradeMaster = value;

        }

        public UpgradeMasterVO GetUpgradeMaster()
        {
            return m_upgradeMaster;
        }
        #endregion

        #region Override

        public int GetShopCode()
        {
            return m_data.shop_code;
        }

        public int GetCode()
        {
            return m_data.code;
        }

        public int GetPosition()
        {
            return m_data.position;
        }

        public int GetLevel()
        {
            return m_data.level;
        }

        public string GetName()
        {
            return m_data.name;
        }

        /// <summary>
        /// Delegates to the upgrade master and throws NullReferenceException if none was set.
        /// </summary>
        public int GetPriceCoin()
        {
            return m_upgradeMaster.GetPriceCoin();
        }

        public int GetPriceGem()
        {
            return m_upgradeMaster.GetPriceGem();
        }

        public int GetUpCustomer()
        {
            return m_data.up_customer;
        }

        public float GetUpTime()
        {
            return (float)m_data.up_time;
        }

        public int GetUpTip()
        {
            return m_data.up_tip;
        }

        /// <summary>
        /// An up_evaluation_time of 2.5 gives 2.5f; the double is narrowed to float.
        /// </summary>
        public float GetUpEvalutionTime()
        {
            return (float)m_data.up_evaluation_time;
        }

        public int GetReqTime()
        {
            return m_upgradeMaster.GetReqTime();
        }

        public int GetRequireClearLevel()
        {
            return m_upgradeMaster.GetRequireClearLevel();
        }

        public int GetArticleCode()
        {
            return m_upgradeMaster.GetArticleCode();
        }

        public int GetNoTimeUpgradeGem()
        {
            return m_upgradeMaster.GetNoTimeUpgradeGem();
        }

        /// <summary>
        /// インテリアカテゴリを取得
        /// </summary>
        /// <returns></returns>
        public int GetInteriorCategory()
        {
            return m_data.interior_category;
        }

        /// <summary>
        /// Category 5 expands to [1, 4] so the tip effect is listed separately. Any other value,
        /// even an unknown one, is returned as a single item.
        /// </summary>
        public List<int> GetInteriorCategories()
        {
            List<int> interiorCategoriyList = new List<int>();

            int orginalCategory = GetInteriorCategory();
            if (orginalCategory == (int)INTERIOR_CATEGORY.UP_TIP_AND_EVALUATION_TIME)
            {
                interiorCategoriyList.Add((int)INTERIOR_CATEGORY.UP_TIP);
                interiorCategoriyList.Add((int)INTERIOR_CATEGORY.UP_EVALUATION_TIME);
                return interiorCategoriyList;
            }
            else
            {
                interiorCategoriyList.Add(orginalCategory);
                return interiorCategoriyList;
            }

        }

        /// <summary>
        /// インテリア説明に入っている引数を取得
        /// </summary>
        /// <param name="category"></param>
        /// <returns></returns>
        public string GetParam(int category)
        {
            // UP_CUSTOMER puts the customer count into the EVENT_661_0HITO template, so an
            // up_customer of 2 fills its placeholder with 2.
            if (category == (int)INTERIOR_CATEGORY.UP_CUSTOMER)
            {
                return string.Format(Utils.GetLocalizationString("EVENT_661_0HITO"), GetUpCustomer());
            }
            else if (category == (int)INTERIOR_CATEGORY.UP_EVALUATION_TIME)
            {
                // Writes the resolved template to the Unity console each time this branch runs.
                Debug.Log("EVENT_660_0BYO => " + Utils.GetLocalizationString("EVENT_660_0BYO"));
                return string.Format(Utils.GetLocalizationString("EVENT_660_0BYO"), GetUpEvalutionTime());
            }
            else if (category == (int)INTERIOR_CATEGORY.UP_TIME)
            {
                // UP_TIME reuses the EVENT_660_0BYO template from the evaluation-time branch,
                // filled with up_time instead.
                return string.Format(Utils.GetLocalizationString("EVENT_660_0BYO"), GetUpTime());
            }
            else if (category == (int)INTERIOR_CATEGORY.UP_TIP)
            {
                // The tip effect is returned as the bare number, with no template.
                return GetUpTip().ToString();
            }
            else
            {
                // Category 5 and unknown values give an empty string.
                return string.Empty;
            }
        }


        /// <summary>
        /// インテリア説明の取得
        /// </summary>
        /// <param name="category"></param>
        /// <returns></returns>
        public string GetInteriorCategoryDescription(int category)
        {
            // Returns keys rather than text, for callers to resolve through localization; category
            // 5 and unknown values fall through to string.Empty.
            if (category == (int)INTERIOR_CATEGORY.UP_CUSTOMER)
            {
                //イベント案内人数追加
                return "KITCHENUPG_9_OKYAKUNOZOKASU";
            }
            else if (category == (int)INTERIOR_CATEGORY.UP_EVALUATION_TIME)
            {
                //評価短縮
                return "KITCHENUPG_11_CHIPPUNOJIKANAPPU";
            }
            else if (category == (int)INTERIOR_CATEGORY.UP_TIME)
            {
                //調理時間短縮
                return "KITCHENUPG_12_OKYAKUNOMACHIJIKAN";
            }
            else if (category == (int)INTERIOR_CATEGORY.UP_TIP)
            {
                //チップアップ
                return "KITCHENUPG_14_CHIPPUNOKINGAKUAPPU";
            }

            return string.Empty;
        }

        /// <summary>
        /// This and the remaining getters read the upgrade master and require it to be set.
        /// </summary>
        public int GetTypeCode()
        {
            return m_upgradeMaster.GetTypeCode();
        }

        public int GetUpgradeType()
        {
            return m_upgradeMaster.GetUpgradeType();
        }


        public int GetUpgradeExp()
        {
            return m_upgradeMaster.GetGainExp();
        }

        public int GetUpgradeOrder()
        {
            return m_upgradeMaster.GetUpgradeOrder();
        }

        public int GetGrade()
        {
            return m_upgradeMaster.GetGrade();
        }
        #endregion
    }
}
