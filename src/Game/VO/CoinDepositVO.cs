/*
 * Groups plain request and response structs for the coin deposit flow, covering birth month,
 * transaction creation and update, campaign info and gem balances; none of them has any behavior.
 */
namespace Game.VO
{
	public class CoinDepositVO
	{
		public struct BirthYearMonthResponse
		{
			public string birth_year_month;
		}

		public struct CreateRequest
		{
			public string product_id;
			public int campaign_code;
			/// <summary>
			/// price is a decimal, which keeps currency amounts exact, and it is sent together with
			/// price_locale.
			/// </summary>
			public decimal price;
			public string price_locale;
		}

		public struct CreateResponse
		{
			public string bridgeTransId;
		}

		public struct Gems
		{
			public int paid_gem;	// 課金宝石
			public int free_gem;	// 無料宝石
			public int coin;		// コイン
		}

		public struct GetBridgeUserResponse
		{
			public string birth_year_month;		// 生年月
			public int charge_money_this_month;	// 今月課金済みの金額
		}

		public struct GetCampaignInfoResponse
		{
			public CampaignVO.Data campaign;	// キャンペーンVO
		}

		public struct UpdateRequest
		{
			public string product_id;
			public int bridge_trans_id;
			public string receipt;
		}

		public struct UpdateResponse
		{
			public string bridge;
			public Gems product;
			public Gems user;
		}
	}
}
