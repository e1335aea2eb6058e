/*
 * Wraps one mail message and its attachments for display. The constructor builds a BonusVO from
 * the attachments, and the coin, gem and exp getters read from it. Dates are formatted through
 * Core.Utils, and the time left until expiry is measured against the current Unix time.
 */
using System;
using UnityEngine;

namespace Game.VO
{
    public class MailVO
    {

        public struct Data
        {
            public int mail_group;
            public int mail_id;
            public string title;
            public string body;
            public int mail_type;
            public int category_type;            
            public string url;
            public int url_type;            
            public bool unsealed;
            public long send_at;
            public long expire_time;
            /// <summary>
            /// Handed to BonusVO in the constructor; no getter here reads this array directly.
            /// </summary>
            public BonusVO.Data[] attachments;
            public string lottery_id;
            public bool is_new;
        }

        public enum CategoryType
        {
            Present  = 1,
            News     = 2
        }

        public enum MailType
        {
            Text        = 1,
            ItemReceive = 2,
            Url         = 3,
            Lottery     = 4,
            Other       = 5,
        }

        public enum UrlType
        {
            Always   = 1,
            Once     = 2,
        }

        public struct Num
        {
            public int count;
        }

        public struct Response
        {
            public Data[] mails;
        }

        Data m_mail;
        BonusVO m_bonusVO;

        public MailVO(Data mail)
        {
            m_mail = mail;
            m_bonusVO = new BonusVO(mail.attachments);
        }

        public int GetMailGroup()
        {
            return m_mail.mail_group;
        }

        public int GetMailType()
        {
            return m_mail.mail_type;
        }

        public int GetCategoryType()
        {
            return m_mail.category_type;
        }

        public int GetMailId()
        {
            return m_mail.mail_id;
        }

        public string GetTitle()
        {
            return m_mail.title;
        }

        public string GetBody()
        {
            return m_mail.body;
        }
        /// <summary>
        /// Converts send_at to local time and keeps only the date, as yyyy/MM/dd.
        /// </summary>
        public string GetSendAt()
        {
            return Core.Utils.ToLocalTime(m_mail.send_at).ToString("yyyy/MM/dd");
        }
        public string GetExpireTime()
        {
            return Core.Utils.ToLocalTime(m_mail.expire_time).ToString("yyyy/MM/dd");
        }
        public long GetSendAtTypeLong()
        {
            return m_mail.send_at;
        }
        ///////////////////////////////////////////////////////////////

        public int GetCoin()
        {
            return m_bonusVO.GetCoin();
        }

        public int GetGem()
        {
            return m_bonusVO.GetGem();
        }

        public bool ExistCoin()
        {
            return m_bonusVO.GetCoin() != 0;
        }

        public bool ExistGem()
        {
            return m_bonusVO.GetGem() != 0;
        }

        /// <summary>
        /// True only when both the coin amount and the gem amount are zero.
        /// </summary>
        public bool ExistBonus()
        {
            return m_bonusVO.GetCoin() == 0 && m_bonusVO.GetGem() == 0;
        }

        public int GetExp()
        {
            return m_bonusVO.GetExp();
        }
        public bool isNew()
        {
            return m_mail.is_new;
        }
        /// <summary>
        /// url_type 1 gives Always; any other value, 0 included, gives Once.
        /// </summary>
        public UrlType GetUrlType()
        {
            return (m_mail.url_type == 1) ? UrlType.Always : UrlType.Once;
        }

        public string GetUrl()
        {
            return m_mail.url;
        }

        public string GetLotteryId()
        {
            return m_mail.lottery_id;
        }

        /// <summary>
        /// Both times go through Core.Utils.ToUnixTime to become DateTime values. TimeSpan.Days
        /// keeps whole days only, so 2 days 23 hours gives 2, and an expired mail gives 0 or a
        /// negative count.
        /// </summary>
        public int GetLimitDate()
        {
            DateTime expT = Core.Utils.ToUnixTime(m_mail.expire_time);
            DateTime nowT = Core.Utils.ToUnixTime(Core.Utils.GetNowUnixTime());
            TimeSpan diffT = expT - nowT;
            return diffT.Days;
        }
        /// <summary>
        /// Takes the first five characters of the TimeSpan's default text; for spans under a day
        /// that is hh:mm, so 05:30:12 gives 05:30.
        /// </summary>
        public string GetLimitHours()
        {
            DateTime expT = Core.Utils.ToUnixTime(m_mail.expire_time);
            DateTime nowT = Core.Utils.ToUnixTime(Core.Utils.GetNowUnixTime());
            TimeSpan diffT = expT - nowT;
            string diffStr = diffT.ToString();
            return diffStr.Substring(0,5);

        }
    }
}
