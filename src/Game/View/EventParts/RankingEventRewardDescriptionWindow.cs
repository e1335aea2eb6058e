/*
 * Shows a ranking event's reward descriptions in a popup with two tabs, ranking rewards and
 * mission rewards. Calling SetRankingEvent stores the event and builds the list. Each tab button
 * sets m_rewardType and rebuilds the list. A rebuild empties the scroll content and adds a
 * description panel first. It then adds either one panel per ranking category except FRIEND, or
 * one panel per mission. The close button and a profile tap inside a ranking panel both start the
 * close animation and raise a handle, and the window closes when the animation finishes.
 */
using UnityEngine;
using UnityEngine.UI;
using Core;
using Game.Common;
using Game.VO;
using Game.Assets;

namespace Game.View.EventParts
{
    /// <summary>
    /// ランキングイベント賞品説明ウィンドウ
    /// </summary>
    public class RankingEventRewardDescriptionWindow : BasePopup
    {
        /// <summary>
        /// These are handle names raised through Call. CLOSE_HANDLE is raised from OnClose and
        /// PROFILE_HANDLE from OnProfile.
        /// </summary>
        public static readonly string CLOSE_HANDLE = "CLOSE_HANDLE";
        public static readonly string PROFILE_HANDLE = "PROFILE_HANDLE";

        /// <summary>
        /// 賞品タイプ
        /// </summary>
        private enum RewardType
        {
            /// <summary>ランキング</summary>
            Ranking = 1,
            /// <summary>ミッション</summary>
            Mission = 2
        }

        /// <summary>ランキング</summary>
        [SerializeField]
        private Button m_rankingRewardButton;
        /// <summary>ミッション</summary>
        [SerializeField]
        private Button m_missionRewardButton;
        /// <summary>閉じる</summary>
        [SerializeField]
        private Button m_closeButton;

        /// <summary>終了日</summary>
        [SerializeField]
        private Text m_dateText;

        /// <summary>スクロールビュー</summary>
        [SerializeField]
        private ScrollRect m_scrollRect;

        /// <summary>ランキングイベントVO</summary>
        private RankingEventVO m_rankingEvent;
        /// <summary>賞品タイプ</summary>
        private int m_rewardType = (int)RewardType.Ranking;

        /// <summary>
        /// ウィンドウのプレハブを取得
        /// </summary>
        /// <returns>ウィンドウのオブジェクト</returns>
        public static GameObject Build()
        {
            return BasePopup.Build("Prefab/RankingEvent/RankingEventRewardDescriptionWindow", new Param(true, false, false));
        }
        
        /// <summary>
        /// ランキングイベントVOを設定
        /// </summary>
        /// <param name="value">ランキングイベントVO</param>
        public void SetRankingEvent(RankingEventVO value)
        {
            // The event is stored before UpdateUI because every build step reads it. Passing null
            // leaves the current content as it is, because UpdateUI returns early.
            m_rankingEvent = value;

            UpdateUI();
        }

        /// <summary>
        /// イベント設定
        /// </summary>
        protected override void OnSetListeners()
        {
            // Both tab buttons only switch m_rewardType and rebuild the list. The close button
            // goes to OnClose.
            SetButtonListener(m_rankingRewardButton, OnRanking);
            SetButtonListener(m_missionRewardButton, OnMission);
            SetButtonListener(m_closeButton, OnClose);
        }

        /// <summary>
        /// UIを更新
        /// </summary>
        private void UpdateUI()
        {
            // Either guard returns before anything is cleared. Without a scroll view, or before an
            // event is set, the list stays as it was.
            if(m_scrollRect == null)
            {
                return;
            }

            if(m_rankingEvent == null)
            {
                return;
            }

            // 終了日
            SetText(m_dateText, m_rankingEvent.GetFinishDateTime());

            // スクロールビューの開放
            UnityUtils.RemoveAllChildren(m_scrollRect.content);

            // スクロール位置を上に戻す
            m_scrollRect.verticalNormalizedPosition = 1f;

            // The tab already shown is made non-interactable. With Ranking selected, the ranking
            // button is disabled and the mission button enabled, so any press of an enabled tab
            // switches type.
            SetInteractable(m_rankingRewardButton, !IsRanking());
            SetInteractable(m_missionRewardButton, !IsMission());

            // The description is created right after the content is emptied, so it is always the
            // first child and the reward panels follow it.
            SetDescription();

            if(IsRanking())
            {
                var prefab = AssetBundlesStorehouse.GetInstance
                    .GetPrefab("Prefab/RankingEvent/RankingEventRankingPanel");

                // The event's type rankings are fetched once, and each category below looks up its
                // own entry in this result.
                var typeRankings = m_rankingEvent.GetTypeRankings();

                // One panel is created per RankingVO.CATEGORY value in enum order, and FRIEND is
                // always skipped.
                foreach(RankingVO.CATEGORY rankingType in Utils.GetEnumValues<RankingVO.CATEGORY>())
                {
                    if(rankingType == RankingVO.CATEGORY.FRIEND)
                    {
                        continue;
                    }

                    var go = Object.Instantiate(prefab);
                    var panel = GetComponent<RankingEventRankingPanel>(go, false);

                    // The instance is parented before the component check, so an instance without
                    // RankingEventRankingPanel still sits in the list, unconfigured.
                    SetParent(go, m_scrollRect.content, false);

                    if(panel == null)
                    {
                        continue;
                    }

                    panel.SetRankingType((int)rankingType);
                    // A profile tap inside any of these panels runs OnProfile.
                    panel.SetOnProfile(OnProfile);

                    // The entry passed is the one Find returns for a ranking type equal to this
                    // category.
                    panel.SetRankingEventTypeRanking(typeRankings.Find(a => a.GetRankingType() == rankingType));
                }
            }

            if(IsMission())
            {
                var prefab = AssetBundlesStorehouse.GetInstance.GetPrefab("Prefab/RankingEvent/RankingEventMissionPanel");

                // One panel is created per mission, in the order GetRankingEventMissions returns
                // them.
                foreach(var ranking in m_rankingEvent.GetRankingEventMissions())
                {
                    var go = Object.Instantiate(prefab);
                    var panel = GetComponent<RankingEventMissionPanel>(go, false);

                    if(panel == null)
                    {
                        continue;
                    }

                    // The panel is configured before it is parented. An instance without
                    // RankingEventMissionPanel is skipped before SetParent, so it is never placed
                    // in the content.
                    panel.SetRankingEventMission(ranking);

                    SetParent(go, m_scrollRect.content, false);
                }
            }
        }

        /// <summary>
        /// 説明を設定
        /// </summary>
        private void SetDescription()
        {
            // The panel is instantiated directly under the scroll content that UpdateUI has just
            // emptied.
            var go = SetPrefab("Prefab/RankingEvent/RankingEventRewardDescription", m_scrollRect.content, false);
            var panel = GetComponent<RankingEventRewardDescription>(go, false);

            // The texts start empty and one branch fills them. This class only ever assigns
            // Ranking or Mission to m_rewardType.
            var top = string.Empty;
            var center = string.Empty;
            var bottom = string.Empty;

            if(IsRanking())
            {
                top = Utils.GetLocalizationString("EVENT_223_IBENTOSHURYOJINOSAISHUJUNIDESHOGOOGET");
                // The center text is a format string whose placeholder receives the localized shop
                // name of the event.
                center = string.Format(Utils.GetLocalizationString("EVENT_224_ZEN0SUTEJINOHAISUKOAGOKEICHIDEJUNIGAKIMARIMASU"), Utils.GetLocalizationString(m_rankingEvent.GetShopName()));
                bottom = Utils.GetLocalizationString("EVENT_225_7TSUNORANKINGUDEMORAERUSHOGOGACHIGAIMASU");
            }

            if(IsMission())
            {
                top = Utils.GetLocalizationString("EVENT_235_IBENTOKIKANCHUNIJOKENOMITASHITESHOGOOGET");
                center = Utils.GetLocalizationString("EVENT_236_IBENTOKIKANCHUNISHITANONORUMAOKONASHIMASHO");
                bottom = Utils.GetLocalizationString("EVENT_237_NORUMAGOTONIMORAERUSHOGOGAKOTONARIMASU");
            }

            panel.SetDescriptionTop(top);
            panel.SetDescriptionCenter(center);
            panel.SetDescriptionBottom(bottom);
        }

        /// <summary>
        /// ランキングか
        /// </summary>
        /// <returns>ランキングならtrue</returns>
        private bool IsRanking()
        {
            // The parameterless overloads test the current m_rewardType. The int overloads compare
            // any value against the enum numbers, Ranking 1 and Mission 2.
            return IsRanking(m_rewardType);
        }

        /// <summary>
        /// ランキングか
        /// </summary>
        /// <param name="rewardType">賞品タイプ</param>
        /// <returns>ランキングならtrue</returns>
        private bool IsRanking(int rewardType)
        {
            return rewardType == (int)RewardType.Ranking;
        }

        /// <summary>
        /// ミッションか
        /// </summary>
        /// <returns>ミッションならtrue</returns>
        private bool IsMission()
        {
            return IsMission(m_rewardType);
        }

        /// <summary>
        /// ミッションか
        /// </summary>
        /// <param name="rewardType">賞品タイプ</param>
        /// <returns>ミッションならtrue</returns>
        private bool IsMission(int rewardType)
        {
            return rewardType == (int)RewardType.Mission;
        }

        /// <summary>
        /// 閉じる
        /// </summary>
        public void OnClose()
        {
            // CLOSE_HANDLE is raised at once, not when the animation ends. The window itself
            // closes in FinishedCloseAnimation.
            StartCloseAnimation();
            Call(CLOSE_HANDLE);
        }

        /// <summary>
        /// 閉じアニメーション終了
        /// </summary>
        protected override void FinishedCloseAnimation()
        {
            Close(true, true);
        }

        /// <summary>
        /// ミッション
        /// </summary>
        private void OnMission()
        {
            // Only the type changes here. The stored event is reused for the rebuild.
            m_rewardType = (int)RewardType.Mission;

            UpdateUI();
        }

        /// <summary>
        /// ランキング
        /// </summary>
        private void OnRanking()
        {
            m_rewardType = (int)RewardType.Ranking;

            UpdateUI();
        }

        /// <summary>
        /// プロフィール
        /// </summary>
        private void OnProfile()
        {
            // Like OnClose, this starts the close animation and raises its handle immediately.
            // FinishedCloseAnimation then closes the window.
            StartCloseAnimation();
            Call(PROFILE_HANDLE);
        }
    }
}
