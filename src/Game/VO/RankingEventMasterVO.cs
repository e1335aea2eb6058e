/*
 * Wraps one row of the ranking-event master. The serializable Data and Response structs carry the
 * parsed rows, the constructor stores one row, and the getters read its fields, turning the start
 * and end Unix times into local-time strings. A matching ShopMasterVO can be attached afterwards
 * to supply the shop name. The GetData* and Get*Event* methods only forward to the plain getters,
 * so both sets of names always return the same value.
 */
using System;

using UnityEngine;

using Core;

namespace Game.VO
{
    public class RankingEventMasterVO : BannerMasterInfo
    {
        /// <summary>
        /// Values mirror event_type. BOTH (3) makes both IsScoreRanking and IsCollect true.
        /// </summary>
        public enum EEventType
        {
            SCORE_RANKING = 1,
            COLLECT = 2,
            BOTH = 3,
        }

        /// <summary>
        /// Values mirror the country field, which no getter in this class reads.
        /// </summary>
        public enum ECountry
        {
            WORLD = 1,
            JAPAN = 2,
            OVERSEAS = 3,
        }

        [Serializable]
        public struct Data
        {
            public int code;
            public string event_name; //イベント名
            public string description; //概要
            public int event_type; // 1:スコアランキング、2:コレクション、3:スコアランキング＋コレクション
            public int shop_code; //店舗コード
            public int price_coin; //いいね価格：コイン
            public int price_gem; //いいね価格：ジェム
            public int country; //1:グローバル、2:日本、3:海外
            public int available; //使用フラグ
            /// <summary>
            /// Unix times, read through GetStartUnixTime and GetEndUnixTime and formatted in local
            /// time by the date helpers below.
            /// </summary>
            public long start_utime; // 開始日時
            public long end_utime; // 終了日時
            public long announcement_start_utime; // 順位発表開始日時
            public long ranking_reward_receipt_utime_limit; //受け取り期限：スコアランキング
            public long collect_reward_receipt_utime_limit;	//受け取り期限：コレクション
            public string url; //バナー遷移先URL
            public string note; //備考
            public int participation_reward_gem; //参加賞：ジェム
            public int participation_reward_coin; //参加賞：コイン 
            public long past_ranking_display_utime_limit;	//結果確認可能期限
        }

        [Serializable]
        public struct Response
        {
            /// <summary>
            /// Array of rows, each of which can be wrapped by the constructor.
            /// </summary>
            public Data[] event_masters;
        }

        /// <summary>
        /// Held by value, so later changes to the caller's Data struct do not reach this copy.
        /// </summary>
        private Data m_data;

		public RankingEventMasterVO(Data data)
        {
            m_data = data;
        }

        /// <summary>
        /// Stays null until SetShopMaster accepts a shop whose code equals shop_code.
        /// </summary>
        ShopMasterVO m_shopMaster;

        /// <summary>
        /// Null, and any shop whose GetCode differs from shop_code, are ignored silently and any
        /// earlier value is kept. For example, shop_code 5 accepts only a ShopMasterVO with code 5.
        /// </summary>
        public void SetShopMaster(ShopMasterVO value)
        {
            if (value == null) return;
            if (GetShopCode() != value.GetCode()) return;

            // 対象のイベントのマスターであることを確認してSetする
            m_shopMaster = value;
        }

        public ShopMasterVO GetShopMaster()
        {
            return m_shopMaster;
        }

        /// <summary>
        /// Returns an empty string rather than null when no shop is attached, so callers can
        /// display the result directly.
        /// </summary>
        public string GetShopName()
        {
            var shop = GetShopMaster();
            if (shop == null) return string.Empty;

            return shop.GetShopName();
        }

        public int GetCode()
        {
            return m_data.code;
        }
        
        public string GetEventName()
        {
            return m_data.event_name;
        }

        /// <summary>
        /// Turns each two-character backslash-n sequence in the stored text into a real newline.
        /// The description must not be null, or Replace throws.
        /// </summary>
        public string GetDescription()
        {
            return m_data.description.Replace(@"\n", "\n");
        }
        
        public int GetEventType()
        {
            return m_data.event_type;
        }
        
        public int GetShopCode()
        {
            return m_data.shop_code;
        }
        
        /// <summary>
        /// Only the value 1 counts as available; 0 or any other number reads as unavailable.
        /// </summary>
        public bool Available()
        {
            return m_data.available == 1;
        }
        
        /// <summary>
        /// Event type 1 or 3 qualifies, so a BOTH event also counts as score ranking.
        /// </summary>
        public bool IsScoreRanking()
        {
            return GetEventType() == (int) EEventType.SCORE_RANKING || GetEventType() == (int) EEventType.BOTH;
        }
        
        /// <summary>
        /// Event type 2 or 3 qualifies, so a BOTH event also counts as collection.
        /// </summary>
        public bool IsCollect()
        {
            return GetEventType() == (int) EEventType.COLLECT || GetEventType() == (int) EEventType.BOTH;
        }
        
        public long GetStartUnixTime()
        {
            return m_data.start_utime;
        }
        
        public long GetEndUnixTime()
        {
            return m_data.end_utime;
        }
        
        /// <summary>
        /// Each start and end date helper converts with Core.Utils.ToLocalTime and then applies a
        /// .NET custom pattern. MM and dd are the zero-padded month and day, and HH is 24-hour, so
        /// 9:05 PM on March 7 gives 03, 07, 03/07 and 21:05.
        /// </summary>
        public string GetStartMonth()
        {
            var time = Core.Utils.ToLocalTime(GetStartUnixTime());
            return time.ToString("MM");
        }

        public string GetStartDay()
        {
            var time = Core.Utils.ToLocalTime(GetStartUnixTime());
            return time.ToString("dd");
        }

        public string GetStartDate()
        {
            var time = Core.Utils.ToLocalTime(GetStartUnixTime());
            return time.ToString("MM/dd");
        }
        
        public string GetStartTime()
        {
            var time = Core.Utils.ToLocalTime(GetStartUnixTime());
            return time.ToString("HH:mm");
        }
        
        public string GetEndMonth()
        {
            var time = Core.Utils.ToLocalTime(GetEndUnixTime());
            return time.ToString("MM");
        }
        
        public string GetEndDay()
        {
            var time = Core.Utils.ToLocalTime(GetEndUnixTime());
            return time.ToString("dd");
        }
        
        public string GetEndDate()
        {
            var time = Core.Utils.ToLocalTime(GetEndUnixTime());
            return time.ToString("MM/dd");
        }
        
        public string GetEndTime()
        {
            var time = Core.Utils.ToLocalTime(GetEndUnixTime());
            return time.ToString("HH:mm");
        }
        
        public string GetUrl()
        {
            return m_data.url;
        }

        public int GetPriceCoin()
        {
            return m_data.price_coin;
        }

        public int GetPriceGem()
        {
            return m_data.price_gem;
        }

        /// <summary>
        /// This and the forwarding methods below return exactly what the getter they call returns,
        /// so a change to that getter changes both names.
        /// </summary>
        public string GetDataName()
        {
            return GetEventName();
        }
        public string GetDataUrl()
        {
            return GetUrl();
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
            return GetShopName();
        }
    }
}
