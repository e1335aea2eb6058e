/*
 * Wraps one day's login bonus response and answers what it grants: coin and free gem totals from
 * bonuses, and, for the first special login bonus, its code and which of seven days have been
 * received. The arrays are used as given, so GetBonusNum, GetNum and GetBonusContents need bonuses
 * to be non-null, while the special-bonus methods check for null or empty first.
 */
using UnityEngine;

namespace Game.VO
{
    public class LoginBonusVO
    {
        public struct Data
        {
            public int date;
            public Bonus[] bonuses;
            public SpecialBonus[] special_login_bonuses;
            public BingoVO.Data bingo;
        }

        public struct Bonus
        {
            public int attach_type;
            public int attach_num;
        }

        public enum AttachType
        {
            MONEY = 1,
            FREE_GEM = 2,
        }

        public enum BonusContentsType
        {
            MONEY = 0,
            GEM = 1,
            MONEY_AND_GEM = 2,
        }
        public struct SpecialBonus
        {
            public int code;
            public Reward[] bonuses;
            public string login_info;
        }
        public struct Reward
        {
            public int reward_type;
            public int reward_num;
        }
        Data m_data;

        public LoginBonusVO(Data data) 
        {
            m_data = data;
        }

        public int GetBonusNum()
        {
            return m_data.bonuses.Length;
        }

        /// <summary>
        /// Sums attach_num over entries of the given type; entries (1,100), (2,5) and (1,50) give
        /// 150 for MONEY and 5 for FREE_GEM.
        /// </summary>
        public int GetNum(AttachType type)
        {
            int num = 0;
            foreach (var bonus in m_data.bonuses) 
            {
                if (bonus.attach_type == (int)type)
                {
                    num += bonus.attach_num;    
                }
            }

            return num;
        }

        public bool IsAccept()
        {
            return GetNum(AttachType.FREE_GEM) > 0 || GetNum(AttachType.MONEY) > 0;
        }

        /// <summary>
        /// Uses the raw values 1 and 2, the same values as AttachType. Positive coin and positive
        /// gem give MONEY_AND_GEM, and coin alone gives MONEY. Everything else, including no coin
        /// and no gem, falls to GEM.
        /// </summary>
        public BonusContentsType GetBonusContents()
        {
            int money = 0;
            int gem_num = 0;
            foreach (var bonus in m_data.bonuses) 
            {
                if(bonus.attach_type == 1)
                {
                    money += bonus.attach_num;
                }
                else if(bonus.attach_type == 2)
                {
                    gem_num += bonus.attach_num;
                }
            }
            if(money > 0 && gem_num > 0)
            {
                return BonusContentsType.MONEY_AND_GEM;
            }
            else if(money > 0)
            {
                return BonusContentsType.MONEY;
            }
            else
            {
                return BonusContentsType.GEM;
            }
        }
        /// <summary>
        /// Only the first special bonus is checked, and it counts only if it has at least one
        /// reward.
        /// </summary>
        public bool IsAcceptSpecial()
        {
            SpecialBonus[] bonuses = m_data.special_login_bonuses;
            if (bonuses == null || bonuses.Length == 0)
            {
                return false;
            }

            Reward[] rewards = m_data.special_login_bonuses[0].bonuses;
            if (rewards == null || rewards.Length == 0)
            {
                return false;
            }
            return true;
        }
        public int GetSpecialLoginBonusCode()
        {
            if (!IsAcceptSpecial())
            {
                return 0;
            }
            SpecialBonus bonus = m_data.special_login_bonuses[0];
            return bonus.code;
        }
        public bool[] GetSpecialLoginBonusReceived()
        {
            if(!IsAcceptSpecial())
            {
                return null;
            }
            SpecialBonus bonus = m_data.special_login_bonuses[0];
            string info = bonus.login_info;
            bool[] receivedBools = LoginInfoToBools(info, 7);
            return receivedBools;
        }
        /// <summary>
        /// Maps each character to true when it is '1', so "1101" becomes true, true, false, true,
        /// false, false, false for length 7. Shorter strings leave the remaining slots false and
        /// longer strings are cut off; null or empty gives all false.
        /// </summary>
        private bool[] LoginInfoToBools(string str, int arrayLength)
        {
            bool[] array = new bool[arrayLength];
            if (string.IsNullOrEmpty(str))
            {
                return array;
            }
            int length = (str.Length > arrayLength) ? arrayLength : str.Length;
            for (int i = 0; i < length; i++)
            {
                array[i] = (str[i] == '1');
            }
            return array;
        }
    }
}
