using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Game.VO;
using Xunit;

namespace Game.Tests
{
	/// <summary>The gallery, achievements and medals; rankings; and ranking events, from sign-up through the home.</summary>
	public class GalleryRankingEventTests
	{
		/// <summary>The next day, the same phone starts again and goes home.</summary>
		static readonly string[] NextDayHome = new[] { "days 1", "wait 8", "send TitleScene OnGameStart", "wait 12" }.Concat(Scripts.Popups).ToArray();

		[Fact]
		public void TheSecondDaysCatLeadsToTheGalleryWhereItsRewardIsReceivedAndReportedToPlayGames()
		{
			using (PlayerRun run = new PlayerRun())
			{
				run.Play(Scripts.SignUp.Concat(Scripts.Popups).ToArray());
				Assert.DoesNotContain(run.Log, l => l.Contains("CommonTutorialWindow(Clone)/message \"猫さん"));
				// Day 2: the cat's tutorial opens the gallery; the first try finds no server (the code's retry window).
				run.Play(NextDayHome.Concat(new[] {
					"dump", "server off", "tap CommonTutorialWindow/dummyButton", "wait 3", "server on", "send Retry OnRetry", "wait 3",
					"send Collection FinishedOpenAnimation", "wait 2", "dump", "tap CommonTutorialWindow/dummyButton", "wait 3", "dump",
					"tap AcceptedAchievementWindow/okButton", "send AcceptedAchievementWindow FinishedCloseAnimation", "wait 1", "dump",
					"tap googlePlayButton", "wait 2", "send Collection OnMedalList", "wait 1", "dump",
					"send Collection OnClickCloseButton", "send Collection FinishedCloseAnimation", "wait 2", "dump" }).ToArray());
				Assert.True(run.Has("CommonTutorialWindow(Clone)/message \"猫さんが来ました！ギャラリーを見てみましょう。\""));
				Assert.Contains(run.Log, l => l.Contains("/api/trophies/responded.mpac") && l.EndsWith("-> 200"));
				Assert.True(run.Has("[Popup] RetryWindow"));
				Assert.Contains(run.Log, l => l.Contains("/api/achievements.mpac") && l.EndsWith("-> 200"));
				Assert.Equal(1, run.Count("[Popup] GalleryList"));
				// A row per group (CollectionList), its items in slots: the cat's reward waits on its button until received.
				int ok = run.Log.IndexOf("> tap AcceptedAchievementWindow/okButton");
				Assert.True(run.Has("CollectionList(Clone)/item1/CollectionItem(Clone)/nameText \"Cat 1\""));
				Assert.True(run.Has("CollectionList(Clone)/item1/CollectionItem(Clone)/descriptionText \"Collect 6 stars\""));
				Assert.True(run.Log.FindIndex(l => l.EndsWith("CollectionItem(Clone)/acceptButton [button]")) < ok);
				Assert.DoesNotContain(run.Log.Skip(ok), l => l.EndsWith("CollectionItem(Clone)/acceptButton [button]"));
				Assert.Contains(run.Log.Skip(ok), l => l.EndsWith("CollectionItem(Clone)/nameText \"Cat 1\""));
				Assert.Contains(run.Log, l => l.Contains("/api/achievements/received.mpac") && l.EndsWith("-> 200"));
				// The medal list shows the three places a medal may be shown in.
				Assert.True(run.Has("selectedMedalWindow/medal3/SelectMedalItem(Clone)/numberText \"3\""));
				Assert.True(run.Has("AcceptedAchievementWindow(Clone)/messageText \"コイン50枚を手に入れました。\""));
				Assert.True(run.Has("[PlayGames] progress ACHIEVEMENT_ID_CAT_IN_A_SPOON 100"));
				Assert.Contains(run.Log, l => l.Contains("/api/trophies/update_display.mpac") && l.EndsWith("-> 200"));
				// 1800 + 50 (the cat's reward); its 10 exp stay below rank 2.
				Assert.True(run.Has("CommonHeader(Clone)/levelText \"1\""));
				Assert.True(run.Has("CommonHeader(Clone)/coinText \"1850\""));
				Assert.True(run.Has("CommonHeader(Clone)/gemText \"10\""));
				run.NoExceptions();
			}
		}

		[Fact]
		public void TwoPhonesServeDishesAndTheSecondSeesBothScoresInOrderByType()
		{
			using (PlayerRun alice = new PlayerRun { TimeoutMs = 200000 })
			using (PlayerRun bob = new PlayerRun { TimeoutMs = 200000 })
			{
				// Alice shares her play's movie from the result: the share present, the uploaded video's id posted.
				alice.Play(Scripts.SignUp.Concat(Scripts.ToTheStage).Concat(StageTests.LEVEL1).Concat(new[] {
					"send Result FinishedOpenAnimation", "wait 2", "tap Result/movieButton", "wait 2" }).ToArray());
				Assert.Contains(alice.Log, l => l.Contains("/api/users/sns_posted_present.mpac") && l.EndsWith("-> 200"));
				Assert.Contains(alice.Log, l => l.Contains("/api/stages/movie_posted.mpac") && l.EndsWith("-> 200"));
				string video = alice.Log.Single(l => l.StartsWith("[Everyplay] upload ")).Substring(19);
				// The second phone talks to the same server: its state file goes with it. Bob serves one customer and times out.
				Directory.CreateDirectory(bob.DataPath);
				File.Copy(Path.Combine(alice.DataPath, "server-state.json"), Path.Combine(bob.DataPath, "server-state.json"));
				bob.Play(Scripts.SignUp.Select(c => c.Replace("Alice", "Bob")).Concat(Scripts.ToTheStage).Concat(new[] {
					"send Stagestart FinishedOpenAnimation", "send Stagestart FinishedCloseAnimation", "wait 6", "drag RiceBox Pot", "wait 1",
					"touch Stop1", "wait 3.5", "drag Pot Stop1/balloon", "wait 1", "touch Stop1/money", "wait 56", "send Timeup OnFinished", "wait 1",
					"send Failed OnFinished", "wait 3" }).ToArray());
				bob.Play("wait 8", "send TitleScene OnGameStart", "wait 12", "tap rankingButton", "wait 3", "send NewRanking FinishedOpenAnimation", "wait 2",
					"dump", "tap NewRankingItem/replayButton", "tap typeButtons/country/RankingTypeButton(Clone)/button", "wait 3", "dump");
				Assert.True(bob.Has("[Popup] Ranking"));
				Assert.Equal(2, bob.Log.Count(l => l.Contains("/api/ranking.mpac") && l.EndsWith("-> 200")));
				// The world's and then the country's ranking: a row each, the higher score first.
				string[] rows = bob.Log.Where(l => l.Contains("NewRankingItem(Clone)/name ") || l.Contains("NewRankingItem(Clone)/score ")).Select(l => l.Substring(l.IndexOf("Item(Clone)/") + 12)).ToArray();
				Assert.Equal(new[] { "name \"Alice\"", "score \"450\"", "name \"Bob\"", "score \"200\"" }, rows.Take(4));
				Assert.Equal(rows.Take(4), rows.Skip(4));
				// Each row has the coins and combo of the play that gave its score.
				Assert.Equal(new[] { "coinText \"35\"", "comboText \"2\"", "coinText \"20\"", "comboText \"0\"" },
					bob.Log.Where(l => l.Contains("NewRankingItem(Clone)/coinText ") || l.Contains("NewRankingItem(Clone)/comboText ")).Select(l => l.Substring(l.IndexOf("Item(Clone)/") + 12)).Take(4));
				Assert.True(bob.Has("NewRanking(Clone)/typeButtons/constellation/RankingTypeButton(Clone)/button [button, off]"));
				// Alice's row (her best-scored level's movie) plays it; Bob's, without one, shows no replay button.
				Assert.Equal(1, bob.Log.TakeWhile(l => !l.StartsWith("> tap NewRankingItem")).Count(l => l.EndsWith("NewRankingItem(Clone)/replayButton [button]")));
				Assert.True(bob.Has("[Everyplay] play /videos/" + video));
				bob.NoExceptions();
			}
		}

		[Fact]
		public void AnEventIsJoinedPlayedAndRankedAndAfterItEndsItsRewardsComeHome()
		{
			using (PlayerRun run = new PlayerRun { TimeoutMs = 200000 })
			{
				run.Play(Scripts.SignUp.Concat(Scripts.Popups).Concat(Scripts.Tutorial).Concat(new[] {
					// The event's shop (Ramen, rank 2 normally) opens at the event's price at rank 1.
					"tap ShopIcon_03/lockIconParent/ShopClose(Clone)", "wait 1", "dump", "tap unlockButton", "send ShopLock FinishedCloseAnimation", "wait 2",
					"tap AddShopIconWindow/okButton", "send AddShopIconWindow FinishedCloseAnimation", "wait 2",
					"tap Shop_03_01", "wait 3", "send RankingEventTop FinishedOpenAnimation", "wait 1", "dump",
					"send RankingEventTop OnRewordDescription", "wait 2", "dump", "send RankingEventRewardDescriptionWindow OnMission", "wait 1", "dump",
					"send RankingEventRewardDescriptionWindow OnClose", "send RankingEventRewardDescriptionWindow FinishedCloseAnimation", "wait 1",
					"send RankingEventTop OnRanking", "wait 3", "send NewRanking FinishedOpenAnimation", "wait 1", "dump",
					"send NewRanking OnClose", "send NewRanking FinishedCloseAnimation", "wait 1",
					"send RankingEventTop OnTouchPlayButton", "wait 3", "send SelectLevelWindow FinishedOpenAnimation", "wait 1",
					"send levelButtonPrefab#0 OnSelected", "wait 2", "send NewFriendRanking FinishedOpenAnimation", "send NewFriendRanking OnPlay", "wait 12",
					"send Stagestart FinishedOpenAnimation", "send Stagestart FinishedCloseAnimation", "wait 6",
					// One customer served: rice alone, or topped with tuna (the event's collect item) if that is what is asked for.
					"drag RiceBox Pot", "wait 3.5", "drag Pot Stop1/balloon", "wait 0.5", "drag Pot Board", "drag TunaBox Board", "drag Board Stop1/balloon",
					"wait 1", "touch Stop1/money", "wait 51", "send Timeup OnFinished", "wait 1", "send Failed OnFinished", "wait 3" }).ToArray());
				Assert.True(run.Has("ShopLock(Clone)/priceCoinText \"0\""));
				Assert.Contains(run.Log, l => l.Contains("/api/stages/unlock.mpac") && l.EndsWith("-> 200"));
				Assert.Contains(run.Log, l => l.Contains("/api/events/collect_info.mpac") && l.EndsWith("-> 200"));
				Assert.Contains(run.Log, l => l.Contains("/api/events/ranking_info.mpac") && l.EndsWith("-> 200"));
				Assert.True(run.Has("RankingEventTop(Clone)/title \"Ramen Restaurant\""));
				// The event top's rank bands (their lowest places), the collect count against the next reward; the rewards' ranks and counts.
				Assert.True(run.Has("RankingEventTop(Clone)/content/rankingItem(Clone)/rank/text \"100\""));
				Assert.True(run.Has("RankingEventTop(Clone)/content/rankingItem(Clone)/rank/text \"1000\""));
				Assert.True(run.Has("RankingEventTop(Clone)/collectionButton1/numText \"0/5\""));
				Assert.True(run.Has("RankingEventRankingPanel(Clone)/reward2/RankingEventRankingReward(Clone)/startText \"101\""));
				Assert.True(run.Has("RankingEventMissionPanel(Clone)/reward2/RankingEventMissionReward(Clone)/numberText \"10\""));
				Assert.Equal(5, run.Count("RankingEventRewardDescriptionWindow(Clone)/scrollRect/Viewport/Content/RankingEventRankingPanel(Clone)/titleText"));
				Assert.True(run.Has("RankingEventMissionPanel(Clone)/titleText"));
				Assert.Contains(run.Log, l => l.Contains("/api/event_ranking.mpac") && l.EndsWith("-> 200"));
				Assert.True(run.Has("NewRanking(Clone)/rankingDropdown [dropdown 1/"));
				Assert.Contains(run.Log, l => l.Contains("/api/ranking/friends/event_level.mpac") && l.EndsWith("-> 200"));
				Assert.Contains(run.Log, l => l.Contains("/api/stages/cleared.mpac") && l.EndsWith("-> 200"));
				// Next start, the event ends while at home; tapping its shop then is told so and leads to the title, then home with the results.
				run.Play(new[] { "wait 8", "send TitleScene OnGameStart", "wait 12", "tap Shop_03_01", "wait 3", "send RankingEventTop FinishedOpenAnimation", "wait 1",
					"dump", "send RankingEventTop OnClickCloseButton", "send RankingEventTop FinishedCloseAnimation", "wait 1", "days 3510", "tap Shop_03_01", "wait 3", "dump", "tap Alertbox/okButton",
					"wait 8", "send TitleScene OnGameStart", "wait 12" }.Concat(Scripts.Popups.Take(7)).Concat(new[] {
					"wait 1", "send ComebackBonus OnTap", "wait 1", "send ComebackBonusWindow OnClose", "send ComebackBonusWindow FinishedCloseAnimation", "wait 1", "dump",
					"tap RankingEventRewardWindow/closeButton", "send RankingEventRewardWindow FinishedCloseAnimation", "wait 1", "dump",
					"tap mailboxButton", "wait 3", "dump" }).ToArray());
				// The served score puts the user first, in the first band.
				Assert.True(run.Has("rankingItem(Clone)/ownPositionParent/ownRanking(Clone)/rank/text \"1\""));
				Assert.Contains(run.Log, l => l.Contains("ownRanking(Clone)/point \"") && !l.EndsWith("\"0\""));
				Assert.Contains(run.Log, l => l.Contains("/api/events/ranking_info.mpac") && l.EndsWith("-> 400"));
				Assert.True(run.Has("Alertbox(Clone)/messageText \"このイベントはすでに終了しています。\""));
				Assert.True(run.Has("[Scene] GotoTitle"));
				Assert.True(run.Has("[Popup] RankingEventRewardWindow"));
				Assert.Equal(5, run.Count("RankingEventRewardPanel(Clone)/titleText"));
				Assert.True(run.Has("RankingEventParticipationBonusWindow(Clone)/coinText \"10\""));
				Assert.True(run.Has("RankingEventParticipationBonusWindow(Clone)/gemText \"1\""));
				// The places' coins come as present mails: the header shows the server's coins.
				Assert.True(run.Has("NewMailItem(Clone)/title \"Event ranking reward\""));
				string coin = Regex.Match(run.ServerState(), "\"Coin\": (\\d+)").Groups[1].Value;
				Assert.EndsWith("CommonHeader(Clone)/coinText \"" + coin + "\"", run.Log.Last(l => l.Contains("CommonHeader(Clone)/coinText")));
				// The next start, after the cat's tutorial: the event's medal (first place's reward) is chosen to show, in the first place.
				run.Play("wait 8", "send TitleScene OnGameStart", "wait 12", "tap CommonTutorialWindow/dummyButton", "wait 3", "send Collection FinishedOpenAnimation",
					"wait 2", "tap CommonTutorialWindow/dummyButton", "wait 2", "tap AcceptedAchievementWindow/okButton", "send AcceptedAchievementWindow FinishedCloseAnimation",
					"wait 1", "send Collection OnMedalList", "wait 2", "send MedalPanelItem OnSelect", "wait 1", "dump", "send Collection OnClickCloseButton", "wait 2",
					"tap Shop_03_01", "wait 3", "dump");
				Assert.True(run.Has("MedalPanel(Clone)/medal1/MedalPanelItem(Clone)/numberText \"1\""));
				Assert.True(run.Has("selectedMedalWindow/medal1/SelectMedalItem(Clone)/removeButton [button]"));
				Assert.Contains(run.Log, l => l.Contains("/api/trophies/update_display.mpac") && l.EndsWith("-> 200"));
				// The server's clock stayed where "days" left it: the ended event's shop opens its own level select.
				Assert.False(run.Has("[Popup] RankingEventTop"));
				Assert.True(run.Has("SelectLevelWindow(Clone)/title \"Ramen Restaurant\""));
				run.NoExceptions();
			}
		}

		/// <summary>Rules the rankings rest on: higher scores first, on a tie one's own entry and then the earlier score; an
		/// event place finds its range (upper_rank-lower_rank) and the range's master gives its rewards.</summary>
		[Fact]
		public void RankingsOrderByScoreAndAPlaceFindsItsRangeAndItsRewards()
		{
			RankingVO first = new RankingVO(new RankingVO.Data { score = 50, score_updated = 200 });
			RankingVO own = new RankingVO(new RankingVO.Data { score = 20, score_updated = 300 });
			own.SetIsOwn(true);
			RankingVO early = new RankingVO(new RankingVO.Data { score = 20, score_updated = 100 });
			RankingVO late = new RankingVO(new RankingVO.Data { score = 20, score_updated = 150 });
			RankingVO[] list = { late, own, first, early };
			System.Array.Sort(list, RankingVO.Comparison);
			Assert.Equal(new[] { first, own, early, late }, list);
			Assert.Equal(1, RankingVO.GetMyIndex(list));

			RankingEventTypeRankingRangeVO.Data top = new RankingEventTypeRankingRangeVO.Data { upper_rank = 1, lower_rank = 100, ranking_code = 1 };
			RankingEventTypeRankingRangeVO.Data next = new RankingEventTypeRankingRangeVO.Data { upper_rank = 101, lower_rank = 1000, ranking_code = 2 };
			System.Func<int, RankingEventTypeRankingRangeVO> rangeOf = rank => new RankingEventTypeRankingVO(new RankingEventTypeRankingVO.Data {
				ranking_type = RankingVO.CATEGORY.WORLD, ranges = new[] { top, next }, self_rank = rank }).GetOwnRange();
			Assert.Equal(1, rangeOf(1).GetRankingMasterCode());
			Assert.Equal(1, rangeOf(100).GetRankingMasterCode());
			Assert.Equal(2, rangeOf(101).GetRankingMasterCode());
			Assert.Null(rangeOf(1001));
			Assert.Null(rangeOf(0));
			Assert.Equal(new[] { "1", "2" }, new RankingMasterVO(new RankingMasterVO.Data { upper_rank = 1, lower_rank = 100, ranking_reward_codes = "1,2" }).GetRankingRewordCodes());
		}

		/// <summary>Rule the gallery rests on: the target is the first master field in use (unused ones are -1), and progress is a share of it.</summary>
		[Fact]
		public void AnAchievementsTargetIsItsFirstFieldInUseAndProgressIsAShareOfIt()
		{
			AchievementMasterVO.Data none = new AchievementMasterVO.Data { trophy_type = 1, trophy_code = 1, shop_level = -1, earnings_stars = -1, total_coin = -1, total_score = -1, total_login_count = -1, total_cats = -1 };
			AchievementMasterVO.Data login = none;
			login.total_login_count = 2;
			AchievementMasterVO.Data level = login;
			level.shop_level = 10;
			Assert.Equal(2, new AchievementMasterVO(login).GetTargetCount());
			Assert.Equal(10, new AchievementMasterVO(level).GetTargetCount());
			Assert.Equal(0, new AchievementMasterVO(none).GetTargetCount());
			AchievementVO achievement = new AchievementVO(new AchievementVO.ResponseData { code = 1, progress_count = 1, receivable = false });
			achievement.SetTrophyMaster(Cat(login));
			Assert.Equal(0.5f, achievement.GetProgressRate());
			Assert.True(achievement.IsInProgress());
			achievement.UpdateData(new AchievementVO.ResponseData { code = 1, progress_count = 2, receivable = true });
			Assert.False(achievement.IsInProgress());
			achievement.Received();
			achievement.UpdateData(new AchievementVO.ResponseData { code = 1, progress_count = 2, receivable = false });
			Assert.True(achievement.IsReceived());
		}

		static TrophyMasterVO Cat(AchievementMasterVO.Data achievement)
		{
			CatMasterVO cat = new CatMasterVO(new CatMasterVO.Data { code = 1, level = 1 });
			cat.SetAchievementMaster(new AchievementMasterVO(achievement));
			return cat;
		}
	}
}
