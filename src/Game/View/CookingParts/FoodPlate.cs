/*
 * Acts as a tap-to-send food source. Tapping it builds food of one kind and hands it to the first
 * configured target cookware that takes it, with no dragging. The targets come from serialized
 * GameObjects at Start. The container sprite is rebuilt on kitchen data updates, using this
 * object's sorting.
 */
namespace Game.View.CookingParts
{
    using UnityEngine;
    using System.Collections.Generic;

    using Core;

    using Game.View.Common;
    using Game.Common;
    using Game.VO;

    public class FoodPlate : BaseCookware
    {
        [SerializeField]
        private int m_foodType = 0;

        [SerializeField]
        private CommodityVO.EState m_foodState = CommodityVO.EState.NORMAL;

        protected CommodityVO m_food;
        private GameObject m_foodContainer;

        [SerializeField]
        private List<GameObject> m_addTargets = new List<GameObject>();
        /// <summary>
        /// Built in Start from m_addTargets in the same order; null entries are skipped in
        /// TouchEnded.
        /// </summary>
        private List<AddFoodCookware> m_addTargetSources = new List<AddFoodCookware>();

        protected override void Start()
        {
            foreach (var addTarget in m_addTargets)
            {
                m_addTargetSources.Add(MyMonoBehaviour.GetComponent<AddFoodCookware>(addTarget));
            }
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

        private void SetImage()
        {
            if (null != m_foodContainer)
            {
                Destroy(m_foodContainer);
            }

            m_foodContainer = CreateCookingGameObject(GetFoodContainerPrefabName(m_foodType));
            if (null == m_foodContainer)
            {
                return;
            }

            SetParent(m_foodContainer, transform);

            var renderer = GetComponent<SpriteRenderer>();
            if (null != renderer)
            {
                m_foodContainer.ChangeOrderInLayers(renderer.sortingOrder);
                m_foodContainer.ChangeSortingLayers(renderer.sortingLayerName);
            }
        }

        public override void TouchBegan(Vector2 touchPos)
        {
            if (false == IsEnoughKitchenLevel())
            {
                return;
            }

            // The food is built on the first qualifying touch and kept, so later taps hand over
            // the same commodity object.
            if (null == m_food)
            {
                var foodstuffMaster = s_storege.GetCurrentFoodstuff(m_foodType);

                m_food = new FoodVO();
                m_food.AddFoodMaster(foodstuffMaster);
                var recipeMaster = s_storege.GetRecipe(m_food.GetAddedFoods());
                m_food.SetRecipeMaster(recipeMaster);
                m_food.SetState(m_foodState);
            }
        }

        public override void TouchMoved(Vector2 touchPos)
        {
        }

        public override bool TouchEnded(Vector2 touchPos, List<GameObject> drops)
        {
            if (false == IsEnoughKitchenLevel())
            {
                return false;
            }

            // Only the first entry of drops is checked: the release counts only if that entry is
            // this plate itself.
            var isOk = false;
            foreach(var obj in drops)
            {
                if (null != obj
                    && obj.transform == transform)
                {
                    isOk = true;
                }
                break;
            }

            if (false == isOk)
            {
                return false;
            }

            // Targets are tried in inspector order. The first one that both CanAdd and AddFood
            // accept ends the loop with success. If no food was built yet, every target is passed
            // over and the method returns false.
            foreach (var target in m_addTargetSources)
            {
                if (null == target)
                {
                    continue;
                }

                if (null != m_food
                    && target.CanAdd(m_food)
                    && target.AddFood(m_food))
                {
                    PassedCommodity();
                    AcceptedCommodity(target);
                    PlaySe(m_onTouch);

                    return true;
                }
            }

            return false;
        }

        public override bool IsFoodContainer()
        {
            return true;
        }

        public override int GetKitchenVoType()
        {
            return m_foodType;
        }
    }
}
