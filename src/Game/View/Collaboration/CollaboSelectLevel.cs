/*
 * Level-select popup for a collaboration event, with ten level buttons, a shop icon loaded from an
 * asset bundle, reward markers and social share buttons. PreBuild caches the prefab and creates
 * the buttons on it one per frame. After Build, the setters for shop progress, upgrade masters,
 * selection callback and stage progress must run before Open, which reads them all. Open fills
 * titles, buttons and rewards and plays the open animation. Closing re-enables the window
 * animation to play the close; when that ends, the popup closes and clears the loaded icon and
 * scroll position for the next opening.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Game.Common;
using Game.VO;
using Game.Lib;
using Game.Assets;
using Game.Model;
using Core;
using Game.View.Common;

namespace Game.View.Collaboration
{
	public class CollaboSelectLevel : BasePopup
	{
		public const int MAX_LEVEL = 10;
		public static readonly string CLOSE_HANDLE = "close";
		public static readonly string HOME_HANDLE = "home";
		public static readonly string DETAIL_HANDLE = "detail";
		public static readonly string FINISHED_START_ANIMATION = "finishedStartAnimation";
		public static readonly string PREFAB_NAME = "Prefab/Collaboration/CollaboSelectLevel";
		public static readonly string FACEBOOK_HANDLE = "facebook";
		public static readonly string TWITTER_HANDLE = "twitter";
		public static readonly string LINE_HANDLE = "line";

		[SerializeField]
		private Text m_title;
		[SerializeField]
		private Text m_eventSpawnValue;
		[SerializeField]
		private Transform m_content;
		[SerializeField]
		private GameObject m_levelButtonPrefab;
		[SerializeField]
		private Transform m_shopIconParent;
		[SerializeField]
		private GameObject m_backButton;
		[SerializeField]
		private GameObject m_homeButton;
		[SerializeField]
		private Button m_facebookButton;
		[SerializeField]
		private Button m_twitterButton;
		[SerializeField]
		private Button m_lineButton;
		[SerializeField]
		private GameObject m_facebookGemIcon;
		[SerializeField]
		private GameObject m_twitterGemIcon;
		[SerializeField]
		private GameObject m_lineGemIcon;
		[SerializeField]
		private GameObject m_buttonMask;

		[SerializeField]
		private WWWImage m_banner;

		private List<UpgradeMasterVO> m_foodUpgradeMasters = new List<UpgradeMasterVO>();
		private ShopProgressVO m_shopProgress;
		private System.Action<int, bool> m_onSelected;

		private List<CollaboSelectLevelButton> m_levelButtons = new List<CollaboSelectLevelButton>();
		private CollaboSelectLevelButton m_nextOpenLevelButton;

		private int m_clearedLevel;
		private int m_currentLevel;
		private bool m_isOpenAnim;

		/// <summary>
		/// Local position restored to the content on each animated close, which puts the level list
		/// back at its origin.
		/// </summary>
		private Vector3 m_conntentDefaultPosition = Vector3.zero;

		/// <summary>
		/// The buttons are created on the cached popup in a coroutine, so an Open that runs before
		/// the coroutine ends sets up only the buttons created so far.
		/// </summary>
		public static void PreBuild()
		{
			var basePopupPrefab = BasePopup.Cache(PREFAB_NAME);
			if (basePopupPrefab == null)
			{
				return;
			}

			var collaboSelectLevel = basePopupPrefab.GetComponent<CollaboSelectLevel>();
			if (collaboSelectLevel != null)
			{
				collaboSelectLevel.StartCoroutine(collaboSelectLevel.PreCreateLevelButtons());
			}
		}

		/// <summary>
		/// Yields one frame per button and gives them levels 1 to 10; the last one also gets a
		/// tutorial tag. An instance without CollaboSelectLevelButton stays under the content but
		/// is not tracked.
		/// </summary>
		private IEnumerator PreCreateLevelButtons()
		{
			if (m_levelButtonPrefab == null || m_content == null)
			{
				yield break;
			}

			for (int i = 0; i < MAX_LEVEL; i++)
			{
				var levelButton = Instantiate(m_levelButtonPrefab);
				if (levelButton == null)
				{
					continue;
				}
				levelButton.transform.SetParent(m_content);
				var collaboSelectLevelButton = levelButton.GetComponent<CollaboSelectLevelButton>();
				if (collaboSelectLevelButton != null)
				{
					collaboSelectLevelButton.SetLevel(i + 1);
					m_levelButtons.Add(collaboSelectLevelButton);
				}
				if (i == (MAX_LEVEL - 1))
				{
					GameUtils.CreateTutorialTag(levelButton.transform, 129, 0f, -65f);
				}
				yield return null;
			}
		}

		public static GameObject Build()
		{
			return BasePopup.BuildNonModal(PREFAB_NAME, true, false);
		}

		public void SetShopProgressVO(ShopProgressVO value)
		{
			this.m_shopProgress = value;
		}

		public void SetOnSelected(System.Action<int, bool> value)
		{
			this.m_onSelected = value;
		}

		public void SetFoodUpgradeMasters(List<UpgradeMasterVO> foodUpgradeMasters)
		{
			this.m_foodUpgradeMasters = foodUpgradeMasters;
		}

		public void SetStageProgress(int clearedLevel, int currentLevel, bool firstTime)
		{
			m_clearedLevel = clearedLevel;
			m_currentLevel = currentLevel;
			m_isOpenAnim = firstTime;
		}

		/// <summary>
		/// With isHome, the back button is shown and SetBackButton points at OnCloseButton.
		/// Otherwise the home button is shown and SetBackButton points at OnBackHome.
		/// </summary>
		public void Open(bool isHome)
		{
			EnableButton();
			initTitle();
			loadShopIcon();
			this.initLevelButtons();
			this.applyRewards(RootProxy.GetInstance.GetCollaboProxy().CollaboVO.CollaboRewardMVOs);
			m_backButton.SetActive(isHome);
			m_homeButton.SetActive(!isHome);
			// ソーシャル共有のジェム付与ステータスを反映させる
			UpdateSnsGemIcon();
			this.PlayOpenAnimation();

			if (isHome)
			{
				SetBackButton(OnCloseButton);
			}
			else
			{
				SetBackButton(OnBackHome);
			}
		}

		protected override void FinishedOpenAnimation()
		{
			// Once the open animation is done, the mask comes off the buttons. The animation
			// component is also switched off, so enabling it later in onClose plays the close.
			EnableButton();
			Call(FINISHED_START_ANIMATION);

			if (m_windowAnimation != null)
			{
				m_windowAnimation.Stop();
				m_windowAnimation.enabled = false;
			}
		}

		/// <summary>
		/// Needs m_shopProgress set; the period label shows the event's finish date.
		/// </summary>
		private void initTitle()
		{
			var vo = RootProxy.GetInstance.GetCollaboProxy().CollaboVO;

			// タイトル
			SetText(m_title, m_shopProgress.GetShopName());
			// 開催期間
			SetText(m_eventSpawnValue, vo.GetFinishDate());
			// バナー
			m_banner.SetImageUrl(vo.CollaboMVO.GetCollaboBannerUrl());
		}

		private void initLevelButtons()
		{
			if (m_content == null || m_levelButtonPrefab == null)
			{
				return;
			}

			foreach (var button in this.m_levelButtons)
			{
				button.Initialize(this.m_shopProgress, getUpgradeMasterVO(button.Level), this.m_onSelected);
				// With cleared level 3, levels 1 to 4 are opened and levels 1 to 3 are marked
				// cleared.
				button.SetIsOpened(button.Level <= this.m_clearedLevel + 1);
				button.SetCleard(button.Level <= this.m_clearedLevel);
			}

			// On first display, the button after the current level (level 4 when the current level
			// is 3) is shown closed so PlayNextLevelOpenAnimation can animate it opening.
			if(this.m_isOpenAnim)
			{
				this.m_nextOpenLevelButton = this.m_levelButtons.FirstOrDefault(btn => btn.Level == this.m_currentLevel + 1);
				if( this.m_nextOpenLevelButton != null )
				{
					this.m_nextOpenLevelButton.SetIsOpened(false);
				}
			}

			// OnReady runs after every button's state is set.
			this.m_levelButtons.ForEach((btn)=> { btn.OnReady(); });
		}

		private void applyRewards(CollaboRewardMasterVO[] masterVOs)
		{
			foreach( var mvo in masterVOs )
			{
				// Rewards attach by level. Reward types other than the three below leave the
				// button unchanged.
				var levelButton = this.m_levelButtons.FirstOrDefault(btn => btn.Level == mvo.GetLevel());
				if( levelButton != null )
				{
					switch (mvo.GetRewardType())
					{
						case CollaboRewardMasterVO.RewardType.LotteryTicket:
							levelButton.SetPresent(true);
							break;
						case CollaboRewardMasterVO.RewardType.Coin:
							levelButton.SetMoney(true, mvo.GetRewardQuantity());
							break;
						case CollaboRewardMasterVO.RewardType.FreeGem:
							levelButton.SetGem(true, mvo.GetRewardQuantity());
							break;
					}
				}
			}
		}

		private void loadShopIcon()
		{
			// The icon loads asynchronously under m_shopIconParent. loadedGameObject then disables
			// its Button so the icon cannot be pressed on this screen.
			var asyncLoad = new AssetBundlesStorehouse.AsyncLoad(loadedGameObject, m_shopProgress.GetAssetBundleName(), m_shopProgress.GetSelectLevelPrefabName());
			asyncLoad.originalPosition = true;
			asyncLoad.parent = m_shopIconParent;
			AssetBundlesStorehouse.GetInstance.LoadAndGetGameObjectAsync(asyncLoad, false);
		}

		/// <summary>
		/// Returns false when no button was held back in initLevelButtons. In that case the
		/// callback is not passed on and the caller must continue on its own.
		/// </summary>
		public bool PlayNextLevelOpenAnimation(Callback callback)
		{
			if (this.m_nextOpenLevelButton != null)
			{
				this.m_nextOpenLevelButton.PlayOpenAnimation(callback);
				return true;
			}

			return false;
		}

		private UpgradeMasterVO getUpgradeMasterVO(int level)
		{
			// Level 4 matches masters whose required clear level is 3. Among several matches, the
			// one with the lowest type code wins; null is returned when none match.
			var vos = this.m_foodUpgradeMasters.FindAll(a => level == a.GetRequireClearLevel() + 1);
			if (vos != null && vos.Count > 0)
			{
				vos.Sort((a, b)=>{ return a.GetTypeCode() - b.GetTypeCode(); });
				return vos[0];
			}

			return null;
		}

		private void loadedGameObject(Dictionary<string, GameObject> gameObjects)
		{
			GameObject prefab;
			gameObjects.TryGetValue(m_shopProgress.GetSelectLevelPrefabName(), out prefab);
			if( prefab != null)
			{
				Button button = prefab.GetComponentInChildren<Button>();
				if( button != null )
				{
					button.enabled = false;
				}
			}
		}

		public void OnCloseButton()
		{
			PlaySe(SoundManager.Se.Cancel);
			Call(CLOSE_HANDLE);

			onClose();
		}

		/// <summary>
		/// Stops coroutines running on this popup and signals HOME_HANDLE; the popup itself is not
		/// closed here.
		/// </summary>
		public void OnBackHome()
		{
			PlaySe(SoundManager.Se.Tap);
			StopAllCoroutines();
			Call(HOME_HANDLE);
		}

		public void OnShopDetail()
		{
			PlaySe(SoundManager.Se.Tap);
			SafePerformButton(DETAIL_HANDLE);
		}

		/// <summary>
		/// Without a window animation the popup closes at once; otherwise the close is left to
		/// FinishedCloseAnimation.
		/// </summary>
		private void onClose()
		{
			if (m_windowAnimation == null)
			{
				Close(true, true);
			}
			else
			{
				m_windowAnimation.enabled = true;
			}
		}

		protected override void OnSetListeners()
		{
			SetButtonListener(m_facebookButton, OnShareFacebook);
			SetButtonListener(m_twitterButton, OnShareTwitter);
			SetButtonListener(m_lineButton, OnShareLine);
        }

		protected override void FinishedCloseAnimation()
		{
			// Passes resetViews as the close callback, so the icon children are removed and the
			// positions reset as the popup closes.
			Close(this.resetViews, true, false);
		}

		private void resetViews()
		{
			this.resetStageIcon();
			this.resetContentPosition();
		}

		private void resetStageIcon()
		{
			Core.UnityUtils.RemoveAllChildren(m_shopIconParent);
		}

		private void resetContentPosition()
		{
			RectTransform rectTransform = m_content.GetComponent<RectTransform>();
			if( rectTransform != null )
			{
				rectTransform.localPosition = m_conntentDefaultPosition;
			}

			Vector3 position = this.transform.position;
			position.y = 0f;
			this.transform.position = position;
		}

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
		/// The screenshot is captured to the share path, and the listener registered for the handle
		/// is passed to the capture as its callback.
		/// </summary>
		private void OnShare(string handle)
		{
			PlaySe(SoundManager.Se.Tap);
			CaptureScreenshot(GameUtils.GetScreenShotPath(), GetListener(handle));
		}

		/// <summary>
		/// Each gem icon shows while its share-bonus preference is true, which is the default when
		/// none is stored.
		/// </summary>
		public void UpdateSnsGemIcon()
		{
			SetActive(m_facebookGemIcon, GamePrefs.GetBool(GameUtils.GetShareBonusKey(GameUtils.SNSType.FACEBOOK), true));
			SetActive(m_twitterGemIcon, GamePrefs.GetBool(GameUtils.GetShareBonusKey(GameUtils.SNSType.TWITTER), true));
			SetActive(m_lineGemIcon, GamePrefs.GetBool(GameUtils.GetShareBonusKey(GameUtils.SNSType.LINE), true));
		}

		/// <summary>
		/// Hiding the mask lets the buttons be pressed. Open and FinishedOpenAnimation both call
		/// this.
		/// </summary>
		public void EnableButton()
		{
			SetActive(m_buttonMask, false);
		}

		public void DisableButton()
		{
			SetActive(m_buttonMask, true);
        }
    }
}
