/*
 * Wraps one row of the bingo master list. The constructor copies the Data struct, and only the
 * code is exposed through a getter; month, client_type and the comma-separated seat_codes stay
 * inside the stored copy.
 */
using UnityEngine;

namespace Game.VO
{
  //--------------------------------------------------
  // ビンゴ単語のマスタ情報VO
  //--------------------------------------------------
  public class BingoMasterVO
  {
    //--------------------------------------------------
    // 構造体定義
    //--------------------------------------------------
    // 単体レスポンス
    public struct Data
    {
      public int    code;         // コード
      public int    month;        // 月
      public int    client_type;  // クライアント区分
      public string seat_codes;   // 配置順シートコード。カンマ区切り
    }

    // リスト
    public struct Response
    {
      public BingoMasterVO.Data[] bingo_masters;
    }

    //--------------------------------------------------
    // メンバ変数
    //--------------------------------------------------
    private BingoMasterVO.Data m_data; // マスタデータ

    //--------------------------------------------------
    // コンストラクタ
    //--------------------------------------------------
    public BingoMasterVO(BingoMasterVO.Data data)
    {
      // Stores a copy of the struct. Nothing is parsed here, so seat_codes stays as the raw
      // string.
      m_data = data;
    }

    //--------------------------------------------------
    // 以下getter
    //--------------------------------------------------
    // コード
    public int GetCode()
    {
      return this.m_data.code;
    }
  }
}
