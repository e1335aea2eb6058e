/*
 * Read view of one kitchen master entry, covering its shop, level, cooking times, prices, upgrade
 * values and category text. SetUpgradeMaster is its only setter and attaches an UpgradeMasterVO to
 * the entry.
 */
using System.Collections.Generic;

namespace Game.VO
{
	public interface KitchenMasterVO
	{
		int GetCode();

		int GetShopCode();

		int GetLevel();

		int GetDurability();

        int GetBaseType();

		int GetAmount();

		int GetCost();

		int GetUpgradeExp();

		float GetCookTime();

		string GetUpgradeListPrefab();

        string GetName();

        /// <summary>
        /// 食べ物かどうかを取得する.
        /// </summary>
        /// <returns>食べ物ならtrue、それ以外はfalse。</returns>
        bool IsFood();

        /// <summary>
        /// 飲み物かどうかを取得する.
        /// </summary>
        /// <returns>飲み物ならtrue、それ以外はfalse。</returns>
        bool IsDrink();

        /// <summary>
        /// ボーナス施設かどうかを取得する.
        /// </summary>
        /// <returns>ボーナス施設ならtrue、それ以外はfalse。</returns>
        bool IsBonus();

        void SetUpgradeMaster(UpgradeMasterVO value);
        int GetRequireClearLevel();

		float GetBurntTime();

	    /// <summary>
	    /// The member is spelled GetRepiarCost, and every implementer and caller must use that
	    /// exact name, so renaming it means changing all of them together.
	    /// </summary>
	    int GetRepiarCost();

		int GetPriceCoin();

		int GetPriceGem();

		int GetArticleCode();

		int GetReqTime();

		/// <summary>
		/// GetUpTime returns int here while UpgradeVO.GetUpTime returns float, so moving the value
		/// between the two converts it.
		/// </summary>
		int GetUpTime();

		int GetUpTip();

		int GetUpCustomer();

		int GetNoTimeUpgradeGem();
        /// <summary>
        /// 準備台を取得する.
        /// </summary>
        /// <returns>準備台ならtrue、それ以外はfalse。</returns>
        bool IsCookware();

        /// <summary>
        /// 食材台を取得する.
        /// </summary>
        /// <returns>食材台ならtrue、それ以外はfalse。</returns>
        bool IsFoodstuff();

        int GetCategory();
        List<int> GetCategories();
        string GetParam(int category);
        string GetCategoryDescription(int category);
        int GetTypeCode();
        int GetUpgradeType();
        int GetUpgradeOrder();

	    int GetGrade();
    }
}
