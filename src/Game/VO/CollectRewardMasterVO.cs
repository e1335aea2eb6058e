/*
 * Holds one reward step of an event collection: the collect item and how many of it are needed,
 * the grade, and the reward type, code and quantity. Two setters attach related masters after
 * construction, each only when codes match: the ranking event by event_code, and a medal by
 * reward_code, the medal only for medal rewards. The medal name, asset bundle name and prefab path
 * are read through the attached medal and come back empty while none is set.
 */
using UnityEngine;

namespace Game.VO
{
  //--------------------------------------------------
  // ミッションコレクション報酬のマスター情報VO
  //--------------------------------------------------
  public class CollectRewardMasterVO
  {
    //--------------------------------------------------
    // 構造体定義
    //--------------------------------------------------
    // 単体レスポンス
    public struct Data
    {
      public int    code;                // コード
      public int    event_code;          // イベントコード
      public int    collect_item_code;   // コレクションアイテムコード
      public int    collect_item_count;  // 必要アイテム数
      public int    grade;               // 達成度(1:シルバー, 2:ゴールド, 3:プラチナ)
      public string grade_name;          // 達成度名
      public int    reward_index;        // コレクション毎の並び順
      public int    reward_type;         // 報酬種別(1:コイン 2:無償ジェム 5:ボーナスアイテム 6:メダル)
      public int    reward_code;         // 報酬マスターコード
      public int    reward_quantity;     // 数量
    }

    // 報酬種別
    public enum REWARD_TYPE
    {
      /// <summary>
      /// Values 3 and 4 have no member here. IsCoin, IsFreeGem and IsMedal test COIN, FREE_GEM and
      /// MEDAL; none tests BONUS_ITEM.
      /// </summary>
      COIN = 1,
      FREE_GEM = 2,
      BONUS_ITEM = 5,
      MEDAL = 6
    }

    // リスト
    public struct Response
    {
      public CollectRewardMasterVO.Data[] collect_reward_masters;
    }

    //--------------------------------------------------
    // メンバ変数
    //--------------------------------------------------
    private CollectRewardMasterVO.Data m_data;        // マスタデータ
    private RankingEventMasterVO       m_eventMaster; // ランキングイベントVO
    /// <summary>
    /// Only set for rewards of type MEDAL, so it stays null for coin, gem and bonus item rewards.
    /// </summary>
    private MedalMasterVO              m_medalMaster; // メダルマスタ情報

    //--------------------------------------------------
    // コンストラクタ
    //--------------------------------------------------
    public CollectRewardMasterVO(CollectRewardMasterVO.Data data)
    {
      m_data = data;
    }

    //--------------------------------------------------
    // Setter
    //--------------------------------------------------
    public void SetEventMaster(RankingEventMasterVO value)
    {
      if (value == null)
      {
        return;
      }
      if (value.GetCode() != GetEventCode())
      {
        return;
      }
      m_eventMaster = value;
    }
    public RankingEventMasterVO GetEventMaster()
    {
      return m_eventMaster;
    }
    public void SetMedalMaster(MedalMasterVO value)
    {
      if (value == null)
      {
        return;
      }
      // The reward type is checked before the code, so a coin reward whose reward_code equals the
      // medal's code still rejects the medal. With reward_type 6 and reward_code 8, only a medal
      // with code 8 is stored.
      if (!IsMedal())
      {
        return;
      }
      if (value.GetCode() != GetRewardCode())
      {
        return;
      }
      m_medalMaster = value;
    }
    /// <summary>
    /// Protected, so outside callers reach the medal only through the name, asset bundle and prefab
    /// getters.
    /// </summary>
    protected MedalMasterVO GetMedalMaster()
    {
      return m_medalMaster;
    }
    public string GetMedalAssetBundleName()
    {
      MedalMasterVO masterVo = GetMedalMaster();
      // Returns an empty string rather than null when no medal is attached, which is the case for
      // every non-medal reward; GetMedalPrefabPath below does the same.
      if (masterVo == null)
      {
        return string.Empty;
      }
      return masterVo.GetAssetBundleName();
    }
    public string GetMedalPrefabPath()
    {
      MedalMasterVO masterVo = GetMedalMaster();
      if (masterVo == null)
      {
        return string.Empty;
      }
      return masterVo.GetPrefabPath();
    }

    //--------------------------------------------------
    // 以下getter
    //--------------------------------------------------
    // コード
    public int GetCode()
    {
      return m_data.code;
    }
    
    // イベントコード
    public int GetEventCode()
    {
      return m_data.event_code;
    }

    // コレクションアイテムコード
    public int GetCollectItemCode()
    {
      return m_data.collect_item_code;
    }

    // 必要アイテム数
    public int GetCollectItemCount()
    {
      return m_data.collect_item_count;
    }

    // コレクション毎の並び順
    public int GetRewardIndex()
    {
      return m_data.reward_index;
    }

    // 報酬種別
    public int GetRewardType()
    {
      return m_data.reward_type;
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

    public bool IsCoin()
    {
      return IsCoin(GetRewardType());
    }
    /// <summary>
    /// The int overloads test any reward type value, not only this row's; the parameterless
    /// versions pass in GetRewardType().
    /// </summary>
    public bool IsCoin(int rewardType)
    {
      return rewardType == (int)CollectRewardMasterVO.REWARD_TYPE.COIN;
    }

    public bool IsFreeGem()
    {
      return IsFreeGem(GetRewardType());
    }
    public bool IsFreeGem(int rewardType)
    {
      return rewardType == (int)CollectRewardMasterVO.REWARD_TYPE.FREE_GEM;
    }

    public bool IsMedal()
    {
      return IsMedal(GetRewardType());
    }
    public bool IsMedal(int rewardType)
    {
      return rewardType == (int)CollectRewardMasterVO.REWARD_TYPE.MEDAL;
    }
    public string GetName()
    {
      // The name comes only from the medal, so for non-medal rewards this is empty.
      if (m_medalMaster == null)
      {
        return string.Empty;
      }
      return m_medalMaster.GetName();
    }
  }
}
