/*
 * Hides off-screen rows of a vertical scroll view. It sits on the content object whose parent
 * holds the ScrollRect and caches the direct children at Awake. Whenever the vertical normalized
 * position changes, it activates or deactivates each row's own children depending on whether the
 * row's world y lies inside a band derived from m_displayHeight. The rows themselves stay active,
 * so layout spacing is kept, and UpdateContents asks for the child list to be re-read on the next
 * Update.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Core;

namespace Game.View.Common
{
    /// <summary>
    /// スクロールビュー 上下
    /// </summary>
    public class ScrollComponentsManager : Game.Common.MyMonoBehaviour
    {
        private ScrollRect m_scrollRect = null;

        /// <summary>
        /// 1スクロール時に変わる量
        /// </summary>
        [SerializeField] private float m_lineHeight;

        /// <summary>
        /// 表示領域の高さ
        /// </summary>
        [SerializeField] private float m_displayHeight;

        /// <summary>
        /// 間隔
        /// </summary>
        private float m_spacing;

        /// <summary>
        /// 子レイアウトリスト
        /// </summary>
        List<GameObject> m_contents = new List<GameObject>();

        /// <summary>
        /// 強制更新
        /// </summary>
        private bool m_forceUpdate = false;

        /// <summary>
        /// Starting at -1 makes the first Update recalculate visibility whenever the scroll
        /// position reads any other value.
        /// </summary>
        private float m_preNormalizedPosition = -1f;

        void Awake()
        {
            // With no parent or no ScrollRect on it, m_scrollRect stays null and Update does
            // nothing.
            var scrollRectTransform = transform.parent;

            // 親要素が存在しない場合は除外
            if(scrollRectTransform == null) return;

            // スクロールビューコンポーネントの取得
            m_scrollRect = scrollRectTransform.GetComponent<ScrollRect>();

            // スクロールビュー（Contents）内のリストタイル取得
            foreach (Transform child in transform)
            {
                m_contents.Add(child.gameObject);
            }

            // レイアウト取得
            HorizontalOrVerticalLayoutGroup layoutGroup = gameObject.GetComponent<HorizontalOrVerticalLayoutGroup>();

            if (layoutGroup  != null)
            {
                // 間隔を取得
                m_spacing = layoutGroup.spacing;
            }
        }

        void Update()
        {
            if(m_scrollRect == null || m_contents.Count == 0)
            {
                // スクロールビューコンポーネントが見つからなかった場合、スクロールリストが空だった場合はスルー
                return;
            } 

            if (m_preNormalizedPosition != m_scrollRect.verticalNormalizedPosition) 
            {
                CalcDesplayContents();
            }

            // The list refresh runs after visibility was computed, so rows added here get their
            // visibility only on the next position change.
            if(m_forceUpdate)
            {
                // リスト更新
                m_contents.Clear();
                foreach (Transform child in transform)
                {
                    m_contents.Add(child.gameObject);
                }

                m_forceUpdate = false;
            }

            m_preNormalizedPosition = m_scrollRect.verticalNormalizedPosition;
            
        }

        /// <summary>
        /// コンテンツリストを更新
        /// </summary>
        public void UpdateContents()
        {
            m_forceUpdate = true;
        }

        /// <summary>
        /// 表示するコンテンツを計算
        /// </summary>
        private void CalcDesplayContents()
        {
            foreach(var content in m_contents)
            {
                // 表示しているかチェック
                var isHit = Hittest(content, m_lineHeight + m_spacing);

                // 子オブジェクトを表示
                foreach (Transform components in content.transform)
                {
                    components.gameObject.SetActive(isHit);
                }
            }
        }

        /// <summary>
        /// ヒットチェック
        /// </summary>
        /// <param name="content"></param>
        /// <param name="contentHeight"></param>
        /// <returns></returns>
        private bool Hittest(GameObject content, float contentHeight )
        {
            // The band's top is contentHeight/2 + m_displayHeight/4 and its bottom is top -
            // m_displayHeight - contentHeight. For example, lineHeight 100, spacing 10 and display
            // 800 give a height of 110, a top of 255 and a bottom of -655, both exclusive.
            var childPos = content.transform.position;

            // 描画対象区間の上端
            var scrlollLine = contentHeight * 0.5f + m_displayHeight * 0.25f;

            // y座標の描画対象区間に収まっているかチェックを行う
            if( childPos.y < scrlollLine && childPos.y > scrlollLine - m_displayHeight - contentHeight)
            {
                return true;
            }

            return false;
        }
    }
}
