/*
 * Turns login bonus master rows into one bonus entry per login count and answers per-count queries
 * for gem, coin and quantity. The constructor runs CreateBonuses. CreateBonuses groups rows by
 * login_count through CreateBonusDatas, wraps each group's attachments in a BonusVO and takes a
 * quantity for each count from GetQuanity. Each getter first checks the count with CheckLoginCount
 * against m_loginCountMin and m_loginCountMax, and returns -1 when the count falls outside that
 * range.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Game.VO
{
    /// <summary>
    /// ログインボーナスマスタVO
    /// </summary>
    public class LoginBonusMasterVO
    {
        public struct Data
        {
            public int code;
            public int login_count;
            public int attach_index;
            public int attach_type;
            public int attach_num;
            public int quantity;
        }

        /// <summary>
        /// Entry stored in m_bonuses for one count; login_count repeats the dictionary key.
        /// </summary>
        private struct Bonus
        {
            public int login_count;
            public int quantity;
            public BonusVO bonus;
        }

        /// <summary>
        /// ログインボーナス情報
        /// </summary>
        private Dictionary<int, Bonus> m_bonuses = new Dictionary<int, Bonus>();

        /// <summary>
        /// ログインカウント最小値
        /// </summary>
        private int m_loginCountMin;

        /// <summary>
        /// ログインカウント最大値
        /// </summary>
        private int m_loginCountMax;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public LoginBonusMasterVO(LoginBonusMasterVO.Data[] datas)
        {
            CreateBonuses(datas);
        }

        /// <summary>
        /// 報酬のチップ数の取得
        /// </summary>
        public int GetGem(int loginCount)
        {
            if (!CheckLoginCount(loginCount))
            {
                // -1 marks a count outside the range. A count inside the range is looked up
                // directly, so a count in range with no master row makes the indexer throw
                // KeyNotFoundException.
                return -1;
            }

            return m_bonuses[loginCount].bonus.GetGem();
        }

        /// <summary>
        /// 報酬のコイン数の取得
        /// </summary>
        public int GetCoin(int loginCount)
        {
            if (!CheckLoginCount(loginCount))
            {
                return -1;
            }

            return m_bonuses[loginCount].bonus.GetCoin();
        }

        /// <summary>
        /// 報酬の数量の取得
        /// </summary>
        public int GetQuantity(int loginCount)
        {
            if (!CheckLoginCount(loginCount))
            {
                return -1;
            }

            return m_bonuses[loginCount].quantity;
        }

        /// <summary>
        /// ログインカウントの最大値
        /// </summary>
        public int GetLoginCountMax()
        {
            return m_loginCountMax;
        }


        /// <summary>
        /// ログインカウントの範囲チェック
        /// </summary>
        private bool CheckLoginCount(int loginCount)
        {
            // Both bounds are inclusive: with the fixed range 1 to 7, counts 1 and 7 pass, while 0
            // and 8 return false.
            if (loginCount < m_loginCountMin)
            {
                return false;
            }
            else if (loginCount > m_loginCountMax)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 各ログイン回数毎のBonus生成
        /// </summary>
        private void CreateBonuses(LoginBonusMasterVO.Data[] datas)
        {
            m_bonuses.Clear();

            Dictionary<int, List<BonusVO.Data>> bonusDatas = CreateBonusDatas(datas);
            // With no rows the method returns before the range is set. Both bounds stay at 0, so
            // only a count of 0 passes CheckLoginCount.
            if (bonusDatas.Count <= 0)
            {
                return;
            }

            // Min and max start from one real key and are then widened over every key.
            int firstLoginCount = bonusDatas.First().Key;
            m_loginCountMin = firstLoginCount;
            m_loginCountMax = firstLoginCount;

            foreach (var loginCount in bonusDatas.Keys)
            {
                Bonus bonusList = new Bonus();
                // Example: two rows for count 2 with different attach types give a BonusVO built
                // from a two-element array.
                BonusVO bonus = new BonusVO(bonusDatas[loginCount].ToArray());
                bonusList.login_count = loginCount;
                bonusList.bonus = bonus;
                bonusList.quantity = GetQuanity(loginCount, datas);
                m_bonuses.Add(loginCount, bonusList);

                m_loginCountMin = Mathf.Min(m_loginCountMin, loginCount);
                m_loginCountMax = Mathf.Max(m_loginCountMax, loginCount);
            }

	        //-------------------------
	        // ログインカウントの範囲は常に固定
	        //-------------------------
			m_loginCountMin = 1;
	        // Overwrites the bounds computed in the loop, so the accepted range is 1 to 7 whatever
	        // counts the master contains.
	        m_loginCountMax = 7;
        }


        /// <summary>
        /// Groups rows by login_count into lists of BonusVO.Data. Only attach_type and attach_num
        /// are copied; code, attach_index and quantity are not carried over.
        /// </summary>
        private Dictionary<int, List<BonusVO.Data>> CreateBonusDatas(LoginBonusMasterVO.Data[] datas)
        {
            //--------------------
            // master内の何らかのログインボ数
            // つまりログインid数
            //--------------------
            Dictionary<int, List<BonusVO.Data>> DictBonusDatas = new Dictionary<int, List<BonusVO.Data>>();

            foreach (var data in datas)
            {
                List<BonusVO.Data> bonusData = null;

                int loginCount = data.login_count;

                if (DictBonusDatas.TryGetValue(loginCount, out bonusData) == false)
                {
                    bonusData = new List<BonusVO.Data>();
                }

                var data2 = new BonusVO.Data();
                data2.attach_type = data.attach_type;
                data2.attach_num = data.attach_num;
                bonusData.Add(data2);

                // Remove followed by Add stores the list under the key in both cases. A new key
                // gets the fresh list, and an existing key gets back the same list that was just
                // appended to.
                DictBonusDatas.Remove(loginCount);

                DictBonusDatas.Add(loginCount, bonusData);
            }

            return DictBonusDatas;
        }

        /// <summary>
        /// Returns the first non-zero quantity among rows with this login_count. For quantities 0,
        /// 5, 2 it returns 5; if every matching quantity is zero or no row matches, it returns 0.
        /// </summary>
        private int GetQuanity(int loginCount, LoginBonusMasterVO.Data[] datas)
        {
            foreach (var data in datas)
            {
                if (data.login_count != loginCount)
                {
                    continue;
                }

                if (data.quantity != 0)
                {
                    return data.quantity;
                }
            }

            return 0;
        }

        /// <summary>
        /// レスポンス
        /// </summary>
        public struct Response
        {
            /// <summary>
            /// マスタデータ
            /// </summary>
            public Data[] login_bonus_masters;
        }
    }
}
