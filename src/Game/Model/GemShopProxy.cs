using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using Core;
using Game.VO;

namespace Game.Model
{
	/// <summary>
	/// All purchasing of the gem shop. The products are the store masters of this platform and the
	/// user's region, with the prices the store lists; the running campaign adds its bonuses to them.
	/// A purchase first creates a coin deposit on the server (which may refuse it: gem limit, expired
	/// offer, age limit), then pays at the store, then updates the deposit with the store's receipt,
	/// and the server credits the gems. A paid purchase stays pending at the store until the server
	/// has taken its receipt, so one that was interrupted is credited by the next StartPurchase.
	/// </summary>
	public class GemShopProxy : BaseProxy, IStoreListener
	{
		/// <summary>
		/// The birth year and month before any is registered.
		/// </summary>
		public static readonly int s_initialBirthYear = 0;
		public static readonly int s_initialBirthMonth = 0;

		private const string API_COIN_DEPOSIT_CREATE = "/api/coin_deposits/create";
		private const string API_COIN_DEPOSIT_UPDATE = "/api/coin_deposits/update";
		private const string API_GET_CAMPAIGN_INFO = "/api/coin_deposits/get_campaign_info";

		/// <summary>
		/// The deposit made for a product until its purchase is credited; kept in the prefs, so a
		/// purchase interrupted by a restart is still credited to its own deposit.
		/// </summary>
		private const string BRIDGE_TRANS_ID_KEY = "GemShopProxy.BridgeTransId.";

		/// <summary>
		/// Seconds the store may take to answer a purchase before the shop stops waiting for it.
		/// </summary>
		private const float PURCHASE_TIME_OUT = 180f;

		public enum InitializationError
		{
			NetworkNotReachable,
			ProductsUpdated,
			PurchasingUnavailable,
			NoProductsAvailable,
			AppNotKnown,
			Unknown,
		}

		public enum PurchaseError
		{
			NotInitialized,
			NetworkNotReachable,
			CoinDepositCreateResourceOverflow,
			CoinDepositCreateOfferExpired,
			CoinDepositCreateAgeLimitOver,
			CoinDepositCreateError,
			CoinDepositUpdateRetry,
			CoinDepositUpdateError,
			CoinDepositAlreadyUpdated,
			TimeOut,
			PurchasingUnavailable,
			ExistingPurchasePending,
			ProductUnavailable,
			SignatureInvalid,
			UserCancelled,
			PaymentDeclined,
			Unknown,
		}

		public enum RegisterError
		{
			NetworkNotReachable,
		}

		public enum BridgeUserError
		{
			NetworkNotReachable,
		}

		public delegate void CallbackOnInitialized();
		public delegate void CallbackOnInitializeFailed(InitializationError initializationError);
		public delegate void CallbackOnPurchased(int productPaidGem, int productFreeGem, int productCoin, int paidGem, int freeGem, int coin);
		public delegate void CallbackOnPurchaseFailed(PurchaseError purchaseError, string coinDepositUpdateErrorCrode, string productId);

		/// <summary>
		/// The purchase the player started and the store has not yet answered.
		/// </summary>
		private class Purchase
		{
			public ProductVO product;
			public bool campaign;
		}

		private static GemShopProxy s_instance;

		private IStoreController m_controller;
		private bool m_initializing;
		private List<string> m_productIds = new List<string>();
		private List<ProductVO> m_products = new List<ProductVO>();
		private CampaignVO m_campaign = new CampaignVO(new CampaignVO.Data());
		private Purchase m_purchase;
		/// <summary>
		/// Transactions whose deposit update is on its way to the server.
		/// </summary>
		private HashSet<string> m_updating = new HashSet<string>();

		private CallbackOnInitialized m_onInitialized;
		private CallbackOnInitializeFailed m_onInitializeFailed;
		private CallbackOnPurchased m_onPurchased;
		private CallbackOnPurchaseFailed m_onPurchaseFailed;

		public static GemShopProxy getInstance
		{
			get
			{
				if (s_instance == null)
				{
					s_instance = new GemShopProxy();
				}
				return s_instance;
			}
		}

		/// <summary>
		/// Called by the title each time it opens: the store is set up again at the next
		/// StartPurchase, from the masters and the user as they are then.
		/// </summary>
		public void Init()
		{
			m_controller = null;
			m_initializing = false;
			m_productIds.Clear();
			m_products.Clear();
			m_purchase = null;
			m_updating.Clear();
		}

		public void SetInitializeDelegates(CallbackOnInitialized onInitialized, CallbackOnInitializeFailed onInitializeFailed, CallbackOnPurchased onPurchased, CallbackOnPurchaseFailed onPurchaseFailed)
		{
			m_onInitialized = onInitialized;
			m_onInitializeFailed = onInitializeFailed;
			SetPurchaseDelegates(onPurchased, onPurchaseFailed);
		}

		public void SetPurchaseDelegates(CallbackOnPurchased onPurchased, CallbackOnPurchaseFailed onPurchaseFailed)
		{
			m_onPurchased = onPurchased;
			m_onPurchaseFailed = onPurchaseFailed;
		}

		/// <summary>
		/// Sets up the store when it is not yet, then reports through the delegates: a purchase
		/// still pending at the store is credited and reported as a purchase; with none, the shop
		/// is ready (onInitialized). recover is true when called to credit pending purchases only.
		/// </summary>
		public void StartPurchase(bool recover)
		{
			if (!UnityUtils.IsOnline())
			{
				InitializeFailed(InitializationError.NetworkNotReachable);
				return;
			}
			if (m_controller == null)
			{
				if (!m_initializing)
				{
					InitializeStore();
				}
				return;
			}
			// The masters changed under a store set up from the old ones.
			List<string> ids = new List<string>();
			foreach (StoreMasterVO master in GetStoreMasters())
			{
				ids.Add(master.GetProductId());
			}
			if (string.Join(",", ids) != string.Join(",", m_productIds))
			{
				InitializeFailed(InitializationError.ProductsUpdated);
				return;
			}
			UpdateProductsCampaign();
			List<Product> pending = GetPendingProducts();
			if (pending.Count == 0)
			{
				Initialized();
				return;
			}
			foreach (Product product in pending)
			{
				UpdateCoinDeposit(product);
			}
		}

		public List<ProductVO> GetProducts()
		{
			return m_products;
		}

		public CampaignVO GetCampaign()
		{
			return m_campaign;
		}

		/// <summary>
		/// The running campaign's master; a blank one (no title) when it has none.
		/// </summary>
		public CampaignMasterVO GetCampaignMaster()
		{
			CampaignMasterVO master = m_campaign.GetCampaignMaster();
			return master ?? new CampaignMasterVO();
		}

		/// <summary>
		/// Takes the campaign the server sent (code 0: none), with its masters and its per-product
		/// bonuses. The same CampaignVO is kept, so holders of it see the new one.
		/// </summary>
		public void SetCampain(CampaignVO.Data data)
		{
			MasterProxy masterProxy = GetMasterProxy();
			m_campaign.Update(data);
			m_campaign.SetCampaignMaster(masterProxy.GetCampaignMaster(data.code));
			List<CampaignStoreVO> campaignStores = new List<CampaignStoreVO>();
			if (data.campaign_stores != null)
			{
				foreach (CampaignStoreVO.Data storeData in data.campaign_stores)
				{
					CampaignStoreVO campaignStore = new CampaignStoreVO(storeData);
					campaignStore.SetCampaignStoreMaster(masterProxy.GetCampaignStoreMaster(storeData.code));
					campaignStores.Add(campaignStore);
				}
			}
			m_campaign.SetCampaignStores(campaignStores);
			UpdateProductsCampaign();
		}

		public void RequestCampaignInfo(Callback success, Callback error)
		{
			Load(API_GET_CAMPAIGN_INFO,
				(bytes) => {
					CoinDepositVO.GetCampaignInfoResponse response = ParseVO<CoinDepositVO.GetCampaignInfoResponse>(bytes);
					SetCampain(response.campaign);
					SafePerform(success);
				},
				(www) => {
					SafePerform(error);
				});
		}

		/// <summary>
		/// Buys the product at index in GetProducts. campaign is true when the shop showed it with
		/// the campaign's bonus.
		/// </summary>
		public void BuyProduct(int index, bool campaign)
		{
			if (m_controller == null)
			{
				PurchaseFailed(PurchaseError.NotInitialized, string.Empty, string.Empty);
				return;
			}
			if (index < 0 || index >= m_products.Count)
			{
				PurchaseFailed(PurchaseError.ProductUnavailable, string.Empty, string.Empty);
				return;
			}
			ProductVO product = m_products[index];
			string productId = product.GetProductId();
			Product storeProduct = m_controller.products.WithID(productId);
			if (storeProduct == null || !storeProduct.availableToPurchase)
			{
				PurchaseFailed(PurchaseError.ProductUnavailable, string.Empty, productId);
				return;
			}
			if (m_purchase != null || storeProduct.hasReceipt)
			{
				PurchaseFailed(PurchaseError.ExistingPurchasePending, string.Empty, productId);
				return;
			}
			if (!UnityUtils.IsOnline())
			{
				PurchaseFailed(PurchaseError.NetworkNotReachable, string.Empty, productId);
				return;
			}

			Purchase purchase = new Purchase { product = product, campaign = campaign && product.isCampaign() && m_campaign.IsCampaign() };
			m_purchase = purchase;
			CoinDepositVO.CreateRequest request = new CoinDepositVO.CreateRequest
			{
				product_id = productId,
				campaign_code = purchase.campaign ? m_campaign.GetCode() : 0,
				price = storeProduct.metadata.localizedPrice,
				price_locale = storeProduct.metadata.isoCurrencyCode,
			};
			Load(API_COIN_DEPOSIT_CREATE, request,
				(bytes) => {
					CoinDepositVO.CreateResponse response = ParseVO<CoinDepositVO.CreateResponse>(bytes);
					if (m_purchase != purchase)
					{
						return;
					}
					PlayerPrefs.SetString(BRIDGE_TRANS_ID_KEY + productId, response.bridgeTransId);
					m_controller.InitiatePurchase(storeProduct, response.bridgeTransId);
					StartCoroutine(WatchPurchase(purchase));
				},
				(www) => {
					if (m_purchase != purchase)
					{
						return;
					}
					m_purchase = null;
					if (www == null)
					{
						PurchaseFailed(PurchaseError.NetworkNotReachable, string.Empty, productId);
						return;
					}
					ErrorCode errorCode = ApiLoader.GetErrorCode(www);
					switch (errorCode)
					{
					case ErrorCode.User_ResourceOverflowError:
						PurchaseFailed(PurchaseError.CoinDepositCreateResourceOverflow, string.Empty, productId);
						break;
					case ErrorCode.Play_ExpiredCampaignError:
						PurchaseFailed(PurchaseError.CoinDepositCreateOfferExpired, string.Empty, productId);
						break;
					case ErrorCode.DALTALOR_CESAAgeError:
						PurchaseFailed(PurchaseError.CoinDepositCreateAgeLimitOver, string.Empty, productId);
						break;
					default:
						PurchaseFailed(PurchaseError.CoinDepositCreateError, ((int)errorCode).ToString(), productId);
						break;
					}
				});
		}

		#region IStoreListener

		public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
		{
			m_initializing = false;
			m_controller = controller;
			List<ProductVO> products = new List<ProductVO>();
			foreach (ProductVO product in m_products)
			{
				Product storeProduct = controller.products.WithID(product.GetProductId());
				if (storeProduct == null || !storeProduct.availableToPurchase)
				{
					continue;
				}
				product.SetLocalizedPrice(storeProduct.metadata.localizedPrice);
				product.SetLocalizedPriceString(storeProduct.metadata.localizedPriceString);
				product.SetIsoCurrencyCode(storeProduct.metadata.isoCurrencyCode);
				products.Add(product);
			}
			m_products = products;
			if (m_products.Count == 0)
			{
				m_controller = null;
				InitializeFailed(InitializationError.NoProductsAvailable);
				return;
			}
			UpdateProductsCampaign();
			// The store hands each pending purchase to ProcessPurchase next; the shop is reported
			// ready only when there is none.
			if (GetPendingProducts().Count == 0)
			{
				Initialized();
			}
		}

		public void OnInitializeFailed(InitializationFailureReason error)
		{
			m_initializing = false;
			m_controller = null;
			switch (error)
			{
			case InitializationFailureReason.PurchasingUnavailable:
				InitializeFailed(InitializationError.PurchasingUnavailable);
				break;
			case InitializationFailureReason.NoProductsAvailable:
				InitializeFailed(InitializationError.NoProductsAvailable);
				break;
			case InitializationFailureReason.AppNotKnown:
				InitializeFailed(InitializationError.AppNotKnown);
				break;
			default:
				InitializeFailed(InitializationError.Unknown);
				break;
			}
		}

		/// <summary>
		/// The store was paid. The purchase stays pending at the store until the server has taken
		/// its receipt.
		/// </summary>
		public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
		{
			UpdateCoinDeposit(e.purchasedProduct);
			return PurchaseProcessingResult.Pending;
		}

		public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
		{
			string productId = product != null ? product.definition.id : string.Empty;
			if (m_purchase != null && m_purchase.product.GetProductId() == productId)
			{
				m_purchase = null;
			}
			// The deposit made for a purchase that was not paid is not kept; one still pending at
			// the store keeps its deposit.
			if (product != null && !product.hasReceipt)
			{
				PlayerPrefs.SetString(BRIDGE_TRANS_ID_KEY + productId, string.Empty);
			}
			PurchaseError purchaseError;
			switch (reason)
			{
			case PurchaseFailureReason.PurchasingUnavailable: purchaseError = PurchaseError.PurchasingUnavailable; break;
			case PurchaseFailureReason.ExistingPurchasePending: purchaseError = PurchaseError.ExistingPurchasePending; break;
			case PurchaseFailureReason.ProductUnavailable: purchaseError = PurchaseError.ProductUnavailable; break;
			case PurchaseFailureReason.SignatureInvalid: purchaseError = PurchaseError.SignatureInvalid; break;
			case PurchaseFailureReason.UserCancelled: purchaseError = PurchaseError.UserCancelled; break;
			case PurchaseFailureReason.PaymentDeclined: purchaseError = PurchaseError.PaymentDeclined; break;
			default: purchaseError = PurchaseError.Unknown; break;
			}
			PurchaseFailed(purchaseError, string.Empty, productId);
		}

		#endregion

		private void InitializeStore()
		{
			m_productIds.Clear();
			m_products.Clear();
			foreach (StoreMasterVO master in GetStoreMasters())
			{
				m_productIds.Add(master.GetProductId());
				m_products.Add(new ProductVO(master));
			}
			if (m_productIds.Count == 0)
			{
				InitializeFailed(InitializationError.NoProductsAvailable);
				return;
			}
			ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
			foreach (string id in m_productIds)
			{
				builder.AddProduct(id, ProductType.Consumable);
			}
			m_initializing = true;
			UnityPurchasing.Initialize(this, builder);
		}

		/// <summary>
		/// The available store masters of this platform's store and the user's region (Japanese
		/// speakers buy in the Japanese store), in code order.
		/// </summary>
		private List<StoreMasterVO> GetStoreMasters()
		{
			StoreMasterVO.StoreType storeType = (Application.platform == RuntimePlatform.Android) ? StoreMasterVO.StoreType.Android : StoreMasterVO.StoreType.iOS;
			UserVO user = GetUserProxy().GetUser();
			StoreMasterVO.ClientType clientType = (user != null && user.IsJapanese()) ? StoreMasterVO.ClientType.Japan : StoreMasterVO.ClientType.Overseas;
			List<StoreMasterVO> masters = GetMasterProxy().GetStoreMasters() ?? new List<StoreMasterVO>();
			List<StoreMasterVO> result = masters.FindAll(m => m.IsAvailable() && m.GetStoreType() == storeType && m.GetClientType() == clientType);
			result.Sort((a, b) => a.GetCode().CompareTo(b.GetCode()));
			return result;
		}

		/// <summary>
		/// Gives each product its bonus of the running campaign, or none when no campaign runs.
		/// </summary>
		private void UpdateProductsCampaign()
		{
			bool running = m_campaign.IsCampaign();
			foreach (ProductVO product in m_products)
			{
				product.SetCampainStore(running ? m_campaign.GetCampaignStore(product.GetCode()) : null);
			}
		}

		private List<Product> GetPendingProducts()
		{
			List<Product> pending = new List<Product>();
			if (m_controller != null)
			{
				foreach (Product product in m_controller.products.all)
				{
					if (product.hasReceipt)
					{
						pending.Add(product);
					}
				}
			}
			return pending;
		}

		/// <summary>
		/// Hands a paid purchase's receipt to the server, which credits it. A purchase paid without
		/// a deposit of its own (made elsewhere) gets one first.
		/// </summary>
		private void UpdateCoinDeposit(Product product)
		{
			if (product == null || !product.hasReceipt || m_updating.Contains(product.transactionID))
			{
				return;
			}
			string productId = product.definition.id;
			string bridgeTransId = PlayerPrefs.GetString(BRIDGE_TRANS_ID_KEY + productId, string.Empty);
			int bridgeTransIdValue;
			if (!int.TryParse(bridgeTransId, out bridgeTransIdValue))
			{
				CoinDepositVO.CreateRequest createRequest = new CoinDepositVO.CreateRequest
				{
					product_id = productId,
					campaign_code = 0,
					price = product.metadata.localizedPrice,
					price_locale = product.metadata.isoCurrencyCode,
				};
				m_updating.Add(product.transactionID);
				Load(API_COIN_DEPOSIT_CREATE, createRequest,
					(bytes) => {
						m_updating.Remove(product.transactionID);
						CoinDepositVO.CreateResponse response = ParseVO<CoinDepositVO.CreateResponse>(bytes);
						int created;
						if (!int.TryParse(response.bridgeTransId, out created))
						{
							FinishPurchase(productId);
							PurchaseFailed(PurchaseError.CoinDepositUpdateError, string.Empty, productId);
							return;
						}
						PlayerPrefs.SetString(BRIDGE_TRANS_ID_KEY + productId, response.bridgeTransId);
						UpdateCoinDeposit(product);
					},
					(www) => {
						m_updating.Remove(product.transactionID);
						FinishPurchase(productId);
						ErrorCode errorCode = (www == null) ? ErrorCode.Unknown : ApiLoader.GetErrorCode(www);
						PurchaseFailed(www == null ? PurchaseError.CoinDepositUpdateRetry : PurchaseError.CoinDepositUpdateError, www == null ? string.Empty : ((int)errorCode).ToString(), productId);
					});
				return;
			}

			string transactionId = product.transactionID;
			CoinDepositVO.UpdateRequest request = new CoinDepositVO.UpdateRequest
			{
				product_id = productId,
				bridge_trans_id = bridgeTransIdValue,
				receipt = product.receipt,
			};
			m_updating.Add(transactionId);
			Load(API_COIN_DEPOSIT_UPDATE, request,
				(bytes) => {
					m_updating.Remove(transactionId);
					CoinDepositVO.UpdateResponse response = ParseVO<CoinDepositVO.UpdateResponse>(bytes);
					bool campaign = FinishPurchase(productId);
					AdProxy.TrackEventPurchase((double)product.metadata.localizedPrice, product.metadata.isoCurrencyCode, product.receipt);
					ConfirmPurchase(product);
					if (campaign)
					{
						ProductVO productVO = m_products.Find(p => p.GetProductId() == productId);
						if (productVO != null)
						{
							productVO.AddExpireCount(-1);
						}
					}
					Purchased(response.product.paid_gem, response.product.free_gem, response.product.coin, response.user.paid_gem, response.user.free_gem, response.user.coin);
				},
				(www) => {
					m_updating.Remove(transactionId);
					FinishPurchase(productId);
					// Unanswered: the purchase stays pending and is credited at a later start.
					if (www == null)
					{
						PurchaseFailed(PurchaseError.CoinDepositUpdateRetry, string.Empty, productId);
						return;
					}
					ErrorCode errorCode = ApiLoader.GetErrorCode(www);
					switch (errorCode)
					{
					case ErrorCode.DALTALOR_DuplicateReceipt:
						// Credited before: the store may forget it.
						ConfirmPurchase(product);
						PurchaseFailed(PurchaseError.CoinDepositAlreadyUpdated, string.Empty, productId);
						break;
					case ErrorCode.DALTALOR_TimeoutError:
					case ErrorCode.DALTALOR_MaintenanceError:
						PurchaseFailed(PurchaseError.CoinDepositUpdateRetry, string.Empty, productId);
						break;
					default:
						// Refused: kept pending, so the player is told again, with the product id
						// for the support, until the server takes it.
						PurchaseFailed(PurchaseError.CoinDepositUpdateError, ((int)errorCode).ToString(), productId);
						break;
					}
				});
		}

		/// <summary>
		/// Ends the player's purchase of productId, if it is the one waiting; returns whether it was
		/// bought with the campaign's bonus.
		/// </summary>
		private bool FinishPurchase(string productId)
		{
			if (m_purchase == null || m_purchase.product.GetProductId() != productId)
			{
				return false;
			}
			bool campaign = m_purchase.campaign;
			m_purchase = null;
			return campaign;
		}

		private void ConfirmPurchase(Product product)
		{
			PlayerPrefs.SetString(BRIDGE_TRANS_ID_KEY + product.definition.id, string.Empty);
			if (m_controller != null)
			{
				m_controller.ConfirmPendingPurchase(product);
			}
		}

		/// <summary>
		/// Stops waiting for a store that does not answer; a late payment is still credited.
		/// </summary>
		private IEnumerator WatchPurchase(Purchase purchase)
		{
			yield return new WaitForSecondsRealtime(PURCHASE_TIME_OUT);
			if (m_purchase == purchase && !m_updating.Contains(GetTransactionId(purchase)))
			{
				m_purchase = null;
				PurchaseFailed(PurchaseError.TimeOut, string.Empty, purchase.product.GetProductId());
			}
		}

		private string GetTransactionId(Purchase purchase)
		{
			Product product = m_controller != null ? m_controller.products.WithID(purchase.product.GetProductId()) : null;
			return product != null && product.transactionID != null ? product.transactionID : string.Empty;
		}

		private void Initialized()
		{
			if (m_onInitialized != null)
			{
				m_onInitialized();
			}
		}

		private void InitializeFailed(InitializationError error)
		{
			if (m_onInitializeFailed != null)
			{
				m_onInitializeFailed(error);
			}
		}

		private void Purchased(int productPaidGem, int productFreeGem, int productCoin, int paidGem, int freeGem, int coin)
		{
			if (m_onPurchased != null)
			{
				m_onPurchased(productPaidGem, productFreeGem, productCoin, paidGem, freeGem, coin);
			}
		}

		private void PurchaseFailed(PurchaseError error, string errorCode, string productId)
		{
			if (m_onPurchaseFailed != null)
			{
				m_onPurchaseFailed(error, errorCode, productId);
			}
		}
	}
}
