/*
 * Combines one shop's fixed master data with the player's saved progress for that shop, plus the
 * shop's upgrade totals and profit state. Getters for fixed attributes call into m_master, while
 * progress getters and setters read and write the m_data struct field in place. Upgrade totals are
 * set separately and serve as the denominators for the progress rates. The highest cleared level
 * decides which levels are open, the 1–4 asset level and the prefab paths. Call SetShopMaster
 * before any getter that uses the master, since only IsNormal, IsCollabo and IsRelease check it
 * for null.
 */
namespace Game.VO
{
	/// <summary>
	/// お店の状態データ
	/// </summary>
	public class ShopProgressVO
	{
		public int GetPriceCoin()
		{
			return m_master.GetPriceCoin();
		}

		public int GetPriceGem()
		{
			return m_master.GetPriceGem();
		}

		public int GetCashbackGem()
		{
			return m_master.GetCashbackGem();
		}

		public int GetRequirePlayerLevel()
		{
			return m_master.GetRequirePlayerLevel();
		}

		public string GetDescription()
		{
			return m_master.GetDescription();
		}

		public int GetAssetsFileSize()
		{
			return m_master.GetAssetsFileSize();
		}

		/// <summary>
		/// Supplies the fixed shop attributes; most delegating getters dereference it without a
		/// null check.
		/// </summary>
		ShopMasterVO m_master;
		/// <summary>
		/// Upgrade totals are kept outside Data, so Update and GetData do not include them; they
		/// must be set through SetInteriorUpgradeNum and SetKitchenUpgradeNum.
		/// </summary>
		int m_interiorUpgradeNum;
		int m_kitchenUpgradeNum;

		public void SetShopMaster(ShopMasterVO value)
		{
			m_master = value;
		}

		public ShopMasterVO GetShopMaster()
		{
			return m_master;
		}

		public void SetInteriorUpgradeNum(int value)
		{
			m_interiorUpgradeNum = value;
		}

		public void SetKitchenUpgradeNum(int value)
		{
			m_kitchenUpgradeNum = value;
		}

		public string GetShopType()
		{
			return m_master.GetShopType();
		}

		public ShopMasterVO.ShopStyle GetShopStyle()
		{
			return m_master.GetShopStyle();
		}

		public string GetShopName()
		{
			return m_master.GetShopName();
		}

		public int GetShopCode()
		{
			return m_data.shop_code;
		}

		public int GetKitchenUpgradeProgress()
		{
			return m_data.kitchen_progress;
		}

		public void SetKitchenUpgradeProgress(int value)
		{
			m_data.kitchen_progress = value;
		}

		public void SetClearStarNum(int value)
		{
			m_data.clear_star_num = value;
		}

		public int GetClearStarNum()
		{
			return m_data.clear_star_num;
		}
		/// <summary>
		/// Fraction of kitchen upgrades done, for example progress 3 of 12 gives 0.25; a total of
		/// zero returns 1, so a shop with no kitchen upgrades counts as complete and no division by
		/// zero occurs.
		/// </summary>
		public float GetKitchenUpgradeProgressRate()
		{
			if (m_kitchenUpgradeNum == 0) {
				return 1f;
			}
			return (float)GetKitchenUpgradeProgress() / (float)m_kitchenUpgradeNum;
		}

		public string GetKitchenProgressWithPercent()
		{
			return Core.Utils.GetPercent(GetKitchenUpgradeProgress(), m_kitchenUpgradeNum) + "%";
		}

		public int GetInteriorUpgradeProgress()
		{
			return m_data.upgrade_progress;
		}

		public float GetInteriorUpgradeProgressRate()
		{
			if (m_interiorUpgradeNum == 0) {
				return 1f;
			}
			return (float)GetInteriorUpgradeProgress() / (float)m_interiorUpgradeNum;
		}

		public void SetInteriorUpgradeProgress(int value)
		{
			m_data.upgrade_progress = value;
		}

		/// <summary>
		/// Percent over interior and kitchen together, returned as an int without a "%" suffix; for
		/// example interior 2 of 8 and kitchen 3 of 12 passes 5 and 20 to GetPercent.
		/// </summary>
		public int GetUpgradeProgressWithPercent()
		{
			return Core.Utils.GetPercent(GetUpgradeProgress(), GetUpgradeNum());
		}

		int GetUpgradeProgress()
		{
			return GetInteriorUpgradeProgress() + GetKitchenUpgradeProgress();
		}

		int GetUpgradeNum()
		{
			return GetInteriorUpgradeNum() + GetKitchenUpgradeNum();
		}

		public int GetKitchenUpgradeNum()
		{
			return m_kitchenUpgradeNum;
		}

		public int GetInteriorUpgradeNum()
		{
			return m_interiorUpgradeNum;
		}

		public int GetHighestCleardLevel()
		{
			return m_data.highest_cleard_level;
		}

		public bool IsOpenExtra()
		{
			// Extra content opens once the highest cleared level reaches 40.
			return GetHighestCleardLevel() >= 40;
		}

		/// <summary>
		/// Only raises the record: a level already covered by IsCleared is ignored, and otherwise
		/// the level is stored and marked unconfirmed, so with highest 5 a call with 3 does nothing
		/// and a call with 6 stores 6.
		/// </summary>
		public void SetHighestCleardLevel(int level)
		{
			if (IsCleared(level)) {
				return;
			}
			m_data.highest_cleard_level = level;
			m_data.is_unconfirmed_level = 1;
		}

		public void Open()
		{
			m_data.is_open = 1;
		}

		public bool IsOpen()
		{
			return m_data.is_open == 1;
		}

		Profit m_profit;

		public void SetProfit(Profit value)
		{
			m_profit = value;
		}

		public Profit GetProfit()
		{
			return m_profit;
		}

		/// <summary>
		/// A Profit counts for this shop only when its shop_code matches; a default Profit carries
		/// shop_code 0.
		/// </summary>
		public bool HaveProfit()
		{
			return m_profit.shop_code == GetShopCode();
		}

		public bool IsProfitMax()
		{
			return m_profit.max;
		}

		public bool IsCleared(int level)
		{
			return level <= GetHighestCleardLevel();
		}

		public void AddBonusItem(int value)
		{
			m_data.bonus_item_num += value;
		}

		public void SetBonusItemNum(int value)
		{
			m_data.bonus_item_num = value;
		}

		public int GetBonusItemNum()
		{
			return m_data.bonus_item_num;
		}

		public void UnlockBonus()
		{
			m_data.is_locked_bonus = 0;
		}

		public bool IsLockedBonus()
		{
			return m_data.is_locked_bonus == 1;
		}

		Data m_data;
		/// <summary>
		/// Held apart from is_open in Data and only changed through SetCanOpen.
		/// </summary>
		bool m_canOpen;

		/// <summary>
		/// The default argument is an all-zero Data, which leaves the shop closed, the bonus
		/// unlocked and the level confirmed; Data(bool, int) instead locks the bonus and marks the
		/// level unconfirmed.
		/// </summary>
		public ShopProgressVO(ShopProgressVO.Data data = new ShopProgressVO.Data())
		{
			Update(data);
		}

		/// <summary>
		/// Data is a struct, so the caller gets a copy and changing it does not affect this object.
		/// </summary>
		public ShopProgressVO.Data GetData()
		{
			return m_data;
		}

		public void Update(ShopProgressVO.Data data)
		{
			m_data = data;
		}

		public void SetCanOpen(bool flg)
		{
			m_canOpen = flg;
		}

		public bool CanOpen()
		{
			return m_canOpen;
		}

		/// <summary>
		/// A closed shop always gets the "_00" home icon. For an open shop, the argument only picks
		/// the folder, home for -1 and select-level otherwise, and the number in the name comes
		/// from GetAssetLevel.
		/// </summary>
		public string GetPrefabName(int level = -1)
		{
			var path = "Prefab/Home/ShopIcon/";
			if (!IsOpen()) {
				return path + "Shop_" + Core.Utils.ZeroPadding(GetShopCode(), 2) + "_00";
			}

			if (level == -1) {
				level = GetHighestCleardLevel();
			}else{
				path = "Prefab/SelectLevel/ShopIcon/";
			}
			level = GetAssetLevel();
			return path + "Shop_" + Core.Utils.ZeroPadding(GetShopCode(), 2) + "_" + Core.Utils.ZeroPadding(level, 2);
		}

		public string GetSelectLevelPrefabName()
		{
			return GetSelectLevelPrefabName(GetAssetLevel());
		}

		public string GetSelectLevelPrefabName(int level)
		{
			var path = "Prefab/SelectLevel/ShopIcon/";
			if (!IsOpen()) {
				return path + "Shop_" + Core.Utils.ZeroPadding(GetShopCode(), 2) + "_00";
			}

			return path + "Shop_" + Core.Utils.ZeroPadding(GetShopCode(), 2) + "_" + Core.Utils.ZeroPadding(level, 2);
		}

		public string GetAssetBundleName()
		{
			return m_master.GetAssetBundle();
		}

		/// <summary>
		/// Maps the highest cleared level to an asset tier by tens, clamped to 1–4: 0–9 gives 1, 15
		/// gives 2, and 45 gives 5, which is clamped to 4.
		/// </summary>
		public int GetAssetLevel()
		{
			int level = GetHighestCleardLevel() / 10 + 1;
			if (level < 1) level = 1;
			if (level > 4) level = 4;
			return level;
		}

		public bool IsUnconfirmedLevel()
		{
			return m_data.is_unconfirmed_level == 1 ? true : false;
		}

		public void ConfirmLevel()
		{
			m_data.is_unconfirmed_level = 0;
		}

		/// <summary>
		/// True only for the level right after the highest cleared one, and only while the
		/// unconfirmed flag is set; ConfirmLevel clears that flag.
		/// </summary>
		public bool IsFirst(int level)
		{
			if (GetHighestCleardLevel() + 1 != level) {
				return false;
			}

			return IsUnconfirmedLevel();
		}

		/// <summary>
		/// Levels up to one past the highest cleared level are open, so a highest of 7 opens levels
		/// 1 to 8.
		/// </summary>
		public bool IsOpenLevel(int level)
		{
			return level <= GetHighestCleardLevel() + 1;
		}

		/// <summary>
		/// The key is built from the master's shop name, so it needs the master to be set.
		/// </summary>
		public string GetLastPlayLevelKey()
		{
			return GetShopName() + "_LAST_PLAY_LEVEL";
		}

		public bool IsNormal()
		{
			if (m_master == null) return false;

			return m_master.IsNormal();
		}

		public bool IsCollabo()
		{
			if (m_master == null) return false;

			return m_master.IsCollabo();
		}

		public int GetRechargeFoodType()
		{
			return m_master.GetRechargeFoodType();
		}

		public bool IsRelease()
		{
			if (m_master == null) return false;

			// Compares the stored "X-App-Time" value, parsed as a long with a default of "0",
			// against the master start time; long.Parse throws if the stored text is not numeric.
			return long.Parse(GamePrefs.GetString("X-App-Time", "0")) >= m_master.GetStartTime();
		}

		/// <summary>
		/// お店の状態データ
		/// </summary>
		public struct Data
		{
			public int shop_code;
			public int kitchen_progress;
			public int upgrade_progress;
			public int highest_cleard_level;
			public int clear_star_num;
			public int is_open;
			public int bonus_item_num;
			public int is_locked_bonus;
			public int is_unconfirmed_level;

			/// <summary>
			/// Starting state for a shop: all progress zero, bonus locked and the level marked
			/// unconfirmed.
			/// </summary>
			public Data(bool isOpen, int shopCode)
			{
				this.shop_code = shopCode;
				this.kitchen_progress = 0;
				this.upgrade_progress = 0;
				this.highest_cleard_level = 0;
				this.clear_star_num = 0;
				this.is_open = isOpen ? 1 : 0;
				this.bonus_item_num = 0;
				this.is_locked_bonus = 1;
				this.is_unconfirmed_level = 1;
			}
		}

		/// <summary>
		/// Identifies which shop the profit belongs to and whether it has reached its maximum.
		/// </summary>
		public struct Profit
		{
			public int shop_code;
			public bool max;
		}

		/// <summary>
		/// お店の状態
		/// </summary>
		private enum State
		{
			CLOSE = 0,
			OPEN = 1
		}
	}
}
