/*
 * Wraps one special login-bonus row: a bonus type, a login-day condition and a display text, with
 * a ToString for logging. SpecialLoginRewardMastersVO rows point to it through their
 * special_login_bonus_code.
 */
using System;

using UnityEngine;

using Core;


namespace Game.VO
{
    public class SpecialLoginBonusMastersVO
    {
        [Serializable]
        public struct Data
        {
            public int code;
            public int bonus_type;
            public int no_login_count; // 何日連続でログインしているかを条件と判断するか
            public string description;
        }

        [Serializable]
        public struct Response
        {
            public Data[] special_login_bonus_masters;
        }

        private Data m_data;

        public SpecialLoginBonusMastersVO(Data data)
        {
            m_data = data;
        }

        public int GetCode()
        {
            return m_data.code;
        }

        // ボーナスタイプ
        public int GetBonusType()
        {
            return m_data.bonus_type;
        }

        // 何日連続で
        public int GetNoLoginCount()
        {
            return m_data.no_login_count;
        }

        // 表示用文章
        public string GetDescription()
        {
            return m_data.description;
        }

        public override string ToString()
        {
            // For example, code 4, count 7 and description "x" give "Code:4 7Days x". A null
            // description leaves the end empty, because string concatenation treats null as empty.
            return "Code:" + GetCode() + " " + GetNoLoginCount() + "Days " + GetDescription();
        }
    }
}
