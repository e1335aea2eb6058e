/*
 * Runs the upgrade screen for the current shop. The player switches between a kitchen view and an
 * interior view and buys upgrades from a scrolling list at the bottom. Initialize gets the proxies
 * and starts a coroutine that builds the list, stage prefabs, interior images, header and touch
 * input, one frame per step. It then applies the kitchen images and fades in. A stage switch, by
 * button or by vertical swipe, cycles m_currentStage, slides m_stage and refills the list, and
 * ChangedStage may open a tutorial step before swipes are enabled. Upgrade requests go through
 * UpgradeProxy, whose callbacks refresh panels and stage images, and completion checks are queued
 * through a MultipleTaskCaller that skips an article code it already holds.
 */
using System.Collections.Generic;
using System.Collections;

using UnityEngine;
using UnityEngine.UI;


using Core;
using Game;
using Game.VO;
using Game.View;
using Game.Common;
using Game.Lib;
using Game.Model;
using Game.Assets;
using Game.View.CookingParts;
using Game.View.UpgradeParts;
using Game.View.RankingParts;
using Game.View.HomeParts;
using Game.View.Common;
using Game.Scene;

using SelectLevel = Game.View.SelectLevel;
using GemShop = Game.View.GemShop;

namespace Game.Scene
{
    /// <summary>
    /// Scene controller for the upgrade screen; it relies on inherited helpers such as LoadScene,
    /// SetPopup, ShowNowLoading, PlaySe and the error windows.
    /// </summary>
    public class UpgradeScene : CommonViewScene
    {
        // define
        private enum StageState
        {
            /// <summary>
            /// INTERIOR is 0 and KITCHEN is 1, and stage switching computes (current + 1) modulo
            /// the member count, so this order decides which stage follows which, and any added
            /// member would join that cycle.
            /// </summary>
            INTERIOR,
            KITCHEN
        }

        // serialize field
        [SerializeField]
        private Transform m_headerParent = null;

        /// <summary>
        /// Container that is moved to show one stage: the world origin for the interior, (0, 386,
        /// 0) for the kitchen, as set in ChangeStage.
        /// </summary>
        [SerializeField]
        private GameObject m_stage = null;

        /// <summary>
        /// Parent of the kitchen prefab and root searched for BaseSampleFood; ChangedStage hides it
        /// once the interior is shown and ChangeStage reactivates it when the kitchen is chosen.
        /// </summary>
        [SerializeField]
        private GameObject m_kitchen = null;

        /// <summary>
        /// Parent that CreateKitchenAndInterior places the interior prefab under, at local origin.
        /// </summary>
        [SerializeField]
        private GameObject m_interior = null;

        /// <summary>
        /// Button shown only while the interior stage is current; m_gotoInterior is its opposite,
        /// so exactly one of the pair is active after each update.
        /// </summary>
        [SerializeField]
        private GameObject m_gotoKitchen = null;

        [SerializeField]
        private GameObject m_gotoInterior = null;

        // private field
        private HomeHeader m_headerSource = null;

        /// <summary>
        /// Header instance loaded in CreateHeader and parented under m_headerParent; m_headerSource
        /// is its HomeHeader component.
        /// </summary>
        private GameObject m_header = null;

        /// <summary>
        /// Created fresh for this scene in Initialize, while the other proxies are shared
        /// instances.
        /// </summary>
        private UpgradeProxy m_upgradeProxy = null;

        private HomeProxy m_homeProxy = null;

        private CookingProxy m_cookingProxy = null;

        private MasterProxy m_masterProxy = null;

        /// <summary>
        /// Set to false just before KitchenSettings starts its final 0.5-second delay and set to
        /// true by the delayed callback.
        /// </summary>
        private bool m_isInitKitchen = false;

        // private field
        private TouchListener m_touchListener = null;
        /// <summary>
        /// Screen-space listener used only for swipes between stages; it is built after the first
        /// stage change completes and never rebuilt while it exists.
        /// </summary>
        private TouchListener m_swipeListener = null;

        /// <summary>
        /// Scroll list from the bottom prefab, which also receives the world-space touches.
        /// AddTouchListener and ChangeStage use it without a null check, so CreateBottom must have
        /// set it before they run.
        /// </summary>
        private ScrollPanelController m_listController = null;

        private Ranking m_rankingSource = null;

        private UserProxy m_userProxy;

        /// <summary>
        /// Interior components found under this object after the stage prefabs are parented;
        /// UpdateInteriorImages matches them to interior VOs by position.
        /// </summary>
        private List<Interior> m_interiorSources = new List<Interior>();

        /// <summary>
        /// Starts as KITCHEN, so the scene opens on the kitchen with the go-to-interior button
        /// visible.
        /// </summary>
        private StageState m_currentStage = StageState.KITCHEN;

        /// <summary>
        /// Runs RequestCheckUpgrade for queued UpgradeVOs; OnCompleteUpgrade reads its values to
        /// avoid queuing the same article code twice.
        /// </summary>
        private MultipleTaskCaller<UpgradeVO> m_multipleTaskCaller = new MultipleTaskCaller<UpgradeVO>();

        /// <summary>
        /// True from ChangeStage until ChangedStage finishes; OnMenu and OnSelectLevel do nothing
        /// while it is set.
        /// </summary>
        private bool m_isChanging = false;

        /// <summary>
        /// Blocks OnChangeStage while a stage move is running; only ChangedStage clears it.
        /// </summary>
        private bool m_chengeStageLock = false;

        /// <summary>
        /// Screen y where the current swipe began, compared with the end y in SwipeEnd.
        /// </summary>
        private float m_swipeStartPos = 0;

        /// <summary>
        /// SwipeEnd acts only when a begin was seen with no cancel since.
        /// </summary>
        private bool m_isSwiping = false;

        private BaseSampleFood[] m_sampleFoodSources = null;

        private BaseCookware[] m_baseCookwareSources = null;

        // private method
        protected override void Initialize()
        {
            m_homeProxy = HomeProxy.GetInstance;
            m_upgradeProxy = new UpgradeProxy();
            m_cookingProxy = CookingProxy.GetInstance;
            m_userProxy = RootProxy.GetInstance.GetUserProxy();
            m_masterProxy = RootProxy.GetInstance.GetMasterProxy();

            // ショップデータ作成（最初に）
            m_cookingProxy.CreateShop();

            // レベル選択画面事前構築
            SelectLevel.SelectLevelWindow.PreBuild();

            // The scene is built in a coroutine so the steps below can be spread across frames.
            this.StartCoroutine(CreateUpgradeScene());
        }

        /// <summary>
        /// Each step is followed by yield return null, so each runs on its own frame. The order
        /// matters: the stage prefabs must be parented before FindInteriors searches for Interior
        /// components, and CreateBottom must set m_listController before AddTouchListener wires
        /// touches to it. FadeIn is passed to KitchenSettings, so the loading screen only opens
        /// after every kitchen image is applied and the final delay has passed.
        /// </summary>
        private IEnumerator CreateUpgradeScene()
        {
            CreateBottom();
            yield return null;

            // Gives the cookware class the cooking proxy before StopCooking and before any
            // cookware receives a KitchenVO.
            BaseCookware.SetStorage(m_cookingProxy);

            BaseCookware.StopCooking();
            yield return null;

            CreateKitchenAndInterior();
            yield return null;

            m_interiorSources = FindInteriors();
            yield return null;

            UpdateInteriorImages();
            yield return null;

            CreateHeader();
            yield return null;

            // Button visibility follows m_currentStage, which is KITCHEN here, so only
            // m_gotoInterior ends up active.
            m_gotoKitchen.SetActive( m_currentStage == StageState.INTERIOR );
            yield return null;

            m_gotoInterior.SetActive( m_currentStage == StageState.KITCHEN );
            yield return null;

            AddTouchListener();
            yield return null;

            this.StartCoroutine(KitchenSettings(FadeIn));
        }

        /// <summary>
        /// Disposes whichever listeners were created, then turns touch handling off through the
        /// static TouchListener call, undoing EnabledTouches from AddTouchListener.
        /// </summary>
        private void OnDestroy()
        {
            if (m_touchListener != null)
            {
                m_touchListener.Dispose();
            }

            if (m_swipeListener != null)
            {
                m_swipeListener.Dispose();
            }

            TouchListener.DisabledTouches();
        }

        /// <summary>
        /// ChangeStage(true) places the stage instantly and calls ChangedStage at once. With the
        /// kitchen current it also starts KitchenSettings again. After that, if a loading screen
        /// exists, its open animation plays and the screen is disposed when the animation ends.
        /// </summary>
        private void FadeIn()
        {
            ChangeStage(true);

            Loading loading = Loading.GetCurrentSource();

            if (loading == null)
            {
                return;
            }

            loading.OpenAnimation( delegate 
            {
                loading.Dispose();
            });
        }

        /// <summary>
        /// Loads the bottom list under this object and wires selection, bonus charging and shop
        /// data into it. If the prefab or its ScrollPanelController is missing, it returns early
        /// and m_listController stays null.
        /// </summary>
        private void CreateBottom()
        {
            GameObject source = AssetBundlesStorehouse.GetInstance.GetGameObject("Prefab/Upgrade/Common/UpgradeBottom", this.transform);

            if (source == null)
            {
                return;
            }

            m_listController = source.GetComponentInChildren<ScrollPanelController>();

            if (m_listController == null)
            {
                return;
            }

            m_listController.SetOnSelect( OnSelect );
            m_listController.SetOnCharge( OnChargeBonusItemButton );
            m_listController.SetShopProgress( m_cookingProxy.GetShopProgress() );
            m_listController.SetShopMaster( m_cookingProxy.GetShopMaster() );
        }

        /// <summary>
        /// Creates the list's touch listener once; it works in world points and forwards all four
        /// touch phases to the scroll list.
        /// </summary>
        private void AddTouchListener()
        {
            if (m_touchListener != null)
            {
                return;
            }

            m_touchListener = TouchListener.Build("TouchListener");

            if (m_touchListener == null)
            {
                return;
            }

            m_touchListener.UseWorldPoint();

            m_touchListener.SetTouchBegan = m_listController.TouchBegin;
            m_touchListener.SetTouchMoved = m_listController.TouchMove;
            m_touchListener.SetTouchEnded = m_listController.TouchEnded;
            m_touchListener.SetTouchCanceled = m_listController.TouchCanceled;

            TouchListener.EnabledTouches();
        }

        /// <summary>
        /// Creates the swipe listener once. Because it uses screen points, the 200 threshold in
        /// SwipeEnd is measured in screen-space units.
        /// </summary>
        private void AddSwipeListener()
        {
            if (m_swipeListener != null)
            {
                return;
            }

            m_swipeListener = TouchListener.Build("TouchListener");

            if (m_swipeListener == null)
            {
                return;
            }

            m_swipeListener.UseScreenPoint();

            m_swipeListener.SetTouchBegan = SwipeBegin;
            m_swipeListener.SetTouchMoved = SwipeMove;
            m_swipeListener.SetTouchEnded = SwipeEnd;
            m_swipeListener.SetTouchCanceled = SwipeCancel;
        }

        /// <summary>
        /// Only the y coordinate is recorded; horizontal movement plays no part in stage switching.
        /// </summary>
        private void SwipeBegin(Vector2 pos)
        {
            m_isSwiping = true;
            m_swipeStartPos = pos.y;
        }

        private void SwipeMove(Vector2 pos)
        {
        }

        /// <summary>
        /// In the kitchen the y must fall by more than 200 between begin and end, and in the
        /// interior it must rise by more than 200. For example, in the kitchen a start of 900 and
        /// an end of 650 (difference 250) switches to the interior, while an end of 750 (difference
        /// 150) does nothing. A switch is animated through ChangeStage(false), and the swipe state
        /// is reset either way.
        /// </summary>
        private void SwipeEnd(Vector2 pos)
        {
            if (!m_isSwiping)
            {
                return;
            }

            var currentPos = pos.y;
            var canChange = false;

            if (m_currentStage == StageState.KITCHEN)
            {
                if (m_swipeStartPos > currentPos && m_swipeStartPos - currentPos > 200f)
                {
                    canChange = true;
                }
            }
            else
            {
                if (m_swipeStartPos < currentPos && currentPos - m_swipeStartPos > 200f)
                {
                    canChange = true;
                }
            }

            if (canChange)
            {
                var arr = System.Enum.GetValues(typeof(StageState));
                // With two members, KITCHEN (1) becomes (1 + 1) % 2 = 0, INTERIOR, and INTERIOR
                // (0) becomes 1, KITCHEN.
                m_currentStage = (StageState)(((int)m_currentStage + 1) % arr.Length);
                ChangeStage(false);
            }

            m_isSwiping = false;
        }

        private void SwipeCancel(Vector2 pos)
        {
            m_isSwiping = false;
        }

        /// <summary>
        /// Builds both prefab paths from the lower-cased shop type; for a type of "ABC" the
        /// interior path is "Prefab/Stage/abc/Interior/Interior". The interior is loaded first, and
        /// if it is missing the method returns before the kitchen is loaded. Each prefab sits at
        /// the local origin of its parent.
        /// </summary>
        private void CreateKitchenAndInterior()
        {
            // interior
            string shopType = m_cookingProxy.GetShopMaster().GetShopType().ToLower();
            string path = "Prefab/Stage/"+shopType+"/Interior/Interior";
            GameObject prefab = AssetBundlesStorehouse.GetInstance.GetGameObject(path);

            if (prefab == null)
            {
                return;
            }

            prefab.transform.SetParent(m_interior.transform);
            prefab.transform.localPosition = Vector3.zero;


            // kitchen
            path = "Prefab/Stage/"+shopType+"/Kitchen/Kitchen";
            prefab = AssetBundlesStorehouse.GetInstance.GetGameObject(path);

            if (prefab == null)
            {
                return;
            }

            prefab.transform.SetParent(m_kitchen.transform);
            prefab.transform.localPosition = Vector3.zero;
        }

        /// <summary>
        /// The tap sound plays even when the lock rejects the press. Otherwise the lock is set
        /// before the stage toggles, and ChangedStage clears it when the move completes.
        /// </summary>
        public void OnChangeStage()
        {
            PlaySe(SoundManager.Se.Tap);

            if (m_chengeStageLock)
            {
                return;
            }

            m_chengeStageLock = true;
            var arr = System.Enum.GetValues(typeof(StageState));
            m_currentStage = (StageState)(((int)m_currentStage + 1) % arr.Length);
            ChangeStage(false);
        }

        /// <summary>
        /// Passed to the tutorial window as its callback. The lock is set again after OnChangeStage
        /// returns, so it stays set whether or not that call acted, until ChangedStage clears it.
        /// </summary>
        private void OnChangeStageWithLock()
        {
            OnChangeStage();
            m_chengeStageLock = true;
        }

        /// <summary>
        /// The interior keeps the zero position. The kitchen uses (0, 386, 0), is reactivated and
        /// has its images reapplied through KitchenSettings. The list is emptied and m_isChanging
        /// is set before the move. With force, the world position is set directly and
        /// ChangedStage(true) runs at once. Otherwise the stage moves linearly over 1 second, with
        /// "ChangedStage" on this object named for the end of the move; the parameterless public
        /// overload fits that name-only call and passes false.
        /// </summary>
        private void ChangeStage(bool force = false)
        {
            //ステージ倉庫移動量
            var stagePosition = Vector3.zero;

            switch (m_currentStage)
            {
                // 店内
                case StageState.INTERIOR:
                    break;
                // 厨房
                case StageState.KITCHEN:
                    stagePosition = new Vector3(0, 386f, 0);//ステージ位置
                    m_kitchen.SetActive(true);
                    this.StartCoroutine(KitchenSettings());
                    break;
                default:
                    break;
            }
            // Panels are removed before the move; ChangedStage refills the list for the new stage.
            m_listController.RemovePanels();
            m_isChanging = true;

            if (force)
            {
                if (m_stage != null)
                {
                    m_stage.transform.position = stagePosition;
                }
                ChangedStage(true);
            }
            else
            {
                GameUtils.MoveToWithLinear(m_stage, 1f, stagePosition, "ChangedStage", this.gameObject, 0f);
            }

            // Buttons switch at the start of the move, not when it ends.
            m_gotoKitchen.SetActive( m_currentStage == StageState.INTERIOR );
            m_gotoInterior.SetActive( m_currentStage == StageState.KITCHEN );
        }


        /// <summary>
        /// Applies images for every kitchen entry except type code 0 (none), waiting 0.05 seconds after each
        /// one. For example, 10 entries take about 0.5 seconds, plus a 0.5-second delay before
        /// m_isInitKitchen becomes true and the callback runs.
        /// </summary>
        private IEnumerator KitchenSettings(Callback callback = null)
        {
            float waitTime = 0f;
            List<UpgradeVO> list;
            var isUpgradeNow = false;

            // Kitchen entries come from the highest shop progress master, not from the currently
            // selected shop level.
            list = new List<UpgradeVO>( m_upgradeProxy.GetKitchens( m_cookingProxy.GetHighestShopProgressMaster() ) );

            foreach ( UpgradeVO vo in list)
            {
                // A direct cast; the null check below only skips null entries.
                var kitchenVo = (KitchenVO)vo;

                if (kitchenVo == null)
                {
                    continue;
                }

                if (kitchenVo.GetTypeCode() == 0)
                {
                    continue;
                }

                SetKitchenImage(kitchenVo, isUpgradeNow);
                waitTime += 0.05f;
                if (waitTime > 0)
                {
                    yield return new WaitForSeconds(waitTime);
                    // Reset after each wait, so every entry waits 0.05 seconds rather than an
                    // accumulating amount.
                    waitTime = 0f;
                }
            }

            Callback method;

            method = delegate
            {
                m_isInitKitchen = true;

                if (callback != null)
                {
                    callback();
                }
            };

            m_isInitKitchen = false;
            this.StartCoroutine(DelayAction(0.5f, method));
        }

        /// <summary>
        /// Cookware is updated before sample food. isUpgradeNow is false during setup and true when
        /// called from OnCompleteUpgrade.
        /// </summary>
        private void SetKitchenImage(KitchenVO kitchenVO, bool isUpgradeNow)
        {
            SetCookwareImage(kitchenVO, isUpgradeNow);
            SetSampleFoodImage(kitchenVO);
        }

        /// <summary>
        /// Finds the recipe for this VO's base type among the food samples of the current shop
        /// code. If none is found, nothing changes. Otherwise each BaseSampleFood under m_kitchen
        /// whose base type matches is rebuilt from that recipe and VO.
        /// </summary>
        private void SetSampleFoodImage(KitchenVO kitchenVO)
        {
            Dictionary<int, RecipeMasterVO> recipes = m_upgradeProxy.GetFoodSamples( m_cookingProxy.GetShopCode() );
            RecipeMasterVO recipe = null;

            recipes.TryGetValue(kitchenVO.GetBaseType(), out recipe);

            BaseSampleFood[] sampleFoodSources = m_kitchen.GetComponentsInChildren<BaseSampleFood>();

            if (recipe != null)
            {
                foreach ( BaseSampleFood sample in sampleFoodSources )
                {
                    if (sample.GetBaseType() == kitchenVO.GetBaseType())
                    {
                        sample.CreateSampleFood(recipe, kitchenVO);
                    }
                }
            }
        }

        /// <summary>
        /// Searches the whole scene hierarchy under this object; with Unity's default, components
        /// on inactive objects are not returned. A cookware item is updated when its type matches,
        /// the VO level is at least the cookware level and the food flags agree. For example, a
        /// level-3 VO updates matching cookware of levels 1 to 3 but not level 4.
        /// </summary>
        private void SetCookwareImage(KitchenVO kitchenVO, bool isUpgradeNow)
        {
            BaseCookware[] baseCookwareSources = GetComponentsInChildren<BaseCookware>();

            foreach ( BaseCookware cookware in baseCookwareSources)
            {
                if (kitchenVO.GetBaseType() == cookware.GetKitchenVoType() && kitchenVO.GetLevel() >= cookware.GetCookwareLevel() && kitchenVO.IsFood() == cookware.IsFoodContainer())
                {
                    cookware.SetKitchenVO(kitchenVO, isUpgradeNow);
                }
            }
        }

        /// <summary>
        /// Forwards false, so the list is refilled without force.
        /// </summary>
        public void ChangedStage()
        {
            ChangedStage(false);
        }

        /// <summary>
        /// Runs when a stage move ends. For the interior it hides the kitchen, fills the list with
        /// interiors, registers the finish callback, and picks INTERIOR_UPGRADE if the previous
        /// tutorial scene was KITCHEN_UPGRADE. For the kitchen it picks KITCHEN_UPGRADE_END, and
        /// reports tutorial completion, if the previous scene was INTERIOR_UPGRADE; otherwise it
        /// picks KITCHEN_UPGRADE. Swipes are enabled when no scene is chosen or the tutorial window
        /// does not open. Both flags are cleared at the end.
        /// </summary>
        public void ChangedStage(bool isForce)
        {
            TutorialMasterVO.TutorialScene scene = TutorialMasterVO.TutorialScene.NONE;

            if (m_currentStage != StageState.KITCHEN)
            {
                m_kitchen.SetActive(false);

                if (IsPrevTutorialScene(TutorialMasterVO.TutorialScene.KITCHEN_UPGRADE))
                {
                    scene = TutorialMasterVO.TutorialScene.INTERIOR_UPGRADE;
                }

                if (m_listController != null)
                {
                    m_listController.SetUpgrades( m_upgradeProxy.GetInteriors( m_cookingProxy.GetHighestShopProgressMaster() ), isForce );
                    m_listController.SetUpgradeFinish( OnCompleteUpgrade );
                }
            }
            else
            {
                if (IsPrevTutorialScene(TutorialMasterVO.TutorialScene.INTERIOR_UPGRADE))
                {
                    scene = TutorialMasterVO.TutorialScene.KITCHEN_UPGRADE_END;

                    // チュートリアル完了、adjust送信
                    AdProxy.TrackEventTutorial();
                }
                else
                {
                    scene = TutorialMasterVO.TutorialScene.KITCHEN_UPGRADE;
                }

                if (m_listController != null)
                {
                    m_listController.SetUpgrades( m_upgradeProxy.GetKitchens( m_cookingProxy.GetHighestShopProgressMaster() ), isForce );
                }
            }

            if (scene == TutorialMasterVO.TutorialScene.NONE)
            {
                AddSwipeListener();
            }
            else if ( !OpenTutorialWindow( scene, OnChangeStageWithLock ) )
            {
                AddSwipeListener();
            }

            m_isChanging = false;
            m_chengeStageLock = false;
        }

        /// <summary>
        /// Loads the common header under m_headerParent at local origin on the "Header" sorting
        /// layer and wires the user, menu and gem shop into it. It stops early, leaving the header
        /// unconfigured, if the prefab or its HomeHeader is missing.
        /// </summary>
        private void CreateHeader()
        {
            m_header = AssetBundlesStorehouse.GetInstance.GetGameObject("Prefab/Common/Header/CommonHeader");

            if (m_header == null)
            {
                return;
            }

            m_header.transform.SetParent(m_headerParent);
            m_header.transform.localPosition = Vector3.zero;
            UnityUtils.ChangeSortingLayer(m_header, "Header");

            m_headerSource = m_header.GetComponent<HomeHeader>();

            if (m_headerSource == null)
            {
                return;
            }

            m_headerSource.SetUser( m_homeProxy.GetUser() );
            m_headerSource.SetOnMenu( OnMenu );
            m_headerSource.SetOnGemShop( OnGemShop );
            m_headerSource.SetIsCatUI( m_userProxy.HaveHeaderCat() );
            m_headerSource.InitPos();
            m_headerSource.ShowHeader();
        }

        /// <summary>
        /// Ignored during a stage change. Otherwise it opens the pause popup, where home leaves the
        /// scene, option opens options and close has no handler.
        /// </summary>
        private void OnMenu()
        {
            if (m_isChanging)
            {
                return;
            }

            UpgradePause source = MyMonoBehaviour.GetComponent<UpgradePause>( UpgradePause.Build(), true );

            if (source == null)
            {
                return;
            }

            Dictionary<string, Callback> listeners = new Dictionary<string, Callback>()
            {
                { UpgradePause.HOME_HANDLE, BackHome },
                { UpgradePause.OPTION_HANDLE, OnOption },
                { UpgradePause.CLOSE_HANDLE, null }
            };

            source.SetListeners(listeners);
            SetPopup(source);
        }

        private void BackHome()
        {
            LoadScene(SCENE_NAME_GOTO_HOME);
        }

        private void OnOption()
        {
            Option.ShowOption();
        }

        /// <summary>
        /// Only enabled interior VOs for the highest progress master are used. Each Interior takes
        /// the first VO at the same position. If that position matches upgradeTarget, the interior
        /// runs Upgrade while the VO is still under construction and Upgraded once it is not; all
        /// other interiors just receive SetInteriorVO. With a null target, as at startup, every
        /// matched interior takes the plain path, and interiors with no matching VO are left
        /// unchanged.
        /// </summary>
        private void UpdateInteriorImages(InteriorVO upgradeTarget = null)
        {
            List<UpgradeVO> vos = m_upgradeProxy.GetInteriors( m_cookingProxy.GetHighestShopProgressMaster() );
            vos = vos.FindAll( delegate(UpgradeVO vo)
            {
                return vo.IsEnable();
            });

            foreach (Interior interior in m_interiorSources)
            {
                foreach (InteriorVO vo in vos)
                {
                    if (vo.GetPosition() == interior.GetInteriorPosition())
                    {
                        bool isUpgrade = upgradeTarget != null && upgradeTarget.GetPosition() == vo.GetPosition();

                        if (isUpgrade)
                        {
                            if (vo.IsConstruction())
                            {
                                interior.Upgrade(vo);
                            }
                            else
                            {
                                interior.Upgraded(vo);
                            }
                        }
                        else
                        {
                            interior.SetInteriorVO(vo);
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// The window opens only when a next level exists, and not for an item that is upgrading
        /// without being under construction.
        /// </summary>
        private void OnSelect(UpgradeVO vo)
        {
            UpgradeVO upgrade = vo.GetNext();

            if (upgrade == null)
            {
                return;
            }

            if (vo.IsUpgrading() && !vo.IsConstruction())
            {
                return;
            }

            ShowUpgradeWindow(vo);
        }

        /// <summary>
        /// The OK handler passes the selected VO itself, not its GetNext result, to OnUpgrade;
        /// close and cancel only dismiss the window.
        /// </summary>
        private void ShowUpgradeWindow(UpgradeVO upgrade)
        {
            UpgradeWindow source = MyMonoBehaviour.GetComponent<UpgradeWindow>( UpgradeWindow.Build(), true );

            if (source == null)
            {
                return;
            }

            Dictionary<string, Callback> listeners = new Dictionary<string, Callback>()
            {
                { UpgradeWindow.OK_HANDLE,
                    delegate()
                    {
                        OnUpgrade(upgrade);
                    }
                },
                { UpgradeWindow.CLOSE_HANDLE, null },
                { UpgradeWindow.CANCEL_HANDLE, null }
            };

            source.SetListeners(listeners);
            source.SetUnlockPriceGem( m_cookingProxy.GetShopMaster().GetForceUnlockPrice() );
			source.SetIsLockedBonus( m_cookingProxy.IsLockedBonusCurrentShop() );
            source.SetUpgrade(upgrade);
            SetPopup(source);
        }

        /// <summary>
        /// An item already upgrading is finished at once through OnNoTimeUpgrade, and a bonus item
        /// in a shop whose bonus is locked goes to the unlock flow. Anything else sends a start
        /// request. On success the list refreshes, and items that are not under construction
        /// complete immediately with force; items under construction complete later through the
        /// list's finish callback. On failure the error handler runs.
        /// </summary>
        private void OnUpgrade(UpgradeVO upgrade)
        {
            if (upgrade == null)
            {
                return;
            }

            if (upgrade.IsUpgrading())
            {
                OnNoTimeUpgrade(upgrade);
                return;
            }

            if (upgrade.IsBonus() && m_cookingProxy.IsLockedBonusCurrentShop())
            {
                OnUnlockBonus();
                return;
            }

            ShowNowLoading(true);

            m_upgradeProxy.RequestStartUpgrade( upgrade,
                delegate()
                {
                    ShowNowLoading(false);

                    if (m_listController != null)
                    {
                        m_listController.OnCompleteUpgrade();
                    }

                    if (!upgrade.IsConstruction())
                    {
                        OnCompleteUpgrade(upgrade, true);
                    }
                },
                delegate(ErrorCode code)
                {
                    ShowNowLoading(false);
                    OnErrorUpgrade(code);
                }
            );
        }

        /// <summary>
        /// Registered with the list through SetUpgradeFinish; passing false means the result is
        /// first checked with the server.
        /// </summary>
        private void OnCompleteUpgrade(UpgradeVO upgrade)
        {
            OnCompleteUpgrade(upgrade, false);
        }

        /// <summary>
        /// Without force, the server check is queued through the task caller, unless a queued value
        /// already has the same article code. With force, the panel is updated, then the interior
        /// images or the kitchen images are redrawn depending on IsInterior.
        /// </summary>
        private void OnCompleteUpgrade(UpgradeVO upgrade, bool force)
        {
            if (upgrade == null)
            {
                return;
            }

            // m_kitchenにあるパネルはサーバーに叩く必要がないので自動検索のところで処理する
            if (!force)
            {
                // ViewにまだONサーバコールバックの関数を保持していなければ保持する
                if ( !m_multipleTaskCaller.ExistMethod() )
                {
                    m_multipleTaskCaller.SetMethod(RequestCheckUpgrade);
                }

                // 同様の処理が実行途中ならサーバに叩かない
                if
                (
                    m_multipleTaskCaller
                        .GetValues()
                        .Exists
                        (
                            delegate(UpgradeVO a)
                            {
                                return a.GetArticleCode() == upgrade.GetArticleCode();
                            }
                        )
                )
                {
                    return;
                }

                m_multipleTaskCaller.Call(upgrade);
                return;
            }

            if (m_listController != null)
            {
                m_listController.UpdatePanel(upgrade);
            }

            if (upgrade.IsInterior())
            {
                UpdateInteriorImages( (InteriorVO)upgrade );
            }
            else
            {
                SetKitchenImage( (KitchenVO)upgrade, true );
            }
        }

        /// <summary>
        /// Asks the server for the item's status. If it is no longer upgrading, the upgrade is
        /// applied locally and completed with force; otherwise only the list is refreshed. The
        /// callback reports the end of this run to the task caller. On error a retry box appears:
        /// retry runs the callback and then queues the check again, and declining returns to the
        /// title.
        /// </summary>
        private void RequestCheckUpgrade(UpgradeVO value, Callback callback)
        {
            ShowNowLoading(true);

            m_upgradeProxy.RequestUpgradeStatus( value,
                delegate()
                {
                    ShowNowLoading(false);

                    if (!value.IsUpgrading())
                    {
                        m_upgradeProxy.Upgrade(value);
                        OnCompleteUpgrade(value, true);
                    }
                    else if (m_listController != null)
                    {
                        m_listController.OnCompleteUpgrade();
                    }

                    SafePerform(callback);
                },
                delegate(ErrorCode code)
                {
                    ShowNowLoading(false);
                    AlertBox.Create( AlertBox.ALERTBOX_TYPE.RETRY_NO, delegate(bool isRetry)
                        {
                            if (isRetry)
                            {
                                SafePerform(callback);
                                OnCompleteUpgrade(value, false);
                                return;
                            }

                            BackTitle();
                        } );
                }
            );
        }

        /// <summary>
        /// The two stage-upgrade errors both show the same OK alert and return to the title. A coin
        /// or gem shortage shows its error window with the gem shop as the follow-up, and any other
        /// code shows the common error.
        /// </summary>
        private void OnErrorUpgrade(ErrorCode code)
        {
            switch (code)
            {
                case ErrorCode.Play_StageUpgradingError:
                    AlertBox.Create
                    (
                        AlertBox.ALERTBOX_TYPE.OK,
                        "LOADING_8_DETANOKOSHINOKONAUTAMETAITORUGAMENNIMODORIMASU",
                        delegate()
                        {
                            BackTitle();
                        }
                    );
                    break;
                case ErrorCode.Play_StageAlreadyUpgradeError:
                    AlertBox.Create
                    (
                        AlertBox.ALERTBOX_TYPE.OK,
                        "LOADING_8_DETANOKOSHINOKONAUTAMETAITORUGAMENNIMODORIMASU",
                        delegate()
                        {
                            BackTitle();
                        }
                    );
                    break;
                case ErrorCode.User_NotEnoughCoinError:
                    ShowCoinErrorWindow(OnGemShop);
                    break;
                case ErrorCode.User_NotEnoughGemError:
                    ShowGemErrorWindow(OnGemShop);
                    break;
                default:
                    ShowCommonErrorWindow();
                    break;
            }
        }

		/// <summary>
		/// Checks again that the bonus is locked before sending the request. On success
		/// OnForceUnlockedBonus refreshes the list, but it does not start the upgrade that led
		/// here.
		/// </summary>
		private void OnUnlockBonus()
		{
            if (!m_cookingProxy.IsLockedBonusCurrentShop())
            {
                return;
            }

			ShowNowLoading(true);

			m_cookingProxy.ForceUnlockBonus(
				OnForceUnlockedBonus,
				delegate (ErrorCode code)
				{
					ShowNowLoading(false);
					OnErrorUpgrade(code);
				}
			);
		}

		/// <summary>
		/// Only for items still upgrading. On success the item completes with force, so the server
		/// status check in RequestCheckUpgrade is skipped.
		/// </summary>
		private void OnNoTimeUpgrade(UpgradeVO vo)
		{
			if (!vo.IsUpgrading())
			{
				return;
			}

			ShowNowLoading( true );

			m_upgradeProxy.NoTimeUpgrade( vo,
				delegate()
				{
					ShowNowLoading( false );
					OnCompleteUpgrade( vo, true );
				},
				delegate(ErrorCode code)
				{
					ShowNowLoading(false);
					OnErrorUpgrade(code);
				}
			);
		}

		/// <summary>
		/// Hides the loading indicator and refreshes the list; the response itself is not read.
		/// </summary>
		private void OnForceUnlockedBonus(ResponseDataElements.UnlockBonus response)
		{
			ShowNowLoading(false);

			if (m_listController != null)
			{
				m_listController.OnCompleteUpgrade();
			}
		}

        /// <summary>
        /// Uses Unity's default search, so interiors on inactive objects are not included.
        /// </summary>
        private List<Interior> FindInteriors()
        {
            return new List<Interior>( GetComponentsInChildren<Interior>() );
        }

        /// <summary>
        /// The back key opens the level selection window instead of leaving the scene directly.
        /// </summary>
        protected override void OnBackKey()
        {
            OnSelectLevel();
        }

        /// <summary>
        /// Ignored while the stage is changing, which also keeps the back key inactive during a
        /// move.
        /// </summary>
        public void OnSelectLevel()
        {
            if (m_isChanging)
            {
                return;
            }

            PlaySe(SoundManager.Se.Tap);
            ShowSelectLevel();
        }

        /// <summary>
        /// Close and home both return to the home scene, and the upgrade entry only force-closes
        /// the window, which keeps the player here. The ranking entry calls OnTouchEventRanking,
        /// whose body is empty. The window opens with a flag telling it whether a ranking event is
        /// open for this shop.
        /// </summary>
        private void ShowSelectLevel()
        {
            GameObject prefab = SelectLevel.SelectLevelWindow.Build();

            if (prefab == null)
            {
                return;
            }

            SelectLevel.SelectLevelWindow source = MyMonoBehaviour.GetComponent<SelectLevel.SelectLevelWindow>( prefab, false );

            if (source == null)
            {
                return;
            }

            Dictionary<string, Callback> listeners = new Dictionary<string, Callback>()
            {
                { SelectLevel.SelectLevelWindow.CLOSE_HANDLE, BackHome },
                { SelectLevel.SelectLevelWindow.HOME_HANDLE, BackHome },
                { SelectLevel.SelectLevelWindow.UPGRADE_HANDLE, delegate() { source.OnForceClose(); } },
                { SelectLevel.SelectLevelWindow.RANKING_HANDLE, OnTouchEventRanking },
                { SelectLevel.SelectLevelWindow.FINISHED_START_ANIMATION, delegate() { } }
            };

            int shopCode = m_cookingProxy.GetShopCode();
            ShopProgressVO progress = m_upgradeProxy.GetShopProgressVO(shopCode);

            // キャッチャブル醤油を解放するのに全開放されていないとキャッチャブル醤油と全開放フラグが立ってしまうため
            // 先にここでセットしとく
            source.SetShopProgressVO(progress);
            source.SetListeners(listeners);
            source.SetOnSelected(OnSelectedLevel);
            source.SetFoodUpgradeMasters( m_masterProxy.GetFoodUpgradeMastersWithoutBonus(shopCode) );
            source.SetShopLevelProgresses( m_upgradeProxy.GetShopLevelProgresses(shopCode) );
            source.SetShopLevelReward( m_masterProxy.GetShopLevelRewardClosestToClearedLevel(shopCode, progress.GetHighestCleardLevel()) );
            source.SetCatMasters( m_masterProxy.GetCatMasters() );
            source.SetTotalStarNum( m_userProxy.GetTotalStarNum() );
            source.SetFriends( m_upgradeProxy.GetFriends() );
            source.SetupUpgradeSceneView();
            source.Open(false, RootProxy.GetInstance.GetRankingEventProxy().ExistOpening(shopCode));
            SetPopup(prefab);
        }

        private void OnTouchEventRanking()
        {
        }

        private void OnTouchRanking()
        {
        }

        private void OnLoggedInRanking()
        {
        }

        private void OnSwitchRanking(int category, bool isEvent, bool isRanker)
        {
        }

        /// <summary>
        /// Passes the loaded ranking on only when a ranking view has been assigned.
        /// </summary>
        private void OnLoadedRanking(List<RankingVO> ranking)
        {
            if (m_rankingSource == null)
            {
                return;
            }

            m_rankingSource.SetRanking(ranking);
        }

        /// <summary>
        /// If the built prefab has no AddFoodWindow, the prefab is destroyed so it does not stay in
        /// the scene; the OK handler has no action.
        /// </summary>
        private void ShowAddFoodWindow(FoodstuffMasterVO foodstuffMaster)
        {
            if (foodstuffMaster == null)
            {
                return;
            }

            GameObject prefab = AddFoodWindow.Build();
            AddFoodWindow source = MyMonoBehaviour.GetComponent<AddFoodWindow>(prefab, false);

            if (source == null)
            {
                if (prefab != null)
                {
                    Destroy(prefab);
                }

                return;
            }

            Dictionary<string, Callback> listeners = new Dictionary<string, Callback>()
            {
                { AddFoodWindow.OK_HANDLE, null }
            };

            source.SetListeners(listeners);
            source.SetFoodstuffMaster(foodstuffMaster);
            SetPopup(prefab);
        }

        /// <summary>
        /// The chosen level and endless flag are stored on the cooking proxy before the ranking
        /// window opens, so they are already set when its play handler reloads the stage.
        /// </summary>
        private void OnSelectedLevel(int level, bool isExtra)
        {
            m_cookingProxy.SetLevel(level);
            m_cookingProxy.SetEndlessMode( isExtra );

            ShowFriendRanking(level, isExtra);
        }

        /// <summary>
        /// Home leaves the scene, play reloads the stage, and the login-change handler reopens this
        /// window with the same level and flag. When a ranking event is open for the shop, the
        /// event code replaces the shop code in the ranking parameters and the window receives the
        /// event data.
        /// </summary>
        private void ShowFriendRanking(int level, bool isExtra)
        {
            ShowFriendRankingWindow(delegate( SelectLevel.IRankingWindow window, Dictionary<string, Callback> listeners)
                {
                    listeners[SelectLevel.RankingWindow.HOME_HANDLE] = delegate()
                        {
                            BackHome();
                        };
                    listeners[SelectLevel.RankingWindow.PLAY_HANDLE] = delegate()
                        {
                            GotoShop();
                        };
                    listeners[SelectLevel.RankingWindow.CHANGE_FACEBOOK_LOGIN_HANDLE] = delegate()
                        {
                            ShowFriendRanking(level, isExtra);
                        };

					int shopCode = m_cookingProxy.GetShopCode();
                    bool existEvent = GetRankingEventProxy().ExistOpening( shopCode );
                    if (existEvent)
                    {
                        shopCode = GetRankingEventProxy().GetEventCode();
                        window.SetRankingEvent( GetRankingEventProxy().GetRankingEvent() );
                    }
				    ShopLevelRankingParamVO shopLevelRankingParam = new ShopLevelRankingParamVO( shopCode, level, isExtra, existEvent );

                    window.SetShopMaster( m_cookingProxy.GetShopMaster() );
                    window.SetShopLevelRankingParam( shopLevelRankingParam );
                    window.SetIsFacebookLogin( m_userProxy.IsLinkedFacebook() );
                    SetUpdateRankingCallback(window);
                }
            , false );
        }

		/// <summary>
		/// Reloads the stage scene, using the level stored on the cooking proxy by OnSelectedLevel.
		/// </summary>
		public void GotoShop()
		{
            LoadScene(SCENE_NAME_RELOAD_STAGE);
		}

		private void OnChargeBonusItemButton()
		{
			ShowChargeBonusItemWindow();
		}

		/// <summary>
		/// The bonus count falls back to 0 when there is no shop progress. The purchase button
		/// passes the chosen pack along with this window, so the result handlers can close it.
		/// </summary>
		private void ShowChargeBonusItemWindow()
		{
			GameObject prefab = BonusItemWindow.Build();
			BonusItemWindow source = MyMonoBehaviour.GetComponent<BonusItemWindow>(prefab, true);

            if (source == null)
            {
                return;
            }

            source.SetOnChargeBonusItemButton( 
					delegate( int pack )
					{
                        OnChargeBonusItem( pack, source );
					} );

			source.SetShopMaster( m_cookingProxy.GetShopMaster() );

			ShopProgressVO progress = m_cookingProxy.GetShopProgress();
			int chargeBonusItemCount = 0;

			if (progress != null)
			{
				chargeBonusItemCount = progress.GetBonusItemNum();
			}

			source.SetBonusItemCount( chargeBonusItemCount );
			source.SetBonusFood( m_cookingProxy.GetCurrentBonusFood() );
            SetPopup(prefab);
		}

        /// <summary>
        /// Returns before showing the loading indicator when there is no shop master or the pack is
        /// zero or negative, so no request is sent in those cases.
        /// </summary>
        private void OnChargeBonusItem(int pack, BonusItemWindow source)
        {
            ShopMasterVO shopMaster = m_cookingProxy.GetShopMaster();

            if (shopMaster == null)
            {
                return;
            }

            if (pack <= 0)
            {
                return;
            }

            ShowNowLoading(true);

            m_cookingProxy.ChargeBonusItem(
                pack,
                delegate( ResponseDataElements.ChargeBonus response )
                {
                    OnChargedBonusItem( response, source );
                },
                delegate( ErrorCode code )
                {
                    OnErrorChargeBonusItem( code, source );
                } );
        }

		/// <summary>
		/// A gem shortage shows the gem error window, whose follow-up closes the bonus window, if
		/// it still exists, and opens the gem shop. Resource overflow shows an OK alert with the
		/// common error title, and every other code shows the common error.
		/// </summary>
		private void OnErrorChargeBonusItem(ErrorCode code, BonusItemWindow source)
		{
			ShowNowLoading( false );

			switch ( code )
			{
				case ErrorCode.User_NotEnoughGemError:
					ShowGemErrorWindow
					(
						delegate()
						{
							if (source == null)
							{
								return;
							}

							source.Close();
							OnGemShop();
						}
					);
					break;
				case ErrorCode.User_ResourceOverflowError:
					AlertBox.Create
					(
						AlertBox.ALERTBOX_TYPE.OK,
						GameUtils.GetCommonErrorTitle(),
						"KITCHENUPG_25_KONOMISENOGENTEIMENYUSHOJIKAZUJOGENNITASSHITATAMEKONYUSURUKOTOGADEKIMASENDESHITA"
					);
					break;

				default:
					ShowCommonErrorWindow();
					break;
			}
		}

		/// <summary>
		/// Hides the loading indicator and closes the purchase window if it still exists; the
		/// response content is not read.
		/// </summary>
		private void OnChargedBonusItem(ResponseDataElements.ChargeBonus chargeBonus, BonusItemWindow source)
		{
			ShowNowLoading(false);

			if (source == null)
			{
				return;
			}

			source.Close();
		}

		/// <summary>
		/// Offline users get the offline window instead of the gem shop.
		/// </summary>
		private void OnGemShop()
		{
            if (!m_userProxy.GetUser().IsOnLine())
            {
                ShowOfflineModeWindow();
                return;
            }

            GemShop.GemShop.Start();
		}

        /// <summary>
        /// The popup is registered before its component is checked, and the prefab is destroyed if
        /// it has no UserRankup component.
        /// </summary>
        private void ShowRankup()
        {
            GameObject prefab = Game.View.Common.UserRankup.Build();

            if (prefab == null)
            {
                return;
            }

            SetPopup(prefab);
            Game.View.Common.UserRankup source = prefab.GetComponent<Game.View.Common.UserRankup>();

            if (source == null)
            {
                Destroy(prefab);
                return;
            }

            source.SetUser( m_cookingProxy.GetUser() );
        }
    }
}
