/*
 * A food space that takes a cooked item which does not yet match a recipe and keeps it until the
 * player drags it out. AddFood merges the incoming item's foodstuffs into the held food, but only
 * when the combined set matches a recipe. The warmer's own dish image is built when
 * UpdateKitchenVO runs. A successful drag-out empties the warmer so that it can accept again.
 */
using UnityEngine;
using System.Collections.Generic;
using Game.VO;

namespace Game.View.CookingParts
{
    /// <summary>
    /// フードウォーマー
    /// </summary>
    public class FoodWarmer : FoodSpace
    {
        public FoodWarmer() : base()
        {
        }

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
        /// フードウォーマーの位置にイメージを設置する
        /// </summary>
        private void SetImage()
        {
            // The dish image is created first but is only parented and given the warmer's sorting
            // order when this object has a SpriteRenderer.
            string name = GetDishPrefabName();
            GameObject prefab = CreateCookingGameObject(name, false);
            if (prefab == null) { return; }

            SpriteRenderer render = GetComponent<SpriteRenderer>();
            if (render == null) { return; }
            prefab.transform.SetParent(transform, false);
            Core.UnityUtils.ChangeOrderInLayers(prefab, render.sortingOrder);
        }

        public override bool CanAdd(Game.VO.CommodityVO food)
        {
            // Accepts only a cooked item that does not match a recipe yet and has no base
            // foodstuff, and only while the warmer is empty.
            if (food == null) { return false; }
            if (!food.IsAfterCooking()) { return false; }
            if (food.IsMatchRecipe()) { return false; }
            if (food.HaveBaseFoodstuff()) { return false; }
            if (m_food != null) { return false; }
            return true;
        }

        public override bool CanAdd(Game.VO.FoodstuffMasterVO addFood)
        {
            // Raw foodstuffs are never accepted here.
            return false;
        }

        public override bool AddFood(Game.VO.CommodityVO commodity)
        {
            // Refuses when the kitchen level is too low, when the commodity is null, or when it is
            // a failed dish.
            if (!IsEnoughKitchenLevel()) { return false; }
            if (commodity == null) { return false; }
            if (commodity.IsFailure()) { return false; }
            if (m_food == null) { m_food = new FoodVO(); }
            List<FoodstuffMasterVO> foodstuffs = m_food.GetAddedFoods();
            // The recipe is looked up from the held food's foodstuffs combined with the incoming
            // commodity's foodstuffs.
            foodstuffs.AddRange(commodity.GetAddedFoods());
            RecipeMasterVO recipe = s_storege.GetRecipe(foodstuffs);
            // Returning here keeps m_food unchanged; an empty FoodVO just created is dropped
            // again, so the warmer stays empty.
            if (recipe == null) { if (m_food.GetFoodCount() == 0) { m_food = null; } return false; }
            // The commodity's data is copied into m_food only after a recipe has been found.
            CopyAddedFood(ref commodity, ref m_food);

            m_food.SetRecipeMaster(recipe);
            m_isAdded = true;
            // The food image is parented to the warmer itself.
            AddFoodPrefab(transform);
            return true;
        }

        public override void TouchBegan(Vector2 touchPos)
        {
            // No separate drag image is used, so the placed food itself follows the finger.
            HoldFood(touchPos, false);
        }

        public override void TouchMoved(Vector2 touchPos)
        {
            MoveFood(touchPos);
        }

        public override bool TouchEnded(Vector2 touchPos, List<GameObject> drops)
        {
            return DropFood(touchPos, drops);
        }

        protected override void OnDropedFood()
        {
            base.OnDropedFood();
            // The warmer is emptied after the drop, so CanAdd accepts the next item.
            m_food = null;
        }
    }
}
