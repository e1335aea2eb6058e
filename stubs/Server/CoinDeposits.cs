// Stand-in for the game's server: the coin-deposit bridge of the gem shop (GemShopProxy). A purchase is a
// deposit made before the store is paid, then updated with the store's receipt, which credits the pack.
// The store (store_masters row) is found by product_id, the device's store type and the user's client
// type (Japanese speakers buy in the Japanese store, as GemShopProxy.GetStoreMasters picks them).
// - /api/coin_deposits/create (body CoinDepositVO.CreateRequest; response CreateResponse): a new deposit
//   (its number is bridgeTransId), unless the pack would take the gems past wallet_max_gem
//   (User_ResourceOverflowError), it asks for a campaign bonus the user's running campaign does not give
//   any more (Play_ExpiredCampaignError), or, in the Japanese store, it takes the month's purchases past
//   purchase_age_limit_yen (DALTALOR_CESAAgeError): the server knows no birth month (nothing registers
//   one), so every buyer there counts as the youngest.
// - /api/coin_deposits/update (body UpdateRequest; response UpdateResponse): checks the receipt against the
//   deposit (Google Play's form: TransactionID, the purchase's productId, orderId and developerPayload =
//   the deposit number; else DALTALOR_InvalidReceipt), a receipt or deposit credited before is
//   DALTALOR_DuplicateReceipt; credits the pack's paid and free gems and coins (and the campaign's bonus
//   when the deposit was made with it) and gives the product and the wallet.
// - /api/coin_deposits/get_campaign_info (response GetCampaignInfoResponse) and /api/users/info's campaign:
//   the user's gem campaign (CampaignOf).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Game.Model;
using Game.VO;

namespace Server
{
	static class CoinDeposits
	{
		public static void Register(Router router)
		{
			router.Add("/api/coin_deposits/create", Access.User, Create);
			router.Add("/api/coin_deposits/update", Access.User, Update);
			router.Add("/api/coin_deposits/get_campaign_info", Access.User, CampaignInfo);
		}

		static int ClientType(UserRecord u)
		{
			return (int)(u.Language == 1 ? StoreMasterVO.ClientType.Japan : StoreMasterVO.ClientType.Overseas);
		}

		static StoreMasterVO.Data Store(Call call, string productId)
		{
			foreach (StoreMasterVO.Data m in call.State.Masters.Get<StoreMasterVO.Data>())
				if (m.product_id == productId && m.available != 0 && m.client_type == ClientType(call.User) && m.store_type.ToString() == call.DeviceType)
					return m;
			throw new ApiException(ErrorCode.Play_UnknownMasterError, 400, "no store " + productId);
		}

		static object Create(Call call)
		{
			ServerState s = call.State;
			UserRecord u = call.User;
			StoreMasterVO.Data store = Store(call, call.Str("product_id"));
			int campaign = call.Int("campaign_code", 0);
			CampaignStoreMasterVO.Data bonus = new CampaignStoreMasterVO.Data();
			if (campaign != 0)
			{
				CampaignVO.Data running = CampaignOf(s, u, call.Now);
				bonus = CampaignStores(s, u, campaign).FirstOrDefault(c => c.store_code == store.code);
				if (running.code != campaign || bonus.code == 0 || !running.campaign_stores.Any(c => c.code == bonus.code && c.expire_count > 0))
					throw new ApiException(ErrorCode.Play_ExpiredCampaignError);
			}
			if ((long)u.PaidGem + u.FreeGem + store.paid_gem + store.free_gem + bonus.free_gem > s.Rules.Int("wallet_max_gem", int.MaxValue))
				throw new ApiException(ErrorCode.User_ResourceOverflowError);
			if (store.client_type == (int)StoreMasterVO.ClientType.Japan && ChargedThisMonth(u, call.Now) + store.yen > s.Rules.Int("purchase_age_limit_yen", int.MaxValue))
				throw new ApiException(ErrorCode.DALTALOR_CESAAgeError);
			DepositRecord deposit = new DepositRecord { Id = u.Deposits.Count + 1, ProductId = store.product_id, Store = store.code, Campaign = campaign, Yen = store.yen, CreatedAt = call.Now };
			u.Deposits.Add(deposit);
			return new CoinDepositVO.CreateResponse { bridgeTransId = deposit.Id.ToString() };
		}

		/// <summary>Yen of the deposits credited in the server's month of now (UTC).</summary>
		static int ChargedThisMonth(UserRecord u, long now)
		{
			DateTime month = DateTimeOffset.FromUnixTimeSeconds(now).UtcDateTime;
			return u.Deposits.Where(d => d.CreditedAt != 0)
				.Where(d => { DateTime t = DateTimeOffset.FromUnixTimeSeconds(d.CreditedAt).UtcDateTime; return t.Year == month.Year && t.Month == month.Month; })
				.Sum(d => d.Yen);
		}

		static object Update(Call call)
		{
			ServerState s = call.State;
			UserRecord u = call.User;
			string productId = call.Str("product_id");
			int id = call.NeedInt("bridge_trans_id");
			DepositRecord deposit = u.Deposits.FirstOrDefault(d => d.Id == id && d.ProductId == productId);
			string transaction = ReceiptTransaction(call.Str("receipt", string.Empty), productId, id);
			if (deposit == null || transaction == null) throw new ApiException(ErrorCode.DALTALOR_InvalidReceipt);
			if (deposit.CreditedAt != 0 || s.Users.Values.Any(x => x.Deposits.Any(d => d.TransactionId == transaction)))
				throw new ApiException(ErrorCode.DALTALOR_DuplicateReceipt);
			StoreMasterVO.Data store = Store(call, productId);
			CampaignStoreMasterVO.Data bonus = deposit.Campaign == 0 ? new CampaignStoreMasterVO.Data()
				: CampaignStores(s, u, deposit.Campaign).FirstOrDefault(c => c.store_code == store.code);
			CoinDepositVO.Gems product = new CoinDepositVO.Gems { paid_gem = store.paid_gem, free_gem = store.free_gem + bonus.free_gem, coin = store.coin + bonus.coin };
			u.PaidGem += product.paid_gem;
			u.FreeGem += product.free_gem;
			u.Coin += product.coin;
			deposit.CreditedAt = call.Now;
			deposit.TransactionId = transaction;
			return new CoinDepositVO.UpdateResponse
			{
				bridge = string.Empty,
				product = product,
				user = new CoinDepositVO.Gems { paid_gem = u.PaidGem, free_gem = u.FreeGem, coin = u.Coin },
			};
		}

		/// <summary>The transaction of a Google Play receipt for this product and deposit, or null when it is not one.</summary>
		static string ReceiptTransaction(string receipt, string productId, int deposit)
		{
			try
			{
				using (JsonDocument outer = JsonDocument.Parse(receipt))
				using (JsonDocument payload = JsonDocument.Parse(outer.RootElement.GetProperty("Payload").GetString()))
				using (JsonDocument purchase = JsonDocument.Parse(payload.RootElement.GetProperty("json").GetString()))
				{
					string transaction = outer.RootElement.GetProperty("TransactionID").GetString();
					JsonElement p = purchase.RootElement;
					bool valid = outer.RootElement.GetProperty("Store").GetString() == "GooglePlay" && !string.IsNullOrEmpty(transaction)
						&& p.GetProperty("orderId").GetString() == transaction && p.GetProperty("productId").GetString() == productId
						&& p.GetProperty("developerPayload").GetString() == deposit.ToString();
					return valid ? transaction : null;
				}
			}
			catch (Exception e) when (e is JsonException || e is KeyNotFoundException || e is InvalidOperationException || e is ArgumentNullException)
			{
				return null;
			}
		}

		static object CampaignInfo(Call call)
		{
			return new CoinDepositVO.GetCampaignInfoResponse { campaign = CampaignOf(call.State, call.User, call.Now) };
		}

		static IEnumerable<CampaignStoreMasterVO.Data> CampaignStores(ServerState s, UserRecord u, int campaign)
		{
			return s.Masters.Get<CampaignStoreMasterVO.Data>().Where(c => c.campaign_code == campaign && c.client_type == ClientType(u));
		}

		/// <summary>
		/// The user's gem campaign (code 0: none): the first campaign master whose conditions the user meets
		/// (user rank from lower to below upper, login days, a shop's cleared level; 0 = any) starts when first met and
		/// runs expire_time seconds, once; each of its stores gives its bonus expire_count times.
		/// </summary>
		public static CampaignVO.Data CampaignOf(ServerState s, UserRecord u, long now)
		{
			foreach (CampaignMasterVO.Data m in s.Masters.Get<CampaignMasterVO.Data>().OrderBy(m => m.code))
			{
				long start;
				if (!u.CampaignStarts.TryGetValue(m.code, out start))
				{
					ShopRecord shop;
					bool meets = (m.lower_user_rank == 0 || u.Rank >= m.lower_user_rank) && (m.upper_user_rank == 0 || u.Rank < m.upper_user_rank)
						&& u.LoginDates.Count >= m.login_count
						&& (m.shop_code == 0 || (u.Shops.TryGetValue(m.shop_code, out shop) && shop.HighestCleared >= m.shop_level));
					if (!meets) continue;
					u.CampaignStarts[m.code] = start = now;
				}
				long left = start + m.expire_time - now;
				if (left <= 0) continue;
				return new CampaignVO.Data
				{
					code = m.code,
					expire = (int)left,
					campaign_stores = CampaignStores(s, u, m.code).Select(c => new CampaignStoreVO.Data
					{
						code = c.code,
						expire_count = Math.Max(0, c.expire_count - u.Deposits.Count(d => d.CreditedAt != 0 && d.Campaign == m.code && d.Store == c.store_code)),
					}).ToArray(),
				};
			}
			return new CampaignVO.Data { campaign_stores = new CampaignStoreVO.Data[0] };
		}
	}
}
