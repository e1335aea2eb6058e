using System.Linq;
using Xunit;

namespace Game.Tests
{
	/// <summary>Jobs 9, 10, 19 and 29: a stage of shop 2 from the home, played until its time runs out, and its result.</summary>
	public class StageTests
	{
		[Fact]
		public void StarsFollowTheLevelsEarningsThresholdsAndOneStarClears()
		{
			// Shop 2, level 1 of the shipped data: earnings_star1-3 = 18, 29, 40.
			Game.VO.ShopLevelMasterVO master = new Game.VO.ShopLevelMasterVO(new Game.VO.ShopLevelMasterVO.Data { shop_code = 2, level = 1, earnings_star1 = 18, earnings_star2 = 29, earnings_star3 = 40 });
			Assert.Equal(new[] { 0, 1, 1, 2, 3, 3 }, new[] { 17, 18, 28, 29, 40, 100 }.Select(master.CalculateStarNum).ToArray());
			Game.VO.ShopLevelProgressVO progress = new Game.VO.ShopLevelProgressVO();
			progress.SetMasterVO(master);
			Assert.False(progress.IsClear(17));
			Assert.True(progress.IsClear(18));
		}

		[Fact]
		public void AStagePlaysUntilTimeUpAndItsResultIsSentAndShown()
		{
			using (PlayerRun run = new PlayerRun { TimeoutMs = 200000 })
			{
				run.Play(Scripts.SignUp.Concat(Scripts.ToTheStage).Concat(new[] {
					"dump", "send Stagestart FinishedOpenAnimation", "send Stagestart FinishedCloseAnimation", "wait 2", "dump",
					"wait 62", "send Timeup OnFinished", "wait 1", "send Failed OnFinished", "wait 3", "dump" }).ToArray());
				Assert.True(run.Has("[Scene] Stage"));
				Assert.True(run.Has("Loading(Clone)/tips \""));
				Assert.True(run.Has("Stagestart(Clone)/targetScoreText \"18\""));
				Assert.True(run.Has("StageHeader(Clone)/customerCountText \"2\""));
				Assert.Contains(run.Log, l => l.Contains("/api/tutorials/save_stage_tutorial.mpac") && l.EndsWith("-> 200"));
				Assert.Contains(run.Log, l => l.Contains("/api/stages/cleared.mpac") && l.EndsWith("-> 200"));
				Assert.True(run.Has("[Popup] CookingResult"));
				Assert.True(run.Has("Result(Clone)/scoreText/text \"0\""));
				run.NoExceptions();
			}
		}
	}
}
