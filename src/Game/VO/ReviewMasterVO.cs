/*
 * Wraps one review-prompt row: a gem amount, a trigger kind (shop clear level or play count), a
 * target shop, a threshold value, and whether the prompt may be shown again. The class also
 * exposes two static key strings, which it does not read itself.
 */
using System;

using UnityEngine;

using Core;


namespace Game.VO
{
    public class ReviewMasterVO
    {
        /// <summary>
        /// Values mirror flag_type. IsShopClearLevel and IsPlayCount test against them, so any
        /// other value makes both false.
        /// </summary>
        public enum EFlagType
        {
            SHOP_CLEAR_LEVEL = 1,
            PLAY_COUNT = 2,
        }

        [Serializable]
        public struct Data
        {
            public int code;
            public string description;
            public int gem;
            public int flag_type; // 1:店舗クリアレベル、2:ステージプレイ回数
            public int shop_code; // 対象となる店舗コード
            public int value; // 表示クリア店舗レベル、表示プレイ回数
            public int redisplay;
            public string note;
        }

        [Serializable]
        public struct Response
        {
            public Data[] review_masters;
        }

        private Data m_data;

		public ReviewMasterVO(Data data)
        {
            m_data = data;
        }

        /// <summary>
        /// Static readonly, so this key text is fixed once and shared by every instance.
        /// </summary>
        public static readonly string PLAY_COUNT_KEY = "REVIEW_MASTER_PLAY_COUNT_KEY";
        public static readonly string REVIEW_KEY = "REVIEW_MASTER_REVIEW_KEY";

        /// <summary>
        /// コード取得
        /// </summary>
        /// <returns>コード</returns>
        public int GetCode()
        {
            return m_data.code;
        }

        /// <summary>
        /// 概要取得
        /// </summary>
        /// <returns>概要</returns>
        public String GetDescription()
        {
            return m_data.description;
        }

        /// <summary>
        /// フラグ種別取得
        /// </summary>
        /// <returns>フラグ種別</returns>
        public int GetFlagType()
        {
            return m_data.flag_type;
        }

        /// <summary>
        /// 店舗コード取得
        /// </summary>
        /// <returns>店舗コード</returns>
        public int GetShopCode()
        {
            return m_data.shop_code;
        }

        /// <summary>
        /// 値取得
        /// </summary>
        /// <returns>値</returns>
        public int GetValue()
        {
            return m_data.value;
        }

        public int GetGem()
        {
            // Gem amount returned as stored, with no check on its type or range.
            return m_data.gem;
        }

        /// <summary>
        /// 再表示可否取得
        /// </summary>
        /// <returns>再表示可否</returns>
        public bool Redisplay()
        {
            // Only the value 1 allows redisplay; 0 or any other number reads as false.
            return m_data.redisplay == 1;
        }

        /// <summary>
        /// 店舗クリアレベルかどうか
        /// </summary>
        public bool IsShopClearLevel()
        {
            return GetFlagType() == (int)EFlagType.SHOP_CLEAR_LEVEL;
        }

        /// <summary>
        /// プレイ回数かどうか
        /// </summary>
        public bool IsPlayCount()
        {
            return GetFlagType() == (int)EFlagType.PLAY_COUNT;
        }
    }
}
