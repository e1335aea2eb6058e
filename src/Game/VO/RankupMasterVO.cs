/*
 * Holds one player-rank row and links to the neighbouring ranks, forming a doubly linked chain
 * that outside code builds with SetNextRankupMaster and SetPreRankupMaster. The experience lookups
 * read through these links and fall back to fixed values at either end of the chain.
 */
using System;

using UnityEngine;

using Core;


namespace Game.VO
{
    public class RankupMasterVO
    {
        [Serializable]
        public struct Data
        {
            public int code;
            public int rank; // ランク番号
            public int exp; //次のランクまでに必要な経験値
            public long total_exp; //累積経験値
            public int bonus_coin; //ランクアップボーナス：コイン
            public int bonus_gem;  //ランクアップボーナス：ジェム
            public int additional_bonus_gem; //ランクアップボーナス：ジェム（繰り返し報酬）
            public string description; //ランク内容（XXまで増やす、XXが解禁、XXが開催、などの告知）
        }

        [Serializable]
        public struct Response
        {
            public Data[] rankup_masters;
        }

        private Data m_data;

        /// <summary>
        /// Both links are null until set, and nothing here checks that they agree with each other.
        /// </summary>
        private RankupMasterVO m_next;
        private RankupMasterVO m_pre;

		public RankupMasterVO(Data data)
        {
            m_data = data;
        }

        public int GetRank()
        {
            return m_data.rank;
        }
        public long GetExp()
        {
            return m_data.exp;
        }
        /// <summary>
        /// Returns the next rank's exp, or -1 when this is the last linked rank, so a negative
        /// value marks the top of the chain.
        /// </summary>
        public long GetNextExp()
        {
            if(m_next==null) return -1;
            return m_next.GetExp();
        }

        /// <summary>
        /// Returns the previous rank's exp, or 0 for the first rank in the chain.
        /// </summary>
        public long GetPreNextExp()
        {
        	if (m_pre == null) return 0;
        	return m_pre.GetExp();
        }



        public int GetBonusCoin()
        {
            return m_data.bonus_coin;
        }
        public int GetBonusGem()
        {
            return m_data.bonus_gem;
        }

        public int GetAddBonusGem()
        {
            return m_data.additional_bonus_gem;
        }

        public bool ExistAddBonusGem()
        {
            // True for any non-zero value, negatives included.
            return m_data.additional_bonus_gem != 0;
        }

        public void SetNextRankupMaster( RankupMasterVO next )
        {
            m_next = next;
        }

        public void SetPreRankupMaster( RankupMasterVO pre )
        {
            m_pre = pre;
        }

        public RankupMasterVO GetNextRankupMaster()
        {
            return m_next;
        }

        /// <summary>
        /// Zero until SetNextBonusRankupNumber is called; this class only stores the value and
        /// hands it back.
        /// </summary>
        int m_nextBonusRankup;

        public void SetNextBonusRankupNumber( int rank )
        {
        	m_nextBonusRankup = rank;
        }

        public int GetNextBonusRankupNumber()
        {
            return m_nextBonusRankup;
        }
    }
}
