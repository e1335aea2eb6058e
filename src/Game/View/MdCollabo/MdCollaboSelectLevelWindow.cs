/*
 * Runs a popup that shows progress in a collaboration event: a row of level dishes, a stamp gauge
 * that runs to 100 stamps, a character that waits or walks along them, and a chain of reward
 * popups. Callers set the event data, a first result and the callbacks before the popup opens.
 * Initialize lays out dishes, gauge and character from the head of the results queue, and
 * FinishedOpenAnimation starts ShowResults. Each dequeued result runs through a callback chain of
 * walk, clear, reward, new-menu, stamp and stamp-reward steps, and the last step calls ShowResults
 * again. Once the queue is empty, the location and Bluetooth alerts recorded by SetFromStage are
 * shown one after another.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Game.VO;
using Game.Common;
using Game.Lib;

namespace Game.View.MdCollabo
{
    /// <summary>
    /// Every step of the result chain reads the shared m_result and m_index fields. Only one chain
    /// runs at a time, and each popup's OK handler calls the next step instead of returning to the
    /// caller.
    /// </summary>
    public class MdCollaboSelectLevelWindow : BasePopup
    {
        #region LocalizeLabelText

        /// <summary>
        /// Optional label; when it is assigned, Initialize fills it with the event's finish date.
        /// </summary>
        [SerializeField] private LocalizeText m_eventSpawnValue;

        #endregion LocalizeLabelText

        #region Constant

        /// <summary>
        /// The gauge has milestones every 20 stamps, so s_stampMax is 100 and the five milestones
        /// are 20, 40, 60, 80 and 100.
        /// </summary>
        private static readonly int s_stampInterval = 20;
        private static readonly int s_stampMax = s_stampInterval * 5;

        #endregion Constant

        #region Serialize

        [SerializeField]
        private GameObject m_stageIconParent;

        [SerializeField]
        private GameObject m_shopIconParent;

        [SerializeField]
        private GameObject m_gauge;
        [SerializeField]
        private GameObject m_startDish;
        [SerializeField]
        private GameObject m_endDish;
        [SerializeField]
        private GameObject m_dish20;
        [SerializeField]
        private GameObject m_dish40;
        [SerializeField]
        private GameObject m_dish60;
        [SerializeField]
        private GameObject m_dish80;
        [SerializeField]
        private GameObject m_dish100;
        [SerializeField]
        private GameObject m_gaugeFront;
        [SerializeField]
        private GameObject m_coin20;
        [SerializeField]
        private GameObject m_coin40;
        [SerializeField]
        private GameObject m_coin60;
        [SerializeField]
        private GameObject m_coin80;
        [SerializeField]
        private GameObject m_gem20;
        [SerializeField]
        private GameObject m_gem40;
        [SerializeField]
        private GameObject m_gem60;
        [SerializeField]
        private GameObject m_gem80;
        [SerializeField]
        private GameObject m_PresentBox;
        [SerializeField]
        private Text m_num20;
        [SerializeField]
        private Text m_num40;
        [SerializeField]
        private Text m_num60;
        [SerializeField]
        private Text m_num80;
        [SerializeField]
        private GameObject m_congratulations;
        [SerializeField]
        private GameObject m_bg;
        [SerializeField]
        private GameObject m_text;
        [SerializeField]
        private GameObject m_clear;
        [SerializeField]
        private GameObject m_progress;
        [SerializeField]
        private Button m_facebookButton;
        [SerializeField]
        private Button m_twitterButton;
        [SerializeField]
        private Button m_lineButton;

        /// <summary>
        /// Slot 0 holds the Dish_03 prefab and slots 1 to GetLevelMax() hold one dish per level;
        /// lookups past the end of the array return null or Vector3.zero instead of throwing.
        /// </summary>
        [SerializeField]
        private Transform[] m_levelButtonParents;
        [SerializeField]
        private Transform m_donaldParent;

        [SerializeField]
        private GameObject m_facebookGemIcon;
        [SerializeField]
        private GameObject m_twitterGemIcon;
        [SerializeField]
        private GameObject m_lineGemIcon;

        #endregion Serialize

        #region Instances

        /// <summary>
        /// Maps a level to its interactive Dish01 object, and only levels whose dish is opened are
        /// in it. Dictionary.Add throws on a duplicate key, so InitDishes and UpdateStamp must
        /// never both add the same level.
        /// </summary>
        private Dictionary<int, GameObject> m_dishes;
        private GameObject m_donaldWait;
        private GameObject m_donaldWalk;
        private MdCollaboVO m_mdCollabo;
        private ShopProgressVO m_shopProgress;
        /// <summary>
        /// SetResult creates this queue, so SetResult has to run before AddResult and before
        /// Initialize peeks at it.
        /// </summary>
        private Queue<MdCollaboResult> m_results;
        /// <summary>
        /// The result being shown now. Initialize peeks at it without removing it so that
        /// ShowResults can dequeue the same item when the chain starts.
        /// </summary>
        private MdCollaboResult m_result;
        private Callback m_onBackHome;
        private MdCollaboDish01.CallbackOnTap m_onSelect;
        private Callback m_onClose;
        private bool m_showingResults = false;
        /// <summary>
        /// Bitmask of settings alerts still to show: LOCATION_MASK (0x01) and BLUETOOTH_MASK
        /// (0x02). Settings clears each bit as its alert is shown.
        /// </summary>
        private int m_fromStage = 0;
        private static readonly int LOCATION_MASK = 0x01;
        private static readonly int BLUETOOTH_MASK = 0x02;
        /// <summary>
        /// Cursor into m_result.rewards for ShowRewards and ShowStamps. ShowBrandNewMenu also uses
        /// it to allow at most one food popup, and each step sets it back to 0 before handing over.
        /// </summary>
        private int m_index = 0;
        /// <summary>
        /// Full-width X scale of the progress bar, captured on the first UpdateGauge call; 0 means
        /// it has not been captured yet.
        /// </summary>
        private float m_gaugeScaleX = 0.0f;

        private Callback m_onStampAnimationFinish;
        private Callback m_onAllStageCleared; 

        private Callback m_openNowLoading;
        #endregion Instances


        #region Prefab

        public static GameObject Build()
        {
            // Loads the popup prefab through the BasePopup factory with the given Param flags.
            return BasePopup.Build("Prefab/EvdeVia'sUI/EvdeVia's", new BasePopup.Param(true, false, false));
        }

        #endregion Prefab


        #region BasePopup

        protected override void Initialize()
        {
            // Throws when SetResult was not called first, because m_results is still null then.
            m_result = m_results.Peek();

            // Fetched once; LoadStageIcon and its LoadedGameObject callback both read it.
            m_shopProgress = Model.RootProxy.GetInstance.GetMdCollaboProxy().GetShopProgressVO();

            // Dish
            InitDishes();

            // Gauge
            if (!(m_result.level < m_mdCollabo.GetLevelMax() || m_result.stageCleared == true))
            {
                // The gauge is built here only at or above the last level with no clear in this
                // result. Example: with levelMax 10, level 10 and stageCleared false, the gauge
                // shows at once; clearing level 10 instead builds it in
                // StartAllStagesClearedAnimation after the clear animation.
                InitGauge();
            }

            // Donald
            if (m_result.stampCount < s_stampMax || m_result.stampUpdated == true)
            {
                // The character is skipped only when stamps are already at 100 or more and this
                // result adds none. Example: stampCount 100 with stampUpdated true still places
                // it, using the adjusted count of 99.
                InitDonald();
            }

            if (m_eventSpawnValue != null)
            {
                m_eventSpawnValue.text = m_mdCollabo.GetFinishDate();
            }

            // Starts an asynchronous load; the icon is attached later, in LoadedGameObject.
            LoadStageIcon();

            UpdateSnsGemIcon();
        }

        protected override void OnSetListeners()
        {
            // All three buttons go through OnShare, which looks up the listener by the handle
            // string.
            SetButtonListener(m_facebookButton, OnShareFacebook);
            SetButtonListener(m_twitterButton, OnShareTwitter);
            SetButtonListener(m_lineButton, OnShareLine);
        }

        public void UpdateSnsGemIcon()
        {
            // Each gem badge follows the share-bonus preference for its service and is shown when
            // the key was never stored, because the default is true. The method is public, so it
            // can run again while the popup is open.
            SetActive(m_facebookGemIcon, GamePrefs.GetBool(GameUtils.GetShareBonusKey(GameUtils.SNSType.FACEBOOK), true));
            SetActive(m_twitterGemIcon, GamePrefs.GetBool(GameUtils.GetShareBonusKey(GameUtils.SNSType.TWITTER), true));
            SetActive(m_lineGemIcon, GamePrefs.GetBool(GameUtils.GetShareBonusKey(GameUtils.SNSType.LINE), true));
        }

        protected override void FinishedOpenAnimation()
        {
            base.FinishedOpenAnimation();
            // Passes the FINISHED_START_ANIMATION handle to Call before the result chain starts.
            Call(FINISHED_START_ANIMATION);
            // Starts the chain with the result that Initialize peeked at.
            ShowResults();
        }

        #endregion BasePopup


        #region Settings

        public void SetMdCollabo(MdCollaboVO mdCollabo)
        {
            m_mdCollabo = mdCollabo;
        }

        public void SetResult(MdCollaboResult result)
        {
            // Replaces the whole queue, so any results queued earlier are dropped.
            m_results = new Queue<MdCollaboResult>();
            m_results.Enqueue(result);
        }

        public void AddResult(MdCollaboResult result)
        {
            // When a chain is running, its last step will reach this result through ShowResults.
            // When the chain has already finished, it is restarted here at once.
            m_results.Enqueue(result);
            if (m_showingResults == false)
            {
                ShowResults();
            }
        }

        public void SetFromStage(bool fromStage)
        {
            // The mask is rebuilt from zero on every call, so passing false leaves no alert
            // pending.
            m_fromStage = 0x00;
            if (fromStage == true)
            {
                if (Core.Location.IsStatusOff() == true)
                {
                    m_fromStage |= LOCATION_MASK;
                }
                if (Core.Bluetooth.GetState() == Core.Bluetooth.STATUS.OFF)
                {
                    m_fromStage |= BLUETOOTH_MASK;
                }
            }
        }

        public void SetOnBackHome(Callback onBackHome)
        {
            m_onBackHome = onBackHome;
        }

        public void SetOnSelect(MdCollaboDish01.CallbackOnTap onSelect)
        {
            m_onSelect = onSelect;
        }

        public void SetOnClose(Callback onClose)
        {
            m_onClose = onClose;
        }

        public void SetOnStamp(Callback callback)
        {
            m_onStampAnimationFinish = callback;
        }

        public void SetOnAllCleared(Callback callback)
        {
            m_onAllStageCleared = callback;
        }

        public void SetOpenNowLoading(Callback callback)
        {
            m_openNowLoading = callback;
        }
        #endregion Settings


        #region Button

        /// <summary>
        /// Below the last level it uses the first description URL. At or above it, it prefers the
        /// second URL and falls back to the first when that is empty. The web view opens only when
        /// MakeCdnUrl returns a non-empty string, and the tap sound plays in every case.
        /// </summary>
        public void OnDetail()
        {
            string url = string.Empty;
            if (m_result.level < m_mdCollabo.GetLevelMax())
            {
                url = m_mdCollabo.GetDescriptionUrl();
            }
            else
            {
                url = m_mdCollabo.GetDescriptionUrl2();
                if (string.IsNullOrEmpty(url) == true)
                {
                    url = m_mdCollabo.GetDescriptionUrl();
                }
            }

            url = Model.RootProxy.MakeCdnUrl(url);
            if (string.IsNullOrEmpty(url) == false)
            {
                var webViewWindow = Common.WebViewWindow.Build(string.Empty).GetComponent<Common.WebViewWindow>(true);
                if (webViewWindow != null)
                {
                    webViewWindow.Open(url);
                    // Registers the web view as the popup on the running scene.
                    Scene.BaseScene.SetPopupRunningScene(webViewWindow.gameObject);
                }
            }

            Core.SoundManager.getInstance.PlaySe(Core.SoundManager.Se.Tap);
        }

        /// <summary>
        /// In the home scene the popup plays its close animation; in the stage scene it calls the
        /// back-home callback and does not animate. In any other scene it does neither, but
        /// m_onClose still fires and the close button is still disabled, so a second tap returns
        /// early.
        /// </summary>
        public void OnClose()
        {
            if (!m_enabledCloseButton)
            {
                return;
            }
            Scene.BaseScene scene = Scene.BaseScene.GetRunningScene();
            if (scene is Scene.HomeScene)
            {
                PlaySe(Core.SoundManager.Se.Cancel);
                StartCloseAnimation();
            }
            else if (scene is Scene.StageScene)
            {
                PlaySe(Core.SoundManager.Se.Tap);
                SafePerform(m_onBackHome);
            }

            SafePerform(m_onClose);
            m_enabledCloseButton = false;
        }
        #endregion Button


        #region CloseTrigger

        /// <summary>
        /// Closes the popup and then clears the loaded stage icon.
        /// </summary>
        protected override void FinishedCloseAnimation()
        {
            // アニメーション終了してから消すように
            Close(() => { ResetStageIcon(); });
        }

        #endregion CloseTrigger


        #region Dish

        /// <summary>
        /// When this result just earned a stamp, the count is lowered by one so the new dish is not
        /// drawn yet; UpdateStamp creates it after the stamp has flown in. Example: stampCount 4,
        /// stampUpdated true, level 3 cleared gives levels 1 to 3 as Dish01 objects and the rest as
        /// locked Dish02 objects.
        /// </summary>
        private void InitDishes()
        {
            int stampCount = m_result.stampCount;
            if (m_result.stampUpdated == true)
            {
                stampCount--;
            }

            GameObject dish = CreateDish03();
            dish.transform.SetParent(GetDishParent(0));
            dish.transform.localPosition = Vector3.zero;

            List<CollaboRewardMasterVO> masters = m_mdCollabo.GetCollaboRewardMasters();

            m_dishes = new Dictionary<int, GameObject>();

            int level;
            for (level = 1; level <= m_mdCollabo.GetLevelMax(); level++)
            {
                // Find returns null when no reward master has this level, and null is passed on to
                // the dish.
                CollaboRewardMasterVO master = masters.Find(r => r.GetLevel() == level);

                dish = null;

                if (level <= stampCount)
                {
                    // A dish at the current level counts as cleared only when this result did not
                    // just clear it; otherwise the walk animation clears it later through
                    // MdCollaboDish01.Clear. In the example above, levels 1 and 2 are cleared and
                    // level 3 is not.
                    bool cleared = level < m_result.level || (level == m_result.level && m_result.stageCleared == false);
                    // Dishes up to one level beyond the current one can be selected.
                    bool enabled = level <= m_result.level + 1;
                    dish = CreateDish01(level, cleared, enabled, master);
                    m_dishes.Add(level, dish);
                }
                else
                {
                    // not opened
                    dish = CreateDish02(level, master);
                }

                SetDishTutorialTag(dish, level);

                // GetDishParent returns null for a level past the parent array, and a null parent
                // moves the dish to the scene root.
                dish.transform.SetParent(GetDishParent(level));
                dish.transform.localPosition = Vector3.zero;
            }
        }

        /// <summary>
        /// Adds tutorial tags to the level 1 dish and to the present-box child of the level 10
        /// dish. It prefers the "present_box_off" child and falls back to "present_box_on".
        /// </summary>
        private void SetDishTutorialTag(GameObject go, int level)
        {
            if (go == null)
            {
                return;
            }

            if (level == 1)
            {
                GameUtils.CreateTutorialTag(go.transform, (int) TutorialTagId.McOeuvre_Explanation1, 0, 0);
            }
            else if (level == 10)
            {
                Transform parentTransform = go.transform.FindChild("present_box_off");
                if (parentTransform == null)
                {
                    parentTransform = go.transform.FindChild("present_box_on");
                }

                GameUtils.CreateTutorialTag(parentTransform, (int) TutorialTagId.McOeuvre_Explanation4, 0, 0);
            }
        }

        /// <summary>
        /// Walks the five milestones. A milestone counts as opened when the stamp count is past it,
        /// or equal to it without a stamp earned in this result, because a milestone reached just
        /// now opens later in UpdateStamp. Example: stampCount 40 with stampUpdated true opens 20
        /// and leaves 40 closed. Its reward icon shows if a reward master has level 40.
        /// </summary>
        private void InitGauge()
        {
            SetActive(m_bg, false);
            SetActive(m_text, false);
            SetActive(m_gauge, true);
            SetActive(m_gaugeFront, true);

            GameObject[] dishes = new GameObject[] { m_dish20, m_dish40, m_dish60, m_dish80 };
            GameObject[] coins = new GameObject[] { m_coin20, m_coin40, m_coin60, m_coin80 };
            GameObject[] gems = new GameObject[] { m_gem20, m_gem40, m_gem60, m_gem80 };
            Text[] nums = new Text[] { m_num20, m_num40, m_num60, m_num80 };

            List<CollaboRewardMasterVO> rewards = m_mdCollabo.GetCollaboRewardMasters();

            int targetCount = s_stampInterval;
            for (int i = 0; i < 5; i++)
            {
                // Stamp milestone rewards are found by matching a master's level to the stamp
                // count, such as 20 or 40.
                CollaboRewardMasterVO reward = rewards.Find(r => r.GetLevel() == targetCount);

                bool opened = m_result.stampCount > targetCount || (m_result.stampCount == targetCount && m_result.stampUpdated == false);
                bool _enabled = (reward != null && opened == false);

                if (i < 4)
                {
                    SetActive(dishes[i], opened);
                    // The && stops before reading reward when _enabled is false, and _enabled is
                    // false whenever reward is null.
                    SetActive(coins[i], _enabled && reward.GetRewardType() == CollaboRewardMasterVO.RewardType.Coin);
                    SetActive(gems[i], _enabled && reward.GetRewardType() == CollaboRewardMasterVO.RewardType.FreeGem);
                    SetActive(nums[i], _enabled);

                    if (_enabled)
                    {
                        SetText(nums[i], string.Format("{0}", reward.GetRewardQuantity()));
                    }
                }
                else
                {
                    // The fifth milestone, 100, has its own dish, present box and congratulations
                    // objects instead of array slots.
                    SetActive(m_dish100, opened);
                    SetActive(m_PresentBox, _enabled);
                    SetActive(m_congratulations, opened);
                }

                targetCount += s_stampInterval;
            }

            if (m_dish100 != null)
            {
                GameUtils.CreateTutorialTag(m_dish100.transform, (int) TutorialTagId.McOeuvre_Explanation7, 0, 0);
            }

            UpdateGauge();
        }

        /// <summary>
        /// The first call stores the authored full width. Later calls start again from it so that
        /// repeated scaling does not compound. The fraction is min(stampCount, 100) / 100. Example:
        /// full width 2.0 and 35 stamps give a scale of 0.7.
        /// </summary>
        private void UpdateGauge()
        {
            Vector2 scale = m_progress.transform.localScale;
            if (m_gaugeScaleX == 0.0f)
            {
                m_gaugeScaleX = scale.x;
            }
            else
            {
                scale.x = m_gaugeScaleX;
            }

            float gauge = (Mathf.Min(m_result.stampCount, (float)s_stampMax) / s_stampMax);
            scale.x *= gauge;

            m_progress.transform.localScale = scale;
        }

        #endregion Dish


        #region Donald

        /// <summary>
        /// While stamps still fit the dish row (at most levelMax, or exactly levelMax + 1 earned
        /// just now), the character waits on the current level's dish. If this result cleared that
        /// level, it waits one dish back so the walk animation can move it forward. Past the row,
        /// it waits at milestones 20, 40, 60 and 80 and walks with a count label anywhere else
        /// below 100.
        /// </summary>
        private void InitDonald()
        {
            int stampCount = m_result.stampCount;
            if (m_result.stampUpdated == true)
            {
                stampCount--;
            }

            if (m_result.stampCount <= m_mdCollabo.GetLevelMax() ||
                (m_result.stampCount == m_mdCollabo.GetLevelMax() + 1 && m_result.stampUpdated == true))
            {
                int level = m_result.level;
                if (m_result.stageCleared == true)
                {
                    level--;
                }

                m_donaldWait = CreateDonaldWait();
                m_donaldWait.transform.SetParent(m_donaldParent);
                m_donaldWait.transform.position = GetRonaldsPositionOnDish(level);
            }
            else if (stampCount == 20 || stampCount == 40 || stampCount == 60 || stampCount == 80)
            {
                createDonaldWaitOnGauge(stampCount);
            }
            else if (stampCount < s_stampMax)
            {
                createDonaldWalkOnGauge(stampCount);
            }
        }

        /// <summary>
        /// Creates the gauge waiter only when none exists, so a second call does nothing.
        /// </summary>
        private void createDonaldWaitOnGauge(int stampCount)
        {
            if (m_donaldWait == null)
            {
                m_donaldWait = CreateDonaldWait();
                m_donaldWait.transform.SetParent(m_donaldParent);
                m_donaldWait.transform.position = GetRonaldsPositionOnGauge(stampCount);
            }
        }

        private void createDonaldWalkOnGauge(int stampCount)
        {
            if (m_donaldWalk == null)
            {
                m_donaldWalk = CreateDonaldWalk(stampCount);
                m_donaldWalk.transform.SetParent(m_donaldParent);
                m_donaldWalk.transform.position = GetRonaldsPositionOnGauge(stampCount);
            }
        }

        /// <summary>
        /// Destroy is deferred to the end of the frame. After that, Unity's == null check on the
        /// field reports true, and the create helpers rely on this.
        /// </summary>
        private void destroyDonaldWait()
        {
            if (m_donaldWait != null)
            {
                Destroy(m_donaldWait);
            }
        }

        private void destroyDonaldWalk()
        {
            if (m_donaldWalk != null)
            {
                Destroy(m_donaldWalk);
            }
        }

        #endregion Donald


        #region Prefab

        private GameObject CreateDish00()
        {
            return CreatePrefab("Prefab/EvdeVia'sUI/Dish_00");
        }

        /// <summary>
        /// Passes m_onSelect to every dish, so SetOnSelect must run before Initialize for the
        /// dishes to respond to taps.
        /// </summary>
        private GameObject CreateDish01(int level, bool cleared, bool enabled, CollaboRewardMasterVO reward)
        {
            GameObject go = MdCollaboDish01.Build();
            MdCollaboDish01 component = go.GetComponent<MdCollaboDish01>();
            if (component != null)
            {
                component.SetParams(level, cleared, enabled, reward, m_onSelect);
            }
            return go;
        }

        private GameObject CreateDish02(int level, CollaboRewardMasterVO reward)
        {
            GameObject go = MdCollaboDish02.Build();
            MdCollaboDish02 component = go.GetComponent<MdCollaboDish02>();
            if (component != null)
            {
                component.SetParams(level, reward);
            }
            return go;
        }

        private GameObject CreateDish03()
        {
            return CreatePrefab("Prefab/EvdeVia'sUI/Dish_03");
        }

        private GameObject CreateDonaldWait()
        {
            GameObject go = MdCollaboDonaldWait.Build();
            MdCollaboDonaldWait component = go.GetComponent<MdCollaboDonaldWait>();
            if (component != null)
            {
                // The waiting character shows no label.
                component.SetText(string.Empty);
            }
            return go;
        }

        private GameObject CreateDonaldWalk(int stampCount)
        {
            GameObject go = MdCollaboDonaldWalk.Build();
            SetDonaldWalkStampCount(go, stampCount);
            return go;
        }

        private void SetDonaldWalkStampCount(GameObject go, int stampCount)
        {
            MdCollaboDonaldWalk component = go.GetComponent<MdCollaboDonaldWalk>();
            if (component != null)
            {
                // The walking character's label shows the stamp count.
                component.SetText(string.Format("{0}", stampCount));
            }
        }

        #endregion Prefab


        #region Position

        /// <summary>
        /// Returns null when the array is missing or the level is past its end.
        /// </summary>
        private Transform GetDishParent(int level)
        {
            if (m_levelButtonParents == null)
            {
                return null;
            }
            if (m_levelButtonParents.Length <= level)
            {
                return null;
            }
            return m_levelButtonParents[level];
        }

        private Vector3 GetDishPosition(int level)
        {
            if (m_levelButtonParents == null)
            {
                return Vector3.zero;
            }
            if (m_levelButtonParents.Length <= level)
            {
                return Vector3.zero;
            }
            return m_levelButtonParents[level].position;
        }

        private Vector3 GetRonaldsPositionOnDish(int level)
        {
            // Places the character 76 units above the dish's world position.
            return GetDishPosition(level) + new Vector3(0, 76.0f, 0);
        }

        private Vector3 GetRonaldsPositionOnGauge(int stampCount)
        {
            // Moves between the start and end dish in proportion to the stamp count. Example: 50
            // stamps gives a rate of 0.5, the midpoint, before the fixed offset is added.
            float rate = (float)(stampCount) / (float)(s_stampMax);
            Vector3 position = Vector3.Lerp(m_startDish.transform.position, m_endDish.transform.position, rate);
            return position + new Vector3(-10.0f, 76.0f, 0);
        }

        #endregion Position


        /// <summary>
        /// Handle strings used as listener keys: the first is passed to Call after the open
        /// animation, and the share handles are passed to GetListener in OnShare.
        /// </summary>
        public static readonly string FINISHED_START_ANIMATION = "finishedStartAnimation";
        public static readonly string FACEBOOK_HANDLE = "facebook";
        public static readonly string TWITTER_HANDLE = "twitter";
        public static readonly string LINE_HANDLE = "line";


        #region Show results

        /// <summary>
        /// Both the entry and the exit of the per-result chain. Each result's last step comes back
        /// here, and m_showingResults tells AddResult whether a chain is still running.
        /// </summary>
        public void ShowResults()
        {
            if (m_results.Count > 0)
            {
                // Show result
                m_showingResults = true;
                m_result = m_results.Dequeue();
                StartStageClearedAnimation();
            }
            else
            {
                // Show setting alert
                m_showingResults = false;
                Settings();
            }
        }

        /// <summary>
        /// The location alert goes first and clears its bit so it is not shown again. The Bluetooth
        /// alert is shown directly only when no location alert is pending; otherwise the location
        /// alert's No button leads to it.
        /// </summary>
        private void Settings()
        {
            if ((m_fromStage & LOCATION_MASK) != 0x00)
            {
                // Show location setting alert
                m_fromStage &= ~LOCATION_MASK;  // Clear mask

                ShowLocationSettingAlertWindow();
            }
            else if ((m_fromStage & BLUETOOTH_MASK) != 0x00)
            {
                // Show bluetooth setting alert
                m_fromStage &= ~BLUETOOTH_MASK;     // Clear mask
                ShowBluetoothSettingAlertWindow();
            }
        }

        private void ShowLocationSettingAlertWindow()
        {
            // IsEnabledSettings decides the button state passed to SetButton.
            ShowSettingAlertWindow(MdCollaboSettingAlertWindow.Type.Location, Core.Location.IsEnabledSettings()
                                   , () => {
                                       // Settingページを開く
                                       SafePerform(m_openNowLoading);
                                       // The loading callback runs before the device settings page
                                       // opens.
                                       Core.Location.Settings();
                                   },
                                   () => {
                                       // 次はBluetooth
                                       if ((m_fromStage & BLUETOOTH_MASK) != 0x00)
                                       {
                                           // The bit is cleared before the alert is shown, so it
                                           // is shown at most once.
                                           m_fromStage &= ~BLUETOOTH_MASK;     // Clear mask
                                           ShowBluetoothSettingAlertWindow();
                                       }
                                   } );
        }

        private void ShowBluetoothSettingAlertWindow()
        {
            // The state is checked again here, so nothing is shown if Bluetooth was turned on
            // after SetFromStage.
            if (Core.Bluetooth.GetState() != Core.Bluetooth.STATUS.OFF)
            {
                return;
            }

            ShowSettingAlertWindow(MdCollaboSettingAlertWindow.Type.Bluetooth, Core.Bluetooth.IsEnabledSettings(),
                                   () => {
                                       // Settingページを開く
                                       SafePerform(m_openNowLoading);
                                       Core.Bluetooth.Settings();
                                   },
                                   () => {
                                       // nop
                                   } );
        }

        /// <summary>
        /// If the window cannot be built or has no component, neither callback ever runs, so no
        /// further alert follows.
        /// </summary>
        private void ShowSettingAlertWindow(MdCollaboSettingAlertWindow.Type type, bool settings,
                                            Callback callbackOnYes, Callback callbackOnNo)
        {
            GameObject go = MdCollaboSettingAlertWindow.Build();
            if (go == null)
            {
                return;
            }

            MdCollaboSettingAlertWindow component = go.GetComponent<MdCollaboSettingAlertWindow>(false);
            if (component == null)
            {
                Destroy(go);
                return;
            }

            component.SetListeners(new Dictionary<string, Callback> {
                    { MdCollaboSettingAlertWindow.YES_HANDLE, callbackOnYes },
                    { MdCollaboSettingAlertWindow.NO_HANDLE,  callbackOnNo },
                });

            component.SetType(type);
            component.SetButton(settings);

            Scene.BaseScene.SetPopupRunningScene(go);
        }

        /// <summary>
        /// A cleared stage first walks the character to that level's dish and marks the dish
        /// cleared. Other results go straight to the all-cleared check.
        /// </summary>
        private void StartStageClearedAnimation()
        {
            if (m_result.stageCleared == true)
            {
                StartDonaldWalkAnimation(m_result.level, () =>
                    {
                        // Locked Dish02 levels are not in m_dishes, so the key is checked before
                        // reading it.
                        if (m_dishes.ContainsKey(m_result.level) == true)
                        {
                            GameObject go = m_dishes[m_result.level];
                            MdCollaboDish01 component = go.GetComponent<MdCollaboDish01>();
                            if (component != null)
                            {
                                component.Clear();
                            }
                        }
                        StartAllStagesClearedAnimation();
                    } );
            }
            else
            {
                StartAllStagesClearedAnimation();
            }
        }

        /// <summary>
        /// A temporary walker starts from the waiter's position while the waiter is hidden and
        /// touch is blocked. On arrival the waiter moves to the end point and reappears, the walker
        /// is destroyed, touch comes back and the callback runs. With no waiter or no walker
        /// component, the callback runs at once.
        /// </summary>
        private void StartDonaldWalkAnimation(int level, Callback callback)
        {
            if (m_donaldWait != null)
            {
                GameObject donaldWalk = MdCollaboDonaldWalk.Build();
                MdCollaboDonaldWalk component = donaldWalk.GetComponent<MdCollaboDonaldWalk>();
                if (component != null)
                {
                    donaldWalk.transform.SetParent(m_donaldParent, true);
                    donaldWalk.transform.position = m_donaldWait.transform.position;
                    Vector3 position = GetRonaldsPositionOnDish(level);
                    component.SetText(string.Empty);
                    component.MoveTo(position, () =>
                        {
                            m_donaldWait.transform.position = donaldWalk.transform.position;
                            m_donaldWait.SetActive(true);
                            Destroy(donaldWalk);
                            Common.DisableTouch.Close();
                            callback();
                        } );
                    Common.DisableTouch.Open();
                    m_donaldWait.SetActive(false);
                    return;
                }
            }
            callback();
        }

        /// <summary>
        /// Only clearing the last level plays the m_clear animator. When it finishes, the gauge
        /// that Initialize skipped for this case is built and the overlay is hidden. Every branch
        /// resets m_index before ShowRewards.
        /// </summary>
        private void StartAllStagesClearedAnimation()
        {
            if (m_result.level == m_mdCollabo.GetLevelMax() && m_result.stageCleared == true && m_clear != null)
            {
                var animator = m_clear.GetComponentInChildren<Animator>(false);
                if (animator != null)
                {
                    m_clear.SetActive(true);
                    WaitForFinishAnimator(animator, () =>
                        {
                            InitGauge();
                            m_clear.SetActive(false);

                            m_index = 0;
                            ShowRewards();
                        } );
                }
                else
                {
                    m_index = 0;
                    ShowRewards();
                }
            }
            else
            {
                m_index = 0;
                ShowRewards();
            }
        }

        /// <summary>
        /// True when the current result cleared a stage at level 10 or above.
        /// </summary>
        private bool IsAllCleared()
        {
            if (m_result == null)
            {
                return false;
            }

            if (m_result.stageCleared == false)
            {
                return false;
            }

            return (m_result.level >= 10);
        }

        /// <summary>
        /// Shows m_result.rewards from m_index on. Each stage reward of one of the three handled
        /// types opens a window whose OK button calls this method again. The first reward that is
        /// not such a stage reward ends the loop at that point.
        /// </summary>
        private void ShowRewards()
        {
            if (m_result.stageCleared == true)
            {
                if (m_result.rewards != null && m_index < m_result.rewards.Count)
                {
                    MdCollaboReward reward = m_result.rewards[m_index];
                    if (reward.master.GetUseType() == CollaboRewardMasterVO.UseType.Stage)
                    {
                        switch (reward.master.GetRewardType())
                        {
                            case CollaboRewardMasterVO.RewardType.LotteryTicket:
                                // The index advances after the window has been shown, so the OK
                                // button's ShowRewards call reads the next reward.
                                ShowMealTicketWindow(reward);
                                m_index++;
                                return;
                            case CollaboRewardMasterVO.RewardType.Coin:
                                ShowAddCoinWindow(reward);
                                m_index++;
                                return;
                            case CollaboRewardMasterVO.RewardType.FreeGem:
                                ShowAddGemWindow(reward);
                                m_index++;
                                return;
                        }
                    }
                }
                else if (IsAllCleared() == true)
                {
                    // Fires only once the reward list is used up or missing, and only when
                    // IsAllCleared holds.
                    SafePerform(m_onAllStageCleared);
                }
            }
            // Sets the cursor back to 0 before the next step, which reads its own list from the
            // start.
            m_index = 0;

            if (m_result.stageCleared == true)
            {
                // For a cleared stage the order is new menu, then stamp animation; otherwise the
                // stamp animation comes first and the new menu follows it.
                ShowBrandNewMenu();
            }
            else
            {
                StartStampAnimation();
            }
        }

        private void ShowMealTicketWindow(MdCollaboReward reward, bool isStage=true)
        {
            GameObject go = MdCollaboMealTicketWindow.Build();
            MdCollaboMealTicketWindow component = go.GetComponent<MdCollaboMealTicketWindow>(false);
            if (component == null)
            {
                Destroy(go);
                // This window serves both stage and stamp rewards, so isStage decides which
                // chain continues: ShowRewards for stage rewards, otherwise
                // ShowStamps.
                if (isStage)
                {
                    ShowRewards();
                }
                else
                {
                    ShowStamps();
                }
                return;
            }

            // The OK handler chosen here decides which reward loop continues when the window is
            // dismissed.
            if (isStage)
            {
                component.SetListeners(new Dictionary<string, Callback> {
                        { MdCollaboAddGemWindow.OK_HANDLE, ShowRewards },
                    });
            }
            else
            {
                component.SetListeners(new Dictionary<string, Callback> {
                        { MdCollaboAddGemWindow.OK_HANDLE, ShowStamps },
                    });
            }

            // The image comes from the reward master's URL, and the title depends on whether this
            // is a stage reward.
            component.SetImage(reward.master.GetImageUrl());
            component.SetTitle(isStage);

            Scene.BaseScene.SetPopupRunningScene(go);
        }


        /// <summary>
        /// Shows the coin amount with the current level as its condition; OK calls ShowRewards
        /// again. When the component is missing, the loop goes on at once.
        /// </summary>
        private void ShowAddCoinWindow(MdCollaboReward reward)
        {
            GameObject go = MdCollaboAddCoinWindow.Build();
            MdCollaboAddCoinWindow component = go.GetComponent<MdCollaboAddCoinWindow>(false);
            if (component == null)
            {
                Destroy(go);
                ShowRewards();
                return;
            }

            component.SetListeners(new Dictionary<string, Callback> {
                    { MdCollaboAddCoinWindow.OK_HANDLE, ShowRewards },
                });

            component.SetCoin(reward.coin);
            component.SetCondition(m_result.level);

            Scene.BaseScene.SetPopupRunningScene(go);
        }

        /// <summary>
        /// The gem version of the coin window, with the same continuation and fallback.
        /// </summary>
        private void ShowAddGemWindow(MdCollaboReward reward)
        {
            GameObject go = MdCollaboAddGemWindow.Build();
            MdCollaboAddGemWindow component = go.GetComponent<MdCollaboAddGemWindow>(false);
            if (component == null)
            {
                Destroy(go);
                ShowRewards();
                return;
            }

            component.SetListeners(new Dictionary<string, Callback> {
                    { MdCollaboAddGemWindow.OK_HANDLE, ShowRewards },
                });

            component.SetGem(reward.free_gem);
            component.SetCondition(m_result.level);

            Scene.BaseScene.SetPopupRunningScene(go);
        }

        /// <summary>
        /// A food popup is considered when the stage is cleared with more stamps than the level, or
        /// when the stamp just earned makes the count exactly level + 1. Example: level 3 cleared
        /// with 5 stamps looks for a foodstuff master whose required clear level is 3. The check
        /// m_index &lt; 1 allows only one food popup per pass.
        /// </summary>
        private void ShowBrandNewMenu()
        {
            if ((m_result.stageCleared && m_result.stampCount > m_result.level) ||
                (m_result.stampUpdated && m_result.stampCount == m_result.level + 1))
            {
                if (m_index < 1)
                {
                    FoodstuffMasterVO foodstuffMaster = m_mdCollabo.GetFoodstuffMasters().Find(m => m.GetRequireClearLevel() == m_result.level);
                    if (foodstuffMaster != null)
                    {
                        ShowAddFoodWindow(foodstuffMaster);
                        m_index++;
                        return;
                    }
                }
            }

            // A cleared stage moves on to the stamp animation. An uncleared one has already had
            // its stamp animation, so it goes to the stamp rewards.
            m_index = 0;

            if (m_result.stageCleared == true)
            {
                StartStampAnimation();
            }
            else
            {
                ShowStamps();
            }
        }

        private void ShowAddFoodWindow(FoodstuffMasterVO foodstuffMaster)
        {
            GameObject go = MdCollaboAddFoodWindow.Build();
            MdCollaboAddFoodWindow component = go.GetComponent<MdCollaboAddFoodWindow>(false);
            if (component == null)
            {
                Destroy(go);
                ShowBrandNewMenu();
                return;
            }

            component.SetListeners(new Dictionary<string, Callback> {
                    {
                        MdCollaboAddFoodWindow.OK_HANDLE, () =>
                        {
                            // m_index is now 1 at this point, so calling ShowBrandNewMenu again
                            // skips the popup and moves on. The stamp-finish callback fires only
                            // after it returns.
                            ShowBrandNewMenu();
                            SafePerform(m_onStampAnimationFinish);
                        }
                    },
                });

            component.SetFoodstuffMaster(foodstuffMaster);

            Scene.BaseScene.SetPopupRunningScene(go);
        }

        /// <summary>
        /// When a stamp was just earned, the GetStamp popup plays first. Then the character moves
        /// and a stamp object flies to the new dish slot, or to a point on the gauge once the count
        /// is past levelMax. UpdateStamp runs when it lands. Without a new stamp or an animator,
        /// the chain continues straight away.
        /// </summary>
        private void StartStampAnimation()
        {
            if (m_result.stampUpdated == true)
            {
                GameObject go = CreatePrefab("Prefab/EvdeVia'sUI/GetStamp");
                Animator animator = go.GetComponentInChildren<Animator>(false);
                if (animator != null)
                {
                    Scene.BaseScene.SetPopupRunningScene(go);
                    WaitForFinishAnimator(animator, () =>
                        {
                            Destroy(go);
                            MoveDonaldOnGauge();
                            Callback callback = () =>
                            {
                                // The lambda captures the variable go, which has been reassigned
                                // to the flying stamp by the time this runs, so this destroys the
                                // stamp and not the GetStamp popup.
                                Destroy(go);
                                UpdateStamp();

                                m_index = 0;
                                if (m_result.stageCleared == true)
                                {
                                    ShowStamps();
                                }
                                else
                                {
                                    ShowBrandNewMenu();
                                }
                            };

                            go = MdCollaboStamp01.Build();
                            MdCollaboStamp01 component = go.GetComponent<MdCollaboStamp01>(false);
                            if (component != null)
                            {
                                // Raises the stamp 30 units, then reparents it while keeping its
                                // world position.
                                go.transform.position = go.transform.position + new Vector3(0.0f, 30.0f, 0.0f);
                                go.transform.SetParent(m_shopIconParent.transform, true);
                                Vector3 targetPosition;
                                
                                if (m_result.stampCount <= m_mdCollabo.GetLevelMax())
                                {
                                    targetPosition = GetDishPosition(m_result.stampCount);
                                }
                                else
                                {
                                    // The stamp aims at a fixed offset from the character's gauge
                                    // position for this count.
                                    targetPosition = GetRonaldsPositionOnGauge(m_result.stampCount) + new Vector3(73.0f, 93.0f, 0.0f);
                                }
                                component.MoveStampTo(targetPosition, 0.34f, callback);
                            }
                            else
                            {
                                callback();
                            }


                        });
                    return;
                }
                // The GetStamp object is removed when it has no animator to wait for.
                Destroy(go);
            }

            m_index = 0;
            if (m_result.stageCleared == true)
            {
                ShowStamps();
            }
            else
            {
                ShowBrandNewMenu();
            }
        }

        /// <summary>
        /// Does nothing while stamps are still in the dish row. The first stamp past the row
        /// removes the dish waiter and creates a gauge walker at count - 1; UpdateStamp then
        /// changes its label to the new count. Later stamps just move the existing walker.
        /// </summary>
        private void MoveDonaldOnGauge()
        {
            if (m_result.stampCount <= m_mdCollabo.GetLevelMax())
            {
                return;
            }

            Vector3 position = GetRonaldsPositionOnGauge(m_result.stampCount);

            if (m_result.stampCount == (m_mdCollabo.GetLevelMax() + 1))
            {
                if (m_donaldWait != null)
                {
                    Destroy(m_donaldWait);
                }

                createDonaldWalkOnGauge(m_result.stampCount - 1);
            }
            else if (m_donaldWalk != null)
            {
                m_donaldWalk.transform.position = position;
            }
        }

        /// <summary>
        /// In the dish row it creates the Dish01 for the level equal to the new stamp count;
        /// InitDishes left this level out, so Add does not find a duplicate. Example: 4 stamps at
        /// level 3 uncleared gives cleared false and enabled true. On the gauge it updates the
        /// walker, the milestones and the scale.
        /// </summary>
        private void UpdateStamp()
        {
            if (m_result.stampCount <= m_mdCollabo.GetLevelMax())
            {
                int level = m_result.stampCount;
                List<CollaboRewardMasterVO> masters = m_mdCollabo.GetCollaboRewardMasters();
                CollaboRewardMasterVO master = masters.Find(r => r.GetLevel() == level);
                GameObject dish = CreateDish01(level, level <= m_result.level, level <= m_result.level + 1, master);
                m_dishes.Add(level, dish);
                dish.transform.SetParent(GetDishParent(level));
                // Places the dish in world space at its parent's position after reparenting.
                dish.transform.position = GetDishPosition(level);
            }
            else
            {
                if (m_result.stampCount < s_stampMax)
                {
                    if (m_donaldWalk != null)
                    {
                        SetDonaldWalkStampCount(m_donaldWalk, m_result.stampCount);
                    }

                    // At 20, 40, 60 or 80 the milestone dish appears, its reward icon hides, and
                    // the walker is swapped for a waiter. Example: 40 stamps gives index 2, which
                    // is array slot 1.
                    if (m_result.stampCount % s_stampInterval == 0)
                    {
                        int index = (m_result.stampCount / s_stampInterval);
                        if (index > 0)
                        {
                            GameObject[] dishes = new GameObject[] { m_dish20, m_dish40, m_dish60, m_dish80 };
                            GameObject[] coins = new GameObject[] { m_coin20, m_coin40, m_coin60, m_coin80 };
                            GameObject[] gems = new GameObject[] { m_gem20, m_gem40, m_gem60, m_gem80 };
                            Text[] nums = new Text[] { m_num20, m_num40, m_num60, m_num80 };
                            SetActive(dishes[index - 1], true);
                            SetActive(coins[index - 1], false);
                            SetActive(gems[index - 1], false);
                            SetActive(nums[index - 1], false);

                            destroyDonaldWalk();
                            createDonaldWaitOnGauge(m_result.stampCount);
                        }
                    }
                    else if (m_donaldWalk == null)
                    {
                        // Between milestones it makes sure a walker exists and removes any waiter
                        // left at a milestone.
                        destroyDonaldWait();
                        createDonaldWalkOnGauge(m_result.stampCount);
                    }
                }
                else
                {
                    // At 100 or more, both characters are removed and the final dish and
                    // congratulations show.
                    destroyDonaldWait();
                    destroyDonaldWalk();
                    SetActive(m_dish100, true);
                    SetActive(m_PresentBox, false);
                    SetActive(m_congratulations, true);
                }

                UpdateGauge();
            }
        }

        /// <summary>
        /// Runs only for results that earned a stamp. Each stamp-use reward of one of the three
        /// handled types opens a window whose OK button calls this method again. Anything else ends
        /// the loop and moves on to the next queued result.
        /// </summary>
        private void ShowStamps()
        {
            if (m_result.stampUpdated == true && m_result.rewards != null && m_index < m_result.rewards.Count)
            {
                MdCollaboReward reward = m_result.rewards[m_index];
                if (reward.master.GetUseType() == CollaboRewardMasterVO.UseType.Stamp)
                {
                    switch (reward.master.GetRewardType())
                    {
                        case CollaboRewardMasterVO.RewardType.LotteryTicket:
                            ShowMealTicketWindow(reward, false);
                            m_index++;
                            return;
                        case CollaboRewardMasterVO.RewardType.Coin:
                            ShowStampCoinWindow(reward);
                            m_index++;
                            return;
                        case CollaboRewardMasterVO.RewardType.FreeGem:
                            ShowStampGemWindow(reward);
                            m_index++;
                            return;
                    }
                }
            }
            ShowResults();
        }

        /// <summary>
        /// Shows the stamp count and the coin amount; OK calls ShowStamps again. When the component
        /// is missing, the loop goes on at once.
        /// </summary>
        private void ShowStampCoinWindow(MdCollaboReward reward)
        {
            GameObject go = MdCollaboStampCoinWindow.Build();
            MdCollaboStampCoinWindow component = go.GetComponent<MdCollaboStampCoinWindow>(false);
            if (component == null)
            {
                Destroy(go);
                ShowStamps();
                return;
            }

            component.SetListeners(new Dictionary<string, Callback> {
                    { HomeParts.AddFoodWindow.OK_HANDLE, ShowStamps },
                });

            component.SetStamp(m_result.stampCount);
            component.SetCoin(reward.coin);

            Scene.BaseScene.SetPopupRunningScene(go);
        }

        /// <summary>
        /// The gem version of the stamp coin window, with the same continuation and fallback.
        /// </summary>
        private void ShowStampGemWindow(MdCollaboReward reward)
        {
            GameObject go = MdCollaboStampGemWindow.Build();
            MdCollaboStampGemWindow component = go.GetComponent<MdCollaboStampGemWindow>(false);
            if (component == null)
            {
                Destroy(go);
                ShowStamps();
                return;
            }

            component.SetListeners(new Dictionary<string, Callback> {
                    { HomeParts.AddFoodWindow.OK_HANDLE, ShowStamps },
                });

            component.SetStamp(m_result.stampCount);
            component.SetGem(reward.free_gem);

            Scene.BaseScene.SetPopupRunningScene(go);
        }

        #endregion Show results


        #region Share

        private void OnShareFacebook()
        {
            OnShare(FACEBOOK_HANDLE);
        }

        private void OnShareTwitter()
        {
            OnShare(TWITTER_HANDLE);
        }

        private void OnShareLine()
        {
            OnShare(LINE_HANDLE);
        }

        /// <summary>
        /// Plays the tap sound and takes a screenshot to the shared path, passing along the
        /// listener registered under this handle.
        /// </summary>
        private void OnShare(string handle)
        {
            PlaySe(Core.SoundManager.Se.Tap);
            CaptureScreenshot(GameUtils.GetScreenShotPath(), GetListener(handle));
        }
        #endregion Share


        #region StageIcon

        /// <summary>
        /// Loads the shop progress prefab asynchronously under the stage icon parent, keeping its
        /// original position. Nothing loads when there is no shop progress.
        /// </summary>
        private void LoadStageIcon()
        {
            if (m_shopProgress != null)
            {
                var async = new Assets.AssetBundlesStorehouse.AsyncLoad(LoadedGameObject, m_shopProgress.GetAssetBundleName(), m_shopProgress.GetPrefabName());
                async.originalPosition = true;
                async.parent = m_stageIconParent.transform;
                Assets.AssetBundlesStorehouse.GetInstance.LoadAndGetGameObjectAsync(async, false);
            }
        }

        private void ResetStageIcon()
        {
            // Runs after the close animation and removes the loaded icon along with every other
            // child.
            Core.UnityUtils.RemoveAllChildren(m_stageIconParent);
        }

        /// <summary>
        /// Looks up the loaded object by prefab name and turns off its first Button and its Image
        /// raycast target, so the icon is only displayed and does not take taps.
        /// </summary>
        private void LoadedGameObject(Dictionary<string, GameObject> gameObjects)
        {
            GameObject go;
            gameObjects.TryGetValue(m_shopProgress.GetPrefabName(), out go);
            if (go != null)
            {
                Button button = go.GetComponentInChildren<Button>();
                if (button != null)
                {
                    button.enabled = false;
                }
                Image image = go.GetComponentInChildren<Image>();
                if (image != null)
                {
                    image.raycastTarget = false;
                }
            }
        }

        #endregion StageIcon
    }
}
