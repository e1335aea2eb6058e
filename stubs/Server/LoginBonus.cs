// Stand-in for the game's server: the daily login bonus and the login-bonus bingo
// (/api/users/login_bonus, UserProxy.LoadLoginBonus from GotoHome; response LoginBonusVO.Data).
// The first call of a server day (UTC) counts a login: the streak goes on after yesterday's login or
// starts again at 1, and the day's rewards of Data/rules.txt ("login_bonus DAY coin|free_gem N")
// are paid into the wallet and listed in "bonuses"; later calls that day list none. The bingo of the
// month (bingo_masters: month as yyyyMM or 1-12, or 0 for any month; seat_codes) opens one square of the first unfinished seat on each
// login day (new_index that day, last_index after); a finished row, column or diagonal is a bingo
// line and pays the seat's prize_gem (bingo_lines lists the lines that the square opened now completed). "bingo.coin" and "bingo.free_gem" are the wallet's totals, as
// the client overwrites its own with them. A user back after days away gets the comeback bonus
// (Special); /api/users/extra_bingo opens one more square for coins (ExtraBingo). Days are the
// server's clock (ServerState.Clock), which tests move on.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Game.Model;
using Game.VO;

namespace Server
{
	static class LoginBonus
	{
		public static void Register(Router router)
		{
			router.Add("/api/users/login_bonus", Access.User, Login);
			router.Add("/api/users/extra_bingo", Access.User, ExtraBingo);
		}

		public static int DayOf(long unixTime)
		{
			DateTime d = DateTimeOffset.FromUnixTimeSeconds(unixTime).UtcDateTime;
			return d.Year * 10000 + d.Month * 100 + d.Day;
		}

		static int PreviousDay(int day)
		{
			DateTime d = DateTime.ParseExact(day.ToString(), "yyyyMMdd", CultureInfo.InvariantCulture);
			DateTime p = d.AddDays(-1);
			return p.Year * 10000 + p.Month * 100 + p.Day;
		}

		static object Login(Call call)
		{
			ServerState s = call.State;
			UserRecord u = call.User;
			int today = DayOf(call.Now);
			List<LoginBonusVO.Bonus> bonuses = new List<LoginBonusVO.Bonus>();
			bool firstToday = !u.LoginDates.Contains(today);
			List<LoginBonusVO.SpecialBonus> specials = new List<LoginBonusVO.SpecialBonus>();
			if (firstToday)
			{
				int away = u.LoginDates.Count == 0 ? 0 : DaysBetween(u.LoginDates[u.LoginDates.Count - 1], today) - 1;
				specials.AddRange(Special(s, u, away));
				u.LoginStreak = u.LoginDates.Count > 0 && u.LoginDates[u.LoginDates.Count - 1] == PreviousDay(today) ? u.LoginStreak + 1 : 1;
				u.LoginDates.Add(today);
				bonuses.AddRange(BonusesOfDay(s, u.LoginStreak));
				foreach (LoginBonusVO.Bonus b in bonuses)
				{
					if (b.attach_type == (int)LoginBonusVO.AttachType.MONEY) u.Coin += b.attach_num;
					else if (b.attach_type == (int)LoginBonusVO.AttachType.FREE_GEM) u.FreeGem += b.attach_num;
				}
			}

			LoginBonusVO.Data data = new LoginBonusVO.Data();
			data.date = today;
			data.bonuses = bonuses.ToArray();
			data.special_login_bonuses = specials.ToArray();
			data.bingo = Bingo(s, u, call.Now, firstToday);
			return data;
		}

		static int DaysBetween(int from, int to)
		{
			DateTime a = DateTime.ParseExact(from.ToString(), "yyyyMMdd", CultureInfo.InvariantCulture);
			DateTime b = DateTime.ParseExact(to.ToString(), "yyyyMMdd", CultureInfo.InvariantCulture);
			return (int)(b - a).TotalDays;
		}

		/// <summary>
		/// The comeback bonus (special_login_bonus_masters): a user back after at least no_login_count
		/// days away starts it; each first login of a day then takes the rewards of the next login_count
		/// (special_login_reward_masters; reward_type 1 coin, 2 gem) into the wallet, and "login_info"
		/// marks each day received with '1'. It ends after its last login_count.
		/// </summary>
		static IEnumerable<LoginBonusVO.SpecialBonus> Special(ServerState s, UserRecord u, int daysAway)
		{
			if (daysAway > 0)
				foreach (SpecialLoginBonusMastersVO.Data m in s.Masters.Get<SpecialLoginBonusMastersVO.Data>().OrderByDescending(m => m.no_login_count))
					if (m.no_login_count > 0 && daysAway >= m.no_login_count) { u.SpecialBonusCode = m.code; u.SpecialBonusDays = string.Empty; break; }
			if (u.SpecialBonusCode == 0) yield break;
			SpecialLoginRewardMastersVO.Data[] rewards = s.Masters.Get<SpecialLoginRewardMastersVO.Data>().Where(r => r.special_login_bonus_code == u.SpecialBonusCode).ToArray();
			int count = u.SpecialBonusDays.Length + 1;
			if (count > rewards.Select(r => r.login_count).DefaultIfEmpty(0).Max()) { u.SpecialBonusCode = 0; yield break; }
			u.SpecialBonusDays += "1";
			List<LoginBonusVO.Reward> today = new List<LoginBonusVO.Reward>();
			foreach (SpecialLoginRewardMastersVO.Data r in rewards.Where(r => r.login_count == count).OrderBy(r => r.reward_index))
			{
				int num = r.reward_num;
				if (r.reward_type == 1) u.Coin += num;
				else if (r.reward_type == 2) u.FreeGem += num;
				today.Add(new LoginBonusVO.Reward { reward_type = r.reward_type, reward_num = num });
			}
			yield return new LoginBonusVO.SpecialBonus { code = u.SpecialBonusCode, bonuses = today.ToArray(), login_info = u.SpecialBonusDays };
		}

		/// <summary>The rewards for this streak day; after the last day of the table it starts over.</summary>
		static IEnumerable<LoginBonusVO.Bonus> BonusesOfDay(ServerState s, int streak)
		{
			List<string[]> rows = s.Rules.All("login_bonus").Select(v => v.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries)).Where(p => p.Length == 3).ToList();
			int days = rows.Select(p => int.Parse(p[0])).DefaultIfEmpty(0).Max();
			if (days == 0) yield break;
			int day = (streak - 1) % days + 1;
			foreach (string[] p in rows.Where(p => int.Parse(p[0]) == day))
			{
				int type = p[1] == "coin" ? (int)LoginBonusVO.AttachType.MONEY : p[1] == "free_gem" ? (int)LoginBonusVO.AttachType.FREE_GEM : 0;
				if (type != 0) yield return new LoginBonusVO.Bonus { attach_type = type, attach_num = int.Parse(p[2]) };
			}
		}

		// ---- the bingo ----

		/// <summary>The bingo of this month (month yyyyMM, else 1-12, else 0 for every month), or none.</summary>
		static BingoMasterVO.Data? BingoOfMonth(ServerState s, long now)
		{
			DateTime d = DateTimeOffset.FromUnixTimeSeconds(now).UtcDateTime;
			foreach (BingoMasterVO.Data b in s.Masters.Bingos)
				if (b.month == d.Year * 100 + d.Month) return b;
			foreach (BingoMasterVO.Data b in s.Masters.Bingos)
				if (b.month == d.Month) return b;
			foreach (BingoMasterVO.Data b in s.Masters.Bingos)
				if (b.month == 0) return b;
			return null;
		}

		static int FoodCount(ServerState s, int seatCode)
		{
			foreach (BingoSeatMasterVO.Data seat in s.Masters.BingoSeats)
				if (seat.code == seatCode) return Codes(seat.food_codes).Count;
			return 0;
		}

		static int PrizeGem(ServerState s, int seatCode)
		{
			foreach (BingoSeatMasterVO.Data seat in s.Masters.BingoSeats)
				if (seat.code == seatCode) return seat.prize_gem;
			return 0;
		}

		static List<int> Codes(string list)
		{
			List<int> codes = new List<int>();
			foreach (string part in (list ?? string.Empty).Split(','))
			{
				int code;
				if (int.TryParse(part.Trim(), out code)) codes.Add(code);
			}
			return codes;
		}

		static BingoVO.Data Bingo(ServerState s, UserRecord u, long now, bool firstToday)
		{
			BingoMasterVO.Data? master = BingoOfMonth(s, now);
			if (master != null && firstToday)
			{
				BingoSeatState open = NextSquare(s, u, master.Value);
				if (open != null) u.FreeGem += Open(s, open);
			}
			else if (master != null) NextSquare(s, u, master.Value);
			return Answer(s, u, master);
		}

		/// <summary>Moves each seat's "new" square to its last one (a square is new only in the answer that opened it); gives the first unfinished seat, or null.</summary>
		static BingoSeatState NextSquare(ServerState s, UserRecord u, BingoMasterVO.Data master)
		{
			List<BingoSeatState> seats = u.BingoSeats(master.code, Codes(master.seat_codes));
			foreach (BingoSeatState seat in seats)
				if (seat.NewIndex != 0) { seat.LastIndex = seat.NewIndex; seat.NewIndex = 0; }
			return seats.FirstOrDefault(x => x.Marked.Count < FoodCount(s, x.SeatCode));
		}

		/// <summary>The user's bingo as the client reads it; hit_flag is set when the square opened now holds a hit food (food_masters.hit_flag).</summary>
		static BingoVO.Data Answer(ServerState s, UserRecord u, BingoMasterVO.Data? master)
		{
			BingoVO.Data data = new BingoVO.Data();
			data.banners = new int[0];
			data.seats = new BingoSeatVO.Data[0];
			if (master != null)
			{
				data.bingo_code = master.Value.code;
				data.seats = u.BingoSeats(master.Value.code, Codes(master.Value.seat_codes)).Select(x => new BingoSeatVO.Data
				{
					seat_code = x.SeatCode,
					marked_indexes = x.Marked.ToArray(),
					last_index = x.LastIndex,
					new_index = x.NewIndex,
					open_index = 0,
					waiting_indexes = new int[0],
					bingo_lines = x.NewIndex == 0 ? new int[0] : x.Lines.Where(l => LineSquares(FoodCount(s, x.SeatCode), l).Contains(x.NewIndex)).ToArray(),
					hit_flag = x.NewIndex != 0 && IsHitFood(s, x.SeatCode, x.NewIndex),
				}).ToArray();
			}
			data.coin = u.Coin;
			data.free_gem = u.FreeGem;
			return data;
		}

		static bool IsHitFood(ServerState s, int seatCode, int index)
		{
			foreach (BingoSeatMasterVO.Data seat in s.Masters.BingoSeats)
				if (seat.code == seatCode)
				{
					List<int> foods = Codes(seat.food_codes);
					if (index < 1 || index > foods.Count) return false;
					return s.Masters.Get<FoodMasterVO.Data>().Any(f => f.code == foods[index - 1] && f.hit_flag == 1);
				}
			return false;
		}

		/// <summary>
		/// /api/users/extra_bingo (UserProxy.RequestOneMoreBingo, the bingo window's retry; body
		/// bingo_code): one more square of the first unfinished seat today, for the seat's price_coin.
		/// The month's bingo must be the one asked for (User_BingoExtendMonth), today's login must have
		/// been counted (User_BingoExtendDay: the day turned since), a square must be left
		/// (User_AllBingoAlreadyOpened) and the coins must do (User_NotEnoughCoinError).
		/// </summary>
		static object ExtraBingo(Call call)
		{
			ServerState s = call.State;
			UserRecord u = call.User;
			int code = call.NeedInt("bingo_code");
			BingoMasterVO.Data? master = BingoOfMonth(s, call.Now);
			if (master == null || master.Value.code != code) throw new ApiException(ErrorCode.User_BingoExtendMonth);
			if (!u.LoginDates.Contains(DayOf(call.Now))) throw new ApiException(ErrorCode.User_BingoExtendDay);
			List<BingoSeatState> seats = u.BingoSeats(master.Value.code, Codes(master.Value.seat_codes));
			BingoSeatState open = seats.FirstOrDefault(x => x.Marked.Count < FoodCount(s, x.SeatCode));
			if (open == null) throw new ApiException(ErrorCode.User_AllBingoAlreadyOpened);
			int price = s.Masters.BingoSeats.Where(x => x.code == open.SeatCode).Select(x => x.price_coin).FirstOrDefault();
			if (u.Coin < price) throw new ApiException(ErrorCode.User_NotEnoughCoinError);
			u.Coin -= price;
			NextSquare(s, u, master.Value);
			u.FreeGem += Open(s, open);
			return Answer(s, u, master);
		}

		/// <summary>Opens a random unmarked square (1-based) of the seat; returns the gems its new bingo lines pay.</summary>
		public static int Open(ServerState s, BingoSeatState seat)
		{
			int count = FoodCount(s, seat.SeatCode);
			List<int> free = Enumerable.Range(1, count).Where(i => !seat.Marked.Contains(i)).ToList();
			if (free.Count == 0) return 0;
			int index = free[s.Random.Next(free.Count)];
			seat.Marked.Add(index);
			seat.NewIndex = index;
			int gems = 0;
			foreach (int line in Lines(count))
				if (!seat.Lines.Contains(line) && LineSquares(count, line).All(seat.Marked.Contains))
				{
					seat.Lines.Add(line);
					gems += PrizeGem(s, seat.SeatCode);
				}
			return gems;
		}

		/// <summary>The lines of a square seat of n*n squares, numbered from 1 as BingoSeat reads them (m_bingoEffect[line - 1]): n rows, n columns, 2 diagonals (none if not square).</summary>
		static IEnumerable<int> Lines(int count)
		{
			int n = (int)Math.Round(Math.Sqrt(count));
			if (n * n != count || n < 2) return Enumerable.Empty<int>();
			return Enumerable.Range(1, 2 * n + 2);
		}

		static IEnumerable<int> LineSquares(int count, int line)
		{
			int n = (int)Math.Round(Math.Sqrt(count));
			for (int i = 0; i < n; i++)
			{
				if (line <= n) yield return (line - 1) * n + i + 1;
				else if (line <= 2 * n) yield return i * n + (line - n);
				else if (line == 2 * n + 1) yield return i * n + i + 1;
				else yield return i * n + (n - 1 - i) + 1;
			}
		}
	}

	/// <summary>One bingo seat of a user: its squares marked (1-based), the newest and the one before, its lines.</summary>
	public sealed class BingoSeatState
	{
		public int SeatCode;
		public List<int> Marked = new List<int>();
		public int NewIndex;
		public int LastIndex;
		public List<int> Lines = new List<int>();
	}
}
