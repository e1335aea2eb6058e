/*
 * Shows the level-select popup for one shop. Level buttons are created once, one per frame, and
 * reused; each Open then fills them from the data given through the setters. Callers must set the
 * shop progress and related data before Open, because Open and its helpers read m_shopProgress
 * without a null check. After a stage result, the caller sets the played level and its previous
 * star count first. The played level then still shows its old stars, and the follow-up calls
 * (PlayGetStarAnimations, PlayNextLevelOpenAnimation, StartCatBarsAnimation, GetNewCat) animate
 * the change. Closing destroys the extra button, clears the stage icon and restores the scroll
 * position.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Core;
using Game.Lib;
using Game.Common;
using Game.VO;
using Game.View.Common;
using Game.Assets;

namespace Game.View.SelectLevel
{
	public class SelectLevelWindow : BasePopup
	{
		/// <summary>
		/// PreCreateLevelButtons builds this many regular levels. A highest cleared level at or
		/// above it makes the extra button available.
		/// </summary>
		private const int MAX_LEVEL = 40;

		/// <summary>
		/// Handle names are passed to Call, CallOneTimeOnlyClickable and GetListener, so listeners
		/// can react to button presses and animation events by name.
		/// </summary>
		public static readonly string CLOSE_HANDLE = "close";
		public static readonly string HOME_HANDLE = "home";
		public static readonly string UPGRADE_HANDLE = "upgrade";
		public static readonly string DATA_HANDLE = "data";
		public static readonly string RANKING_HANDLE = "ranking";
		public static readonly string FINISHED_START_ANIMATION = "finishedStartAnimation";
		public static readonly string OPEND_EXTRA = "opendExtra";
		public static readonly string PREFAB_NAME = "Prefab/SelectLevel/SelectLevelWindow";
		/// <summary>
		/// GamePrefs key that must be true before the target achievement balloon appears on the
		/// reward level's button.
		/// </summary>
		public static readonly string CLEARED_STAGE_TUTORIAL = "SelectLevelWindow.CLEARED_STAGE_TUTORIAL";

		[SerializeField]
		private LocalizeText m_title;
		[SerializeField]
		private GameObject m_titleBg;
		[SerializeField]
		private GameObject m_eventTitleBg;
		[SerializeField]
		private GameObject m_eventFlag;
		[SerializeField]
		private GameObject m_bg;
		[SerializeField]
		private GameObject m_eventBg;
		[SerializeField]
		private Transform m_content;
		[SerializeField]
		private GameObject m_levelButtonPrefab;
		[SerializeField]
		private GameObject m_extraButtonPrefab;
		[SerializeField]
		private Transform m_shopIconParent;
		[SerializeField]
		private Text m_currentStageTotalStarNumText;
		[SerializeField]
		private Text[] m_currentStageGoalStarNumTexts;
		[SerializeField]
		private Text m_totalStarNumText;
		[SerializeField]
		private Text m_totalGoalStarNumText;
		[SerializeField]
		private RectTransform m_currentStageCatBar;
		[SerializeField]
		private RectTransform m_commonCatBar;
		[SerializeField]
		private GameObject m_commonCat;
		[SerializeField]
		private GameObject m_ownCats;
		[SerializeField]
		private GameObject[] m_disabledGameObjectOfResultScene;
		[SerializeField]
		private GameObject[] m_enabledGameObjectOfResultScene;
		[SerializeField]
		private GameObject[] m_disabledGameObjectOfUpgradeScene;
		[SerializeField]
		private GameObject[] m_enabledGameObjectOfUpgradeScene;
		[SerializeField]
		private Transform m_ownCatStarUpEffect;
		[SerializeField]
		private Transform m_commonCatStarUpEffect;
		[SerializeField]
		private GameObject[] m_getCatIcons;
		[SerializeField]
		private Button m_upgradeButton;
		[SerializeField]
		private GameObject m_buttonMask;
		[SerializeField]
		private GameObject m_noticeIcon;

		private ShopProgressVO m_shopProgress;
		private ShopLevelRewardMasterVO m_shopLevelReward;
		private List<UpgradeMasterVO> m_foodUpgradeMasters = new List<UpgradeMasterVO>();
		private List<ShopLevelProgressVO> m_shopLevelProgresses = new List<ShopLevelProgressVO>();
		private List<CatMasterVO> m_catMasters = new List<CatMasterVO>();
		private List<FriendVO> m_friends = new List<FriendVO>();
		private List<CatMasterVO> m_ownCatMasters = new List<CatMasterVO>();
		private List<CatMasterVO> m_getCatMasters = new List<CatMasterVO>();
		private List<SelectLevelButton> m_levelButtons = new List<SelectLevelButton>();
		/// <summary>
		/// Called with the chosen level and whether it is the extra stage; the level buttons and
		/// the extra button both route here.
		/// </summary>
		private Action<int, bool> m_onSelected;
		/// <summary>
		/// Star total supplied by the caller. Cats not tied to a shop are unlocked against this
		/// value, while this shop's cats use the shop's own clear stars.
		/// </summary>
		private int m_totalStarNum;
		/// <summary>
		/// Zero means no stage was just played; otherwise it is the 1-based level whose result is
		/// being shown.
		/// </summary>
		private int m_playedStageLevel;
		/// <summary>
		/// Stars the played level had before this play. The played button shows this count so the
		/// get-star animation can add the rest.
		/// </summary>
		private int m_playedStagePreStarNum;
		private SelectLevelButton m_playedSelectLevelButton;
		private  SelectLevelButton m_nextOpenLevelButton;
		/// <summary>
		/// Holds the content position from just before UpdateScrollPosition shifts it, so
		/// ResetContentPosition can put it back.
		/// </summary>
		private Vector3 m_conntentDefaultPosition = Vector3.zero;
		private CatMasterVO m_commonCatMasters;
		private CatMasterVO m_preCommonCatMasters;
		private ExtraButton m_extraButton;
		private bool m_isEvent;
		private bool m_isHome;
		private bool m_isResult;
		/// <summary>
		/// Set when Open arrives while prebuilding is still running; PreCreateLevelButtons replays
		/// Open once it finishes.
		/// </summary>
		private bool m_isOpenRequest;
		/// <summary>
		/// Starts true so Open works immediately when PreBuild was never started.
		/// </summary>
		private bool m_preBuildFinished = true;
		private bool m_finishedOpenAnimation = true;
		/// <summary>
		/// While true, close and back-home presses are ignored; star animations set it and the end
		/// of the open or all animations clears it.
		/// </summary>
		private bool m_playNewStageClearAnimation = true;
		private GameObject m_stageAchievementBalloon;
		/// <summary>
		/// The balloon GameObjects are created on first use and then reused: the bottom one for
		/// even reward levels, the top one for odd.
		/// </summary>
		private GameObject m_topBalloon;
		private GameObject m_bottomBalloon;

		/// <summary>
		/// Gets the window through Cache and starts building level buttons over several frames. It
		/// returns quietly if the prefab or component is missing.
		/// </summary>
		public static void PreBuild()
		{
			var prefab = Cache(PREFAB_NAME);
			if (prefab == null)
			{
				return;
			}
			var window = prefab.GetComponent<SelectLevelWindow>();
			if (window == null)
			{
				return;
			}
			window.StartCoroutine(window.PreCreateLevelButtons());
		}

		/// <summary>
		/// Creates one button per frame and gives button i the level i + 1, so list index level - 1
		/// matches the level that GetLevelButton looks up.
		/// </summary>
		private IEnumerator PreCreateLevelButtons()
		{
			if (m_levelButtonPrefab == null || m_content == null)
			{
				yield break;
			}
			m_preBuildFinished = false;
			for (var i = 0; i < MAX_LEVEL; i++)
			{
				var levelButton = Instantiate(m_levelButtonPrefab, Vector3.zero, Quaternion.identity, m_content) as GameObject;
				if (levelButton == null)
				{
					continue;
				}

				if (i == 0)
				{
					GameUtils.CreateTutorialTag(levelButton.transform, 12);
				}

				var selectLevelButton = levelButton.GetComponent<SelectLevelButton>();
				if (selectLevelButton == null)
				{
					continue;
				}
				selectLevelButton.SetLevel(i + 1);
				m_levelButtons.Add(selectLevelButton);
				yield return null;
			}
			m_preBuildFinished = true;
			// A deferred Open is replayed with the home and event flags it stored before returning
			// early.
			if (m_isOpenRequest)
			{
				Open(m_isHome, m_isEvent);
				m_isOpenRequest = false;
			}
		}

		public static GameObject Build()
		{
			return BuildNonModal(PREFAB_NAME,true,false);
		}

		protected override void Initialize() {
		}

		public void SetShopProgressVO(ShopProgressVO value)
		{
			m_shopProgress = value;
		}

		public void SetOnSelected(Action<int, bool> value)
		{
			m_onSelected = value;
		}

		void OnSelectedLevel(int level, bool isExtra)
		{
			SafePerform(m_onSelected, level, isExtra);
		}

		public void SetFoodUpgradeMasters(List<UpgradeMasterVO> foodUpgradeMasters)
		{
			m_foodUpgradeMasters = foodUpgradeMasters;
		}

		public void SetShopLevelProgresses(List<ShopLevelProgressVO> shopLevelProgresses)
		{
			m_shopLevelProgresses = shopLevelProgresses;
		}
		
		public void SetShopLevelReward(ShopLevelRewardMasterVO shopReward)
		{
			m_shopLevelReward = shopReward;
		}

		public void SetCatMasters(List<CatMasterVO> cats)
		{
			m_catMasters = cats;
		}

		public void SetOwnCatMasters(List<CatMasterVO> cats)
		{
			m_ownCatMasters = cats;
		}

		public void SetCommonCatMasters(CatMasterVO cat)
		{
			m_commonCatMasters = cat;
		}

		public void SetTotalStarNum(int num)
		{
			m_totalStarNum = num;
		}

		/// <summary>
		/// Switches the view to result-scene mode by toggling the configured object arrays. Arrays
		/// that are null are skipped.
		/// </summary>
		public void SetupResultSceneView() {
			m_isResult = true;
			if (m_disabledGameObjectOfResultScene != null) {
				foreach (GameObject item in m_disabledGameObjectOfResultScene) {
					SetActive(item, false);
				}
			}
			if (m_enabledGameObjectOfResultScene != null) {
				foreach (var item in m_enabledGameObjectOfResultScene) {
					SetActive(item, true);
				}
			}
		}

		public void SetupUpgradeSceneView() {
			if (m_disabledGameObjectOfUpgradeScene != null) {
				foreach (GameObject item in m_disabledGameObjectOfUpgradeScene) {
					SetActive(item, false);
				}
			}
			if (m_enabledGameObjectOfUpgradeScene != null) {
				foreach (var item in m_enabledGameObjectOfUpgradeScene) {
					SetActive(item, true);
				}
			}
		}

		public void SetPlayedStageLevel(int v)
		{
			m_playedStageLevel = v;
		}

		public void SetPlayedStagePreStarNum(int v)
		{
			m_playedStagePreStarNum = v;
		}

		/// <summary>
		/// Keeps a copy of at most 20 friends, most recent last login first. For example, 25
		/// friends become the 20 newest. A null argument leaves the current list unchanged.
		/// </summary>
		public void SetFriends(List<FriendVO> friends)
		{
			if (friends == null)
			{
				return;
			}
			m_friends.Clear();
			m_friends.AddRange(friends);
			m_friends.Sort((a, b) =>
			{
				return b.GetLastLogin() - a.GetLastLogin();
			});
			m_friends = m_friends.GetRange(0, Math.Min(20, m_friends.Count));
		}

		private void SetNoticeIcon()
		{
			bool show = GamePrefs.GetBool("TrophyVO.USER_GET_TOROPHY_OR_CAT", false);
			SetActive(m_noticeIcon, show);
		}

		/// <summary>
		/// True while an Open is waiting on prebuilding or the open animation has not finished.
		/// </summary>
		public bool IsOpenRequested() {
			return m_isOpenRequest || m_finishedOpenAnimation == false;
		}

		/// <summary>
		/// The flags are stored before the prebuild check, so a deferred Open keeps them. The
		/// window is moved to y = 0 before the animation and content are set up.
		/// </summary>
		public void Open(bool isHome, bool isEvent)
		{
			m_isEvent = isEvent;
			m_isHome = isHome;
			if (!m_preBuildFinished)
			{
				m_isOpenRequest = true;
				return;
			}
			var position = transform.localPosition;
			position.y = 0;
			transform.localPosition = position;
			m_finishedOpenAnimation = false;
			PlayOpenAnimation();
			CreateLevelButtons();
			LoadStageIcon();
			CreateBg();
			CreateTitle();
			UpdateCatsInfo();
			// From home the back button closes the popup; from anywhere else it goes back home.
			if (isHome)
			{
				SetBackButton(OnCloseButton);
			}
			else
			{
				SetBackButton(OnBackHome);
			}
			if (m_upgradeButton != null)
			{
				// Opened from home, upgrading needs at least one cleared level; opened from
				// elsewhere, the button is always interactable.
				m_upgradeButton.interactable = !isHome || m_shopProgress.GetHighestCleardLevel() > 0;
			}
			m_enabledCloseButton = true;
			// Every localized text and target in the window reloads so it reflects the current
			// language.
			var localizeTexts = this.gameObject.GetComponentsInChildren<LocalizeText>();
			foreach(var item in localizeTexts)
			{
				item.Relead();
			}
			var localizeTargetObject = this.gameObject.GetComponentsInChildren<LocalizeTargetObject>();
			foreach(var item in localizeTargetObject)
			{
				item.ReloadText();
			}
		}

		/// <summary>
		/// Plays the open animation again and refreshes the buttons with openAnimation false. As a
		/// result, no button is marked as newly opened and no scroll callback is set. The icon,
		/// background and cat info are left as they are.
		/// </summary>
		public void Reopen()
		{
			PlayOpenAnimation();
			CreateLevelButtons(false);
			m_enabledCloseButton = true;
		}

		/// <summary>
		/// Hides the input mask and clears the star-animation block. If there is no window
		/// animation it returns before m_finishedOpenAnimation is set.
		/// </summary>
		protected override void FinishedOpenAnimation()
		{
			SetActive(m_buttonMask, false);
			m_playNewStageClearAnimation = false;
			Call(FINISHED_START_ANIMATION);
			if (m_windowAnimation == null)
			{
				return;
			}
			m_windowAnimation.Stop();
			m_windowAnimation.enabled = false;
			m_finishedOpenAnimation = true;
		}

		/// <summary>
		/// Maps a 1-based level to list index level - 1 and returns null when the list is shorter.
		/// If the stored slot is null, a fresh button is instantiated under m_content and put in
		/// that slot.
		/// </summary>
		private GameObject GetLevelButton(int level)
		{
			if (m_levelButtons.Count < level)
			{
				return null;
			}
			var levelButton = m_levelButtons[level - 1];
			if (levelButton != null)
			{
				return levelButton.gameObject;
			}
			if (m_levelButtonPrefab == null)
			{
				return null;
			}
			var levelButtonObject = Instantiate(m_levelButtonPrefab);
			if (levelButtonObject == null)
			{
				return null;
			}
			levelButtonObject.transform.SetParent(m_content);
			m_levelButtons[level - 1] = levelButtonObject.GetComponent<SelectLevelButton>();
			
			return levelButtonObject;
		}

		/// <summary>
		/// Configures every level button with its stars, upgrade, friends and reward balloon, then
		/// decides whether the extra button appears.
		/// </summary>
		private void CreateLevelButtons(bool openAnimation = true)
		{
			if (m_content == null || m_levelButtonPrefab == null)
			{
				return;
			}
			SelectLevelButton lastLevelButton = null;
			// After a play, level m_playedStageLevel - 1 counts as the last cleared one, so the
			// played stage still looks unfinished until its animation. For example, playing level
			// 5 readies the buttons with 4.
			var lastClearedLevel = m_playedStageLevel == 0 ? m_shopProgress.GetHighestCleardLevel() : m_playedStageLevel - 1;
			for (var level = 1; level <= MAX_LEVEL; level++)
			{
				var levelButtonObject = GetLevelButton(level);
				if (levelButtonObject == null)
				{
					continue;
				}
				lastLevelButton = GetComponent<SelectLevelButton>(levelButtonObject, false);
				if (lastLevelButton == null)
				{
					continue;
				}
				int starNum = 0;
				if (m_playedStageLevel == level)
				{
					starNum = m_playedStagePreStarNum;
					m_playedSelectLevelButton = lastLevelButton;
				}
				else
				{
					starNum = GetShopLevelProgressStarNum(level);
				}
				lastLevelButton.SetShopProgressVO(m_shopProgress);
				lastLevelButton.SetOnSelected(OnSelectedLevel);
				lastLevelButton.SetFoodUpgradeMaster(GetUpgradeMasterVO(level));
				lastLevelButton.SetStarNum(starNum);
				lastLevelButton.SetFriends(GetFriends(level));
				// The level right after the played one is marked as newly opened only when the
				// played level had no stars before. For example, playing level 3 from 0 stars
				// marks level 4.
				if (m_playedStageLevel != 0 && 
				    m_playedStageLevel + 1 == level &&
				    m_playedStagePreStarNum == 0)
				{
					lastLevelButton.SetIsFirst(openAnimation);
					m_nextOpenLevelButton = lastLevelButton;
				}
				// The balloon appears only on the reward's level, only once something is cleared,
				// and only after the tutorial flag is set. Without a reward, any existing balloon
				// is hidden.
				if (m_shopLevelReward != null)
				{
					if (m_shopLevelReward.GetLevel() == level && 
					    m_shopProgress.GetHighestCleardLevel() != 0 &&
					    GamePrefs.GetBool(CLEARED_STAGE_TUTORIAL, false))
					{
						CreateTargetAhievementIcon(m_shopLevelReward, lastLevelButton);
					}
				}
				else
				{
					SetActive(m_stageAchievementBalloon, false);
				}
				lastLevelButton.OnReady(lastClearedLevel);
				m_levelButtons.Add(lastLevelButton);
			}
			var highestClearedLevel = m_shopProgress.GetHighestCleardLevel();
			if (highestClearedLevel >= MAX_LEVEL)
			{
				// The extra button is created here unless level 40 was just cleared for the first
				// time; in that case PlayNextLevelOpenAnimation creates it with its open
				// animation. A played level of 41 also passes this check.
				if (m_playedStageLevel < MAX_LEVEL || m_playedStageLevel == (MAX_LEVEL + 1) || (m_playedStageLevel == MAX_LEVEL && m_playedStagePreStarNum > 0))
				{
					CreateExtraButton();
				}
			}
			if (openAnimation && lastLevelButton != null)
			{
				// Once the last button has woken, the content waits 0.3 s and then scrolls to the
				// last cleared level.
				lastLevelButton.SetOnAwaked(() => {
					this.DelayAndRun(0.3f, UpdateScrollPosition);
				});
			}
		}

		/// <summary>
		/// Adds the extra button to the end of the content, except in event mode. With
		/// playOpenAnimation set, it fires the OPEND_EXTRA listener 3 s after starting the
		/// animation.
		/// </summary>
		private void CreateExtraButton(bool playOpenAnimation = false) {
			if (m_isEvent)
			{
				return;
			}
			var extraButton = Instantiate(m_extraButtonPrefab);
			if (extraButton == null)
			{
				return;
			}
			extraButton.transform.SetParent(m_content);
			m_extraButton = GetComponent<ExtraButton>(extraButton, false);
			m_extraButton.SetOnSelected(OnExtra);
			GameUtils.CreateTutorialTag(extraButton.transform, 105);
			GameUtils.CreateTutorialTag(extraButton.transform, 106);
			if (playOpenAnimation)
			{
				m_extraButton.OpenAnimation();
				this.DelayAndRun(3f, GetListener(OPEND_EXTRA));
			}
		}

		/// <summary>
		/// Hides the previous balloon first, then builds or reuses a balloon and attaches it to the
		/// given level button.
		/// </summary>
		private void CreateTargetAhievementIcon(ShopLevelRewardMasterVO reward, SelectLevelButton select)
		{
			SetActive(m_stageAchievementBalloon, false);
			if (reward == null)
			{
				return;
			}
			m_stageAchievementBalloon = CreateAchievementBalloon(reward);
			SetParent(m_stageAchievementBalloon, select, false);
			SetActive(m_stageAchievementBalloon, true);
		}

		/// <summary>
		/// Even reward levels use the bottom balloon and odd ones the top. The offset is applied
		/// only when the balloon is first created, because later calls reuse the stored object.
		/// </summary>
		private GameObject CreateAchievementBalloon(ShopLevelRewardMasterVO reward)
		{
			var balloon = (GameObject)null;
			var topBalloonPosition = new Vector3(-90f, 140f, 0f);
			var bottomBalloonPosition = new Vector3(-100f, -135f, 0f);
			if (reward.GetLevel() % 2 == 0)
			{
				if (m_bottomBalloon == null)
				{
					m_bottomBalloon = CreatePrefab("Prefab/Common/Window/AchieveTargetStageBottomballoon");
					m_bottomBalloon.transform.Translate(bottomBalloonPosition);
				}
				balloon = m_bottomBalloon;
			}
			else
			{
				if (m_topBalloon == null)
				{
					m_topBalloon = CreatePrefab("Prefab/Common/Window/AchieveTargetStageTopballoon");
					m_topBalloon.transform.Translate(topBalloonPosition);
				}
				balloon = m_topBalloon;
			}
			var script = balloon.GetComponent<AchieveTargetBalloon>();
			if (script == null)
			{
				Destroy(balloon);
			}
			script.SetShopLevelRewardMaster(reward);
			script.Init();
			return balloon;
		}

		/// <summary>
		/// A first clear of level 40 gets the extra button's open animation instead. In that branch
		/// the callback is not invoked outside event mode; OPEND_EXTRA fires later. Otherwise the
		/// callback goes to the next level's animation, or runs at once when there is none.
		/// </summary>
		public void PlayNextLevelOpenAnimation(Callback callback)
		{
			if (m_playedStageLevel == MAX_LEVEL && m_playedStagePreStarNum == 0)
			{
				if (m_isEvent)
				{
					SafePerform(callback);
					return;
				}
				CreateExtraButton(playOpenAnimation: true);
				return;
			}

			if(m_nextOpenLevelButton!=null)
			{
				m_nextOpenLevelButton.PlayOpenAnimation(callback);
			}
			else
			{
				SafePerform(callback);
			}
		}

		/// <summary>
		/// Lifts the input mask and the close block, then refreshes the notice icon after 0.1 s.
		/// </summary>
		public void FinishedAllAnimation()
		{
			SetActive(m_buttonMask, false);
			m_playNewStageClearAnimation = false;
			this.DelayAndRun(0.1f, SetNoticeIcon);
		}

		/// <summary>
		/// Masks input and blocks closing while the played button animates its new stars. Nothing
		/// happens when no level was played.
		/// </summary>
		public void PlayGetStarAnimations(int starNum, Callback callback)
		{
			if (m_playedSelectLevelButton != null)
			{
				SetActive(m_buttonMask, true);
				m_playNewStageClearAnimation = true;
				m_playedSelectLevelButton.PlayGetStarAnimations (starNum, callback);
			}
		}

		/// <summary>
		/// Returns the stored clear stars for a level, or 0 when the list is null or the level has
		/// no record.
		/// </summary>
		private int GetShopLevelProgressStarNum(int level)
		{
			if (m_shopLevelProgresses == null)
			{
				return 0;
			}
			var shopLevelProgress = m_shopLevelProgresses.Find(a =>
				{
					return a.GetLevel() == level;
				});
			if (shopLevelProgress == null)
			{
				return 0;
			}
			return shopLevelProgress.GetClearStarNum();
		}

		/// <summary>
		/// Chooses the food upgrade that clearing the previous level unlocks. For example, a
		/// required clear level of 2 appears on level 3. When several match, the lowest type code
		/// wins.
		/// </summary>
		private UpgradeMasterVO GetUpgradeMasterVO(int level)
		{
			var upgradeMasters = m_foodUpgradeMasters.FindAll(a =>
			{
				return level == a.GetRequireClearLevel() + 1;
			});
			if (upgradeMasters != null && upgradeMasters.Count > 0)
			{
				upgradeMasters.Sort((a, b) =>
				{
					return a.GetTypeCode() - b.GetTypeCode();
				});
				return upgradeMasters[0];
			}
			return null;
		}

		/// <summary>
		/// Loads the shop's select-level prefab from its asset bundle asynchronously, keeping its
		/// original position. It is placed under m_shopIconParent, which ResetStageIcon empties.
		/// </summary>
		private void LoadStageIcon()
		{
			var data = new AssetBundlesStorehouse.AsyncLoad(
				LoadedGameObject,
				m_shopProgress.GetAssetBundleName(),
				m_shopProgress.GetSelectLevelPrefabName());
			data.originalPosition = true;
			data.parent = m_shopIconParent;
			AssetBundlesStorehouse.GetInstance.LoadAndGetGameObjectAsync(data, false);
		}

		private void LoadedGameObject(Dictionary<string, GameObject> gameObjects)
		{
			GameObject readonlyObject = null;
			gameObjects.TryGetValue(m_shopProgress.GetSelectLevelPrefabName(), out readonlyObject);
		}

		/// <summary>
		/// Event mode swaps the normal title background for the event background and flag. The shop
		/// name is set in both modes.
		/// </summary>
		private void CreateTitle()
		{
			if (m_isEvent)
			{
				SetActive(m_titleBg, false);
				SetActive(m_eventTitleBg, true);
				SetActive(m_eventFlag, true);
			}
			else
			{
				SetActive(m_titleBg, true);
				SetActive(m_eventTitleBg, false);
				SetActive(m_eventFlag, false);
				SetText(m_title, m_shopProgress.GetShopName());
			}
			SetText(m_title, m_shopProgress.GetShopName());
		}

		private void CreateBg()
		{
			SetActive(m_bg, !m_isEvent);
			SetActive(m_eventBg, m_isEvent);
		}

		/// <summary>
		/// Sorts cats into two groups. Cats with IsShopIncluded false are shared; cats with the
		/// current shop's code are this shop's. Each newly reached cat is queued for GetNewCat.
		/// </summary>
		private void UpdateCatsInfo()
		{
			m_commonCatMasters = null;
			m_preCommonCatMasters = null;
			m_ownCatMasters = new List<CatMasterVO>();
			var currentStageTotalStarNum = 0;
			var newStarNum = GetNewStarNum();
			currentStageTotalStarNum = m_shopProgress.GetClearStarNum() - newStarNum;
			var currentStageGotCatNum = 0;

			foreach(var cat in m_catMasters)
			{
				if (cat.IsShopIncluded() == false)
				{
					// Among shared cats, the previous target is the highest threshold already
					// reached before this play. The next target is the lowest threshold not yet
					// reached before it.
					if (cat.GetEarningsStars() <= m_totalStarNum - newStarNum)
					{
						if (m_preCommonCatMasters == null || m_preCommonCatMasters.GetEarningsStars() < cat.GetEarningsStars())
						{
							m_preCommonCatMasters = cat;
						}
					}
					else
					{
						if ((m_commonCatMasters == null) || (m_commonCatMasters.GetEarningsStars() > cat.GetEarningsStars()))
						{
							m_commonCatMasters = cat;
							// The candidate is queued as it becomes the lowest next target, if the
							// new total already reaches it.
							if (m_commonCatMasters.GetEarningsStars() <= m_totalStarNum)
							{
								m_getCatMasters.Add(m_commonCatMasters);
							}
						}
					}
				}
				else if (cat.GetShopCode() == m_shopProgress.GetShopCode())
				{
					m_ownCatMasters.Add(cat);
					if (cat.GetEarningsStars() <= m_shopProgress.GetClearStarNum())
					{
						currentStageGotCatNum++;
						// A shop cat is queued when its threshold lies above the pre-play shop
						// stars and at or below the current ones. For example, a 12-star cat is
						// queued when stars went from 10 to 13.
						if (currentStageTotalStarNum < cat.GetEarningsStars())
						{
							m_getCatMasters.Add(cat);
						}
					}
				}

			}
			UpdateOwnCatsInfo(m_ownCatMasters);
			UpdateCommonCatInfo(m_preCommonCatMasters, m_commonCatMasters);
			HideQuestionCatIcons(currentStageGotCatNum);
		}

		/// <summary>
		/// Shows the first gotCatsNum icons and hides the rest. For example, 2 cats with 4 icons
		/// shows icons 0 and 1. Null entries still count toward the position.
		/// </summary>
		private void HideQuestionCatIcons(int gotCatsNum)
		{
			var count = 0;
			var isShow = false;
			foreach (var icon in m_getCatIcons)
			{
				isShow = true;
				if (count >= gotCatsNum)
				{
					isShow = false;
				}
				if (icon != null)
				{
					SetActive(icon, isShow);
				}
				count++;
			}
		}

		/// <summary>
		/// Takes queued cats out in the order they were added and returns null once the queue is
		/// empty.
		/// </summary>
		public CatMasterVO GetNewCat()
		{
			if (m_getCatMasters.Count == 0)
			{
				return null;
			}
			var cat = m_getCatMasters[0];
			m_getCatMasters.RemoveAt(0);
			return cat;
		}

		/// <summary>
		/// Stars gained by the played level are its stored count minus the pre-play count, clamped
		/// at 0. For example, going from 1 to 3 gives 2. This is 0 when the level already had 3
		/// stars or has no record.
		/// </summary>
		private int GetNewStarNum()
		{
			if (m_playedStagePreStarNum < 3 && GetShopLevelProgressStarNum(m_playedStageLevel) > 0)
			{
				var total = GetShopLevelProgressStarNum(m_playedStageLevel);
				var num = total - m_playedStagePreStarNum;
				if (num < 0)
				{
					num = 0;
				}
				return num;

			}
			return 0;
		}

		/// <summary>
		/// The text shows the pre-play shop stars, while the bar uses the current count. The bar
		/// has one equal segment per cat, sorted by threshold. Reached segments fill fully, and the
		/// first unreached one fills in proportion.
		/// </summary>
		private void UpdateOwnCatsInfo(List<CatMasterVO> ownCatMasters)
		{
			if (ownCatMasters.Count == 0)
			{
				SetActive(m_ownCats, false);
				return;
			}
			SetActive(m_ownCats, true);
			var currentStageTotalStarNum = m_shopProgress.GetClearStarNum();
			Core.Utils.SetText(m_currentStageTotalStarNumText, currentStageTotalStarNum - GetNewStarNum());
			ownCatMasters.Sort((a, b) =>
			{
				return a.GetEarningsStars() - b.GetEarningsStars();
			});
			var startPercent = (float)(1f / ownCatMasters.Count);
			var beforeNum = 0;
			var percentTotal = 0f;
			var index = 0;
			var isContinue = true;
			foreach (var cat in ownCatMasters)
			{
				if (cat.GetEarningsStars() <= currentStageTotalStarNum)
				{
					percentTotal += startPercent;
				}
				else if (isContinue)
				{
					// For example, with cats at 5, 10 and 20 and 12 stars: 1/3 + 1/3 + 1/3 × (12 −
					// 10) / (20 − 10) ≈ 0.733.
					var percent = (float)(currentStageTotalStarNum - beforeNum) / (cat.GetEarningsStars() - beforeNum);
					percentTotal += startPercent * percent;
					isContinue = false;
				}
				beforeNum = cat.GetEarningsStars();
				SetText(Core.Utils.GetIndexParam(m_currentStageGoalStarNumTexts, index), cat.GetEarningsStars());
				index++;
			}
			if (m_currentStageCatBar != null)
			{
				m_currentStageCatBar.localScale = new Vector3(percentTotal, 1f, 1f);
			}
		}

		/// <summary>
		/// Hidden when no shared cat remains to earn. Otherwise the text shows the pre-play total
		/// against the next threshold, and the bar uses the current total. For example, 30 of 40
		/// gives a scale of 0.75.
		/// </summary>
		private void UpdateCommonCatInfo(CatMasterVO preCommonCat, CatMasterVO nextCommonCat)
		{
			if (nextCommonCat == null)
			{
				SetActive(m_commonCat, false);
				return;
			}
			SetActive(m_commonCat, true);
			var newStarNum = GetNewStarNum();
			Core.Utils.SetText(m_totalStarNumText, m_totalStarNum - newStarNum);
			Core.Utils.SetText(m_totalGoalStarNumText, nextCommonCat.GetEarningsStars());
			var percent = (float)(m_totalStarNum) / nextCommonCat.GetEarningsStars();
			if (m_commonCatBar != null)
			{
				m_commonCatBar.localScale = new Vector3(percent, 1f, 1f);
			}
		}

		/// <summary>
		/// Shifts the content left by one button's minimum width for each cleared level. For
		/// example, a width of 200 and 4 cleared levels moves it by 800. The position before the
		/// shift is saved for ResetContentPosition.
		/// </summary>
		private void UpdateScrollPosition()
		{
			if (m_shopProgress == null || m_content == null)
			{
				return;
			}
			var selectLevelButton = m_content.GetComponentInChildren<SelectLevelButton>();
			if (selectLevelButton == null)
			{
				return;
			}
			var selectLevelButtonLayoutElement = selectLevelButton.gameObject.GetComponent<LayoutElement>();
			if (selectLevelButtonLayoutElement == null)
			{
				return;
			}
			var contentRt = m_content.GetComponent<RectTransform>();
			if (contentRt == null)
			{
				return;
			}
			var minWidth = selectLevelButtonLayoutElement.minWidth;
			var lastClearedLevel = m_playedStageLevel == 0 ? m_shopProgress.GetHighestCleardLevel() : m_playedStageLevel - 1;

			var position = m_conntentDefaultPosition = contentRt.localPosition;
			position.x -= minWidth * lastClearedLevel;
			contentRt.localPosition = position;
		}

		/// <summary>
		/// Collects up to two friends whose level in this shop equals the given level, most recent
		/// last login first.
		/// </summary>
		private FriendVO[] GetFriends(int level)
		{
			const int FRIENDS_NUM = 2;
			List<FriendVO> friends = new List<FriendVO>();
			for (var i = 0; i < FRIENDS_NUM; i++)
			{
				var friend = GetFriend(level, i);
				if(friend!=null)
				{
					friends.Add(GetFriend(level, i));
				}
			}
			return friends.ToArray();
		}

		/// <summary>
		/// Returns the number-th most recent friend at that level in this shop, or null when there
		/// are not that many.
		/// </summary>
		private FriendVO GetFriend(int level, int number)
		{
			if (m_friends == null)
			{
				return null;
			}
			List<FriendVO> friends = new List<FriendVO>();
			foreach (var friend in m_friends)
			{
				var friendLevel = friend.GetShopLevel(m_shopProgress.GetShopCode());
				if(friendLevel == level)
				{
					friends.Add(friend);
				}
			}
			if (friends.Count > number)
			{
				friends.Sort((a, b) =>
				{
					return b.GetLastLogin() - a.GetLastLogin();
				});
				return friends[number];
			}
			return null;
		}

		/// <summary>
		/// Spawns the star-up effect in both bar areas, then counts both star texts up from their
		/// pre-play values.
		/// </summary>
		public void StartCatBarsAnimation()
		{
			var starUpEffectName = StarUpEffectName();
			var assets = AssetBundlesStorehouse.GetInstance;
			assets.GetGameObject(starUpEffectName, m_commonCatStarUpEffect, false);
			assets.GetGameObject(starUpEffectName, m_ownCatStarUpEffect, false);
			var totalStarNum = m_shopProgress.GetClearStarNum();
			var currentStarNum = totalStarNum - GetNewStarNum();
			var commonCatTotalStarNum = m_totalStarNum - GetNewStarNum();
			OwnCatBarsAnimation(currentStarNum);
			CommonCatBarsAnimation(commonCatTotalStarNum);
		}

		/// <summary>
		/// Adds one and reschedules itself every 0.3 s until the current shop stars are reached.
		/// For example, going from 10 to 13 shows 11, then 12 after 0.3 s, then 13 after 0.6 s.
		/// </summary>
		private void OwnCatBarsAnimation(int currentViewNum)
		{
			var totalStarNum = m_shopProgress.GetClearStarNum();
			currentViewNum = currentViewNum + 1;
			if (totalStarNum <= currentViewNum)
			{
				Core.Utils.SetText(m_currentStageTotalStarNumText, totalStarNum);
				return;
			}
			Core.Utils.SetText(m_currentStageTotalStarNumText, currentViewNum);
			this.DelayAndRun(0.3f, () =>
			{
				OwnCatBarsAnimation(currentViewNum);
			});
		}

		/// <summary>
		/// Uses the same count-up as the shop bar, but against m_totalStarNum and its text.
		/// </summary>
		private void CommonCatBarsAnimation(int currentViewNum)
		{
			currentViewNum = currentViewNum + 1;
			if (m_totalStarNum <= currentViewNum)
			{
				Core.Utils.SetText(m_totalStarNumText, m_totalStarNum);
				return;
			}
			Core.Utils.SetText(m_totalStarNumText, currentViewNum);
			this.DelayAndRun(0.3f, () =>
			{
				CommonCatBarsAnimation(currentViewNum);
			});
		}

		/// <summary>
		/// Chooses the effect prefab by stars gained on the played level. Any difference other than
		/// 1 to 3 returns string.Empty.
		/// </summary>
		private string StarUpEffectName()
		{
			var newStarNum = GetShopLevelProgressStarNum(m_playedStageLevel) - m_playedStagePreStarNum;

			switch (newStarNum)
			{
			case 1:
				return "Prefab/Result/One";
			case 2:
				return "Prefab/Result/Two";
			case 3:
				return "Prefab/Result/Three";
			}
			return string.Empty;
		}

		/// <summary>
		/// Ignored until the open animation has finished; then it plays a tap sound and raises
		/// UPGRADE_HANDLE.
		/// </summary>
		public void OnUpgrade()
		{
			if (!m_finishedOpenAnimation)
			{
				return;
			}
			PlaySe(Core.SoundManager.Se.Tap);
			CallOneTimeOnlyClickable(UPGRADE_HANDLE);
		}

		/// <summary>
		/// Ignored during star or open animations. Otherwise it raises CLOSE_HANDLE and starts
		/// closing.
		/// </summary>
		public void OnCloseButton()
		{
			if (m_playNewStageClearAnimation)
			{
				return;
			}
			if (!m_finishedOpenAnimation)
			{
				return;
			}
			PlaySe(Core.SoundManager.Se.Cancel);
			CallOneTimeOnlyClickable(CLOSE_HANDLE);
			OnClose();
		}

		/// <summary>
		/// Stops every coroutine on this component and raises HOME_HANDLE. Leaving the window is up
		/// to that handle's listener.
		/// </summary>
		public void OnBackHome()
		{
			if (!m_finishedOpenAnimation)
			{
				return;
			}
			if (m_playNewStageClearAnimation)
			{
				return;
			}
			PlaySe(Core.SoundManager.Se.Tap);
			StopAllCoroutines();
			CallOneTimeOnlyClickable(HOME_HANDLE);
		}

		/// <summary>
		/// Turns the close button back on after a handled error so the user can act again.
		/// </summary>
		public void OnHandleError()
		{
			ReEnabledCloseButton();
		}

		public void OnForceClose()
		{
			OnClose();
		}

		/// <summary>
		/// Without a window animation it closes at once and skips ResetViews. Otherwise it enables
		/// the window animation instead of closing directly.
		/// </summary>
		void OnClose()
		{
			if (m_windowAnimation == null)
			{
				Close();
				return;
			}
			m_windowAnimation.enabled = true;
		}

		/// <summary>
		/// Closes with ResetViews as the callback, so the next Open starts from a clean view.
		/// </summary>
		protected override void FinishedCloseAnimation() {
			Close(ResetViews);
		}

		private void ResetViews()
		{
			ResetLevelButtons();
			ResetStageIcon();
			ResetContentPosition();
		}

		/// <summary>
		/// Only the extra button is destroyed; level buttons are kept for reuse.
		/// </summary>
		private void ResetLevelButtons()
		{
			if (m_extraButton != null)
			{
				Destroy(m_extraButton.gameObject);
			}
			m_extraButton = null;
		}

		private void ResetStageIcon()
		{
			UnityUtils.RemoveAllChildren(m_shopIconParent);
		}

		private void ResetContentPosition()
		{
			var contentRt = m_content.GetComponent<RectTransform>();
			if (contentRt == null)
			{
				return;
			}
			contentRt.localPosition = m_conntentDefaultPosition;
		}

		/// <summary>
		/// The extra stage is reported as level 1 with isExtra set to true.
		/// </summary>
		public void OnExtra()
		{
			SafePerform(m_onSelected, 1, true);
		}
	}
}
