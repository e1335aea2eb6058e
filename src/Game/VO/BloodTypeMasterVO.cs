/*
 * Wraps a blood type master row (code and display name) and builds the icon resource names for it.
 * Code 0 is the secret entry: it sorts first in Comparison and maps to a shared secret icon
 * instead of a numbered one.
 */
using UnityEngine;

using Core;

namespace Game.VO
{
  //--------------------------------------------------
  // 血液型マスタ情報VO
  //--------------------------------------------------
  public class BloodTypeMasterVO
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
      public int     code; // コード
      public string  name; // 表示名
    }

    //--------------------------------------------------
    // メンバ変数
    //--------------------------------------------------
    private BloodTypeMasterVO.Data m_data; // マスタデータ

    //--------------------------------------------------
    // コンストラクタ
    //--------------------------------------------------
    public BloodTypeMasterVO(BloodTypeMasterVO.Data data)
    {
      m_data = data;
    }

    //--------------------------------------------------
    // 比較関数
    //--------------------------------------------------
    public static int Comparison(BloodTypeMasterVO a, BloodTypeMasterVO b)
    {
      // シークレットは先頭にもってくる
      if (a.GetCode() != b.GetCode())
      {
        // The secret check applies only when the codes differ. A secret a gives -1 and a secret b
        // gives 1, so (0, 2) returns -1 and (2, 0) returns 1.
        if (a.IsSecret())
        {
          return -1;
        }
        else if (b.IsSecret())
        {
          return 1;
        }
      }
      // Otherwise the order is the code difference. Codes 4 and 1 give 3, so 1 sorts before 4;
      // equal codes give 0.
      return a.GetCode() - b.GetCode();
    }

    //--------------------------------------------------
    // 以下getter
    //--------------------------------------------------
    // コード
    public int GetCode()
    {
      return this.m_data.code;
    }

    // 名前
    public string GetName()
    {
      return this.m_data.name;
    }

    public bool IsSecret()
    {
      return GetCode() == SECRET_CODE;
    }
    
    // 設定プレハブパス
    public string GetPrefabPath()
    {
      if (IsSecret())
      {
        return "Prefab/UserProfileIcon/Secret";
      }
      // Non-secret codes go through Utils.ZeroPadding with width 2. The same padded code ends the
      // bundle name below, so the prefab path and bundle name stay paired.
      return "Prefab/UserProfileIcon/blood/blood_" + Utils.ZeroPadding(GetCode(), 2);
    }

    // アセットバンドル管理名
    public string GetAssetBundleName()
    {
      if (IsSecret())
      {
        return "userprofileicon/secret";
      }
      return "userprofileicon/blood/blood_" + Utils.ZeroPadding(GetCode(), 2);
    }
  }
}
