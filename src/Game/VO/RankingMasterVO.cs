/*
 * Wraps one ranking-master row describing a grade band for an event and group: its upper and lower
 * rank, a display colour and a comma list of reward codes. The owning event master and the
 * resolved reward objects are attached afterwards through setters. GetRankingRewordCodes supplies
 * the codes a caller can use to look up those rewards.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Core;

namespace Game.VO
{
    public class RankingMasterVO
    {
        [Serializable]
        public struct Data
        {
            public int code;
            public int event_code; //イベントコード
            public int group_type; //ランクグループの種別(1:スコア,2:コレクション)
            public int group_code; //ランクグループ(1:300スコア)
            public int grade; //グレード
            public int upper_rank; //上位ランク
            public int lower_rank; //下位ランク
            public string grade_color; //表示色
            public string ranking_reward_codes; //報酬マスターのコードコンマ区切り形式でセットされる
        }

        [Serializable]
        public struct Response
        {
            public Data[] ranking_masters;
        }

        private Data m_data;

		public RankingMasterVO(Data data)
        {
            m_data = data;
        }
        
        /// <summary>
        /// Null until SetEventMaster accepts an event whose code equals event_code. GetEventName
        /// returns an empty string meanwhile, and IsAttachedEventMaster reports false.
        /// </summary>
        RankingEventMasterVO m_eventMaster;
        
        /// <summary>
        /// Null and mismatched events are ignored without error, and any earlier value is kept.
        /// </summary>
        public void SetEventMaster(RankingEventMasterVO value)
        {
            if (value == null) return;
            if (value.GetCode() != GetEventCode()) return;
            
            // 対象のイベントのマスターであることを確認してSetする
            m_eventMaster = value;
        }

        public string GetEventName()
        {
            if (m_eventMaster == null) return string.Empty;
            return m_eventMaster.GetEventName();
        }
        
        public bool IsAttachedEventMaster()
        {
            return m_eventMaster != null;
        }

        public int GetCode()
        {
            return m_data.code;
        }
        
        public int GetEventCode()
        {
            return m_data.event_code;
        }
        
        public int GetGroupType()
        {
            return m_data.group_type;
        }
        
        public int GetGroupCode()
        {
            return m_data.group_code;
        }

        public int GetGrade()
        {
            return m_data.grade;
        }

        public int GetUpperRank()
        {
            return m_data.upper_rank;
        }
        
        public int GetLowerRank()
        {
            return m_data.lower_rank;
        }
        
        public string GetGradeColor()
        {
            return m_data.grade_color;
        }

        /// <summary>
        /// Starts as an empty list so IsAttachedReward reads false before any rewards are set. The
        /// setter stores the caller's list itself, not a copy.
        /// </summary>
        List<RankingRewardMasterVO> m_rankingRewords = new List<RankingRewardMasterVO>();
        
        public void SetRankingRewords(List<RankingRewardMasterVO> v)
        {
            m_rankingRewords = v;
        }

        public List<RankingRewardMasterVO> GetRankingRewords()
        {
            return m_rankingRewords;
        }
        
        public bool IsAttachedReward()
        {
            return m_rankingRewords.Count > 0;
        }

        /// <summary>
        /// Splits ranking_reward_codes on commas without trimming or parsing. For example,
        /// "10,11,12" gives three strings, and an empty field gives one empty string. The field
        /// must not be null.
        /// </summary>
        public string[] GetRankingRewordCodes()
        {
            return m_data.ranking_reward_codes.Split(',');
        }
    }
}
