// Stand-in for the app store's in-app billing, in the shape of Unity's IAP plug-in
// (UnityEngine.Purchasing) through which a Unity game reaches Google Play billing.
// The store lists every product whose id it is given, as available, priced from StoreStandIn.Prices
// (0 where no price is set) in StoreStandIn.Currency, and answers Initialize at the next frame.
// A purchase answers unpaid (OnPurchaseFailed with PaymentDeclined) unless a test's own code sets
// StoreStandIn.PayForTestsOnly: nothing in the game or the Player sets it. A paid purchase gets a
// receipt and stays pending at the store until the game confirms it (ProcessPurchase answering
// Complete, or ConfirmPendingPurchase); a purchase still pending is handed to ProcessPurchase again
// after the next Initialize, as the store does after a restart. Pending purchases last for this process.
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace UnityEngine.Purchasing
{
	public enum ProductType
	{
		Consumable,
		NonConsumable,
		Subscription,
	}

	public enum InitializationFailureReason
	{
		PurchasingUnavailable,
		NoProductsAvailable,
		AppNotKnown,
	}

	public enum PurchaseFailureReason
	{
		PurchasingUnavailable,
		ExistingPurchasePending,
		ProductUnavailable,
		SignatureInvalid,
		UserCancelled,
		PaymentDeclined,
		DuplicateTransaction,
		Unknown,
	}

	public enum PurchaseProcessingResult
	{
		Complete,
		Pending,
	}

	public class ProductDefinition
	{
		public string id { get; private set; }
		public ProductType type { get; private set; }

		public ProductDefinition(string id, ProductType type)
		{
			this.id = id;
			this.type = type;
		}
	}

	public class ProductMetadata
	{
		public decimal localizedPrice { get; internal set; }
		public string localizedPriceString { get; internal set; }
		public string isoCurrencyCode { get; internal set; }
	}

	public class Product
	{
		public ProductDefinition definition { get; internal set; }
		public ProductMetadata metadata { get; internal set; }
		public bool availableToPurchase { get; internal set; }
		public string receipt { get; internal set; }
		public string transactionID { get; internal set; }
		public bool hasReceipt { get { return !string.IsNullOrEmpty(receipt); } }
	}

	public class ProductCollection
	{
		private readonly List<Product> m_products;

		internal ProductCollection(List<Product> products)
		{
			m_products = products;
		}

		public Product[] all { get { return m_products.ToArray(); } }

		public Product WithID(string id)
		{
			return m_products.Find(p => p.definition.id == id);
		}
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; private set; }

		internal PurchaseEventArgs(Product product)
		{
			purchasedProduct = product;
		}
	}

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product, string payload);
		void ConfirmPendingPurchase(Product product);
	}

	public interface IExtensionProvider
	{
	}

	public interface IPurchasingModule
	{
	}

	public class StandardPurchasingModule : IPurchasingModule
	{
		private static readonly StandardPurchasingModule s_instance = new StandardPurchasingModule();

		public static StandardPurchasingModule Instance()
		{
			return s_instance;
		}
	}

	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> m_products = new List<ProductDefinition>();

		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
		{
			return new ConfigurationBuilder();
		}

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			m_products.Add(new ProductDefinition(id, type));
			return this;
		}
	}

	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			List<ProductDefinition> definitions = new List<ProductDefinition>(builder.m_products);
			Engine.Post(() => StoreStandIn.Initialize(listener, definitions));
		}
	}

	/// <summary>The store's own side: its settings, and the purchases it holds until they are confirmed.</summary>
	public static class StoreStandIn
	{
		/// <summary>Set only by a test's own code: a purchase is then paid. Otherwise every purchase answers unpaid.</summary>
		public static bool PayForTestsOnly;
		/// <summary>False stands for a device whose purchases are switched off.</summary>
		public static bool Available = true;
		/// <summary>The prices the store lists, by product id.</summary>
		public static readonly Dictionary<string, decimal> Prices = new Dictionary<string, decimal>();
		public static string Currency = "JPY";

		/// <summary>Paid and not yet confirmed: product id -> (transaction id, receipt).</summary>
		private static readonly Dictionary<string, KeyValuePair<string, string>> s_pending = new Dictionary<string, KeyValuePair<string, string>>();
		private static int s_orderNumber;

		/// <summary>The ids of the products paid for and not yet confirmed by the game.</summary>
		public static string[] PendingProductIds()
		{
			lock (s_pending)
			{
				return new List<string>(s_pending.Keys).ToArray();
			}
		}

		internal static void Initialize(IStoreListener listener, List<ProductDefinition> definitions)
		{
			if (!Available)
			{
				listener.OnInitializeFailed(InitializationFailureReason.PurchasingUnavailable);
				return;
			}
			if (definitions.Count == 0)
			{
				listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
				return;
			}
			List<Product> products = new List<Product>();
			foreach (ProductDefinition definition in definitions)
			{
				decimal price;
				Prices.TryGetValue(definition.id, out price);
				Product product = new Product
				{
					definition = definition,
					metadata = new ProductMetadata { localizedPrice = price, isoCurrencyCode = Currency, localizedPriceString = FormatPrice(price) },
					availableToPurchase = true,
				};
				lock (s_pending)
				{
					KeyValuePair<string, string> pending;
					if (s_pending.TryGetValue(definition.id, out pending))
					{
						product.transactionID = pending.Key;
						product.receipt = pending.Value;
					}
				}
				products.Add(product);
			}
			Controller controller = new Controller(listener, new ProductCollection(products));
			listener.OnInitialized(controller, controller);
			foreach (Product product in products)
			{
				if (product.hasReceipt)
				{
					controller.Process(product);
				}
			}
		}

		private static string FormatPrice(decimal price)
		{
			return Currency == "JPY" ? "¥" + price.ToString("#,0") : price.ToString("#,0.00") + " " + Currency;
		}

		private static string CreateReceipt(Product product, string transactionId, string payload)
		{
			string purchase = JsonSerializer.Serialize(new Dictionary<string, object>
			{
				{ "orderId", transactionId },
				{ "productId", product.definition.id },
				{ "purchaseTime", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() },
				{ "purchaseState", 0 },
				{ "developerPayload", payload ?? string.Empty },
				{ "purchaseToken", Guid.NewGuid().ToString("N") },
			});
			string googlePayload = JsonSerializer.Serialize(new Dictionary<string, object> { { "json", purchase }, { "signature", string.Empty } });
			return JsonSerializer.Serialize(new Dictionary<string, object>
			{
				{ "Store", "GooglePlay" },
				{ "TransactionID", transactionId },
				{ "Payload", googlePayload },
			});
		}

		private class Controller : IStoreController, IExtensionProvider
		{
			private readonly IStoreListener m_listener;

			public ProductCollection products { get; private set; }

			public Controller(IStoreListener listener, ProductCollection products)
			{
				m_listener = listener;
				this.products = products;
			}

			public void InitiatePurchase(Product product, string payload)
			{
				Engine.Post(() => Purchase(product, payload));
			}

			private void Purchase(Product product, string payload)
			{
				if (product == null || products.WithID(product.definition.id) != product || !product.availableToPurchase)
				{
					m_listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
					return;
				}
				if (!Available)
				{
					m_listener.OnPurchaseFailed(product, PurchaseFailureReason.PurchasingUnavailable);
					return;
				}
				if (product.hasReceipt)
				{
					m_listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending);
					return;
				}
				if (!PayForTestsOnly)
				{
					m_listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
					return;
				}
				string transactionId = string.Format("GPA.0000-0000-0000-{0:D5}", ++s_orderNumber);
				product.transactionID = transactionId;
				product.receipt = CreateReceipt(product, transactionId, payload);
				lock (s_pending)
				{
					s_pending[product.definition.id] = new KeyValuePair<string, string>(transactionId, product.receipt);
				}
				Process(product);
			}

			internal void Process(Product product)
			{
				if (m_listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Complete)
				{
					ConfirmPendingPurchase(product);
				}
			}

			public void ConfirmPendingPurchase(Product product)
			{
				if (product == null)
				{
					return;
				}
				lock (s_pending)
				{
					s_pending.Remove(product.definition.id);
				}
				product.receipt = null;
				product.transactionID = null;
			}
		}
	}
}
