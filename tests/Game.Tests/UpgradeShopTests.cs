using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Game.Model;
using Game.VO;
using Server;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Purchasing;
using Xunit;

namespace Game.Tests
{
	/// <summary>Upgrades and the gem shop, and the rules they rest on.</summary>
	public class UpgradeShopTests : OnPhone
	{
		// From the home's level select of shop 2 to the upgrade scene.
		static readonly string[] ToTheUpgrades = Scripts.Popups.Concat(Scripts.Tutorial).Concat(new[]
		{
			"tap Shop_02_01", "wait 3", "send SelectLevelWindow FinishedOpenAnimation", "wait 1", "send SelectLevelWindow OnUpgrade", "wait 12",
		}).ToArray();

		/// <summary>Picks the n-th panel of the list, then its upgrade button (the window opens).</summary>
		static string[] Panel(int n)
		{
			return new[] { "tap Upgread_interia_frame#" + n, "wait 1", "send Upgread_interia_frame#" + n + " OnUpgrade", "wait 1" };
		}

		static readonly string[] Ok = { "tap Upgrade_Window/okButton", "wait 3" };

		[Fact]
		public void CookwareAndInteriorsAreUpgradedWithCoinsTimedOrFinishedWithGemsAndTheStageHasTheirCustomers()
		{
			using (PlayerRun run = new PlayerRun { TimeoutMs = 240000 })
			{
				run.Play(Scripts.SignUp.Concat(ToTheUpgrades)
					.Concat(Panel(3)).Concat(Ok)                                       // the pot, with coins, at once
					.Concat(Panel(3)).Concat(Ok).Concat(new[] { "dump", "tap AlertCoin/closeButton", "wait 1" }) // its next grade costs 5000
					.Concat(new[] { "send UpgradeScene OnChangeStage", "wait 3" })
					.Concat(Panel(0)).Concat(Ok)                                       // the counter, 20 s
					.Concat(Panel(1)).Concat(Ok)                                       // the seats, 60 s ...
					.Concat(Panel(1)).Concat(new[] { "dump" }).Concat(Ok)               // ... finished at once for 2 gems
					.Concat(new[] { "wait 18", "dump", "send UpgradeScene OnSelectLevel", "wait 2", "send SelectLevelWindow FinishedOpenAnimation", "wait 1",
						"send levelButtonPrefab#0 OnSelected", "wait 2", "send NewFriendRanking FinishedOpenAnimation", "send NewFriendRanking OnPlay", "wait 12", "dump" })
					.ToArray());
				Assert.True(run.Has("[Scene] Upgrade"));
				Assert.Equal(new[] { "200", "400", "200", "200" }, run.Log.Where(l => l.Contains("/api/stages/upgrade.mpac")).Select(l => l.Substring(l.Length - 3)).ToArray());
				Assert.True(run.Has("[Popup] AlertCoin"));
				Assert.True(run.Has("Upgread_interia_frame(Clone)/priceCoinTextNormal \"5000\""));
				Assert.True(run.Has("Upgrade_Window(Clone)/onlyGemText \"2\""));
				Assert.Contains(run.Log, l => l.Contains("/api/stages/upgrade_immediately.mpac") && l.EndsWith("-> 200"));
				Assert.Contains(run.Log, l => l.Contains("/api/stages/upgrade_status.mpac") && l.EndsWith("-> 200"));
				Assert.True(run.Has("UpgradeTimer(Clone)/timer \"00:00:"));
				foreach (string name in new[] { "Pot Lv2", "Counter Lv2", "Seats Lv2" }) Assert.True(run.Has("nameTextNormal \"" + name + "\""));
				// 1300 - 3 x 100 coins; 10 gems - 2 (their exp stays below rank 2).
				Assert.True(run.Has("CommonHeader(Clone)/coinText \"1000\""));
				Assert.Equal("UpgradeScene/headerParent/CommonHeader(Clone)/gemText \"8\"", run.Log.Last(l => l.Contains("gemText")).Trim());
				// The seats of grade 1 bring one customer more than the stage's two.
				Assert.True(run.Has("StageHeader(Clone)/customerCountText \"3\""));
				run.NoExceptions();
			}
		}

		/// <summary>A shop's locked bonus (shop 3's, the shop opened at its event's price) opens for its gems from the upgrade list.</summary>
		[Fact]
		public void ALockedBonusOpensForGemsFromTheUpgradeList()
		{
			using (PlayerRun run = new PlayerRun())
			{
				run.Play(Scripts.SignUp.Concat(ToTheUpgrades.Take(12)).Concat(new[] {
					"tap ShopIcon_03/lockIconParent/ShopClose(Clone)", "wait 1", "tap unlockButton", "send ShopLock FinishedCloseAnimation", "wait 2",
					"tap AddShopIconWindow/okButton", "send AddShopIconWindow FinishedCloseAnimation", "wait 2" }).ToArray());
				string state = Path.Combine(run.DataPath, "server-state.json");
				File.WriteAllText(state, Regex.Replace(File.ReadAllText(state), "\"FreeGem\": \\d+", "\"FreeGem\": 60"));
				run.Play(new[] { "wait 8", "send TitleScene OnGameStart", "wait 12", "tap Shop_03_01", "wait 3", "send RankingEventTop FinishedOpenAnimation", "wait 1",
					"send RankingEventTop OnTouchPlayButton", "wait 3", "send SelectLevelWindow FinishedOpenAnimation", "wait 1", "send SelectLevelWindow OnUpgrade", "wait 12" }
					.Concat(Panel(2)).Concat(new[] { "dump" }).Concat(Ok).Concat(new[] { "dump" }).ToArray());
				Assert.True(run.Has("Upgrade_Window(Clone)/descriptionText \"Special Bowl") && run.Has("をアンロックしますか？\""));
				Assert.Contains(run.Log, l => l.Contains("/api/stages/unlock_bonus.mpac") && l.EndsWith("-> 200"));
				Assert.Equal("UpgradeScene/headerParent/CommonHeader(Clone)/gemText \"10\"", run.Log.Last(l => l.Contains("gemText")).Trim());
				Assert.Contains("\"BonusUnlocked\": true", File.ReadAllText(state));
				run.NoExceptions();
			}
		}

		[Fact]
		public void TheGemShopShowsItsProductsAndCampaignRefusesUnpaidAndOverAgePurchasesAndTellsTheGems()
		{
			using (PlayerRun run = new PlayerRun())
			{
				run.Play(Scripts.SignUp.Concat(ToTheUpgrades.Take(12)).Concat(new[] {
					"send CommonHeader OnGemShop", "wait 3", "dump", "send GemPanel#0 OnBuy", "wait 3", "dump", "send GemShopAlert OnClose", "wait 2",
					"send CommonHeader OnGemShop", "wait 3", "send GemPanel#2 OnBuy", "wait 3", "dump", "send GemShopAlert OnClose", "wait 2",
					"send CommonHeader OnMenu", "wait 2", "send NewOption_01 OnGem", "wait 3", "dump" }).ToArray());
				Assert.True(run.Has("[Popup] GemShop01"));
				Assert.True(run.Has("GemShop01(Clone)/campaignGO \"Bonus gems\""));
				foreach (string text in new[] { "paidGemText \"100\"", "priceText \"¥120\"", "paidGemText \"1200\"", "priceText \"¥9,800\"" })
					Assert.True(run.Has("GemPanel(Clone)/" + text));
				Assert.Equal(new[] { "200", "400" }, run.Log.Where(l => l.Contains("/api/coin_deposits/create.mpac")).Select(l => l.Substring(l.Length - 3)).ToArray());
				Assert.True(run.Has("GemShopAlert(Clone)/messageText \"支払いに問題が生じたため"));
				Assert.True(run.Has("GemShopAlert(Clone)/messageText \"年齢による購入制限のため"));
				Assert.False(run.Has("/api/coin_deposits/update.mpac"));
				Assert.Contains(run.Log, l => l.Contains("/api/users/display_gem.mpac") && l.EndsWith("-> 200"));
				Assert.True(run.Has("PurchaseHistory(Clone)/paidGemText \"0\""));
				Assert.True(run.Has("PurchaseHistory(Clone)/totalGemText \"10\""));
				run.NoExceptions();
			}
		}

		/// <summary>An interior is built for the time the server gives and is then the next level; a cookware upgrade has no time of its own.</summary>
		[Fact]
		public void AnInteriorIsUnderConstructionForItsRemainingTimeAndTheNextLevelAfterIt()
		{
			InteriorVO seats = new InteriorVO(new InteriorVO.Data { shop_code = 2, position = 2, level = 0 });
			InteriorVO next = new InteriorVO(new InteriorVO.Data { shop_code = 2, position = 2, level = 1 });
			seats.NextInteriorVO = next;
			seats.StartUpgrade(60);
			Assert.True(seats.IsConstruction());
			Assert.True(seats.IsUpgrading());
			Assert.InRange(seats.GetNowRemainTime(), 59, 60);
			seats.SetOnUpgradeAt(seats.GetOnUpgradedAt() - 61);
			Assert.False(seats.IsUpgrading());
			seats.Upgrade();
			Assert.Equal(1, seats.GetLevel());
			Assert.False(seats.IsConstruction());
			seats.StartUpgrade(0);
			Assert.False(seats.IsUpgrading());

			KitchenVO pot = new KitchenVO(new KitchenVO.Data { shop_code = 2, type = 1 });
			pot.StartUpgrade(60);
			Assert.False(pot.IsUpgrading());
		}

		/// <summary>The upgrade window asks the next grade's coins and shows its build time; while it is built, finishing it costs the grade's no_time_upgrade_gem.</summary>
		[Fact]
		public void TheUpgradeWindowAsksCoinsAndTimeThenTheGemsToFinishAtOnce()
		{
			LoadOriginMasters();
			// The shipped counter of shop 2 (upgrade_masters 2810, 2811).
			InteriorVO counter = Counter(0, new UpgradeMasterVO.Data { code = 2810, shop_code = 2, upgrade_type = 3, article_code = 2810 });
			counter.NextInteriorVO = Counter(1, new UpgradeMasterVO.Data { code = 2811, shop_code = 2, upgrade_type = 3, price_coin = 100, req_time = 20, no_time_upgrade_gem = 2, article_code = 2810, grade = 1 });
			UpgradeWindow window = new GameObject("window").AddComponent<UpgradeWindow>();
			UnityEngine.Engine.FillInspectorFields(window);
			window.SetUpgrade(counter);
			Assert.Equal("100", Text(window, "onlyCoinText"));
			Assert.Equal("20", Text(window, "secondText"));
			counter.StartUpgrade(20);
			window.SetUpgrade(counter);
			Assert.Equal("2", Text(window, "onlyGemText"));
			Assert.False(Active(window, "time"));
		}

		static InteriorVO Counter(int level, UpgradeMasterVO.Data upgrade)
		{
			InteriorMasterVO master = new InteriorMasterVO(new InteriorMasterVO.Data { code = upgrade.code, shop_code = 2, name = "Counter", position = 1, level = level });
			master.SetUpgradeMaster(new UpgradeMasterVO(upgrade));
			InteriorVO vo = new InteriorVO(new InteriorVO.Data { shop_code = 2, position = 1, level = level });
			vo.MasterVO = master;
			return vo;
		}

		static string Text(Component c, string name)
		{
			return c.GetComponentsInChildren<UnityEngine.UI.Text>(true).First(t => t.name == name).text;
		}

		static bool Active(Component c, string name)
		{
			return c.GetComponentsInChildren<Transform>(true).First(t => t.name == name).gameObject.activeSelf;
		}
	}

	/// <summary>The gem shop's pending-purchase recovery, in this process (only a test may make the store pay).</summary>
	public class PendingPurchaseTests : OnPhone
	{
		/// <summary>A purchase paid while the server is down stays pending at the store; the next start of the shop credits it.</summary>
		[Fact]
		public void APaidPurchaseTheServerMissedIsCreditedAtTheNextStart()
		{
			GemShopProxy shop = InProcessServer.Shop(LoadOriginMasters());
			int credited = 0;
			shop.SetPurchaseDelegates((productPaid, b, c, d, e, f) => credited = productPaid, (error, code, productId) => { throw new Exception("failed: " + error); });
			UserRecord user = InProcessServer.User;
			int deposits = user.Deposits.Count, paid = user.PaidGem;
			StoreStandIn.PayForTestsOnly = true;
			try
			{
				shop.BuyProduct(0, false);
				Assert.True(Run(() => user.Deposits.Count > deposits));
				InProcessServer.Server.Stop();
				Assert.True(Run(() => StoreStandIn.PendingProductIds().Length == 1));
				Run(() => false, 1f);
			}
			finally
			{
				StoreStandIn.PayForTestsOnly = false;
				InProcessServer.Server.Start();
			}
			Assert.Equal(0, credited);
			Assert.Equal(paid, user.PaidGem);
			shop.Init();
			shop.StartPurchase(true);
			Assert.True(Run(() => credited == 100));
			Assert.Equal(paid + 100, user.PaidGem);
			Assert.Empty(StoreStandIn.PendingProductIds());
		}
	}

	/// <summary>
	/// The server stand-in in this process, for the tests that buy through GemShopProxy here: one user
	/// (a Japanese speaker) registered through the game's own UserProxy, and the gem shop set up.
	/// </summary>
	public static class InProcessServer
	{
		static StandInServer s_server;

		public static StandInServer Server { get { return s_server; } }

		public static UserRecord User
		{
			get { return s_server.State.Users[RootProxy.GetInstance.GetUserProxy().GetUser().GetId()]; }
		}

		public static GemShopProxy Shop(MasterProxy masters)
		{
			if (s_server == null)
			{
				s_server = new StandInServer();
				s_server.State.LoadMasters(Application.streamingAssetsPath);
				s_server.Start();
			}
			// Another test may have pointed the phone's server host elsewhere.
			HostMap.Set(RootProxy.DEFAULT_SERVER_HOST, "127.0.0.1:" + s_server.Port);
			UserProxy users = RootProxy.GetInstance.GetUserProxy();
			users.LoadUser();
			UserVO phone = users.GetUser();
			UserRecord known;
			if (phone == null || !s_server.State.Users.TryGetValue(phone.GetId(), out known) || known.Uuid != phone.GetUUID())
			{
				// Another test left its own user on the phone: this server's user takes its place.
				LocalDataBuilder.GetInstance().DeleteAllRecords<UserVO.Data>();
				users.Reload();
				bool registered = false;
				users.UserRegistration(Core.Utils.CreateUUID(), new UserVO.Info { name = "Alice", country = 1, language = 1 }, () => registered = true, e => { throw new Exception("not registered: " + e); });
				Assert.True(Engine.RunUntil(() => registered, 5f));
			}
			masters.LoadStoreMastersWithThread();
			GemShopProxy shop = GemShopProxy.getInstance;
			shop.Init();
			bool ready = false;
			shop.SetInitializeDelegates(() => ready = true, e => { throw new Exception("store not set up: " + e); }, null, null);
			shop.StartPurchase(false);
			Assert.True(Engine.RunUntil(() => ready, 2f));
			return shop;
		}
	}
}
