// Stand-in for the game's server: achievements, judged from the achievement masters against the
// user's record. An achievement is reached when every condition its master sets (non-zero) holds:
// the level shop_level of shop_code cleared, earnings_stars stars in all (in shop_code when given),
// total_login_count login days, total_coin coins earned in stages, total_score in best scores,
// total_cats cats (none are kept yet). A master that sets none of them is never reached.
// - /api/achievements/not_received_count (GalleryProxy.RequestAchievementCount, GotoHome; response
//   ResponseDataElements.AchievementNotReceivedCount): reached and not yet received.
using System;
using System.Collections.Generic;
using System.Linq;
using Game.VO;

namespace Server
{
	static class Achievements
	{
		public static void Register(Router router)
		{
			router.Add("/api/achievements/not_received_count", Access.User, NotReceivedCount);
		}

		public static bool IsReached(UserRecord u, AchievementMasterVO.Data a)
		{
			bool any = false;
			IEnumerable<ShopRecord> shops = a.shop_code != 0 ? u.Shops.Values.Where(x => x.Code == a.shop_code) : u.Shops.Values;
			IEnumerable<LevelRecord> levels = shops.SelectMany(x => x.Levels.Values);
			if (a.shop_code != 0 && a.shop_level != 0)
			{
				any = true;
				if (!levels.Any(l => l.Level == a.shop_level && l.Cleared)) return false;
			}
			if (a.earnings_stars != 0)
			{
				any = true;
				if (levels.Sum(l => l.Stars) < a.earnings_stars) return false;
			}
			if (a.total_login_count != 0)
			{
				any = true;
				if (u.LoginDates.Count < a.total_login_count) return false;
			}
			if (a.total_coin != 0)
			{
				any = true;
				if (u.CoinEarned < a.total_coin) return false;
			}
			if (a.total_score != 0)
			{
				any = true;
				if (u.Shops.Values.SelectMany(x => x.Levels.Values).Sum(l => (long)l.Score) < a.total_score) return false;
			}
			if (a.total_cats != 0) return false;
			return any;
		}

		/// <summary>The codes of the achievements the user has reached.</summary>
		public static IEnumerable<int> Reached(ServerState s, UserRecord u)
		{
			return s.Masters.Achievements.Where(a => IsReached(u, a)).Select(a => a.code);
		}

		static object NotReceivedCount(Call call)
		{
			ResponseDataElements.AchievementNotReceivedCount count = new ResponseDataElements.AchievementNotReceivedCount();
			count.achievement_count = Reached(call.State, call.User).Count(code => !call.User.AchievementsReceived.Contains(code));
			return count;
		}
	}
}
