/*
 * A FoodVO variant that keeps added foodstuffs in recipe order and treats the recipe with
 * BIG_MAC_RECIPE_CODE specially. That recipe needs at least two foodstuffs of
 * BIG_MAC_BEAF_FOODSTUFF_TYPE to match, and its prefab names number each of them. AddFoodMaster
 * reorders the list on every call, and GetFoodPrefabName, IsMatchRecipe and ContainFoodstuff all
 * read that ordered list.
 */
using System.Collections.Generic;
using Core;

namespace Game.VO
{
    public class MDFoodVO : FoodVO
    {
        public static readonly int BIG_MAC_RECIPE_CODE = 10010004;
        public static readonly int BIG_MAC_BEAF_FOODSTUFF_TYPE = 5;

        public MDFoodVO()
        {
        }

        /// <summary>
        /// Without a recipe master the item is simply appended. Otherwise the list is rebuilt in
        /// this order: option types, then the extra beef entry for the special recipe, then the
        /// recipe's base type. Each entry claims at most one matching item, so any item whose type
        /// finds no unclaimed entry is left out of the rebuilt list.
        /// </summary>
        public override void AddFoodMaster(FoodstuffMasterVO master)
        {
            m_addedFoodStuffs.Add(master);

            if (m_recipeMaster == null)
            {
                return;
            }

            List<int> foodTypes = new List<int>(m_recipeMaster.GetOptionFoodTypes());
            if (GetRecipeCode() == BIG_MAC_RECIPE_CODE)
            {
                foodTypes.Add(BIG_MAC_BEAF_FOODSTUFF_TYPE);
            }
            foodTypes.Add(m_recipeMaster.GetBaseType());

            List<FoodstuffMasterVO> addedFoods = new List<FoodstuffMasterVO>(m_addedFoodStuffs);
            m_addedFoodStuffs.Clear();

            foreach (int foodstuffType in foodTypes)
            {
                FoodstuffMasterVO food = addedFoods.Find(f => f.GetBaseType() == foodstuffType);
                if (food != null)
                {
                    m_addedFoodStuffs.Add(food);
                    addedFoods.Remove(food);
                }
            }
        }

        public override string GetFoodPrefabName(int index, bool isDeliverySpace)
        {
            if (m_recipeMaster == null)
            {
                return string.Empty;
            }

            // Checked against the full list before exchange toppings are filtered out; the next
            // check applies the index to the filtered list.
            if (m_addedFoodStuffs.Count < index + 1)
            {
                return string.Empty;
            }

            // The index counts only non-exchange foodstuffs.
            List<FoodstuffMasterVO> foods = m_addedFoodStuffs.FindAll(f => !(f.GetToppingType() == FoodstuffMasterVO.ToppingType.EXCAHNGE));
            if (index < 0 || foods.Count < index + 1)
            {
                return string.Empty;
            }

            FoodstuffMasterVO food = foods[index];
            if (food == null)
            {
                return string.Empty;
            }

            int baseType = food.GetBaseType();
            int level = food.GetLevel();
            int recipeBaseType = m_recipeMaster.GetBaseType();

            List<FoodstuffMasterVO> exchanges = m_addedFoodStuffs.FindAll(f => f.GetToppingType() == FoodstuffMasterVO.ToppingType.EXCAHNGE);

            // For the special recipe each beef gets its own numbered suffix: with foods of types
            // 5, x and 5, index 2 counts two beef, so the name ends in the padded count 2.
            if (m_recipeMaster.GetCode() == BIG_MAC_RECIPE_CODE && baseType == BIG_MAC_BEAF_FOODSTUFF_TYPE)
            {
                int beafCount = 0;
                for (int i = 0; i <= index; i++)
                {
                    if (foods[i].GetBaseType() == BIG_MAC_BEAF_FOODSTUFF_TYPE)
                    {
                        beafCount++;
                    }
                }

                return GetCommonFoodstuffPrefabPath(isDeliverySpace) + "Foodstuff_" + Utils.ZeroPadding(baseType, 2) + "_" + Utils.ZeroPadding(level, 2) + "_" + Utils.ZeroPadding(beafCount, 2);
            }

            // When an exchange topping is present, the item of the recipe's base type takes the
            // first exchange topping's base type as its suffix.
            if (exchanges.Count > 0 && baseType == recipeBaseType)
            {
                int exchangeType = exchanges[0].GetBaseType();
                return GetCommonFoodstuffPrefabPath(isDeliverySpace) + "Foodstuff_" + Utils.ZeroPadding(baseType, 2) + "_" + Utils.ZeroPadding(level, 2) + "_" + Utils.ZeroPadding(exchangeType, 2);
            }

            return GetCommonFoodstuffPrefabPath(isDeliverySpace) + "Foodstuff_" + Utils.ZeroPadding(baseType, 2) + "_" + Utils.ZeroPadding(level, 2);
        }

        /// <summary>
        /// The copy gets only the recipe master; added foodstuffs are not carried over.
        /// </summary>
        public override CommodityVO Clone()
        {
            MDFoodVO food = new MDFoodVO();
            food.SetRecipeMaster(m_recipeMaster);
            return food;
        }

        public override bool IsMatchRecipe()
        {
            if (m_recipeMaster == null)
            {
                return false;
            }

            if (m_recipeMaster.GetCode() != BIG_MAC_RECIPE_CODE)
            {
                return m_recipeMaster.IsMatch(GetAddedFoods());
            }

            // Duplicates are removed through Utils.Unique before IsMatch, so two beef do not upset
            // the set comparison; the count check then requires more than one beef.
            if (!m_recipeMaster.IsMatch(Utils.Unique<FoodstuffMasterVO>(m_addedFoodStuffs)))
            {
                return false;
            }

            List<FoodstuffMasterVO> beafs = m_addedFoodStuffs.FindAll(f => f.GetBaseType() == BIG_MAC_BEAF_FOODSTUFF_TYPE);
            return beafs.Count > 1;
        }

        public override bool ContainFoodstuff(int type)
        {
            List<FoodstuffMasterVO> foods = GetAddedFoods();
            if (foods == null)
            {
                return false;
            }

            // Needs m_recipeMaster to be set. For the special recipe the type must be present and
            // the beef count above one, whatever type was asked for.
            if (m_recipeMaster.GetCode() != BIG_MAC_RECIPE_CODE)
            {
                return foods.Exists(f => f.GetBaseType() == type);
            }

            if (!foods.Exists(f => f.GetBaseType() == type))
            {
                return false;
            }

            List<FoodstuffMasterVO> beafs = m_addedFoodStuffs.FindAll(f => f.GetBaseType() == BIG_MAC_BEAF_FOODSTUFF_TYPE);
            return beafs.Count > 1;
        }
    }
}
