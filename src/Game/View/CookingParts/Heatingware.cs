/*
 * A food space that heats a dropped item over time and shows one of five images for its state.
 * FREE means empty, ROLLOVER means an acceptable item is hovering, HEATING means the timer is
 * running, FINISH means the food is done and can be dragged, and FAILURE means it has burnt.
 * Update adds scaled real time while the state is HEATING, FINISH or FAILURE. It moves HEATING to
 * FINISH after the cook time, and moves FINISH to FAILURE after the total burn time unless the
 * burn time is -1. Holding the food pauses the timer. A successful drop resets everything to FREE
 * with a new FoodVO, and a failed drop lets heating continue.
 */
using Core;
using Game.Common;
using Game.Lib;
using Game.VO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Game.View.CookingParts
{
    /// <summary>
    /// 加熱器
    /// </summary>
    public class Heatingware : FoodSpace
    {
        protected enum State
        {
            FREE,
            ROLLOVER,
            HEATING,
            FINISH,
            FAILURE
        }

        /// <summary>
        /// When left unset, AddFoodPrefab fills this from a child named "SetPosition".
        /// </summary>
        [SerializeField] private Transform m_foodParent = null;  // 調理された料理を設置する位置
        /// <summary>
        /// Passed with each image index to GetHeatingPrefabName, so it picks which set of state
        /// images is loaded.
        /// </summary>
        [SerializeField] protected int m_form = 0;
        /// <summary>
        /// Added to the sorting orders of all five state images in UpdateKitchenVO.
        /// </summary>
        [SerializeField] protected int m_sortingOrder = 0;
        /// <summary>
        /// When true, the rollover image is enlarged 1.3 times in x and y.
        /// </summary>
        [SerializeField] private bool m_isHeatingScale = true;
        private State m_state = State.FREE;
        /// <summary>
        /// Holds the result of HoldFood, so the timer stops while the food is held. OnReturnedFood
        /// and Reset clear it.
        /// </summary>
        private bool m_stopHeat = false;
        private GameObject m_free = null;
        private GameObject m_rollover = null;
        private GameObject m_heating = null;
        private GameObject m_finish = null;
        private GameObject m_failure = null;
        /// <summary>
        /// Scaled seconds since StartHeating; it is compared with the kitchen's cook time and total
        /// burn time.
        /// </summary>
        private float m_totalHeatingTime = 0.0f;
        /// <summary>
        /// The current tint of the finished pulse and, in m_isAddColor, whether green and blue are
        /// currently rising or falling.
        /// </summary>
        private Color m_finishedColor = Color.white;
        private Coroutine m_currentFinishedAnimation = null;
        private bool m_isAddColor = false;
        /// <summary>
        /// Real time of the last counted frame. Because realtimeSinceStartup ignores
        /// Time.timeScale, the heating speed comes only from GetCookingTimeScale.
        /// </summary>
        private float m_preRealTime = 0;
        /// <summary>
        /// Handle of the looping processing sound from PlaySe, kept so that Baked can stop it.
        /// </summary>
        private int m_currentSeIndex = -1;

        public Heatingware() : base()
        {
        }

        protected override void Start()
        {
            base.Start();
            // Makes sure a FoodVO exists before anything is dropped, since CopyAddedFood and
            // TouchEnded use m_food.
            if (m_food == null)
            {
                m_food = new FoodVO();
            }
        }

        protected override void Update()
        {
            base.Update();
            // Before cooking starts, frames neither advance the timer nor update m_preRealTime;
            // StartHeating sets m_preRealTime fresh when heating begins.
            if(!IS_START_COOKING) { return; }
            float currentTime = Time.realtimeSinceStartup;
            float diffTime = currentTime - m_preRealTime;
            m_preRealTime = currentTime;
            if (m_state != State.FREE &&
                m_state != State.ROLLOVER &&
                !m_stopHeat)
            {
                // Example: a 0.016 s real frame with a cooking time scale of 2 adds 0.032 s.
                m_totalHeatingTime += diffTime * GameUtils.GetCookingTimeScale();
            }

            // 焼き時間を超えたら完成
            if (m_state == State.HEATING && m_totalHeatingTime > m_kitchenVO.GetCookTime())
            {
                // Only the frame that first goes past the cook time moves the state to FINISH.
                Baked();
            }
            else if (m_state == State.FINISH && m_kitchenVO.GetBurnedTime() != -1f &&
                m_totalHeatingTime > m_kitchenVO.GetTotalBurendTime())
            {
                // Once past the total burn time the food becomes FAILURE; a burn time of -1 means
                // finished food never burns.
                BakedExcess();
            }
        }

        protected override void UpdateKitchenVO()
        {
            // Below the required kitchen level no state images are built, and AddImage also does
            // nothing.
            if (!IsEnoughKitchenLevel()) { return; }

            m_free = CreateCookingGameObject(GetHeatingPrefabName(0, m_form), false);
            InitGameObject(m_free);
            UnityUtils.AddSortingOrders(m_free, m_sortingOrder, false);

            m_rollover = CreateCookingGameObject(GetHeatingPrefabName(1, m_form), false);
            InitGameObject(m_rollover);
            // The rollover image is scaled 1.3 times in x and y, and its z scale is set to 1.
            if (m_rollover != null && m_isHeatingScale) 
            { m_rollover.transform.localScale = new Vector3(m_rollover.transform.localScale.x*1.3f,m_rollover.transform.localScale.y*1.3f,1f); }
            UnityUtils.AddSortingOrders(m_rollover, m_sortingOrder, false);

            m_heating = CreateCookingGameObject(GetHeatingPrefabName(2, m_form), false);
            InitGameObject(m_heating);
            UnityUtils.AddSortingOrders(m_heating, m_sortingOrder, false);

            m_finish = CreateCookingGameObject(GetHeatingPrefabName(3, m_form), false);
            InitGameObject(m_finish);
            UnityUtils.AddSortingOrders(m_finish, m_sortingOrder, false);

            m_failure = CreateCookingGameObject(GetHeatingPrefabName(4, m_form), false);
            InitGameObject(m_failure);
            UnityUtils.AddSortingOrders(m_failure, m_sortingOrder, false);

            AddImage();
        }

        /// <summary>
        /// Each Set*Prefab method destroys the old state image and puts the given one in its place.
        /// AddImage is not called here, so the new image's visibility is set the next time AddImage
        /// runs.
        /// </summary>
        protected void SetFreePrefab(GameObject prefab)
        {
            if (m_free != null)
            {
                Destroy(m_free);
                m_free = null;
            }
            m_free = prefab;
            InitGameObject(m_free);
        }

        protected void SetRolloverPrefab(GameObject prefab)
        {
            if (m_rollover != null)
            {
                Destroy(m_rollover);
                m_rollover = null;
            }
            m_rollover = prefab;
            InitGameObject(m_rollover);
        }

        protected void SetHeatingPrefab(GameObject prefab)
        {
            if (m_heating != null)
            {
                Destroy(m_heating);
                m_heating = null;
            }
            m_heating = prefab;
            InitGameObject(m_heating);
        }

        protected void SetFinishPrefab(GameObject prefab)
        {
            if (m_finish != null)
            {
                Destroy(m_finish);
                m_finish = null;
            }
            m_finish = prefab;
            InitGameObject(m_finish);
        }

        protected void SetFailurePrefab(GameObject prefab)
        {
            if (m_failure != null)
            {
                Destroy(m_failure);
                m_failure = null;
            }
            m_failure = prefab;
            InitGameObject(m_failure);
        }

        /// <summary>
        /// 作成したプレファブの初期化
        /// </summary>
        /// <param name="go"></param>
        private void InitGameObject(GameObject go)
        {
            if (go != null)
            {
                go.transform.position = Vector3.zero;
                // With worldPositionStays false, the object keeps its local values under this
                // transform rather than its world position.
                go.transform.SetParent(transform, false);
                SetSortingOrder(go);
            }
        }

        /// <summary>
        /// ソートオーダーを設定
        /// </summary>
        /// <param name="target"></param>
        private void SetSortingOrder(GameObject target)
        {
            if (target == null) { return; }
            SpriteRenderer parent = GetComponent<SpriteRenderer>();
            if (parent == null) { return; }
            SpriteRenderer[] renderers = target.GetComponentsInChildren<SpriteRenderer>();
            int i = 0;
            foreach (SpriteRenderer renderer in renderers)
            {
                // Each renderer gets the parent's order plus its index. Example: with a parent
                // order of 10 and three renderers, the orders become 10, 11 and 12.
                renderer.sortingOrder = parent.sortingOrder + i;
                ++i;
            }
        }

        /// <summary>
        /// 現在の状態に応じたイメージ化させる
        /// </summary>
        protected void AddImage()
        {
            // Exactly the image for the current state is active, and the other existing images are
            // hidden.
            if (IsEnoughKitchenLevel())
            {
			if (m_free != null) { m_free.SetActive(m_state == State.FREE); }
			if (m_rollover != null) { m_rollover.SetActive(m_state == State.ROLLOVER); }
			if (m_heating != null) { m_heating.SetActive(m_state == State.HEATING); }
			if (m_finish != null) { m_finish.SetActive(m_state == State.FINISH); }
			if (m_failure != null) { m_failure.SetActive(m_state == State.FAILURE); }
            }
        }

        public override void Rollover(GameObject currentTarget)
        {
            // No rollover happens when the state is already ROLLOVER, when food is already added,
            // or when the hovering object is this cookware.
            if (m_state == State.ROLLOVER || m_isAdded || currentTarget == gameObject) { return; }
            BaseCookware cookware = GetComponent<BaseCookware>(currentTarget, false);
            if (cookware != null)
            {
                // A hovering cookware triggers the rollover only if its food or its foodstuff can
                // be added here; an object with no cookware skips this check.
                if (!CanAdd(cookware.GetFood()) && !CanAdd(cookware.GetFoodstuff())) { return; }
            }
            m_state = State.ROLLOVER;
            AddImage();
        }

        public override void Rollout()
        {
            // Only a ROLLOVER state with nothing added goes back to FREE.
            if (m_state == State.FREE ||
                m_state != State.ROLLOVER ||
                m_isAdded)
            { return; }

            m_state = State.FREE;
            AddImage();
        }

        public override void TouchBegan(Vector2 touchPos)
        {
            // An empty or still heating cookware cannot be grabbed.
            if (m_state == State.FREE)
            {
                return;
            }

            if (m_state == State.HEATING)
            {
                return;
            }

            // A separate drag image is requested; a successful hold pauses the heating timer.
            m_stopHeat = HoldFood(touchPos, true);
        }

        public override void TouchMoved(Vector2 touchPos)
        {
            MoveFood(touchPos);
        }

        public override bool TouchEnded(Vector2 touchPos, List<GameObject> drops)
        {
            if (m_state == State.FREE)
            {
                return false;
            }

            if (m_isAdded && m_state == State.HEATING) { return false; }

            // Stops when no touch object is being dragged.
            if (!IsGrabbing()) { return false; }

            // Food that is not burnt is marked PICK_OUT before it is handed over; burnt food keeps
            // its FAILURE state.
            if (!m_food.IsFailure())
            {
                m_food.SetState(CommodityVO.EState.PICK_OUT);
            }
            bool droped = DropFood(touchPos, drops);
            // The image is refreshed because the drop may have reset the state to FREE.
            AddImage();
            return droped;
        }

        protected override void OnDropedFood()
        {
            base.OnDropedFood();
            // Reset runs after the base cleanup, so the cookware starts again with a new empty
            // FoodVO.
            Reset();
        }

        protected override void OnReturnedFood()
        {
            base.OnReturnedFood();

            // Returned food that can still be delivered goes back to PROCESS_FINISH, replacing the
            // PICK_OUT set in TouchEnded, and the timer resumes.
            if (m_food != null && m_food.CanDelivery())
            {
                m_food.SetState(CommodityVO.EState.PROCESS_FINISH);
            }
            m_stopHeat = false;
        }

        private void Reset()
        {
            m_food = new FoodVO();
            m_isAdded = false;
            m_totalHeatingTime = 0.0f;
            m_state = State.FREE;
            m_stopHeat = false;
        }

        public override bool AddFood(Game.VO.CommodityVO food)
        {
            // No checks are made here; DropFood calls CanAdd before calling AddFood.
            CopyAddedFood(ref food, ref m_food);
            m_isAdded = true;
            StartHeating();
            AddImage();
            return true;
        }

        /// <summary>
        /// 料理のプレファブをインスタンス化
        /// </summary>
        private void AddFoodPrefab()
        {
            // The lookup result is stored in the field, so the child is searched for only while
            // the field is null.
            if (m_foodParent == null) { m_foodParent = transform.FindChild("SetPosition"); }
            AddFoodPrefab(m_foodParent);
        }

        /// <summary>
        /// 完成時のアニメーションを開始
        /// </summary>
        private void StartFinishedAnimation()
        {
            // A pulse that is already running is not restarted; a new pulse begins at white and
            // first darkens.
            if (m_currentFinishedAnimation != null) { return; }
            m_finishedColor = Color.white;
            m_isAddColor = false;
            m_currentFinishedAnimation = StartCoroutine(FinishedAnimation());
        }

        /// <summary>
        /// 完成時のアニメーションを終了
        /// </summary>
        private void EndFinishedAnimation()
        {
            if (m_currentFinishedAnimation == null) { return; }

            StopCoroutine(m_currentFinishedAnimation);
            m_currentFinishedAnimation = null;

        }

        /// <summary>
        /// 完成時のアニメーション
        /// </summary>
        /// <returns></returns>
        private IEnumerator FinishedAnimation()
        {
            // Runs once per frame until EndFinishedAnimation stops it, and waits without change
            // while there is no food image.
            while (true)
            {
                if (m_target == null)
                {
                    yield return null;
                    continue;
                }

                float burendTime = m_kitchenVO.GetBurnedTime();
                // timeRate is the share of the burn window left. Example: cook 10, burn 5, total
                // 12 gives (5-2)/5=0.6, sin 54° ≈ 0.81, and a step of about 1.88×deltaTime. As
                // burning gets closer, the step grows toward 4.8×deltaTime, so the pulse speeds
                // up.
                float timeRate = (burendTime - (m_totalHeatingTime - m_kitchenVO.GetCookTime())) / burendTime;
                if (timeRate < 0) { timeRate = 0; }
                float radian = (timeRate * 90.0f) * Mathf.PI / 180.0f;
                float value = Mathf.Sin(radian);
                float addColor = ((1.2f + 3.6f * (1.0f - value)) * Time.deltaTime);

                // Green and blue change together while red stays the same, so the tint swings
                // between white and red; alpha is kept at 1.
                m_finishedColor = m_finishedColor + new Color(0, addColor, addColor) * (m_isAddColor ? 1.0f : -1.0f);
                m_finishedColor.a = 1;
                SpriteRenderer[] renderers = m_target.GetComponentsInChildren<SpriteRenderer>();
                foreach (SpriteRenderer renderer in renderers)
                {
                    renderer.color = m_finishedColor;
                }
                // The direction turns at a blue value of 0.4 or below on the way down and 1.0 or
                // above on the way up.
                if (m_finishedColor.b <= 0.4f && !m_isAddColor)
                {
                    m_isAddColor = true;
                }
                else if (m_finishedColor.b >= 1.0f && m_isAddColor)
                {
                    m_isAddColor = false;
                }
                yield return null;
            }
        }

        /// <summary>
        /// 調理開始
        /// </summary>
        private void StartHeating()
        {
            // The timer and m_preRealTime are reset so the first frame counts from now; any pulse
            // left running is stopped and the processing sound loops.
            m_state = State.HEATING;
            m_totalHeatingTime = 0.0f;
            m_preRealTime = Time.realtimeSinceStartup;
            m_food.SetState(CommodityVO.EState.PROCESS_START);
            AddFoodPrefab();
            EndFinishedAnimation();
            m_currentSeIndex = PlaySe(m_onProcessing, true);
        }

        /// <summary>
        /// 調理終了
        /// </summary>
        private void Baked()
        {
            m_state = State.FINISH;
            m_food.SetState(CommodityVO.EState.PROCESS_FINISH);
            // The food image is rebuilt after the state change to PROCESS_FINISH.
            AddFoodPrefab();
            AddImage();

            // 焼き時間がある場合は時間経過でアニメーション
            if (m_kitchenVO.GetBurnedTime() != -1f) { StartFinishedAnimation(); }

            // Finish handling runs before the processing loop sound is swapped for the finish
            // sound.
            CookingProcessFinished();

            StopSe(m_currentSeIndex);
            PlaySe(m_onProcessFinish);
        }

        /// <summary>
        /// 焦げた料理を作った場合
        /// </summary>
        private void BakedExcess()
        {
            m_state = State.FAILURE;
            AddFoodPrefab();
            m_food.SetState(CommodityVO.EState.FAILURE);
            AddFoodPrefab();
            AddImage();
            // The pulse stops and CookingProcessFaild reports the burnt dish.
            EndFinishedAnimation();
            CookingProcessFaild();
        }

        private string GetPrefabName()
        {
            if (m_food == null) { return string.Empty; }
            return m_food.GetPrefabName(false);
        }

        public override bool CanAdd(Game.VO.CommodityVO food)
        {
            // Only one item can be heated at a time, and heating requires the kitchen level and
            // food that CanHeat allows.
            if (food == null || m_isAdded) { return false; }
            if (!IsEnoughKitchenLevel()) { return false; }
            return food.CanHeat();
        }

        public override bool CanAdd(Game.VO.FoodstuffMasterVO foodstuff)
        {
            if (foodstuff == null) { return false; }
            // A raw foodstuff is wrapped in a temporary FoodVO with the recipe for its base type
            // and no extra foodstuffs, then checked with the commodity rules.
            FoodVO food = new FoodVO();
            food.AddFoodMaster(foodstuff);
            RecipeMasterVO recipe = s_storege.GetRecipe(foodstuff.GetBaseType(), new List<int>());
            if (recipe == null) { return false; }
            food.SetRecipeMaster(recipe);
            return CanAdd(food);
        }

        public override bool AddFoodstuff(Game.VO.FoodstuffMasterVO master)
        {
            // Uses the same wrapping as CanAdd, but then calls AddFood directly without running
            // CanAdd.
            FoodVO food = new FoodVO();
            food.AddFoodMaster(master);
            RecipeMasterVO recipe = s_storege.GetRecipe(master.GetBaseType(), new List<int>());
            if (recipe == null) { return false; }
            food.SetRecipeMaster(recipe);
            return AddFood(food);
        }
    }
}
