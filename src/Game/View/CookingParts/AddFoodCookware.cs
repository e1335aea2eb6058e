/*
 * Base class for cookware that accepts food. Its add and query methods all answer false and
 * TouchEnded reports no drop, so subclasses override what they support. CreateFood and
 * CreateDragFood build a commodity's prefab and assign sorting orders in three passes. First come
 * the prefab's sprite renderers, then its numbered accessory children, then one foodstuff prefab
 * per added food, attached under its numbered position child. Each pass starts from the counter
 * left by the previous one, so the layers stack in that order.
 */
using UnityEngine;
using System.Collections.Generic;
using Core;
using Game.Lib;
using Game.Common;
using Game.VO;


namespace Game.View.CookingParts
{
    public class AddFoodCookware : BaseCookware
    {
		//新しい食材をいれたか
		[SerializeField]
		protected bool m_isAdded = false;
		
		public virtual bool AddFood(CommodityVO food) {
            return false;
        }

		public virtual bool AddFoodstuff(FoodstuffMasterVO master) {
			return false;
		}
		
		public virtual bool CanAdd(CommodityVO food) {
			return false;
		}

		public virtual bool CanAdd(FoodstuffMasterVO addFood) {
			return false;
		}

		public virtual bool ExistFood() {
			return false;
		}
		
        protected override void Start()
        {
            base.Start();
        }

        protected override void Update()
        {
            base.Update();
        }

        public override void TouchBegan(Vector2 touchPos)
        {
            base.TouchBegan(touchPos);
        }

        public override void TouchMoved(Vector2 touchPos) 
        {
            base.TouchMoved(touchPos);
        }
        
        /// <summary>
        /// Does not call the base handler and reports that nothing was dropped.
        /// </summary>
        public override bool TouchEnded(Vector2 touchPos, List<GameObject> drops)
        {
            return false;
        }

        /// <summary>
        /// Example: starting at 10 with three renderers, they receive 10, 11 and 12. Two
        /// accessories then take 13 and 14, and the added foodstuffs start from 15.
        /// </summary>
        protected virtual GameObject CreateFood(CommodityVO commodity, int sortingOrder = 0, bool isDeliverySpace = false)
        {
			string prefabName = commodity.GetPrefabName(isDeliverySpace);
			GameObject target = CreateCookingGameObject(prefabName);
			if (target == null){
                return null;
            }

            SetActive(target, true);

            SpriteRenderer[] renderers = MyMonoBehaviour.GetComponentsInChildren<SpriteRenderer>(target, false);
            foreach (SpriteRenderer renderer in renderers)
            {
                if (renderer != null){
                    renderer.sortingOrder = sortingOrder;
                    sortingOrder++;
                }
            }

            sortingOrder += SortAccessory(target, sortingOrder);
            AddFoodstuffImages(target, commodity, sortingOrder, isDeliverySpace);

            return target;
        }

        protected GameObject CreateDragFood(CommodityVO commodity, int sortingOrder = 0)
        {
            string prefabName = commodity.GetDragPrefabPath();
            // A commodity without a drag prefab path yields no drag object.
            if ( string.IsNullOrEmpty(prefabName) ){
                return null;
            }
            GameObject target = CreateCookingGameObject(prefabName);
            if (target == null){
                return null;
            }

            SetActive(target, true);

            SpriteRenderer[] renderers = MyMonoBehaviour.GetComponentsInChildren<SpriteRenderer>(target, false);
            foreach (SpriteRenderer renderer in renderers){
                if (renderer != null){
                    renderer.sortingOrder = sortingOrder;
                    sortingOrder++;
                }
            }

            sortingOrder += SortAccessory(target, sortingOrder);
            // Foodstuff prefab names are requested here with isDeliverySpace left at false.
            AddFoodstuffImages(target, commodity, sortingOrder);

            return target;
        }

        /// <summary>
        /// Walks the Accessory children by increasing padded index until the first missing one, so
        /// a gap in the numbering ends the search. The i-th child's renderer gets sortingOrder + i.
        /// Returns how many children were found, so the caller can move its counter past them.
        /// </summary>
        private int SortAccessory(GameObject food, int sortingOrder)
        {
            if (food == null){
                return 0;
            }

            int i = 0;
            while (true)
            {
                Transform accessory = food.transform.FindChild("Accessory_" + Utils.ZeroPadding(i, 2));
                if (accessory == null){
                    return i;
                }

                SpriteRenderer renderer = accessory.GetComponent<SpriteRenderer>();
                if(renderer != null){
                    renderer.sortingOrder = sortingOrder + i;
                }

                i++;
            }        
        }


		private void AddFoodstuffImages(GameObject target, CommodityVO commodity, int order = 0, bool isDeliverySpace = false) {
			// One image per added food, each matched to the Position child with the same index.
			for (int i = 0; i < commodity.GetAddedFoods().Count; i++) {
				AddFoodstuffImage(target, i, commodity, order, isDeliverySpace);
			}
		}

		private void AddFoodstuffImage(GameObject target, int index, CommodityVO commodity, int order = 0, bool isDeliverySpace = false) {
			if (target == null) {
				return;
			}

			Transform parent = target.transform;
            Transform t = parent.FindChild("Position" + Utils.ZeroPadding(index, 2));
			// A food without a matching Position child, or whose prefab cannot be created, is
			// skipped without error.
			if (t == null){
                return;
            }

            string addPrefabName = commodity.GetFoodPrefabName(index, isDeliverySpace);
            GameObject foodstuff = CreateCookingGameObject(addPrefabName);
			if (foodstuff == null){
                return;
            }
            SetActive(foodstuff, true);
            SetParent(foodstuff, t, false);
            
			SpriteRenderer[] foodstuffs = MyMonoBehaviour.GetComponentsInChildren<SpriteRenderer>(foodstuff, false);
			if (foodstuffs == null) {
                return;
            }
			foreach (SpriteRenderer renderer in foodstuffs) {
				// With master order, every renderer of the foodstuff gets order + index, so
				// foodstuff 1 at order 15 draws at 16. Otherwise the prefab's own order is offset,
				// so a renderer authored at 2 becomes 17.
				if (this.UseMasterOrder(commodity)) {
					renderer.sortingOrder = order + index;
				} else {
					renderer.sortingOrder += order;
				}
			}
		}


		/// <summary>
		/// True only for shop codes 2, 3, 6, 7, 8 and 9; any other code keeps the prefab's authored
		/// orders offset by the base order.
		/// </summary>
		private bool UseMasterOrder(CommodityVO commodity) {
			if (commodity.GetShopCode() == 2) {
				return true;
			}
			if (commodity.GetShopCode() == 3) {
				return true;
			}
			if (commodity.GetShopCode() == 6) {
				return true;
			}
			if (commodity.GetShopCode() == 7) {
				return true;
			}
			if (commodity.GetShopCode() == 8) {
				return true;
			}
			if (commodity.GetShopCode() == 9) {
				return true;
			}
			return false;
		}


        public virtual bool IsCompletedRecipe()
        {
            return false;
        }
    }
}
