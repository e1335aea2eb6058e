/*
 * Shows a scrolling list of menu cards as panels, red for special cards and blue for the others,
 * with counts of collected special and normal lottery cards. Setting the cards rebuilds the panels
 * and looks for the first new card. If one exists, a supplied callback opens its get window, and
 * ShowGetMenuCardListEffect later scrolls to that card's panel, plays its effect, forwards the
 * panel's reward callbacks as named events and recounts. Both the no-new-card path and the list
 * effect end in FinishedAllEffects, which either asks for location and Bluetooth settings or
 * raises FIRST_OPEN_WINDOW, held back until the open animation has finished. A block counter
 * decides whether realtime stamps are accepted.
 */
using Core;
using Game.Common;
using Game.VO;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace Game.View.MdCollabo.Stamp
{
    public class MdMenuCardWindow : BasePopup
    {
        /// <summary>
        /// These are event names passed to Call or SafePerformButton for the owner of the window to
        /// handle.
        /// </summary>
        public static readonly string FINISHED_OPEN_ANIMATION = "FINISHED_OPEN_ANIMATION";
        public static readonly string STARTED_CLOSE_ANIMATION = "STARTED_CLOSE_ANIMATION";
        public static readonly string SHOW_ENVIROMENT_SETTINGS = "SHOW_ENVIROMENT_SETTINGS";
        public static readonly string SHOW_UNSUPPORTED = "SHOW_UNSUPPORTED";
        public static readonly string SHOW_GET_GEM_100 = "SHOW_GET_GEM_100";
        public static readonly string SHOW_GET_GEM_200 = "SHOW_GET_GEM_200";
        public static readonly string SHOW_GET_LOTTERY_TICKET = "SHOW_GET_LOTTERY_TICKET";
        public static readonly string SHOW_GET_LOTTERY_SPECIAL_TICKET = "SHOW_GET_LOTTERY_SPECIAL_TICKET";
        public static readonly string SHOW_DESCRIPTION = "SHOW_DESCRIPTION";
        public static readonly string SHOW_REWARD = "SHOW_REWARD";
        public static readonly string ON_CLOSE = "ON_CLOSE";
        public static readonly string FIRST_OPEN_WINDOW = "FIRST_OPEN_WINODW";

        /// <summary>
        /// Set by Open and cleared when a window is destroyed, so GetCurrentWindow returns null
        /// before Open or after destruction.
        /// </summary>
        private static MdMenuCardWindow s_currentWindow;
        [SerializeField] private GameObject m_bluePanelPrefab;
        [SerializeField] private GameObject m_redPanelPrefab;
        [SerializeField] private Transform m_panelParent;
        [SerializeField] private Text m_specialLotteryCountText;
        [SerializeField] private Text m_lotteryCountText;
        [SerializeField] private GameObject m_arrawUp;
        [SerializeField] private GameObject m_arrawDown;
        [SerializeField] private GameObject m_dummyBeacon;
        private Action<MdCollaboMenuCardVO> m_showGetMenuCardWindow;
        private List<MdCollaboMenuCardVO> m_menuCards = new List<MdCollaboMenuCardVO>();
        private List<MdMenuCardPanel> m_menuCardPanels = new List<MdMenuCardPanel>();
        private MdCollaboMenuCardVO m_getMenuCard;
        private MdMenuCardPanel m_completePanel;
        /// <summary>
        /// Counts outstanding StopRealtimeStamp calls; realtime stamps are accepted only while it
        /// is 0.
        /// </summary>
        private int m_realtimeStampBlockCounter = 0;
        private MdCollaboMenuCardVO m_completeMenucard;
        private bool m_isOpened = false;
        /// <summary>
        /// Holds actions queued by FinishedAllEffects before the open animation ended;
        /// FinishedOpenAnimation runs them and clears the list.
        /// </summary>
        private List<Callback> m_callOpenedFuncs = new List<Callback>();

        public static GameObject Build()
        {
            return Build("Prefab/MdStampUI/MdMenuCardWindow");
        }

        public static MdMenuCardWindow GetCurrentWindow()
        {
            return s_currentWindow;
        }

        public void Open()
        {
            this.PlayOpenAnimation();
            s_currentWindow = this;
        }

        protected override void OnDestroy()
        {
            s_currentWindow = null;
            base.OnDestroy();
        }

        /// <summary>
        /// Replaces the card list, rebuilds every panel and then starts the new-card check; this
        /// order lets the check see the rebuilt panels.
        /// </summary>
        public void SetMenuCards(List<MdCollaboMenuCardVO> list)
        {
            m_menuCards = list;
            SetList();
            ShowGetMenuCardEffect();
        }

        /// <summary>
        /// Refreshes the panels built by the last SetMenuCards instead of rebuilding them, then
        /// runs the new-card check again.
        /// </summary>
        public void UpdateMenuCards(List<MdCollaboMenuCardVO> list)
        {
            UpdateList();
            ShowGetMenuCardEffect();
        }

        public void SetShowGetMenuCardWindow(Action<MdCollaboMenuCardVO> v)
        {
            m_showGetMenuCardWindow = v;
        }

        private void SetList()
        {
            int count = 0;
            int lotteryCount = 0;
            int specialLotteryCount = 0;
            m_menuCardPanels.Clear();
            // Blocks realtime stamps while the list is rebuilt; the delayed RunRealtimeStamp at
            // the end of this method releases the block one second later.
            this.StopRealtimeStamp();
            m_panelParent.RemoveAllChildren();
            foreach (var v in m_menuCards)
            {
                if (v == null)
                {
                    continue;
                }
                bool isSpecial = v.IsSpecial();
                // New cards are left out of these counts, so the numbers rise only when
                // ShowGetMenuCardListEffect recounts with them included.
                if (!v.IsNew())
                {
                    if (isSpecial)
                    {
                        specialLotteryCount += v.IsCollected() ? 1 : 0;
                    }
                    else
                    {
                        lotteryCount += v.IsCollected() ? 1 : 0;
                    }

                }
                GameObject obj = (GameObject)GameObject.Instantiate((isSpecial == true ? m_redPanelPrefab : m_bluePanelPrefab), m_panelParent);
                if (obj == null)
                {
                    continue;
                }
                obj.transform.localPosition = new Vector3(0, 0, 0);
                MdMenuCardPanel panel = obj.GetComponent<MdMenuCardPanel>();
                // A prefab without the panel component is destroyed and skipped, and count is not
                // advanced, so the delays stay evenly spaced.
                if (panel == null)
                {
                    GameObject.Destroy(obj);
                    continue;
                }
                panel.SetMenuCardVO(v);
                // The argument grows by 0.1 for each panel added: 0, 0.1, 0.2 and so on.
                panel.UpdatePanel(count * 0.1f);
                m_menuCardPanels.Add(panel);
                count++;
            }
            this.SetText(m_specialLotteryCountText, specialLotteryCount);
            this.SetText(m_lotteryCountText, lotteryCount);
            DelayAndRun(1f, RunRealtimeStamp);
        }

        private void UpdateList()
        {
            int count = 0;
            // Panels are matched to cards by position, which lines up only when SetList skipped no
            // card; cards past the last panel are passed over.
            foreach (var v in m_menuCards)
            {
                if (m_menuCardPanels == null || m_menuCardPanels.Count <= count)
                {
                    count++;
                    continue;
                }
                MdMenuCardPanel panel = m_menuCardPanels[count];
                panel.UpdatePanel(0);
                count++;
            }
        }

        private void StopRealtimeStamp()
        {
            m_realtimeStampBlockCounter++;
        }

        public void RunRealtimeStamp()
        {
            // Floored at 0, so an extra Run cannot push the counter negative and cancel out a
            // later Stop.
            m_realtimeStampBlockCounter--;
            if (m_realtimeStampBlockCounter < 0)
            {
                m_realtimeStampBlockCounter = 0;
            }
        }

        public Boolean IsAcceptReadTimeStamp()
        {
            // True only when every StopRealtimeStamp has been matched by a RunRealtimeStamp; for
            // example, two stops and one run leave 1 and return false.
            return (m_realtimeStampBlockCounter == 0);
        }


        private void ShowGetMenuCardEffect()
        {
            m_getMenuCard = null;
            // Only the first new card in list order is picked.
            foreach (var v in m_menuCards)
            {
                if (v != null && v.IsNew())
                {
                    m_getMenuCard = v;
                    break;
                }
            }

            // With no new card, the get window and list effect are skipped and the closing step
            // runs at once.
            if (m_getMenuCard == null)
            {
                FinishedAllEffects();
                return;
            }

            ShowGetMenuCardWindow();
        }

        private void ShowGetMenuCardWindow()
        {
            SafePerform(m_showGetMenuCardWindow, m_getMenuCard);
            // Blocks realtime stamps while the get window is up; a later RunRealtimeStamp releases
            // the block, such as the one passed to SetDontGetCommodity.
            StopRealtimeStamp();
        }

        private IEnumerator UpdateScrollPosition(Game.Common.BasePopup.Callback callback)
        {
            int count = 0;
            // count ends as the index of the first new panel, or as the panel count when no panel
            // is new.
            foreach (var v in m_menuCardPanels)
            {
                if (v.IsNew())
                {
                    break;
                }
                count++;
            }
            if (count < m_menuCardPanels.Count)
            {
                // The index is clamped to 1..8 and the target y is (index-1)*150, so index 5 gives
                // 600, index 0 gives 0, and index 12 is clamped to 8 and gives 1050.
                if (count > 8)
                {
                    count = 8;
                }
                if (count <= 1)
                {
                    count = 1;
                }
                float addPositionY = (count - 1) * 150;
                Vector3 pos = m_panelParent.localPosition;
                // A tenth of the starting gap is added on each of the next 10 frames, so the list
                // lands on the target; for example, from y 100 to 600 it moves 50 per frame.
                float distance = (addPositionY - pos.y) * 0.1f;
                for (count = 0; count < 10; count++)
                {
                    yield return null;
                    pos.y += distance;
                    m_panelParent.localPosition = pos;
                }
            }
            // The callback runs whether or not the list scrolled.
            Game.Common.BasePopup.SafePerform(callback);
        }

        public void ShowGetMenuCardListEffect()
        {
            StartCoroutine(UpdateScrollPosition(() =>
            {
                // The first new panel is remembered for FinishedGetTicket and given the ticket,
                // gem and SetDontGetCommodity callbacks before its effect starts.
                foreach (var v in m_menuCardPanels)
                {
                    if (v.IsNew())
                    {
                        m_completePanel = v;
                        v.SetShowGetLotteryTicket(this.ShowGetLotteryTicket);
                        v.SetShowGetGem100(this.ShowGetGem100);
                        v.SetShowGetGem200(this.ShowGetGem200);
                        v.SetDontGetCommodity(RunRealtimeStamp);
                        v.ShowGetMenuCardListEffect();
                        break;
                    }
                }

                int count = 0;
                int lotteryCount = 0;
                int specialLotteryCount = 0;
                // Unlike SetList, this count includes new cards, so the shown counts now include
                // the card just obtained.
                foreach (var v in m_menuCards)
                {
                    if (v == null)
                    {
                        continue;
                    }
                    bool isSpecial = v.IsSpecial();
                    if (isSpecial)
                    {
                        specialLotteryCount += v.IsCollected() ? 1 : 0;
                    }
                    else
                    {
                        lotteryCount += v.IsCollected() ? 1 : 0;
                    }
                    count++;
                }
                this.SetText(m_specialLotteryCountText, specialLotteryCount);
                this.SetText(m_lotteryCountText, lotteryCount);

                // The closing step runs 1.5 seconds after the counts change.
                DelayAndRun(1.5f, FinishedAllEffects);
            }));
        }

        public void FinishedGetTicket()
        {
            if (m_completePanel == null)
            {
                return;
            }
            // Clearing the reference makes a second call do nothing until another list effect sets
            // a panel.
            m_completePanel.StampCompleted();
            m_completePanel = null;
        }

        private void ShowGetLotteryTicket(MdCollaboMenuCardVO menuCardVO)
        {
            // Remembered so that GetCompleteMenucardName can name the card after the ticket event
            // is raised.
            m_completeMenucard = menuCardVO;
            if (menuCardVO.IsSpecial())
            {
                this.Call(SHOW_GET_LOTTERY_SPECIAL_TICKET);
            }
            else
            {
                this.Call(SHOW_GET_LOTTERY_TICKET);
            }

        }

        public string GetCompleteMenucardName()
        {
            if (m_completeMenucard == null)
            {
                return string.Empty;
            }
            return m_completeMenucard.GetLotteryName();
        }

        public void ChangeScrollPosition(Vector2 vec2)
        {
            // The up arrow shows while y is below 0.95 and the down arrow while y is above 0.05,
            // so both show in the middle of the range.
            SetActive(m_arrawUp, vec2.y < 0.95f);
            SetActive(m_arrawDown, vec2.y > 0.05f);
        }

        private void ShowGetGem100(MdCollaboMenuCardVO menuCardVO)
        {
            this.Call(SHOW_GET_GEM_100);
        }

        private void ShowGetGem200(MdCollaboMenuCardVO menuCardVO)
        {
            this.Call(SHOW_GET_GEM_200);
        }

        private void FinishedAllEffects()
        {
            // When the settings prompt is raised, FIRST_OPEN_WINDOW is not raised at all.
            if (!CheckEnviromentSettings())
            {
                // Before the open animation has finished, the event is queued and then raised from
                // FinishedOpenAnimation.
                if (m_isOpened)
                {
                    this.Call(FIRST_OPEN_WINDOW);
                }
                else
                {
                    m_callOpenedFuncs.Add(() =>
                    {
                        this.Call(FIRST_OPEN_WINDOW);
                    });
                }
            }
        }

        private bool CheckEnviromentSettings()
        {
            // Unsupported Bluetooth skips the check entirely, so no settings prompt appears on
            // such devices.
            if (Bluetooth.IsUnsupported())
            {
                return false;
            }

            // Either location off or Bluetooth off is enough to raise the settings prompt.
            if (Location.IsStatusOff() || Bluetooth.IsOff())
            {
                SafePerformButton(SHOW_ENVIROMENT_SETTINGS);
                return true;
            }

            return false;
        }

        protected override void FinishedOpenAnimation()
        {
            if (m_windowAnimation == null)
            {
                return;
            }

            // The animation is stopped and disabled here, and OnClose enables it again.
            m_windowAnimation.Stop();
            m_windowAnimation.enabled = false;

            SetBackButton(OnClose);
            Call(FINISHED_OPEN_ANIMATION);
            // Set before the queue runs, so a queued action that reaches FinishedAllEffects calls
            // straight through instead of adding to the list being enumerated.
            m_isOpened = true;

            foreach (var v in m_callOpenedFuncs)
            {
                SafePerform(v);
            }
            m_callOpenedFuncs.Clear();
        }

        protected override void FinishedCloseAnimation()
        {
            Close(ON_CLOSE);
        }
        #region Buttons
        // 백키로 윈도우를 제거하도록 함
        public void OnClose()
        {
            // Without an animation, the window closes at once through Close() without the ON_CLOSE
            // name.
            if (m_windowAnimation == null)
            {
                Close();
                return;
            }

            // Listeners hear STARTED_CLOSE_ANIMATION before the animation is enabled;
            // FinishedCloseAnimation then closes with ON_CLOSE.
            Call(STARTED_CLOSE_ANIMATION);
            m_windowAnimation.enabled = true;
        }

        public void OnDescription()
        {
            Call(SHOW_DESCRIPTION);
            // Blocks realtime stamps while the description is shown; a matching RunRealtimeStamp
            // has to release it.
            StopRealtimeStamp();
        }

        public void OnReward()
        {
            Call(SHOW_REWARD);
            // This is the same block as in OnDescription, for the reward view.
            StopRealtimeStamp();
        }
        #endregion
    }
}
