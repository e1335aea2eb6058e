/*
 * Serves as the drop target where finished food is handed to the current customer, showing its
 * orders in a balloon and an optional bonus food in a mini balloon. SetCustomer must run first: it
 * stores the CustomerVO, clears both start flags, hides the balloons and rebuilds the order foods.
 * StartDelivery and StartBonusDelivery then reveal the balloons. Each Update redraws the perfect
 * countdown, rate and evaluation from the wait time, and the bonus gauge from the bonus wait time.
 * AddFood accepts a matching commodity, removes it from its balloon and reports it through the
 * delivered callback.
 */
namespace Game.View.CookingParts
{
    using UnityEngine;
    using System;
    using System.Collections.Generic;

    using Core;

    using Game.View.Common;
    using Game.Common;
    using Game.VO;
    using Game.Assets;

    public class DeliverySpace : AddFoodCookware
    {
        /// <summary>
        /// Tint for a balloon food while a deliverable item hovers over it; ROLL_OUT_COLOR restores
        /// plain white.
        /// </summary>
        private readonly static Color ROLL_OVER_COLOR = new Color(0.53f, 0.53f, 0.53f, 1.0f);
        private readonly static Color ROLL_OUT_COLOR = new Color(1.0f, 1.0f, 1.0f, 1.0f);

        [SerializeField]
        private GameObject m_balloonParent;

        [SerializeField]
        private GameObject m_bonusBalloonParent;

        private List<CommodityVO> m_orders = new List<CommodityVO>();
        private CommodityVO m_bonusFood;
        private CustomerVO m_customerVO;

        private MyMonoBehaviour.Callback m_onStartDelivery;

        private Action<CommodityVO> m_deliveried;
        private MyMonoBehaviour.Callback m_onRollover;
        private MyMonoBehaviour.Callback m_onRollout;
        private MyMonoBehaviour.Callback m_cantDelivery;

        /// <summary>
        /// The balloons are created from prefabs under the serialized parents the first time
        /// GetBalloon and GetBonusBalloon are called. SetCustomer calls both getters before
        /// CreateOrders, which then uses these fields directly.
        /// </summary>
        protected Balloon m_balloon;
        /// <summary>
        /// Wait time currently shown on the balloon. UpdateBalloon only raises it, and RecoverTime
        /// animates it after a delivery.
        /// </summary>
        private float m_dispTime = 0.0f;

        private GameObject m_notMatchIcon;
        private GameObject m_bonusFoodPrefab;
        /// <summary>
        /// Sorting order passed to CreateFood for every order food and the bonus food.
        /// </summary>
        protected int m_sortingOrder = 1000;
        private BonusBalloon m_bonusBalloon;

        /// <summary>
        /// Set by StartDelivery or StartBonusDelivery and cleared by SetCustomer. Update and
        /// AddFood ignore an order until its flag is set.
        /// </summary>
        private bool m_isStartedOrder = false;
        private bool m_isStartedBonusOrder = false;

        protected override void Start()
        {
            base.Start();
        }

        protected override void Update()
        {
            base.Update();

            UpdateBalloon();
            UpdateBonusBalloon();
        }

        /// <summary>
        /// Draws nothing until the order has started, and stops once the order is finished.
        /// </summary>
        private void UpdateBalloon()
        {
            if (false == m_isStartedOrder)
            {
                return;
            }

            Balloon balloon = GetBalloon();
            if (null == balloon)
            {
                return;
            }

            if (m_customerVO.IsFinishedOrder())
            {
                return;
            }

            // Mathf.Max keeps the shown time from falling behind the customer's wait time between
            // frames.
            m_dispTime = Mathf.Max(m_dispTime, m_customerVO.GetCurrentWaitTime());

            // 残りパーフェクト時間
            if (m_customerVO.IsPerfect(m_dispTime))
            {
                // Example: if IsPerfect holds at a shown time of 3 and the perfect time is 10, the
                // balloon shows a remaining count of 7.
                balloon.SetPerfectCount(m_customerVO.GetPerfectTime() - m_dispTime);
            }
            else
            {
                balloon.HidePerfectCount();
            }

            balloon.SetRate(m_customerVO.GetEvalutionRate(m_dispTime));
            balloon.ChangeEvaluation(m_customerVO.GetEvaluation(m_dispTime));
        }

        private void UpdateBonusBalloon()
        {
            if (false == m_isStartedBonusOrder)
            {
                return;
            }

            // 時間切れ
            if (m_customerVO.IsFinishedBonusOrder())
            {
                return;
            }

            var bonusBalloon = GetBonusBalloon();
            // The gauge falls from 1 toward 0 as the bonus wait passes: with a bonus wait time of
            // 8 and 2 seconds waited, the rate is 1 - 2/8 = 0.75.
            var rate = 1.0f - m_customerVO.GetCurrentBonusWaitTime() / m_customerVO.GetBonusWaitTime();

            bonusBalloon.SetRate(rate);
        }

        /// <summary>
        /// Only cookware whose CanDelivery is true gets a reaction. The rollover callback fires
        /// whether or not an order matched. A matching balloon food is tinted; otherwise the
        /// not-match icon appears above the dragged object.
        /// </summary>
        public override void Rollover(GameObject currentTarget)
        {
            if (null == currentTarget)
            {
                return;
            }

            BaseCookware cookware = currentTarget.GetComponent<BaseCookware>();
            if (null != cookware
                && cookware.CanDelivery())
            {
                bool isChanged = ChangeFoodColor(_isRollover: true, commodity: cookware.GetFood());
                SafePerform(m_onRollover);

                if (isChanged)
                {
                    HideNotMatchIcon();
                }
                else
                {
                    ShowNotMatchIcon(currentTarget);
                }
            }
        }

        /// <summary>
        /// ボーナス餌
        /// </summary>
        private bool ExistBonus()
        {
            // True only when a bonus food was given for this customer and the bonus balloon
            // reports it is in use.
            if (null == m_bonusFood)
            {
                return false;
            }

            return m_bonusBalloon.IsUsing();
        }

        public override void Rollout()
        {
            // Called without a commodity, so every order food and the bonus food go back to white,
            // whatever had been tinted.
            ChangeFoodColor(_isRollover: false);
            HideNotMatchIcon();
            m_onRollout();
        }

        protected void ShowNotMatchIcon(GameObject target)
        {
            var icon = GetNotMatchIcon();
            if (null == icon
                || null == target)
            {
                return;
            }

            var cookware = target.GetComponent<BaseCookware>();
            if (null == cookware)
            {
                return;
            }

            var pos = cookware.GetTouchObjectPos();
            // Puts the icon 80 units above the dragged object's touch position, at double scale on
            // the TouchObject layer, and then notifies m_cantDelivery.
            pos.y += 80.0f;

            icon.transform.localScale = new Vector3(2.0f, 2.0f, 1.0f);
            icon.transform.position = pos;
            icon.ChangeSortingLayers("TouchObject");
            icon.SetActive(true);

            SafePerform(m_cantDelivery);
        }

        private void HideNotMatchIcon()
        {
            var icon = GetNotMatchIcon();
            if (null == icon)
            {
                return;
            }

            icon.transform.SetParent(transform);
            icon.SetActive(false);
        }

        public override bool CanAdd(CommodityVO food)
        {
            // Any food passes this stage; the real matching happens in AddFood, which can still
            // refuse.
            return true;
        }

        /// <summary>
        /// ミニバルーン、食器の色を変えます
        /// </summary>
        /// <returns>色変更の対象があるかどうか</returns>
        private bool ChangeFoodColor(bool _isRollover, CommodityVO commodity = null)
        {
            // On rollover with a commodity, at most one target is collected. For a bonus commodity
            // it is the bonus food, but only while the bonus order is running. Otherwise it is the
            // balloon food at the order index of the commodity's recipe. Without rollover, all
            // order foods and the bonus food are collected to be reset. Null targets are skipped,
            // so the result is false when nothing was recoloured.
            List<GameObject> targets = new List<GameObject>();
            if (_isRollover
                && null != commodity)
            {
                if (commodity.IsBonus())
                {
                    if (false == m_isStartedBonusOrder)
                    {
                        return false;
                    }

                    if (m_customerVO.IsFinishedBonusOrder())
                    {
                        return false;
                    }

                    if (null == m_bonusFoodPrefab)
                    {
                        return false;
                    }

                    targets.Add(m_bonusFoodPrefab);
                }
                else
                {
                    if (false == commodity.IsMatchRecipe())
                    {
                        return false;
                    }

                    var index = m_customerVO.GetOrderIndex(commodity.GetRecipeMaster());

                    // An index not below the order count is treated as a recipe the customer did
                    // not order.
                    if (m_customerVO.GetOrderCount() <= index)
                    {
                        return false;
                    }

                    var balloonFood = GetBalloon().GetGameObject(index);

                    if (null == balloonFood)
                    {
                        return false;
                    }

                    targets.Add(balloonFood);
                }
            }
            else
            {
                targets.AddRange(GetBalloon().GetGameObjects());
                targets.Add(m_bonusFoodPrefab);
            }

            bool isChanged = false;

            foreach (var target in targets)
            {
                if (null == target)
                {
                    continue;
                }

                target.SetColorSpriteRenderers(_isRollover? ROLL_OVER_COLOR : ROLL_OUT_COLOR);

                isChanged = true;
            }

            return isChanged;
        }

        /// <summary>
        /// 渡されたカスタマーの食べ物の完成度とあたり判定
        /// </summary>
        public override bool AddFood(CommodityVO commodity)
        {
            // Checks run in order. The customer must match the commodity, and bonus items branch
            // off to AddBonusFood. Otherwise the item must be deliverable and match a recipe, the
            // order must have started, and the customer must not be timed up. On success the
            // matching balloon slot is removed before OnDeliveried runs.
            if (false == m_customerVO.IsMatchCommodity(commodity))
            {
                return false;
            }

            if (commodity.IsBonus())
            {
                return AddBonusFood(commodity);
            }

            if (null == commodity
                || false == commodity.CanDelivery())
            {
                return false;
            }

            if (false == commodity.IsMatchRecipe())
            {
                return false;
            }

            if (false == m_isStartedOrder)
            {
                return false;
            }

            if (m_customerVO.IsTimeUp())
            {
                return false;
            }

            var index = m_customerVO.GetOrderIndex(commodity.GetRecipeMaster());
            Balloon balloon = GetBalloon();
            if (null != balloon)
            {
                balloon.Remove(index);
            }

            OnDeliveried(commodity);

            return true;
        }

        private bool AddBonusFood(CommodityVO commodity)
        {
            if (false == m_isStartedBonusOrder)
            {
                return false;
            }

            if (m_customerVO.IsFinishedBonusOrder())
            {
                return false;
            }

            // The bonus food leaves its mini balloon before the delivery is reported.
            m_bonusBalloon.Remove();
            OnDeliveried(commodity);

            return true;
        }

        protected void OnDeliveried(CommodityVO commodity)
        {
            // The rollout callback fires first, then the delivered callback with the commodity,
            // then the completion sound.
            SafePerform(m_onRollout);
            SafePerform(m_deliveried, commodity);
            PlaySe(SoundManager.Se.Complete);

            if (m_customerVO.IsCompletedOrder())
            {
                return;
            }

            // The shown time is eased only while the order still has items left.
            RecoverTime();
        }

        private void RecoverTime()
        {
            // Runs LoopRun from the shown time to the customer's current wait time, writing each
            // value into m_dispTime. If the wait time has dropped below the shown time, the
            // display moves down to it step by step.
            LoopRun(0.125f, m_dispTime, m_customerVO.GetCurrentWaitTime(), delegate (float value)
            {
                m_dispTime = value;
            });
        }

        private bool IsBalloonComplete()
        {
            return m_customerVO.IsCompletedOrder();
        }

        private bool IsBonusBalloonComplete()
        {
            return m_customerVO.IsCompletedBonusOrder();
        }

        public void SetOnDeliveried(Action<CommodityVO> value)
        {
            m_deliveried = value;
        }

        public void SetCantDelivery(MyMonoBehaviour.Callback cantDelivery)
        {
            m_cantDelivery = cantDelivery;
        }

        /// <summary>
        /// 注文受注
        /// </summary>
        protected virtual void SetOrders(List<CommodityVO> orders)
        {
            m_orders = orders;
        }

        private void SetBonusFood(CommodityVO commodity)
        {
            m_bonusFood = commodity;
        }

        /// <summary>
        /// 配給開始。カスタマー登場時
        /// </summary>
        public void StartDelivery()
        {
            // Runs once per customer; a repeat call returns early until SetCustomer clears the
            // flag. The balloon is shown and its foods scale from 0 to 1 before m_onStartDelivery
            // is called.
            if (m_isStartedOrder)
            {
                return;
            }
            m_isStartedOrder = true;

            SetActive(GetBalloon(), true);
            PopupAnimation(OnStartDelivery);
        }

        public void SetOnStartDelivery(MyMonoBehaviour.Callback value)
        {
            m_onStartDelivery = value;
        }

        private void OnStartDelivery()
        {
            SafePerform(m_onStartDelivery);
        }

        public void StartBonusDelivery()
        {
            if (m_isStartedBonusOrder)
            {
                return;
            }

            m_isStartedBonusOrder = true;

            ShowBonusBalloon();
        }

        public virtual void Finish()
        {
        }

        public void FinishDelivery()
        {
            SetActive(GetBalloon(), false);
        }

        public void FinishBonusDelivery()
        {
            SetActive(GetBonusBalloon(), false);
        }

        public void SetOnRollover(MyMonoBehaviour.Callback value)
        {
            m_onRollover = value;
        }

        public void SetOnRollout(MyMonoBehaviour.Callback value)
        {
            m_onRollout = value;
        }

        public void SetCustomer(CustomerVO value)
        {
            m_customerVO = value;
            // Resetting the shown time matters because UpdateBalloon only raises it; otherwise the
            // previous customer's time would carry over.
            m_dispTime = 0.0f;

            SetOrders(m_customerVO.GetOrders());
            SetBonusFood(m_customerVO.GetBonusFood());

            SetActive(GetBalloon(), false);
            SetActive(GetBonusBalloon(), false);
            SetActive(GetNotMatchIcon(), false);
            m_isStartedOrder = false;
            m_isStartedBonusOrder = false;
            // By this point GetBalloon and GetBonusBalloon have already created both balloons,
            // which CreateOrders uses through the fields.
            CreateOrders();
        }

        private Balloon GetBalloon()
        {
            if (null == m_balloon)
            {
                var path = "Prefab/Stage/Common/UI_stage/Stagegauge_balloon";
                var prefab = SetPrefab(path, m_balloonParent, isWorldPositionStays: false);
                m_balloon = MyMonoBehaviour.GetComponent<Balloon>(prefab);
            }

            return m_balloon;
        }

        private BonusBalloon GetBonusBalloon()
        {
            if (null == m_bonusBalloon)
            {
                var path = "Prefab/Stage/Common/UI_stage/Stagegauge_miniballoon_anim";
                var prefab = SetPrefab(path, m_bonusBalloonParent, isWorldPositionStays: false);
                m_bonusBalloon = MyMonoBehaviour.GetComponent<BonusBalloon>(prefab);
            }
            return m_bonusBalloon;
        }

        private GameObject GetNotMatchIcon()
        {
            if (null == m_notMatchIcon)
            {
                m_notMatchIcon = AssetBundlesStorehouse.GetInstance.GetGameObject("Prefab/Stage/Common/NotMatchIcon");
            }

            return m_notMatchIcon;
        }

        private void DestroyPreOrders()
        {
            m_balloon.Clear();
        }

        private void ShowBonusBalloon()
        {
            SetActive(GetBonusBalloon(), true);
        }

        /// <summary>
        /// The bonus food object is destroyed and made again for each customer, then added to the
        /// mini balloon. The order balloon is cleared, given the number of orders, and filled with
        /// one food per order at its list index; three orders fill slots 0, 1 and 2.
        /// </summary>
        private void CreateOrders()
        {
            if (null != m_bonusFood)
            {
                SetActive(GetBonusBalloon(), false);

                if (null != m_bonusFoodPrefab)
                {
                    Destroy(m_bonusFoodPrefab);
                    m_bonusFoodPrefab = null;
                }

                m_bonusFoodPrefab = CreateFood(m_bonusFood, m_sortingOrder, true);
                m_bonusBalloon.Add(m_bonusFoodPrefab);
            }

            var index = 0;
            DestroyPreOrders();

            m_balloon.SetOrderNum(m_orders.Count);

            foreach (var order in m_orders)
            {
                CreateOrder(order, index);
                ++index;
            }
        }

        protected virtual void CreateOrder(CommodityVO commodity, int index)
        {
            // A null food leaves its slot empty and the remaining orders are still created.
            var obj = CreateFood(commodity, m_sortingOrder, true);
            if (null == obj)
            {
                return;
            }

            m_balloon.Add(index, obj);
        }
        private void PopupAnimation(MyMonoBehaviour.Callback callback)
        {
            // Drives SetOrderScales from 0 to 1 and then runs callback, which StartDelivery uses
            // to signal that delivery has started.
            LoopRun(0.12f, 0.0f, 1.0f, SetOrderScales, callback);
        }

        private void SetOrderScales(float scaleRate)
        {
            // Every order food gets the same x and y scale, with z kept at 1.
            foreach (var foodMaster in m_balloon.GetGameObjects())
            {
                float size = scaleRate;
                foodMaster.transform.localScale = new Vector3(size, size, 1.0f);
            }
        }

        public void ChangeEvaluation(CustomerVO.Evaluation evaluation)
        {
            m_balloon.ChangeEvaluation(evaluation);
        }

        protected List<CommodityVO> GetOrders()
        {
            return m_orders;
        }
    }
}
