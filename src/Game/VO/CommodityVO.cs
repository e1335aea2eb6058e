/*
 * Models one dish being put together and cooked: a base food, the foods added to it, a cooking
 * state and the recipe it is checked against. The virtual food accessors return empty defaults
 * here (no foods, no base food, empty prefab names, a null clone). The totals and checks (cost,
 * experience, add order, heating and delivery) work off whatever a subclass returns from
 * GetAddedFoods and GetBaseFood. The recipe master set through SetRecipeMaster is the only link to
 * the shop, so shop code, shop type, prefab path and recipe code fall back to empty, 0 or -1 until
 * it is set. SetState is the only writer of the state, and the Is and Can checks only read it.
 */
using Core;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;


namespace Game.VO
{
	public class CommodityVO
	{
		/// <summary>
		/// m_state starts at NORMAL, the first member, because it is never initialised.
		/// IsBeforeCooking is true only in NORMAL, IsAfterCooking and CanDelivery accept
		/// PROCESS_FINISH and PICK_OUT, and PROCESS_PREPARATION and FAILURE satisfy neither side.
		/// </summary>
		public enum EState
		{
			NORMAL,
			PROCESS_START,	//調理開始
			PROCESS_FINISH,	//調理終了
			PICK_OUT,		//トングでつかんだ

			PROCESS_PREPARATION,	//調理準備
			FAILURE,	// 失敗
		}

		//進行中のレシピを正解かどうか判定にしようされるのでこれはレシピマスタではない
		protected RecipeMasterVO	m_recipeMaster = null;
		private EState	m_state;



		public CommodityVO()
		{
		}

		public virtual string GetPrefabName(bool isDeliverySpace = false) { return string.Empty; }
		public virtual string GetDragPrefabPath() { return string.Empty; }
		public virtual string GetFoodPrefabName(int index, bool isDeliverySpace) { return string.Empty; }
		public virtual List<int> GetOptionTypes() { return new List<int>(); }
		public virtual List<FoodstuffMasterVO> GetAddedFoods() { return new List<FoodstuffMasterVO>(); }
		public virtual FoodstuffMasterVO GetBaseFood() { return null; }

		public virtual void AddFoodMaster(FoodstuffMasterVO master) {}
		public virtual bool IsDrink() { return false; }
		public virtual bool IsBonus() { return false; }
		/// <summary>
		/// Prefixes the shop type from the recipe's shop master, so with no recipe master this
		/// yields just "/foods".
		/// </summary>
		public virtual string GetAssetBundleName() { return GetShopType() + "/foods"; }

		
		public void SetRecipeMaster(RecipeMasterVO value) { m_recipeMaster = value; }
		public RecipeMasterVO GetRecipeMaster() { return m_recipeMaster; }
		public void SetState(EState value) { m_state = value; }
		public EState GetState() { return m_state; }
		
		/// <summary>
		/// Sums the cost of every added food; the base GetAddedFoods gives an empty list, so the
		/// default result is 0.
		/// </summary>
		public int GetCost()
		{
			int cost = 0;
			foreach (var food in GetAddedFoods())
			{
				cost += food.GetCost();
			}
			return cost;
		}

		/// <summary>
		/// Same summing as GetCost, over each added food's experience.
		/// </summary>
		public int GetGainExp()
		{
			int bonus = 0;
			foreach (var food in GetAddedFoods())
			{
				bonus += food.GetGainExp();
			}
			return bonus;
		}

		public bool IsHeating() { return m_state == EState.PROCESS_START; }
		public bool IsFailure() { return m_state == EState.FAILURE; }

		/// <summary>
		/// Matches on base type, so two foodstuff masters that share a base type count as the same
		/// food.
		/// </summary>
		public bool HaveFoodstuff(int foodstuffType)
		{
			var addeds = GetAddedFoods();
			if (addeds == null) { return false; }
			foreach (var added in GetAddedFoods()) {
				if (added.GetBaseType() == foodstuffType) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// -1 stands for no base food; HaveBaseFoodstuff then searches the added foods for type -1.
		/// </summary>
		public virtual int GetBaseType()
		{
			var master = GetBaseFood();
			if (master == null) { return -1; }
			return master.GetBaseType();
		}

		public int GetBaseLevel()
		{
			var master = GetBaseFood();
			if (master == null) { return -1; }
			return master.GetLevel();
		}

		public bool HaveFoodstuff(FoodstuffMasterVO foodstuff)
		{
			return HaveFoodstuff(foodstuff.GetBaseType());
		}

		public bool HaveBaseFoodstuff()
		{
			return HaveFoodstuff(GetBaseType());
		}

		public int GetFoodCount()
		{
			var addeds = GetAddedFoods();
			if (addeds == null) { return 0; }
			return addeds.Count; 
		}

		/// <summary>
		/// False without a recipe master; otherwise the recipe decides whether the added foods
		/// match.
		/// </summary>
		public virtual bool IsMatchRecipe()
		{
			if (m_recipeMaster == null) { return false; }
			return m_recipeMaster.IsMatch(GetAddedFoods());
		}
		
		public bool IsBeforeCooking()
		{
			return m_state == EState.NORMAL;
		}
		
		public bool IsAfterCooking()
		{
			return m_state == EState.PROCESS_FINISH || m_state == EState.PICK_OUT;
		}

		/// <summary>
		/// Only a NORMAL commodity can heat. The added foods are checked in list order: a
		/// process-single food that is the only food allows heating at once, while a not-process
		/// food blocks it. Otherwise every process-base food of the recipe must be among the added
		/// foods, so reaching that loop needs a recipe master. Example: [A] with A process-single
		/// gives true without the recipe; [A, B] with B not-process gives false.
		/// </summary>
		public bool CanHeat()
		{
			if (!IsBeforeCooking()) { return false; }

			foreach (var food in GetAddedFoods()) {
				if (food.IsProcessSingle() && GetAddedFoods().Count == 1) {
					// タイプが同時調理
					// マスタの工程が専用調理
					return true;
				}
				if (food.IsNotProcess()) {
					return false;
				}
			}

			foreach (var recipeFood in GetRecipeMaster().GetFoodstuffs())
			{
				if (recipeFood.IsProcessBase() && !ContainFoodstuff(recipeFood))
				{
					return false;
				}
			}
			
			return true;
		}

		public bool CanDelivery()
		{
			return m_state == EState.PROCESS_FINISH || m_state == EState.PICK_OUT;
		}

		/// <summary>
		/// Highest add order among the added foods, 0 when there are none; the CheckAddOrder
		/// overloads compare against this value.
		/// </summary>
		public int GetAddOrder()
		{
			var addeds = GetAddedFoods();
			int order = 0;
			if (addeds == null) { return order; }
			
			foreach (var food in addeds)
			{
				order = Mathf.Max(order, food.GetAddOrder());
			}
			return order;
		}

		public bool CheckAddOrder(CommodityVO commodity)
		{
			if (commodity == null) { return false; }
			return CheckAddOrder(commodity.GetAddOrder());
		}

		public bool CheckAddOrder(FoodstuffMasterVO foodstuff)
		{
			if (foodstuff == null) { return false; }
			return CheckAddOrder(foodstuff.GetAddOrder());
		}

		/// <summary>
		/// Accepts the current highest order, the next one, or 0, which passes at any current
		/// order. Example: current order 2 accepts 0, 2 and 3 and rejects 1 and 4.
		/// </summary>
		public bool CheckAddOrder(int addOrder)
		{
			var curOrder = GetAddOrder();
			// 同じタイプか、次のタイプか、
			return curOrder == addOrder || curOrder + 1 == addOrder || addOrder == 0;
		}

		protected string GetCommodityPrefabPath()
		{
			var shopMaster = GetShopMaster();
			if (shopMaster == null) { return string.Empty; }
			
			return "Prefab/Stage/" + shopMaster.GetShopType() + "/Foods";
		}

		protected string GetCommodityPrefabName()
		{
			var foodMaster = GetBaseFood();
			if (foodMaster == null) { return string.Empty; }
			
			return GetCommodityPrefabName(foodMaster.GetBaseType(), foodMaster.GetLevel());
		}
		
		/// <summary>
		/// Puts "Food_" before the type and the level, each passed to Core.Utils.ZeroPadding with
		/// width 2; the overload above feeds it the base food's type and level.
		/// </summary>
		protected string GetCommodityPrefabName(int type, int level)
		{
			return "Food_" + Core.Utils.ZeroPadding(type, 2) + "_" + Core.Utils.ZeroPadding(level, 2);
		}

		/// <summary>
		/// Virtual so a subclass can supply the shop another way; by default the shop comes from
		/// the recipe master and is null without one.
		/// </summary>
		protected virtual ShopMasterVO GetShopMaster()
		{
			if (m_recipeMaster == null) { return null; }
			return m_recipeMaster.GetShopMaster();
		}

		public int GetShopCode()
		{
			var master = GetShopMaster();
			if (master == null) { return 0; }
		
			return master.GetCode();
		}

		protected string GetShopType()
		{
			var master = GetShopMaster();
			if (master == null) { return string.Empty; }
			return master.GetShopType(); 
		}

		public int GetRecipeCode()
		{
			return m_recipeMaster == null ? -1 :m_recipeMaster.GetCode();
		}

		/// <summary>
		/// True for an empty list; otherwise every listed base type must be among the added foods.
		/// </summary>
		public bool ContainFoodstuffs(List<FoodstuffMasterVO> foodstuffs)
		{
			foreach (var food in foodstuffs)
			{
				if (!ContainFoodstuff(food.GetBaseType()))
				{
					return false;
				}
			}
			return true;
		}
		
		public bool ContainFoodstuff(FoodstuffMasterVO foodstuff)
		{
			return ContainFoodstuff(foodstuff.GetBaseType());
		}

		public virtual bool ContainFoodstuff(int type)
		{
			var addeds = GetAddedFoods();
			if (addeds == null) { return false; }
			
			return addeds.Exists(a => a.GetBaseType() == type);
		}

		public bool ContainRecipe(FoodstuffMasterVO foodstuff)
		{
			if (foodstuff == null) { return false; }
			return ContainRecipe(foodstuff.GetBaseType());
		}

		public bool ContainRecipe(int type)
		{
			if (m_recipeMaster == null) { return false; }
			return m_recipeMaster.ContainFoodstuff(type);
		}

		public bool ContainRecipe(List<FoodstuffMasterVO> foodstuffs)
		{
			if (foodstuffs == null) { return false; }
			return m_recipeMaster.ContainFoodstuffs(foodstuffs);
		}

		public bool ContainRecipe(List<int> type)
		{
			if (m_recipeMaster == null) { return false; }
			return m_recipeMaster.ContainFoodstuffs(type);
		}

		/// <summary>
		/// The base class returns null, so a copy comes only from an override.
		/// </summary>
		public virtual CommodityVO Clone()
		{
			return null;
		}

		/// <summary>
		/// Falls back to a zero offset here, and to unit scale in GetDragScale, when there is no
		/// base food.
		/// </summary>
		public Vector2 GetDragOffset() {
			var food = GetBaseFood();
			if (food == null) { return Vector2.zero; }
			return food.GetDragOffset();
		}

		public Vector3 GetDragScale() {
			var food = GetBaseFood();
			if (food == null) { return Vector3.one; }
			return food.GetDragScale();
		}
	}
}
