/*
 * Wraps a constellation master row as one kind of profile entry. It derives from ProfileMasterVO
 * and supplies its code, the secret code 0 and the profile type CONSTELLATION. Comparison sorts
 * the secret entry first and the rest by code. The path getters build numbered icon names and
 * switch to the shared secret icon only when the common variant is requested.
 */
using UnityEngine;

using Core;

namespace Game.VO
{
  //--------------------------------------------------
  // 星座マスタ情報VO
  //--------------------------------------------------
  public class ConstellationMasterVO : ProfileMasterVO
  {
    //--------------------------------------------------
    // Const定義
    //--------------------------------------------------
    public static readonly int SECRET_CODE = 0; // シークレットコード値

    //--------------------------------------------------
    // 構造体定義
    //--------------------------------------------------
    // 単体レスポンス
    public struct Data
    {
      public int    code; // コード
      public string name; // 名前
    }

    //--------------------------------------------------
    // メンバ変数
    //--------------------------------------------------
    private ConstellationMasterVO.Data m_data; // マスタデータ

    //--------------------------------------------------
    // コンストラクタ
    //--------------------------------------------------
    public ConstellationMasterVO(ConstellationMasterVO.Data data)
    {
      m_data = data;
    }

    //--------------------------------------------------
    // 比較関数
    //--------------------------------------------------
    public static int Comparison(ConstellationMasterVO a, ConstellationMasterVO b)
    {
      // シークレットは先頭にもってくる
      if (a.GetCode() != b.GetCode())
      {
        // The secret check runs only when the codes differ. A secret a gives -1 and a secret b
        // gives 1; otherwise the codes are subtracted, so 7 and 3 give 4.
        if (a.IsSecret())
        {
          return -1;
        }
        else if (b.IsSecret())
        {
          return 1;
        }
      }
      return a.GetCode() - b.GetCode();
    }

    //--------------------------------------------------
    // 以下getter
    //--------------------------------------------------
    // コード
    public override int GetCode()
    {
      return m_data.code;
    }

    // 表示名
    public string GetName()
    {
      return m_data.name;
    }

    public override int GetSecretCode()
    {
      // Gives the base class the secret code value 0 for this profile kind.
      return SECRET_CODE;
    }

    public override int GetProfileType()
    {
      return (int)(ProfileMasterVO.EProfileType.CONSTELLATION);
    }

    // 設定プレハブパス
    public override string GetPrefabPath(bool isCommon = false)
    {
      // The secret icon is used only when isCommon is true. With the default false, a secret entry
      // gets the numbered constellation icon like any other code.
      if (isCommon && IsSecret())
      {
        return "Prefab/UserProfileIcon/Secret";
      }
      return "Prefab/UserProfileIcon/Constellation/Constellation_" + Utils.ZeroPadding(GetCode(), 2);
    }

    // アセットバンドル管理名
    public override string GetAssetBundleName(bool isCommon = false)
    {
      // Follows the same isCommon rule as GetPrefabPath, so the path and bundle name stay paired.
      if (isCommon && IsSecret())
      {
        return "userprofileicon/secret";
      }
      return "userprofileicon/constellation/constellation_" + Utils.ZeroPadding(GetCode(), 2);
    }
  }
}
