/*
 * Represents one bingo seat master row: its code, coin price, gem prize and food list. The
 * constructor copies the Data and immediately parses the comma-separated food_codes into
 * m_foodCodes, which GetFoodCodes and GetFoodCount read. The matching FoodMasterVO objects are
 * attached later through SetFoodMasters, and GetFoodMaster looks them up by a one-based position.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Game.VO
{
  //--------------------------------------------------
  // ビンゴシート情報のマスタ情報VO
  //--------------------------------------------------
  public class BingoSeatMasterVO
  {
    //--------------------------------------------------
    // 構造体定義
    //--------------------------------------------------
    // 単体レスポンス
    public struct Data
    {
      public int    code;                 // マスタコード
      public string food_codes;           // フードコード配列
      public int    price_coin;           // 料金キャッシュ
      public int    prize_gem;            // 報酬ジェム
      public double modified_bingo_rate;  // 適用しているビンゴ演出変更レート
    }

    // リスト
    public struct Response
    {
      public BingoSeatMasterVO.Data[] bingo_seat_masters;
    }

    //--------------------------------------------------
    // メンバ変数
    //--------------------------------------------------
    private BingoSeatMasterVO.Data m_data; // マスタデータ
    /// <summary>
    /// Null until SetFoodMasters is called. The list reference is kept, not copied.
    /// </summary>
    private List<FoodMasterVO>     m_foodMasters;
    /// <summary>
    /// Filled once at construction. GetFoodCodes hands out this same list, so a caller that changes
    /// it changes the VO's state.
    /// </summary>
    private List<int>              m_foodCodes = new List<int>(); // 計算用フードマスタリスト

    //--------------------------------------------------
    // コンストラクタ
    //--------------------------------------------------
    public BingoSeatMasterVO(BingoSeatMasterVO.Data data)
    {
      m_data = data;
      CreateFoodCodes();
    }

    //--------------------------------------------------
    // 料理マスタ情報をセットする
    //--------------------------------------------------
    public void SetFoodMasters(List<FoodMasterVO> values)
    {
      m_foodMasters = values;
    }

    //--------------------------------------------------
    // 以下getter
    //--------------------------------------------------
    // コード
    public int GetCode()
    {
      return this.m_data.code;
    }

    // 料理コードリスト(分解)
    public List<int> GetFoodCodes()
    {
      return this.m_foodCodes;
    }

    // 料理コードリストを分解して数値リストを生成
    private void CreateFoodCodes()
    {
      this.m_foodCodes.Clear();
      // A null food_codes leaves the list empty, so GetFoodCount returns 0.
      if (this.m_data.food_codes == null)
      {
        return;
      }
      // "12,7,30" becomes [12, 7, 30]. Each piece must parse as an int, otherwise int.Parse throws
      // out of the constructor.
      string[] foodCodes = this.m_data.food_codes.Split(',');
      foreach (string s_code in foodCodes)
      {
        this.m_foodCodes.Add(int.Parse(s_code));
      }
    }

    // 料金キャッシュ
    public int GetPriceCoin()
    {
      return this.m_data.price_coin;
    }

    // 報酬ジェム
    public int GetPrizeGem()
    {
      return this.m_data.prize_gem;
    }

    // 料理マスタリストを取得する
    public List<FoodMasterVO> GetFoodMasters()
    {
      return this.m_foodMasters;
    }

    // 指定の料理マスタVO情報を返す
    public FoodMasterVO GetFoodMaster(int index)
    {
      if (this.m_foodMasters == null)
      {
        return null;
      }
      // Positions are one-based: index 1 reads element 0. Index 0, a negative index or one past
      // Count returns null rather than throwing.
      int i = index - 1;
      if (i < 0 || i >= this.m_foodMasters.Count)
      {
        return null;
      }
      return this.m_foodMasters[i];
    }

    public int GetFoodCount()
    {
      // Counts the parsed codes, which can differ from the size of the attached food master list.
      return this.m_foodCodes.Count;
    }
  }
}
