using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Game.VO;
using Xunit;

namespace Game.Tests
{
	/// <summary>The mail box and presents; the level select, friend ranking and extra stage; from sign-up through the home;
	/// the home's fortune button (it opens the bingo) is in HomeTests.</summary>
	public class MailFortuneLevelTests
	{
		/// <summary>Sign up, then close the start-up popups (bingo, today's login bonus) so the home finishes its intro.</summary>
		static PlayerRun Play(PlayerRun run, params string[] commands)
		{
			return run.Play(Scripts.SignUp.Concat(Scripts.Popups).Concat(commands).ToArray());
		}

		[Fact]
		public void TheWelcomePresentsAreReceivedOneThenAllIntoTheWalletAndAnEmptyBoxIsTold()
		{
			using (PlayerRun run = new PlayerRun())
			{
				Play(run, "tap mailboxButton", "wait 3", "dump",
					"send NewMailItem#0 OnClickReceiveButton", "wait 2", "send ReceivedMailWindow OnClose", "send ReceivedMailWindow FinishedCloseAnimation", "wait 2",
					"send NewMailbox OnClickReceiveAllButton", "wait 2", "send ReceivedMailWindow OnClose", "send ReceivedMailWindow FinishedCloseAnimation", "wait 2",
					"send NewMailbox OnClickReceiveAllButton", "wait 1", "dump");
				Assert.True(run.Has("NewMailItem(Clone)/title \"Welcome present\""));
				Assert.True(run.Has("NewMailItem(Clone)/coinNum \"500\""));
				Assert.Equal(1, run.Log.Count(l => l.Contains("/api/mails/receive.mpac") && l.EndsWith("-> 200")));
				Assert.Equal(1, run.Count("/api/mails/receive_all.mpac"));
				// 1000 + 300 (day 1 login bonus) + 500, and 10 + 5 gems; the box is then empty, which the code tells.
				Assert.True(run.Has("CommonHeader(Clone)/coinText \"1800\""));
				Assert.True(run.Has("CommonHeader(Clone)/gemText \"15\""));
				Assert.True(run.Has("Alertbox(Clone)/messageText \"受け取ることができませんでした。\""));
				run.NoExceptions();
			}
		}

		/// <summary>Rule the mail box rests on: a mail's contents are summed by attach type, and what was received picks the window's layout.</summary>
		[Fact]
		public void MailContentsAreSummedByTypeAndPickTheReceivedLayout()
		{
			MailVO mail = new MailVO(new MailVO.Data { attachments = new[] {
				new BonusVO.Data { attach_type = 1, attach_num = 500 }, new BonusVO.Data { attach_type = 2, attach_num = 5 },
				new BonusVO.Data { attach_type = 3, attach_num = 2 }, new BonusVO.Data { attach_type = 1, attach_num = 100 } } });
			Assert.Equal(600, mail.GetCoin());
			Assert.Equal(7, mail.GetGem());
			Assert.False(mail.ExistBonus());
			Assert.True(new MailVO(new MailVO.Data { attachments = new BonusVO.Data[0] }).ExistBonus());
			Assert.Equal(MailReceivedVO.MailReceivedContentsType.MONEY, new MailReceivedVO(new MailReceivedVO.Data { coin = 500 }).GetMailReceivedContents());
			Assert.Equal(MailReceivedVO.MailReceivedContentsType.MONEY_AND_GEM, new MailReceivedVO(new MailReceivedVO.Data { coin = 1, paid_gem = 1 }).GetMailReceivedContents());
			Assert.Equal(MailReceivedVO.MailReceivedContentsType.GEM, new MailReceivedVO(new MailReceivedVO.Data { free_gem = 5 }).GetMailReceivedContents());
		}

		[Fact]
		public void ALockedLevelDoesNothingAndTheFirstOpensItsFriendRanking()
		{
			using (PlayerRun run = new PlayerRun())
			{
				Play(run, "tap Shop_02_01", "wait 2", "send SelectLevelWindow FinishedOpenAnimation", "wait 4",
					"tap levelButtonPrefab(Clone)/button#1", "wait 1", "dump",
					"tap levelButtonPrefab(Clone)/button#0", "wait 1", "send NewFriendRanking FinishedOpenAnimation", "wait 3", "dump");
				Assert.True(run.Has("/api/stages/friends.mpac (via 127.0.0.1"));
				Assert.True(run.Has("SelectLevelWindow(Clone)/title \"Sushi Restaurant\""));
				// Level 2 is locked: its button has no handler, so only level 1 opens the friend ranking.
				Assert.Equal(1, run.Count("[Popup] FriendRankingWindow"));
				Assert.Equal(1, run.Log.Count(l => l.Contains("/api/ranking/friends/level.mpac") && l.EndsWith("-> 200")));
				Assert.True(run.Has("NewFriendRanking(Clone)/stageLevelText \"01\""));
				Assert.True(run.Has("NewRankingItem(Clone)/name \"Alice\""));
				run.NoExceptions();
			}
		}

		[Fact]
		public void AShopWhoseFortyLevelsAreClearedOpensItsExtraStagePlayedTillThreeCustomersLeave()
		{
			using (PlayerRun phone1 = new PlayerRun())
			using (PlayerRun phone2 = new PlayerRun { TimeoutMs = 240000 })
			{
				phone1.Play(Scripts.SignUp);
				phone1.Play("wait 8", "send TitleScene OnChangeDevice", "wait 1");
				string code = phone1.Log.Last(l => l.Contains("reg/top")).Split("Transfer code: ")[1].Split(' ')[0];
				// The server holds this user with all 40 levels of shop 2 cleared; a new phone takes the user over.
				JsonNode state = JsonNode.Parse(File.ReadAllText(Path.Combine(phone1.DataPath, "server-state.json")));
				JsonObject levels = state["Users"][0]["Shops"]["2"]["Levels"].AsObject();
				foreach (int level in Enumerable.Range(1, 40))
					levels[level.ToString()] = new JsonObject { ["Level"] = level, ["Cleared"] = true, ["PlayCount"] = 1, ["Score"] = 900, ["MaxEarnings"] = 120, ["Stars"] = 3 };
				state["Users"][0]["ClearedStageTutorials"] = new JsonArray(1, 2, 3);
				state["Users"][0]["Shops"]["2"]["ProfitSince"] = state["Users"][0]["CreatedAt"].GetValue<long>();
				Directory.CreateDirectory(phone2.DataPath);
				File.WriteAllText(Path.Combine(phone2.DataPath, "server-state.json"), state.ToJsonString());
				phone2.Play("wait 8", "send TitleScene OnChangeDevice", "wait 1", "web code=" + code, "send WebViewWindow OnClose", "wait 15",
					"tap Shop_02_04", "wait 3", "send SelectLevelWindow FinishedOpenAnimation", "wait 1",
					"send content/extraButtonPrefab OnTouch", "wait 2", "send NewFriendRanking FinishedOpenAnimation", "wait 2", "dump",
					// The extra stage: the first customer served rice with tuna, then no one more till three have lost patience.
					"send NewFriendRanking OnPlay", "wait 12", "send ExtraStagestart FinishedOpenAnimation", "send ExtraStagestart FinishedCloseAnimation",
					"wait 2", "drag RiceBox Pot", "wait 3.5", "drag Pot Board", "drag TunaBox Board", "drag Board Stop1/balloon", "wait 2", "dump",
					"wait 60", "dump", "wait 40", "send Finished OnFinished", "wait 5", "dump");
				Assert.Contains(phone2.Log, l => l.Contains("/api/repairs/shop_levels.mpac") && l.EndsWith("-> 200"));
				Assert.Contains(phone2.Log, l => l.Contains("/api/ranking/friends/extra_level.mpac") && l.EndsWith("-> 200"));
				Assert.True(phone2.Has("NewFriendRanking(Clone)/stageLevelText \"41\""));
				int served = phone2.Log.FindIndex(l => l.Contains("EndlessHeader(Clone)/customerCountText \"01\""));
				int cleared = phone2.Log.FindIndex(l => l.Contains("/api/stages/extra/cleared.mpac") && l.EndsWith("-> 200"));
				Assert.True(served > 0 && cleared > phone2.Log.FindIndex(served, l => l == "> wait 60"), "served at " + served + ", cleared at " + cleared);
				Assert.True(phone2.Has("EndlessResult(Clone)/pointText/text \"1\""));
				phone2.NoExceptions();
				// The extra stage is no normal level: two days later (the new phone agrees to the terms first) the shop still yields its level 40's idle profit.
				phone2.Play(Scripts.SignUp.Take(9).Prepend("days 2").Append("wait 12").Concat(Scripts.Popups)
					.Concat(new[] { "tap Shop_profit_icon(Clone)", "wait 2", "dump", "send AcceptedProfit OnClose", "wait 2",
						"tap rankingButton", "wait 3", "send NewRanking FinishedOpenAnimation", "wait 1", "send NewRanking OnValueChangedRanking 2", "wait 2",
						"tap NewRanking/endlessButton", "wait 3", "dump" }).ToArray());
				Assert.Contains(phone2.Log, l => l.Contains("/api/stages/profits.mpac") && l.EndsWith("-> 200"));
				Assert.True(phone2.Has("[Popup] AcceptedProfit"));
				// The ranking: the shop picked below the open event's entry, then its endless ranking, whose list has no event entries.
				Assert.Equal(1, phone2.Log.Skip(phone2.Log.IndexOf("> tap NewRanking/endlessButton")).Count(l => l.Contains("/api/ranking.mpac")));
				phone2.NoExceptions();
			}
		}
	}
}
