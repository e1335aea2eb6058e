// Stand-in for the game's server: the repairs area, a user's data handed back to a device that lost
// its own (UserProxy.RecoveryData, after a device change: TitleScene.OnChangedDevice). Each answer is
// what the server holds for the calling user (UserDataRecoveryVO):
// - /api/repairs/user: profile, wallet, rank, Facebook link, uuid and tag.
// - /api/repairs/shops: each open shop, the highest level cleared in it and its upgrades done (grades
//   of its foodstuffs, cookware and interiors).
// - /api/repairs/shop_levels: each level played (levels 1..40): best score and earnings, stars,
//   perfect and combo counts, movie.
// - /api/repairs/shop_extra_levels: the extra (endless) stage of a shop (kept as level 41), when played.
// - /api/repairs/shop_upgrades: the upgrades done or being built (Upgrades.Recovered).
// - /api/repairs/trophies: the trophies the user has ("type:code") and when each was got.
// - /api/repairs/achievements: the achievements received (their progress is not kept: 0), the time of
//   the call as their time.
// - /api/repairs/tutorials, /api/repairs/stage_tutorials: the cleared codes ("3,5,8").
using System;
using System.Collections.Generic;
using System.Linq;
using Game.VO;

namespace Server
{
	static class Repairs
	{
		public static void Register(Router router)
		{
			router.Add("/api/repairs/user", Access.User, User);
			router.Add("/api/repairs/shops", Access.User, call => new UserDataRecoveryVO.ShopResponse { shops = OpenShops(call.User).Select(s => Shop(call, s)).ToArray() });
			router.Add("/api/repairs/shop_levels", Access.User, ShopLevels);
			router.Add("/api/repairs/shop_extra_levels", Access.User, ShopExtraLevels);
			router.Add("/api/repairs/shop_upgrades", Access.User, call => new UserDataRecoveryVO.UpgradeResponse { shop_upgrades = Upgrades.Recovered(call.State, call.User) });
			router.Add("/api/repairs/trophies", Access.User, Trophies);
			router.Add("/api/repairs/achievements", Access.User, Achievements);
			router.Add("/api/repairs/tutorials", Access.User, call => new UserDataRecoveryVO.TutorialResponse { tutorial = Codes(call.User.ClearedTutorials) });
			router.Add("/api/repairs/stage_tutorials", Access.User, call => new UserDataRecoveryVO.StageTutorialResponse { stage_tutorial = Codes(call.User.ClearedStageTutorials) });
		}

		static object User(Call call)
		{
			UserRecord u = call.User;
			UserDataRecoveryVO.UserData d = new UserDataRecoveryVO.UserData
			{
				name = u.Name, uuid = u.Uuid, country = u.Country, language = u.Language, facebook_id = u.FacebookId,
				facebook_profile_image = u.FacebookImage, blood_type = u.BloodType, constellation = u.Constellation,
				free_gem = u.FreeGem, paid_gem = u.PaidGem, coin = u.Coin, user_rank = u.Rank, user_exp = (int)u.Exp,
				favorite_animal = u.FavoriteAnimal, favorite_food = u.FavoriteFood, tag_name = u.TagName,
			};
			return new UserDataRecoveryVO.UserResponse { user = d };
		}

		static IEnumerable<ShopRecord> OpenShops(UserRecord u)
		{
			return u.Shops.Values.Where(s => s.Open).OrderBy(s => s.Code);
		}

		static UserDataRecoveryVO.ShopData Shop(Call call, ShopRecord s)
		{
			List<UserDataRecoveryVO.UpgradeData> upgrades = Upgrades.Recovered(call.State, call.User).Where(u => u.shop_code == s.Code).ToList();
			Func<UpgradeMasterVO.UPGRADE_TYPE, int> grades = type => upgrades.Where(u => u.upgrade_type == (int)type).Sum(u => u.grade);
			return new UserDataRecoveryVO.ShopData
			{
				shop_code = s.Code, max_level = s.HighestCleared,
				foodstuff_upgrade_count = grades(UpgradeMasterVO.UPGRADE_TYPE.FOODSTUFF), cookware_upgrade_count = grades(UpgradeMasterVO.UPGRADE_TYPE.COOKWARE),
				interior_upgrade_count = grades(UpgradeMasterVO.UPGRADE_TYPE.INTERIOR),
			};
		}

		static object Trophies(Call call)
		{
			UserDataRecoveryVO.TrophyData[] trophies = call.User.Trophies.OrderBy(t => t.Key, StringComparer.Ordinal).Select(t => new UserDataRecoveryVO.TrophyData
			{
				trophy_type = int.Parse(t.Key.Split(':')[0]), trophy_code = int.Parse(t.Key.Split(':')[1]), acquired_utime = t.Value,
			}).ToArray();
			return new UserDataRecoveryVO.TrophyResponse { trophies = trophies };
		}

		/// <summary>The normal levels played in a shop (the extra stage, level 41, apart).</summary>
		static IEnumerable<LevelRecord> Levels(ShopRecord s)
		{
			return s.Levels.Values.Where(l => l.Level <= Stages.NORMAL_LEVELS && l.PlayCount > 0).OrderBy(l => l.Level);
		}

		static object ShopLevels(Call call)
		{
			UserDataRecoveryVO.ShopLevelData[] levels = OpenShops(call.User).SelectMany(s => Levels(s).Select(l => new UserDataRecoveryVO.ShopLevelData
			{
				shop_code = s.Code, level = l.Level, score = l.Score, max_earnings = l.MaxEarnings, movie_url = l.MovieUrl,
				earnings_stars = l.Stars, perfect_count = l.Perfect, combo_count = l.Combo,
			})).ToArray();
			return new UserDataRecoveryVO.ShopLevelResponse { shop_levels = levels };
		}

		static object ShopExtraLevels(Call call)
		{
			const int EXTRA = Stages.NORMAL_LEVELS + 1;
			UserDataRecoveryVO.ShopExtraData[] extras = OpenShops(call.User).Where(s => s.Levels.ContainsKey(EXTRA)).Select(s => new UserDataRecoveryVO.ShopExtraData
			{
				shop_code = s.Code, level = 1, score = s.Levels[EXTRA].Score, perfect_count = s.Levels[EXTRA].Perfect, combo_count = s.Levels[EXTRA].Combo,
			}).ToArray();
			return new UserDataRecoveryVO.ShopExtralResponse { shop_extra_levels = extras };
		}

		static object Achievements(Call call)
		{
			UserDataRecoveryVO.AchievementData[] received = call.User.AchievementsReceived.OrderBy(c => c)
				.Select(c => new UserDataRecoveryVO.AchievementData { achievement_code = c, achieved_utime = call.Now }).ToArray();
			return new UserDataRecoveryVO.AchievementResponse { achievements = received };
		}

		static UserDataRecoveryVO.TutorialData Codes(HashSet<int> cleared)
		{
			return new UserDataRecoveryVO.TutorialData { cleared_codes = string.Join(",", cleared.OrderBy(c => c)) };
		}
	}
}
