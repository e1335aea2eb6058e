/*
 * Represents a bonus food commodity that starts in the PICK_OUT state and carries a single
 * foodstuff master plus its shop master. The overrides make that one food the base food, the only
 * added food and the recipe match, and they place its prefabs under a Bonuses folder.
 */
using System.Collections.Generic;

namespace Game.VO
{
	/// <summary>
	/// ボーナス食材の商品.
	/// </summary>
	public class BonusFoodVO : CommodityVO
	{
		/// コンストラクタ
		public BonusFoodVO()
			: base()
		{
			this.SetState(EState.PICK_OUT);
		}

		public void SetShopMaster(ShopMasterVO value)
		{
			m_shopMaster = value;
		}
		public override void AddFoodMaster(FoodstuffMasterVO value)
		{
			// Replaces the stored food rather than appending, so only the last food set is kept.
			m_foodstuffMaster = value;
		}

		public override List<FoodstuffMasterVO> GetAddedFoods()
		{
			var foodMasters = new List<FoodstuffMasterVO>();
			// The list always has exactly one entry, which is null if no food has been set.
			foodMasters.Add(m_foodstuffMaster);
			return foodMasters;
		}


		public override bool IsBonus()
		{
			return true;
		}

		public override string GetPrefabName(bool isDeliverySpace = false)
		{
			var food = GetBaseFood();

			if (food == null) { return string.Empty; }
			return GetPrefabDirectoryPath(isDeliverySpace) + this.GetCommodityPrefabName();
		}

		private string GetPrefabDirectoryPath(bool isDeliverySpace)
		{
			// With isDeliverySpace true, the directory is the commodity prefab path followed by
			// "/Bonuses/Delivery/".
			return GetCommodityPrefabPath() + "/Bonuses/" + (isDeliverySpace ? "Delivery/" : string.Empty);
		}

		public override FoodstuffMasterVO GetBaseFood()
		{
			return m_foodstuffMaster;
		}

		protected override ShopMasterVO GetShopMaster()
		{
			return m_shopMaster;
		}

		public override bool IsMatchRecipe()
		{
			return (m_foodstuffMaster != null);
		}

		public int GetChargePrice()
		{
			if (m_shopMaster == null) { return 0; }
			return m_shopMaster.GetRechargePrice();
		}

		private FoodstuffMasterVO m_foodstuffMaster;
		private ShopMasterVO m_shopMaster;
	}
}
