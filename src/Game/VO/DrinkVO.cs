/*
 * Represents a drink as a commodity with exactly one foodstuff: AddFoodMaster replaces it rather
 * than adding, and both GetAddedFoods and GetBaseFood return that single entry.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Game.VO
{
    public class DrinkVO : CommodityVO
    {
        private FoodstuffMasterVO m_foodstuff;

        //--------------------------------------
        // ■料理オブジェクト
        //--------------------------------------
        public DrinkVO() { }

        public override void AddFoodMaster(FoodstuffMasterVO master)
        {
            m_foodstuff = master;
        }

		public override string GetPrefabName( bool isDeliverySpace = false )
		{
			return GetPrefabDirectoryPath(isDeliverySpace) + GetCommodityPrefabName();
		}

		//プレハブのディレクトリパスの取得
		private string GetPrefabDirectoryPath(bool isDeliverySpace)
		{
			// Delivered drinks share one folder; otherwise the folder comes from the numeric
			// state, so state 2 gives "/Drinks/State_2/".
			if (isDeliverySpace)
			{
				//届いている際のドリンク
				return GetCommodityPrefabPath() + "/Drinks/" + "Delivery/";
			}
			//カウンター上のテーブルトレ上に存在している
			return GetCommodityPrefabPath() + "/Drinks/" + "State_" + (int)GetState() + "/";
		}

        public override List<FoodstuffMasterVO> GetAddedFoods()
        {
            return new List<FoodstuffMasterVO>() { m_foodstuff };
        }

        public override FoodstuffMasterVO GetBaseFood()
        {
            return m_foodstuff;
        }

        public override bool IsDrink()
        {
            return true;
        }

        /// <summary>
        /// Only the recipe master is copied, not the foodstuff, so the clone's GetBaseFood is null
        /// until AddFoodMaster is called.
        /// </summary>
        public override CommodityVO Clone()
        {
            DrinkVO vo = new DrinkVO();
            vo.SetRecipeMaster(this.m_recipeMaster);

            return vo;
        }
    }
}
