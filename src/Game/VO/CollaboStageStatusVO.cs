/*
 * Keeps a stage progress record and a separately supplied list of per-level status objects, and
 * copies each level entry of the record into the matching object. Level entries are applied only
 * once both the record and the list exist: SetCollaboStageLevelStatuses applies the stored record,
 * and Update applies a new one. Update also compares the highest cleared level before and after,
 * and IsFirstCleared reports whether it rose.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game.VO
{
    /// <summary>
    /// 스테이지 진행 상태
    /// </summary>
    public class CollaboStageStatusVO
    {
        /// <summary>
        /// 스테이지 진행 상태
        /// </summary>
        public struct Data {
            public bool unlocked; // 언락 상태
            public CollaboStageLevelStatusVO.Data[] levels; // 스테이지 목록
            public int stamp_count; // 스탬프 수
            public bool stamp_updated; // 스탬프 수가 갱신되었는지
        }
        private Data m_data;
        private List<CollaboStageLevelStatusVO> m_collaboStageLevelStatuses;
        private bool m_isFirstCleared;

        public CollaboStageStatusVO(Data data)
        {
            m_data = data;
        }

        public void Update(Data data)
        {
            // This is read before the record and levels change, so the comparison below sees the
            // old state and the new state; for example, 3 before and 4 after gives true, while 4
            // and 4 gives false.
            int oldHighedtCleardLevel = GetHighestCleardLevel();
            m_data = data;
            UpdateStageLevels(data.levels);
            m_isFirstCleared = oldHighedtCleardLevel < GetHighestCleardLevel();
        }

        public void UpdateStageLevels(CollaboStageLevelStatusVO.Data[] levels)
        {
            if (levels == null)
            {
                return;
            }
            if (m_collaboStageLevelStatuses == null)
            {
                return;
            }
            // This holds the last cleared level met in array order, not the maximum, so the opened
            // flags assume the levels are listed in ascending order. Example: levels 1 and 2
            // cleared, 3 and 4 not; level 3 is opened (2+1>=3) and level 4 is not. Level 1 is
            // always opened because 0+1>=1.
            int highestClearLevel = 0;
            foreach (var v in levels)
            {
                CollaboStageLevelStatusVO vo = GetCollaboStageLevelStatus(v.level);
                if (vo == null)
                {
                    // An entry with no matching status object is skipped and does not count toward
                    // the cleared level.
                    continue;
                }
                // Uses the stamp count of the record already stored, which Update sets before it
                // calls here.
                vo.Update(v, GetStampCount());
                if (vo.IsCleared())
                {
                    highestClearLevel = v.level;
                }
                vo.SetIsOpened(highestClearLevel + 1 >= v.level);
            }
        }
        /// <summary>
        /// 언락 여부
        /// </summary>
        public bool IsUnlocked()
        {
            return m_data.unlocked;
        }

        /// <summary>
        /// 스탬프 수
        /// </summary>
        public int GetStampCount()
        {
            return m_data.stamp_count;
        }

        public bool IsStampUpdated()
        {
            return m_data.stamp_updated;
        }

        public void SetCollaboStageLevelStatuses(List<CollaboStageLevelStatusVO> values)
        {
            m_collaboStageLevelStatuses = values;
            UpdateStageLevels(m_data.levels);
        }

        public CollaboStageLevelStatusVO GetCollaboStageLevelStatus(int level)
        {
            if (m_collaboStageLevelStatuses == null)
            {
                return null;
            }
            // Returns the first object with that level, or null.
            return m_collaboStageLevelStatuses.Find(a => a.GetLevel() == level);
        }

        /// <summary>
        /// Yields 0 when no list is set or no level is cleared.
        /// </summary>
        public int GetHighestCleardLevel()
        {
            if (m_collaboStageLevelStatuses == null)
            {
                return 0;
            }
            int level = 0;
            foreach (var v in m_collaboStageLevelStatuses)
            {
                if (v.IsCleared())
                {
                    level = Mathf.Max(level, v.GetLevel());
                }
            }
            return level;
        }

        public int GetHighestLevel()
        {
            if (m_collaboStageLevelStatuses == null)
            {
                return 0;
            }
            int level = 0;
            foreach (var v in m_collaboStageLevelStatuses)
            {
                level = Mathf.Max(level, v.GetLevel());
            }
            return level;
        }

        public bool IsFirstCleared()
        {
            return m_isFirstCleared;
        }
    }
}
