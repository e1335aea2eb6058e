using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Game.VO;
using Xunit;

namespace Game.Tests
{
	/// <summary>Stages of shop 2 cooked and served through the kitchen's objects, and their results.</summary>
	public class StageTests
	{
		// Level 1 (tutorial 1 on the first order, closed by putting rice in the pot; tutorial 2 closed by a tap): rice
		// for the first customer, tea for the second, their money, the clear effect's end.
		internal static readonly string[] LEVEL1 =
		{
			"send Stagestart FinishedOpenAnimation", "send Stagestart FinishedCloseAnimation", "wait 6", "dump",
			"drag RiceBox Pot", "wait 1", "dump", "touch Stop1", "wait 3.5", "drag Pot Stop1/balloon", "wait 1", "touch Stop1/money", "wait 6",
			"drag TeaBox Stop2/balloon", "wait 1", "touch Stop2/money", "wait 5", "dump", "send Clear OnFinished", "wait 2",
		};

		// The next start: home, shop 2's level select, level 2.
		static readonly string[] TO_LEVEL2 =
		{
			"wait 8", "send TitleScene OnGameStart", "wait 12", "tap Shop_02_01", "wait 3", "send SelectLevelWindow FinishedOpenAnimation", "wait 1",
			"send levelButtonPrefab#1 OnSelected", "wait 2", "send NewFriendRanking FinishedOpenAnimation", "send NewFriendRanking OnPlay", "wait 12",
			"send Stagestart FinishedOpenAnimation", "send Stagestart FinishedCloseAnimation",
		};

		// Levels 2 and 3 (a customer for rice with tuna, then one for rice and tea): the first served from the board, the
		// second, who sits where the first was, from the pot and the tea box.
		static readonly string[] LEVEL2_SERVED =
		{
			"wait 1", "drag RiceBox Pot", "wait 3.5", "drag Pot Board", "drag TunaBox Board", "drag Board Stop1/balloon", "wait 1", "touch Stop1/money",
			"wait 4", "drag RiceBox Pot", "wait 4", "drag Pot Stop1/balloon", "wait 1", "drag TeaBox Stop1/balloon", "wait 1", "touch Stop1/money", "wait 5",
		};

		// The result's animation events: the score, the stars, the new record, then the exp slide (and a rank-up).
		static readonly string[] RESULT =
		{
			"send Result FinishedOpenAnimation", "wait 2", "send resultStar FinishedStarAnimation 3", "send newRecordAnimation OnCall FinishedNewRecord",
			"wait 1", "send Result OnClickCloseButton", "wait 1", "send Result FinishedOpenAnimation", "wait 3", "dump",
		};

		// The result closed, then the friend ranking after it: the level select comes back.
		static readonly string[] TO_THE_LEVEL_SELECT =
		{
			"send Result OnClickCloseButton", "wait 1", "send Result FinishedCloseAnimation", "wait 2",
			"send NewFriendRanking OnCloseButton", "send NewFriendRanking FinishedCloseAnimation", "wait 2",
		};

		[Fact]
		public void CustomersAreServedTwoDishesFoodBurnsAndIsThrownAwayTheStagePausesAndTimesUp()
		{
			using (PlayerRun run = new PlayerRun { TimeoutMs = 200000 })
			{
				run.Play(Scripts.SignUp.Concat(Scripts.ToTheStage).Concat(LEVEL1).Concat(new[] { "dump" }).ToArray());
				Assert.True(run.Has("Loading(Clone)/tips \""));
				Assert.True(run.Has("StageTutorialWindow(Clone)/message \"お客さんが注文しました。\""));
				Assert.True(run.Has("StageScene/Header/StageHeader(Clone)/scoreText \"450\""));
				Assert.Contains(run.Log, l => l.Contains("/api/tutorials/save_tutorial.mpac") && l.EndsWith("-> 200"));
				Assert.Contains(run.Log, l => l.Contains("/api/tutorials/save_stage_tutorial.mpac") && l.EndsWith("-> 200"));
				Assert.True(run.Has("[Popup] CookingResult"));
				run.NoExceptions();

				// Level 2: rice left in the pot burns and goes to the garbage can; tea offered to the first customer,
				// who ordered rice with tuna, is refused (tutorial 3); the menu's pause and back, the app's (background and back); rice with tuna from
				// the board; the second customer gets its tea, waits on for its rice and is still there at time-up.
				run.Play(TO_LEVEL2.Concat(new[] {
					"wait 1", "drag RiceBox Pot", "wait 10", "drag Pot GarbageCan", "wait 1", "dump",
					"drag TeaBox Stop1/balloon", "wait 1", "dump", "touch Stop1", "wait 1",
					"send StageHeader OnMenu", "wait 1", "send Pause OnClose", "send Pause FinishedCloseAnimation", "wait 1",
					"pause", "wait 1", "resume", "wait 1", "send Pause OnClose", "send Pause FinishedCloseAnimation", "wait 1",
					"drag RiceBox Pot", "wait 3.5", "drag Pot Board", "drag TunaBox Board", "drag Board Stop1/balloon", "wait 1", "touch Stop1/money",
					"wait 10", "drag TeaBox Stop2/balloon", "wait 1", "dump", "wait 33", "dump", "send Timeup OnFinished", "wait 1",
					"send Clear OnFinished", "send Failed OnFinished", "wait 2", "dump" }).ToArray());
				Assert.True(run.Has("StageScene/Effect/Cost(Clone) \"5\""));
				Assert.True(run.Has("StageTutorialWindow(Clone)/message \"それはこのお客さんの注文ではありません。\""));
				// The menu's pause, then the app going to the background (its close callback opens the pause menu).
				Assert.Equal(2, run.Count("[Popup] Pause"));
				Assert.False(run.Has("no active object named Timeup"));
				Assert.Contains(run.Log, l => l.Contains("/api/stages/cleared.mpac") && l.EndsWith("-> 200"));
				Assert.True(run.Has("[Popup] CookingResult"));
				// One dish of two served: one star (level 1, both served: three).
				Assert.Matches("\"Level\":2,[^}]*\"Stars\":1,", Compact(run));
				run.NoExceptions();
			}
		}

		static string Compact(PlayerRun run)
		{
			return Regex.Replace(run.ServerState(), "\\s", "");
		}

		[Fact]
		public void TheResultRanksUpAndAStagePlayedOfflineIsUploadedOnTheNextGoingHome()
		{
			using (PlayerRun run = new PlayerRun { TimeoutMs = 200000 })
			{
				run.Play(Scripts.SignUp.Concat(Scripts.ToTheStage).Concat(LEVEL1).Concat(RESULT).ToArray());
				Assert.Contains(run.Log, l => l.Contains("/api/stages/cleared.mpac") && l.EndsWith("-> 200"));
				Assert.True(run.Has("Result(Clone)/scoreText/text \"450\""));
				Assert.True(run.Has("[Popup] UserRankup"));
				Assert.True(run.Has("RankupWindow(Clone)/rankNum \"3\""));
				Assert.Contains("\"Stars\":3", Compact(run));

				// Level 2 with the phone's network gone: the result is kept as a play log.
				run.Play(TO_LEVEL2.Concat(new[] { "network off" }).Concat(LEVEL2_SERVED).Concat(new[] {
					"send Clear OnFinished", "wait 2", "network on", "wait 1" }).ToArray());
				Assert.DoesNotContain(run.Log, l => l.Contains("/api/stages/cleared.mpac") && l.EndsWith("-> 200"));
				Assert.True(run.Has("[Popup] CookingResult"));

				// The next start's going home uploads it: the header then shows the server's coins and gems, and the mail box
				// the present of rank 5.
				run.Play("wait 8", "send TitleScene OnGameStart", "wait 12", "dump", "tap mailboxButton", "wait 3", "dump");
				Assert.Contains(run.Log, l => l.Contains("/api/stages/cleared_logs.mpac") && l.EndsWith("-> 200"));
				string user = Compact(run);
				Assert.True(run.Has("CommonHeader(Clone)/coinText \"" + Regex.Match(user, "\"Coin\":(\\d+)").Groups[1].Value + "\""));
				Assert.True(run.Has("CommonHeader(Clone)/gemText \"" + Regex.Match(user, "\"FreeGem\":(\\d+)").Groups[1].Value + "\""));
				Assert.Equal(1, run.Count("NewMailItem(Clone)/title \"Rank-up present\""));
				Assert.True(run.Has("NewMailItem(Clone)/limitText \"受け取り期限：あと"));

				// Level 3, cleared, brings the review window (review master 1: shop 2 cleared to level 3) after the result and
				// the friend ranking.
				run.Play(TO_LEVEL2.Select(c => c.Replace("levelButtonPrefab#1", "levelButtonPrefab#2")).Concat(LEVEL2_SERVED).Concat(new[] {
					"send Clear OnFinished", "wait 2" }).Concat(RESULT).Concat(TO_THE_LEVEL_SELECT).Concat(new[] {
					"dump", "send ReviewWindow OnReview", "wait 1" }).ToArray());
				Assert.True(run.Has("ReviewWindow(Clone)/gemText \"5\""));
				Assert.Contains(run.Log, l => l.Contains("/api/users/reviewed_present.mpac") && l.EndsWith("-> 200"));
				run.NoExceptions();
			}
		}

		/// <summary>The level select's cat: level 2's result brings shop 2 to Cat 2's 6 stars; after the level select's star and cloche
		/// animations the cat is announced, then the salmon that level 2 opened.</summary>
		[Fact]
		public void AResultThatReachesACatsStarsBringsTheCatThenTheNewFood()
		{
			using (PlayerRun run = new PlayerRun { TimeoutMs = 200000 })
			{
				run.Play(Scripts.SignUp.Concat(Scripts.ToTheStage).Concat(LEVEL1).ToArray());
				run.Play(TO_LEVEL2.Concat(LEVEL2_SERVED).Concat(new[] { "send Clear OnFinished", "wait 2" }).Concat(RESULT).Concat(TO_THE_LEVEL_SELECT).Concat(new[] {
					"send SelectLevelWindow FinishedOpenAnimation", "wait 2", "send GotStarsEffect FinishedShowStarAnimation",
					"send GotStarsEffect FinishedAnimation", "wait 1", "send ClocheSilver_Japanese#0 OnCall FINISH_HANDLE", "wait 1", "dump",
					"tap AddCatWindow/okButton", "send AddCatWindow FinishedCloseAnimation", "wait 1", "dump" }).ToArray());
				Assert.True(run.Has("AddCatWindow(Clone)/nameText \"Cat 2\""));
				Assert.True(run.Has("AddFoodWindow(Clone)/nameText \"Salmon\""));
				run.NoExceptions();
			}
		}

		static FoodstuffMasterVO Foodstuff(int type, FoodstuffMasterVO.ProcessType process, FoodstuffMasterVO.Category category, int addOrder)
		{
			return new FoodstuffMasterVO(new FoodstuffMasterVO.Data { shop_code = 2, foodstuff_type = type, process_type = process, foodstuff_category = category, add_order = addOrder, cost = 10 });
		}

		static RecipeMasterVO Recipe(int code, int baseType, params FoodstuffMasterVO[] foods)
		{
			RecipeMasterVO recipe = new RecipeMasterVO(new RecipeMasterVO.Data { code = code, shop_code = 2, base_type = baseType });
			recipe.SetFoodstuffs(foods.ToList());
			return recipe;
		}

		static FoodVO Dish(RecipeMasterVO recipe, CommodityVO.EState state, params FoodstuffMasterVO[] foods)
		{
			FoodVO dish = new FoodVO();
			foreach (FoodstuffMasterVO f in foods) dish.AddFoodMaster(f);
			dish.SetRecipeMaster(recipe);
			dish.SetState(state);
			return dish;
		}

		[Fact]
		public void DishesHeatFromRawServeWhenCookedNotWhenBurntAndMatchTheirRecipe()
		{
			FoodstuffMasterVO rice = Foodstuff(1, FoodstuffMasterVO.ProcessType.HEAT_BASE, FoodstuffMasterVO.Category.BASE_FOOD, 0);
			FoodstuffMasterVO tuna = Foodstuff(2, FoodstuffMasterVO.ProcessType.NOT_HEAT, FoodstuffMasterVO.Category.TOPPING, 1);
			RecipeMasterVO plain = Recipe(2001, 1, rice), topped = Recipe(2002, 1, rice, tuna);

			FoodVO raw = Dish(plain, CommodityVO.EState.NORMAL, rice);
			Assert.True(raw.CanHeat());
			Assert.False(raw.CanDelivery());
			Assert.False(Dish(topped, CommodityVO.EState.NORMAL, tuna).CanHeat());
			Assert.False(Dish(plain, CommodityVO.EState.PROCESS_START, rice).CanDelivery());
			Assert.True(Dish(plain, CommodityVO.EState.PROCESS_FINISH, rice).CanDelivery());
			Assert.True(Dish(plain, CommodityVO.EState.PICK_OUT, rice).CanDelivery());
			FoodVO burnt = Dish(plain, CommodityVO.EState.FAILURE, rice);
			Assert.False(burnt.CanDelivery());
			Assert.False(burnt.CanHeat());

			Assert.True(Dish(topped, CommodityVO.EState.PICK_OUT, rice, tuna).IsMatchRecipe());
			Assert.False(Dish(topped, CommodityVO.EState.PICK_OUT, rice).IsMatchRecipe());
			Assert.True(raw.CheckAddOrder(tuna));
		}

		[Fact]
		public void ACustomerTakesOnlyItsOrdersRecoversPatienceAndLeavesAtItsTotalWaitTime()
		{
			FoodstuffMasterVO rice = Foodstuff(1, FoodstuffMasterVO.ProcessType.HEAT_BASE, FoodstuffMasterVO.Category.BASE_FOOD, 0);
			FoodstuffMasterVO tea = Foodstuff(3, FoodstuffMasterVO.ProcessType.NOT_HEAT, FoodstuffMasterVO.Category.DRINK, 0);
			RecipeMasterVO plain = Recipe(2001, 1, rice), drink = Recipe(2003, 3, tea);
			CustomerVO customer = new CustomerVO();
			customer.SetMaster(new CustomerMasterVO(new CustomerMasterVO.Data { wait_time = 30, normal_time = 60, anger_time = 30, recover_time = 30, perfect_tip = 15, max_tip = 10, normal_tip = 5 }));
			customer.SetOrders(new List<CommodityVO> { Dish(plain, CommodityVO.EState.PICK_OUT, rice), Dish(drink, CommodityVO.EState.PICK_OUT, tea) });

			Assert.Equal(CustomerVO.Evaluation.PERFECT, customer.GetEvaluation());
			Assert.False(customer.IsMatchCommodity(Dish(Recipe(2002, 1, rice), CommodityVO.EState.PICK_OUT, rice)));
			customer.AddCurrentWaitTime(20f);
			Assert.True(customer.AddCommodity(Dish(plain, CommodityVO.EState.PICK_OUT, rice)));
			Assert.True(customer.GetCurrentWaitTime() < 20f);
			Assert.False(customer.IsCompletedOrder());
			Assert.False(customer.IsMatchCommodity(Dish(plain, CommodityVO.EState.PICK_OUT, rice)));

			Assert.False(customer.IsTimeUp(customer.GetTotalWaitTime() - 0.1f));
			Assert.True(customer.IsTimeUp(customer.GetTotalWaitTime()));
			Assert.True(customer.AddCommodity(Dish(drink, CommodityVO.EState.PICK_OUT, tea)));
			Assert.True(customer.IsCompletedOrder());
		}
	}
}
