/*
 * Plain structs that shape the response payloads used to restore a user's data: profile, shops,
 * shop levels, extra levels, upgrades, tutorials, trophies and achievements. Each Response struct
 * wraps either a single record or an array under one field, and the element structs hold the
 * per-row values. None of these types has behavior.
 */
namespace Game.VO
{
	public class UserDataRecoveryVO
	{
		public struct ResponseChangeDevice
		{
			public int user_id;
		}

		public struct UserResponse
		{
			public UserData user;
		}

		public struct UserData
		{
			public string name;
			public string uuid;
			public int country;
			public int language;
			public string facebook_id;
			public string facebook_profile_image;
			public int blood_type;
			public int constellation;
			/// <summary>
			/// Free and paid gems are kept as separate counts.
			/// </summary>
			public int free_gem;
			public int paid_gem;
			public int coin;
			public int user_rank;
			public int user_exp;
			public int favorite_animal;
			public int favorite_food;
			public string tag_name;
		}

		public struct ShopResponse
		{
			/// <summary>
			/// Holds one ShopData element per shop entry in the response.
			/// </summary>
			public ShopData[] shops;
		}

		public struct ShopData
		{
			public int shop_code;
			public int bonus_count;
			public int foodstuff_upgrade_count;
			public int cookware_upgrade_count;
			public int interior_upgrade_count;
			public int max_level;
		}

		public struct ShopLevelResponse
		{
			public ShopLevelData[] shop_levels;
		}

		public struct ShopLevelData
		{
			public int shop_code;
			public int level;
			public int score;
			public int max_earnings;
			public string movie_url;
			public int earnings_stars;
			public int perfect_count;
			public int combo_count;
		}

		/// <summary>
		/// Holds the extra-level rows under shop_extra_levels, using ShopExtraData, which has fewer
		/// fields than ShopLevelData.
		/// </summary>
		public struct ShopExtralResponse
		{
			public ShopExtraData[] shop_extra_levels;
		}

		public struct ShopExtraData
		{
			public int shop_code;
			public int level;
			public int score;
			public int perfect_count;
			public int combo_count;
		}

		public struct UpgradeResponse
		{
			public UpgradeData[] shop_upgrades;
		}

		public struct UpgradeData
		{
			public int shop_code;
			/// <summary>
			/// upgrade_type and type_code together with grade describe one upgrade row for the shop
			/// in shop_code.
			/// </summary>
			public int upgrade_type;
			public int type_code;
			public int grade;
			public long complete_utime;
			public int upgrade_id;
		}

		public struct TutorialResponse
		{
			public TutorialData tutorial;
		}

		public struct TutorialData
		{
			/// <summary>
			/// The cleared tutorial codes arrive as one string rather than an array.
			/// </summary>
			public string cleared_codes;
		}

		public struct StageTutorialResponse
		{
			/// <summary>
			/// Reuses TutorialData, but under the stage_tutorial field name.
			/// </summary>
			public TutorialData stage_tutorial;
		}

		public struct TrophyResponse
		{
			public TrophyData[] trophies;
		}

		public struct TrophyData
		{
			public int trophy_type;
			public int trophy_code;
			/// <summary>
			/// acquired_utime is a long, the same type as acquired_at in TrophyVO.Data.
			/// </summary>
			public long acquired_utime;
		}

		public struct AchievementResponse
		{
			public AchievementData[] achievements;
		}

		public struct AchievementData
		{
			public int achievement_code;
			public int progress_count;
			/// <summary>
			/// The achievement time is a long, alongside the int progress count.
			/// </summary>
			public long achieved_utime;
		}
	}
}
