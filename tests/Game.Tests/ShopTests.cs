using System.Collections.Generic;
using System.Linq;
using Game.Model;
using UnityEngine.Purchasing;
using Xunit;

namespace Game.Tests
{
	/// <summary>Purchases through GemShopProxy, the store stand-in and the server stand-in's bridge.</summary>
	public class ShopTests : OnPhone
	{
		[Fact]
		public void OnlyAPaidPurchaseIsCreditedThroughTheCoinDeposit()
		{
			// The user is the in-process server's own record, so its gem and coin totals can be
			// compared before and after.
			GemShopProxy shop = InProcessServer.Shop(LoadOriginMasters());
			int[] credited = null;
			List<GemShopProxy.PurchaseError> failed = new List<GemShopProxy.PurchaseError>();
			shop.SetPurchaseDelegates((productPaid, productFree, productCoin, paid, free, coin) => credited = new[] { productPaid, paid, free, coin },
				(error, code, productId) => failed.Add(error));
			Server.UserRecord user = InProcessServer.User;
			int paidBefore = user.PaidGem, freeBefore = user.FreeGem, coinBefore = user.Coin;

			// With payment off the store declines, and the recorded deposit keeps CreditedAt at 0.
			shop.BuyProduct(0, false);
			Assert.True(Run(() => failed.Count == 1));
			Assert.Equal(GemShopProxy.PurchaseError.PaymentDeclined, failed[0]);
			Assert.Equal(0, user.Deposits.Last().CreditedAt);

			// PayForTestsOnly is static, so the finally block resets it even if the wait throws.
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
			// gem_100 of the Japanese store: 100 paid gems, added by the server's bridge.
			Assert.Equal(new[] { 100, paidBefore + 100, freeBefore, coinBefore }, credited);
			Assert.Equal(paidBefore + 100, user.PaidGem);
			Assert.StartsWith("GPA.", user.Deposits.Last().TransactionId);
			Assert.Equal("gem_100", user.Deposits.Last().ProductId);
			Assert.Empty(StoreStandIn.PendingProductIds());
		}
	}
}
