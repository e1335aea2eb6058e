// Stand-in for the game's server: the daily login bonus and the login-bonus bingo
// (/api/users/login_bonus, UserProxy.LoadLoginBonus from GotoHome; response LoginBonusVO.Data).
// The first call of a server day (UTC) counts a login: the streak goes on after yesterday's login or
// starts again at 1, and the day's rewards of Data/rules.txt ("login_bonus DAY coin|free_gem N")
// are paid into the wallet and listed in "bonuses"; later calls that day list none. The bingo of the
// month (bingo_masters: month as yyyyMM or 1-12, or 0 for any month; seat_codes) opens one square of the first unfinished seat on each
// login day (new_index that day, last_index after); a finished row, column or diagonal is a bingo
// line and pays the seat's prize_gem. "bingo.coin" and "bingo.free_gem" are the wallet's totals, as
// the client overwrites its own with them.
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
			if (firstToday)
			{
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
			data.special_login_bonuses = new LoginBonusVO.SpecialBonus[0];
			data.bingo = Bingo(s, u, call.Now, firstToday);
			return data;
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
			BingoVO.Data data = new BingoVO.Data();
			data.banners = new int[0];
			data.seats = new BingoSeatVO.Data[0];
			BingoMasterVO.Data? master = BingoOfMonth(s, now);
			if (master != null)
			{
				data.bingo_code = master.Value.code;
				List<BingoSeatState> seats = u.BingoSeats(master.Value.code, Codes(master.Value.seat_codes));
				foreach (BingoSeatState seat in seats)
				{
					// A square is "new" only in the answer that opened it; after that it is the last one.
					if (seat.NewIndex != 0) { seat.LastIndex = seat.NewIndex; seat.NewIndex = 0; }
				}
				if (firstToday)
				{
					BingoSeatState open = seats.FirstOrDefault(x => x.Marked.Count < FoodCount(s, x.SeatCode));
					if (open != null) u.FreeGem += Open(s, open);
				}
				data.seats = seats.Select(x => new BingoSeatVO.Data
				{
					seat_code = x.SeatCode,
					marked_indexes = x.Marked.ToArray(),
					last_index = x.LastIndex,
					new_index = x.NewIndex,
					open_index = 0,
					waiting_indexes = new int[0],
					bingo_lines = x.Lines.ToArray(),
					hit_flag = false,
				}).ToArray();
			}
			data.coin = u.Coin;
			data.free_gem = u.FreeGem;
			return data;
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

		/// <summary>The lines of a square seat of n*n squares: n rows, n columns, 2 diagonals (none if not square).</summary>
		static IEnumerable<int> Lines(int count)
		{
			int n = (int)Math.Round(Math.Sqrt(count));
			if (n * n != count || n < 2) return Enumerable.Empty<int>();
			return Enumerable.Range(0, 2 * n + 2);
		}

		static IEnumerable<int> LineSquares(int count, int line)
		{
			int n = (int)Math.Round(Math.Sqrt(count));
			for (int i = 0; i < n; i++)
			{
				if (line < n) yield return line * n + i + 1;
				else if (line < 2 * n) yield return i * n + (line - n) + 1;
				else if (line == 2 * n) yield return i * n + i + 1;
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
