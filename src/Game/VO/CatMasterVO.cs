/*
 * Represents one cat master row as a trophy. It derives from TrophyMasterVO and overrides the
 * code, name, group, level, display order and resource getters with fields of the stored Data.
 * Cats are grouped by group_type and ranked by level, and nearly every resource name is built from
 * those two numbers, each zero-padded to two digits. Shop code, earning stars and shop inclusion
 * are read from the achievement master returned by the base class's GetAchievementMaster, falling
 * back to 0 or false when there is none.
 */
using UnityEngine;

using Core;

namespace Game.VO
{
  //--------------------------------------------------
  // 猫のマスタ情報VO
  //--------------------------------------------------
  public class CatMasterVO : TrophyMasterVO
  {
    //--------------------------------------------------
    // Const定義
    //--------------------------------------------------
    public const int SHIP_CAT_CODE   = 53; // 船猫
    /// <summary>
    /// Each Is*Cat check below compares the cat's code with one of these constants exactly; since
    /// the codes differ, at most one of the four checks is true for a cat.
    /// </summary>
    public const int HOTEL_CAT_CODE  = 54; // ホテル猫
    public const int MENU_CAT_CODE   = 55; // 改善メニュー猫
    public const int HEADER_CAT_CODE = 56; // ページトップ猫
    
    // 寿司1カテゴリの場合
    public const int SUSHI_CAT_01_CODE = 1;

    //--------------------------------------------------
    // 構造体定義
    //--------------------------------------------------
    // 単体レスポンス
    public struct Data
    {
      public int    code;               // コード
      public string name;               // 表示名
      public int    group_type;         // グループ種別
      public int    x_coordinate;       // 横の位置
      public int    y_coordinate;       // 縦の位置
      public int    level;              // レベル
      public double rear_display_rate;  // マイナス表示割合
      public string note;               // 備考
      public int    display_order;      // 表示順
    }

    // リスト
    public struct Response
    {
      public CatMasterVO.Data[] cat_masters;
    }

    //--------------------------------------------------
    // メンバ変数
    //--------------------------------------------------
    private CatMasterVO.Data m_data; // マスタデータ

    //--------------------------------------------------
    // コンストラクタ
    //--------------------------------------------------
    public CatMasterVO(CatMasterVO.Data data)
    {
      m_data = data;
    }

    //--------------------------------------------------
    // 船猫の判定
    //--------------------------------------------------
    public bool IsShipCat()
    {
      return GetCode() == SHIP_CAT_CODE;
    }

    //--------------------------------------------------
    // ホテル猫の判定
    //--------------------------------------------------
    public bool IsHotelCat()
    {
      return GetCode() == HOTEL_CAT_CODE;
    }

    //--------------------------------------------------
    // 改善メニュー猫の判定
    //--------------------------------------------------
    public bool IsMenuCat()
    {
      return GetCode() == MENU_CAT_CODE;
    }

    //--------------------------------------------------
    // ページトップ猫の判定
    //--------------------------------------------------
    public bool IsHeaderCat()
    {
      return GetCode() == HEADER_CAT_CODE;
    }

    //--------------------------------------------------
    // 寿司1カテゴリの判定
    //--------------------------------------------------
    public bool IsSushiFirstCat()
    {
      return GetCode() == SUSHI_CAT_01_CODE;
    }

    //--------------------------------------------------
    // 以下getter
    //--------------------------------------------------
    // コード
    public override int GetCode()
    {
      return m_data.code;
    }

    // 名前
    public override string GetName()
    {
      return m_data.name;
    }

    // グループ種別
    public override int GetGroupType()
    {
      return m_data.group_type;
    }

    // レベル
    public override int GetLevel()
    {
      return m_data.level;
    }

    // マイナス表示割合
    public float GetRearDisplayRate()
    {
      // Stored as a double in Data but returned as a float, so some precision can be lost.
      return (float)m_data.rear_display_rate;
    }

    public override int GetTrophyType()
    {
      // Every cat reports the CAT trophy type whatever its data holds.
      return (int)(TrophyVO.ETrophyType.CAT);
    }
    
    public int GetShopCode()
    {
      AchievementMasterVO masterVO = GetAchievementMaster();
      // GetAchievementMaster comes from TrophyMasterVO. When it returns null, this getter and the
      // two below return 0 or false instead of throwing.
      if (masterVO == null)
      {
        return 0;
      }
      return masterVO.GetShopCode();
    }

    public int GetEarningsStars()
    {
      AchievementMasterVO masterVO = GetAchievementMaster();
      if (masterVO == null)
      {
        return 0;
      }
      return masterVO.GetEarningsStars();
    }

    public bool IsShopIncluded()
    {
      AchievementMasterVO masterVO = GetAchievementMaster();
      if (masterVO == null)
      {
        return false;
      }
      return masterVO.IsShopIncluded();
    }

    // プレハブパス
    public override string GetPrefabPath()
    {
      // Prefab/Gallery/Cats/{猫グループ番号(2)}/{猫グループ番号(2)}_{猫レベル(2)}
      return "Prefab/Gallery/Cats/" + Utils.ZeroPadding(GetGroupType(), 2) + "/" + Utils.ZeroPadding(GetGroupType(), 2) + "_" + Utils.ZeroPadding(GetLevel(), 2);
    }

    /// <summary>
    /// Same pattern as GetPrefabPath but under the SelectLevel folder: group 3 and level 12 give
    /// Prefab/SelectLevel/Cats/03/03_12.
    /// </summary>
    public string GetSelectLevelPrefabPath()
    {
      // Prefab/SelectLevel/Cats/{猫グループ番号(2)}/{猫グループ番号(2)}_{猫レベル(2)}
      return "Prefab/SelectLevel/Cats/" + Utils.ZeroPadding(GetGroupType(), 2) + "/" + Utils.ZeroPadding(GetGroupType(), 2) + "_" + Utils.ZeroPadding(GetLevel(), 2);
    }

    // アセットバンドル管理名
    public string GetAssetBundleName()
    {
      // cat/{猫グループ番号(2)}
      return "cat/" + Utils.ZeroPadding(GetGroupType(), 2);
    }

    // ホーム用アセットバンドル管理名
    public string GetHomeAssetBundleName()
    {
      // home/cats/{猫グループ番号(2)}/{猫グループ番号(2)}_{猫レベル(2)}
      string group = Utils.ZeroPadding(GetGroupType(), 2);
      // GetAssetBundleName names one bundle per group. The home, gallery and select-level bundle
      // names also carry the level, so each level of a cat has its own bundle.
      return "home/cats/" + group + "/" + group + "_" + Utils.ZeroPadding(GetLevel(), 2);
    }

    // ギャラリー用アセットバンドル管理名
    public string GetGalleryAssetBundleName()
    {
      // gallery/cats/{猫グループ番号(2)}/{猫グループ番号(2)}_{猫レベル(2)}
      string group = Utils.ZeroPadding(GetGroupType(), 2);
      return "gallery/cats/" + group + "/" + group + "_" + Utils.ZeroPadding(GetLevel(), 2);
    }

    // レベル選択用アセットバンドル管理名
    public string GetSelectLevelAssetBundleName()
    {
      // select_level/cats/{猫グループ番号(2)}_{猫レベル(2)}
      string group = Utils.ZeroPadding(GetGroupType(), 2);
      // This name has no group folder: group 3 and level 12 give select_level/cats/03_12.
      return "select_level/cats/" + group + "_" + Utils.ZeroPadding(GetLevel(), 2);
    }

    // 一覧用アセットバンドル管理名
    public override string GetListAssetBundleName()
    {
      // 共通アセットバンドル管理名を返す
      return GetAssetBundleName();
    }

    // 一覧用プレハブパス
    public override string GetListPrefabPath()
    {
      // 共通プレハブパスを返す
      return GetPrefabPath();
    }

    // 表示順
    public override int GetDisplayOrder()
    {
      return m_data.display_order;
    }
  }
}
