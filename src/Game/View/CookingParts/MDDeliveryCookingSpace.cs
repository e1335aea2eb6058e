/*
 * Builds customer orders piece by piece in a row of on-screen slots and hands each one to the base
 * delivery logic once it matches its recipe. SetOrders copies each incoming order into an
 * MDFoodVO, adding the big-mac beef a second time. It then clones those copies into
 * m_makingOrders, the in-progress orders, and picks the even or odd slot array from the order
 * count. Dropped commodities or single foodstuffs are matched by GetMakingOrderIndex to the first
 * in-progress order that can take them. They are merged in and that slot's image is rebuilt.
 * Finish marks slots left half-built with a miss particle.
 */
using Game.Common;
using Game.VO;
using System;
using System.Collections.Generic;
using UnityEngine;
using Game.Lib;
using Core;

namespace Game.View.CookingParts
{
    /// <summary>
    /// 提供場所
    /// </summary>
    public class MDDeliveryCookingSpace : DeliverySpace
    {
        // 偶数の場合のターゲット
        [SerializeField]
        private GameObject[] m_evenTargets;

        // 奇数の場合のターゲット
        [SerializeField]
        private GameObject[] m_oddTargets;

        /// <summary>
        /// In-progress orders, one per slot: element i is drawn in m_currentTargets[i] by AddFood,
        /// AddFoodstuff and Finish. Rebuilt on every SetOrders.
        /// </summary>
        private List<CommodityVO> m_makingOrders;

        /// <summary>
        /// Set by SetOrderNum; in this class it only decides which target array becomes
        /// m_currentTargets.
        /// </summary>
        private bool m_orderIsEven;

        /// <summary>
        /// Either m_evenTargets or m_oddTargets. It stays null until SetOrderNum runs, and until
        /// then GetGameObject returns null for every index.
        /// </summary>
        private GameObject[] m_currentTargets;

        public  MDDeliveryCookingSpace(){}

        public override bool CanAdd(CommodityVO commodity)
        {
            // A null commodity or one whose foods fit no in-progress order gives -1, so it is
            // refused before IsFailure is reached.
            int index = GetMakingOrderIndex(commodity);
            if (index < 0)
            {
                return false;
            }

            if (commodity.IsFailure())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 食材が置けるかどうかを検査する
        /// </summary>
        public override bool CanAdd(FoodstuffMasterVO foodstuff)
        {
            // The single foodstuff is wrapped in a one-element list so it goes through the same
            // order lookup as a whole commodity.
            int index = GetMakingOrderIndex(new List<FoodstuffMasterVO>() { foodstuff });
            if (index < 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 食材の追加
        /// </summary>
        public override bool AddFood(CommodityVO commodity)
        {
            if (commodity == null)
            {
                return false;
            }

            // An index of -1 makes GetMakingOrder return null, which is caught just below.
            int index = GetMakingOrderIndex(commodity);
            CommodityVO makingOrder = GetMakingOrder(index);
            if (makingOrder == null)
            {
                return false;
            }

            // 食材データを取り込む
            foreach (var toping in commodity.GetAddedFoods())
            {
                // Every food carried by the dropped commodity is merged into the matching
                // in-progress order before anything is drawn.
                makingOrder.AddFoodMaster(toping);
            }
            // The slot object shares the order's index, so the rebuilt image lands in the slot
            // belonging to that order.
            GameObject target = GetGameObject(index);
            if (target == null)
            {
                DebugLog("not found parent.");
                return false;
            }

            // 箱の中を消す
            UnityUtils.RemoveAllChildren(target);

            // 箱を作る
            GameObject food = CreateFood(makingOrder);
            // The image is attached without resizing; its previous contents were cleared just
            // above, so the slot shows only the current state of the order.
            SetParent(food, target, is_copy_resize: false);

            // Only a completed order is passed to the base delivery. A partial one stays in
            // m_makingOrders and keeps collecting foods.
            if (makingOrder.IsMatchRecipe())
            {
                // On a successful delivery the slot is emptied again so the finished item no
                // longer shows there.
                if(base.AddFood(makingOrder))
                {
                    // 箱の中を消す
                    UnityUtils.RemoveAllChildren(target);

                    // The celebration particle appears only for orders built from more than one
                    // food. A single-food order completes silently.
                    if (makingOrder.GetAddedFoods().Count > 1)
                    {
                        GameObject particle = CreatePrefab("Prefab/Stage/Common/Particle/MD_madeforyou");
                        particle.transform.position = target.transform.position;
                    }
                    return true;
                }
                // When the base refuses delivery, false is returned while the merged foods and the
                // rebuilt image stay in the slot.
                return false;
            }

            // A partial add still counts as accepted, so the caller treats the drop as taken.
            return true;
        }

        /// <summary>
        /// Same flow as AddFood, but for one foodstuff: it is merged into the first order that can
        /// take it, the slot is redrawn, and a completed order is delivered.
        /// </summary>
        public override bool AddFoodstuff(FoodstuffMasterVO foodstuff)
        {
            if (foodstuff == null)
            {
                return false;
            }

            int index = GetMakingOrderIndex(new List<FoodstuffMasterVO>() { foodstuff });
            CommodityVO makingOrder = GetMakingOrder(index);
            makingOrder.AddFoodMaster(foodstuff);
            GameObject target = GetGameObject(index);
            if (target == null)
            {
                DebugLog("not found parent.");
                return false;
            }

            // 箱の中を消す
            UnityUtils.RemoveAllChildren(target);

            GameObject food = CreateFood(makingOrder);
            SetParent(food, target, is_copy_resize: false);

            if (makingOrder.IsMatchRecipe())
            {
                if(base.AddFood(makingOrder))
                {
                    // 箱の中を消す
                    UnityUtils.RemoveAllChildren(target);

                    if(makingOrder.GetAddedFoods().Count > 1)
                    {
                        GameObject particle = CreatePrefab("Prefab/Stage/Common/Particle/MD_madeforyou");
                        particle.transform.position = target.transform.position;
                    }
                    return true;
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// 作っているものを取ってくる
        /// </summary>
        private int GetMakingOrderIndex(CommodityVO commodity)
        {
            if(commodity == null)
            {
                return -1;
            }
            // Delegates to the list overload with the commodity's added foods, so a commodity is
            // matched by its contents.
            return GetMakingOrderIndex(commodity.GetAddedFoods());
        }

        /// <summary>
        /// 作っているものを取ってくる
        /// </summary>
        private int GetMakingOrderIndex(List<FoodstuffMasterVO> foodstuffs)
        {
            // A null food list or no orders yet both mean there is no match.
            if (foodstuffs == null)
            {
                return -1;
            }
            if (m_makingOrders == null)
            {
                return -1;
            }

            // レシピがあっていて食材も一つだけ足りていない作りかけのやつを探す
            int i = 0;
            // The first fitting order wins. When two orders can both use a food, it goes to the
            // earlier one until that order already holds it.
            foreach (CommodityVO makingOrder in m_makingOrders)
            {
                // i is raised before the checks, so i - 1 is the zero-based position of the
                // current order; the third order gives i = 3 and returns 2.
                ++i;
                // Orders whose recipe does not include these foods are skipped.
                if (!makingOrder.ContainRecipe(foodstuffs))
                {
                    continue;
                }
                // ベースを含んでいない場合はヒントで推定してあげる
                // ハンバーガーのベースとアイスのベースのヒントが同じだから特別対応
                if (!makingOrder.HaveBaseFoodstuff())
                {
                    // An order with no base yet can only be started by input that contains at
                    // least one base food; toppings alone move on to the next order.
                    if (foodstuffs.Exists(a => a.IsBaseFood()) == false)
                    {
                        continue;
                    }
                }
                // すでに食材が含まれていてそれ以上作れない場合
                if (makingOrder.ContainFoodstuffs(foodstuffs))
                {
                    // An order that already holds these foods is skipped so the same food is not
                    // added twice.
                    continue;
                }

                return i - 1;
            }

            // No order fits, including the case of an empty order list.
            return -1;
        }

        /// <summary>
        /// 作っているものを取ってくる
        /// </summary>
        private CommodityVO GetMakingOrder(int index)
        {
            if (m_makingOrders == null)
            {
                return null;
            }
            // Out-of-range indices, including the -1 "not found" value, yield null instead of
            // throwing.
            if (index < 0 ||
                index >= m_makingOrders.Count)
            {
                return null;
            }

            return m_makingOrders[index];
        }

        /// <summary>
        /// The steps run in this order: old slot contents are cleared with the previous target
        /// array, a new array is chosen from the count, then both order lists are rebuilt and the
        /// base receives the MD copies. With null orders the target array is left as it was and
        /// both lists become empty.
        /// </summary>
        protected override void SetOrders(List<CommodityVO> orders)
        {
            if (m_currentTargets != null)
            {
                foreach (var target in m_currentTargets)
                {
                    UnityUtils.RemoveAllChildren(target);
                }
            }

            if (orders != null)
            {
                SetOrderNum(orders.Count);
            }
            List<CommodityVO> md_orders = CreateMDOrders(orders);
            // In-progress orders are cloned from the MD copies rather than the raw orders, so they
            // carry the same recipe and the doubled beef.
            m_makingOrders = CreateMakingOrders(md_orders);

            base.SetOrders(md_orders);
        }

        private List<CommodityVO> CreateMDOrders(List<CommodityVO> orders)
        {
            List<CommodityVO> md_orders = new List<CommodityVO>();
            if (orders == null)
            {
                return md_orders;
            }

            // 全メニュー分回す
            foreach (var order in orders)
            {
                // MDFoodVOを作る
                CommodityVO food = new MDFoodVO();
                if ( food == null )
                {
                    // 見つからなかったら何もしない
                    continue;
                }

                food.SetRecipeMaster(order.GetRecipeMaster());
                // The copies start in PICK_OUT, the same state the in-progress clones are given.
                food.SetState(CommodityVO.EState.PICK_OUT);

                foreach (var master in order.GetAddedFoods())
                {
                    // 作る食材を全部追加してく
                    food.AddFoodMaster(master);

                    // ビックマックビーフを2つ追加する為
                    if (food.GetRecipeCode() == MDFoodVO.BIG_MAC_RECIPE_CODE)
                    {
                        // Each beef entry of a big-mac order is added once by the loop and once
                        // more here. An order listing one beef ends up with two.
                        if (master.GetBaseType() == MDFoodVO.BIG_MAC_BEAF_FOODSTUFF_TYPE)
                        {
                            food.AddFoodMaster(master);
                        }
                    }
                }
                md_orders.Add(food);
            }

            return md_orders;
        }

        /// <summary>
        /// Clones the MD orders into fresh objects set to PICK_OUT. A clone that comes back null is
        /// dropped, which shifts every later order down one slot.
        /// </summary>
        private List<CommodityVO> CreateMakingOrders(List<CommodityVO> orders )
        {
            List<CommodityVO> makingOrders = new List<CommodityVO>();
            if(orders == null)
            {
                return makingOrders;
            }

            foreach( var order in orders)
            {
                CommodityVO clone = order.Clone();
                if (clone == null)
                {
                    continue;
                }

                clone.SetState(CommodityVO.EState.PICK_OUT);
                makingOrders.Add(clone);
            }

            return makingOrders;
        }

        /// <summary>
        /// オーダーの総数を設定
        /// </summary>
        public void SetOrderNum(int num)
        {
            // An even count selects m_evenTargets and an odd count m_oddTargets; 4 orders give the
            // even set, 3 give the odd set.
            m_orderIsEven = (num % 2) == 0;
            m_currentTargets = m_orderIsEven ? m_evenTargets : m_oddTargets;
        }

        /// <summary>
        /// GameOjbectの取得
        /// </summary>
        public GameObject GetGameObject(int index)
        {
            // GetTargetCount is 0 when no target array is chosen, so every index returns null in
            // that state.
            if(index < 0 ||
                index >= GetTargetCount())
            {
                return null;
            }

            return m_currentTargets[index];
        }

        /// <summary>
        /// ターゲットの数を返す
        /// </summary>
        private int GetTargetCount()
        {
            if(m_currentTargets == null)
            {
                return 0;
            }
            return m_currentTargets.Length;
        }

        /// <summary>
        /// Builds the base image of the commodity, raises every sprite's sortingOrder by the given
        /// offset, then layers one image per added food on top.
        /// </summary>
        protected override GameObject CreateFood(CommodityVO commodity, int sortingOrder = 0, bool isDeliverySpace = false)
        {
            // 受け渡し用Prefab名
            string prefabName = commodity.GetPrefabName(isDeliverySpace);

            // うまく作れたかどうか
            GameObject target = CreateCookingGameObject(prefabName);
            if( target == null )
            {
                return null;
            }
            SetActive(target, true);

            // SortingOrderを変える
            SpriteRenderer[] targetSpriteRenderers = GetComponentsInChildren<SpriteRenderer>(target);
            foreach (var spriteRenderer in targetSpriteRenderers)
            {
                if(spriteRenderer == null)
                {
                    continue;
                }
                // The offset is added to each sprite's existing order, so relative layering inside
                // the prefab is kept.
                spriteRenderer.sortingOrder += sortingOrder;
            }

            // トッピングを重ねる
            AddFoodstuffImages(target, commodity, sortingOrder, isDeliverySpace);

            return target;
        }

        /// <summary>
        /// トッピングを重ねる
        /// </summary>
        private void AddFoodstuffImages(GameObject target, CommodityVO commodity, int order = 0, bool isDeliverySpace = false)
        {
            // Food i is placed under the child named "Position" with i zero-padded, so the order
            // of added foods decides where each topping sits.
            for (int i = 0; i < commodity.GetAddedFoods().Count; ++i)
            {
                AddFoodstuffImage(target, i, commodity, order, isDeliverySpace);
            }
        }

        /// <summary>
        /// 汎用食材のPrefabのパスを取得する
        /// </summary>
        private string GetCommonFoodstuffPrefabPath(FoodstuffMasterVO foodstuff, bool isDeliverySpace)
        {
            // 配送の場合はDeliveryのPrefabパスを返す
            if (isDeliverySpace)
            {
                // The two paths differ only in the last folder: "Delivery" when isDeliverySpace is
                // set, "State_3" otherwise.
                return "Prefab/Stage/" + foodstuff.GetShopName() + "/Foods/textures/base_" + Utils.ZeroPadding(foodstuff.GetBaseType()) + "/Delivery/";
            }
            return "Prefab/Stage/" + foodstuff.GetShopName() + "/Foods/textures/base_" + Utils.ZeroPadding(foodstuff.GetBaseType()) + "/State_3/";
        }

        /// <summary>
        /// 汎用食材の追加
        /// </summary>
        private void AddFoodstuffImage(GameObject target, int index, CommodityVO commodity, int order = 0, bool isDeliverySpace = false)
        {
            if (target == null)
            {
                return;
            }

            Transform transform = target.transform;
            // A prefab without a matching "Position" child simply gets no image for that food.
            Transform targetPosition = transform.FindChild( "Position" + Utils.ZeroPadding(index));
            if( targetPosition == null)
            {
                return;
            }

            // 受け渡し用Prefab名
            string prefabName = commodity.GetFoodPrefabName(index, isDeliverySpace);

            // うまく作れたかどうか
            GameObject food = CreateCookingGameObject(prefabName);
            if (food == null)
            {
                return;
            }
            SetActive(food, true);
            // Parented without keeping world position, so the food takes the anchor's placement.
            SetParent(food, targetPosition, false);

            // SortingOrderを変える
            SpriteRenderer[] targetSpriteRenderers = GetComponentsInChildren<SpriteRenderer>(food);
            if(targetSpriteRenderers == null)
            {
                return;
            }
            foreach (var spriteRenderer in targetSpriteRenderers)
            {
                // Same offset as the base image, so toppings keep their layering relative to it.
                spriteRenderer.sortingOrder += order;
            }
        }

        /// <summary>
        /// For a cookware holding an unfinished food, the not-match icon appears only if no slot
        /// can take it, and the base rollover is skipped. A finished food or a bare foodstuff goes
        /// through the base rollover first. After that, a foodstuff no slot can use also shows the
        /// icon.
        /// </summary>
        public override void Rollover( GameObject currentTarget)
        {
            if(currentTarget == null)
            {
                return;
            }

            BaseCookware cookware = currentTarget.GetComponent<BaseCookware>();
            CommodityVO food = cookware.GetFood();
            if(food != null)
            {
                if( !food.IsMatchRecipe())
                {
                    if (!CanAdd(food))
                    {
                        ShowNotMatchIcon(currentTarget);
                    }
                    return;
                }
            }

            base.Rollover(currentTarget);

            FoodstuffMasterVO foodstuff = cookware.GetFoodstuff();
            if( foodstuff == null)
            {
                return;
            }

            if( !CanAdd(foodstuff))
            {
                ShowNotMatchIcon(currentTarget);
            }
        }

        /// <summary>
        /// Walks slots and in-progress orders together, stopping at the shorter of the two. A miss
        /// particle is placed over each slot whose order has at least one food but still does not
        /// match its recipe.
        /// </summary>
        public override void Finish()
        {
            if (m_currentTargets == null)
            {
                return;
            }
            if(m_makingOrders == null)
            {
                return;
            }
            for(int i=0; i< m_currentTargets.Length; ++i)
            {
                if( i >= m_currentTargets.Length)
                {
                    return;
                }
                if (i >= m_makingOrders.Count)
                {
                    return;
                }
                CommodityVO makingOrder = m_makingOrders[i];
                if(makingOrder == null)
                {
                    continue;
                }
                if(makingOrder.GetAddedFoods().Count == 0)
                {
                    continue;
                }
                if(makingOrder.IsMatchRecipe())
                {
                    continue;
                }
                GameObject target = m_currentTargets[i];
                if(target == null)
                {
                    continue;
                }
                // 作り方を間違えたのでノットマッチアイコンではなくパーティクルを出す
                GameObject particle = CreatePrefab("Prefab/Stage/Common/Particle/MD_madeforyou_miss");
                particle.transform.position = target.transform.position;
            }
        }
    }
}
