/*
 * Acts as a source of one kind of foodstuff that the player drags out onto cookware. The kind
 * comes from m_foodType. Its container sprite is rebuilt whenever kitchen data updates, and its
 * commodity is built once from the current foodstuff and its recipe, then reused. A touch creates
 * a drag object that follows the finger. On release, the first drop target that accepts the food
 * receives it; otherwise the drag object animates back. An optional scale effect runs while the
 * drag lasts.
 */
namespace Game.View.CookingParts
{
    using UnityEngine;
    using System.Collections.Generic;

    using Core;

    using Game.Assets;
    using Game.Common;
    using Game.View.Common;
    using Game.VO;

    /// <summary>
    /// 食材
    /// </summary>
    public class FoodContainer : BaseCookware
    {
        enum TouchEffectType
        {
            None,
            ScaleFadeOut,
        }

        /// <summary>
        /// Foodstuff kind. It also picks the container prefab and is returned as the kitchen type.
        /// </summary>
        [SerializeField]
        private int m_foodType = 0;

        [SerializeField]
        private CommodityVO.EState m_foodState = CommodityVO.EState.NORMAL;

        [SerializeField]
        private TouchEffectType m_effectType = TouchEffectType.None;

        private GameObject m_touchEffectObject = null;
        /// <summary>
        /// The finger's and drag object's positions at touch start, so TouchMoved can move the
        /// object by the finger's offset.
        /// </summary>
        private Vector2 m_touchStratPos = Vector2.zero;
        private Vector2 m_touchTargetDefaultPos = Vector2.zero;
        private GameObject m_foodContainer;

        private FoodstuffMasterVO m_foodstuffMaster;
        private CommodityVO m_commodity = null;

        protected override void Start()
        {
            base.Start();
        }

        protected override void Update()
        {
            base.Update();
        }

        protected override void UpdateKitchenVO()
        {
            SetImage();
        }

        /// <summary>
        /// Replaces any earlier container object and resets its local position and scale under this
        /// object. It then copies this object's sorting order and layer so both draw together; with
        /// no SpriteRenderer, the sorting stays as the prefab made it.
        /// </summary>
        private void SetImage()
        {
            if (null != m_foodContainer)
            {
                Destroy(m_foodContainer);
            }

            m_foodContainer = CreateFoodContainer();
            if (null == m_foodContainer)
            {
                return;
            }

            m_foodContainer.transform.localPosition = Vector3.zero;
            m_foodContainer.transform.localScale = Vector3.one;

            var renderer = GetComponent<SpriteRenderer>();
            if (null == renderer)
            {
                return;
            }

            m_foodContainer.ChangeOrderInLayers(renderer.sortingOrder);
            m_foodContainer.ChangeSortingLayers(renderer.sortingLayerName);
        }

        protected virtual GameObject CreateFoodContainer()
        {
            return AssetBundlesStorehouse.GetInstance.GetGameObject(GetFoodContainerPrefabName(m_foodType), parent: transform);
        }

        /// <summary>
        /// Nothing happens when the kitchen level is too low or no food is available. The drag
        /// object starts at the touch plus the food's drag offset, and its start position is kept
        /// for TouchMoved and the return animation.
        /// </summary>
        public override void TouchBegan(Vector2 touchPos)
        {
            if (false == IsEnoughKitchenLevel())
            {
                return;
            }

            var food = GetFood();
            if (null == food)
            {
                return;
            }

            CreateTouchObject(GetDragPrefabPath(), touchPos + food.GetDragOffset(), food.GetDragScale());
            if (null == m_touchObject)
            {
                return;
            }

            m_touchStratPos = touchPos;
            m_touchTargetDefaultPos = m_touchObject.transform.position;

            StartTouchEffect();

            PlaySe(m_onPickup);
        }

        protected FoodstuffMasterVO GetFoodstuffMaster()
        {
            // Loaded on first use and kept. OnEndedAnimation reads the field directly and does
            // nothing while it is still null.
            if (null == m_foodstuffMaster)
            {
                m_foodstuffMaster = s_storege.GetCurrentFoodstuff(m_foodType);
            }
            return m_foodstuffMaster;
        }

        protected virtual string GetDragPrefabPath()
        {
            var foodstuffMaster = GetFoodstuffMaster();

            if (null == foodstuffMaster)
            {
                return string.Empty;
            }

            return foodstuffMaster.GetDragPrefabName();
        }

        private void StartTouchEffect()
        {
            switch (m_effectType)
            {
                case TouchEffectType.ScaleFadeOut:
                    ScaleAndFadeOut();
                    break;
            }
        }

        private void FinishTouchEffect()
        {
            switch (m_effectType)
            {
                case TouchEffectType.ScaleFadeOut:
                    DisposeScaleObject();
                    break;
            }
        }

        /// <summary>
        /// Removes any effect left from an earlier touch, then clones the container at this
        /// object's centre and grows it to double size over 0.3 seconds.
        /// </summary>
        private void ScaleAndFadeOut()
        {
            if (null != m_touchEffectObject)
            {
                Destroy(m_touchEffectObject);
                m_touchEffectObject = null;
            }

            if (null == m_foodContainer)
            {
                return;
            }

            m_touchEffectObject = (GameObject)Instantiate(m_foodContainer, Vector3.zero, Quaternion.identity);
            if (null == m_touchEffectObject)
            {
                return;
            }

            m_touchEffectObject.transform.SetParent(transform);
            m_touchEffectObject.transform.localPosition = Vector3.zero;

            iTween.ScaleTo(m_touchEffectObject, new Vector3(2.0f, 2.0f, 1.0f), 0.3f);
        }

        private void ScaleBigToSmall()
        {
            var container = gameObject.GetComponent<SpriteRenderer>();

            var effect = (GameObject)Instantiate(new GameObject(), Vector3.zero, Quaternion.identity);
            if (null == effect)
            {
                return;
            }

            effect.transform.SetParent(transform);
            effect.transform.localPosition = Vector3.zero;

            var spr = effect.AddComponent<SpriteRenderer>();
            container.CloneSpriteRenderer(spr);
            spr.sortingLayerName = "Effect";

            var com = effect.AddComponent<Effect>();
            com.SetEffectTime(0.5f);

            iTween.ScaleTo(effect, new Vector3(2.0f, 2.0f, 1.0f), 0.2f);
            iTween.FadeTo(effect, 0.0f, 0.5f);
            iTween.ScaleTo(effect, iTween.Hash("x", 1.0f, "y", 1.0f, "delay", 0.2f));
        }

        public override void TouchMoved(Vector2 touchPos)
        {
            if (null != m_touchObject)
            {
                // Example: the finger starts at (100, 200) and is now at (130, 180), so dis is
                // (-30, 20) and the object sits at its start plus (30, -20).
                var dis = m_touchStratPos - touchPos;
                var pos = new Vector3(m_touchTargetDefaultPos.x - dis.x, m_touchTargetDefaultPos.y - dis.y, 0.0f);
                m_touchObject.transform.position = pos;
            }
        }

        /// <summary>
        /// Drops are scanned in order. Nulls are skipped, and reaching this container itself stops
        /// the scan. The first AddFoodCookware whose CanAdd passes decides the outcome through
        /// AddFood. On success, the drag object is disposed and the receiving cookware is told.
        /// Otherwise the drag object animates back. The touch effect is finished either way.
        /// </summary>
        public override bool TouchEnded(Vector2 touchPos, List<GameObject> drops)
        {
            if (null == m_touchObject)
            {
                return false;
            }

            // ドロップOKなら
            bool isDropOk = false;
            AddFoodCookware addFoodCookware = null;
            foreach (GameObject obj in drops)
            {
                if (null == obj)
                {
                    continue;
                }
                if (transform == obj.transform)
                {
                    break;
                }
                // ドロップ出来る場所かどうか
                addFoodCookware = obj.GetComponent<AddFoodCookware>();
                if (null == addFoodCookware
                    || false == addFoodCookware.CanAdd(GetFood()))
                {
                    continue;
                }

                isDropOk = addFoodCookware.AddFood(GetFood());
                break;
            }

            if (isDropOk)
            {
                DisposeTouchObject();
                PlaySe(m_onDrop);
                PassedCommodity();
                AcceptedCommodity(addFoodCookware);
            }
            else
            {
                OnEndedAnimation(touchPos);
            }

            FinishTouchEffect();

            return isDropOk;
        }

        public override void Rollover(GameObject currentTarget)
        {

        }

        public override void Rollout()
        {
            // Leaving the hover also ends the scale effect, and the same call in TouchEnded then
            // finds no effect object and does nothing.
            FinishTouchEffect();
        }

        /// <summary>
        /// Shrinks the effect back to normal size while fading it over 0.3 seconds, and destroys it
        /// afterwards. Clearing the field lets the next touch start a fresh effect.
        /// </summary>
        private void DisposeScaleObject()
        {
            if (null != m_touchEffectObject)
            {
                iTween.ScaleTo(m_touchEffectObject, Vector3.one, 0.3f);
                iTween.FadeTo(m_touchEffectObject, 0.0f, 0.3f);

                DelayAndDestroy(0.3f, m_touchEffectObject);
                m_touchEffectObject = null;
            }
        }

        private void OnEndedAnimation(Vector2 touchPos)
        {
            if (null == m_foodstuffMaster)
            {
                return;
            }

            // Animates from the release point, shifted by the drag offset, back to where the drag
            // object started.
            StartEndedTouchAnimation(touchPos + m_foodstuffMaster.GetDragOffset(), m_touchTargetDefaultPos);
        }

        public override bool IsFoodContainer()
        {
            return true;
        }

        public override int GetKitchenVoType()
        {
            return m_foodType;
        }

        public override CommodityVO GetFood()
        {
            // Built on the first call and kept: a FoodVO holding the current foodstuff, the recipe
            // found for its added foods, and the serialized state. Later calls return that same
            // object.
            if (null == m_commodity)
            {
                var foodstuffMaster = s_storege.GetCurrentFoodstuff(m_foodType);

                m_commodity = new FoodVO();
                m_commodity.AddFoodMaster(foodstuffMaster);
                var recipeMaster = s_storege.GetRecipe(m_commodity.GetAddedFoods());
                m_commodity.SetRecipeMaster(recipeMaster);
                m_commodity.SetState(m_foodState);
            }

            return m_commodity;
        }

        public override bool CanDelivery()
        {
            var food = GetFood();

            if (null == food)
            {
                return false;
            }

            return food.CanDelivery();
        }
    }
}
