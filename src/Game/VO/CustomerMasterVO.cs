/*
 * Holds one regular customer record and serves it through the ICustomerMasterVO overrides:
 * appearance timing, display side, the wait, normal, anger and recover timers, and the three tip
 * amounts. Order codes are parsed from a comma-separated string. The concrete orders are added
 * later through SetOrder and kept in an internal list. Face prefab names and voices come from a
 * PersonMasterVO attached with SetPersonMaster; until then those getters fall back to an empty
 * list or SoundManager.Se.None.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Core;

namespace Game.VO
{
    /// <summary>
    /// お客様マスター
    /// </summary>
    public class CustomerMasterVO : ICustomerMasterVO
    {
        #region Define

        public struct Response
        {
            public Data[] customer_masters;
        }

        public struct Data
        {
            public int code;                                        //!< お客様コード
            public int shop_level_code;                             //!< ショップレベルコード
            public int person_code;                                 //!< 人物コード
            public int appear_order;                                //!< 出現順
            public int appear_time;                                 //!< 登場時間
            public ICustomerMasterVO.CustomerPosition position;     //!< 表示位置
            public int wait_time;                                   //!< 待機時間
            public int normal_time;                                 //!< 普通時間
            public int anger_time;                                  //!< 怒時間
            public int perfect_tip;                                 //!< パーフェクト時のチップ
            public int max_tip;                                     //!< スマイル（3つ星）時のチップ
            public int normal_tip;                                  //!< 普通（2つ星）時のチップ
            public string recipe_codes;                             //!< レシピコード配列
            public int recover_time;                                //!< 復活時間
            public int shop_code;                                   //!< ショップコード
        }
        #endregion

        #region PrivateField
        private Data m_data;
        private PersonMasterVO m_personMaster;
        /// <summary>
        /// Starts empty and only grows, because nothing in this class clears it; each SetOrder call
        /// adds one more entry for the life of the object.
        /// </summary>
        private List<CommodityVO> m_orders = new List<CommodityVO>();
        #endregion

        #region Initialize
        /// <summary>
        /// The default argument gives all-zero fields and a null recipe_codes, so GetOrderCodes
        /// throws until real data is supplied; position 0 matches neither LEFT nor RIGHT.
        /// </summary>
        public CustomerMasterVO(Data data = new Data())
        {
            m_data = data;
        }
        #endregion

        #region ICustomerMasterVO Override
        public override void SetPersonMaster(PersonMasterVO master)
        {
            m_personMaster = master;
        }


        public override int GetShopLevelCode()
        {
            return m_data.shop_level_code;
        }

        /// <summary>
        /// The int appear_time is widened to float to fit the base signature; no unit conversion is
        /// applied.
        /// </summary>
        public override float GetAppearTime()
        {
            return m_data.appear_time;
        }

        public override int GetPersonCode()
        {
            return m_data.person_code;
        }

        /// <summary>
        /// RIGHT (2) and an unset position (0) both return false.
        /// </summary>
        public override bool GeneratePositionIsLeft()
        {
            return (m_data.position == ICustomerMasterVO.CustomerPosition.LEFT);
        }

        /// <summary>
        /// Splits recipe_codes on commas, drops empty pieces and parses the rest with int.Parse.
        /// For example, "3,5,,7," yields [3, 5, 7], an empty string yields an empty list, and a
        /// piece that is not an integer throws FormatException. Each call builds a new list.
        /// </summary>
        public override List<int> GetOrderCodes()
        {
            List<int> orderCodes = new List<int>();
            var ordres = m_data.recipe_codes.Split(',');
            foreach (var order in ordres)
            {
                if (order.Length <= 0)
                {
                    continue;
                }
                orderCodes.Add(int.Parse(order));
            }

            return orderCodes;
        }

        public override void SetOrder(CommodityVO order)
        {
            m_orders.Add(order);
        }

        /// <summary>
        /// Returns the internal list itself rather than a copy, so changes a caller makes to it
        /// show up in later calls.
        /// </summary>
        public override List<CommodityVO> GetOrders()
        {
            return m_orders;
        }

        public override int GetPerfectTip()
        {
            return m_data.perfect_tip;
        }

        public override int GetSmileTip()
        {
            // The smile (three-star) tip comes from the max_tip field.
            return m_data.max_tip;
        }

        public override int GetNormalTip()
        {
            return m_data.normal_tip;
        }

        public override int GetWaitTime()
        {
            return m_data.wait_time;
        }

        public override int GetNormalTime()
        {
            return m_data.normal_time;
        }

        /// <summary>
        /// anger_time is stored as an int and widened to float here.
        /// </summary>
        public override float GetAngerTime()
        {
            return m_data.anger_time;
        }

        public override int GetRecoverTime()
        {
            return m_data.recover_time;
        }


        /// <summary>
        /// Returns the person master's list when one is attached and a new empty list otherwise, so
        /// callers can iterate without a null check.
        /// </summary>
        public override List<string> GetSmilePrefabPartNames()
        {
            if (m_personMaster == null)
            {
                return new List<string>();
            }
            return m_personMaster.GetSmilePrefabNames();
        }

        public override List<string> GetNormalPrefabPartNames()
        {
            if (m_personMaster == null)
            {
                return new List<string>();
            }
            return m_personMaster.GetNormalPrefabNames();
        }

        public override List<string> GetAngreePrefabPartNames()
        {
            if (m_personMaster == null)
            {
                return new List<string>();
            }
            return m_personMaster.GetAngreePrefabNames();
        }

        /// <summary>
        /// With no person master attached, Se.None is returned, so no voice is picked.
        /// </summary>
        public override SoundManager.Se GetVoice(PersonMasterVO.Voice voice)
        {
            if (m_personMaster == null)
            {
                return SoundManager.Se.None;
            }
            return m_personMaster.GetVoice(voice);
        }

        #endregion
    }
}
