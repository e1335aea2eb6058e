/*
 * Wraps one reward step of a special login bonus, keyed by special_login_bonus_code, login count
 * and reward index. reward_type decides whether reward_num is paid as gold (1) or gems (2).
 * GetRewardGold and GetRewardGem return reward_num for the matching type and 0 otherwise.
 */
using System;

using UnityEngine;

using Core;


namespace Game.VO
{
    public class SpecialLoginRewardMastersVO
    {
        [Serializable]
        public struct Data
        {
            public int code;
            public int special_login_bonus_code; // 特別ログインボーナスコード
            public int login_count; // ログイン回数
            public int reward_index; // ボーナス配布回数
            public int reward_type; // 報酬タイプ
            public int reward_num; // 報酬数
            public int quantity;
        }

        [Serializable]
        public struct Response
        {
            public Data[] special_login_reward_masters;
        }

        private Data m_data;

        public SpecialLoginRewardMastersVO(Data data)
        {
            m_data = data;
        }

        public int GetCode()
        {
            return m_data.code;
        }

        public int GetSpecialLoginBonusCode()
        {
            return m_data.special_login_bonus_code;
        }

        // 現在のログイン回数を取る
        public int GetLoginCount()
        {
            return m_data.login_count;
        }

        // 
        // 連続で特別ログインボーナスを提供された回数
        //
        public int GetRewardIndex()
        {
            return m_data.reward_index;
        }

        // コインの場合
        public int REWARD_GOLD = 1;
        // ジェムの場合
        public int REWARD_GEM = 2;

        // 報酬タイプが 1
        private bool IsRewardGold()
        {
            return m_data.reward_type == REWARD_GOLD;
        }

        // 報酬タイプが 2
        private bool IsRewardGem()
        {
            return m_data.reward_type == REWARD_GEM;
        }

        public int GetRewardGold()
        {
            // For example, type 1 with reward_num 300 gives 300 here and 0 from GetRewardGem. Any
            // type other than 1 or 2 gives 0 from both.
            return IsRewardGold() ? GetRewardNum() : 0;
        }

        public int GetRewardGem()
        {
            return IsRewardGem() ? GetRewardNum() : 0;
        }

        // 報酬量
        private int GetRewardNum()
        {
            return m_data.reward_num;
        }

        public int GetQuantity()
        {
            // Kept separate from reward_num and not used by the gold or gem getters.
            return m_data.quantity;
        }

        public override string ToString()
        {
            // Any type other than 2 is labelled GOLD in this text, unknown types included.
            var type = IsRewardGem() ? "GEM" : "GOLD";
            return "Code:" + GetCode() + " SpCode:" + GetSpecialLoginBonusCode() + " LoginCount:" + GetLoginCount() + " " + type + GetRewardNum();
        }
    }
}
