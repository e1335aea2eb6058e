using System.Collections.Generic;
using System.Linq;
using Game.VO;
using Xunit;

namespace Game.Tests
{
	/// <summary>Going home, the home (shop locks, profits, the fortune button that opens the bingo), the login bonus and its bingo.</summary>
	public class HomeTests
	{
		/// <summary>The bingo window's roulette, as its clips' events would play it: stop, then its four items take turns to pass the
		/// centre (the one passing the centre half a turn ahead of the one that comes round with the next food), the result, the seat
		/// (a bingo line brings its bonus window); with dumps, the screen after each centre.</summary>
		static IEnumerable<string> Roulette(bool dumps = false)
		{
			yield return "tap stopRouletteButton";
			yield return "wait 0.3";
			foreach (int i in Enumerable.Range(1, 20))
			{
				yield return "send RouletteItem(Clone)#" + (i - 1) % 4 + " OnCall FINISH_HANDLE";
				yield return "send RouletteItem(Clone)#" + (i + 1) % 4 + " OnCall CENTER_HANDLE";
				if (dumps) yield return "dump";
			}
			yield return "send animationEventHandler OnCall APPEAR_HANDLE";
			yield return "send animationEventHandler OnCall APPEARED_HANDLE";
			yield return "wait 0.3";
			// A square of a hit food shows the big-hit window first (the square is the server's draw).
			yield return "tap BigHitWindow(Clone)/button";
			yield return "send BigHitWindow FinishedCloseAnimation";
			yield return "tap previewButton";
			yield return "send animationEventHandler OnCall SEAT_EFFECT_HANDLE";
			yield return "wait 0.3";
			yield return "dump";
			yield return "send BingoBonusWindow OnClose";
			yield return "send BingoBonusWindow FinishedCloseAnimation";
			yield return "send animationEventHandler OnCall FINISH_HANDLE";
			yield return "wait 0.3";
		}

		/// <summary>The start-up popups of the home: the login bingo, then today's login bonus.</summary>
		static IEnumerable<string> Popups()
		{
			yield return "send BingoWindow FinishedOpenAnimation";
			foreach (string c in Roulette()) yield return c;
			foreach (string c in new[] { "tap closeButton", "send BingoWindow FinishedCloseAnimation", "wait 0.5",
				"send TodayLoginBonus FinishedOpenAnimation", "send TodayLoginBonus FinishedCloseAnimation", "wait 3" })
				yield return c;
		}

		/// <summary>One more bingo from the open bingo window: the server answers by its own day.</summary>
		static readonly string[] OneMoreBingo = { "tap retryButton", "wait 0.3", "tap yesButton", "send RetryBingoWindow FinishedCloseAnimation", "wait 1" };

		/// <summary>The "back to title" alert that the bingo shows when the day has turned, then home again.</summary>
		static readonly string[] BackToTitleAndHome = { "tap okButton", "wait 8", "send TitleScene OnGameStart", "wait 10" };

		static string CoinText(PlayerRun run)
		{
			return run.Log.Last(l => l.Contains("CommonHeader(Clone)/coinText"));
		}

		[Fact]
		public void GoingHomeLoadsTheUserAndTheDaysBonusAndReachesTheHome()
		{
			using (PlayerRun run = new PlayerRun().Play(Scripts.SignUp.Concat(Popups()).Concat(new[] { "dump" }).ToArray()))
			{
				foreach (string api in new[] { "users/state", "users/login_bonus", "users/info", "ranking/info", "advertisements/check" })
					Assert.True(run.Has("/api/" + api + ".mpac (via 127.0.0.1") && run.Log.Any(l => l.Contains("/api/" + api + ".mpac") && l.EndsWith("-> 200")), api);
				Assert.True(run.Has("[Scene] Home"));
				Assert.True(run.Has("[Popup] LoginBonus"));
				// 1000 to start with, 300 for the first login day.
				Assert.EndsWith("\"1300\"", CoinText(run));
				Assert.True(run.Has("HomeScene/menuParent/MenuButtons(Clone)/fortuneButton"));
				run.NoExceptions();
			}
		}

		[Fact]
		public void AShopUnlocksOnlyWithTheCoinsItCosts()
		{
			List<string> script = Scripts.SignUp.Concat(Popups()).ToList();
			// Day 1: 1300 coins, the Curry House costs 1500.
			script.AddRange(new[] { "tap ShopIcon_04/lockIconParent/ShopClose(Clone)", "wait 1", "tap unlockButton", "send ShopLock FinishedCloseAnimation", "wait 1",
				"tap AlertCoin(Clone)/closeButton", "tap profitCatButton", "wait 2" });
			// A day passes while at home: the bingo from the menu says so, and the title leads home to day 2 (+500).
			script.AddRange(new[] { "days 1", "tap fortuneButton", "wait 1" });
			script.AddRange(OneMoreBingo);
			script.AddRange(BackToTitleAndHome);
			script.AddRange(Popups());
			script.AddRange(new[] { "tap ShopIcon_04/lockIconParent/ShopClose(Clone)", "wait 1", "tap unlockButton", "send ShopLock FinishedCloseAnimation", "wait 2", "dump" });
			using (PlayerRun run = new PlayerRun().Play(script.ToArray()))
			{
				List<string> unlocks = run.Log.Where(l => l.Contains("/api/stages/unlock.mpac")).ToList();
				Assert.Equal(2, unlocks.Count);
				Assert.EndsWith("-> 400", unlocks[0]);
				Assert.EndsWith("-> 200", unlocks[1]);
				Assert.True(run.Has("[Popup] AlertCoin"));
				Assert.Contains(run.Log, l => l.Contains("/api/stages/profits.mpac") && l.EndsWith("-> 200"));
				Assert.True(run.Has("AddShopIconWindow(Clone)/nameText \"Curry House 1\""));
				// 1300 + 500 - 1500.
				Assert.EndsWith("\"300\"", CoinText(run));
				run.NoExceptions();
			}
		}

		[Fact]
		public void TheBingoSellsOneMoreSquareAndAComebackBringsItsBonus()
		{
			List<string> script = Scripts.SignUp.ToList();
			script.Add("send BingoWindow FinishedOpenAnimation");
			script.AddRange(Roulette());
			// The first seat's other eight squares the same day: the first retried wheel is watched, the ninth square leads to the second seat.
			foreach (int i in Enumerable.Range(0, 8))
			{
				script.AddRange(OneMoreBingo);
				script.AddRange(Roulette(i == 0));
			}
			script.Add("dump");
			// Eight days away: the day's bingo has passed, and the next login is a comeback.
			script.Add("days 8");
			script.AddRange(OneMoreBingo);
			script.AddRange(BackToTitleAndHome);
			script.AddRange(Popups());
			script.AddRange(new[] { "send ComebackBonus OnTap", "wait 0.5", "dump" });
			using (PlayerRun run = new PlayerRun().Play(script.ToArray()))
			{
				List<string> extra = run.Log.Where(l => l.Contains("/api/users/extra_bingo.mpac")).ToList();
				Assert.Equal(9, extra.Count);
				Assert.All(extra.Take(8), l => Assert.EndsWith("-> 200", l));
				Assert.EndsWith("-> 400", extra[8]);
				// The retried wheel stops (its result sound) with the server's square at the centre: the number the item last at the
				// centre shows is the chosen food's.
				int stop = run.Log.FindIndex(run.Log.FindIndex(l => l.Contains("/api/users/extra_bingo.mpac")), l => l.Contains("[Sound] se Result_se_002"));
				string centre = run.Log.Take(stop).Last(l => l.Contains("CENTER_HANDLE"));
				int item = int.Parse(centre.Substring(centre.IndexOf('#') + 1, 1));
				int dump = run.Log.FindIndex(stop, l => l.StartsWith("[Screen]"));
				string[] numbers = run.Log.Skip(dump + 1).TakeWhile(l => l.StartsWith("  ")).Where(l => l.Contains("RouletteItem(Clone)/number ")).ToArray();
				string chosen = run.Log.Skip(stop).First(l => l.Contains("BingoWindow(Clone)/food/numberText "));
				Assert.Equal(chosen.Substring(chosen.IndexOf('"')), numbers[item].Substring(numbers[item].IndexOf('"')));
				// The card: the first seat's squares, its lines and their bonus, then the second seat after the ninth square.
				Assert.True(run.Has("BingoWindow(Clone)/seat1/BingoSeat(Clone)/item9/BingoSeatItem(Clone)/numberText \"9\""));
				// Each line's prize (10 gems) is shown once, by the square that completed it: the seat's eight lines, 80 gems in all.
				int[] prizes = run.Log.Where(l => l.Contains("BingoBonusWindow(Clone)/gemsNum ")).Select(l => int.Parse(l.Split('"')[1])).ToArray();
				Assert.InRange(prizes.Length, 1, 8);
				Assert.Equal(80, prizes.Sum());
				Assert.True(run.Has("BingoWindow(Clone)/seat2/BingoSeat(Clone)/item1/BingoSeatItem(Clone)/numberText \"10\""));
				Assert.Equal(2, run.Count("[Popup] BingoWindow"));
				Assert.Equal(2, run.Count("/api/users/login_bonus.mpac"));
				Assert.True(run.Has("[Popup] ComebackLoginBonus"));
				Assert.True(run.Has("[Popup] ComebackLoginBonusReceived"));
				// 1000 + 300 (day 1) - 800 (eight more squares) + 300 (a new streak's day 1) + 100 (comeback day 1).
				Assert.EndsWith("\"900\"", CoinText(run));
				run.NoExceptions();
			}
		}

		[Fact]
		public void LoginBonusesAndBingoPrizesAreCountedAsTheGameReadsThem()
		{
			LoginBonusVO bonus = new LoginBonusVO(new LoginBonusVO.Data
			{
				bonuses = new[] { new LoginBonusVO.Bonus { attach_type = 1, attach_num = 300 }, new LoginBonusVO.Bonus { attach_type = 2, attach_num = 3 } },
				special_login_bonuses = new[] { new LoginBonusVO.SpecialBonus { code = 1, bonuses = new[] { new LoginBonusVO.Reward { reward_type = 1, reward_num = 100 } }, login_info = "101" } },
			});
			Assert.True(bonus.IsAccept());
			Assert.Equal(300, bonus.GetNum(LoginBonusVO.AttachType.MONEY));
			Assert.Equal(LoginBonusVO.BonusContentsType.MONEY_AND_GEM, bonus.GetBonusContents());
			Assert.Equal(new[] { true, false, true, false, false, false, false }, bonus.GetSpecialLoginBonusReceived());

			BingoSeatMasterVO master = new BingoSeatMasterVO(new BingoSeatMasterVO.Data { code = 2, food_codes = "1,2,3,4", price_coin = 100, prize_gem = 20 });
			master.SetFoodMasters(Enumerable.Range(1, 4).Select(c => new FoodMasterVO(new FoodMasterVO.Data { code = c, hit_flag = c == 1 ? 1 : 0 })).ToList());
			BingoSeatVO seat = new BingoSeatVO(new BingoSeatVO.Data { seat_code = 2, marked_indexes = new[] { 1, 2, 4 }, new_index = 4, bingo_lines = new[] { 1, 3 }, waiting_indexes = new int[0] });
			seat.SetIndex(2);
			seat.SetBingoSeatMaster(master);
			// Seat 2's squares follow seat 1's 16 on the roulette; two lines pay twice the prize.
			Assert.Equal(4 + 16, seat.GetRouletteIndex());
			Assert.Equal(40, seat.GetBingoPrizeGem());
			Assert.Equal(100, seat.GetPriceCoin());
			Assert.False(seat.IsComplete());
			// The hit food already marked (and not the new square) is left out of the roulette.
			Assert.Equal(new List<int> { 2, 3, 4 }, seat.GetRouletteCodes());
		}
	}
}
