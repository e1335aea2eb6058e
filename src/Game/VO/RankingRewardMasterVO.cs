/*
 * Wraps one reward row of a ranking, typed by reward_type. The type-specific getters return the
 * quantity, or the medal code, only when the row is of that type and 0 otherwise. A caller can
 * therefore sum GetCoin or GetFreeGem over a reward list without checking types. A MedalMasterVO
 * can be attached only to a medal row whose reward_code equals the medal's code.
 */
using System;

using UnityEngine;

using Core;

namespace Game.VO
{
    public class RankingRewardMasterVO
    {
        /// <summary>
        /// Values mirror reward_type. Types 3 and 4 have no member, so rows with those values
        /// answer false to every Is* check and 0 to every amount getter.
        /// </summary>
        public enum ERewardType
        {
            COIN = 1,

            FREE_GEM = 2,

            BONUS_ITEM = 5,

            MEDAL = 6,
        }

        [Serializable]
        public struct Data
        {
            public int code;
            public int reward_index; //連番1～5
            public int reward_type;  //1:コイン、2:無料ジェム、5:特殊おまけアイテム、6:メダル
            public int reward_code; //メダルの場合はメダルコード、
            public int reward_quantity; //報酬数量
        }

        [Serializable]
        public struct Response
        {
            public Data[] ranking_reward_masters;
        }

        private Data m_data;

        public RankingRewardMasterVO(Data data)
        {
            m_data = data;
        }

        /// <summary>
        /// Stays null for non-medal rows, since SetMedalMaster refuses them.
        /// </summary>
        MedalMasterVO m_medalMaster;

        public void SetMedalMaster(MedalMasterVO value)
        {
            // メダルマスター以外やるな
            if (IsMedal() == false) return;
            // The type is checked before the argument, so a non-medal row ignores even a valid
            // medal. A medal whose code differs from reward_code is ignored as well, and the
            // earlier value is kept.
            if (value == null) return;

            if (value.GetCode() != GetRewardCode()) return;
            m_medalMaster = value;
        }

        public MedalMasterVO GetMedalMaster()
        {
            return m_medalMaster;
        }

        /// <summary>
        /// コード取得
        /// </summary>
        /// <returns>コード</returns>
        public int GetCode()
        {
            return m_data.code;
        }

        /// <summary>
        /// 順位を取得
        /// </summary>
        /// <returns>順位</returns>
        public int GetRewardIndex()
        {
            return m_data.reward_index;
        }

        /// <summary>
        /// リワードタイプを取得
        /// </summary>
        /// <returns>リワードタイプ</returns>
        public int GetRewardType()
        {
            return m_data.reward_type;
        }

        /// <summary>
        /// リワードコードを取得
        /// </summary>
        /// <returns>リワードコード</returns>
        public int GetRewardCode()
        {
            return m_data.reward_code;
        }
        
        public int GetRewardQuantity()
        {
            return m_data.reward_quantity;
        }

        /// <summary>
        /// コインかどうか
        /// </summary>
        public bool IsCoin()
        {
            return GetRewardType() == (int)ERewardType.COIN;
        }

        /// <summary>
        /// フリー(無料)ジェムかどうか
        /// </summary>
        public bool IsFreeGem()
        {
            return GetRewardType() == (int)ERewardType.FREE_GEM;
        }

        /// <summary>
        /// ボーナスアイテム(被店舗イベントのアイテム)かどうか
        /// </summary>
        public bool IsBonusItem()
        {
            return GetRewardType() == (int)ERewardType.BONUS_ITEM;
        }
        
        /// <summary>
        /// メダルかどうか
        /// </summary>
        public bool IsMedal()
        {
            return GetRewardType() == (int)ERewardType.MEDAL;
        }

        /// <summary>
        /// コイン数取得
        /// </summary>
        /// <returns>コイン数</returns>
        public int GetCoin()
        {
            // For example, type 1 with quantity 500 gives 500 here, while GetFreeGem and
            // GetBonusItem on the same row give 0.
            if (IsCoin()) return GetRewardQuantity();

            return 0;
        }

        /// <summary>
        /// フリージェム数取得
        /// </summary>
        /// <returns>フリージェム数</returns>
        public int GetFreeGem()
        {
            if (IsFreeGem()) return GetRewardQuantity();

            return 0;
        }

        /// <summary>
        /// ボーナスアイテム数取得
        /// </summary>
        /// <returns>ボーナスアイテム数</returns>
        public int GetBonusItem()
        {
            if (IsBonusItem()) return GetRewardQuantity();

            return 0;
        }

        /// <summary>
        /// メダルコード取得
        /// </summary>
        /// <returns>メダルコード</returns>
        public int GetMedalCode()
        {
            // Medal rows return reward_code, not the quantity. reward_quantity stays readable only
            // through GetRewardQuantity.
            if (IsMedal()) {
                return GetRewardCode();
            }
            
            return 0;
        }
    }
}
