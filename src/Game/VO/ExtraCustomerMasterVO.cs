/*
 * Holds one event-stage customer record behind the same ICustomerMasterVO interface as the regular
 * customer, so callers can use either type. It takes the shop level from shop_extra_level_code,
 * exposes a group type, and has no tip fields. Both the smile and normal tips are fixed at 0, and
 * the perfect tip keeps the base value of 0. Order parsing, the order list, and the delegation of
 * face prefabs and voices to the person master work as in CustomerMasterVO.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Core;

namespace Game.VO
{
    /// <summary>
    /// イベントお客様マスター
    /// </summary>
    public class ExtraCustomerMasterVO : ICustomerMasterVO
    {
        #region Define

        public struct Response
        {
            public Data[] extra_customer_masters;
        }

        public struct Data
        {
            public int code;                                        //!< お客様コード
            public int shop_code;                                   //!< ショップコード
            public int shop_extra_level_code;                       //!< イベントショップレベルコード
            public int person_code;                                 //!< 人物コード
            public int group_type;                                  //!< グループ種別
            public int appear_order;                                //!< 出現順
            public int appear_time;                                 //!< 登場時間
            public ICustomerMasterVO.CustomerPosition position;     //!< 表示位置
            public int wait_time;                                   //!< 待機時間
            public int normal_time;                                 //!< 通常時間
            public int anger_time;                                  //!< 怒時間
            public int recover_time;                                //!< 復活時間
            public string recipe_codes;                             //!< レシピコード配列
        }
        #endregion

        #region PrivateField
        private Data m_data;
        private PersonMasterVO m_personMaster;
        private List<CommodityVO> m_orders = new List<CommodityVO>();
        #endregion

        #region Initialize
        /// <summary>
        /// With the default argument, recipe_codes is null, so GetOrderCodes throws until real data
        /// is given.
        /// </summary>
        public ExtraCustomerMasterVO(Data data = new Data())
        {
            m_data = data;
        }
        #endregion

        #region ICustomerMasterVO Override
        public override void SetPersonMaster(PersonMasterVO master)
        {
            m_personMaster = master;
        }

        /// <summary>
        /// The method keeps the base name, but its value comes from the event level code field.
        /// </summary>
        public override int GetShopLevelCode()
        {
            return m_data.shop_extra_level_code;
        }

        public override float GetAppearTime()
        {
            return m_data.appear_time;
        }

        public override int GetPersonCode()
        {
            return m_data.person_code;
        }

        public override bool GeneratePositionIsLeft()
        {
            return (m_data.position == ICustomerMasterVO.CustomerPosition.LEFT);
        }

        public override List<int> GetOrderCodes()
        {
            List<int> orderCodes = new List<int>();
            // Empty pieces from doubled or trailing commas are skipped, so "2,,4" gives [2, 4]; a
            // non-numeric piece throws FormatException.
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
        /// Returns the internal list that SetOrder appends to, not a copy.
        /// </summary>
        public override List<CommodityVO> GetOrders()
        {
            return m_orders;
        }

        /// <summary>
        /// Event customers have no tip columns, so both tip getters return a fixed 0 instead of
        /// reading data.
        /// </summary>
        public override int GetSmileTip()
        {
            return 0;
        }

        public override int GetNormalTip()
        {
            return 0;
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
        /// anger_time is an int widened to float.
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
        /// An empty list, not null, is returned until SetPersonMaster attaches a person; the normal
        /// and anger variants behave the same way.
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
        /// CustomerMasterVO does not override this, so regular customers report the base value 0.
        /// </summary>
        public override int GetGroupType()
        {
            return m_data.group_type;
        }

        /// <summary>
        /// Returns SoundManager.Se.None when no person master has been set.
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
