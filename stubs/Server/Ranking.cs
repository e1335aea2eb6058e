// Stand-in for the game's server: rankings, computed from every user's shop records.
// /api/ranking/info (RankingProxy.RequestRankingInfo, GotoHome; response RankingInfoVO.Data): for each
// shop the user has a score in, the user's place in each ranking category (RankingVO.CATEGORY: the
// world, the user's country, constellation, favourite animal and food) for the normal levels (sum of
// the best scores) and the extra level (its best score); a place counts as "rank in" within the top
// ranking_top of Data/rules.txt, and only those are listed; the same for the ranking events the user played.
// - /api/ranking (RankingProxy.RequestRanking, the home menu's ranking; body shop_code (0: all shops),
//   shop_level_type, ranking_type, target; response RankingVO.Response) and /api/event_ranking (body
//   event_code, ranking_type, target): the users of the caller's group who played there, best score
//   first (ties share a place, then by user id): target 1 the top ranking_top, target 2 the
//   ranking_around places either side of the caller; "myrank" is the caller's place (0 when unplaced).
//   A row carries the movie of the user's best-scored level (of those shops and level type) that has one.
//   A shop ranking's row carries the coins, combo and perfects kept with the levels played there (summed).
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
			router.Add("/api/ranking", Access.User, List);
			router.Add("/api/event_ranking", Access.User, List);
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

		/// <summary>The levels of a level type the user has played in a shop (0: all shops).</summary>
		static IEnumerable<LevelRecord> PlayedLevels(UserRecord u, int shopCode, RankingParamVO.ShopLevelType type)
		{
			bool extra = type == RankingParamVO.ShopLevelType.Extra;
			return u.Shops.Values.Where(x => shopCode == 0 || x.Code == shopCode).SelectMany(x => x.Levels.Values)
				.Where(l => l.PlayCount > 0 && (l.Level > Stages.NORMAL_LEVELS) == extra);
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

		/// <summary>The user's score in a shop (0: all shops) or an event, or null when the user has not played there.</summary>
		public static long? Entry(UserRecord u, int shopCode, RankingParamVO.ShopLevelType type, int eventCode)
		{
			long score;
			if (eventCode != 0) return u.EventScores.TryGetValue(eventCode, out score) ? score : (long?)null;
			if (!PlayedLevels(u, shopCode, type).Any()) return null;
			return u.Shops.Values.Where(x => shopCode == 0 || x.Code == shopCode).Sum(x => ScoreOf(u, x.Code, type));
		}

		/// <summary>The ranking of the caller's group: (user, score, place), best first; ties share a place and go by user id.</summary>
		public static List<Tuple<UserRecord, long, int>> Order(ServerState s, UserRecord me, int shopCode, RankingParamVO.ShopLevelType type, int eventCode, RankingVO.CATEGORY category)
		{
			List<Tuple<UserRecord, long, int>> list = new List<Tuple<UserRecord, long, int>>();
			foreach (UserRecord o in s.Users.Values.Where(o => SameGroup(me, o, category)).OrderBy(o => o.Id))
			{
				long? score = Entry(o, shopCode, type, eventCode);
				if (score != null) list.Add(Tuple.Create(o, score.Value, 0));
			}
			list = list.OrderByDescending(e => e.Item2).ThenBy(e => e.Item1.Id).ToList();
			for (int i = 0; i < list.Count; i++)
				list[i] = Tuple.Create(list[i].Item1, list[i].Item2, i > 0 && list[i - 1].Item2 == list[i].Item2 ? list[i - 1].Item3 : i + 1);
			return list;
		}

		static object List(Call call)
		{
			ServerState s = call.State;
			int eventCode = call.Path == "/api/event_ranking" ? call.NeedInt("event_code") : 0;
			RankingVO.CATEGORY category = (RankingVO.CATEGORY)call.Int("ranking_type", (int)RankingVO.CATEGORY.WORLD);
			RankingParamVO.ShopLevelType type = (RankingParamVO.ShopLevelType)call.Int("shop_level_type", (int)RankingParamVO.ShopLevelType.Normal);
			if (!CATEGORIES.Contains(category) || !Enum.IsDefined(typeof(RankingParamVO.ShopLevelType), type)) throw new ApiException(Game.Model.ErrorCode.Request_InvalidParamsError);
			int shopCode = eventCode != 0 ? 0 : call.Int("shop_code", 0);
			List<Tuple<UserRecord, long, int>> order = Order(s, call.User, shopCode, type, eventCode, category);
			int mine = order.FindIndex(e => e.Item1 == call.User);
			int around = s.Rules.Int("ranking_around", 10);
			IEnumerable<Tuple<UserRecord, long, int>> shown = call.Int("target", (int)RankingParamVO.Target.Ranker) == (int)RankingParamVO.Target.Self && mine >= 0
				? order.Skip(Math.Max(0, mine - around)).Take(2 * around + 1) : order.Take(s.Rules.Int("ranking_top", 100));
			return new RankingVO.Response
			{
				myrank = mine < 0 ? 0 : order[mine].Item3,
				ranking = shown.Select(e =>
				{
					// The coins, combo and perfects kept with the levels whose best scores make the shop's score; the movie of its best-scored one.
					List<LevelRecord> levels = eventCode != 0 ? new List<LevelRecord>() : PlayedLevels(e.Item1, shopCode, type).ToList();
					return new RankingVO.Data
					{
						rank = e.Item3, score = (int)Math.Min(e.Item2, int.MaxValue), user_id = e.Item1.Id, name = e.Item1.Name, country = e.Item1.Country,
						facebook_id = e.Item1.FacebookId, user_image = e.Item1.FacebookImage, medals = e.Item1.ShownMedals,
						movie_url = levels.Where(l => l.MovieUrl.Length > 0).OrderByDescending(l => l.Score).Select(l => l.MovieUrl).FirstOrDefault() ?? string.Empty,
						coin = levels.Sum(l => l.MaxEarnings), combo_count = levels.Sum(l => l.Combo), perfect_count = levels.Sum(l => l.Perfect),
					};
				}).ToArray(),
			};
		}

		internal static readonly RankingVO.CATEGORY[] CATEGORIES =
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
			List<RankingInfoEventVO.Data> events = new List<RankingInfoEventVO.Data>();
			foreach (int eventCode in u.EventScores.Keys.OrderBy(c => c))
				foreach (RankingVO.CATEGORY category in CATEGORIES)
				{
					int place = Events.Place(s, u, eventCode, category);
					if (place > 0 && place <= top) events.Add(new RankingInfoEventVO.Data { event_code = eventCode, ranking_type = (int)category, rank = place });
				}
			RankingInfoVO.Data data = new RankingInfoVO.Data();
			data.rank_in = shops.Count + events.Count > 0;
			data.ranking_version = Version(call.Now);
			data.shops = shops.ToArray();
			data.events = events.ToArray();
			return data;
		}
	}
}
