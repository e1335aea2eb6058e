/*
 * Wraps one shop-level row: the time limit, customer count, clear coin and three sales thresholds
 * for stars. The IsOverEarnings checks compare a sales value with each threshold, and
 * CalculateStarNum combines them into a star count. The members override IShopLevelMasterVO, so
 * code holding that base type reaches these values.
 */
using System;

using UnityEngine;

using Core;


namespace Game.VO
{
    public class ShopLevelMasterVO : IShopLevelMasterVO
    {
        [Serializable]
        public struct Data
        {
            public int code;
            public int shop_code; // 店舗コード
            public int level; // 店舗レベル（1スタート） ステージ3はクリアレベル
            public int customer_count;//9行目に登場可能な客数
            public int time_limit; // ステージの時間制限　秒
            public int earnings_star1; // 星1に必要な売上
            public int earnings_star2; // 星2に必要な売上
            public int earnings_star3; // 星3に必要な売上
            public int eval_excellent_ratio; // スコアレア判定確率　excellent
            public int eval_great_ratio; // スコアレア判定確率　great
            public int eval_good_ratio; // スコアレア評価確率　good
            public int profits; // 利益
            public int profits_cycle; // profitsのサイクル（何日ごとにもらえるか）
            public int clear_coin; // ステージクリアでもらえるコイン
        }

        [Serializable]
        public struct Response
        {
            public Data[] shop_level_masters;
        }

        private Data m_data;

		/// <summary>
		/// Called with no argument, every field is 0, so every IsOverEarnings check passes and
		/// GetClearCoin returns 1.
		/// </summary>
		public ShopLevelMasterVO(Data data = default(Data))
        {
            m_data = data;
        }

        //
        // コード
        //
        override public int GetCode()
        {
            return m_data.code;
        }

        //
        // 店舗コード
        //
        override public int GetShopCode()
        {
            return m_data.shop_code;
        }

        //
        // 店舗レベル
        //
        override public int GetLevel()
        {
            return m_data.level;
        }

        //
        // クリア時のコイン 0だったら1を返す
        //     
        override public int GetClearCoin()
        {
            // A stored 0 is reported as 1, so a row left at zero never pays zero coins for a
            // clear.
            if ( m_data.clear_coin == 0 ) return 1;
            return m_data.clear_coin;
        }

        //
        // 星1に必要な売上
        //
        override public int GetEarningsStar1()
        {
            return m_data.earnings_star1;
        }

        //
        // 星2に必要な売上
        //
        override public int GetEarningsStar2()
        {
            return m_data.earnings_star2;
        }

        //
        // 星3に必要な売上
        //
        override public int GetEarningsStar3()
        {
            return m_data.earnings_star3;
        }

        //
        // ステージの時間制限　秒
        //
        override public int GetTimeLimit()
        {
            return m_data.time_limit;
        }

        //
        // 9行目に登場可能な客数
        //
        override public int GetCustomerCount()
        {
            return m_data.customer_count;
        }

        //
        // 星１を超えたか
        //
        override public bool IsOverEarningsStar1(int value)
        {
            // Thresholds are inclusive: sales exactly equal to earnings_star1 already count.
            return (value >= GetEarningsStar1());
        }

        //
        // 星２を超えたか
        //
        override public bool IsOverEarningsStar2(int value)
        {
            return (value >= GetEarningsStar2());
        }

        //
        // 星３の値を超えたか
        //
        override public bool IsOverEarningsStar3(int value)
        {
            return (value >= GetEarningsStar3());
        }

        override public int CalculateStarNum(int value)
        {
            // Checks from the highest star down and returns the first one met. With thresholds
            // 100, 200 and 300, sales of 250 give 2, 300 give 3 and 99 give 0. Because star 3 is
            // tested first, a value meeting it returns 3 even if the lower thresholds are set
            // higher.
            if (IsOverEarningsStar3(value)) return 3;
            if (IsOverEarningsStar2(value)) return 2;
            if (IsOverEarningsStar1(value)) return 1;
            return 0;
        }
    }
}
