/*
 * Wraps one extra-level row for a shop and exposes its code, shop code and level through
 * IShopLevelMasterVO overrides. The rare-evaluation ratios and the per-combo and per-perfect
 * scores are stored in the row but have no getter in this class.
 */
using System;

using UnityEngine;

using Core;


namespace Game.VO
{
    /// <summary>
    /// The use of override means IShopLevelMasterVO is a base class with virtual or abstract
    /// members, not a C# interface.
    /// </summary>
    public class ShopExtraLevelMasterVO : IShopLevelMasterVO
    {
        [Serializable]
        public struct Data
        {
            public int code;
            public int shop_code; //店舗コード
            public int level; //ターゲットレベル
            public int eval_excellent_ratio; //スコアレア判定確率　excellent
            public int eval_great_ratio; //スコアレア判定確率　great
            public int eval_good_ratio; //スコアレア判定確率　good
            public int combo_for_score; //1コンボあたりのスコア
            public int perfect_for_score; //1perfectあたりのスコア
        }

        [Serializable]
        public struct Response
        {
            public Data[] shop_extra_level_masters;
        }

        private Data m_data;

        public ShopExtraLevelMasterVO(Data data)
        {
            m_data = data;
        }

        public override int GetCode()
        {
            return m_data.code;
        }

        //
        // 店舗コード
        //
        public override int GetShopCode()
        {
            return m_data.shop_code;

        }

        //
        // ターゲットレベル
        //
        public override int GetLevel()
        {
            return m_data.level;

        }
    }
}
