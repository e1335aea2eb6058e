/*
 * Holds one commodity for a cookware spot and lets the player drag it onto another cookware.
 * AddFoodPrefab builds the visible object m_target from m_food. HoldFood starts a drag by creating
 * a touch object and hiding m_target, and MoveFood makes that object follow the finger. DropFood
 * gives the commodity to the first cookware under the finger that accepts it, or animates it back
 * to this spot. The calls must run in the order HoldFood, any number of MoveFood calls, then
 * DropFood, because MoveFood uses the start position and base position that HoldFood stores.
 * Subclasses override OnDropedFood and OnReturnedFood to reset their own state.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game.View.CookingParts
{
    /// <summary>
    /// フードボックス
    /// </summary>
    public class FoodSpace : AddFoodCookware
    {
        /// <summary>
        /// Sorting order given to both CreateFood and CreateDragFood, so the placed food and its
        /// drag image are drawn at the same order.
        /// </summary>
        [SerializeField] private int m_foodSortingOrder = 0;

        /* Fields */
        protected Game.VO.CommodityVO m_food = null;
        protected GameObject m_target = null;

        /// <summary>
        /// Finger position when the drag began; MoveFood measures the finger's displacement from
        /// this point.
        /// </summary>
        private Vector2 m_touchStratPos = Vector2.zero;
        /// <summary>
        /// Position of the touch object right after HoldFood created it; MoveFood adds the finger
        /// displacement to this base.
        /// </summary>
        private Vector3 m_touchTargetDefaultPos = Vector2.zero;

        /// <summary>
        /// ドリンクを置く台にドリンクを置く
        /// </summary>
        /// <param name="parent">親</param>
        protected void AddFoodPrefab(Transform parent)
        {
            // The old object is destroyed first so at most one m_target exists; when m_food is
            // null the spot is left without an image.
            if (m_target != null) { Destroy(m_target); }
            if (m_food == null) { return; }
            m_target = CreateFood(m_food, m_foodSortingOrder, false);
            if (m_target == null) { return; }

            m_target.SetActive(true);
            m_target.transform.SetParent(parent, false);
        }

        /// <summary>
        /// ドリンクを掴む処理
        /// </summary>
        /// <param name="touchPos">タッチされた位置</param>
        /// <returns>ドリンクを掴めるかどうか</returns>
        protected bool HoldFood(Vector2 touchPos, bool useDragImage = false)
        {
            GameObject food = null;

            bool isCreateDragFood = false;
            // A separate drag image is tried only when asked for; if none can be created, the
            // placed object m_target itself is dragged.
            if (useDragImage)
            {
                food = CreateDragFood(m_food, m_foodSortingOrder);
                isCreateDragFood = food != null;
            }
            if (!isCreateDragFood) { food = m_target; }
            if (food == null) { return false; }

            // The touch object starts at the finger position shifted by the commodity's own drag
            // offset; ReturnFood uses the same offset as the start of the return animation.
            Vector2 offset = touchPos + m_food.GetDragOffset();
            CreateTouchObject(food, offset, m_food.GetDragScale(), isCreateDragFood);
            if (m_touchObject == null) { return false; }

            m_touchStratPos = touchPos;
            m_touchTargetDefaultPos = m_touchObject.transform.position;
            // m_target is hidden during the drag; OnReturnedFood shows it again and OnDropedFood
            // destroys it.
            m_target.SetActive(false);
            PlaySe(m_onPickup);
            return true;
        }

        /// <summary>
        /// ドリンクを移動させる
        /// </summary>
        /// <param name="touchPos">タッチした場所</param>
        /// <returns>ドリンクを動かせるかどうか</returns>
        protected bool MoveFood(Vector2 touchPos)
        {
            if (m_touchObject == null) { return false; }

            // Example: the drag starts at (100,100) and the finger is now at (130,90), so diff is
            // (-30,10) and the object moves to default.x+30 and default.y-10, while z stays the
            // same.
            Vector2 diff = m_touchStratPos - touchPos;
            Vector3 target = new Vector3(
                m_touchTargetDefaultPos.x - diff.x,
                m_touchTargetDefaultPos.y - diff.y,
                m_touchTargetDefaultPos.z);
            m_touchObject.transform.position = target;
            return true;
        }

        /// <summary>
        /// ドリンクを戻す処理
        /// </summary>
        /// <param name="touchPos">タッチされた位置</param>
        /// <returns>ドリンクを戻せるかどうか</returns>
        protected bool DropFood(Vector2 touchPos, List<GameObject> drops)
        {
            bool added = false;
            AddFoodCookware addTarget = null;
            // Entries are scanned in order, and null entries and objects without a cookware are
            // skipped. The scan stops at this spot's own transform, so entries after it are never
            // tried.
            foreach (GameObject o in drops)
            {
                if (o == null) { continue; }
                if (o.transform == transform) { break; }
                addTarget = GetComponent<AddFoodCookware>(o, false);
                if (addTarget == null) { continue; }
                if (!addTarget.CanAdd(m_food)) { continue; }
                // Only the first cookware whose CanAdd passes gets AddFood; if that AddFood
                // returns false the loop still ends and the food goes back.
                added = addTarget.AddFood(m_food);
                break;
            }

            if (added)
            {
                // OnDropedFood first removes the touch object and the placed image, then the pass
                // and accept notifications run with the receiving cookware.
                OnDropedFood();
                PassedCommodity();
                AcceptedCommodity(addTarget);
                return added;
            }

            // A failed drop animates the food from the finger position, plus the drag offset, back
            // to this cookware; OnReturnedFood runs at the end.
            ReturnFood(touchPos);
            return added;
        }

        /// <summary>
        /// ドリンク戻す処理
        /// </summary>
        /// <param name="touchPos">タッチした場所</param>
        private void ReturnFood(Vector2 touchPos)
        {
            if (m_food == null) { return; }
            StartEndedTouchAnimation(touchPos + m_food.GetDragOffset(), transform.position, OnReturnedFood);
        }

        /// <summary>
        /// Finishing the animation early still runs OnReturnedFood, so the touch object is removed
        /// and m_target is shown again.
        /// </summary>
        public override void ForceFinishEndedTouchAnimation()
        {
            ForceFinishEndedTouchAnimation(OnReturnedFood);
        }

        /// <summary>
        /// ドリンクを回ぶ際の処理
        /// </summary>
        protected virtual void OnDropedFood()
        {
            DisposeTouchObject();
            RemoveFoodPrefab();
            PlaySe(m_onDrop);
        }

        /// <summary>
        /// ドリンクが戻ったときの処理
        /// </summary>
        protected virtual void OnReturnedFood()
        {
            DisposeTouchObject();
            if (m_target != null)
            {
                m_target.SetActive(true);
            }
        }

        /// <summary>
        /// ドリンクのプレファブを削除
        /// </summary>
        protected void RemoveFoodPrefab()
        {
            if (m_target != null) { Destroy(m_target); }
            // Clears m_isAdded together with the image, so the spot counts as empty again.
            m_isAdded = false;
        }

        public override Game.VO.CommodityVO GetFood()
        {
            return m_food;
        }

        /// <summary>
        /// With no food held, nothing can be delivered and no recipe is complete.
        /// </summary>
        public override bool CanDelivery()
        {
            if (m_food == null) { return false; }
            return m_food.CanDelivery();
        }

        public override bool IsCompletedRecipe()
        {
            if (m_food == null) { return false; }
            return m_food.IsMatchRecipe();
        }
    }
}
