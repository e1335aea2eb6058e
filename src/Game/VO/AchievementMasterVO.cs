/*
 * Wraps one achievement master record and exposes its fields through getters, plus a few derived
 * answers: the goal count for progress, the trophy kind and the platform achievement ids. Data
 * holds the raw record and Response holds an array of such records. The constructor copies the
 * struct, so later changes to the caller's Data value do not reach this object. Apart from
 * GetTargetCount, IsShopIncluded and the trophy-type checks, most methods return one field
 * unchanged.
 */
using UnityEngine;

namespace Game.VO
{
    public class AchievementMasterVO
    {
        public struct Data
        {
            public int code;
            public string name;
            public string description;
            public int trophy_type;
            public int trophy_code;
            public int reward_coin;
            public int reward_exp;
            public int reward_free_gem;
            public int target_count;
            public int area_code;
            public int shop_code;
            public int shop_level;
            public int earnings_stars;
            public int total_login_count;
            public int total_coin;
            public int total_score;
            public int total_cats;
            public string google_play_achievement_id;
            public string game_center_achievement_id;
            public string game_center_achievement_id_japan;
            public string google_play_achievement_id_japan;
            public string game_center_achievement_id_overseas;
            public string google_play_achievement_id_overseas;
            public long start_utime;
            public string note;
        }

        public struct Response
        {
            public Data[] achievement_masters;
        }

        Data m_data;

        public AchievementMasterVO(Data data)
        {
            m_data = data;
        }

        public int GetCode()
        {
            return m_data.code;
        }

        public string GetName()
        {
            return m_data.name;
        }

        public string GetDescription()
        {
            return m_data.description;
        }

        public int GetTrophyType()
        {
            return m_data.trophy_type;
        }

        public int GetTrophyCode()
        {
            return m_data.trophy_code;
        }

        public int GetRewardCoin()
        {
            return m_data.reward_coin;
        }

        public int GetRewardExp()
        {
            return m_data.reward_exp;
        }

        public int GetRewardFreeGem()
        {
            return m_data.reward_free_gem;
        }

        /// <summary>
        /// Picks the goal count by priority. A positive target_count wins. Otherwise the first of
        /// shop_level, earnings_stars, total_coin, total_score, total_login_count and total_cats
        /// that is not -1 is used, and 0 if all are -1. For example, target_count 0, shop_level -1
        /// and earnings_stars 30 return 30. Only -1 marks a field as unset, so a shop_level of 0 is
        /// returned as 0 and ends the search.
        /// </summary>
        public int GetTargetCount()
        {
            if (m_data.target_count > 0)
            {
                return m_data.target_count;
            }

            if (m_data.shop_level != -1)
            {
                return m_data.shop_level;
            }

            if (m_data.earnings_stars != -1)
            {
                return m_data.earnings_stars;
            }

            if (m_data.total_coin != -1)
            {
                return m_data.total_coin;
            }

            if (m_data.total_score != -1)
            {
                return m_data.total_score;
            }

            if (m_data.total_login_count != -1)
            {
                return m_data.total_login_count;
            }

            if (m_data.total_cats != -1)
            {
                return m_data.total_cats;
            }

            return 0;
        }

        public int GetShopCode()
        {
            return m_data.shop_code;
        }

        public int GetEarningsStars()
        {
            return m_data.earnings_stars;
        }

        /// <summary>
        /// True for any positive shop_code; 0 and negative codes both count as no shop.
        /// </summary>
        public bool IsShopIncluded()
        {
            return GetShopCode() > 0;
        }

        public bool IsCat()
        {
            return IsCat(GetTrophyType());
        }

        /// <summary>
        /// Trophy type 1 is the cat kind; the overloads that take a value let callers test any type
        /// code, not just this record's own.
        /// </summary>
        public bool IsCat(int value)
        {
            return value == 1;
        }

        public bool IsShopIcon()
        {
            return IsShopIcon(GetTrophyType());
        }

        public bool IsShopIcon(int value)
        {
            return value == 2;
        }

        public bool IsMedal()
        {
            return IsMedal(GetTrophyType());
        }

        public bool IsMedal(int value)
        {
            return value == 3;
        }

        public bool IsMatchTrophyType(int value)
        {
            return value == GetTrophyType();
        }
        
        /// <summary>
        /// Forwards to the Google Play getter, so this generic id is the Google Play value, not the
        /// Game Center one.
        /// </summary>
        public string GetAchievementId()
        {
            return GetGooglePlayAchievementId();
        }

        /// <summary>
        /// Reads the _overseas field, not the plain or _japan variants held in Data.
        /// </summary>
        public string GetGooglePlayAchievementId()
        {
            return m_data.google_play_achievement_id_overseas;
        }

        public string GetGameCenterAchievementId()
        {
            return m_data.game_center_achievement_id_overseas;
        }

        /// <summary>
        /// Returns start_utime as stored, with no conversion.
        /// </summary>
        public long GetStartTime()
        {
            return m_data.start_utime;
        }
    }
}
