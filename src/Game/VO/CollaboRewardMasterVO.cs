/*
 * Holds one collabo reward row: the collabo and use type it belongs to, its level and position,
 * and what it grants. The constructor copies the Data. Getters turn use_type and reward_type into
 * enums, and the IsRewardType* checks compare the result against RewardType.
 */
using UnityEngine;

namespace Game.VO
{
  //--------------------------------------------------
  // コラボ招き猫のマスタ情報VO
  //--------------------------------------------------
  public class CollaboRewardMasterVO
  {
    //--------------------------------------------------
    // 列挙型定義
    //--------------------------------------------------
    public enum UseType
    {
      /// <summary>
      /// Starts at 1. GetUseType maps 1 to Stage and any other value to Stamp.
      /// </summary>
      Stage               = 1, // 店舗
      Stamp,                   // スタンプ
    }

    public enum RewardType
    {
      /// <summary>
      /// Starts at 0, so an all-default row reads as a lottery ticket reward.
      /// </summary>
      LotteryTicket       = 0, // ガシャ
      Coin                = 1, // コイン
      FreeGem             = 2, // 無償ジェム
    }

    //--------------------------------------------------
    // 構造体定義
    //--------------------------------------------------
    // 単体レスポンス
    public struct Data
    {
      public int    code;            // コード
      public int    collabo_code;    // コラボコード
      public int    use_type;        // 利用種別
      public int    level;           // レベル
      public int    reward_index;    // 報酬順番
      public int    reward_type;     // 報酬種別
      public int    reward_code;     // 報酬マスターコード
      public int    reward_quantity; // 数量
      public string image_url;       // 画像URL
    }

    // リスト
    public struct Response
    {
      public CollaboRewardMasterVO.Data[] collabo_reward_masters;
    }

    //--------------------------------------------------
    // メンバ変数
    //--------------------------------------------------
    private CollaboRewardMasterVO.Data m_data; // マスタデータ

    //--------------------------------------------------
    // コンストラクタ
    //--------------------------------------------------
    public CollaboRewardMasterVO(CollaboRewardMasterVO.Data data = default(CollaboRewardMasterVO.Data))
    {
      // With the default argument every field is zero or null, so GetUseType reports Stamp and
      // GetRewardType reports LotteryTicket.
      m_data = data;
    }

    //--------------------------------------------------
    // 以下getter
    //--------------------------------------------------
    // コード
    public int GetCode()
    {
      return m_data.code;
    }
    
    // コラボコード
    public int GetCollaboCode()
    {
      return m_data.collabo_code;
    }

    // 利用種別
    public CollaboRewardMasterVO.UseType GetUseType()
    {
      return (m_data.use_type == (int)CollaboRewardMasterVO.UseType.Stage)? CollaboRewardMasterVO.UseType.Stage: CollaboRewardMasterVO.UseType.Stamp;
    }

    // レベル
    public int GetLevel()
    {
      return m_data.level;
    }

    // 報酬順番
    public int GetRewardIndex()
    {
      return m_data.reward_index;
    }

    // 報酬種別
    public CollaboRewardMasterVO.RewardType GetRewardType()
    {
      // Casts without a range check. A reward_type outside 0 to 2, for example 5, gives an unnamed
      // enum value, and all three IsRewardType checks then return false.
      return (CollaboRewardMasterVO.RewardType)m_data.reward_type;
    }

    public bool IsRewardTypeLotteryTicket()
    {
      return GetRewardType() == CollaboRewardMasterVO.RewardType.LotteryTicket;
    }

    public bool IsRewardTypeCoin()
    {
      return GetRewardType() == CollaboRewardMasterVO.RewardType.Coin;
    }

    public bool IsRewardTypeGem()
    {
      return GetRewardType() == CollaboRewardMasterVO.RewardType.FreeGem;
    }

    // 報酬マスターコード
    public int GetRewardCode()
    {
      return m_data.reward_code;
    }

    // 数量
    public int GetRewardQuantity()
    {
      return m_data.reward_quantity;
    }

    // 画像URL
    public string GetImageUrl()
    {
      return m_data.image_url;
    }
  }
}
