/*
 * Holds one banner row from the banner master list and answers questions about it. The constructor
 * stores a Data value. Plain getters read its fields, GetBannerType maps the raw int onto
 * BannerType, and the Is* checks compare the country code with the Country enum. Event names,
 * URLs, dates and the shop name come from a separately attached BannerMasterInfo.
 * SetBannerMasterInfo must run before any GetInfo* or GetEvent* call, because those forward to it
 * without a null check; IsExistBannerInfo tells whether one is attached.
 */
using UnityEngine;

namespace Game.VO
{
  //--------------------------------------------------
  // バナーのマスタ情報VO
  //--------------------------------------------------
  public class BannerMasterVO
  {
    //--------------------------------------------------
    // Const定義
    //--------------------------------------------------
    public enum Country
    {
      /// <summary>
      /// Country values start at 1, so a country of 0 from default data matches none of IsAll,
      /// IsJapan or IsOverSeas.
      /// </summary>
      All = 1, // 全世界
      Japan,   // 日本
      OverSeas // 海外
    }

    // シーンマスタ
    public enum Scene
    {
      Home = 1, // ホーム
      Bingo     // ビンゴ
    }

    // バナータイプ
    public enum BannerType : int
    {
      Event = 1,  // イベントページ
      Collabo,    // コラボページ
      Other       // その他
    }

    //--------------------------------------------------
    // 構造体定義
    //--------------------------------------------------
    // 単体レスポンス
    public struct Data
    {
      public int      code;
      public int      scene;
      public int      banner_type;
      public int      type_code;
      public int      country;
      public string   url;
      public string   description_url;
      public string   description;
      public string   image_url;
      public int      display_order;
      public long     start_display_utime;
      public long     end_display_utime;
    }

    // リスト
    public struct Response
    {
      public BannerMasterVO.Data[] banner_masters;
    }

    //--------------------------------------------------
    // メンバ変数
    //--------------------------------------------------
    private BannerMasterVO.Data  m_data;                // マスタデータ
    /// <summary>
    /// Null until SetBannerMasterInfo is called, and null again if null is passed there.
    /// </summary>
    private BannerMasterInfo     m_bannerMasterInfo;    // バナー情報のマスタ情報

    //--------------------------------------------------
    // コンストラクタ
    //--------------------------------------------------
    public BannerMasterVO(BannerMasterVO.Data data)
    {
      // Data is a struct, so the VO keeps its own copy and later changes to the caller's variable
      // do not reach it.
      m_data = data;
    }

    //--------------------------------------------------
    // バナー情報のマスタ情報をセットする
    //--------------------------------------------------
    public void SetBannerMasterInfo(BannerMasterInfo info)
    {
      m_bannerMasterInfo = info;
    }
    public bool IsExistBannerInfo()
    {
      // True once a non-null BannerMasterInfo has been set; callers should check this before the
      // event getters below.
      return !(m_bannerMasterInfo == null);
    }

    //--------------------------------------------------
    // 以下getter
    //--------------------------------------------------
    // コード
    public int GetCode()
    {
      return m_data.code;
    }

    // シーン
    public int GetScene()
    {
      return m_data.scene;
    }

    public BannerMasterVO.BannerType GetBannerType()
    {
      // Maps the raw code: 1 gives Event and 2 gives Collabo. 3 or any other value, including 0
      // from default data, falls through to Other.
      switch (m_data.banner_type)
      {
        case 1: return BannerMasterVO.BannerType.Event;
        case 2: return BannerMasterVO.BannerType.Collabo;
        case 3: 
        default: return BannerMasterVO.BannerType.Other;
      }
    }

    public int GetTypeCode()
    {
      return m_data.type_code;
    }

    public string GetUrl()
    {
      return m_data.url;
    }
    public string GetDescriptionUrl()
    {
      return m_data.description_url;
    }
    public string GetDescription()
    {
      return m_data.description;
    }
    public string GetImageUrl()
    {
      return m_data.image_url;
    }

    public int GetDisplayOrder()
    {
      return m_data.display_order;
    }

    public int GetCountry()
    {
      return m_data.country;
    }

    public bool IsAll()
    {
      return IsAll(GetCountry());
    }
    /// <summary>
    /// The int overloads test any country code, not only this banner's; the parameterless versions
    /// pass in GetCountry().
    /// </summary>
    public bool IsAll(int country)
    {
      return country == (int)BannerMasterVO.Country.All;
    }

    public bool IsJapan()
    {
      return IsJapan(GetCountry());
    }
    public bool IsJapan(int country)
    {
      return country == (int)BannerMasterVO.Country.Japan;
    }

    public bool IsOverSeas()
    {
      return IsOverSeas(GetCountry());
    }
    public bool IsOverSeas(int country)
    {
      return country == (int)BannerMasterVO.Country.OverSeas;
    }

    /// <summary>
    /// Forwards to the attached BannerMasterInfo with no null check, so this and every getter below
    /// throws NullReferenceException while IsExistBannerInfo is false.
    /// </summary>
    public string GetInfoName()
    {
      return this.m_bannerMasterInfo.GetDataName();
    }
    public string GetInfoUrl()
    {
      return this.m_bannerMasterInfo.GetDataUrl();
    }
    public string GetEventStartMonth()
    {
      return this.m_bannerMasterInfo.GetStartEventMonth();
    }
    public string GetEventStartDay()
    {
      return this.m_bannerMasterInfo.GetStartEventDay();
    }
    public string GetEventStartTime()
    {
      return this.m_bannerMasterInfo.GetStartEventTime();
    }
    public string GetEventEndMonth()
    {
      return this.m_bannerMasterInfo.GetEndEventMonth();
    }
    public string GetEventEndDay()
    {
      return this.m_bannerMasterInfo.GetEndEventDay();
    }
    public string GetEventEndTime()
    {
      return this.m_bannerMasterInfo.GetEndEventTime();
    }

    // お店の名前
    public string GetEventShopName()
    {
      return this.m_bannerMasterInfo.GetEventShopName();
    }
  }
}
