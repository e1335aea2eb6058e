using System.Linq;
using Game.VO;
using Xunit;

namespace Game.Tests
{
	/// <summary>Jobs 13 (gallery, achievements, medals), 14 (rankings) and 15 (ranking events), from sign-up through the home.</summary>
	public class GalleryRankingEventTests
	{
		/// <summary>The home's start-up popups of a day, the bingo and today's login bonus.</summary>
		static readonly string[] Popups =
		{
			"send BingoWindow OnClose", "send BingoWindow FinishedCloseAnimation", "wait 1",
			"send TodayLoginBonus OnClose", "send TodayLoginBonus FinishedCloseAnimation", "wait 3",
		};

		/// <summary>The next day, the same phone starts again and goes home.</summary>
		static readonly string[] NextDayHome = new[] { "days 1", "wait 8", "send TitleScene OnGameStart", "wait 12" }.Concat(Popups).ToArray();

		[Fact]
		public void TheSecondDaysCatLeadsToTheGalleryWhereItsRewardIsReceivedAndReportedToPlayGames()
		{
			using (PlayerRun run = new PlayerRun())
			{
				run.Play(Scripts.SignUp.Concat(Popups).ToArray());
				Assert.DoesNotContain(run.Log, l => l.Contains("CommonTutorialWindow(Clone)/message \"猫さん"));
				// Day 2: the cat's tutorial opens the gallery; the first try finds no server (the code's retry window).
				run.Play(NextDayHome.Concat(new[] {
					"dump", "server off", "tap CommonTutorialWindow/dummyButton", "wait 3", "server on", "send Retry OnRetry", "wait 3",
					"send Collection FinishedOpenAnimation", "wait 2", "tap CommonTutorialWindow/dummyButton", "wait 3", "dump",
					"tap AcceptedAchievementWindow/okButton", "send AcceptedAchievementWindow FinishedCloseAnimation", "wait 1",
					"tap googlePlayButton", "wait 2", "send Collection OnMedalList", "wait 1",
					"send Collection OnClickCloseButton", "send Collection FinishedCloseAnimation", "wait 2", "dump" }).ToArray());
				Assert.True(run.Has("CommonTutorialWindow(Clone)/message \"猫さんが来ました！ギャラリーを見てみましょう。\""));
				Assert.Contains(run.Log, l => l.Contains("/api/trophies/responded.mpac") && l.EndsWith("-> 200"));
				Assert.True(run.Has("[Popup] RetryWindow"));
				Assert.Contains(run.Log, l => l.Contains("/api/achievements.mpac") && l.EndsWith("-> 200"));
				Assert.Equal(1, run.Count("[Popup] GalleryList"));
				Assert.Contains(run.Log, l => l.Contains("/api/achievements/received.mpac") && l.EndsWith("-> 200"));
				Assert.True(run.Has("AcceptedAchievementWindow(Clone)/messageText \"コイン50枚を手に入れました。\""));
				Assert.True(run.Has("[PlayGames] progress ACHIEVEMENT_ID_CAT_IN_A_SPOON 100"));
				Assert.Contains(run.Log, l => l.Contains("/api/trophies/update_display.mpac") && l.EndsWith("-> 200"));
				// 1800 + 50 (the cat's reward) + 100 (its 10 exp reach rank 2), and rank 2's gem.
				Assert.True(run.Has("CommonHeader(Clone)/levelText \"2\""));
				Assert.True(run.Has("CommonHeader(Clone)/coinText \"1950\""));
				Assert.True(run.Has("CommonHeader(Clone)/gemText \"11\""));
				run.NoExceptions();
			}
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
