/*
 * Base for cookware pieces in the kitchen scene: touch dragging of a carried object, lock and
 * upgrade visuals, a repair button, and callbacks that subclasses raise for the owner. The static
 * members are shared by every instance. They are the cooking flag, which gates sound playback, the
 * data storage, which supplies the shop name used in every prefab path, and the customer manager.
 * Start shows a lock image when the kitchen level is too low. SetKitchenVO later removes the lock
 * if the level is enough, then runs either the upgrade fade or UpdateKitchenVO, and builds the
 * repair button. Subclasses override UpdateKitchenVO, the touch methods and the food queries.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Game.VO;
using Core;
using Game.Lib;
using Game.Common;
using Game.View.Common;

namespace Game {
namespace View {
namespace CookingParts {
	public class BaseCookware : BaseTouch {
    [SerializeField]
    protected SoundManager.Se m_onTouch = SoundManager.Se.None;
    [SerializeField]
    protected SoundManager.Se m_onPickup = SoundManager.Se.None;
    [SerializeField]
    protected SoundManager.Se m_onDrop = SoundManager.Se.None;
    [SerializeField]
    protected SoundManager.Se m_onProcessing = SoundManager.Se.None;
    [SerializeField]
    protected SoundManager.Se m_onProcessFinish = SoundManager.Se.None;  
		[SerializeField]
		private int m_cookwareType = -1;
		/// <summary>
		/// The minimum kitchen level for this piece. A negative value means there is no
		/// requirement, and a value below 1 selects the main upgrade effect.
		/// </summary>
		[SerializeField]
		private int m_cookwareLevel = -1;
		[SerializeField]
		private bool m_isShowLockImage = false;
		[SerializeField]
		private Transform m_lockParent = null;
		[SerializeField]
		private int m_lockImageSortingOrder = 100;  
		[SerializeField]
		private Transform m_repairButtonParent = null;
    private static readonly float UPGRADE_ANIMATION_TIME = 0.5f;

    /// <summary>
    /// Shared by all cookware. While it is false, PlaySe returns -1 and StopSe does nothing.
    /// </summary>
    protected static bool IS_START_COOKING = false;

		protected GameObject m_touchObject = null;
    protected KitchenVO m_kitchenVO = null;

    /// <summary>
    /// Must be set through SetStorage before any prefab path or asset bundle name is built, because
    /// GetCurrentShopName dereferences it.
    /// </summary>
    protected static CookingDataStorage s_storege = null;

    private static CustomerManager s_customerManager = null;

		private GameObject m_lockImage = null;

		private Action<KitchenVO> m_onRepairCookware = null;

		private Action<KitchenVO> m_onShowRepairButton = null;

		private GameObject m_repairButton = null;

		private GameObject m_repairDisableMark = null;

    private Action<BaseCookware> m_cookingProcessFinished = null;

    private Action<BaseCookware> m_acceptedCommodity = null;

    private Action<BaseCookware> m_passedCommodity = null;

    private Action<BaseCookware> m_onTouched = null;

    private Action<BaseCookware> m_cookingComplete = null;

    private Action<BaseCookware> m_cookingProcessFaild = null;

		private MyMonoBehaviour.Callback m_breakCookware = null;

		/// <summary>
		/// m_beforeOneFrameTime and m_elapsedTime use Time.realtimeSinceStartup, so the frame delta
		/// ignores Time.timeScale.
		/// </summary>
		private float m_beforeOneFrameTime = 0.0f;

		private float m_elapsedTime = 0.0f;

		private MyMonoBehaviour.Callback m_onEndedTouchAnimation = null;

    public static void SetStorage(CookingDataStorage value) {
      s_storege = value;
    }

    public static void SetCustomerManager(CustomerManager value) {
      s_customerManager = value;
    }

    public static void StartCooking() {
      IS_START_COOKING = true;
    }

    public static void StopCooking() {
      IS_START_COOKING = false;
    }

    public static bool IsCooking() {
      return IS_START_COOKING;
    }

		protected override void Start() {
			base.Start();
			// Before SetKitchenVO has run, the VO is null and the level check fails, so the lock
			// is shown. SetKitchenVO removes the lock later if the level is enough.
			if (!IsEnoughKitchenLevel()) {
				SetLockImage();
			}
			m_beforeOneFrameTime = Time.realtimeSinceStartup;
		}    

		protected override void Update() {
			base.Update();
			float currentOneFrameTime = Time.realtimeSinceStartup;
			// For example, readings of 10.00 and then 10.02 give an elapsed time of 0.02 seconds.
			m_elapsedTime = currentOneFrameTime - m_beforeOneFrameTime;
			m_beforeOneFrameTime = currentOneFrameTime;
		}

		protected float GetElapsedTime() {
			return m_elapsedTime;
		}

    public void SetCookingProcessFinished(Action<BaseCookware> cookingProcessFinished) {
      m_cookingProcessFinished = cookingProcessFinished;
    }

    public void SetCookingProcessFaild(Action<BaseCookware> cookingProcessFaild) {
      m_cookingProcessFaild = cookingProcessFaild;
    }

    public void SetOnTouched(Action<BaseCookware> callback) {
      m_onTouched = callback;
    }

		public void SetBreakCookware(MyMonoBehaviour.Callback breakCookware) {
			m_breakCookware = breakCookware;
		}

		public void SetCookingComplete(Action<BaseCookware> callback) {
			m_cookingComplete = callback;
		}

		/// <summary>
		/// Each of these raisers passes this cookware to the callback stored by the matching
		/// setter.
		/// </summary>
		protected void CookingProcessFinished() {
			SafePerform(m_cookingProcessFinished, this);
		}    

		protected void OnTouched() {
			SafePerform(m_onTouched, this);
		}

		protected void OnBreakCookware() {
			SafePerform(m_breakCookware);
		}

		protected void CookingComplete() {
			SafePerform(m_cookingComplete, this);
		}

		protected void CookingProcessFaild() {
			SafePerform(m_cookingProcessFaild, this);
		}

    public void SetAcceptedCommodity(Action<BaseCookware> acceptedCommodity) {
      m_acceptedCommodity = acceptedCommodity;
    }

    public void SetPassedCommodity(Action<BaseCookware> passedCommodity) {
      m_passedCommodity = passedCommodity;
    }

    /// <summary>
    /// Unlike the other raisers, this one passes the given source cookware instead of this one.
    /// </summary>
    protected void AcceptedCommodity(BaseCookware source) {
      SafePerform(m_acceptedCommodity, source);
    }

    protected void PassedCommodity() {
      SafePerform(m_passedCommodity, this);
    }

		public int GetCookwareType() {
			return m_cookwareType;
		}

		/// <summary>
		/// Defaults to the cookware type. It is used for the food-container lock name.
		/// </summary>
		public virtual int GetKitchenVoType() {
			return GetCookwareType();
		}

		public int GetCookwareLevel() {
			return m_cookwareLevel;
		} 

		/// <summary>
		/// The VO is stored first because the level check, UpdateKitchenVO and the repair values
		/// all read it. When a repair parent exists, the button and its disable mark are
		/// instantiated, filled from the VO and then hidden.
		/// </summary>
		public void SetKitchenVO(KitchenVO value, bool isUpgradeNow = false) {
			m_kitchenVO = value;
			if (IsEnoughKitchenLevel()) {
				RemoveLockImage();
			}
			if (isUpgradeNow) {
				PlayUpgradeAnimation();
			} else {
				UpdateKitchenVO();
			}
			if (m_repairButtonParent == null) {
				return;
			}
			m_repairButton = SetPrefab(GetRepairButtonPrefabName(), m_repairButtonParent, false);
			// The disable mark is parented under the repair button, so it appears and disappears
			// with the button.
			m_repairDisableMark = SetPrefab("Prefab/Stage/Common/UI_stage/Disable_Mark", m_repairButton, false);
			SetRepairParam();
			HideRepairButton();
		}

		public void SetOnRepairCookware(Action<KitchenVO> value) {
			m_onRepairCookware = value;
		}

		public void SetOnShowRepairButton(Action<KitchenVO> value) {
			m_onShowRepairButton = value;
		}

		/// <summary>
		/// iTween calls SetAlpha by name on this GameObject to fade from 1 to 0 over 0.5 seconds.
		/// Upgraded runs after the same delay to swap the visuals and fade them back in.
		/// </summary>
		private void PlayUpgradeAnimation() {
			iTween.ValueTo(this.gameObject, iTween.Hash("from", 1.0f, "to", 0.0f, "time", UPGRADE_ANIMATION_TIME,
			                                            "onupdate", "SetAlpha"));
			DelayAndRun(UPGRADE_ANIMATION_TIME, Upgraded, true);
		}

		private void Upgraded() {
			// UpdateKitchenVO runs before every child sprite is set transparent. That way, sprites
			// it has just created start invisible and fade in with the rest.
			UpdateKitchenVO();
			PlayUpgradeEffect();
			Color black = Color.white;
			black.a = 0f;
			var sprites = this.GetComponentsInChildren<SpriteRenderer>();
			foreach (var s in sprites) {
				s.color = black;
			}
			iTween.ValueTo(this.gameObject, iTween.Hash("from", 0.0f, "to", 1.0f, "time", UPGRADE_ANIMATION_TIME,
			                                            "onupdate", "SetAlpha"));
		}

		private void PlayUpgradeEffect() {
			GameObject prefab = null;
			// A level below 1 uses the main upgrade effect, and any other level uses the sub
			// effect. The effect is placed at this object's origin at unit scale.
			if (m_cookwareLevel < 1) {
				prefab = Assets.AssetBundlesStorehouse.GetInstance.GetGameObject("Prefab/Stage/Common/Particle/UpgradeMainEffect", null, false);
			} else {
				prefab = Assets.AssetBundlesStorehouse.GetInstance.GetGameObject("Prefab/Stage/Common/Particle/UpgradeSubEffect", null, false);
			}
			if (prefab == null) {
				return;
			}
			prefab.transform.SetParent(this.transform);
			prefab.transform.localPosition = Vector3.zero;
			prefab.transform.localScale = Vector3.one;
		}

		private void SetAlpha(float value) {
			// Resets every child sprite's tint to white with the given alpha, which replaces any
			// other color they had.
			Color color = Color.white;
			color.a = value;
			var sprites = this.GetComponentsInChildren<SpriteRenderer>();
			foreach (var s in sprites) {
				s.color = color;
			}
		}

		public bool IsEnable() {
			if (m_kitchenVO == null) {
				return false;
			}
			return m_kitchenVO.IsEnable();
		}

		/// <summary>
		/// A null VO returns false, and a negative required level returns true. For example, with a
		/// required level of 2 and a kitchen at level 1, the result is false and the lock stays.
		/// </summary>
		protected bool IsEnoughKitchenLevel() {
			if (m_kitchenVO == null) {
				return false;
			}
			if (GetCookwareLevel() < 0) {
				return true;
			}
			return m_kitchenVO.GetLevel() >= GetCookwareLevel();
		}

		protected bool IsTrouble() {
			if (m_kitchenVO == null) {
				return false;
			}
			return m_kitchenVO.IsTrouble();
		}

		/// <summary>
		/// The button's interactable state and the disable mark both follow CanRepair, and the
		/// button text shows the repair cost.
		/// </summary>
		private void SetRepairParam() {
			if (m_repairButton == null) {
				return;
			}
			if (m_kitchenVO == null) {
				return;
			}
			UnityEngine.UI.Button repairButton = m_repairButton.GetComponent<UnityEngine.UI.Button>();
			SetInteractable(repairButton, m_kitchenVO.CanRepair());
			SetButtonListener(repairButton, OnPushRepairButton);
			int cost = m_kitchenVO.GetRepairCost();
			UnityEngine.UI.Text repairText = m_repairButton.GetComponentInChildren<UnityEngine.UI.Text>();
			SetText(repairText, cost);
			SetActive(m_repairDisableMark, !m_kitchenVO.CanRepair());
		}

		/// <summary>
		/// Nothing happens unless a repair callback is registered. When one is, the callback runs
		/// first, then the button is hidden and the effect is shown.
		/// </summary>
		protected virtual void OnPushRepairButton() {
			if (m_onRepairCookware == null) {
				return;
			}
			m_onRepairCookware(m_kitchenVO);
			HideRepairButton();
			ShowRepairEffect();
		}

		private void ShowRepairEffect() {
			SetPrefab("Prefab/Stage/Common/Particle/RepairEffect", m_repairButtonParent, false);
		}

		/// <summary>
		/// The show callback is notified even when there is no button parent. In that case,
		/// however, the break event is not raised. The values are refreshed before the button is
		/// shown, so the cost and the interactable state are current.
		/// </summary>
		public void ShowRepairButton() {
			if (m_onShowRepairButton != null) {
				m_onShowRepairButton(m_kitchenVO);
			}
			if (m_repairButtonParent == null) {
				return;
			}
			SetRepairParam();
			SetActive(m_repairButton, true);
      OnBreakCookware();
		}

		private void HideRepairButton() {
			SetActive(m_repairButton, false);
		}

		protected virtual void UpdateKitchenVO() {
		}

    public virtual void Rollover(GameObject currentTarget) {
    }

    public virtual void Rollout() {
    }

    public override void TouchBegan(Vector2 touchPos) {

    }

    public override void TouchMoved(Vector2 touchPos) {

    }

    public override bool TouchEnded(Vector2 touchPos, List<GameObject> drops) {
      return false;
    }

    public bool IsGrabbing() {
      return m_touchObject != null;
    }

    protected void DisabledTouch(float delay) {
      StartCoroutine(TouchListener.DisabledTouches(delay));
    }

    protected void DisposeTouchObject() {
      if (m_touchObject != null) {
        GameObject.Destroy(m_touchObject);
        m_touchObject = null;
      }
    }

    /// <summary>
    /// Acts only while an object is being carried. The object is disposed before the callback runs,
    /// and the callback is skipped when nothing is carried.
    /// </summary>
    public virtual void ForceFinishEndedTouchAnimation() {
      ForceFinishEndedTouchAnimation(null);
    }

    protected void ForceFinishEndedTouchAnimation(MyMonoBehaviour.Callback callback) {
      if (!IsGrabbing()) {
        return;
      }
      DisposeTouchObject();
      SafePerform(callback);
    }

    /// <summary>
    /// The duration is the distance divided by 2000. For example, moving from (0,0) to (300,400)
    /// gives a distance of 500 and a time of 0.25 seconds. Touches are disabled for that same time.
    /// When the move ends, OnEndedTouchAnimation is called by name on this GameObject.
    /// </summary>
    protected void StartEndedTouchAnimation(Vector2 startPos, Vector2 goalPos, MyMonoBehaviour.Callback callback = null) {
      if (m_touchObject == null) {
        return;
      }
      Vector2 difference = new Vector2(-startPos.x + goalPos.x, -startPos.y + goalPos.y);
      float distance = Mathf.Sqrt(difference.x * difference.x + difference.y * difference.y);
      float time = distance / 2000f;
      m_onEndedTouchAnimation = callback;
      DisabledTouch(time);
      GameUtils.MoveByWithLinear(m_touchObject, time, difference, "OnEndedTouchAnimation", this.gameObject);
    }

    void OnEndedTouchAnimation() {
      DisposeTouchObject();
      SafePerform(m_onEndedTouchAnimation);
      // Cleared after it runs, so a later animation started without a callback cannot repeat it.
      m_onEndedTouchAnimation = null;
    }

    protected void CreateTouchObject(GameObject original, Vector3 position) {
      // The Vector3 position becomes the Vector2 parameter, so its z is dropped and the object is
      // placed at z 0. The default carried scale is 1.2.
      CreateTouchObject(original, position, new Vector3(1.2f, 1.2f, 1f), false);
    }

    protected void CreateTouchObject(GameObject original, Vector2 position, Vector3 scale, bool useCurrentInstance = false) {
      if (original == null) {
        return;
      }
      // Any previous carried object is destroyed first, so only one exists at a time.
      DisposeTouchObject();
      if (useCurrentInstance) {
        // With useCurrentInstance, the given object itself is adopted. DisposeTouchObject will
        // later destroy it instead of a copy.
        m_touchObject = original;
        m_touchObject.transform.position = position;
      } else {
        m_touchObject = (GameObject)GameObject.Instantiate(original, position, Quaternion.identity);
      }
      if (m_touchObject == null) {
          return;
      }
      m_touchObject.SetActive(true);
      m_touchObject.transform.localScale = scale;
      // Moves every child sprite into the "TouchObject" sorting layer.
      ChangeSortingLayer(m_touchObject);
    }

    public Vector3 GetTouchObjectPos() {
      if (m_touchObject == null) {
        // Returns the origin when nothing is being carried.
        return Vector3.zero;
      }
      return m_touchObject.transform.position;
    }

    protected void CreateTouchObject(string prefabName, Vector3 position) {
      CreateTouchObject(prefabName, position, new Vector3(1.0f, 1.0f, 1.0f));
    }

    protected void CreateTouchObject(string prefabName, Vector3 position, Vector3 scale) {
      CreateTouchObject(Assets.AssetBundlesStorehouse.GetInstance.GetPrefab(prefabName), position, scale, false); 
    }    

    protected void ChangeSortingLayer(GameObject obj) {
      string layerName = "TouchObject";
      SpriteRenderer[] spriteRenderers = obj.GetComponentsInChildren<SpriteRenderer>();
      foreach(SpriteRenderer spriteRenderer in spriteRenderers) {
        spriteRenderer.sortingLayerName = layerName;
      }
    }

    /// <summary>
    /// Adds all of src's foods to dst and copies src's recipe. dst's state is raised to src's when
    /// it is lower. For example, dst 1 and src 3 gives 3, while dst 3 and src 1 stays 3 unless src
    /// has failed, in which case it becomes 1.
    /// </summary>
    protected void CopyAddedFood(ref CommodityVO src,ref CommodityVO dst) {
      if(src == null || dst == null) {
        return;
      }
			foreach(FoodstuffMasterVO food in src.GetAddedFoods()) {
        dst.AddFoodMaster(food);
      }

      dst.SetRecipeMaster(src.GetRecipeMaster());
      if(dst.GetState() < src.GetState()) {
        dst.SetState(src.GetState());
      }
      if(src.IsFailure()) {
        dst.SetState(src.GetState());
      }      
    }

    public virtual bool CanDelivery() {
      return false;
    }

    public virtual bool IsFoodContainer() {
      return false;
    }

    public virtual CommodityVO GetFood() {
      return null;
    }

    public virtual FoodstuffMasterVO GetFoodstuff() {
      return null;
    }

    protected GameObject CreateCookingGameObject(string prefabName, bool isFood = false) {
      return CookingUtils.CreateCookingGameObject(prefabName, GetAssetBundleName(isFood));
    }

    protected string GetCurrentShopName() {
      // Requires that SetStorage has been called.
      return s_storege.GetCurrentShopMaster().GetShopType();
    }

    /// <summary>
    /// For example, a shop type of "Bar" gives "bar/foods" or "bar/cookware_textures".
    /// </summary>
    protected string GetAssetBundleName(bool isFood) {
      if (isFood) {
        return (GetCurrentShopName() + "/foods").ToLower();
      } else {
        return (GetCurrentShopName() + "/cookware_textures").ToLower();
      }
    }

    protected string GetCookwarePrefabPath() {
      return "Prefab/Stage/" + GetCurrentShopName() + "/CookwareTextures";
    }

    protected string GetFoodPrefabPath() {
      return "Prefab/Stage/" + GetCurrentShopName() + "/FoodstuffTextures";
    }

    /// <summary>
    /// Parts in order are the VO base type, form, kitchen level and state, each passed through
    /// Utils.ZeroPadding with width 2 and joined by underscores. Without a VO the name is empty.
    /// </summary>
    protected string GetCookwarePrefabName(int form, int state) {
			if (m_kitchenVO == null) {
        return string.Empty;
      }
      return GetCookwarePrefabPath() + "/Cookware_" +
          Utils.ZeroPadding(m_kitchenVO.GetBaseType(), 2) + "_" +
          Utils.ZeroPadding(form, 2) + "_" +
          Utils.ZeroPadding(m_kitchenVO.GetLevel(), 2) + "_" +
          Utils.ZeroPadding(state, 2);
    }

    protected string GetCookwareBgPrefabName(int form, int state) {
			if (m_kitchenVO == null) {
        return string.Empty;
      }
      return GetCookwarePrefabPath() + "/CookwareBg_" +
          Utils.ZeroPadding(m_kitchenVO.GetBaseType(), 2) + "_" +
          Utils.ZeroPadding(form, 2) + "_" +
          Utils.ZeroPadding(m_kitchenVO.GetLevel(), 2) + "_" +
          Utils.ZeroPadding(state, 2);
    }

    protected string GetFoodBgPrefabName(int form, int level, int state) {
			if (m_kitchenVO == null) {
        return string.Empty;
      }
      return GetCookwarePrefabPath() + "/FoodBg_" +
          Utils.ZeroPadding(m_kitchenVO.GetBaseType(), 2) + "_" +
          Utils.ZeroPadding(form, 2) + "_" +
          Utils.ZeroPadding(level, 2) + "_" +
          Utils.ZeroPadding(state, 2);
    }

    /// <summary>
    /// Uses this cookware's own type rather than the VO base type, and it has no form part.
    /// </summary>
    protected string GetSemiAutoCookwarePrefabName(int type) {
			if (m_kitchenVO == null) {
        return string.Empty;
      }
      return GetCookwarePrefabPath() + "/Flyer_" +
          Utils.ZeroPadding(GetCookwareType(), 2) + "_" +
          Utils.ZeroPadding(m_kitchenVO.GetLevel(), 2) + "_" +
          Utils.ZeroPadding(type, 2);
    }

    /// <summary>
    /// The arguments are taken as state and then form, but the name places form before state.
    /// </summary>
    protected string GetHeatingPrefabName(int state, int form) {
			if (m_kitchenVO == null) {
        return string.Empty;
      }
      return GetCookwarePrefabPath() + "/Heating_" +
          Utils.ZeroPadding(GetCookwareType(), 2) + "_" +
          Utils.ZeroPadding(form, 2) + "_" +
          Utils.ZeroPadding(m_kitchenVO.GetLevel(), 2) + "_" +
          Utils.ZeroPadding(state, 2);
    }

    protected string GetFoodCookwarePrefabName(int state, int level) {
			if (m_kitchenVO == null) {
        return string.Empty;
      }
      return GetCookwarePrefabPath() + "/Food_Cookware_" +
          Utils.ZeroPadding(GetCookwareType(), 2) + "_" +
          Utils.ZeroPadding(level, 2) + "_" +
          Utils.ZeroPadding(state, 2);
    }

    /// <summary>
    /// Reads the VO's level directly, so it needs a VO to be set.
    /// </summary>
    protected string GetMixerPrefabName(int state) {
      return GetCookwarePrefabPath() + "/Mixer_" +
          Utils.ZeroPadding(m_kitchenVO.GetLevel(), 2) + "_" +
          Utils.ZeroPadding(state, 2);
    }

    protected string GetDishPrefabName() {
			if (m_kitchenVO == null) {
        return string.Empty;
      }
      return GetCookwarePrefabPath() + "/Dish_" +
          Utils.ZeroPadding(GetCookwareType(), 2) + "_" +
          Utils.ZeroPadding(m_kitchenVO.GetLevel(), 2);
    }

    /// <summary>
    /// Food containers use the food image as the lock; without a VO the name is empty.
    /// </summary>
    protected string GetLockPrefabName() {
      if (IsFoodContainer()) {
        if (m_kitchenVO == null) {
          return string.Empty;
        }
        return GetFoodPrefabPath() + "/Food_" +
            Utils.ZeroPadding(GetKitchenVoType(), 2) + "_" +
            Utils.ZeroPadding(m_kitchenVO.GetLevel(), 2);
      } else {      
        // Depends only on the cookware type, so this name can be built at Start before any VO
        // exists.
        return GetCookwarePrefabPath() + "/Lock_" +
            Utils.ZeroPadding(GetCookwareType(), 2);
      }
    }

    protected string GetGarbageCanPrefabName(int type) {
      return GetCookwarePrefabPath() + "/GarbageCan_" +
          Utils.ZeroPadding(type, 2);
    }

    protected string GetFoodContainerPrefabName(int typeCode) {
			if (m_kitchenVO == null) {
        return string.Empty;
      }
      return GetFoodPrefabPath() + "/Food_" +
          Utils.ZeroPadding(typeCode, 2) + "_" +
          Utils.ZeroPadding(m_kitchenVO.GetLevel(), 2);
    }

    protected string GetMachineTroublePrefabName() {
			if (m_kitchenVO == null) {
        return string.Empty;
      }
      return GetCookwarePrefabPath() + "/Trouble_" +
          Utils.ZeroPadding(m_kitchenVO.GetLevel(), 2) + "_" +
          Utils.ZeroPadding(GetCookwareType(), 2);
    }

		private string GetRepairButtonPrefabName() {
			return "Prefab/Stage/Common/UI_stage/Button_repair";
		}

    protected int PlaySe(SoundManager.Se se, bool loop = false){
      // Returns -1 without playing anything until StartCooking has run. Otherwise it returns
      // SoundManager's index, which is passed to StopSe later.
      if (!IS_START_COOKING) {
      	return -1;
      }
      return SoundManager.getInstance.PlaySe(se, this.gameObject, loop);
    }

    protected override void StopSe(int index) {
      if (IS_START_COOKING) {
      	SoundManager.getInstance.StopSe(index);
      }
    }

    /// <summary>
    /// Does nothing unless m_isShowLockImage is set. The lock comes from the cookware textures
    /// bundle, keeps its local transform under m_lockParent, and is drawn at
    /// m_lockImageSortingOrder.
    /// </summary>
    protected void SetLockImage() {
      if (!m_isShowLockImage) {
        return;
      }
      m_lockImage = CreateCookingGameObject(GetLockPrefabName(), false);
      if (m_lockImage == null) {
        return;
      }
      m_lockImage.transform.SetParent(m_lockParent, false);
      UnityUtils.ChangeOrderInLayer(m_lockImage, m_lockImageSortingOrder);
    }

    private void RemoveLockImage() {
      if (m_lockImage != null) {
        UnityEngine.GameObject.Destroy(m_lockImage);
        m_lockImage = null;
      }
    }

    protected bool ExistCustomerOrder(int foodstuffType) {
      // Reports no order when no customer manager has been set.
      if (s_customerManager == null) {
        return false;
      }
      return s_customerManager.ExistCustomerOrder(foodstuffType);
    }
	}
}
}
}
