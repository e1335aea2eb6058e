/*
 * Spins a ring of RouletteItem slots that cycle through caller-supplied image objects and numbers,
 * then slows them to a halt and fires a callback. SetItems and SetNumbers must come before
 * SetupRoulette, which creates the slots once and loads each one. StartRoulette plays the slots
 * and StopRoulette arms the deceleration. Each slot raises two animation events: the finish event
 * refills that slot from the shared cursor m_currentIndex, and the center event lowers the shared
 * speed and pushes it to every slot. When the stop countdown runs out, the speed becomes zero and
 * the stopped callback runs.
 */
using UnityEngine;
using UnityEngine.UI;
using Core;
using System.Collections.Generic;
using Game.Assets;
using Game.Common;

namespace Game.View.BingoParts
{
    public class Roulette : Game.Common.MyMonoBehaviour
    {
        [SerializeField]
        private GameObject m_spot;
        [SerializeField]
        private GameObject m_itemsParent;

        /// <summary>
        /// Number of slots created; with 4, the slot indices run 3, 2, 1, 0 in creation order.
        /// </summary>
        private int m_itemMaxCount = 4;
        private int m_stopIndex;
        private int m_stopCount;
        private float m_defaultSpeed = 1f;
        private float m_currentSpeed = 1f;
        private float m_acceleration;
        private bool m_isStopping;
        private MyMonoBehaviour.Callback m_onStoppedRoulette;
        private List<RouletteItem> m_rouletteItems = new List<RouletteItem>();

        /// <summary>
        /// Shared cursor into m_items and m_numbers. Each slot refill reads the number here, then
        /// GetNextItemImage advances it and wraps it to 0.
        /// </summary>
        private int m_currentIndex;
        private List<GameObject> m_items;
        private List<int> m_numbers;

        public void SetOnStoppedRoulette(MyMonoBehaviour.Callback value)
        {
            this.m_onStoppedRoulette = value;
        }

        public void SetupRoulette()
        {
            var prefab = GetPrefab("Prefab/Bingo/RouletteItem");
            if (prefab == null)
            {
                return;
            }

            this.m_acceleration = 0;
            this.m_currentSpeed = m_defaultSpeed;

            // RouletteItemを生成する
            if (this.m_rouletteItems.Count <= 0)
            {
                // Slots are created only while the list is empty, so a repeated setup reuses them.
                // A prefab copy without RouletteItem ends the loop early.
                for (int i = 0; i < this.m_itemMaxCount; i++)
                {
                    var g = GameObject.Instantiate(prefab);
                    var item = GetComponent<RouletteItem>(g, true);
                    if (item == null)
                    {
                        break;
                    }
                    item.SetIndex(this.m_itemMaxCount - 1 - i);
                    item.SetCount(this.m_itemMaxCount);
                    SetParent(g, m_itemsParent, false);
                    this.m_rouletteItems.Add(item);
                }
            }

            // 初期化
            Utils.MultipleCall<RouletteItem>(SetupRoulette, this.m_rouletteItems);
        }

        private void SetupRoulette(RouletteItem item)
        {
            var sampleAnimationEventListeners = new Dictionary<string, MyMonoBehaviour.Callback>(){
				{Game.View.Common.AnimationEventHandler.FINISH_HANDLE, () => OnFinishRouletteItem(item)},
				{RouletteItem.CENTER_HANDLE, () => OnCenterRouletteItem(item)}
			};
            m_isStopping = false;
            item.SetListeners(sampleAnimationEventListeners);
            item.SetSpeed(m_currentSpeed);

            // The number is read before GetNextItemImage moves the cursor, so the number and the
            // image come from the same position.
            if (m_numbers != null && m_currentIndex < m_numbers.Count)
            {
                item.SetNumber(m_numbers[m_currentIndex]);
            }
            item.SetImage(GetNextItemImage());
            item.SetupRoulette();
        }


        public void StartRoulette()
        {
            m_isStopping = false;

            Utils.MultipleCall<RouletteItem>(StartRoulette, this.m_rouletteItems);
        }

        public void StopRoulette(int index)
        {
            m_isStopping = true;
            m_stopIndex = index;
            // With 8 items, cursor 2 and target 5, |2 - 13| % 8 + 3 = 6. With cursor 5 and target
            // 5 the result is 0 + 3 = 3, which is at most 4, so it becomes 11. m_items must be set
            // and non-empty here.
            m_stopCount = (Mathf.Abs(m_currentIndex - (m_stopIndex + m_items.Count)) % m_items.Count) + 3;
            if (m_stopCount <= m_itemMaxCount)
            {
                m_stopCount += m_items.Count;
            }

            // The stop count is at least 3, so this never divides by zero. With 6 center events
            // the speed drops by 1/6 each time and is near zero on the last one, where it is set
            // to exactly 0.
            this.m_acceleration = -m_defaultSpeed / m_stopCount;
            Utils.MultipleCall<RouletteItem>(StopRoulette, this.m_rouletteItems);
        }

        private void OnStoppedRoulette()
        {
            MyMonoBehaviour.SafePerform(m_onStoppedRoulette);
        }

        private void StartRoulette(RouletteItem rouletteItem)
        {
            if (rouletteItem == null)
            {
                return;
            }
            rouletteItem.StartRoulette();
        }

        private void StopRoulette(RouletteItem rouletteItem)
        {
        }

        private void OnFinishRouletteItem(RouletteItem rouletteItem)
        {
            if (m_numbers != null && m_currentIndex < m_numbers.Count)
            {
                rouletteItem.SetNumber(m_numbers[m_currentIndex]);
            }
            rouletteItem.SetImage(GetNextItemImage());
        }

        private void OnCenterRouletteItem(RouletteItem rouletteItem)
        {
            // Every slot's center event counts, so m_stopCount counts slots passing the center
            // rather than whole turns. The new speed goes to all slots to keep them in step.
            if (m_isStopping)
            {
                m_currentSpeed += m_acceleration;
                m_stopCount--;
                if (m_stopCount <= 0)
                {
                    m_currentSpeed = 0;
                    OnStoppedRoulette();
                }
            }

            Utils.MultipleCall<RouletteItem>((item) =>
            {
                item.SetSpeed(this.m_currentSpeed);
            }, this.m_rouletteItems);
        }

        /// <summary>
        /// Returns the Image on the object at the cursor and advances the cursor with wraparound;
        /// with 3 items the order is 0, 1, 2, 0. Returns null after an assert when no items are set
        /// or the cursor lies beyond the list.
        /// </summary>
        private Image GetNextItemImage()
        {
            if (m_items == null)
            {
                DebugAssert("GetNextItem null");
                return null;
            }
            if (m_currentIndex >= m_items.Count)
            {
                DebugAssert("GetNextItem null");
                return null;
            }
            var item = m_items[m_currentIndex];
            m_currentIndex++;
            if (m_currentIndex >= m_items.Count)
            {
                m_currentIndex = 0;
            }
            return GetComponent<Image>(item, false);
        }

        public void SetNumbers(List<int> values)
        {
            this.m_numbers = values;
        }

        public void SetItems(List<GameObject> values)
        {
            this.m_items = values;
        }
    }
}
