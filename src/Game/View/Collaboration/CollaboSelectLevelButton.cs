/*
 * Drives one level button on a level-select screen. It shifts its children up or down by level
 * parity, picks dish and cloche prefabs by shop style, loads the level's food, and adds a tap
 * listener only for levels the shop progress reports as open. OnReady builds the images, the
 * listener and the cloche state from the data stored by Initialize; if Initialize has not supplied
 * progress, those steps are skipped. The cloche's animation handler is taken when the cloche image
 * is built. PlayOpenAnimation then keeps a callback that runs once when that animation reports its
 * finish handle.
 */
namespace Game.View.Collaboration
{
	using UnityEngine;
	using UnityEngine.UI;
	
	using Game.Assets;
	using Game.Common;
	using Game.View.Common;
	using Game.VO;
	using Core;

	using System;

	public class CollaboSelectLevelButton : MyMonoBehaviour
	{
		public int Level { get { return m_level; } }

		[SerializeField] private Text m_levelText = null;

		[SerializeField] private GameObject m_cloche = null;
		[SerializeField] private GameObject m_dish = null;

		[SerializeField] private Button m_button = null;

		[SerializeField] private Transform m_foodParent = null;

		[SerializeField] private GameObject m_reward = null;
		[SerializeField] private GameObject m_gem = null;
		[SerializeField] private GameObject m_money = null;
		[SerializeField] private GameObject m_present = null;
		
		private int m_level;
		private ShopProgressVO m_shopProgress;
		private Action<int, bool> m_onSelected;
		private UpgradeMasterVO m_foodUpgradeMaster;

		/// <summary>
		/// When true, UpdateClocheState hides the cloche, and PlayOpenAnimation then runs its
		/// callback at once.
		/// </summary>
		private bool m_isOpened;

		/// <summary>
		/// Handler found on the chosen cloche prefab; when the prefab has none, PlayOpenAnimation
		/// calls back immediately instead of animating.
		/// </summary>
		private AnimationEventHandler m_clocheOpenAnimation;
		/// <summary>
		/// Held from PlayOpenAnimation until the cloche animation finishes, then cleared so it is
		/// run at most once.
		/// </summary>
		private Callback m_finishClosheAnimation;

		private static readonly string FINISH_HANDLE = "FINISH_HANDLE";

		/// <summary>
		/// Set by Awake so that SetOnAwaked can tell whether to run its callback now or keep it for
		/// Awake.
		/// </summary>
		private bool m_awaked;
		private Callback m_onAwaked;

		private void Awake()
		{
			m_awaked = true;
			SafePerform(m_onAwaked);
		}

		/// <summary>
		/// If Awake already ran, the callback runs immediately and nothing is kept; otherwise it
		/// replaces any earlier pending callback, which Awake will run.
		/// </summary>
		public void SetOnAwaked(Callback v)
		{
			if (m_awaked)
			{
				SafePerform(v);
				m_onAwaked = null;
				return;
			}
			m_onAwaked = v;
		}

		public void Initialize(ShopProgressVO shopProgressVO, UpgradeMasterVO upgradeMasterVO, Action<int, bool> onSelected)
		{
			m_shopProgress = shopProgressVO;
			m_foodUpgradeMaster = upgradeMasterVO;
			m_onSelected = onSelected;
		}

		public void SetLevel(int level)
		{
			m_level = level;
			// The offset is added rather than set, so each SetLevel call shifts the children
			// again.
			resetPosition();
		}

		public void SetIsOpened(bool flag)
		{
			m_isOpened = flag;
		}

		public void SetCleard(bool flag)
		{
			// Only hides the reward; passing false leaves its visibility as it was.
			if (flag)
			{
				m_reward.SetActive(false);
			}
		}
		
		public void SetGem(bool flag, int quantity)
		{
			m_gem.SetActive(flag);

			// The quantity label is looked up under the gem object on each call; if none is found,
			// only visibility changes.
			Text text = m_gem.GetComponentInChildren<Text>();
			if (text != null)
			{
				text.text = quantity.ToString();
			}
		}

		public void SetMoney(bool flag, int quantity)
		{
			m_money.SetActive(flag);

			Text text = m_money.GetComponentInChildren<Text>();
			if (text != null)
			{
				text.text = quantity.ToString();
			}
		}

		public void SetPresent(bool flag)
		{
			m_present.SetActive(flag);
		}

		public void OnReady()
		{
			SetTexts();
			SetImages();
			SetButtonListener();

			UpdateClocheState();
		}

		void resetPosition()
		{ 
			// Even levels move the children down 75 and odd levels up 45; e.g. level 4 gets -75
			// and level 7 gets +45.
			addOffsetY(m_level % 2 == 0 ? -75 : 45);
		} 

		void addOffsetY(float offset)
		{
			// Only direct children are moved; the button's own transform keeps its position.
			foreach (Transform tran in transform)
			{
				Vector3 pos = tran.localPosition; 
				pos.y += offset;
				tran.localPosition = pos;
			}
		}

		private void SetTexts()
		{
			Utils.SetText(m_levelText, m_level);
		}

		private void SetImages()
		{
			// Without shop progress the style-dependent prefabs cannot be chosen, so no images are
			// built.
			if (m_shopProgress == null)
			{
				return;
			}

			updateDishImage();
			loadEmergeFood();
			updateClocheImage();
		}

		void loadEmergeFood()
		{
			if (m_foodParent == null || m_foodUpgradeMaster == null)
			{
				return;
			}

			// Old food is removed first, so repeated OnReady calls do not stack food objects under
			// the parent.
			UnityUtils.RemoveAllChildren(m_foodParent);

			string prefabName = m_foodUpgradeMaster.GetPrefabName();
			AssetBundlesStorehouse.GetInstance.GetGameObject(prefabName, m_foodParent);
		}

		void updateDishImage()
		{
			GameObject prefab = null;

			// JAPANESE and OTHER share the Japanese dish. Any other style leaves prefab null, and
			// the dish is still cleared.
			switch (m_shopProgress.GetShopStyle())
			{
				case ShopMasterVO.ShopStyle.JAPANESE:
				case ShopMasterVO.ShopStyle.OTHER:
					prefab = AssetBundlesStorehouse.GetInstance.GetGameObject("Prefab/SelectLevel/Dish_Japanese");
					break;

				case ShopMasterVO.ShopStyle.CHINESE:
					prefab = AssetBundlesStorehouse.GetInstance.GetGameObject("Prefab/SelectLevel/Dish_Chinese");
					break;

				case ShopMasterVO.ShopStyle.EUROPEAN:
					prefab = AssetBundlesStorehouse.GetInstance.GetGameObject("Prefab/SelectLevel/Dish_European");
					break;
			}

			UnityUtils.RemoveAllChildren(m_dish);
			SetParent(prefab, m_dish, false);
		}

		void updateClocheImage()
		{
			GameObject prefab = null;

			// Multiples of 10 (10, 20, and also 0) get gold; otherwise a foodstuff upgrade gets
			// silver and everything else copper. For example, level 13 with a non-foodstuff master
			// gets copper.
			if (m_level % 10 == 0)
			{
				prefab = getGoldCloche();
			}
			else if (m_foodUpgradeMaster != null && m_foodUpgradeMaster.IsFoodstuff())
			{
				prefab = getSilverCloche();
			}
			else
			{
				prefab = getCopperCloche();
			}

			// The handler is taken from the cloche prefab before it is parented. SetListener
			// replaces all of its listeners, so FINISH_HANDLE then calls only OnFinishAnimation.
			m_clocheOpenAnimation = GetComponent<AnimationEventHandler>(prefab);
			if (m_clocheOpenAnimation != null)
			{
				m_clocheOpenAnimation.SetListener(FINISH_HANDLE, new Callback(OnFinishAnimation));
			}
			
			UnityUtils.RemoveAllChildren(m_cloche);
			SetParent(prefab, m_cloche, false);
		}

		GameObject getGoldCloche()
		{
			// Styles other than CHINESE and EUROPEAN, OTHER included, fall to the Japanese cloche;
			// the silver and copper lookups below follow the same rule.
			switch (m_shopProgress.GetShopStyle())
			{
				case ShopMasterVO.ShopStyle.JAPANESE:
				default:
					return AssetBundlesStorehouse.GetInstance.GetGameObject("Prefab/SelectLevel/ClocheGold_Japanese");

				case ShopMasterVO.ShopStyle.CHINESE:
					return AssetBundlesStorehouse.GetInstance.GetGameObject("Prefab/SelectLevel/ClocheGold_Chinese");

				case ShopMasterVO.ShopStyle.EUROPEAN:
					return AssetBundlesStorehouse.GetInstance.GetGameObject("Prefab/SelectLevel/ClocheGold_European");
			}
		}
		GameObject getSilverCloche()
		{
			switch (m_shopProgress.GetShopStyle())
			{
				case ShopMasterVO.ShopStyle.JAPANESE:
				default:
					return AssetBundlesStorehouse.GetInstance.GetGameObject("Prefab/SelectLevel/ClocheSilver_Japanese");
				case ShopMasterVO.ShopStyle.CHINESE:
					return AssetBundlesStorehouse.GetInstance.GetGameObject("Prefab/SelectLevel/ClocheSilver_Chinese");
				case ShopMasterVO.ShopStyle.EUROPEAN:
					return AssetBundlesStorehouse.GetInstance.GetGameObject("Prefab/SelectLevel/ClocheSilver_European");
			}
		}
		GameObject getCopperCloche()
		{
			switch (m_shopProgress.GetShopStyle())
			{
				case ShopMasterVO.ShopStyle.JAPANESE:
				default:
					return AssetBundlesStorehouse.GetInstance.GetGameObject("Prefab/SelectLevel/ClocheCopper_Japanese");
				case ShopMasterVO.ShopStyle.CHINESE:
					return AssetBundlesStorehouse.GetInstance.GetGameObject("Prefab/SelectLevel/ClocheCopper_Chinese");
				case ShopMasterVO.ShopStyle.EUROPEAN:
					return AssetBundlesStorehouse.GetInstance.GetGameObject("Prefab/SelectLevel/ClocheCopper_European");
			}
		}

		private void SetButtonListener()
		{
			if (m_shopProgress == null)
			{
				return;
			}

			// ゲームをプレイ出来るのはプレイ出来るステージだけ
			if ( m_shopProgress.IsOpenLevel(m_level) )
			{
				// Locked levels get no listener here. A tap plays the sound and passes the level
				// with false to the selection callback.
				SetButtonListener(m_button, delegate ()
				{
					PlaySe(SoundManager.Se.Tap);
					SafePerform(m_onSelected, m_level, false);
				});
			}
		}
		
		void UpdateClocheState()
		{
			if (m_shopProgress == null)
			{
				return;
			}
			
			// The cloche is shown only for levels not yet opened.
			m_cloche.SetActive(!m_isOpened);
		}

		public void PlayOpenAnimation(Callback callback)
		{
			// An inactive cloche, as UpdateClocheState leaves it for opened levels, has nothing to
			// animate, so the callback runs at once; a null cloche falls through to the animation
			// path.
			if (m_cloche != null && !m_cloche.activeSelf)
			{
				SafePerform(callback);
				return;
			}

			if (m_clocheOpenAnimation != null)
			{
				// Stored before Play so that OnFinishAnimation can run it; a second call before
				// the finish replaces the first callback.
				m_finishClosheAnimation = callback;
				m_clocheOpenAnimation.Play();
			}
			else
			{
				SafePerform(callback);
			}		
		}

		private void OnFinishAnimation()
		{
			SafePerform(m_finishClosheAnimation);
			m_finishClosheAnimation = null;
		}
	}
}
