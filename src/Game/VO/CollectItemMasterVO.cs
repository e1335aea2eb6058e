/*
 * Holds one collection target of a ranking event: an item type (recipe, person or bonus), a
 * comma-separated list of item codes and a display name. SetEventMaster attaches the
 * RankingEventMasterVO only when its code matches event_code. GetItemCodes parses the code list on
 * every call, and GetMissionNameKey picks a mission name key from the item type.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Game.VO
{
  //--------------------------------------------------
  // コレクション対象情報のマスタ情報VO
  //--------------------------------------------------
  public class CollectItemMasterVO
  {
    //--------------------------------------------------
    // Const定義
    //--------------------------------------------------
    private static readonly string RECIPE_MISSION_NAME_KEY = "EVENT_14_0OTEIKYOSHIYO";   // レシピのミッション名キー
    private static readonly string PERSON_MISSION_NAME_KEY = "EVENT_16_0NISETSUKYAKUSHIRO";   // 人物のミッション名キー

    //--------------------------------------------------
    // 構造体定義
    //--------------------------------------------------
    // 単体レスポンス
    public struct Data
    {
      public int     code;         // コード
      public int     event_code;   // イベントコード
      public int     item_type;    // アイテム種別
      public string  item_codes;   // アイテムコード(カンマで分割したもの)
      public string  name;         // アイテム表示名
    }
    
    // アイテム種別
    public enum ITEM_TYPE
    {
      RECIPE = 1,
      PERSON,
      BONUS
    }
    
    // リスト
    public struct Response
    {
      public CollectItemMasterVO.Data[] collect_item_masters;
    }

    //--------------------------------------------------
    // メンバ変数
    //--------------------------------------------------
    private CollectItemMasterVO.Data m_data;        // マスタデータ
    /// <summary>
    /// Stays null until SetEventMaster receives the event whose code equals event_code.
    /// </summary>
    private RankingEventMasterVO     m_eventMaster; // ランキングイベントVO

    //--------------------------------------------------
    // コンストラクタ
    //--------------------------------------------------
    public CollectItemMasterVO(CollectItemMasterVO.Data data)
    {
      m_data = data;
    }

    //--------------------------------------------------
    // ランキングイベント情報をセットする
    //--------------------------------------------------
    public void SetEventMaster(RankingEventMasterVO value)
    {
      if (value == null)
      {
        return;
      }
      // A null value or a different event code is ignored, and the earlier value stays in place.
      if (value.GetCode() != GetEventCode())
      {
        return;
      }
      m_eventMaster = value;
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

    // アイテム種別
    public int GetItemType()
    {
      return m_data.item_type;
    }

    // アイテムコードリスト
    public List<int> GetItemCodes()
    {
      // A new list is built on each call, so callers may change it freely. item_codes must not be
      // null and each piece must parse as an int, or this throws; "2,9,14" gives [2, 9, 14].
      List<int> ret = new List<int>();
      string[] splitList = m_data.item_codes.Split(',');
      foreach(string s in splitList)
      {
        ret.Add(int.Parse(s));
      }

      return ret;
    }

    // アイテム表示名
    public string GetName()
    {
      return m_data.name;
    }

    // レシピはどうかを判定
    public bool IsRecipe()
    {
      return IsRecipe(GetItemType());
    }
    public bool IsRecipe(int itemType)
    {
      // Compares with the literal 1, which equals ITEM_TYPE.RECIPE.
      return itemType == 1;
    }

    // 人物はどうかを判定
    public bool IsPerson()
    {
      return IsPerson(GetItemType());
    }
    public bool IsPerson(int itemType)
    {
      return itemType == (int)ITEM_TYPE.PERSON;
    }

    // ボーナスはどうかを判定
    public bool IsBonus()
    {
      return IsBonus(GetItemType());
    }
    public bool IsBonus(int itemType)
    {
      return itemType == (int)ITEM_TYPE.BONUS;
    }

    // ミッション名キーを返す
    public string GetMissionNameKey()
    {
      // The types are checked in order. Types 1 and 3 both return the recipe key, type 2 returns
      // the person key, and any other type returns an empty string.
      if (IsRecipe())
      {
        return RECIPE_MISSION_NAME_KEY;
      }
      if (IsPerson())
      {
        return PERSON_MISSION_NAME_KEY;
      }
      if (IsBonus())
      {
        return RECIPE_MISSION_NAME_KEY;
      }
      return string.Empty;
    }
  }
}
