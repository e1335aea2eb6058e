/*
 * Shows a horizontally scrolling list of upgrade panels, with one panel built for each visible
 * upgrade, and slides the list so a chosen panel lands at the pickup position. The owner sets shop
 * progress, shop master and callbacks first. Then SetUpgrades or UpgradeList filters and sorts the
 * upgrades and starts a coroutine that builds the panels, one per frame unless forced. Update
 * drops the current pickup when the touch is released or the list moves. Selecting a panel runs
 * Pickout then Pickup, which tweens the content through ForceChangeListPosition. RemovePanels
 * fades the panels and destroys them later, and the m_isCreating and m_isRemoving flags keep
 * creation and removal from overlapping.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Core;
using Game.VO;
using Game.Common;

namespace Game.View.UpgradeParts
{
    /// <summary>
    /// スクロールパネル用のリストをコントロールするやつ
    /// </summary>
    public class ScrollPanelController : BaseView
    {
        #region Member

        /// <summary>
        /// Panels are parented under this object. Its local x is the list position that Update and
        /// IsStopList read and ForceChangeListPosition writes.
        /// </summary>
        [SerializeField]
        private GameObject       m_content; // 表示 Content
        [SerializeField]
        private ScrollRect       m_rect; // スクロールするrect

        /// <summary>
        /// This is invoked by OnUpgrade with the upgraded VO. Selecting a panel only triggers the
        /// pickup.
        /// </summary>
        private System.Action<UpgradeVO> m_onSelect; // 選択時のコールバック

        private System.Action<UpgradeVO> m_upgradeFinish; // 強化が完了したときのコールバック

        private MyMonoBehaviour.Callback m_onCharge; // チャージのコールバック

        private MyMonoBehaviour.Callback m_updateList; // リストを更新したときのコールバック

        private GameObject m_pickupPanel = null; // 現在ピックアップされているパネル
        /// <summary>
        /// Pickout sets this just before clearing m_pickupPanel. Pickup reads it to add the
        /// half-width offset when the selection moves to another panel.
        /// </summary>
        private GameObject m_prevPickupPanel = null; // 前にピックアップされたパネル

        /// <summary>
        /// Update compares the current content x against this value to detect scrolling.
        /// ForceChangeListPosition also overwrites it with each tweened value.
        /// </summary>
        private float m_preListPosition = 0f; // 前フレームのリスト位置

        /// <summary>
        /// Becomes true after a successful Pickup. Pickout clears it, and so does the delay that
        /// runs after panel creation.
        /// </summary>
        private bool m_pickup = false; // ピックアップ中かどうか

        private float m_defaultDecelerationRate = 0f; // デフォルトの減速率

        private ShopProgressVO m_shopProgress;

        private ShopMasterVO m_shopMaster;

        private List<UpgradeVO> m_upgrades = new List<UpgradeVO>(); // 強化情報リスト

        private List<GameObject> m_panels = new List<GameObject>(); // パネルリスト

        /// <summary>
        /// Holds whether a touch or the left mouse button was down in the last Update, so the next
        /// frame can detect a release.
        /// </summary>
        private bool m_isTouch;

        /// <summary>
        /// Stays true for 0.2 s after Pickup, the same length as the snap tween, so a release
        /// during the snap does not drop the pickup.
        /// </summary>
        private bool m_isPickingup; // ピックアップ演出中？

        /// <summary>
        /// Set by OnUpgrade or OnUpgradeFinish. OnCompleteUpgrade refreshes this panel and then
        /// clears it.
        /// </summary>
        private ScrollPanel m_upgradePanel; // 強化を行ったパネル

        private bool m_isRemoving;

        private bool m_isCreating;

        /// <summary>
        /// Kept so that RemovePanels can stop a build that is still running.
        /// </summary>
        private Coroutine m_createCoroutine;

        #endregion

        #region BaseView

        override protected void Initialize()
        {
            // Update and the positioning methods use both fields with no null checks, so the view
            // removes itself when either is missing.
            if (m_content == null || m_rect == null)
            {
                Destroy(this.gameObject);
                return;
            }

            // Saved because Pickup sets the rate to 0. Pickout and the post-creation delay restore
            // it from here.
            m_defaultDecelerationRate = m_rect.decelerationRate;
        }

        #endregion

        #region MonoBehaviour

        void Update()
        {
            // The previous frame's state is kept before it is overwritten, so a down-then-up
            // change can be seen as a release.
            var isTouch = m_isTouch;

            if (Input.touchCount > 0 || Input.GetMouseButton(0))
            {
                m_isTouch = true;
            }
            else
            {
                m_isTouch = false;
            }

            // Releasing the touch while a panel is picked up drops it, unless the snap tween is
            // still running.
            if (m_pickup && isTouch && !m_isTouch && !m_isPickingup)
            {
                Pickout();
            }

            // Moving 3 or more units in one frame also drops the pickup. Pickout copies
            // m_pickupPanel into m_prevPickupPanel before returning, so a second moving frame
            // leaves m_prevPickupPanel null.
            if (!IsStopList())
            {
                Pickout();
            }

            // Recorded last, so the next IsStopList measures exactly one frame of motion.
            m_preListPosition = m_content.transform.localPosition.x;
        }

        #endregion

        #region Private Method

        /// <summary>
        /// ピックアップ
        /// </summary>
        /// <param name="target">Target.</param>
        private void Pickup(GameObject target = null)
        {
            // Clearing this means the tap that chose the panel is not seen as a release in the
            // next Update.
            m_isTouch = false;

            m_pickupPanel = target;
            // 選択されていなかったら中心にあるパネルをピックアップする
            if (m_pickupPanel == null)
            {
                // When called without a target, the panel whose world x is closest to 0 is used.
                m_pickupPanel = this.FindCenterPanel();
            }

            if (m_pickupPanel == null)
            {
                return;
            }

            var scrollPanel = m_pickupPanel.GetComponent<ScrollPanel>();
            // With no ScrollPanel, m_pickupPanel stays assigned but m_pickup remains false.
            if (scrollPanel == null)
            {
                return;
            }
            scrollPanel.Pickup();

            m_pickup = true;

            var panelPos    = scrollPanel.GetCurrentPosX();
            var contentPosX = m_content.transform.localPosition.x;

            // ピックアップ位置調整
            var diffX   = contentPosX - panelPos;
            // The target content x is contentPosX - panelPos, which moves the panel to the pickup
            // spot. For example, content 100 and panel 300 give -200. When the selection changes,
            // diffX - contentPosX equals -panelPos, so a panel with positive x gets half the
            // default minimum width added. With width 200, the target becomes -100.
            if (m_prevPickupPanel != null && m_prevPickupPanel != m_pickupPanel)
            {
                if (diffX - contentPosX < 0f)
                {
                    diffX += scrollPanel.GetDefaultMinWidth() / 2f;
                }
                else
                {
                    diffX -= scrollPanel.GetDefaultMinWidth() / 2f;
                }
            }

            // Blocks release-triggered Pickout until the 0.2 s tween ends.
            m_isPickingup = true;
            DelayAndRun(0.2f, delegate() {
                    this.m_isPickingup = false;
                }, true);

            // Stops any running list tween so that two ValueTo tweens never drive the content at
            // once.
            iTween.Stop(this.gameObject, "ValueTo");
            // iTween passes each interpolated x to ForceChangeListPosition by method name.
            iTween.ValueTo(this.gameObject, iTween.Hash(
                                                "from",      contentPosX,
                                                "to",        diffX,
                                                "time",      0.2f,
                                                "onupdate", "ForceChangeListPosition"));
            // Zero deceleration keeps the ScrollRect from coasting on its own inertia after the
            // snap.
            m_rect.decelerationRate = 0f;
        }

        /// <summary>
        /// ピックアウト
        /// </summary>
        private void Pickout()
        {
            // This is assigned before the null check, so it records null when nothing is picked
            // up.
            m_prevPickupPanel = m_pickupPanel;
            if (m_pickupPanel == null)
            {
                return;
            }

            var scrollPanel = m_pickupPanel.GetComponent<ScrollPanel>();
            if (scrollPanel == null)
            {
                return;
            }
            scrollPanel.Pickout();

            m_pickup        = false;
            m_pickupPanel   = null;

            // Cuts off the snap tween if it is still running, then gives the ScrollRect back its
            // normal inertia.
            iTween.Stop(this.gameObject, "ValueTo");
            m_rect.decelerationRate = m_defaultDecelerationRate;
        }

        /// <summary>
        /// 強制的にリストの位置を変更する
        /// </summary>
        /// <param name="posX">Position x.</param>
        private void ForceChangeListPosition(float posX)
        {
            Vector3 pos = m_content.transform.localPosition;
            pos.x = posX;
            m_content.transform.localPosition = pos;

            m_preListPosition = posX;
        }

        /// <summary>
        /// 中心から一番近いパネルを探す
        /// </summary>
        /// <returns>The center panel.</returns>
        private GameObject FindCenterPanel()
        {
            // Distance is measured from world x 0, not from the rect. An empty list returns null,
            // and on a tie the strict comparison keeps the earlier panel.
            GameObject ret = null;
            float nearestPosX = System.Single.MaxValue;
            foreach (GameObject panel in m_panels)
            {
                if (nearestPosX > System.Math.Abs(panel.transform.position.x))
                {
                    ret = panel;
                    nearestPosX = System.Math.Abs(panel.transform.position.x);
                }
            }
            return ret;
        }

        /// <summary>
        /// リストが止まったかチェック
        /// </summary>
        /// <returns><c>true</c> if this instance is stop list; otherwise, <c>false</c>.</returns>
        private bool IsStopList()
        {
            float prevPosX = m_preListPosition;
            float posX     = m_content.transform.localPosition.x;
            // The threshold is 3 local units per frame: a move of 2.5 counts as stopped, and a
            // move of 3 counts as scrolling.
            return System.Math.Abs(posX - prevPosX) < 3f;
        }

        #endregion

        #region Public Method

        /// <summary>
        /// 強化リストを設定
        /// </summary>
        /// <param name="value">Value.</param>
        /// <param name="isForce">If set to <c>true</c> is force.</param>
        public void SetUpgrades(List<UpgradeVO> value, bool isForce)
        {
            // While a build is running, the new list is ignored entirely and is neither sorted nor
            // stored.
            if (m_isCreating)
            {
                return;
            }

            // 不要なパネルを削除
            UnityUtils.DestroyAll(m_panels);
            m_upgrades.Clear();

            // 表示順にソート
            value.Sort((a, b) => a.GetUpgradeOrder() - b.GetUpgradeOrder());

            // The sort above reorders the caller's own list in place, in ascending upgrade order.
            foreach (var upgrade in value)
            {
                if (!upgrade.IsShowUpgradeList())
                {
                    continue;
                }

                // Shop-code-2 bonus upgrades are hidden while bonuses are locked. m_shopProgress
                // must already be set if such an upgrade is reached.
                if (upgrade.IsBonus()             && 
                    upgrade.GetShopCode() == 2 && 
                    m_shopProgress.IsLockedBonus())
                {
                    continue;
                }
                m_upgrades.Add(upgrade);
            }

            UpdatePanels(isForce);
        }

        /// <summary>
        /// パネルの選択時コールバックを設定
        /// </summary>
        /// <param name="value">Value.</param>
        public void SetOnSelect(System.Action<UpgradeVO> value)
        {
            m_onSelect = value;
        }

        /// <summary>
        /// チャージ時のCallbackを設定
        /// </summary>
        /// <param name="value">Value.</param>
        public void SetOnCharge(MyMonoBehaviour.Callback value)
        {
            m_onCharge = value;
        }

        /// <summary>
        /// 強化が完了したときのコールバックを設定
        /// </summary>
        /// <param name="value">Value.</param>
        public void SetUpgradeFinish(System.Action<UpgradeVO> value)
        {
            m_upgradeFinish = value;
        }

        /// <summary>
        /// リストに表示するパネルを生成
        /// </summary>
        private void UpdatePanels(bool isForce)
        {
            // 構築
            m_createCoroutine = StartCoroutine(CreatePanels(isForce));
        }

        /// <summary>
        /// Exits if a build is already running, so two coroutines never append to m_panels
        /// together.
        /// </summary>
        private IEnumerator CreatePanels(bool isForce)
        {
            if (m_isCreating)
            {
                yield break;
            }

            // If a removal is pending, the panels are destroyed now. Clearing the flag turns the
            // delayed destroy in RemovePanels into a no-op.
            if (m_isRemoving)
            {
                UnityUtils.DestroyAll(m_panels);
                m_isRemoving = false;
            }

            m_isCreating = true;
            foreach (var upgrade in m_upgrades)
            {
                m_panels.Add(this.CreatePanel(upgrade));

                // コマ送り
                if (!isForce)
                {
                    // Without force, one panel appears per frame and the list fills in gradually.
                    yield return null;
                }
            }

            m_isCreating = false;

            // スクロール不具合修正
            DelayAndRun(0.4f, delegate ()
                {
                    // 0.4 s after the build finishes, inertia is restored and the pickup flag is
                    // cleared.
                    m_rect.decelerationRate = m_defaultDecelerationRate;
                    m_pickup = false;
                }, true);
        }

        /// <summary>
        /// パネルを非表示にして破棄
        /// </summary>
        public void RemovePanels()
        {
            // Marks the panels for destruction by whichever comes first: CreatePanels or the
            // delayed callback below.
            m_isRemoving = true;

            foreach (GameObject panel in m_panels)
            {
                var scrollPanel = panel.GetComponent<ScrollPanel>();
                if (scrollPanel != null)
                {
                    scrollPanel.Fade(false);
                }
            }

            // Stopping the build prevents new panels from being added after the fade-out starts.
            // Clearing the flag lets a later SetUpgrades proceed.
            if (m_isCreating)
            {
                if (m_createCoroutine != null)
                {
                    StopCoroutine(m_createCoroutine);
                    m_createCoroutine = null;
                }
                m_isCreating = false;
            }

            // The 0.3 s delay gives the fade time to play. The flag check skips the destroy if
            // CreatePanels already did it.
            DelayAndRun(0.3f, delegate()
                {
                    if (m_isRemoving)
                    {
                        UnityUtils.DestroyAll(m_panels);
                        m_isRemoving = false;
                    }
                }, true);
        }

        /// <summary>
        /// パネルを生成
        /// </summary>
        /// <returns>The panel.</returns>
        /// <param name="upgrade">Upgrade.</param>
        private GameObject CreatePanel(UpgradeVO upgrade)
        {
            // A failed build returns null, and the caller still adds that null to m_panels.
            var panel = ScrollPanel.Build();
            if (panel == null)
            {
                return null;
            }
            // Parenting under the content makes the panel scroll with the list.
            panel.transform.SetParent(m_content.transform);

            var scrollPanel = panel.GetComponent<ScrollPanel>();
            if (scrollPanel != null)
            {
                scrollPanel.SetShopProgress(m_shopProgress);
                scrollPanel.SetShopMaster(m_shopMaster);
                scrollPanel.SetUpgrade(upgrade);
                // Panel events route back through this controller, which forwards them to the
                // owner's callbacks.
                scrollPanel.SetOnSelect(OnSelect);
                scrollPanel.SetOnUpgrade(this.OnUpgrade);
                scrollPanel.SetOnCharge(this.OnCharge);
                scrollPanel.SetUpgradeFinish(this.OnUpgradeFinish);
                scrollPanel.Fade(true);
            }

            return panel;
        }

        private void OnUpgradeFinish(UpgradeVO upgrade, ScrollPanel panel)
        {
            // Remembered so that OnCompleteUpgrade can later refresh this panel.
            m_upgradePanel = panel;
            SafePerform(m_upgradeFinish, upgrade);
        }

        /// <summary>
        /// パネルが選択された時のコールバック
        /// </summary>
        /// <param name="target">Target.</param>
        private void OnSelect(GameObject target)
        {
            // Pickout first restores the current panel and records it as the previous one. Pickup
            // can then apply the switching offset.
            this.Pickout();
            this.Pickup(target);
        }

        /// <summary>
        /// 強化が行われた時のコールバック
        /// </summary>
        /// <param name="vo">Vo.</param>
        private void OnUpgrade(UpgradeVO vo)
        {
            // Records the currently picked-up panel as the one that was upgraded, then reports the
            // VO through m_onSelect.
            m_upgradePanel = GetComponent<ScrollPanel>(m_pickupPanel, false); // 強化を行ったパネルを記憶
            SafePerform(m_onSelect, vo);
        }

        /// <summary>
        /// チャージした時のコールバック
        /// </summary>
        private void OnCharge()
        {
            SafePerform(m_onCharge);
        }

        /// <summary>
        /// リスト更新
        /// </summary>
        /// <param name="value">Value.</param>
        public void UpgradeList(List<UpgradeVO> value, bool isForce)
        {
            this.SetUpgrades(value, isForce);
            SafePerform(m_updateList);
        }

        /// <summary>
        /// Touchs the begin.
        /// </summary>
        /// <param name="pos">Position.</param>
        public void TouchBegin(Vector2 pos)
        {
            if (!EventSystem.current.IsPointerOverGameObject())
            {
            }
        }

        /// <summary>
        /// Touch the move.
        /// </summary>
        /// <param name="pos">Position.</param>
        public void TouchMove(Vector2 pos)
        {
            this.TouchBegin(pos);
        }

        /// <summary>
        /// Touchs the ended.
        /// </summary>
        /// <param name="pos">Position.</param>
        public void TouchEnded(Vector2 pos)
        {
        }

        /// <summary>
        /// タッチがキャンセルされた時の処理
        /// </summary>
        /// <param name="pos">Position.</param>
        public void TouchCanceled(Vector2 pos)
        {
            this.TouchEnded(pos);
        }

        /// <summary>
        /// ショップの進捗状況を設定
        /// </summary>
        /// <param name="value">Value.</param>
        public void SetShopProgress(ShopProgressVO value)
        {
            m_shopProgress = value;
        }

        /// <summary>
        /// ショップのマスターを設定
        /// </summary>
        /// <param name="value">Value.</param>
        public void SetShopMaster(ShopMasterVO value)
        {
            m_shopMaster = value;
        }

        /// <summary>
        /// 指定した強化のパネルの表示を更新
        /// </summary>
        /// <param name="value">Value.</param>
        public void UpdatePanel(UpgradeVO value)
        {
            if (value == null)
            {
                return;
            }

            if (m_panels == null)
            {
                return;
            }

            foreach (var panel in m_panels)
            {
                var scrollPanel = GetComponent<ScrollPanel>(panel, false);
                if (scrollPanel == null)
                {
                    continue;
                }

                // Matching is by article code, and every panel with the same code is refreshed.
                if (value.GetArticleCode() == scrollPanel.GetArticleCode())
                {
                    scrollPanel.UpdatePanel();
                }
            }
        }

        public void OnCompleteUpgrade()
        {
            // Does nothing unless an upgrade was recorded. Clearing the field afterwards makes
            // repeated calls no-ops.
            if (m_upgradePanel == null)
            {
                return;
            }

            m_upgradePanel.UpdatePanel();
            m_upgradePanel = null;
        }
        #endregion
    }
}
