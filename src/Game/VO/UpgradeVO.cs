using System.Collections.Generic;

namespace Game.VO
{
	/// <summary>
	/// Upgrade state over master data; GetNext moves through levels and StartUpgrade changes the
	/// state.
	/// </summary>
	public interface UpgradeVO
	{
		int GetCode();

		int GetArticleCode();

		int GetUpgradeType();
		int GetTypeCode();

		bool IsEnable();

		bool IsShowBg();

		bool IsInterior();

		bool IsCookware();

		/// <summary>
		/// Is the food料台 .
		/// </summary>
		/// <returns><c>true</c>, if 食material台 was ised, <c>false</c> otherwise.</returns>
		bool IsFoodstuff();

		bool IsFood();

		bool IsBonus();

		bool IsShowUpgradeList();

		/// <summary>
		/// Callers that omit islocked get the name for the unlocked case.
		/// </summary>
		string GetListPanelPrefabName(bool islocked = false);
		string GetNextListPanelPrefabName();

		int GetLevel();

		int GetShopCode();

		int GetPriceCoin();

		int GetPriceGem();

		int GetReqTime();

		int GetUpCustomer();

		int GetUpTip();

		/// <summary>
		/// Float here, while KitchenMasterVO returns GetUpTime as int.
		/// </summary>
		float GetUpTime();
		float GetCookTime();

		int GetAmount();

		int GetCost();

		/// <summary>
		/// Compare GetLevel with GetMaxLevel instead of assuming a next entry exists.
		/// </summary>
		UpgradeVO GetNext();

		/// <summary>
		/// Gets the grade.
		/// </summary>
		/// <returns>The grade.</returns>
		int GetGrade();

		/// <summary>
		///  GetShortenGem the no time upgrade .
		/// </summary>
		/// <returns>The no time upgrade gem.</returns>
		int GetNoTimeUpgradeGem();

		string GetName();

		/// <summary>
		/// GetUpgradeExp the  経 験値.
		/// </summary>
		/// <returns>The  経 験値.</returns>
		int GetUpgradeExp();

		int GetCategory();
		List<int> GetCategories();
		string GetParam(int category);
		string GetCategoryDescription(int category);
		int GetUpgradeOrder();
		/// <summary>
		/// Is the construction.
		/// </summary>
		/// <returns><c>true</c>, if construction was ised, <c>false</c> otherwise.</returns>
		bool IsConstruction();

		/// <summary>
		/// Gets the req clear level.
		/// </summary>
		/// <returns>The req clear level.</returns>
		int GetRequireClearLevel();

		/// <summary>
		/// Determines whether this instance is upgrading in progress .
		/// </summary>
		/// <returns><c>true</c> if this instance is upgrading in progress; otherwise, <c>false</c>.</returns>
		bool IsUpgrading();

		/// <summary>
		/// Gets the max level.
		/// </summary>
		/// <returns>The max level.</returns>
		int GetMaxLevel();

		/// <summary>
		/// Starts the upgrade.
		/// </summary>
		/// <param name="remainTime">Remain time.</param>
		void StartUpgrade(int remainTime);
	}
}
