/*
 * Wraps one shop-level reward row: the shop and level it belongs to, the goal and cleared texts,
 * and a free-gem reward, each returned as stored. Unlike the other masters, it is declared outside
 * any namespace.
 */
using System;

using UnityEngine;

using Core;


public class ShopLevelRewardMasterVO
{
    [Serializable]
    public struct Data
    {
        public int code;
        public int shop_code; // 店舗コード
        public int level; // 店舗レベル（1スタート） ステージ3はクリアレベル
        public string target_description; // 達成目標説明文
        public string cleared_description; // 達成時の報酬説明文
        public int reward_free_gem; // 達成時の無料ジェム報酬
    }

    [Serializable]
    public struct Response
    {
        public Data[] shop_level_reward_masters;
    }

    private Data m_data;

    /// <summary>
    /// Called with no argument, every number is 0 and both texts are null.
    /// </summary>
    public ShopLevelRewardMasterVO(Data data = default(Data))
    {
        m_data = data;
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
    /// 店舗コード取得
    /// </summary>
    /// <returns>店舗コード</returns>
    public int GetShopCode()
    {
        return m_data.shop_code;
    }

    /// <summary>
    /// 店舗レベル取得
    /// </summary>
    /// <returns>店舗レベル</returns>
    public int GetLevel()
    {
        return m_data.level;
    }

    /// <summary>
    /// 達成目標文取得
    /// </summary>
    /// <returns>達成目標文</returns>
    public string GetTargetDescription()
    {
        return m_data.target_description;
    }

    /// <summary>
    /// 達成時報酬説明文取得
    /// </summary>
    /// <returns>達成時報酬文章</returns>
    public string GetClearedDescription()
    {
        return m_data.cleared_description;
    }

    /// <summary>
    /// 達成時の無料ジェム報酬取得
    /// </summary>
    /// <returns>達成時の無料ジェム報酬</returns>
    public int GetRewardFreeGem()
    {
        // Returned as stored; no replacement is made for 0, unlike ShopLevelMasterVO.GetClearCoin.
        return m_data.reward_free_gem;
    }
}
