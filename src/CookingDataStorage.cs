/*
 * Declares lookups for cooking: recipes from ingredients, the current shop, foodstuff and bonus
 * food, plus bonus-lock and shop-level checks.
 */
using System.Collections.Generic;
using Game.VO;

public interface CookingDataStorage
{
    /// <summary>
    /// Three overloads take ingredients as a base type plus option types, as foodstuff types, or as
    /// foodstuff records.
    /// </summary>
    RecipeMasterVO GetRecipe(int baseType, List<int> optionTypes);
    RecipeMasterVO GetRecipe(List<int> foodstuffTypes);
    RecipeMasterVO GetRecipe(List<FoodstuffMasterVO> foodstuffs);

    FoodstuffMasterVO GetCurrentFoodstuff(int type);
    ShopMasterVO GetCurrentShopMaster();
    BonusFoodVO GetCurrentBonusFood();

    int GetCurrentBonusCount();

    bool IsLockedBonusCurrentShop();
    bool IsEnabledCurrentShopLevel(int foodstuffType);
}
