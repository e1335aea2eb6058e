/*
 * Shows a finished ranking event's result popup. SetRankingEventReward stores the reward data and
 * fills in the title, with the localized shop name, and the score. If the event gave no ranking
 * reward, only the "no reward" group is shown. Otherwise the reward group is shown and the scroll
 * content gets one RankingEventRewardPanel per result. The close button starts the close
 * animation, and CLOSE_HANDLE is passed to Close only when that animation finishes.
 */
using UnityEngine;
using UnityEngine.UI;
using Core;
using Game.Common;
using Game.View.Common;
using Game.VO;

namespace Game.View.EventParts
{
    /// <summary>
    /// ランキングイベント賞品獲得ウィンドウ
    /// </summary>
    public class RankingEventRewardWindow : BasePopup
    {
        public static readonly string CLOSE_HANDLE = "CLOSE_HANDLE";

        /// <summary>タイトル</summary>
        [SerializeField]
        private LocalizeText m_titleText;
        /// <summary>スコア</summary>
        [SerializeField]
        private Text m_scoreText;
        /// <summary>スクロールビュー</summary>
        [SerializeField]
        private ScrollRect m_scrollRect;
        /// <summary>閉じるボタン</summary>
        [SerializeField]
        private Button m_closeButton;
        
        /// <summary>賞品獲得状況の親</summary>
        [SerializeField]
        private GameObject m_rewardParent;
        /// <summary>賞品獲得無しの親</summary>
        [SerializeField]
        private GameObject m_notRewardParent;

        /// <summary>ランキングイベント賞品VO</summary>
        private RankingEventRewardVO m_rankingEventReward;

        /// <summary>
        /// ウィンドウのプレハブを取得
        /// </summary>
        /// <returns>ウィンドウのオブジェクト</returns>
        public static GameObject Build()
        {
            return BasePopup.Build("Prefab/RankingEventReward/RankingEventRewardWindow", new Param(true, false, false));
        }

        /// <summary>
        /// ランキングイベント賞品VOを設定
        /// </summary>
        /// <param name="value">ランキングイベント賞品VO</param>
        public void SetRankingEventReward(RankingEventRewardVO value)
        {
            // The data is stored before UpdateUI because the redraw reads it. A null value changes
            // nothing, because UpdateUI returns early.
            m_rankingEventReward = value;

            UpdateUI();
        }

        /// <summary>
        /// イベント設定
        /// </summary>
        protected override void OnSetListeners()
        {
            SetButtonListener(m_closeButton, OnClose);
        }

        /// <summary>
        /// 閉じる
        /// </summary>
        public void OnClose()
        {
            // No handle is raised here. CLOSE_HANDLE goes out with Close in FinishedCloseAnimation
            // after the animation.
            StartCloseAnimation();
        }

        /// <summary>
        /// 閉じアニメーション終了
        /// </summary>
        protected override void FinishedCloseAnimation()
        {
            Close(CLOSE_HANDLE, true, true);
        }

        /// <summary>
        /// UIを更新
        /// </summary>
        private void UpdateUI()
        {
            if(m_scrollRect == null)
            {
                return;
            }

            if(m_rankingEventReward == null)
            {
                return;
            }

            // The title key is a format string, and the localized shop name fills its placeholder.
            SetText(m_titleText, "EVENT_702_SUSHIYARANKINGUIBENTOKEKKA", Utils.GetLocalizationString(m_rankingEventReward.GetShopName()));
            SetText(m_scoreText, m_rankingEventReward.GetScore());

            // The title and score are always set. The reward check decides which of the two groups
            // is visible, and without rewards no panels are built.
            if(!m_rankingEventReward.ExistRankingReward())
            {
                SetActive(m_rewardParent, false);
                SetActive(m_notRewardParent, true);

                return;
            }

            SetActive(m_rewardParent, true);
            SetActive(m_notRewardParent, false);

            // パネル生成
            var prefab = GetPrefab("Prefab/RankingEvent/RankingEventRewardPanel");

            if(prefab == null)
            {
                return;
            }

            // One panel per result, in the order GetRankingEventResults returns them. Each panel
            // is filled before it is parented into the scroll content.
            foreach(var result in m_rankingEventReward.GetRankingEventResults())
            {
                var go = Instantiate(prefab);
                var panel = GetComponent<RankingEventRewardPanel>(go, false);

                if(panel == null)
                {
                    return;
                }

                panel.SetRankingEventResult(result);

                SetParent(go, m_scrollRect.content, true);
            }
        }
    }
}
