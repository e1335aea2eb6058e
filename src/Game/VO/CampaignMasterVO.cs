/*
 * Holds one campaign master row with its targeting conditions (shop, login counts, charge, rank
 * and gem ranges) and its message text. Only the code and title are exposed; the other fields stay
 * in the stored struct.
 */
using UnityEngine;

namespace Game.VO
{
  //--------------------------------------------------
  // キャンペーン情報のマスタ情報VO
  //--------------------------------------------------
  public class CampaignMasterVO
  {
    //--------------------------------------------------
    // 構造体定義
    //--------------------------------------------------
    // 単体レスポンス
    public struct Data
    {
      public int    code;               // コード
      public int    expire_time;        // 失効日数（秒数）
      public int    shop_code;          // 対象ショップコード
      public int    shop_level;         // 対象ショップレベル
      public int    over_shop_level;    // 対象ショップレベル超えキャンセルフラグ
      public int    first_pay;          // 初回課金対象外
      public int    login_count;        // x日以上ログイン
      public int    no_login_count;     // xx日間ログインしていないユーザー
      public int    lower_charge_money; // 課金額 以上
      public int    upper_charge_money; // 課金額 未満
      public int    lower_user_rank;    // ユーザーランク 以上
      public int    upper_user_rank;    // ユーザーランク 未満
      public int    lower_total_gem;    // ジェム所持数 以上
      public int    upper_total_gem;    // ジェム所持数 未満
      public string title;              // タイトル
      public string body;               // 本文
      public int    overwritable;       // キャンペーン重複可
      public int    repeat_count;       // キャンペーン受取制限回数
    }

    // リスト
    public struct Response
    {
      public CampaignMasterVO.Data[] campaign_masters;
    }

    //--------------------------------------------------
    // メンバ変数
    //--------------------------------------------------
    private CampaignMasterVO.Data m_data; // マスタデータ

    //--------------------------------------------------
    // コンストラクタ
    //--------------------------------------------------
    public CampaignMasterVO(CampaignMasterVO.Data data = default(CampaignMasterVO.Data))
    {
      // With no argument the default Data is used, so the code is 0 and the title is null.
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

    public string GetTitle()
    {
      // Returns the raw title, which is null when the VO was built from default data.
      return m_data.title;
    }
  }
}
