/*
 * Feeds grouped achievements to the generic ScrollList. Each list row is a GalleryPanel built from
 * one group, and accept taps from any row are relayed to a single callback set on this list.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;
using Core;
using Game.Assets;
using Game.VO;
using Game.Common;
using Game.View.Common;

namespace Game.View.GalleryParts
{
    /// <summary>
    /// ギャラリー用スクロールリスト
    /// </summary>
    public class GalleryScrollList : ScrollList
    {
        /// <summary>
        /// Holds one inner list per row, in the order produced by SetAchievements; the dictionary
        /// keys themselves are dropped.
        /// </summary>
        private List<List<AchievementVO>> m_achievements = null;

        private System.Action<AchievementVO> m_onAccept = null;

        /// <summary>
        /// テンプレートの取得（継承先で指示）
        /// </summary>
        protected override GameObject GetPanelPrefab()
        {
            return AssetBundlesStorehouse.GetInstance.GetPrefab("Prefab/Collection/CollectionList");
        }

        /// <summary>
        /// 個別パラメータのセット（継承先で指示）
        /// </summary>
        protected override bool SetParam(int index, GameObject panel)
        {
            GalleryPanel panelItem = MyMonoBehaviour.GetComponent<GalleryPanel>(panel, false);
            if (panelItem == null)
            {
                return false;
            }

            if (m_achievements == null)
            {
                return false;
            }

            // Indices past the last group report failure instead of throwing.
            if (index >= m_achievements.Count)
            {
                return false;
            }

            panelItem.SetAchievements(m_achievements[index], index);

            panelItem.SetOnAccept(OnAccept);
            panelItem.CreateItems();

            return true;

        }

        /// <summary>
        /// 項目の数を通知（継承先で指示）
        /// </summary>
        protected override int GetItemCount()
        {
            // SetAchievements must run before the count is requested, because the field is
            // dereferenced here without a null check.
            return m_achievements.Count;
        }

        public void SetAchievements(Dictionary<int, List<AchievementVO>> values)
        {
            // The comparison a.Key - b.Key orders groups by ascending key, so keys {3, 1} put key
            // 1's group at row 0.
            m_achievements = Utils.ToSortList(values, (a, b) => { return a.Key - b.Key; });
        }

        public void SetOnAccept(Action<AchievementVO> value)
        {
            m_onAccept = value;
        }

        /// <summary>
        /// The stored callback is read at tap time, so SetOnAccept can be called after the panels
        /// are already built.
        /// </summary>
        void OnAccept(AchievementVO achievement)
        {
            MyMonoBehaviour.SafePerform(m_onAccept, achievement);
        }
    }
}
