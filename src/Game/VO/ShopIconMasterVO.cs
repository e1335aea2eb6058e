/*
 * Describes one shop icon as a trophy. It overrides TrophyMasterVO's identity, level and
 * asset-path methods so that gallery and level-select screens can load its prefabs. Every path is
 * built from the shop code and level, each zero padded to two digits in the format the inline
 * samples show.
 */
using System;

using UnityEngine;

using Core;


namespace Game.VO
{
    public class ShopIconMasterVO : TrophyMasterVO
    {
        [Serializable]
        public struct Data
        {
            public int code;
            public string name;
            public int shop_code;
            public int group_type;
            public int x_coordinate;
            public int y_coordinate;
            public int level;
            public string note;
        }

        [Serializable]
        public struct Response
        {
            public Data[] shop_icon_masters;
        }

        private Data m_data;

		public ShopIconMasterVO(Data data)
        {
            m_data = data;
        }

        public override int GetCode()
        {
            return m_data.code;
        }

        public override string GetName()
        {
            return m_data.name;
        }

        public int GetShopCode()
        {
            return m_data.shop_code;
        }

        public override int GetGroupType()
        {
            return m_data.group_type;
        }

        public override int GetLevel()
        {
            return m_data.level;
        }

        public float GetRearDisplayRate()
        {
            // Always 0 for shop icons.
            return 0f;
        }
        
        public override int GetTrophyType()
        {
            return (int)TrophyVO.ETrophyType.SHOP_ICON;
        }

        /// <summary>
        /// For example, shop code 7 gives shop_icon/07, the same name ShopMasterVO.GetAssetBundle
        /// builds for that shop.
        /// </summary>
        public override string GetListAssetBundleName()
        {
            // 100												//プレフィックス
            return "shop_icon/" + GetShopCode().ZeroPadding(2);	//0 ～ 1桁目		//店舗コード
        }

        /// <summary>
        /// For example, shop 1 at level 1 gives Prefab/Gallery/ShopIcons/Shop_01_01.
        /// GetListPrefabPath differs only by its Shop_List_ prefix.
        /// </summary>
        public override string GetPrefabPath()
        {
            // Prefab/Gallery/ShopIcons/Shop_01_01	//プレフィックス
            return "Prefab/Gallery/ShopIcons/" +
                   "Shop_" +
                   GetShopCode().ZeroPadding(2) +	//1 ～ 2桁目		//店舗コード
                   "_" +
                   GetLevel().ZeroPadding(2);		//3 ～ 4桁目		//カテゴリーコード
        }

        public override string GetListPrefabPath()
        {
            // Prefab/Gallery/ShopIcons/Shop_List_01_01	//プレフィックス
            return "Prefab/Gallery/ShopIcons/" +
                   "Shop_List_" +
                   GetShopCode().ZeroPadding(2) +		//1 ～ 2桁目		//店舗コード
                   "_" +
                   GetLevel().ZeroPadding(2);        //3 ～ 4桁目		//カテゴリーコード
        }

        public string GetSelectLevelWindowPrefabPath()
        {
            // Prefab/SelectLevel/ShopIcon/Window/Shop_01_01	//プレフィックス
            return "Prefab/SelectLevel/ShopIcon/Window/" +
                   "Shop_" +
                   GetShopCode().ZeroPadding(2) +		//1 ～ 2桁目		//店舗コード
                   "_" +
                   GetLevel().ZeroPadding(2);        //3 ～ 4桁目		//カテゴリーコード
        }

        public bool IsNotReward()
        {
            // Returns false when no achievement master is attached. Returns true only when it
            // gives neither coins nor exp, so a reward of coins alone keeps the result false.
            AchievementMasterVO achievementMaster = GetAchievementMaster();
            if (achievementMaster == null) return false;

            return (achievementMaster.GetRewardCoin() == 0) &&
                   (achievementMaster.GetRewardExp() == 0);
        }

        public override int GetDisplayOrder()
        {
            // Display order is group_type, the same value GetGroupType returns.
            return m_data.group_type;
        }
    }
}
