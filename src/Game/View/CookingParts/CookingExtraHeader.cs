/*
 * Drives the header for the lives-based cooking mode. It shows the completed-customer count and
 * one life or miss marker per failed delivery. While started, Update adds real elapsed time scaled
 * by the cooking time scale. Once misses reach the number of lives, it stops and reports time-up
 * through the finish callback. StartCooking resets the counters and starts timing, and SetRecordVO
 * must come before AddPerfect because the score update reads the record.
 */
using Core;
using Game.Common;
using Game.Lib;
using Game.VO;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Game.View.CookingParts
{
    public class CookingExtraHeader : ICookingHeader
    {
        [SerializeField] private Text m_customerCountText;
        [SerializeField] private List<GameObject> m_lifes;
        [SerializeField] private List<GameObject> m_misses;
        [SerializeField] private Transform m_deliveriedEffectArrivalPoint;

        private CookingRecordVO m_recordVO = null;
        private float m_totalTime = 0.0f;
        private bool m_isStart = false;
        private int m_preCustomerCount = 0;
        private MyMonoBehaviour.Callback m_onFinish = null;
        private int m_missCount = 0;
        private bool m_isTimeup = false;
        private MyMonoBehaviour.Callback m_onMenu = null;

        public CookingExtraHeader() : base() {
        }

        /// <summary>
        /// Shows the record's completed count right away, before any AddPerfect calls arrive.
        /// </summary>
        public override void SetRecordVO(CookingRecordVO value) {
            m_recordVO = value;
            SetScore(m_recordVO.GetCompleteCustomerCount());
        }

        public override void SetOnFinish(MyMonoBehaviour.Callback onFinish) {
            m_onFinish = onFinish;
        }

        public override bool IsTimeUp() {
            return m_isTimeup;
        }

        public override void SetOnMenu(MyMonoBehaviour.Callback onMenu) {
            m_onMenu = onMenu;
        }

        // ---------------------------------------------------------------

        private float m_preRealTime = 0.0f;

        /// <summary>
        /// Uses realtimeSinceStartup differences, so pausing Time.timeScale does not affect it;
        /// only the cooking time scale does. For example, 0.02 s real at a scale of 1.5 adds 0.03
        /// s.
        /// </summary>
        private void Update() {
            if (m_isStart == false) {
                return;
            }

            var realRealTime = Time.realtimeSinceStartup;
            var diffRealTime = realRealTime - m_preRealTime;
            m_preRealTime = realRealTime;
            m_totalTime += diffRealTime * GameUtils.GetCookingTimeScale();

            if (m_missCount >= m_lifes.Count) {
                // m_isStart is cleared before onFinish is called, so the finish check and callback
                // run only once.
                m_isStart = false;
                m_isTimeup = true;
                SafePerform(m_onFinish);
            }
        }

        /// <summary>
        /// Hides the first life still shown and reveals the first hidden miss marker. The counter
        /// still increases when no markers are left.
        /// </summary>
        public override void DeliveryFailed() {
            m_missCount++;
            foreach (var life in m_lifes) {
                if (life.activeSelf) {
                    life.SetActive(false);
                    break;
                }
            }
            foreach (var miss in m_misses) {
                if (miss.activeSelf == false) {
                    miss.SetActive(true);
                    break;
                }
            }
        }

        public override void AddPerfect() {
            UpdateScore();
        }

        /// <summary>
        /// Moves the shown count up by one per call. It stops only once the shown count is already
        /// above the record's completed count.
        /// </summary>
        private void UpdateScore() {
            if (m_preCustomerCount > m_recordVO.GetCompleteCustomerCount()) {
                return;
            }
            m_preCustomerCount++;
            SetScore(m_preCustomerCount);
        }

        public override void StartCooking() {
            m_totalTime = 0;
            m_preRealTime = Time.realtimeSinceStartup;
            m_isStart = true;
            m_isTimeup = false;
            m_preCustomerCount = 0;
            m_missCount = 0;
        }

        public override float GetClearTime() {
            return m_totalTime;
        }

        private void SetScore(int v) {
            SetText(m_customerCountText, Utils.ZeroPadding(v, 2));
        }

        // ---------------------------------------------

        public override Vector3 GetPerfectPosition() {
            // Falls back to the origin when no arrival point is assigned.
            if (m_deliveriedEffectArrivalPoint != null) {
                return m_deliveriedEffectArrivalPoint.position;
            }
            return Vector3.zero;
        }

        /// <summary>
        /// Returns the first life still shown, which is the one DeliveryFailed hides next, or the
        /// origin when none are left.
        /// </summary>
        public override Vector3 GetMissEffectPosition() {
            foreach (var life in m_lifes) {
                if (life.activeSelf) {
                    return life.transform.position;
                }
            }
            return Vector3.zero;
        }

        // ---------------------------------------------

        public override void OnMenu() {
            // Menu requests are ignored unless cooking has started and has not yet ended.
            if (m_isStart == false) {
                return;
            }

            SafePerform(m_onMenu);
        }
    }

}
