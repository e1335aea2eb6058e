/*
 * Drives one level button on the level-select screen: a plate showing the level number, food,
 * earned stars and friends' faces, or a cloche covering a level that is not yet open. The owner
 * passes data through the Set* methods and SetLevel. OnReady then delays the actual image setup by
 * a number of frames that grows with the distance from the level being shown. Tapping an open
 * level reports it through the OnSelected callback. PlayOpenAnimation and PlayGetStarAnimations
 * run timed animations and report completion through callbacks; the star animation steps m_starNum
 * up one star at a time.
 */
using UnityEngine;
using Core;
using Game.VO;
using Game.Common;
using System.Collections.Generic;
using Game.Assets;
using UnityEngine.UI;
using Game.View.Common;

namespace Game.View.SelectLevel
{
	public class SelectLevelButton : MyMonoBehaviour 
	{
		/// <summary>
		/// Star prefabs exist only for 1 to 3 stars, so any other count shows no star image.
		/// </summary>
		static readonly Dictionary<int, string> STAR_NUM_PREFAB_NAME = new Dictionary<int, string>()
		{ { 1, "Prefab/SelectLevel/Star1" }, { 2 , "Prefab/SelectLevel/Star2" }, { 3 , "Prefab/SelectLevel/Star3"  }};
		
		static readonly string FINISH_HANDLE = "FINISH_HANDLE";
		
		[SerializeField]
		Text		m_levelText;

		[SerializeField]
		GameObject	m_cloche;

		[SerializeField]
		GameObject	m_dish;

		[SerializeField]
		Button		m_button;
	
		[SerializeField]
		Transform	m_foodParent;

		[SerializeField]
		Transform	m_starParent;
		
		[SerializeField]
		WWWImage[]	m_faceImages;

		[SerializeField]
		GameObject[]	m_starAnimations;

		[SerializeField]
		GameObject m_glayStars;
		
		int		m_level;

		ShopProgressVO	m_shopProgress;
		
		System.Action<int, bool>	m_onSelected;
		
		UpgradeMasterVO m_foodUpgradeMaster;
	
		int		m_starNum;

		FriendVO[] m_friends;

		Callback m_finishedGetStarNumAnimation;
		
		/// <summary>
		/// Target star count during PlayGetStarAnimations; m_starNum climbs toward it.
		/// </summary>
		int		m_newStarNum;

		/// <summary>
		/// When set, the cloche is shown even on an open level, on top of the food and stars.
		/// </summary>
		bool    m_isFirst;
		bool    m_isExtra;
		
		Game.View.Common.AnimationEventHandler	m_clocheOpenAnimation;
		Callback		m_finishClosheAnimation;
		
		/// <summary>
		/// Awake may run either before or after the owner registers its callback, and SetOnAwaked
		/// handles both orders.
		/// </summary>
		private bool	m_awaked;
		private Callback	m_onAwaked;
		
		public void SetLevel(int level)
		{
			m_level = level;
			ResetPosition();
		}
		
		private void Awake()
		{
			m_awaked = true;
			SafePerform(m_onAwaked);
		}
		
		public void SetOnAwaked(Callback v)
		{
			// If Awake has already run, the callback fires at once instead of being stored.
			if (m_awaked)
			{
				SafePerform(v);
				m_onAwaked = null;
				return;
			}
			m_onAwaked = v;
		}
		
		public void SetShopProgressVO(ShopProgressVO value)
		{
			m_shopProgress = value;
		}
		
		public void SetOnSelected(System.Action<int, bool> value)
		{
			m_onSelected = value;
		}
		
		public void SetFoodUpgradeMaster(UpgradeMasterVO master)
		{
			m_foodUpgradeMaster = master;
		}
		
		public void SetStarNum (int value)
		{
			m_starNum = value;
		}
	
		public void SetFriends (FriendVO[] friends)
		{
			m_friends = friends;
		}
    
		public void SetIsFirst(bool v)
		{
			m_isFirst = v;
		}
		
		private void ResetPosition()
		{	
			// Alternates heights so neighbouring levels zigzag: even levels move their children
			// down 75 and odd levels move them up 45. The offset is added to the current
			// positions, so each SetLevel call shifts them again.
			AddOffsetY((m_level % 2 == 0) ? -75 : 45);
		}
		
		private void AddOffsetY(float offset)
		{
			foreach (Transform t in transform)
			{
				Vector3 v = t.localPosition;
				v.y += offset; 
				t.localPosition = v;
			}
		}
		
		public void OnReady(int showLevel)
		{
			// Example: when level 5 is shown, the button for level 3 is 2 away and below it, so it
			// waits 3 frames. Level 15 is 10 away, which is 7 or more, so it waits 20 frames.
			int offset = Mathf.Abs(showLevel - m_level);
			int frame = 0;
			if (offset < 7)
			{ 
				frame = offset + ((showLevel > m_level) ? 1 : 0);
			}
			else
			{
				frame = offset * 2 + ((showLevel > m_level) ? 1 : 0);
			}
			WaitFrame(frame, SetupButtonImage);
		}
		
		private void SetupButtonImage()
		{
			SetTexts();
			SetImages();
			SetButtonListener();
			UpdateClocheState();
			UpdateFriendFaceImages();
 		}
		
		private void SetTexts()
		{
			Utils.SetText(m_levelText, m_level);
		}
		
		private void SetImages()
		{
			if (m_shopProgress == null)
			{
				return;
			}
			UpdateDishImage();
			
			UnityUtils.RemoveAllChildren(m_starParent);
			// True for open levels, and it drives all the visibility toggles below. A locked level
			// hides the dish, food, stars and number.
			bool hide = m_shopProgress.IsOpenLevel(m_level);
			// 開放されている
			if (hide)
			{
				LoadEmergeFood();
				UpdateStarImage();
                if (m_isFirst)
                {
                    UpdateClocheImage();
                }
			}
			// 開放されていない
			else
			{
				UpdateClocheImage();
			}

			SetActive(m_dish, hide);
			SetActive(m_foodParent, hide);
			SetActive(m_starParent, hide);
			// Gray placeholder stars appear only on open levels with fewer than 3 stars.
			SetActive(m_glayStars, hide && m_starNum < 3);
			SetActive(m_levelText, hide);
		}
		
		private void LoadEmergeFood()
		{
			UnityUtils.RemoveAllChildren(m_foodParent);
			// Clears the existing food first, and loads nothing when there is no food upgrade
			// master.
			if (m_foodParent == null || m_foodUpgradeMaster == null)
			{
				return;
			}
			
			string prefabName = m_foodUpgradeMaster.GetPrefabName();
			AssetBundlesStorehouse.GetInstance.GetGameObject(prefabName, m_foodParent);
			
		}
		
		private void UpdateStarImage()
		{
			string prefabName;
			if (!STAR_NUM_PREFAB_NAME.TryGetValue(m_starNum, out prefabName))
			{ 
				return; 
			}
			
			// Created under the food parent and then moved under the star parent, which SetImages
			// cleared beforehand.
			GameObject go = AssetBundlesStorehouse.GetInstance.GetGameObject(prefabName, m_foodParent);
			SetParent(go, m_starParent);
		}
		
		private void UpdateDishImage()
		{
			GameObject dish = null;
			switch (m_shopProgress.GetShopStyle())
			{
			case ShopMasterVO.ShopStyle.JAPANESE:
				dish = AssetBundlesStorehouse.GetInstance.GetPrefab("Prefab/SelectLevel/Dish_Japanese");
				break;
			case ShopMasterVO.ShopStyle.CHINESE:
				dish = AssetBundlesStorehouse.GetInstance.GetPrefab("Prefab/SelectLevel/Dish_Chinese");
				break;
			case ShopMasterVO.ShopStyle.EUROPEAN:
				dish = AssetBundlesStorehouse.GetInstance.GetPrefab("Prefab/SelectLevel/Dish_European");
				break;
			}
			
			// Only the dish prefab's sprite is copied onto the button's Image; the prefab itself
			// is not placed in the scene.
			Image src = dish.GetComponent<Image>();
			Image dest = m_button.GetComponent<Image>();
			dest.sprite = src.sprite;
			
		}
		
		private void UpdateClocheImage()
		{	
			GameObject cloche = null;
			// Gold for levels 11, 21, 31 and so on (level 1 excluded), silver when a food upgrade
			// master is set, copper otherwise. Example: level 21 gives 21 % 10 == 1, so it gets
			// gold even when a food master is set.
			if (m_level != 1 && m_level % 10 == 1)
			{
				cloche = GetGoldCloche();
			}
			else if (m_foodUpgradeMaster != null)
			{
				cloche = GetSilverCloche();
			}
			else
			{
				cloche = GetCopperCloche();
			}


			// Only a cloche with an AnimationEventHandler can play the open animation. Its
			// FINISH_HANDLE event calls OnFinishAnimation.
			m_clocheOpenAnimation = cloche.GetComponent<AnimationEventHandler>();
			if (m_clocheOpenAnimation != null)
			{
				m_clocheOpenAnimation.SetListener(FINISH_HANDLE, OnFinishAnimation);
			}
			
			UnityUtils.RemoveAllChildren(m_cloche);
						
			SetParent(cloche, m_cloche);
			
		}
		
		private GameObject GetGoldCloche()
		{
			// Styles other than the three listed fall back to the Japanese variant, as in the
			// silver and copper getters.
			switch (m_shopProgress.GetShopStyle())
			{
				case ShopMasterVO.ShopStyle.JAPANESE:
					return AssetBundlesStorehouse.GetInstance.GetGameObject("Prefab/SelectLevel/ClocheGold_Japanese", null, false);
				case ShopMasterVO.ShopStyle.CHINESE:
					return AssetBundlesStorehouse.GetInstance.GetGameObject("Prefab/SelectLevel/ClocheGold_Chinese", null, false);
				case ShopMasterVO.ShopStyle.EUROPEAN:
					return AssetBundlesStorehouse.GetInstance.GetGameObject("Prefab/SelectLevel/ClocheGold_European", null, false);
				default:
					return AssetBundlesStorehouse.GetInstance.GetGameObject("Prefab/SelectLevel/ClocheGold_Japanese", null, false);
			}
		}
		
		private GameObject GetSilverCloche()
		{
			switch (m_shopProgress.GetShopStyle())
			{
				case ShopMasterVO.ShopStyle.JAPANESE:
					return AssetBundlesStorehouse.GetInstance.GetGameObject("Prefab/SelectLevel/ClocheSilver_Japanese", null, false);
				case ShopMasterVO.ShopStyle.CHINESE:
					return AssetBundlesStorehouse.GetInstance.GetGameObject("Prefab/SelectLevel/ClocheSilver_Chinese", null, false);
				case ShopMasterVO.ShopStyle.EUROPEAN:
					return AssetBundlesStorehouse.GetInstance.GetGameObject("Prefab/SelectLevel/ClocheSilver_European", null, false);
				default:
					return AssetBundlesStorehouse.GetInstance.GetGameObject("Prefab/SelectLevel/ClocheSilver_Japanese", null, false);
			}
		}
		
		private GameObject GetCopperCloche()
		{
			switch (m_shopProgress.GetShopStyle())
			{
				case ShopMasterVO.ShopStyle.JAPANESE:
					return AssetBundlesStorehouse.GetInstance.GetGameObject("Prefab/SelectLevel/ClocheCopper_Japanese", null, false);
				case ShopMasterVO.ShopStyle.CHINESE:
					return AssetBundlesStorehouse.GetInstance.GetGameObject("Prefab/SelectLevel/ClocheCopper_Chinese", null, false);
				case ShopMasterVO.ShopStyle.EUROPEAN:
					return AssetBundlesStorehouse.GetInstance.GetGameObject("Prefab/SelectLevel/ClocheCopper_European", null, false);
				default:
					return AssetBundlesStorehouse.GetInstance.GetGameObject("Prefab/SelectLevel/ClocheCopper_Japanese", null, false);
			}
		}
		
		private void SetButtonListener()
		{
			if (m_shopProgress == null)
			{
				return;
			}
			// Locked levels are given a null listener instead of OnSelected.
			if (m_shopProgress.IsOpenLevel(m_level))
			{
				SetButtonListener(m_button, OnSelected);
			}
			else
			{
				SetButtonListener(m_button, null);
			}
		}
		
		private void OnSelected()
		{
			PlaySe(SoundManager.Se.Tap);
			SafePerform<int, bool>(m_onSelected, m_level, m_isExtra);
		}
		
		private void UpdateClocheState()
		{
			if (m_shopProgress == null)
			{
				return;
			}
			
			bool open = m_shopProgress.IsOpenLevel(m_level);
            // In the first-time case the cloche stays up over an open level; otherwise it covers
            // only locked levels.
            if (m_isFirst)
            {	
                m_cloche.SetActive(true);
            }
            else
			{
				m_cloche.SetActive(!open);    
			}
		}
		
		private void UpdateFriendFaceImages()
		{
			int i = 0;
			// Fills face slots in friend order and ignores friends beyond the slot count;
			// m_friends must be non-null by the time setup runs. The remaining slots have their
			// parent hidden, stopping at the first null slot.
			foreach (FriendVO friend in m_friends)
			{
				if (i < m_faceImages.Length && m_faceImages[i] != null)
				{	
					SetActive(m_faceImages[i].gameObject.transform.parent, true);
					m_faceImages[i].SetImageUrl(friend.GetFaceImageUrl());			
				}
				i++;
			}	
			
			for(; i < m_faceImages.Length; i++)
			{
				if (m_faceImages[i] != null)
				{
					SetActive(m_faceImages[i].gameObject.transform.parent, false);
				}
				else
				{
					break;
				}
			}			
		}
		
		public void PlayOpenAnimation(Callback callback)
		{
			// Without an AnimationEventHandler on the cloche nothing plays and the callback is
			// never invoked.
			if (m_clocheOpenAnimation != null)
			{	
				m_finishClosheAnimation = callback;
				m_clocheOpenAnimation.Play();
			}
		}
		
		private void OnFinishAnimation()
		{
			// Cleared after running, so one Play fires its callback once.
			SafePerform(m_finishClosheAnimation);
			m_finishClosheAnimation = null;
		}
		
		public void PlayGetStarAnimations(int starNum, Callback finishedGetStarNumAnimation)
		{
			// A zero or negative gain finishes at once.
			if (starNum <= 0)
			{
				SafePerform(finishedGetStarNumAnimation);
				return;
			}
			// Example: with 1 star held and 2 gained, the target is 3. m_starAnimations[1] and [2]
			// are activated 0.1 s apart, m_starNum ends at 3, and the callback runs 0.5 s after
			// the last star.
			m_newStarNum = m_starNum + starNum;
			m_finishedGetStarNumAnimation = finishedGetStarNumAnimation;
			PlayStarAnimation();
		}
		
		private void PlayStarAnimation()
		{
			// If there is no animation for the next star index, the chain stops here and never
			// reaches the finished callback.
			if (m_starAnimations != null && m_starAnimations.Length < m_starNum + 1)
			{
				return;	
			}
			SetActive(m_starAnimations[m_starNum], true);
			DelayAndRun(0.1f, FinishedGetStarAnimation);
		}
		
		private void FinishedGetStarAnimation()
		{
			m_starNum++;
			if (m_starNum < m_newStarNum)
			{
				PlayStarAnimation();
				return;
			}
			DelayAndRun(0.5f, m_finishedGetStarNumAnimation);
		}
	}
}
