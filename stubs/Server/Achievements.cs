// Stand-in for the game's server: achievements and the trophies (cats, shop icons, medals) they give,
// judged from the achievement masters against the user's record. An achievement is reached when every
// condition its master sets (above 0; unused ones are -1) holds: the level shop_level of shop_code
// cleared, earnings_stars stars in all (in shop_code when given), total_login_count login days,
// total_coin coins earned in stages, total_score in best scores, total_cats cats (trophies of type 1);
// a master that sets only shop_code is reached once that shop is open, one that sets nothing never.
// A reached achievement gives its trophy; one with no reward (coin, exp and gems 0) counts as received.
// - /api/achievements (GalleryProxy.RequestAchievements, the home menu's gallery; response
//   AchievementVO.Response): every released achievement, its progress toward the master's target and
//   whether its reward may be received.
// - /api/achievements/received (body code; response ResponseDataElements.AchievementRecieved): pays the
//   reward (coin, free gems, exp) once; an unknown, unreached or already received code is refused.
// - /api/achievements/not_received_count (GotoHome; response AchievementNotReceivedCount).
// - users/info's trophies (Users.cs): the trophies the user got and the client has not yet taken;
//   /api/trophies/responded (body cats, shop_icons, medals: comma-separated codes) marks them taken.
// - /api/trophies/update_display (body medals: JSON of MedalVO.Selected): the medals shown with the
//   user's name in rankings, positions 1-3; a medal the user does not have is refused.
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Model;
using Game.VO;

namespace Server
{
	static class Achievements
	{
		public static void Register(Router router)
		{
			router.Add("/api/achievements", Access.User, List);
			router.Add("/api/achievements/received", Access.User, Received);
			router.Add("/api/achievements/not_received_count", Access.User, NotReceivedCount);
			router.Add("/api/trophies/responded", Access.User, Responded);
			router.Add("/api/trophies/update_display", Access.User, UpdateDisplay);
		}

		public static bool IsReached(UserRecord u, AchievementMasterVO.Data a)
		{
			bool any = false;
			IEnumerable<ShopRecord> shops = a.shop_code > 0 ? u.Shops.Values.Where(x => x.Code == a.shop_code) : u.Shops.Values;
			IEnumerable<LevelRecord> levels = shops.SelectMany(x => x.Levels.Values);
			if (a.shop_code > 0 && a.shop_level > 0)
			{
				any = true;
				if (!levels.Any(l => l.Level == a.shop_level && l.Cleared)) return false;
			}
			if (a.earnings_stars > 0)
			{
				any = true;
				if (levels.Sum(l => l.Stars) < a.earnings_stars) return false;
			}
			if (a.total_login_count > 0)
			{
				any = true;
				if (u.LoginDates.Count < a.total_login_count) return false;
			}
			if (a.total_coin > 0)
			{
				any = true;
				if (u.CoinEarned < a.total_coin) return false;
			}
			if (a.total_score > 0)
			{
				any = true;
				if (u.Shops.Values.SelectMany(x => x.Levels.Values).Sum(l => (long)l.Score) < a.total_score) return false;
			}
			if (a.total_cats > 0)
			{
				any = true;
				if (Cats(u) < a.total_cats) return false;
			}
			if (!any && a.shop_code > 0) return shops.Any(x => x.Open);
			return any;
		}

		/// <summary>The progress toward the target the client shows (AchievementMasterVO.GetTargetCount's field).</summary>
		public static long Progress(UserRecord u, AchievementMasterVO.Data a)
		{
			IEnumerable<ShopRecord> shops = a.shop_code > 0 ? u.Shops.Values.Where(x => x.Code == a.shop_code) : u.Shops.Values;
			if (a.shop_level != -1) return shops.Select(x => x.HighestCleared).DefaultIfEmpty(0).Max();
			if (a.earnings_stars != -1) return shops.SelectMany(x => x.Levels.Values).Sum(l => l.Stars);
			if (a.total_coin != -1) return u.CoinEarned;
			if (a.total_score != -1) return u.Shops.Values.SelectMany(x => x.Levels.Values).Sum(l => (long)l.Score);
			if (a.total_login_count != -1) return u.LoginDates.Count;
			if (a.total_cats != -1) return Cats(u);
			return 0;
		}

		/// <summary>The cats the user has: trophies of type 1.</summary>
		static int Cats(UserRecord u)
		{
			return u.Trophies.Keys.Count(k => k.StartsWith("1:"));
		}

		static bool HasReward(AchievementMasterVO.Data a)
		{
			return a.reward_coin != 0 || a.reward_exp != 0 || a.reward_free_gem != 0;
		}

		/// <summary>The codes of the achievements the user has reached.</summary>
		public static IEnumerable<int> Reached(ServerState s, UserRecord u)
		{
			return s.Masters.Achievements.Where(a => IsReached(u, a)).Select(a => a.code);
		}

		static IEnumerable<AchievementMasterVO.Data> Receivable(ServerState s, UserRecord u)
		{
			return s.Masters.Achievements.Where(a => HasReward(a) && IsReached(u, a) && !u.AchievementsReceived.Contains(a.code));
		}

		static string Key(int type, int code) { return type + ":" + code; }

		/// <summary>Gives a trophy (once) and returns whether it is new.</summary>
		public static bool Give(UserRecord u, int type, int code, long now)
		{
			if (u.Trophies.ContainsKey(Key(type, code))) return false;
			u.Trophies[Key(type, code)] = now;
			return true;
		}

		/// <summary>The trophies of reached achievements are given; those not yet taken by the client are listed.</summary>
		public static TrophyVO.Data[] NewTrophies(ServerState s, UserRecord u, long now)
		{
			foreach (AchievementMasterVO.Data a in s.Masters.Achievements.Where(a => a.trophy_code > 0 && IsReached(u, a)))
				Give(u, a.trophy_type, a.trophy_code, now);
			return u.Trophies.Where(t => !u.TrophiesTaken.Contains(t.Key)).Select(t => new TrophyVO.Data
			{
				type = int.Parse(t.Key.Split(':')[0]),
				code = int.Parse(t.Key.Split(':')[1]),
				acquired_at = t.Value,
			}).ToArray();
		}

		static object List(Call call)
		{
			UserRecord u = call.User;
			return new AchievementVO.Response
			{
				achievements = call.State.Masters.Achievements.Where(a => a.start_utime <= call.Now).Select(a => new AchievementVO.ResponseData
				{
					code = a.code,
					progress_count = (int)Math.Min(Progress(u, a), int.MaxValue),
					receivable = IsReached(u, a) && !u.AchievementsReceived.Contains(a.code),
				}).ToArray(),
			};
		}

		static object Received(Call call)
		{
			UserRecord u = call.User;
			int code = call.NeedInt("code");
			AchievementMasterVO.Data a = call.State.Masters.Achievements.FirstOrDefault(x => x.code == code);
			if (a.code != code || code == 0) throw new ApiException(ErrorCode.Play_AchievementNotFoundError);
			if (!IsReached(u, a)) throw new ApiException(ErrorCode.Play_AchievementNotAchieved);
			if (!HasReward(a) || !u.AchievementsReceived.Add(code)) throw new ApiException(ErrorCode.Play_AchievementAlreadyReceived);
			u.Coin += a.reward_coin;
			u.FreeGem += a.reward_free_gem;
			return new ResponseDataElements.AchievementRecieved { coin = a.reward_coin, free_gem = a.reward_free_gem, exp = call.State.GainExp(u, a.reward_exp) };
		}

		static object NotReceivedCount(Call call)
		{
			ResponseDataElements.AchievementNotReceivedCount count = new ResponseDataElements.AchievementNotReceivedCount();
			count.achievement_count = Receivable(call.State, call.User).Count();
			return count;
		}

		static object Responded(Call call)
		{
			UserRecord u = call.User;
			foreach (KeyValuePair<string, int> field in new Dictionary<string, int> { { "cats", 1 }, { "shop_icons", 2 }, { "medals", 3 } })
				foreach (string code in call.Str(field.Key, string.Empty).Split(',').Select(x => x.Trim()).Where(x => x.Length > 0))
					if (u.Trophies.ContainsKey(Key(field.Value, int.Parse(code)))) u.TrophiesTaken.Add(Key(field.Value, int.Parse(code)));
			return new Dictionary<string, object>();
		}

		static object UpdateDisplay(Call call)
		{
			UserRecord u = call.User;
			MedalVO.Selected[] medals = LitJson.JsonMapper.ToObject<MedalVO.Selected[]>(call.Str("medals", "[]"));
			if (medals.Any(m => m.position_id < 1 || m.position_id > 3 || (m.medal_code != MedalVO.NONE_CODE && !u.Trophies.ContainsKey(Key(3, m.medal_code)))))
				throw new ApiException(ErrorCode.Request_InvalidParamsError);
			u.ShownMedals = medals.Where(m => m.medal_code != MedalVO.NONE_CODE).OrderBy(m => m.position_id).ToArray();
			return new Dictionary<string, object>();
		}
	}
}
