/*
 * Models one collaboration campaign row and lets it act as a banner's event source through
 * BannerMasterInfo. The constructor copies the Data. SetShopMaster then attaches the ShopMasterVO
 * whose code matches shop_code, and GetShopName and GetEventShopName rely on it. Start and end
 * Unix times become month, day, date and time strings through Utils.ToLocalTime and .NET format
 * strings. When this object is attached to a BannerMasterVO, that banner's event getters reach the
 * mapping methods at the end.
 */
using UnityEngine;
using Core;

namespace Game.VO
{
  //--------------------------------------------------
  // コラボ情報のマスタ情報VO
  //--------------------------------------------------
  public class CollaboMasterVO: BannerMasterInfo
  {
    //--------------------------------------------------
    // 列挙型定義
    //--------------------------------------------------
    public enum CollaboType
    {
      NmCollabo = 1,
      MdCollabo
    }

    //--------------------------------------------------
    // 構造体定義
    //--------------------------------------------------
    // 単体レスポンス
    public struct Data
    {
      public int    code;                      // コード
      public string collabo_name;              // コラボ名
      public int    shop_code;                 // ショップコード
      public string balloon_text;              // 吹き出しテキスト
      public string signboard_url;             // 店看板URL
      public string collabo_banner_url;        // コラボバナーURL
      public string description_url;           // 説明URL
      public string description_url_2;         // 説明URL2
      public string description;               // 備考
      public int    collabo_type;              // コラボタイプ
      public int    country;                   // 国
      public int    start_utime;               // コラボ開始予定時間
      public int    end_utime;                 // コラボ終了予定時間
      public int    participation_reward_gem;  // 参加報酬ジェム
      public int    participation_reward_coin; // 参加報酬コイン
      public int    available;                 // 有効フラグ
    }

    // リスト
    public struct Response
    {
      public CollaboMasterVO.Data[] collabo_masters;
    }

    //--------------------------------------------------
    // メンバ変数
    //--------------------------------------------------
    private CollaboMasterVO.Data m_data;       // マスタデータ
    /// <summary>
    /// Null until SetShopMaster accepts a matching shop; until then GetShopName returns an empty
    /// string.
    /// </summary>
    private ShopMasterVO         m_shopMaster; // ショップマスタVO

    //--------------------------------------------------
    // コンストラクタ
    //--------------------------------------------------
    public CollaboMasterVO(CollaboMasterVO.Data data = default(CollaboMasterVO.Data))
    {
      m_data = data;
    }

    //--------------------------------------------------
    // ショップマスタ情報をセットする
    //--------------------------------------------------
    public void SetShopMaster(ShopMasterVO value)
    {
      // A null value or a shop whose code differs from shop_code is ignored, and any shop set
      // earlier is kept. With shop_code 12, only a ShopMasterVO with code 12 is stored.
      if (value == null)
      {
        return;
      }
      if (GetShopCode() != value.GetCode())
      {
        return;
      }
      m_shopMaster = value;
    }

    // ショップマスタ情報取得
    public ShopMasterVO GetShopMaster()
    {
      return m_shopMaster;
    }

    // ショップ名取得
    public string GetShopName()
    {
      if (m_shopMaster == null)
      {
        return string.Empty;
      }
      return m_shopMaster.GetShopName();
    }

    //--------------------------------------------------
    // 以下getter
    //--------------------------------------------------
    // コード
    public int GetCode()
    {
      return m_data.code;
    }

    // コラボ名
    public string GetCollaboName()
    {
      return m_data.collabo_name;
    }

    // ショップコード
    public int GetShopCode()
    {
      return m_data.shop_code;
    }

    // 吹き出しテキスト
    public string  GetBalloonText()
    {
      return m_data.balloon_text;
    }

    // 店看板URL
    public string GetSignboardUrl()
    {
      return m_data.signboard_url;
    }

    // コラボバナーURL
    public string GetCollaboBannerUrl()
    {
      return m_data.collabo_banner_url;
    }

    // 説明URL
    public string GetDescriptionUrl()
    {
      return m_data.description_url;
    }

    // 説明URL2
    public string GetDescriptionUrl2()
    {
      return m_data.description_url_2;
    }

    // コラボタイプ
    public CollaboMasterVO.CollaboType GetCollaboType()
    {
      // Only 1 yields NmCollabo. Every other value, including 0 from default data, is treated as
      // MdCollabo.
      return (m_data.collabo_type == (int)CollaboMasterVO.CollaboType.NmCollabo)? CollaboMasterVO.CollaboType.NmCollabo: CollaboMasterVO.CollaboType.MdCollabo;
    }

    // 国
    public int GetCountry()
    {
      return m_data.country;
    }

    // コラボ開始時間
    public int GetStartUnixTime()
    {
      // Held as a 32-bit int of Unix seconds, whereas the banner display times are longs.
      return m_data.start_utime;
    }

    // コラボ終了時間
    public int GetEndUnixTime()
    {
      return m_data.end_utime;
    }

    // コラボ開始月
    public string GetStartMonth()
    {
      // MM is the two-digit month of the local time. A local start of 5 March 09:30 gives 03 here,
      // 05 from GetStartDay, 03/05 from GetStartDate and 09:30 from GetStartTime.
      return Utils.ToLocalTime(GetStartUnixTime()).ToString("MM");
    }

    // コラボ開始日
    public string GetStartDay()
    {
      return Utils.ToLocalTime(GetStartUnixTime()).ToString("dd");
    }

    // コラボ開始日付
    public string GetStartDate()
    {
      // In a .NET custom format the slash stands for the current culture's date separator, so the
      // output can differ by culture.
      return Utils.ToLocalTime(GetStartUnixTime()).ToString("MM/dd");
    }

    // コラボ開始時刻
    public string GetStartTime()
    {
      // HH uses the 24-hour clock, so 21:05 stays 21:05 rather than becoming 09:05.
      return Utils.ToLocalTime(GetStartUnixTime()).ToString("HH:mm");
    }

    // コラボ終了月
    public string GetEndMonth()
    {
      return Utils.ToLocalTime(GetEndUnixTime()).ToString("MM");
    }

    // コラボ終了日
    public string GetEndDay()
    {
      return Utils.ToLocalTime(GetEndUnixTime()).ToString("dd");
    }

    // コラボ終了日付
    public string GetEndDate()
    {
      return Utils.ToLocalTime(GetEndUnixTime()).ToString("MM/dd");
    }

    // コラボ終了時刻
    public string GetEndTime()
    {
      return Utils.ToLocalTime(GetEndUnixTime()).ToString("HH:mm");
    }

    // 参加報酬ジェム
    public int GetParticipationRewardGem()
    {
      return m_data.participation_reward_gem;
    }

    // 参加報酬コイン
    public int GetParticipationRewardCoin()
    {
      return m_data.participation_reward_coin;
    }

    public bool IsAvailable()
    {
      // Any nonzero flag counts as available, not just 1.
      return m_data.available != 0;
    }

    public string GetDataName()
    {
      return GetCollaboName();
    }

    public string GetDataUrl()
    {
      // Banners receive the collabo banner URL here, not the signboard URL or a description URL.
      return GetCollaboBannerUrl();
    }

    public string GetStartEventMonth()
    {
      return GetStartMonth();
    }

    public string GetStartEventDay()
    {
      return GetStartDay();
    }

    public string GetEndEventMonth()
    {
      return GetEndMonth();
    }

    public string GetEndEventDay()
    {
      return GetEndDay();
    }

    public string GetStartEventTime()
    {
      return GetStartTime();
    }

    public string GetEndEventTime()
    {
      return GetEndTime();
    }

    public string GetEventShopName()
    {
      // Empty while no matching shop has been attached.
      return GetShopName();
    }
  }
}
