/*
 * A drop target that accepts any item, shows an open lid while something hovers over it, and
 * reports half the item's cost through a callback. Update builds the open and closed images
 * whenever m_open is still null, which also means it tries again on later frames if creation
 * fails. Rollover and Rollout switch between the two images, and AddFood and AddFoodstuff close
 * the lid again before doing anything else.
 */
using UnityEngine;
using Game.Common;
using Game.VO;
using Game.Lib;
using System;

namespace Game.View.CookingParts
{
    public class GarbageCan : AddFoodCookware
    {
        private enum State
        {
            CLOSE,
            OPEN,
        }

        /// <summary>
        /// The lid state chooses which of the two images AddImage shows.
        /// </summary>
        private State m_state = State.CLOSE;
        private GameObject m_open = null;
        private GameObject m_close = null;
        /// <summary>
        /// Receives the discarded item's cost halved and rounded up.
        /// </summary>
        private Action<int> m_garbageFood = null;

        public GarbageCan() : base()
        {
        }

        protected override void Start()
        {
            base.Start();
        }

        protected override void Update()
        {
            base.Update();
            // The images are built lazily; once m_open exists they are not built again.
            if (m_open == null)
            {
                PreloadPrefabs();
                AddImage();
            }
        }

        public void SetGarbageFood(Action<int> callback)
        {
            m_garbageFood = callback;
        }

        public override bool CanAdd(Game.VO.CommodityVO food)
        {
            // Both CanAdd overloads accept everything; the AddFood overload alone can still refuse
            // an item.
            return true;
        }

        public override bool CanAdd(Game.VO.FoodstuffMasterVO addFood)
        {
            return true;
        }

        public override void Rollover(GameObject currentTarget)
        {
            // Does nothing when the lid is already open or when the item hovering is the can
            // itself.
            if (m_state == State.OPEN || currentTarget == gameObject) { return; }
            m_state = State.OPEN;
            AddImage();
        }

        public override void Rollout()
        {
            if (m_state != State.OPEN) { return; }
            m_state = State.CLOSE;
            AddImage();
        }

        private void PreloadPrefabs()
        {
            // Index 1 gives the open image and index 0 gives the closed one.
            m_open = CreateCookingGameObject(GetGarbageCanPrefabName(1), false);
            if (m_open == null) { return; }
            m_open.transform.position = Vector3.zero;
            m_open.SetActive(true);
            m_open.transform.SetParent(transform, false);

            m_close = CreateCookingGameObject(GetGarbageCanPrefabName(0), false);
            // If the open image exists but the closed one fails, Update will not try again and
            // AddImage skips the missing closed image.
            if (m_close == null) { return; }
            m_close.transform.position = Vector3.zero;
            m_close.SetActive(true);
            m_close.transform.SetParent(transform, false);
        }

        private void AddImage()
        {
            bool isOpen = m_state == State.OPEN;
            if (m_open != null)
            {
                m_open.SetActive(isOpen);
            }

            if (m_close != null)
            {
                m_close.SetActive(!isOpen);
            }
        }

        public override bool AddFood(Game.VO.CommodityVO food)
        {
            // The lid closes first, whether or not the item is accepted.
            Rollout();
            if (food == null) { return false; }
            // Bonus items are refused, so the drop fails and FoodSpace animates them back to where
            // they came from.
            if (food.IsBonus()) { return false; }

            if (m_garbageFood != null)
            {
                // Example: a cost of 7 gives 3.5, which rounds up to 4; a cost of 0 gives 0.
                int cost = Mathf.CeilToInt(food.GetCost() * 0.5f);
                m_garbageFood(cost);
            }

            PlaySe(m_onDrop);
            return true;
        }

        public override bool AddFoodstuff(Game.VO.FoodstuffMasterVO foodstuff)
        {
            Rollout();
            if (foodstuff == null) { return false; }
            // Uses the same halving and rounding up; unlike AddFood, there is no bonus check.
            int cost = Mathf.CeilToInt(foodstuff.GetCost() * 0.5f);
            if (m_garbageFood != null)
            {
                m_garbageFood(cost);
            }
            PlaySe(m_onDrop);
            return true;
        }
    }
}
