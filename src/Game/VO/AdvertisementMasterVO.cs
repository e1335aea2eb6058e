/*
 * Holds one advertisement master record by value and exposes its code and whether its ad type
 * marks a rewarded ad; Response wraps an array of records.
 */
using Core;
using UnityEngine;

namespace Game.VO
{
    public class AdvertisementMasterVO
    {
        public struct Data
        {
            public int code;
            public int country;
            public int scene;
            public int result_count;
            public int user_rank;
            public int total_login_count;
            public int shop_code;
            public int shop_level;
            public int disable_interval;
            public int ad_type;
            public string reward_free_gem_list;
        }

        public struct Response
        {
            public Data[] advertisement_masters;
        }

        Data m_data;

        public AdvertisementMasterVO(Data data)
        {
            m_data = data;
        }

        public int GetCode()
        {
            return m_data.code;
        }

        /// <summary>
        /// この広告がリワード広告であるかどうかを取得します。
        /// </summary>
        public bool IsAdTypeReward()
        {
            // Only ad_type 2 counts; any other value, including the 0 of a default Data, gives
            // false.
            return m_data.ad_type == 2;
        }
    }
}
