/*
 * Holds the amounts granted when mail is received and sums free and paid gems to choose how the
 * result is shown.
 */
using UnityEngine;

namespace Game.VO
{
    public class MailReceivedVO
    {
        public struct Data
        {
            public int coin;
            public int free_gem;
            public int paid_gem;
            public int exp;
            public bool error;
        }

        public enum MailReceivedContentsType
        {
            MONEY = 0,
            GEM = 1,
            MONEY_AND_GEM = 2,
        }

        Data m_data;

        public MailReceivedVO(Data data) 
        {
            m_data = data;
        }

        public int GetCoin()
        {
            return m_data.coin;
        }

        public int GetFreeGem()
        {
            return m_data.free_gem;
        }
        public int GetPaidGem()
        {
            return m_data.paid_gem;
        }
        /// <summary>
        /// Free and paid gems are added together; 3 free and 2 paid give 5.
        /// </summary>
        public int GetGem()
        {
            return m_data.free_gem + m_data.paid_gem;
        }
        public int GetExp()
        {
            return m_data.exp;
        }

        public bool IsError()
        {
            return m_data.error;
        }

        /// <summary>
        /// Only coin and gem decide the kind, and exp is ignored. Coin 100 with 0 gems gives MONEY,
        /// and zero coin always gives GEM, even when there are no gems.
        /// </summary>
        public MailReceivedContentsType GetMailReceivedContents()
        {
            if (GetCoin() > 0 && GetGem() > 0)
            {
                return MailReceivedContentsType.MONEY_AND_GEM;
            }
            else if (GetCoin() > 0)
            {
                return MailReceivedContentsType.MONEY;
            }
            else
            {
                return MailReceivedContentsType.GEM;
            }
        }
        
    }
}
