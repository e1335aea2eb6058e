/*
 * Cooking station that makes food on its own from the current foodstuff for m_baseType. With no
 * food, Update creates a commodity and enters PROCESSING, then adds scaled real time each frame
 * until the kitchen's cook time is reached. At that point it marks the food finished, enters WAIT
 * and enables its collider so the player can drag the food out. Dropping the food clears m_food,
 * which starts the next batch, while trouble halts the cycle and shows the repair button. Pot,
 * background and food background images are prefabs whose names depend on m_form and the state,
 * and they are refreshed at state changes.
 */
using UnityEngine;
using System.Collections.Generic;
using Core;
using Game.Lib;
using Game.Assets;
using Game.Common;
using Game.VO;
using Button = UnityEngine.UI.Button;


namespace Game.View.CookingParts
{
    public class AutoCookware : FoodSpace, BaseSampleFood
    {
        /// <summary>
        /// The numeric value of each state selects the image variant: WAIT 0, PROCESSING 1, TROUBLE
        /// 2.
        /// </summary>
        private enum STATE
        {
            WAIT,
            PROCESSING,
            TROUBLE,
        }

        // フード
        [SerializeField]
        private Transform m_foodParent = null;
        // 鍋背景
        [SerializeField]
        private GameObject m_bgParent = null;
        // 鍋背景(食材)
        [SerializeField]
        private GameObject m_foodBgParent = null;
        // 鍋
        [SerializeField]
        private GameObject m_potParent = null;

        // 営業データ参照Index
        [SerializeField]
        private int m_baseType = 0;
        // 鍋背景の表示順
        [SerializeField]
        private int m_bgSortingOrder = 0;
        // 鍋背景(食材)の表示順
        [SerializeField]
        private int m_foodBgSortingOrder = 0;
        // 鍋の表示順
        [SerializeField]
        private int m_potSortingOrder = 0;
        // 鍋の形
        [SerializeField]
        private int m_form = 0;

        private GameObject m_pot = null;
        private GameObject m_bg = null;
        private GameObject m_foodBg = null;

        /// <summary>
        /// Cooking time accumulated since the current batch started, in scaled seconds.
        /// </summary>
        private float m_totalTime = 0;
        /// <summary>
        /// Real time at the previous frame, used to measure each frame's elapsed time.
        /// </summary>
        private float m_preRealTime = 0f;

        private STATE m_state = STATE.WAIT;
        private Collider2D m_collider = null;
        /// <summary>
        /// Handle of the looping processing sound, kept so it can be stopped when the batch
        /// finishes.
        /// </summary>
        private int m_currentSeIndex = -1;

        //-------------------------------------------------------------------------
        protected override void Start ()
        {
            base.Start ();
        }

        //-------------------------------------------------------------------------
        protected override void Update ()
        {
            base.Update();

            // Before cooking starts, or below the required kitchen level, the station does nothing
            // and cannot be touched.
            if (!IS_START_COOKING || !IsEnoughKitchenLevel()) {
                SetEnable(GetCollider(), false);
                return;
            }

            if (IsTrouble()) {
                // The timestamp is refreshed on every trouble frame, so time spent in trouble is
                // not added to the batch once it resumes.
                m_preRealTime = UnityEngine.Time.realtimeSinceStartup;
                ShowRepairButton();
                // Images are rebuilt only on the first trouble frame; later frames only keep the
                // repair button shown.
                if (m_state == STATE.TROUBLE) {
                    return;
                }
                m_state = STATE.TROUBLE;
                SetFoodBgImage();
                SetBgImage();
                return;
            }

            // The state check stops a batch in progress from being replaced. Once the finished
            // food is dropped, m_food is null and the state is WAIT, so Reset starts the next
            // batch.
            if (m_food == null && m_state != STATE.PROCESSING) {
                SetEnable(GetCollider(), false);
                Reset();
            }

            var currentRealTime = UnityEngine.Time.realtimeSinceStartup;
            var spendRealTime = currentRealTime - m_preRealTime;
            m_preRealTime = currentRealTime;

            // Example: 0.5 real seconds at a time scale of 2 adds 1.0, so a cook time of 10
            // finishes after 5 real seconds.
            m_totalTime += (spendRealTime * GameUtils.GetCookingTimeScale());

            // The WAIT check and IsAfterCooking keep this completion step from running more than
            // once per batch.
            if (m_food != null && m_totalTime >= m_kitchenVO.GetCookTime() && m_state != STATE.WAIT && !m_food.IsAfterCooking()) {
                m_state = STATE.WAIT;
                SetEnable(GetCollider(), true);
                
                m_food.SetState(CommodityVO.EState.PROCESS_FINISH);
                m_kitchenVO.AddCookCount();

                ShowPrefab();
                SetPotImage();
                SetBgImage();

                StopSe(m_currentSeIndex);
                PlaySe(m_onProcessFinish, false);
				CookingProcessFinished();
            }
        }

        //-------------------------------------------------------------------------
        private CommodityVO CreateCommodity()
        {
            FoodstuffMasterVO foodstuff = s_storege.GetCurrentFoodstuff(m_baseType);
            CommodityVO vo = null;

            if (foodstuff == null){
                return null;
            }

            if ( foodstuff.IsDrink()) {
                vo = new DrinkVO();
            } else {
                vo = new FoodVO();
            }
            vo.AddFoodMaster(foodstuff);
            // The recipe is looked up for this base type with an empty foodstuff list.
            vo.SetRecipeMaster(s_storege.GetRecipe(m_baseType, new List<int>()));
            vo.SetState(CommodityVO.EState.PROCESS_START);
            return vo;
        }

        protected override void OnPushRepairButton() {
            base.OnPushRepairButton();
        }

        //-------------------------------------------------------------------------
        protected override void UpdateKitchenVO ()
        {
            if (!IsEnoughKitchenLevel()) {
                return;
            }

            SetImages();
        }

        //-------------------------------------------------------------------------
        private void SetPotImage()
        {
            if (m_pot != null) {
                Destroy(m_pot);
            }
            // The previous pot object is destroyed first, so each slot holds a single image.
            m_pot = SetImage(m_potParent, GetCookwarePrefabName(this.m_form, (int)m_state), m_potSortingOrder);
        }

        //-------------------------------------------------------------------------
        private void SetImages()
        {
            SetPotImage();
            SetFoodBgImage();
            SetBgImage();
        }

        //-------------------------------------------------------------------------
        private void SetBgImage()
        {
            if (m_bg != null) {
                Destroy(m_bg);
            }
            m_bg = SetImage(m_bgParent, GetCookwareBgPrefabName(m_form, (int)m_state), m_bgSortingOrder);
        }

        //-------------------------------------------------------------------------
        private void SetFoodBgImage()
        {
            if (m_foodBg != null) {
                Destroy(m_foodBg);
            }

            var foodstuff = s_storege.GetCurrentFoodstuff(m_baseType);
            // With no current foodstuff for m_baseType, the level 0 image is used.
            var level = foodstuff == null ? 0 : foodstuff.GetLevel();

            m_foodBg = SetImage(m_foodBgParent, GetFoodBgPrefabName(m_form, (int)m_state, level), m_foodBgSortingOrder);
        }

        //-------------------------------------------------------------------------
        private GameObject SetImage(GameObject parent, string prefabName)
        {
            if (parent == null){
                return null;
            }

            // The prefab comes from this cookware's asset bundle and is moved to the Kitchen
            // sorting layer.
            GameObject prefab = AssetBundlesStorehouse.GetInstance.GetGameObject(prefabName, GetAssetBundleName(false));
            if ( prefab == null){
                return null;
            }
            SetParent(prefab, parent, false);

            UnityUtils.ChangeSortingLayers(prefab, "Kitchen");

            return prefab;
        }

        //-------------------------------------------------------------------------
        private GameObject SetImage(GameObject parent, string prefabName, int sortingOrder)
        {
            GameObject target = SetImage(parent, prefabName);

            SpriteRenderer[] renderers = MyMonoBehaviour.GetComponentsInChildren<SpriteRenderer>(target, false);
            if ( renderers == null){
                return target;
            }
            UnityUtils.SetSortingOrderAndSortingLayerNameSpriteRenderers(
                target,
                "Kitchen",
                sortingOrder
            );
            return target;
        }

        //-------------------------------------------------------------------------
        public int GetBaseType()
        {
            return m_baseType;
        }

        //-------------------------------------------------------------------------
        public bool CreateSampleFood(RecipeMasterVO recipe, KitchenVO kitchen)
        {
            if (!IsEnoughKitchenLevel()) {
                return false;
            }
            // The sample commodity is created already finished and shown at once, without the
            // cooking timer. Returns false when the kitchen level is too low or there is no
            // current foodstuff.
            m_food = CreateCommodity();
            if (m_food == null) {
                return false;
            }
            m_food.SetState(CommodityVO.EState.PROCESS_FINISH);
            ShowPrefab();
            return true;
        }

        //-------------------------------------------------------------------------
        public override void TouchBegan(Vector2 touchPos)
        {
            if (m_food == null) {
                return;
            }

            // Food can be picked up only after cooking has finished.
            if (m_food.IsAfterCooking() == false) {
                return;
            }

            HoldFood(touchPos, false);
        }

        //-------------------------------------------------------------------------
        public override void TouchMoved(Vector2 touchPos)
        {
            MoveFood(touchPos);
        }

        //-------------------------------------------------------------------------
        public override bool TouchEnded(Vector2 touchPos, List<GameObject> drops)
        {
            if (m_food == null) {
                return false;
            }

            if (m_food.IsAfterCooking() == false) {
                return false;
            }
            // Marked as picked out before the drop; OnReturnedFood restores PROCESS_FINISH if the
            // food comes back still deliverable.
            m_food.SetState(CommodityVO.EState.PICK_OUT);

            return DropFood(touchPos, drops);
        }

        /// <summary>
        /// 要素が使われた後
        /// </summary>
        protected override void OnDropedFood()
        {
            base.OnDropedFood();

            // Clearing the food lets Update start a new batch on the next frame.
            m_food = null;
        }

        //-------------------------------------------------------------------------
        protected override void OnReturnedFood()
        {
            base.OnReturnedFood();
            
            if( m_food != null && m_food.CanDelivery()){
                m_food.SetState(CommodityVO.EState.PROCESS_FINISH);
            }
        }

        //-------------------------------------------------------------------------
        private void Reset()
        {
            m_food = CreateCommodity();
            // With no current foodstuff the state is unchanged, so Update tries again on the next
            // frame.
            if (m_food == null) {
                return;
            }
            m_state = STATE.PROCESSING;
            m_totalTime = 0f;
            m_preRealTime = UnityEngine.Time.realtimeSinceStartup;
            // The looping sound's handle is stored so the completion step in Update can stop it.
            m_currentSeIndex = PlaySe(m_onProcessing, true);
            ShowPrefab();
            SetPotImage();
        }

        //-------------------------------------------------------------------------
        private void ShowPrefab()
        {
            if (m_foodParent == null){
                return;
            }

            RemoveFoodPrefab();
            AddFoodPrefab(m_foodParent);
        }

        //-------------------------------------------------------------------------
        private Collider2D GetCollider()
        {
            // The collider is looked up once and then cached.
            if (m_collider == null) {
                m_collider = GetComponent<Collider2D>();
            }
            return m_collider;
        }
    }
}
