/*
 * Recycling list where the virtual methods supply the panel prefab, the item count and SetParam.
 * Create instantiates only enough panels to cover the view and stores them in m_panels, keyed by
 * item index. Each Update reads the scroll position, works out the first index to show, and moves
 * panels that fell outside the window to missing indices inside it, refilling them through
 * SetParam. Update does nothing until Create has run.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Game.View.Common
{
    /// <summary>
    /// スクロールリスト
    /// </summary>
	public class ScrollList : Game.Common.MyMonoBehaviour 
	{
		public enum DIRECTION
		{
			VERTICAL,
			HORIZONTAL,
		}
		[SerializeField] private DIRECTION m_direction;
		[SerializeField] private bool m_isCenter;
		[SerializeField] private float m_offset;
        /// <summary>
        /// In centered mode, m_offset and m_redundancy are each subtracted from half the display
        /// size instead of being used directly.
        /// </summary>
        [SerializeField] private float m_redundancy;

		private ScrollRect m_scrollRect;
		private RectTransform m_rectTransform;
		private RectTransform m_content;
		private int m_currentStartIndex;
		private int m_viewCount;
		private float m_itemSize;
		private float m_position;
		/// <summary>
		/// Maps each item index to the panel showing it. A panel whose SetParam fails is destroyed
		/// instead of stored, so the pool can shrink.
		/// </summary>
		private Dictionary<int, GameObject> m_panels = new Dictionary<int, GameObject>();
		private bool m_created = false;

		public void Create()
		{
			CreatePanels();
			m_created = true;
		}

		/// <summary>
		/// Stores a clamped start index that CreatePanels builds from, and scrolls the content to
		/// index times the item size.
		/// </summary>
		public void SetTopItem(int index)
		{
			m_currentStartIndex = Mathf.Clamp(index, 0, GetMaxStartIndex());
			SetPosition(index * GetItemSize());
		}

		void Update()
		{
			if (!m_created)
			{
				return;
			}

			m_position = GetPosition();

			int startIndex = GetStartIndex();
			m_currentStartIndex = startIndex;

			float startTime = Time.realtimeSinceStartup;
			// Each pass moves at most one panel: the first out-of-window panel goes to the lowest
			// missing index in the window. Passes repeat until no panel lies outside. The
			// 0.05-second real-time check bounds each frame's work, including passes that move
			// nothing.
			while(true)
			{
				int removeIndex = GetRemovePanelIndex(startIndex);
				if (removeIndex == -1)
				{
					break;
				}

				for(int i = startIndex; i < startIndex + m_viewCount; i++)
				{
					if (i >= GetItemCount())
					{
						break;
					}

					GameObject existGo = null;
					if (m_panels.TryGetValue(i, out existGo))
					{
						continue;
					}

					GameObject removeGo = null;
					if (!m_panels.TryGetValue(removeIndex, out removeGo))
					{
						break;
					}

					m_panels.Remove(removeIndex);
					AddPanel(i, removeGo);
					SortPanels();
					break;
				}

				if (Time.realtimeSinceStartup - startTime > 0.05f)
				{
					break;
				}
			}
		}

		private int GetRemovePanelIndex(int startIndex)
		{
			foreach(int index in m_panels.Keys)
			{
				if (index < startIndex)
				{
					return index;
				}

				if (index >= startIndex + m_viewCount)
				{
					return index;
				}
			}

			return -1;
		}

		private int GetStartIndex()
		{
			// For example, item size 100, offset 50 and position 730 give 7 minus (150/100 = 1),
			// which is 6, then clamped between 0 and GetMaxStartIndex.
			return Mathf.Clamp((int)(m_position / m_itemSize) - (int)((GetOffset() + m_itemSize) / m_itemSize), 0, GetMaxStartIndex()); 
		}

		protected void CreatePanels()
		{
			GameObject prefab = GetPanelPrefab();

			RectTransform content = GetContent();

			VerticalLayoutGroup vlg = GetComponent<VerticalLayoutGroup>(content);
			ContentSizeFitter sizeFitter = GetComponent<ContentSizeFitter>(content);
			// Turning off the layout group and size fitter on the content keeps them from
			// overriding the manual panel positions and content size set here.
			SetEnable(vlg, false);
			SetEnable(sizeFitter, false);

			float displaySize = GetDisplaySize();
			m_itemSize = GetItemSize();
			m_viewCount = GetViewCount();
			// Content length is all items, minus one view, plus offset and redundancy. For
			// example, 25 items of 100, display 800, offset 50 and redundancy 0 give 1750.
			SetContentSize(m_itemSize * GetItemCount() - displaySize + GetOffset() + GetRedundancy());

			DestroyPanels();
			// A null prefab stops creation and leaves no panels, since the old ones were already
			// destroyed.
			for(int i = m_currentStartIndex; i < m_currentStartIndex + m_viewCount; i++)
			{
				if (prefab == null)
				{
					return;
				}

				GameObject go = (GameObject)Instantiate(prefab, Vector3.zero, Quaternion.identity);
				SetParent(go, content, false);
				AddPanel(i, go);
			}
		}

		private void AddPanel(int index, GameObject go)
		{
			// Panels are centered in their slot. For example, index 3, size 100 and offset 50 give
			// y = -300 - 50 - 50 = -400.
			SetLocalPositionY(go, - index * m_itemSize - m_itemSize * 0.5f - GetOffset());

			if (!SetParam(index, go))
			{
				Destroy(go);
				return;
			}

			if (m_panels == null)
			{
				m_panels = new Dictionary<int, GameObject>();
			}

            m_panels.Add(index, go);
		}

		private void SortPanels()
		{
			if (m_panels == null)
			{
				return;
			}

			List<int> keys = new List<int>(m_panels.Keys);
			keys.Sort();
			foreach(int key in keys)
			{
				// Walking the keys in ascending order and placing each panel at index Count-1
				// leaves the panels ordered by item index in the hierarchy.
				SetSiblingIndex(m_panels[key], m_panels.Count - 1);
			}
		}

		protected void DestroyPanels()
		{
			foreach(GameObject panel in m_panels.Values)
			{
				Destroy(panel);
			}

			m_panels.Clear();
		}

		protected int GetPanelCount()
		{
			if (m_panels == null)
			{
				return 0;
			}

			return m_panels.Count;
		}

		private int GetMaxStartIndex()
		{
			// For example, 25 items with a view count of 10 give 15, and fewer items than the view
			// count give 0.
			return Mathf.Max(0, GetItemCount() - GetViewCount());
		}

		private float GetPosition()
		{
			ScrollRect scrollRect = GetScrollRect();
			if (scrollRect == null)
			{
				return 0.0f;
			}

			return m_direction == DIRECTION.VERTICAL ? scrollRect.content.anchoredPosition.y : scrollRect.content.anchoredPosition.x;
		}

		private void SetPosition(float value)
		{
			ScrollRect scrollRect = GetScrollRect();
			if (scrollRect == null)
			{
				return;
			}

			Vector2 pos = scrollRect.content.anchoredPosition;
			if (m_direction == DIRECTION.VERTICAL)
			{
				pos.y = value;
			}
			else
			{
				pos.x = value;
			}

			scrollRect.content.anchoredPosition = pos;
		}

		private float GetDisplaySize()
		{
			RectTransform rectTransform = GetRectTransform();
			if (rectTransform == null)
			{
				return 0.0f;
			}

			return m_direction == DIRECTION.VERTICAL ? rectTransform.rect.height : rectTransform.rect.width;
		}

		/// <summary>
		/// Reads the prefab LayoutElement's min height or min width, depending on direction;
		/// without a LayoutElement the size is 0.
		/// </summary>
		private float GetItemSize()
		{
			LayoutElement element = GetComponent<LayoutElement>(GetPanelPrefab(), false);
			if (element == null)
			{
				return 0.0f;
			}

			return m_direction == DIRECTION.VERTICAL ? element.minHeight : element.minWidth;
		}

		private int GetViewCount()
		{
			// The two extra panels cover rows that are partly visible at both ends. For example,
			// display 800 and item size 100 give 10.
			return Mathf.CeilToInt(GetDisplaySize() / GetItemSize()) + 2;
		}

		private ScrollRect GetScrollRect()
		{
			if (m_scrollRect == null)
			{
				m_scrollRect = GetComponent<ScrollRect>();
			}

			return m_scrollRect;
		}

		private RectTransform GetRectTransform()
		{
			if (m_rectTransform == null)
			{
				m_rectTransform = GetComponent<RectTransform>();
			}

			return m_rectTransform;
		}

		private RectTransform GetContent()
		{
			if (m_content == null)
			{
				ScrollRect scrollRect = GetScrollRect();
				if (scrollRect == null)
				{
					return null;
				}

				m_content = scrollRect.content;
			}

			return m_content;
		}

		private void SetContentSize(float value)
		{
			RectTransform content = GetContent();
			if (m_direction == DIRECTION.VERTICAL)
			{
				SetSizeDeltaY(content, value);
			}
			else
			{
				SetSizeDeltaX(content, value);
			}
		}

		private RectTransform GetViewport()
		{
			ScrollRect scrollRect = GetScrollRect();
			if (scrollRect == null)
			{
				return null;
			}

			return scrollRect.viewport;
		}

        /// <summary>
        /// パネルのプレハブ
        /// </summary>
        /// <returns></returns>
		protected virtual GameObject GetPanelPrefab()
		{
			return null;
		}

        /// <summary>
        /// パネルにパラメータを設定
        /// </summary>
        /// <param name="index"></param>
        /// <param name="go"></param>
        /// <returns></returns>
		protected virtual bool SetParam(int index, GameObject go)
		{
			return false;
		}

        /// <summary>
        /// 項目数
        /// </summary>
        /// <returns></returns>
		protected virtual int GetItemCount()
		{
			return 0;
		}

		private float GetOffset()
		{
			// For example, centered mode with display 800 and m_offset 50 gives 350.
			return m_isCenter ? GetDisplaySize() * 0.5f - m_offset : m_offset;
		}

		private float GetRedundancy()
		{
			return m_isCenter ? GetDisplaySize() * 0.5f - m_redundancy : m_redundancy;
		}
	}
}
