// Stand-in for the game's server: the stages area (shop progress kept per user and shop level).
// - /api/stages/cleared_logs and /api/stages/extra/cleared_logs (UserProxy.SendPlayLogs, GotoHome's
//   upload of results played offline; body "data" = MessagePack of CookingRecordVO.Results[] or
//   ExtraResults[]; response ResponseDataElements.PlayLogs): each log is checked (known and open shop,
//   a level that exists and is reachable, no negative counts) and taken in once (a log sent again is
//   "accepted" without counting twice): the stage's best score, earnings, stars (shop level master's
//   earnings_star1-3), combo and perfects are kept, the coins and exp are added to the user's account.
//   GotoHome has already taken the wallet from users/state, so "coin" is the coins the logs paid and
//   exp carries the rank-up bonuses (bonus_coin, bonus_gem; the client adds both after the answer),
//   with exp.rank/exp.exp the server's rank; adjust_stage_datas gives the server's record of each
//   stage played where it differs from the log.
// - /api/stages/friends (UserProxy.LoadFriendProgresses; body shop_code, friends = Facebook ids):
//   for each friend who plays here, the highest level cleared in that shop and the last login.
// - /api/stages/profits (the home's idle profit; response ProfitAccepted): the profit of each open
//   shop, from its highest cleared level's master (profits coins every profits_cycle days, at most
//   profit_max_periods of them), paid out.
// - /api/stages/unlock (UserProxy.RequestUnlockShop, the home's shop lock window; body shop_code,
//   event_code; response UnlockShop): opens a known shop the user's rank allows (require_player_level)
//   for its price_coin and price_gem (a running ranking event's prices for the event's shop, at any rank; free gems
//   first, then paid), or says which is short.
// - /api/stages/charge_bonus (the stage's bonus item window; body shop_code, pack; response ChargeBonus):
//   pack times the shop's recharge_price in gems (free first) buys pack times its recharge_amount of
//   bonus items; charged_bonus is the shop's count after it (BonusItems).
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Model;
using Game.VO;

namespace Server
{
	static class Stages
	{
		public const int NORMAL_LEVELS = 40;

		public static void Register(Router router)
		{
			router.Add("/api/stages/cleared_logs", Access.User, ClearedLogs);
			router.Add("/api/stages/extra/cleared_logs", Access.User, ExtraClearedLogs);
			router.Add("/api/stages/friends", Access.User, Friends);
			router.Add("/api/stages/profits", Access.User, Profits);
			router.Add("/api/stages/unlock", Access.User, Unlock);
			router.Add("/api/stages/charge_bonus", Access.User, ChargeBonus);
		}

		public static ShopLevelMasterVO.Data? LevelMaster(ServerState s, int shop, int level)
		{
			foreach (ShopLevelMasterVO.Data l in s.Masters.ShopLevels)
				if (l.shop_code == shop && l.level == level) return l;
			return null;
		}


		/// <summary>Stores one played result of a level (plays, best score, earnings, stars, combo, perfects) and pays its
		/// coins; gives its stars. The level counts as cleared from one star, or when clearedAnyway.</summary>
		internal static int RecordPlay(ServerState s, UserRecord u, ShopRecord shop, LevelRecord level, CookingRecordVO.Results r, long now, bool clearedAnyway)
		{
			int stars = StarsOf(s, r.shop_code, r.level, r.score, r.cleared);
			level.PlayCount++;
			if (stars > 0 || clearedAnyway)
			{
				if (!level.Cleared && shop.ProfitSince == 0) shop.ProfitSince = now;
				level.Cleared = true;
			}
			if (r.score > level.Score) { level.Score = r.score; level.ScoreUpdatedAt = now; level.MovieUrl = r.movie_url ?? string.Empty; }
			level.MaxEarnings = Math.Max(level.MaxEarnings, r.coin);
			level.Stars = Math.Max(level.Stars, stars);
			level.Combo = Math.Max(level.Combo, r.combo_count);
			level.Perfect = Math.Max(level.Perfect, r.perfect_count);
			shop.BonusUsed += r.used_bonus;
			u.Coin += r.coin;
			u.CoinEarned += r.coin;
			return stars;
		}

		/// <summary>Stars for a score on a level: one for each of earnings_star1-3 reached (without a master: 1 when cleared).</summary>
		public static int StarsOf(ServerState s, int shop, int level, int score, bool cleared)
		{
			ShopLevelMasterVO.Data? m = LevelMaster(s, shop, level);
			if (m == null) return cleared ? 1 : 0;
			int stars = 0;
			if (score >= m.Value.earnings_star1) stars++;
			if (score >= m.Value.earnings_star2) stars++;
			if (score >= m.Value.earnings_star3) stars++;
			return stars;
		}

		/// <summary>Why a stage result cannot be taken in, or null when it can.</summary>
		internal static string Refusal(ServerState s, UserRecord u, int shopCode, int level, int[] counts)
		{
			if (s.Masters.Shops.Length > 0 && !s.Masters.HasShop(shopCode)) return "unknown shop";
			ShopRecord shop;
			if (!u.Shops.TryGetValue(shopCode, out shop) || !shop.Open) return "shop locked";
			if (level < 1 || level > NORMAL_LEVELS) return "no such level";
			if (s.Masters.ShopLevels.Length > 0 && LevelMaster(s, shopCode, level) == null) return "no such level";
			if (level > shop.HighestCleared + 1) return "level locked";
			if (counts.Any(c => c < 0)) return "negative count";
			return null;
		}

		/// <summary>Keeps a play of a shop's endless (extra) stage (kept as level 41); false when it is refused.</summary>
		public static bool RecordExtra(ServerState s, UserRecord u, CookingRecordVO.ExtraResults r, long now)
		{
			ShopRecord shop;
			bool known = s.Masters.Shops.Length == 0 || s.Masters.HasShop(r.shop_code);
			// The endless (extra) stage opens once every normal level of the shop is cleared.
			if (!known || !u.Shops.TryGetValue(r.shop_code, out shop) || !shop.Open || shop.HighestCleared < NORMAL_LEVELS
				|| r.score < 0 || r.customer_count < 0 || r.combo_count < 0)
				return false;
			LevelRecord level = shop.Level(NORMAL_LEVELS + 1);
			level.PlayCount++;
			level.Cleared = true;
			if (r.score > level.Score) { level.Score = r.score; level.ScoreUpdatedAt = now; level.MovieUrl = r.movie_url ?? string.Empty; }
			level.Combo = Math.Max(level.Combo, r.combo_count);
			level.Perfect = Math.Max(level.Perfect, r.perfect_count);
			return true;
		}

		static object ClearedLogs(Call call)
		{
			ServerState s = call.State;
			UserRecord u = call.User;
			List<ResponseDataElements.AdjustStageData> adjust = new List<ResponseDataElements.AdjustStageData>();
			int coin = 0, gainedExp = 0;
			ResponseDataElements.PlayLogs response = TakeLogs(u, call.Packed<CookingRecordVO.Results[]>("data"), r => r.log_index, r => r.play_start,
				r => "n|" + r.shop_code + "|" + r.level + "|" + r.play_start + "|" + r.log_index + "|" + r.score, r =>
				{
					if (Refusal(s, u, r.shop_code, r.level, new[] { r.score, r.coin, r.exp, r.used_bonus, r.customer_count, r.perfect_count, r.combo_count }) != null) return false;
					ShopRecord shop = u.Shop(r.shop_code);
					LevelRecord level = shop.Level(r.level);
					int stars = RecordPlay(s, u, shop, level, r, call.Now, r.cleared);
					coin += r.coin;
					gainedExp += r.exp;
					adjust.RemoveAll(a => a.code == UniqueId(r.shop_code, r.level));
					if (level.Score != r.score || level.MaxEarnings != r.coin || level.Stars != stars || level.Combo != r.combo_count)
						adjust.Add(AdjustOf(r.shop_code, level));
					return true;
				});
			response.adjust_stage_datas = adjust.ToArray();
			response.coin = coin;
			response.exp = s.GainExp(u, gainedExp);
			return response;
		}

		static object ExtraClearedLogs(Call call)
		{
			ResponseDataElements.PlayLogs response = TakeLogs(call.User, call.Packed<CookingRecordVO.ExtraResults[]>("data"), r => r.log_index, r => r.play_start,
				r => "e|" + r.shop_code + "|" + r.level + "|" + r.play_start + "|" + r.log_index + "|" + r.score, r => RecordExtra(call.State, call.User, r, call.Now));
			response.exp = call.State.GainExp(call.User, 0);
			return response;
		}

		/// <summary>Takes in play logs in the order they were played, each once: a log sent again is "accepted" without counting
		/// twice, one that record refuses is an "error".</summary>
		static ResponseDataElements.PlayLogs TakeLogs<T>(UserRecord u, T[] logs, Func<T, int> index, Func<T, long> start, Func<T, string> key, Func<T, bool> record)
		{
			List<int> success = new List<int>(), accepted = new List<int>(), error = new List<int>();
			foreach (T r in (logs ?? new T[0]).OrderBy(index).ThenBy(start))
			{
				if (u.PlayLogKeys.Contains(key(r))) accepted.Add(index(r));
				else if (!record(r)) error.Add(index(r));
				else
				{
					u.PlayLogKeys.Add(key(r));
					success.Add(index(r));
				}
			}
			ResponseDataElements.PlayLogs p = new ResponseDataElements.PlayLogs();
			p.success = success.ToArray();
			p.accepted = accepted.ToArray();
			p.error = error.ToArray();
			p.adjust_stage_datas = new ResponseDataElements.AdjustStageData[0];
			p.clear_reward = new ResponseDataElements.ClearReward();
			return p;
		}

		/// <summary>The client paid itself the rank-up bonuses when it played; the answer carries the rank, not the bonuses again.</summary>
		internal static ResponseDataElements.Exp ExpAnswer(ResponseDataElements.Exp e)
		{
			e.bonus_coin = 0;
			e.bonus_gem = 0;
			e.additional_bonus_gem = 0;
			return e;
		}

		public static string UniqueId(int shop, int level)
		{
			return Core.Utils.ZeroPadding(shop, 2) + Core.Utils.ZeroPadding(level, 2);
		}

		static ResponseDataElements.AdjustStageData AdjustOf(int shop, LevelRecord level)
		{
			return new ResponseDataElements.AdjustStageData
			{
				code = UniqueId(shop, level.Level),
				score = level.Score,
				earnings_stars = level.Stars,
				combo_count = level.Combo,
				max_earnings = level.MaxEarnings,
			};
		}

		static object Friends(Call call)
		{
			ServerState s = call.State;
			int shopCode = call.NeedInt("shop_code");
			string list = call.Str("friends", string.Empty);
			List<FriendVO.ShopProgressData> friends = new List<FriendVO.ShopProgressData>();
			foreach (string raw in list.Split(','))
			{
				string fbId = raw.Trim();
				if (fbId.Length == 0) continue;
				UserRecord friend = s.Users.Values.FirstOrDefault(x => x.FacebookId == fbId);
				if (friend == null || friend == call.User) continue;
				ShopRecord shop;
				friend.Shops.TryGetValue(shopCode, out shop);
				friends.Add(new FriendVO.ShopProgressData
				{
					facebook_id = fbId,
					level = shop == null ? 0 : shop.HighestCleared,
					last_login = (int)friend.LastAccessAt,
				});
			}
			return new ResponseDataElements.FriendShopProgressDatas { friends = friends.ToArray() };
		}

		static object Unlock(Call call)
		{
			ServerState s = call.State;
			UserRecord u = call.User;
			int code = call.NeedInt("shop_code");
			ShopMasterVO.Data? master = s.Masters.Shops.Where(x => x.code == code).Cast<ShopMasterVO.Data?>().FirstOrDefault();
			if (master == null) throw new ApiException(ErrorCode.Play_UnknownMasterError);
			ShopRecord shop = u.Shop(code);
			if (shop.Open) throw new ApiException(ErrorCode.Play_StageUnlockFailedError, 400, "already open");
			int coin = master.Value.price_coin, gem = master.Value.price_gem;
			bool byEvent = false;
			// A ranking event running on the shop sells its entry at the event's prices, whatever the rank (ShopLock lets it).
			int eventCode = call.Int("event_code", 0);
			foreach (RankingEventMasterVO.Data e in s.Masters.Get<RankingEventMasterVO.Data>())
				if (eventCode != 0 && e.code == eventCode && e.shop_code == code && e.available != 0 && e.start_utime <= call.Now && call.Now < e.end_utime)
				{
					coin = e.price_coin;
					gem = e.price_gem;
					byEvent = true;
				}
			if (!byEvent && u.Rank < master.Value.require_player_level) throw new ApiException(ErrorCode.Play_StageLockedError);
			int[] gems = Pay(u, coin, gem);
			shop.Open = true;
			return new ResponseDataElements.UnlockShop { coin = coin, free_gem = gems[0], paid_gem = gems[1] };
		}

		/// <summary>Takes a price from the wallet, free gems before paid ones, or says which is short; gives the free and paid gems taken.</summary>
		public static int[] Pay(UserRecord u, int coin, int gem)
		{
			if (u.Coin < coin) throw new ApiException(ErrorCode.User_NotEnoughCoinError);
			int free = PayGem(u, gem);
			u.Coin -= coin;
			return new[] { free, gem - free };
		}

		/// <summary>Takes a price in gems, free gems first; gives the free part (refused when short).</summary>
		internal static int PayGem(UserRecord u, int gem)
		{
			if (u.FreeGem + u.PaidGem < gem) throw new ApiException(ErrorCode.User_NotEnoughGemError);
			int free = Math.Min(u.FreeGem, gem);
			u.FreeGem -= free;
			u.PaidGem -= gem - free;
			return free;
		}

		static object ChargeBonus(Call call)
		{
			ServerState s = call.State;
			UserRecord u = call.User;
			int code = call.NeedInt("shop_code"), pack = call.NeedInt("pack");
			ShopMasterVO.Data? master = s.Masters.Shops.Where(x => x.code == code).Cast<ShopMasterVO.Data?>().FirstOrDefault();
			if (master == null) throw new ApiException(ErrorCode.Play_UnknownMasterError);
			ShopRecord shop = u.Shop(code);
			if (!shop.Open || pack <= 0) throw new ApiException(ErrorCode.Request_InvalidParamsError);
			int[] gems = Pay(u, 0, pack * master.Value.recharge_price);
			shop.BonusCharged += pack * master.Value.recharge_amount;
			return new ResponseDataElements.ChargeBonus { charged_bonus = BonusItems(shop, master.Value), free_gem = gems[0], paid_gem = gems[1] };
		}

		/// <summary>The shop's bonus items: its recharge amount once the bonus opens, plus those bought, less those used.</summary>
		static int BonusItems(ShopRecord shop, ShopMasterVO.Data master)
		{
			return (BonusOpen(shop, master) ? master.recharge_amount : 0) + shop.BonusCharged - shop.BonusUsed;
		}

		/// <summary>The shop's bonus is open: bonus_unlock_level cleared, or unlocked for gems (/api/stages/unlock_bonus).</summary>
		internal static bool BonusOpen(ShopRecord shop, ShopMasterVO.Data master)
		{
			return shop.BonusUnlocked || shop.HighestCleared >= master.bonus_unlock_level;
		}

		public struct ReadyProfit
		{
			public int Shop;
			public int Coin;
			public int Periods;
			public bool Max;
		}

		/// <summary>The idle profit waiting in each open shop that has a cleared level.</summary>
		public static List<ReadyProfit> ReadyProfits(ServerState s, UserRecord u, long now)
		{
			List<ReadyProfit> ready = new List<ReadyProfit>();
			int cap = s.Rules.Int("profit_max_periods", 3);
			foreach (ShopRecord shop in u.Shops.Values.OrderBy(x => x.Code))
			{
				int level = shop.HighestCleared;
				if (!shop.Open || level == 0 || shop.ProfitSince == 0) continue;
				ShopLevelMasterVO.Data? m = LevelMaster(s, shop.Code, level);
				if (m == null || m.Value.profits <= 0 || m.Value.profits_cycle <= 0) continue;
				long periods = (now - shop.ProfitSince) / (m.Value.profits_cycle * 86400L);
				if (periods <= 0) continue;
				int n = (int)Math.Min(periods, cap);
				ready.Add(new ReadyProfit { Shop = shop.Code, Coin = n * m.Value.profits, Periods = n, Max = n >= cap });
			}
			return ready;
		}

		static object Profits(Call call)
		{
			ServerState s = call.State;
			UserRecord u = call.User;
			List<ResponseDataElements.ProfitAcceptedDetail> details = new List<ResponseDataElements.ProfitAcceptedDetail>();
			int total = 0;
			foreach (ReadyProfit p in ReadyProfits(s, u, call.Now))
			{
				ShopRecord shop = u.Shop(p.Shop);
				ShopLevelMasterVO.Data m = LevelMaster(s, p.Shop, shop.HighestCleared).Value;
				// Time past the cap is lost; otherwise the part of a period not yet full carries over.
				shop.ProfitSince = p.Max ? call.Now : shop.ProfitSince + p.Periods * m.profits_cycle * 86400L;
				u.Coin += p.Coin;
				total += p.Coin;
				details.Add(new ResponseDataElements.ProfitAcceptedDetail { shop_code = p.Shop, coin = p.Coin });
			}
			return new ResponseDataElements.ProfitAccepted { total_coin = total, profits = details.ToArray() };
		}
	}
}
