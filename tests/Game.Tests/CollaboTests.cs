using System.Collections.Generic;
using System.Linq;
using Game.VO;
using Xunit;

namespace Game.Tests
{
	/// <summary>A collaboration stage and the MD collaboration (stamps, unlock, stage status, meal ticket), and the rules they rest on.</summary>
	public class CollaboTests
	{
		/// <summary>The README's sign-up with the dropdown's country N (1 United States, 2 France, 3 Japan), then the home's first popups.</summary>
		static string[] ToTheHome(int country, params string[] closeFirst)
		{
			return Scripts.SignUp.Select(c => c == "send Profile OnValueChangedCountry 1" ? "send Profile OnValueChangedCountry " + country : c)
				.Concat(Scripts.Popups).Concat(closeFirst).Concat(Scripts.Tutorial).ToArray();
		}

		/// <summary>The MD stage's one customer served a burger (a bun, a patty on it at the board), the stage cleared, its result closed step by step.</summary>
		static readonly string[] MdStageServedAndItsResultClosed =
		{
			"send Stagestart FinishedOpenAnimation", "send Stagestart FinishedCloseAnimation", "wait 4",
			"drag BunBox Board", "drag PattyBox Board", "wait 1", "drag Board Stop1/balloon", "wait 1", "touch Stop1/money", "wait 3", "dump",
			"send Clear OnFinished", "wait 8",
			"send Result FinishedOpenAnimation", "send Result OnClickCloseButton", "wait 1",
			"send Result FinishedOpenAnimation", "send Result OnClickCloseButton", "wait 1",
		};

		[Fact]
		public void ACollaborationStageIsReachedFromTheEventIconServedClearedAndItsLevelRewardPaid()
		{
			using (PlayerRun run = new PlayerRun { TimeoutMs = 240000 })
			{
				run.Play(ToTheHome(1).Concat(new[] { "dump", "tap Shop_event_00", "wait 3", "send CollaboSelectLevel FinishedOpenAnimation", "wait 2", "dump",
					"tap levelButtonPrefab/button#0", "wait 12",
					// Level 1's one customer: a pancake from the griddle, a berry on it at the board.
					"send Stagestart FinishedOpenAnimation", "send Stagestart FinishedCloseAnimation", "wait 4",
					"drag PancakeBox Griddle", "wait 3.5", "drag Griddle Board", "drag BerryBox Board", "drag Board Stop1/balloon", "wait 1",
					"touch Stop1/money", "wait 3", "dump", "send Clear OnFinished", "wait 8",
					"send Result FinishedOpenAnimation", "send Result OnClickCloseButton", "wait 1",
					"send Result FinishedOpenAnimation", "send Result OnClickCloseButton", "wait 1",
					"send Result FinishedCloseAnimation", "wait 4", "dump", "send CollaboSelectLevel FinishedOpenAnimation", "wait 2", "dump",
					"send ClearRewardCoinWindow OnClose", "wait 1", "send CollaboSelectLevel OnBackHome", "wait 15", "dump" }).ToArray());
				Assert.Equal(2, run.Log.Count(l => l.Contains("/api/collabos/check_reward.mpac") && l.EndsWith("-> 200")));
				Assert.True(run.Has("CollaboSelectLevel(Clone)/title \"Collabo Cafe\""));
				Assert.True(run.Has("HomeScene/Popup/CollaboSelectLevel(Clone)/shopIconParent/Shop_16_01(Clone)"));
				// The level rewards of the masters on their buttons: 300 coins for level 1, 5 gems for level 2.
				Assert.True(run.Has("levelButtonPrefab(Clone)/money \"300\""));
				Assert.True(run.Has("levelButtonPrefab(Clone)/gem \"5\""));
				Assert.True(run.Has("japanese_special_stage/my_016/cooking"));
				Assert.True(run.Has("StageScene/Header/StageHeader(Clone)/scoreText \"250\""));
				Assert.Contains(run.Log, l => l.Contains("/api/collabos/cleared.mpac") && l.EndsWith("-> 200"));
				Assert.True(run.Has("StageScene/Popup/CollaboSelectLevel(Clone) <popup CollaboSelectLevel>"));
				Assert.True(run.Has("ClearRewardCoinWindow(Clone)/numText \"300\""));
				// The header's coins at home, before the stage and after it (the reward, the stage's earnings).
				int[] coins = run.Log.Where(l => l.Contains("CommonHeader(Clone)/coinText")).Select(l => int.Parse(l.Split('"')[1])).ToArray();
				Assert.True(coins.Last() >= coins.First() + 300, string.Join(",", coins));
				run.NoExceptions();
			}
		}

		[Fact]
		public void AStampPressedAtAPartnerShopUnlocksTheMdStageAndTheSecondGivesTheMealTicket()
		{
			using (PlayerRun run = new PlayerRun { TimeoutMs = 290000 })
			{
				run.Play(ToTheHome(3, "tap Alertbox/noButton", "wait 1").Concat(new[] {
					"bluetooth off", "tap Shop_18_01", "wait 2", "send Evdevia'sShopLock FinishedOpenAnimation",
					"beacon MD-SHOP-0001", "send Evdevia'sShopLock OnUnlock", "wait 1", "pause", "bluetooth on", "resume", "wait 3", "tap NowLoading_02",
					"beacon MD-SHOP-0001", "wait 3",
					"send Evdevia'sShopLock OnUnlock", "wait 2", "dump", "send GetCoinWindow OnClose",
					"send Evdevia'sShopLock OnUnlock", "wait 3", "send EvdeVia's FinishedOpenAnimation", "wait 3", "send AddFoodWindow OnClose", "wait 1",
					"days 1", "beacon MD-SHOP-0002", "wait 4", "dump", "send MealTicketWindow OnClose", "wait 1",
					"send Dish_01 OnTap", "wait 12" }).Concat(MdStageServedAndItsResultClosed)
					.Concat(new[] { "bluetooth off", "send Result FinishedCloseAnimation", "wait 4", "send EvdeVia's FinishedOpenAnimation", "wait 2", "dump",
						"send AddCoinWindow OnClose", "wait 1", "send SettingAlertWindow OnYes", "wait 1", "tap NowLoading_02", "pause", "days 1", "beacon MD-SHOP-0001", "wait 3",
						"bluetooth on", "resume", "wait 3", "tap NowLoading_02" }).ToArray());
				// Bluetooth off: no scan, so the beacon finds no listener; the unlock button opens the phone's Bluetooth settings
				// behind a loading window; Bluetooth on, back in the app the loading window closes and the scan starts.
				Assert.True(run.Has("[Error] beacon: the game is not scanning"));
				int resumed = run.Log.IndexOf("> resume");
				Assert.True(run.Log.FindIndex(l => l == "[Device] startActivity(android.settings.BLUETOOTH_SETTINGS)") < resumed);
				Assert.True(run.Log.FindIndex(l => l == "[Device] com.daltalor.cookinglibs.Beacapp.start(BeaconManager, OnBeaconDetected)") > resumed);
				Assert.Equal(2, run.Count("[Error] no active object named NowLoading_02"));
				Assert.Equal(3, run.Log.Count(l => l.Contains("/api/collabos/press_stamp.mpac") && l.EndsWith("-> 200")));
				Assert.Contains(run.Log, l => l.Contains("/api/collabos/unlock_stage.mpac") && l.EndsWith("-> 200"));
				Assert.True(run.Has("GetCoinWindow(Clone)/numText \"500\""));
				Assert.True(run.Has("[Popup] MdCollaboAddFoodWindow"));
				Assert.True(run.Has("[Popup] MdCollaboMealTicketWindow"));
				Assert.True(run.Has("Ronald_walk(Clone)/text \"2\""));
				Assert.True(run.Has("japanese_special_stage/md_ui"));
				Assert.Contains(run.Log, l => l.Contains("StageScene/Header/StageHeader(Clone)/scoreText \"") && !l.EndsWith("\"0\""));
				Assert.Contains(run.Log, l => l.Contains("/api/collabos/cleared.mpac") && l.EndsWith("-> 200"));
				// Back from the cleared stage, the stage level's reward 201: 100 coins.
				Assert.True(run.Has("[Popup] MdCollaboAddCoinWindow"));
				Assert.True(run.Has("AddCoinWindow(Clone)/numText \"100\""));
				// Back from the stage with Bluetooth off, the stage select asks for it; its Yes opens the settings; a stamp
				// pressed while the app is away is a local notification; back in the app the stage status is read again.
				Assert.True(run.Has("[Popup] MdCollaboSettingAlertWindow"));
				Assert.Equal(2, run.Count("[Device] startActivity(android.settings.BLUETOOTH_SETTINGS)"));
				Assert.True(run.Has("[Device] com.daltalor.cookinglibs.LocalNotification.send(EvdeVia"));
				Assert.Equal(4, run.Count("/api/collabos/stage_status.mpac"));
				run.NoExceptions();
			}
		}

		static CollaboRewardMasterVO Reward(int code, int useType, int level, int rewardType, int quantity)
		{
			return new CollaboRewardMasterVO(new CollaboRewardMasterVO.Data { code = code, collabo_code = 2, use_type = useType, level = level, reward_type = rewardType, reward_quantity = quantity });
		}

		/// <summary>Stamps: the stamp rewards are the stamp-use rows by count; taking part is never undone; a lottery's rewards go by collection count.</summary>
		[Fact]
		public void StampRewardsGoByStampCountAndTakingPartStays()
		{
			MdCollaboVO md = new MdCollaboVO();
			md.SetCollaboRewardMasters(new List<CollaboRewardMasterVO> { Reward(3, 2, 20, 2, 10), Reward(1, 1, 1, 1, 100), Reward(2, 2, 2, 0, 1) });
			Assert.Equal(new[] { 2, 20 }, md.GetCollaboRewardMastersTypeStamp().Select(r => r.GetLevel()).ToArray());
			md.SetParticipatingIn(true);
			md.SetParticipatingIn(false);
			Assert.True(md.IsParticipatingIn());

			CollaboLotteryMasterVO lottery = new CollaboLotteryMasterVO(new CollaboLotteryMasterVO.Data { send_reward_counts = "3,5,7", reward_types = "1,2,3", reward_nums = "100,10,5" });
			Assert.Equal(100, lottery.GetCoin(3));
			Assert.Equal(0, lottery.GetFreeGem(3));
			Assert.Equal(10, lottery.GetFreeGem(5));
			Assert.True(lottery.IsPaidGem(7) && lottery.GetPaidGem(7) == 5);
			Assert.False(lottery.IsCoin(4) || lottery.IsFreeGem(4) || lottery.IsPaidGem(4));
		}

		/// <summary>Unlocks: a collaboration shop is stage type 2 and open from the start at rank 0; a level opens one past the highest cleared.</summary>
		[Fact]
		public void ACollaborationShopIsOpenFromTheStartAndItsLevelsOpenOneByOne()
		{
			ShopMasterVO shop = new ShopMasterVO(new ShopMasterVO.Data { code = 18, stage_type = 2, require_player_level = 0 });
			Assert.True(shop.IsCollabo() && shop.IsDefaultOpen());
			Assert.False(new ShopMasterVO(new ShopMasterVO.Data { code = 6, stage_type = 1, require_player_level = 10 }).IsDefaultOpen());
			ShopProgressVO progress = new ShopProgressVO(new ShopProgressVO.Data(true, 18));
			Assert.True(progress.IsOpenLevel(1));
			Assert.False(progress.IsOpenLevel(2));
			progress.SetHighestCleardLevel(1);
			Assert.True(progress.IsOpenLevel(2));
			Assert.False(progress.IsOpenLevel(3));
		}
	}
}
