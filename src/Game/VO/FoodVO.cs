/*
 * Represents a prepared dish built from several foodstuffs. AddFoodMaster keeps the added
 * foodstuffs unique and ordered by prefab order, and that list drives the type queries and prefab
 * paths. Prefab paths combine the shop type from the shop master with the failure flag, the
 * delivery flag and the numeric state. Exchange-type toppings are left out of the visible pieces
 * and only change the base texture name. The foodstuff texture paths read the shop master
 * directly, so it must be available.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Game.VO
{
    public class FoodVO : CommodityVO
    {
		/// <summary>
		/// Kept sorted from highest to lowest prefab order after each add.
		/// </summary>
		protected List<FoodstuffMasterVO> m_addedFoodStuffs = new List<FoodstuffMasterVO>();

        //--------------------------------------
        // ■料理オブジェクト
        //--------------------------------------
        public FoodVO() { }

        public override void AddFoodMaster(FoodstuffMasterVO food)
        {
            m_addedFoodStuffs.Add(food);
            m_addedFoodStuffs = Core.Utils.Unique(m_addedFoodStuffs);
            // The comparer subtracts a from b, which gives a descending order: prefab orders 3, 1,
            // 2 end up as 3, 2, 1.
            m_addedFoodStuffs.Sort((a, b) => b.GetPrefabOrder() - a.GetPrefabOrder());
        }

        public override List<FoodstuffMasterVO> GetAddedFoods()
		{
			// Returns a copy, so callers cannot reorder or change the stored list.
			return new List<FoodstuffMasterVO>(m_addedFoodStuffs);
        }

        public override FoodstuffMasterVO GetBaseFood()
        {
            if (m_recipeMaster == null) { return null; }

            return m_recipeMaster.GetBaseFood();
        }

        public List<int> GetFoodTypes()
        {
            List<int> types = new List<int>();
            foreach (FoodstuffMasterVO foodstuff in m_addedFoodStuffs)
            {
                if (foodstuff == null) { continue; }

                types.Add(foodstuff.GetBaseType());
            }
            return types;
        }

        public override List<int> GetOptionTypes()
        {
            List<int> types = new List<int>();
            foreach (FoodstuffMasterVO foodstuff in m_addedFoodStuffs)
            {
                if (foodstuff == null) { continue; }

                // Only foodstuffs whose base type differs from the dish's own base type count as
                // options, so the base ingredient is excluded.
                if (this.GetBaseType() != foodstuff.GetBaseType())
                {
                    types.Add(foodstuff.GetBaseType());
                }
            }
            return types;
        }

		//プレハブ名の取得
		public override string GetPrefabName(bool isDeliverySpace = false)
        {
            List<FoodstuffMasterVO> foods = m_addedFoodStuffs.FindAll(a => !a.IsToppingTypeExchange());

            // The suffix is the visible foodstuff count minus one: three non-exchange foodstuffs
            // give 2, padded to two digits.
            int count = foods.Count - 1;
			// A single processed foodstuff uses its own type-and-level prefab instead of the
			// numbered dish prefab.
			if ( IsSingle() ) { 

				return GetCommonFoodPrefabPath(isDeliverySpace) + GetCommodityPrefabName(foods[0].GetBaseType(), foods[0].GetLevel());
            }
			return GetCommonFoodPrefabPath(isDeliverySpace) + GetCommodityPrefabName() + "_" + Core.Utils.ZeroPadding(count, 2);
        }

		//共通パスを取得
		private string GetCommonFoodPrefabPath(bool isDeliverySpace)
		{
			ShopMasterVO shopMaster = GetShopMaster();
			if( shopMaster == null ){ return string.Empty; }

			//失敗なら優先
			if (IsFailure())
			{
				// Failure takes precedence over delivery here, unlike
				// GetCommonFoodstuffPrefabPath, which checks delivery first.
				return "Prefab/Stage/" + shopMaster.GetShopType() + "/" + "Foods/Failure/";
			}

			if (isDeliverySpace)
			{
				//配布中
				return "Prefab/Stage/" + shopMaster.GetShopType() + "/" + "Foods/Delivery/";
			}
			//店内
			return "Prefab/Stage/" + shopMaster.GetShopType() + "/" + "Foods/" + "State_" + (int)GetState() + "/";
		}

		public override string GetDragPrefabPath()
		{
			ShopMasterVO shopMaster = GetShopMaster();
			if( shopMaster == null ){ return string.Empty; }

			string baseTypePadding = Core.Utils.ZeroPadding( GetBaseType(), 2 );
			int baseLevel = GetBaseFood().GetLevel();

			string commonPath = "Prefab/Stage/" + shopMaster.GetShopType() + "/" + "Foods/textures/base_" + baseTypePadding + "/drag/";
			string fileName = "Foodstuff_" + baseTypePadding + "_" + Core.Utils.ZeroPadding( baseLevel, 2 );

			// A failed dish reads the same file name from a failure subfolder.
			if( IsFailure() ){
				return commonPath + "failure/" + fileName;
			}

			return commonPath + fileName;
		}

        //単品の料理か判断
		private bool IsSingle()
		{
            if (m_addedFoodStuffs.Count != 1) { return false; }
            if (m_addedFoodStuffs[0] == null) { return false; }
			if (!m_addedFoodStuffs[0].IsProcessSingle()) { return false; }
            // A lone foodstuff whose base type differs from the recipe's is single; one with the
            // same base type is single only when the recipe itself has one foodstuff.
            if (m_addedFoodStuffs[0].GetBaseType() != m_recipeMaster.GetBaseType()) { return true; }
            if (m_recipeMaster.GetFoodstuffs().Count == 1) { return true; }
            return false;
		}

        public override string GetFoodPrefabName(int index, bool isDeliverySpace)
        {
            if (m_recipeMaster == null) { return string.Empty; }
            // The bound is checked on the list without exchange toppings, where the index is
            // used.

			var foodstuffs = m_addedFoodStuffs.FindAll(a => a.GetToppingType() != FoodstuffMasterVO.ToppingType.EXCAHNGE);
            if (foodstuffs.Count < index + 1) { return string.Empty; }
			FoodstuffMasterVO foodstuff = foodstuffs[index];
            if (foodstuff == null) { return string.Empty; }

            int type = foodstuff.GetBaseType();
			int level = foodstuff.GetLevel();

			int recipeType = m_recipeMaster.GetBaseType ();

			//ベーステキスチャの判断
			var exchangedFoodstuffs = m_addedFoodStuffs.FindAll(a => a.GetToppingType() == FoodstuffMasterVO.ToppingType.EXCAHNGE);
			// When an exchange topping is present, the piece of the recipe's base type gets the
			// first exchange topping's base type appended, so its texture shows the swap.
			if (exchangedFoodstuffs.Count > 0 && type == recipeType)
			{
				//コスト差し替えあり
				int exchangedType = exchangedFoodstuffs [0].GetBaseType ();
				return GetCommonFoodstuffPrefabPath(isDeliverySpace) + "Foodstuff_" + Core.Utils.ZeroPadding(type, 2) + "_" + Core.Utils.ZeroPadding(level, 2) + "_" + Core.Utils.ZeroPadding(exchangedType, 2);
			}

			return GetCommonFoodstuffPrefabPath(isDeliverySpace) + "Foodstuff_" + Core.Utils.ZeroPadding(type, 2) + "_" + Core.Utils.ZeroPadding(level, 2);

        }

		protected string GetCommonFoodstuffPrefabPath(bool isDeliverySpace)
		{
			if (isDeliverySpace)
			{
				return "Prefab/Stage/" + GetShopMaster().GetShopType() + "/" + "Foods/" + "textures/base_" + Core.Utils.ZeroPadding(GetBaseType(), 2) + "/" + "Delivery/";
			}
			if (IsFailure())
			{
				return "Prefab/Stage/" + GetShopMaster().GetShopType() + "/" + "Foods/" + "textures/base_" + Core.Utils.ZeroPadding(GetBaseType(), 2) + "/" + "Failure/";
			}
			return "Prefab/Stage/" + GetShopMaster().GetShopType() + "/" + "Foods/" + "textures/base_" + Core.Utils.ZeroPadding(GetBaseType(), 2) + "/" + "State_" + (int)GetState() + "/";
		}

		/// <summary>
		/// Only the recipe master is copied, so the clone starts with no added foodstuffs.
		/// </summary>
		public override CommodityVO Clone()
		{
			FoodVO vo = new FoodVO();
			vo.SetRecipeMaster(this.m_recipeMaster);
			return vo;
		}
	}
}
