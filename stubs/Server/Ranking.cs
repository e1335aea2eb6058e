// Stand-in for the game's server: rankings, computed from every user's shop records.
// /api/ranking/info (RankingProxy.RequestRankingInfo, GotoHome; response RankingInfoVO.Data): for each
// shop the user has a score in, the user's place in each ranking category (RankingVO.CATEGORY: the
// world, the user's country, constellation, favourite animal and food) for the normal levels (sum of
// the best scores) and the extra level (its best score); a place counts as "rank in" within the top
// ranking_top of Data/rules.txt, and only those are listed. Events have no ranking while none is held.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Game.VO;

namespace Server
{
	static class Ranking
	{
		public static void Register(Router router)
		{
			router.Add("/api/ranking/info", Access.User, Info);
		}

		/// <summary>The ranking period: the ISO week of the server time, e.g. "2025-W14".</summary>
		public static string Version(long now)
		{
			DateTime d = DateTimeOffset.FromUnixTimeSeconds(now).UtcDateTime;
			return ISOWeek.GetYear(d) + "-W" + ISOWeek.GetWeekOfYear(d).ToString("00");
		}

		/// <summary>A user's score in a shop: the sum of the normal levels' best scores, or the extra level's best.</summary>
		public static long ScoreOf(UserRecord u, int shopCode, RankingParamVO.ShopLevelType type)
		{
			ShopRecord shop;
			if (!u.Shops.TryGetValue(shopCode, out shop)) return 0;
			if (type == RankingParamVO.ShopLevelType.Extra)
			{
				LevelRecord extra;
				return shop.Levels.TryGetValue(Stages.NORMAL_LEVELS + 1, out extra) ? extra.Score : 0;
			}
			return shop.Levels.Values.Where(l => l.Level <= Stages.NORMAL_LEVELS).Sum(l => (long)l.Score);
		}

		/// <summary>Whether another user falls in the same group as the user for a category.</summary>
		public static bool SameGroup(UserRecord a, UserRecord b, RankingVO.CATEGORY category)
		{
			switch (category)
			{
				case RankingVO.CATEGORY.WORLD: return true;
				case RankingVO.CATEGORY.COUNTRY: return a.Country == b.Country;
				case RankingVO.CATEGORY.CONSTELLATION: return a.Constellation == b.Constellation;
				case RankingVO.CATEGORY.FAVORITE_ANIMAL: return a.FavoriteAnimal == b.FavoriteAnimal;
				case RankingVO.CATEGORY.FAVORITE_FOOD: return a.FavoriteFood == b.FavoriteFood;
				case RankingVO.CATEGORY.FRIEND: return a == b || (!string.IsNullOrEmpty(a.FacebookId) && !string.IsNullOrEmpty(b.FacebookId));
			}
			return false;
		}

		/// <summary>The user's place (1 = first; ties share a place) among those with a score, or 0 without one.</summary>
		public static int PlaceOf(ServerState s, UserRecord u, int shopCode, RankingParamVO.ShopLevelType type, RankingVO.CATEGORY category)
		{
			long mine = ScoreOf(u, shopCode, type);
			if (mine <= 0) return 0;
			return 1 + s.Users.Values.Count(o => o != u && SameGroup(u, o, category) && ScoreOf(o, shopCode, type) > mine);
		}

		static readonly RankingVO.CATEGORY[] CATEGORIES =
		{
			RankingVO.CATEGORY.WORLD, RankingVO.CATEGORY.COUNTRY, RankingVO.CATEGORY.CONSTELLATION,
			RankingVO.CATEGORY.FAVORITE_ANIMAL, RankingVO.CATEGORY.FAVORITE_FOOD,
		};

		static object Info(Call call)
		{
			ServerState s = call.State;
			UserRecord u = call.User;
			int top = s.Rules.Int("ranking_top", 100);
			List<RankingInfoShopVO.Data> shops = new List<RankingInfoShopVO.Data>();
			foreach (int shopCode in u.Shops.Keys.OrderBy(c => c))
				foreach (RankingParamVO.ShopLevelType type in new[] { RankingParamVO.ShopLevelType.Normal, RankingParamVO.ShopLevelType.Extra })
					foreach (RankingVO.CATEGORY category in CATEGORIES)
					{
						int place = PlaceOf(s, u, shopCode, type, category);
						if (place > 0 && place <= top)
							shops.Add(new RankingInfoShopVO.Data { shop_code = shopCode, ranking_type = (int)category, rank = place, shop_level_type = (int)type });
					}
			RankingInfoVO.Data data = new RankingInfoVO.Data();
			data.rank_in = shops.Count > 0;
			data.ranking_version = Version(call.Now);
			data.shops = shops.ToArray();
			data.events = new RankingInfoEventVO.Data[0];
			return data;
		}
	}
}
