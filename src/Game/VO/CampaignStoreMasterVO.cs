/*
 * Holds one row that links a campaign to a store item: the campaign code, store code, group type,
 * the free gems and coins granted, and how many times it can be received. The constructor copies
 * the struct, and each getter returns one field unchanged; client_type has no getter.
 */
using UnityEngine;

namespace Game.VO
{
  //--------------------------------------------------
  // キャンペーンショップ商品情報のマスタ情報VO
  //--------------------------------------------------
  public class CampaignStoreMasterVO
  {
    //--------------------------------------------------
    // 構造体定義
    //--------------------------------------------------
    // 単体レスポンス
    public struct Data
    {
      public int code;           // コード
      public int campaign_code;  // キャンペーンマスタコード
      public int store_code;     // ストアマスタコード
      public int client_type;    // クライアント種別
      public int store_type;     // グループ種別
      public int free_gem;       // 無償ジェム
      public int coin;           // コイン
      public int expire_count;   // 受け取り可能回数
    }

    // リスト
    public struct Response
    {
      public CampaignStoreMasterVO.Data[] campaign_store_masters;
    }

    //--------------------------------------------------
    // メンバ変数
    //--------------------------------------------------
    private CampaignStoreMasterVO.Data m_data; // マスタデータ

    //--------------------------------------------------
    // コンストラクタ
    //--------------------------------------------------
    public CampaignStoreMasterVO(CampaignStoreMasterVO.Data data = default(CampaignStoreMasterVO.Data))
    {
      // The default argument yields an all-zero row, so every int getter then returns 0.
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

    public int GetCampaignCode()
    {
      return m_data.campaign_code;
    }

    public int GetStoreCode()
    {
      return m_data.store_code;
    }

    public int GetStoreType()
    {
      return m_data.store_type;
    }

    public int GetFreeGem()
    {
      return m_data.free_gem;
    }

    public int GetCoin()
    {
      return m_data.coin;
    }

    public int GetExpireCount()
    {
      return m_data.expire_count;
    }
  }
}
