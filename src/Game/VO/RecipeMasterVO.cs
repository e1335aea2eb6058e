/*
 * Represents one recipe: a base type, a comma list of topping types and a prefab name, plus a list
 * of FoodstuffMasterVO objects and a shop master attached from outside. The matching methods
 * compare food base types against that attached list. IsMatch requires the same count and then
 * delegates to ContainFoodstuffs, which checks each given type with ContainFoodstuff.
 * GetOptionFoodTypes parses stuff_types on every call, and IsOwnFoodstuff and GetOptionFoods
 * filter with its result.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using Core;


namespace Game.VO
{
    public class RecipeMasterVO
    {
        [Serializable]
        public struct Data
        {
            public int code;
            public int shop_code; // 店舗コード
            public int base_type; // ベースの種類
            public string stuff_types; // カンマ区切り トッピングの種類
            public string prefab_name; // 生成するファイル名 
            public int recipe_type;
        }

        [Serializable]
        public struct Response
        {
            public Data[] recipe_masters;
        }

        private Data m_data;

        /// <summary>
        /// Public flag that this class never reads or writes itself.
        /// </summary>
        public bool IsHeat;

		/// <summary>
		/// Called with no argument, every numeric field is 0 and the strings are null.
		/// GetOptionFoodTypes then returns an empty list because of its null check.
		/// </summary>
		public RecipeMasterVO(Data data = default(Data))
        {
            m_data = data;
        }

        /// <summary>
        /// Starts empty. SetFoodstuffs replaces this reference with the caller's list rather than
        /// copying it.
        /// </summary>
        List<FoodstuffMasterVO> m_foods = new List<FoodstuffMasterVO>();

        public void SetFoodstuffs(List<FoodstuffMasterVO> foods)
        {
            m_foods = foods;
        }

        ShopMasterVO m_shopMaster;

        public void SetShopMaster(ShopMasterVO master)
        {
            m_shopMaster = master;
        }

        public ShopMasterVO GetShopMaster()
        {
            return m_shopMaster;
        }

        public List<FoodstuffMasterVO> GetFoodstuffs()
        {
            return m_foods;
        }

        public int GetCode()
        {
            return m_data.code;
        }

        /// <summary>
        /// 店舗コード
        /// </summary>
        public int GetShopCode()
        {
            return m_data.shop_code;
        }

        /// <summary>
        /// ベースタイプ
        /// </summary>
        public int GetBaseType()
        {
            return m_data.base_type;
        }

        public FoodstuffMasterVO GetBaseFood()
        {
            // Returns the first attached food whose base type equals base_type, or null if none
            // does.
            foreach (FoodstuffMasterVO foodstuff in m_foods)
            {
                if (foodstuff.GetBaseType() == GetBaseType())
                {
                    return foodstuff;
                }
            }

            return null;
        }

        public FoodstuffMasterVO GetFood(int index)
        {
            // Returns null when index is past the end. For example, with two foods, index 1 gives
            // the second food and index 2 gives null.
            if (m_foods.Count < index + 1)
            {
                return null;
            }

            return m_foods[index];
        }


        public List<int> GetOptionFoodTypes()
        {
            List<int> foodTypes = new List<int>();
            if(m_data.stuff_types != null){
                // Empty pieces, from ",," or a trailing comma, are skipped. A non-numeric piece
                // makes Int32.Parse throw.
                foreach (string stuff in m_data.stuff_types.Split(','))
                {
                    if (stuff.Length > 0)
                        foodTypes.Add(Int32.Parse(stuff));
                }                
            }

            // List.Remove drops only the first 0. For example, "3,,0,5" parses to 3,0,5 and is
            // returned as 3,5.
            foodTypes.Remove(0);
            return foodTypes;
        }

        /// カンマ区切り トッピングの種類 がもっているかどうか。
        public bool IsOwnFoodstuff(int type)
        {
            // Parses stuff_types again on each call and compares by plain integer equality.
            var foodstuffs = GetOptionFoodTypes();

            foreach (var foodType in foodstuffs)
            {
                if (type == foodType)
                {
                    return true;
                }
            }

            return false;
        }

        /// カンマ区切り トッピングの種類 
        /// オブジェクトで取る
        public List<FoodstuffMasterVO> GetOptionFoods()
        {
            var optionFoodTypes = GetOptionFoodTypes();

            var optionFoods = new List<FoodstuffMasterVO>();
            // Keeps the attached foods, in list order, whose base type appears among the option
            // types. A type that is listed but not attached yields nothing.
            foreach (var foodstuff in m_foods)
            {
                if (optionFoodTypes.IndexOf(foodstuff.GetBaseType()) != -1)
                {
                    optionFoods.Add(foodstuff);
                }
            }
            return optionFoods;
        }

        public string GetPrefabName()
        {
            return m_data.prefab_name;
        }

       

        public bool IsMatch(RecipeMasterVO recipeMaster)
        {
            // Two recipes match here when their codes are equal; a null argument gives false.
            if (recipeMaster == null)
            {
                return false;
            }

            return GetCode() == recipeMaster.GetCode();
        }

        public bool IsMatch(List<FoodstuffMasterVO> foodstuffs)
        {
            // Order is ignored and matching is by base type only. This count check keeps a longer
            // or shorter list from matching.
            if (foodstuffs.Count != m_foods.Count)
            {
                return false;
            }

            return ContainFoodstuffs(foodstuffs);
        }

        /// <summary>
        /// 合致しているかどうか
        /// </summary>
        public bool IsMatch(List<int> foodstuffTypes)
        {
            if (foodstuffTypes.Count != m_foods.Count)
            {
                return false;
            }

            return ContainFoodstuffs(foodstuffTypes);
        }

        public bool ContainFoodstuffs(List<FoodstuffMasterVO> foodstuffs)
        {
            // Fails fast when more foods are given than are attached, then requires every given
            // food's base type to be among the attached ones. An empty list returns true.
            if (foodstuffs.Count > m_foods.Count)
            {
                return false;
            }

            foreach (FoodstuffMasterVO test in foodstuffs)
            {
                if (!ContainFoodstuff(test))
                {
                    return false;
                }
            }

            return true;
        }

        public bool ContainFoodstuffs(List<int> foodstuffTypes)
        {
            if (foodstuffTypes.Count > m_foods.Count)
            {
                return false;
            }

            foreach (int test in foodstuffTypes)
            {
                if (!ContainFoodstuff(test))
                {
                    return false;
                }
            }

            return true;
        }

        public bool ContainFoodstuff(FoodstuffMasterVO foodstuff)
        {
            // A null food counts as not contained.
            if (foodstuff == null)
            {
                return false;
            }
            return ContainFoodstuff(foodstuff.GetBaseType());
        }

        public bool ContainFoodstuff(int foodstuffType)
        {
            // Covers the case where SetFoodstuffs was given null.
            if (m_foods == null)
            {
                return false;
            }

            foreach (FoodstuffMasterVO foodstuff in m_foods)
            {
                if (foodstuffType == foodstuff.GetBaseType())
                {
                    return true;
                }
            }

            return false;
        }
    }
}
