using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Game.Model;
using Game.VO;
using UnityEngine.Networking;
using UnityEngine.Purchasing;
using Xunit;

namespace Game.Tests
{
	/// <summary>Purchases through GemShopProxy and the store stand-in; rewards of AdMobManager.</summary>
	public class ShopTests : OnPhone
	{
		[Fact]
		public void OnlyAPaidPurchaseIsCreditedThroughTheCoinDeposit()
		{
			LoadOriginMasters().LoadStoreMastersWithThread();
			GemShopProxy shop = GemShopProxy.getInstance;
			shop.Init();
			bool ready = false;
			int[] credited = null;
			List<GemShopProxy.PurchaseError> failed = new List<GemShopProxy.PurchaseError>();
			shop.SetInitializeDelegates(() => ready = true, e => { throw new Exception("store not set up: " + e); },
				(productPaid, productFree, productCoin, paid, free, coin) => credited = new[] { productPaid, paid, free, coin },
				(error, code, productId) => failed.Add(error));

			shop.BuyProduct(0, false);
			Assert.Equal(new[] { GemShopProxy.PurchaseError.NotInitialized }, failed);
			shop.StartPurchase(false);
			Assert.True(Run(() => ready));

			using (CoinDepositServer server = new CoinDepositServer())
			{
				shop.BuyProduct(0, false);
				Assert.True(Run(() => failed.Count == 2));
				Assert.Equal(GemShopProxy.PurchaseError.PaymentDeclined, failed[1]);
				Assert.Equal(new[] { "/api/coin_deposits/create" }, server.Paths);

				StoreStandIn.PayForTestsOnly = true;
				try
				{
					shop.BuyProduct(0, false);
					Assert.True(Run(() => credited != null));
				}
				finally
				{
					StoreStandIn.PayForTestsOnly = false;
				}
				Assert.Equal(new[] { 100, 150, 20, 300 }, credited);
				Assert.Equal("/api/coin_deposits/update", server.Paths[server.Paths.Count - 1]);
				Assert.Contains("\"bridge_trans_id\":41", server.LastBody);
				Assert.Contains("GPA.", server.LastBody);
				Assert.Empty(StoreStandIn.PendingProductIds());
			}
		}

		[Fact]
		public void ARewardVideoRewardsOnlyWhenLoadedAndWatched()
		{
			AdMobManager ads = AdMobManager.getInstance;
			List<bool> rewarded = new List<bool>();
			ads.ShowRewardBasedVideo(r => rewarded.Add(r));
			Assert.Equal(new[] { false }, rewarded);
			Assert.True(Run(ads.IsRewardBasedVideoLoaded));

			ads.ShowRewardBasedVideo(r => rewarded.Add(r));
			Assert.True(Run(() => rewarded.Count == 2));
			Assert.True(rewarded[1]);
			Assert.True(Run(ads.IsRewardBasedVideoLoaded));
		}

		/// <summary>
		/// The server's coin-deposit endpoints, which the server stand-in does not serve: a deposit
		/// is created as number 41, and its update credits 100 paid gems (wallet 150 paid, 20 free,
		/// 300 coins).
		/// </summary>
		sealed class CoinDepositServer : IDisposable
		{
			readonly HttpListener m_listener = new HttpListener();
			public readonly List<string> Paths = new List<string>();
			public string LastBody;

			public CoinDepositServer()
			{
				TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				int port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
				m_listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
				m_listener.Start();
				HostMap.Set(RootProxy.DEFAULT_SERVER_HOST, "127.0.0.1:" + port);
				new Thread(Serve) { IsBackground = true }.Start();
			}

			void Serve()
			{
				try
				{
					while (true)
					{
						HttpListenerContext context = m_listener.GetContext();
						string path = context.Request.Url.AbsolutePath.Replace(".mpac", "");
						lock (Paths)
						{
							LastBody = new StreamReader(context.Request.InputStream).ReadToEnd();
							Paths.Add(path);
						}
						object answer = path.EndsWith("create")
							? (object)new CoinDepositVO.CreateResponse { bridgeTransId = "41" }
							: new CoinDepositVO.UpdateResponse { product = new CoinDepositVO.Gems { paid_gem = 100 }, user = new CoinDepositVO.Gems { paid_gem = 150, free_gem = 20, coin = 300 } };
						byte[] body = new MsgPack.ObjectPacker().Pack(answer);
						context.Response.OutputStream.Write(body, 0, body.Length);
						context.Response.Close();
					}
				}
				catch (Exception)
				{
					// stopped
				}
			}

			public void Dispose()
			{
				HostMap.Set(RootProxy.DEFAULT_SERVER_HOST, null);
				m_listener.Close();
			}
		}
	}
}
