/*
 * Runs a ranking event's top screen. The caller stores the user, the event, the ranked-up types,
 * the cooking record, the clear flag and the callbacks, then calls Open. Open wires the ranking
 * tab buttons and the collection buttons, builds the WORLD ranking list and sets the texts.
 * Switching tabs rebuilds a horizontal list of rank ranges, puts the user's marker in the range
 * holding their rank or in an unranked slot, scrolls to it and loads the category icon
 * asynchronously. After the opening animation, a cleared event plays each collection button's
 * medal animation. When all have finished, the rewards stocked from those buttons are handed to
 * the rewards action.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Core;
using Game.Common;
using Game.View.Common;
using Game.VO;
using Game.Assets;

namespace Game.View.EventParts
{
    public class RankingEventTop : BasePopup
    {
        // hanlde =================================================
        public static readonly string CLOSE_HANDLE = "close";
        /// <summary>
        /// These handle strings are raised through Call or SafePerformButton, and listeners react
        /// to them.
        /// </summary>
        public static readonly string FINISHED_START_ANIMATION = "finishedStartAnimation";
        public static readonly string ON_PLAY = "onPlay";
        public static readonly string ON_CHANGE_RANKING = "onChangeRanking";
        public static readonly string REWARD_DESCRIPTION_HANDLE = "REWARD_DESCRIPTION_HANDLE";
        public static readonly string RANKING_HANDLE = "RANKING_HANDLE";
        
        /// <summary>ランキング表示要素名</summary>
        private static readonly string RANGE_PANEL_NAME = "Prefab/RankingEvent/RankingItem";

        /// <summary>ランキング表示</summary>
        [SerializeField]
        private Transform m_listContent;
        /// <summary>ランキング表示要素</summary>
        [SerializeField]
        private GameObject m_listItem;
        /// <summary>自身のランキング</summary>
        [SerializeField]
        private GameObject m_ownRanking;

        /// <summary>表示中のランキングの名前</summary>
        [SerializeField]
        private LocalizeText m_selectedRankingName;

        /// <summary>表示中のランキングのアイコンの親</summary>
        [SerializeField]
        private Transform m_selectedRankingIconParent;

        /// <summary>終了日時</summary>
        [SerializeField]
        private Text m_finishDate;
        /// <summary>タイトル</summary>
        [SerializeField]
        private LocalizeText m_title;

        /// <summary>ランキングボタン</summary>
        [SerializeField]
        private List<RankingEventRankingButton> m_rankingButtons = new List<RankingEventRankingButton>();

        /// <summary>コレクションボタン</summary>
        [SerializeField]
        private List<RankingEventCollectionButton> m_collectionButtons = new List<RankingEventCollectionButton>();

        /// <summary>ユーザーVO</summary>
        private UserVO m_user;
        /// <summary>ランキングイベントVO</summary>
        private RankingEventVO m_rankingEventVO;

        /// <summary>現在のランキングタイプ</summary>
        private RankingVO.CATEGORY m_currentRankingType = RankingVO.CATEGORY.WORLD;

        /// <summary>調理記録VO</summary>
        private CookingRecordVO m_cookingRecordVO;

        /// <summary>すべてのメダルアニメーションが終了したかカウンタ</summary>
        private int m_finishedGetMedalAnimationCounter;

        /// <summary>獲得報酬画面を開くアクション</summary>
        private Action<List<CollectRewardMasterVO>> m_openGotRewordsWindow;

        /// <summary>プロファイルが押された時</summary>
        private Callback m_onProfile;

        /// <summary>ランキングが上昇したタイプリスト</summary>
        private List<RankingVO.CATEGORY> m_rangeUpRankingTypes = new List<RankingVO.CATEGORY>();

        /// <summary>ビック済みか</summary>
        private bool m_isClear;

        /// <summary>獲得した報酬リスト</summary>
        private List<CollectRewardMasterVO> m_gotRewords = new List<CollectRewardMasterVO>();

        /// <summary>
        /// ウィンドウのプレハブを取得
        /// </summary>
        /// <returns>ウィンドウのオブジェクト</returns>
        public static GameObject Build()
        {
            return BasePopup.Build("Prefab/RankingEvent/RankingEventTop");
        }

        /// <summary>
        /// ユーザーVOを設る
        /// </summary>
        /// <param name="v">ユーザーVO</param>
        public void SetUser(UserVO v)
        {
            // The setters only store values, and nothing is drawn until Open. Open reads the user,
            // the event, the ranked-up list, the record and the clear flag, so they must be set
            // first.
            m_user = v;
        }

        /// <summary>
        /// ランキングイベントVOを設定する
        /// </summary>
        /// <param name="v">ランキングイベントVO</param>
        public void SetRankingEventVO(RankingEventVO v)
        {
            m_rankingEventVO = v;
        }

        /// <summary>
        /// 上昇したランキングのタイプリストを設定
        /// </summary>
        /// <param name="types">上昇したランキングのタイプリスト</param>
        public void SetRangeUpRankingTypes(List<RankingVO.CATEGORY> types)
        {
            // The list is kept by reference. SetupRankingButtons reads it during Open to flag
            // buttons whose rank went up.
            m_rangeUpRankingTypes = types;
        }

        /// <summary>
        /// 現在のランキングのタイプを取得
        /// </summary>
        /// <returns>現在のランキングのタイプ</returns>
        public RankingVO.CATEGORY GetCurrentRankingType()
        {
            // Holds the last type accepted by UpdateRankingList, starting as WORLD.
            return m_currentRankingType;
        }

        /// <summary>
        /// 調理記録をセットする
        /// </summary>
        /// <param name="v">調理記録VO</param>
        public void SetCookingRecord(CookingRecordVO v)
        {
            m_cookingRecordVO = v;
        }

        /// <summary>
        /// 獲得報酬画面を開くアクションを設定する
        /// </summary>
        /// <param name="v">獲得報酬画面を開くアクション</param>
        public void SetOpenGotRewordsWindow(Action<List<CollectRewardMasterVO>> v)
        {
            m_openGotRewordsWindow = v;
        }

        /// <summary>
        /// ユーザーがクリックされた時のアクションをセットする
        /// </summary>
        /// <param name="v">ユーザーがクリックされた時のアクション</param>
        public void SetOnProfile(Callback v)
        {
            m_onProfile = v;
        }

        /// <summary>
        /// ビック済みかを設定する
        /// </summary>
        /// <param name="v">ビック済みか</param>
        public void SetIsClear(bool v)
        {
            // This flag decides whether collection buttons get the cooking record and whether
            // medal animations run after the window opens.
            m_isClear = v;
        }

        /// <summary>
        /// ウィンドウを開く
        /// </summary>
        public void Open()
        {
            // Buttons are set up before the list. They mark WORLD as selected through the default
            // m_currentRankingType, and UpdateRankingList then sets WORLD explicitly, so the
            // selection and the list agree.
            SetupRankingButtons();
            SetupCollectionButtons();

            UpdateRankingList(RankingVO.CATEGORY.WORLD);

            // SetTexts dereferences m_rankingEventVO without a check, as do the setup calls above,
            // so the event must be set before Open.
            SetTexts();
        }

        /// <summary>
        /// テキストたちをセットする
        /// </summary>
        private void SetTexts()
        {
            SetText(m_finishDate, m_rankingEventVO.GetFinishDateTime());

            var shopMaster = m_rankingEventVO.GetShopMaster();

            // The title is updated only when the event has a shop master; otherwise it keeps its
            // existing text.
            if(shopMaster != null)
            {
                SetText(m_title, Utils.GetLocalizationString(shopMaster.GetShopName()));
            }
        }

        /// <summary>
        /// ランキングボタンたちをセットアップする
        /// </summary>
        private void SetupRankingButtons()
        {
            foreach (var button in m_rankingButtons)
            {
                if (button == null)
                {
                    continue;
                }

                button.SetOnTouched(OnChangeRanking);
                button.SetUser(m_user);
                button.SetRankingEventVO(m_rankingEventVO);
                // The selection reflects m_currentRankingType at the time Open runs.
                ChangeSelectedRankingButton(button);

                // A button is flagged when its own type appears in the ranked-up list. The break
                // stops at the first match, because one flag is enough.
                foreach (var rangeUpType in m_rangeUpRankingTypes)
                {
                    // ランキングが更新された時
                    if (button.GetOwnRankingType() == rangeUpType)
                    {
                        button.SetRengeUp(true);
                        break;
                    }
                }

                button.Open();
            }
        }

        /// <summary>
        /// すべてのランキングボタンたちの選択状態を切り替える
        /// </summary>
        private void ChangeSelectedRankingButtons()
        {
            foreach (var button in m_rankingButtons)
            {
                ChangeSelectedRankingButton(button);
            }
        }

        /// <summary>
        /// 指定のランキングボタンの選択状態を切り替える
        /// </summary>
        /// <param name="button">ランキングボタンのスクリプト</param>
        private void ChangeSelectedRankingButton(RankingEventRankingButton button)
        {
            // Each button gets exactly one state: selected when its type equals the current type,
            // and unselected otherwise.
            if (button.GetOwnRankingType() == m_currentRankingType)
            {
                button.Selected();
            }
            else
            {
                button.Unselected();
            }
        }

        /// <summary>
        /// コレクションボタンたちをセットアップする
        /// </summary>
        private void SetupCollectionButtons()
        {
            List<RankingEventMissionVO> rankingEventMissions =
                m_rankingEventVO.GetRankingEventMissions();

            // count pairs buttons with missions by position, so button i gets mission i. Buttons
            // past the mission count get no mission and are never opened. For example, five
            // buttons with three missions leave the fourth and fifth untouched.
            int count = 0;

            foreach (var button in m_collectionButtons)
            {
                // 個数が予定数より少なかったらスキップする
                if (rankingEventMissions.Count <= count)
                {
                    continue;
                }

                button.SetMissionVO(rankingEventMissions[count]);

                // クリア済みの場合、料理記録を渡す
                if (m_isClear)
                {
                    // The cooking record is passed only for a cleared event.
                    button.SetCookingRecord(m_cookingRecordVO);
                }

                // コレクションの達成情報を見て、メダル取得のリストに値を代入する
                button.SetOnGetMedal(StockGetMedals);

                button.Open();

                count++;
            }
        }

        /// <summary>
        /// ゲットしたメダルをスタックする
        /// </summary>
        /// <param name="rewordMaster">コレクションが設定された報酬ファイル</param>
        private void StockGetMedals(CollectRewardMasterVO rewordMaster)
        {
            // Rewards accumulate across calls and are not cleared here. The whole list goes to the
            // rewards action once every medal animation has finished.
            m_gotRewords.Add(rewordMaster);
        }

        /// <summary>
        /// ランキングリストを作る
        /// </summary>
        private void CreateRankingList()
        {
            // The list is built for m_currentRankingType, which UpdateRankingList sets before
            // calling here.
            var ranking = m_rankingEventVO.GetTypeRanking(m_currentRankingType);

            if(ranking == null || m_listContent == null || m_listItem == null)
            {
                return;
            }

            // 要素の幅を取得
            var le = m_listItem.GetComponent<LayoutElement>();
            var mll = m_listContent.GetComponent<LayoutGroup>();

            if(le == null || mll == null)
            {
                return;
            }

            // The template item's minimum width and the layout group's left padding feed the
            // scroll offset computed at the end.
            var width = le.minWidth;
            var padding = mll.padding.left;

            // The user's own rank is compared against each range's bounds below.
            var currentHeaderIndex = ranking.GetSelfRank();
            var currentRengeIndex = 0;

            var intIndex = 0;

            // 自身が含まれるランキング帯
            RankingEventRengePanel ownRengePanel = null;

            // ランクインしていない場合のユーザーのランキングオブジェクトの親になるプレハブ
            GameObject unrankedParent = new GameObject("unranked");

            // This placeholder is created on every rebuild and parented before any range panel. It
            // is therefore the first child whether or not the user is ranked, and
            // DeleteRankingList removes it with the rest.
            unrankedParent.AddComponent<LayoutElement>();

            unrankedParent.transform.SetParent(m_listContent);

            foreach (var rankingRange in ranking.GetRanges())
            {
                // ランキング一つ分を作成
                var rengePanel = Instantiate(m_listItem);

                if (rengePanel == null)
                {
                    continue;
                }

                // Each panel is parented as it is created, so the layout keeps the order of
                // GetRanges.
                rengePanel.transform.SetParent(m_listContent);
                var panel = rengePanel.GetComponent<RankingEventRengePanel>();

                if (panel == null)
                {
                    continue;
                }

                panel.UpdatePanel(rankingRange);

                // A range matches when upper rank <= self rank <= lower rank in numbers. For
                // example, self rank 15 matches the range with upper 11 and lower 20. If several
                // ranges match, the last one wins. intIndex counts only panels that passed both
                // null checks.
                if (rankingRange.GetLowerRank() >= currentHeaderIndex &&
                    rankingRange.GetUpperRank() <= currentHeaderIndex)
                {
                    ownRengePanel = panel;
                    currentRengeIndex = intIndex;
                }

                intIndex++;
            }

            // 自身の値が存在しない場合
            if (ranking.GetSelfScore() <= 0 || ownRengePanel == null )
            {
                // With no score, or no matching range, the marker goes into the unranked
                // placeholder and the scroll index becomes -1.
                CreateUnrankedOwnPosition(unrankedParent.transform, ranking);

                currentRengeIndex = -1;
            }
            else
            {
                // Otherwise the marker is attached inside the matching range panel.
                CreateOwnPosition(ownRengePanel, ranking);
            }

            var rect = m_listContent.GetComponent<RectTransform>();

            if(rect == null)
            {
                return;
            }

            // 要素の変化した分の位置を補正する
            Vector3 scrollStartPosition = rect.localPosition;
            // This offset moves the chosen slot into view: x = -(index * width) + width * 0.5 -
            // padding. For example, width 200, padding 10 and index 3 give -600 + 100 - 10 = -510.
            // The unranked index -1 gives 200 + 100 - 10 = 290. Only x changes; y and z keep the
            // content's current values.
            scrollStartPosition.x = -(currentRengeIndex * width) + width * 0.5f - padding;
            rect.localPosition = scrollStartPosition;
        }

        /// <summary>
        /// 表示しているランキングリストを削除する
        /// </summary>
        private void DeleteRankingList()
        {
            // This removes every child of the list, including the unranked placeholder, before
            // CreateRankingList rebuilds it.
            UnityUtils.RemoveAllChildren(m_listContent);
        }
        
        /// <summary>
        /// ランキング帯にユーザのランキングを生成する
        /// </summary>
        /// <param name="rengePanel">ランキング帯</param>
        /// <param name="currentTypeRanking">ユーザーの表示していタイプのランキング</param>
        private void CreateOwnPosition(RankingEventRengePanel rengePanel, RankingEventTypeRankingVO currentTypeRanking)
        {
            // Both marker builders instantiate the template and destroy the copy if it lacks
            // RankingEventOwnRanking, so no bare object is left behind.
            if (m_ownRanking == null || rengePanel == null)
            {
                return;
            }

            var go = Instantiate(m_ownRanking);

            if (go == null)
            {
                return;
            }

            var ownRanking = go.GetComponent<RankingEventOwnRanking>();

            if(ownRanking == null)
            {
                Destroy(go);

                return;
            }

            // The range panel receives the marker together with the self rank, and the marker is
            // then filled with this type's ranking data.
            rengePanel.SetOwnRanking(go, currentTypeRanking.GetSelfRank());

            ownRanking.UpdateOwnRank(currentTypeRanking);
        }

        /// <summary>
        /// ランキングにランクインしていない時のユーザーの要素を生成する
        /// </summary>
        /// <param name="parent">生成する親</param>
        /// <param name="currentTypeRanking">ユーザの表示していたタイプのランキング</param>
        private void CreateUnrankedOwnPosition(Transform parent, RankingEventTypeRankingVO currentTypeRanking)
        {
            if (m_ownRanking == null || parent == null)
            {
                return;
            }

            var go = Instantiate(m_ownRanking);

            if (go == null)
            {
                return;
            }

            var ownRanking = go.GetComponent<RankingEventOwnRanking>();

            if (ownRanking == null)
            {
                Destroy(go);

                return;
            }

            // The marker is filled as unranked, then placed at a fixed local offset 54 units below
            // the placeholder's origin.
            ownRanking.Unranked(currentTypeRanking);

            go.transform.SetParent(parent);
            go.transform.localPosition = new Vector3(0.0f, -54.0f, 0.0f);
        }

        /// <summary>
        /// 表示するランキングを変える
        /// </summary>
        /// <param name="rankingType">ランキングのタイプ</param>
        private void OnChangeRanking(RankingVO.CATEGORY rankingType)
        {
            // Tapping the tab that is already shown does nothing.
            if(m_currentRankingType == rankingType)
            {
                return;
            }

            // VIPの人のランキングだとしたら
            if (m_rankingEventVO.IsSecret(m_user, rankingType))
            {
                // For a category that IsSecret reports for this user, the list is not switched.
                // The profile callback runs instead, and the current type stays.
                SafePerformButton(m_onProfile);

                return;
            }

            // The selection colours are updated after the list, because
            // ChangeSelectedRankingButtons reads the new m_currentRankingType.
            UpdateRankingList(rankingType);

            // 色のアップデート
            ChangeSelectedRankingButtons();
        }

        /// <summary>
        /// ランキングリストを更新する
        /// </summary>
        /// <param name="rankingType">ランキングのタイプ</param>
        private void UpdateRankingList(RankingVO.CATEGORY rankingType)
        {
            // Without the name label or the icon parent, nothing changes, not even
            // m_currentRankingType.
            if (m_selectedRankingName == null ||
                m_selectedRankingIconParent == null)
            {
                return;
            }

            string localizeText;

            // A type missing from RANKING_TEXT keeps the previous label text while the list still
            // switches.
            if (RankingEventVO.RANKING_TEXT.TryGetValue(rankingType, out localizeText))
            {
                m_selectedRankingName.UpdateLocalizeKey(localizeText);
            }

            // The type is set before the rebuild because CreateRankingList and LoadRankingIcon
            // both read it.
            m_currentRankingType = rankingType;

            DeleteRankingList();
            CreateRankingList();

            LoadRankingIcon();

            // This is raised after the rebuild and after the icon load has started. Listeners can
            // read the new type through GetCurrentRankingType.
            Call(ON_CHANGE_RANKING);
        }

        /// <summary>
        /// ランキングアイコンのアセットを読み込む
        /// </summary>
        private void LoadRankingIcon()
        {
            // The old icon is removed now, and the new one only appears when LoadedRankingIcon
            // runs.
            UnityUtils.RemoveAllChildren(m_selectedRankingIconParent);

            AssetBundlesStorehouse.AsyncLoad loadParm = new AssetBundlesStorehouse.AsyncLoad();

            // プロフィールのアイコンを取得
            string intDataString = m_rankingEventVO.GetProfileIconAssetbundleName(m_user, m_currentRankingType);
            string iconName = m_rankingEventVO.GetProfileIconName(m_user, m_currentRankingType);
            loadParm.callback = LoadedRankingIcon;
            loadParm.assetBundleName = intDataString;
            loadParm.SetPrefabName = iconName;
            loadParm.originalPosition = true;
            loadParm.parent = m_selectedRankingIconParent;

            // The load is asynchronous, and its result arrives in LoadedRankingIcon, which was set
            // as the callback above.
            AssetBundlesStorehouse.GetInstance.LoadAndGetGameObjectAsync(loadParm, false);
        }

        /// <summary>
        /// ランキングアイコンのアセットを読み込んだあとコールバック
        /// </summary>
        /// <param name="gameObjects">読み込んだゲームオブジェクト群</param>
        private void LoadedRankingIcon(Dictionary<string, GameObject> gameObjects)
        {
            // The icon name is recomputed from the current type when the callback runs and used as
            // the key into the loaded objects. If the key is absent, icon stays null.
            string iconName = m_rankingEventVO.GetProfileIconName(m_user, m_currentRankingType);
            GameObject icon;
            gameObjects.TryGetValue(iconName, out icon);
            SetLocalPosition(icon, Vector3.zero);

            // The base scale is 1.8, raised to 1.8 * 1.6 = 2.88 for COUNTRY icons.
            float scale = 1.8f;

            if (m_currentRankingType == RankingVO.CATEGORY.COUNTRY)
            {
                scale *= 1.6f;
            }

            SetLocalScale(icon, scale);
        }

        /// <summary>
        /// コレクションがタップされた時
        /// </summary>
        /// <param name="index">タップしたコレクションの配列番号</param>
        void OnCollection(int index)
        {
        }

        /// <summary>
        /// ランキングの賞品説明ウィンドウを開く
        /// </summary>
        public void OnRanking()
        {
            // These tap handlers only raise their handle strings through SafePerformButton, and
            // listeners do the actual work.
            SafePerformButton(RANKING_HANDLE);
        }

        /// <summary>
        /// 賞品説明ウィンドウを開く
        /// </summary>
        public void OnRewordDescription()
        {
            SafePerformButton(REWARD_DESCRIPTION_HANDLE);
        }

        /// <summary>
        /// プレイするボタンがタップされたとき
        /// </summary>
        public void OnTouchPlayButton()
        {
            SafePerformButton(ON_PLAY);
        }

        /// <summary>
        /// 開くアニメーションが終わった際に呼ばれる
        /// </summary>
        protected override void FinishedOpenAnimation()
        {
            // Without an animation component, FINISHED_START_ANIMATION is not raised and no medal
            // animation plays.
            if (m_windowAnimation == null)
            {
                return;
            }

            // The animation is stopped and disabled once the window is open. OnClickCloseButton
            // enables it again for closing.
            m_windowAnimation.Stop();
            m_windowAnimation.enabled = false;

            Call(FINISHED_START_ANIMATION);

            // ビック済みの場合、メダル取得アニメーション後、報酬獲得アニメーションを呼び出す
            m_finishedGetMedalAnimationCounter = 0;

            // Counting restarts from zero. Only a cleared event animates, and every collection
            // button is played, including buttons left without a mission.
            if (m_isClear)
            {
                foreach (var button in m_collectionButtons)
                {
                    // Each button reports back through FinishedGetMedalAnimation when its medal
                    // animation ends.
                    button.SetFinishedGetMedalAnimation(FinishedGetMedalAnimation);
                    button.PlayAnimation();
                }
            }
        }

        /// <summary>
        /// グットメダルアニメーションが終わった時
        /// </summary>
        private void FinishedGetMedalAnimation()
        {
            m_finishedGetMedalAnimationCounter++;

            // The rewards action fires once the count reaches the number of collection buttons.
            // For example, with three buttons the third report triggers it.
            if (m_collectionButtons.Count <= m_finishedGetMedalAnimationCounter)
            {
                FinishedAllGetMedalAnimation();
            }
        }

        /// <summary>
        /// すべてのグットメダルアニメーションが終わった時
        /// </summary>
        private void FinishedAllGetMedalAnimation()
        {
            // This hands the rewards gathered by StockGetMedals to the action set through
            // SetOpenGotRewordsWindow.
            MyMonoBehaviour.SafePerform<List<CollectRewardMasterVO>>(m_openGotRewordsWindow, m_gotRewords);
        }

        /// <summary>
        /// 閉じるボタンがタップされた時
        /// </summary>
        public void OnClickCloseButton()
        {
            // The cancel sound plays on every path, before any close logic.
            PlaySe(SoundManager.Se.Cancel);

            // Without an animation, the window closes at once and CLOSE_HANDLE is not raised.
            if (m_windowAnimation == null)
            {
                OnClose();
                return;
            }

            // The animation is re-enabled only when SafePerformButton reports true for
            // CLOSE_HANDLE. The window then closes in FinishedCloseAnimation.
            if(SafePerformButton(CLOSE_HANDLE))
            {
                m_windowAnimation.enabled = true;
            }
        }

        protected override void FinishedCloseAnimation()
        {
            OnClose();
        }

        private void OnClose()
        {
            Close(true, true);
        }
    }
}
