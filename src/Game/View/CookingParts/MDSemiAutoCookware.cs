/*
 * Semi-automatic cookware that is only usable while some customer has ordered its food type.
 */
using UnityEngine;
using System.Collections.Generic;

using Game.Lib;
using Game.VO;
using Game.Common;
using Core;

namespace Game.View.CookingParts
{
    /// <summary>
    /// 半自動的に作る調理器
    /// </summary>
    public class MDSemiAutoCookware : SemiAutoCookware
    {
        public MDSemiAutoCookware(){}

        /// <summary>
        /// Only the FREE and NOT_AVAILABLE states are re-evaluated each frame, after the base
        /// update. Any other state is left alone. The cookware becomes FREE when a customer orders
        /// its food type and NOT_AVAILABLE otherwise, and its image is refreshed either way.
        /// </summary>
        protected override void Update()
        {
            base.Update();
            if (!IsFree() && 
                !IsNotAvailable() )
            {
                return;
            }

            if (ExistCustomerOrder(GetFoodType()))
            {
                SetState(State.FREE);
                ChangeImage();
                return;
            }

            SetState(State.NOT_AVAILABLE);
            ChangeImage();
        }

        /// <summary>
        /// タッチ終了
        /// </summary>
        public override bool TouchEnded(Vector2 touchPos, List<GameObject> drops)
        {
            // Without a matching customer order, touch release is refused before the base handling
            // runs.
            if (!ExistCustomerOrder(GetFoodType()))
            {
                return false;
            }

            return base.TouchEnded(touchPos, drops);
        }
    }
}
