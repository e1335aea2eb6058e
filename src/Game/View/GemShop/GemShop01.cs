/*
 * Shows the gem shop: one GemPanel per product from GemShopProxy, placed under the scroll rect,
 * with campaign bonuses and a countdown while the campaign expire value is positive. Initialize
 * reads the campaign and product list, routes the proxy's purchase results to this popup and
 * builds the panels; Update then polls the proxy's expire value. A purchase runs from a panel to
 * OnBuyProduct, which opens NowLoading and asks the proxy to buy; the proxy answers through
 * OnPurchaseSucceeded or OnPurchaseFailed, which close NowLoading, refresh the bought panel and
 * pass the result to the caller's callbacks. m_products and m_gemPanels share indices: panel i
 * shows product i.
 */
using Core;
using Game.Common;
using Game.Model;
using Game.View.Common;
using Game.VO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Game.View.GemShop
{
	public class GemShop01 : BasePopup
	{
		private MyMonoBehaviour.Callback m_onCampaignFinished;

		private MyMonoBehaviour.Callback m_onGemShop02;

		private MyMonoBehaviour.Callback m_onGemShop03;

		private GemShop01.CallbackOnPurchased m_onPurchased;

		private GemShop01.CallbackOnPurchaseFailed m_onPurchaseFailed;

		private MyMonoBehaviour.Callback m_onClose;

		/// <summary>
		/// Remaining campaign time in seconds, as SetExpire formats it; zero means no campaign is
		/// shown and Update stops polling.
		/// </summary>
		private int m_expire;

		/// <summary>
		/// Whether the panel chosen for the current purchase had already lost its campaign display;
		/// BuyProduct passes the inverse to the proxy.
		/// </summary>
		private bool m_expired;

		private List<ProductVO> m_products;

		private CampaignMasterVO m_campaignMaster;

		[SerializeField]
		private GameObject m_campaignGO;

		[SerializeField]
		private GameObject m_saleGO;

		[SerializeField]
		private Text m_offerTime;

		[SerializeField]
		private ScrollRect m_scrollRect;

		[SerializeField]
		private Button m_button_01;

		[SerializeField]
		private Button m_button_02;

		[SerializeField]
		private Sprite m_gemIcon;

		[SerializeField]
		private Sprite m_coinIcon;

		/// <summary>
		/// Filled in the same order as m_products, so one index addresses both lists.
		/// </summary>
		private List<GameObject> m_gemPanels = new List<GameObject>();

		/// <summary>
		/// Index of the last product bought; -1 until the first purchase, and OnPurchaseSucceeded
		/// skips the panel refresh while it is negative.
		/// </summary>
		private int m_index = -1;

		public static GameObject Build()
		{
			return BasePopup.Build("Prefab/GemShop/GemShop01", new BasePopup.Param(true, false, false));
		}

		public void SetOnClearCampaign(MyMonoBehaviour.Callback onCampaignFinished)
		{
			this.m_onCampaignFinished = onCampaignFinished;
		}

		public void SetOnGemShop02(MyMonoBehaviour.Callback onGemShop02)
		{
			this.m_onGemShop02 = onGemShop02;
		}

		public void SetOnGemShop03(MyMonoBehaviour.Callback onGemShop03)
		{
			this.m_onGemShop03 = onGemShop03;
		}

		public void SetOnPurchased(GemShop01.CallbackOnPurchased onPurchased)
		{
			this.m_onPurchased = onPurchased;
		}

		public void SetOnPurchaseFailed(GemShop01.CallbackOnPurchaseFailed onPurchaseFailed)
		{
			this.m_onPurchaseFailed = onPurchaseFailed;
		}

		public void SetOnClose(MyMonoBehaviour.Callback onClose)
		{
			this.m_onClose = onClose;
		}

		public void RemoveButtons()
		{
			base.SetActive(this.m_button_01, false);
			base.SetActive(this.m_button_02, false);
		}

		protected override void Initialize()
		{
			// Reset to zero so that the popup shows no campaign unless the proxy reports an active
			// one.
			this.m_expire = 0;
			CampaignVO campaign = GemShopProxy.getInstance.GetCampaign();
			if (campaign.IsCampaign())
			{
				this.m_expire = campaign.GetCampaignExpire();
			}
			// Registered before any panel exists, so every purchase started from this popup
			// reports back here.
			GemShopProxy.getInstance.SetPurchaseDelegates(new GemShopProxy.CallbackOnPurchased(this.OnPurchaseSucceeded), new GemShopProxy.CallbackOnPurchaseFailed(this.OnPurchaseFailed));
			this.m_products = GemShopProxy.getInstance.GetProducts();
			this.m_campaignMaster = GemShopProxy.getInstance.GetCampaignMaster();
			base.SetBackButton(new MyMonoBehaviour.Callback(this.OnClose));
			if (this.m_expire > 0)
			{
				this.SetActiveExpire(true);
				this.SetExpire();
			}
			else
			{
				this.SetActiveExpire(false);
			}
			// Must come after m_expire is set, because each panel reads it to decide whether to
			// show campaign bonuses.
			this.CreateGemPanels();
		}

		private void Update()
		{
			// Once m_expire has reached zero, polling stops and the popup stays in its
			// non-campaign state until it is rebuilt.
			if (this.m_expire > 0)
			{
				int campaignExpire = GemShopProxy.getInstance.GetCampaign().GetCampaignExpire();
				// The text is rewritten only when the proxy's value changes, not on every frame; a
				// change to zero hides the campaign and strips the bonuses from every panel.
				if (this.m_expire != campaignExpire)
				{
					this.m_expire = campaignExpire;
					if (this.m_expire == 0)
					{
						this.SetActiveExpire(false);
						this.ClearGemPanelsCampaign();
						if (this.m_onCampaignFinished != null)
						{
							this.m_onCampaignFinished();
						}
					}
					else
					{
						this.SetExpire();
					}
				}
			}
		}

		public void OnGemShop02()
		{
			if (this.m_onGemShop02 != null)
			{
				this.m_onGemShop02();
			}
			global::Core.SoundManager.getInstance.PlaySe(global::Core.SoundManager.Se.Tap, null, false);
		}

		public void OnGemShop03()
		{
			if (this.m_onGemShop03 != null)
			{
				this.m_onGemShop03();
			}
			global::Core.SoundManager.getInstance.PlaySe(global::Core.SoundManager.Se.Tap, null, false);
		}

		public void OnClose()
		{
			// Ignored while the loading overlay is open, which BuyProduct opens until the proxy
			// answers, so the shop cannot close in the middle of a purchase.
			if (NowLoading.IsOpen())
			{
				return;
			}
			base.Close(this.m_onClose, true, true);
			global::Core.SoundManager.getInstance.PlaySe(global::Core.SoundManager.Se.Cancel, null, false);
		}

		public void OnBuyProduct(int index)
		{
			this.m_index = index;
			// Read from the panel before buying: a panel that no longer shows a campaign makes the
			// proxy buy without the campaign offer.
			this.m_expired = this.IsExpired(index);
			this.BuyProduct();
			global::Core.SoundManager.getInstance.PlaySe(global::Core.SoundManager.Se.Tap, null, false);
		}

		private void BuyProduct()
		{
			NowLoading.Open();
			GemShopProxy.getInstance.BuyProduct(this.m_index, !this.m_expired);
		}

		private void OnPurchaseSucceeded(int productPaidGem, int productFreeGem, int productCoin, int paidGem, int freeGem, int coin)
		{
			NowLoading.Close();
			// A negative index means no purchase was started from this popup, so no panel is
			// refreshed.
			if (this.m_index >= 0)
			{
				this.UpdateGemPanelCampaign(this.m_index);
				// When every panel has lost its campaign display, for example because the last
				// limited offer was used up, the campaign ends early: m_expire drops to zero and
				// the countdown and banner are hidden.
				if (this.m_expire > 0 && this.IsExpired())
				{
					this.m_expire = 0;
					this.SetActiveExpire(false);
					if (this.m_onCampaignFinished != null)
					{
						this.m_onCampaignFinished();
					}
				}
			}
			if (this.m_onPurchased != null)
			{
				// No close callback is passed on a successful purchase.
				this.m_onPurchased(productPaidGem, productFreeGem, productCoin, paidGem, freeGem, coin, null);
			}
		}

		private void OnPurchaseFailed(GemShopProxy.PurchaseError purchaseError, string coinDepositUpdateErrorCrode, string productId)
		{
			NowLoading.Close();
			// A cancellation by the user is dropped silently; other errors are forwarded together
			// with OnClose, so the handler can close the shop afterwards.
			if (purchaseError != GemShopProxy.PurchaseError.UserCancelled && this.m_onPurchaseFailed != null)
			{
				this.m_onPurchaseFailed(purchaseError, coinDepositUpdateErrorCrode, productId, new MyMonoBehaviour.Callback(this.OnClose));
			}
		}

		private void SetActiveExpire(bool flag)
		{
			if (this.m_campaignGO != null)
			{
				if (flag)
				{
					// The banner needs a non-empty campaign title; without one the flag becomes
					// false, and the sale object and the countdown are hidden as well.
					string title = this.m_campaignMaster.GetTitle();
					if (string.IsNullOrEmpty(title))
					{
						flag = false;
					}
					else
					{
						LocalizeText componentInChildren = this.m_campaignGO.GetComponentInChildren<LocalizeText>();
						if (componentInChildren != null)
						{
							base.SetText(componentInChildren, Utils.GetLocalizationString(title));
						}
					}
				}
				this.m_campaignGO.SetActive(flag);
			}
			if (this.m_saleGO != null)
			{
				this.m_saleGO.SetActive(flag);
			}
			if (this.m_offerTime != null)
			{
				this.m_offerTime.gameObject.SetActive(flag);
			}
		}

		private void SetExpire()
		{
			if (this.m_offerTime != null)
			{
				// For example, 3725 seconds gives 1, 2 and 5, shown as "01:02:05"; hours do not
				// wrap, so 90000 gives "25:00:00".
				int hours = this.m_expire / 3600;
				int minutes = this.m_expire / 60 % 60;
				int seconds = this.m_expire % 60;
				this.m_offerTime.text = string.Format("{0:D2}:{1:D2}:{2:D2}", hours, minutes, seconds);
			}
		}

		private void CreateGemPanels()
		{
			if (this.m_scrollRect == null)
			{
				return;
			}
			// Decided once for every panel; campaign bonuses depend on this flag and on each
			// product's own flag.
			bool campaign = this.m_expire > 0;
			for (int i = 0; i < this.m_products.Count; i++)
			{
				GameObject gameObject = this.CreateGemPanel(campaign, i);
				base.SetParent(gameObject, this.m_scrollRect.content, true);
				this.m_gemPanels.Add(gameObject);
			}
			// 1 is the top of a vertical ScrollRect, so the list opens at its first product.
			this.m_scrollRect.verticalNormalizedPosition = 1f;
		}

		private GameObject CreateGemPanel(bool campaign, int index)
		{
			GameObject gameObject = base.CreatePrefab("Prefab/GemShop/GemPanel", false);
			GemPanel component = MyMonoBehaviour.GetComponent<GemPanel>(gameObject, false);
			if (component != null)
			{
				ProductVO productVO = this.m_products[index];
				component.SetGemShop01(this);
				component.SetPaidGem(productVO.GetPaidGem());
				component.SetCampaign(campaign && productVO.isCampaign());
				// Outside a campaign the campaign gem and coin amounts are passed as zero, leaving
				// only the base free items.
				component.SetFreeItems(productVO.GetFreeGem(), (!campaign) ? 0 : productVO.GetCampaignFreeGem(), productVO.GetCoin(), (!campaign) ? 0 : productVO.GetCampaignCoin());
				component.SetExpireCount(productVO.GetExpireCount());
				component.SetPrice(productVO.GetLocalizedPriceString());
				component.SetTier(productVO.GetTier());
				// The panel reports its own index back, and that index selects the product in the
				// proxy and the panel to refresh.
				component.SetOnBuy(index, new GemPanel.CallbackOnBuy(this.OnBuyProduct));
			}
			return gameObject;
		}

		private void ClearGemPanelsCampaign()
		{
			for (int i = 0; i < this.m_gemPanels.Count; i++)
			{
				this.ClearGemPanelCampaign(i);
			}
		}

		private void UpdateGemPanelCampaign(int index)
		{
			GemPanel component = this.m_gemPanels[index].GetComponent<GemPanel>();
			if (component != null)
			{
				bool campaign = this.m_expire > 0;
				ProductVO productVO = this.m_products[index];
				// A product with no remaining campaign count is shown without its campaign, even
				// while the shop campaign is still running.
				if (productVO.GetExpireCount() <= 0)
				{
					this.ClearGemPanelCampaign(index);
					return;
				}
				component.SetCampaign(campaign && productVO.isCampaign());
				component.SetFreeItems(productVO.GetFreeGem(), (!campaign) ? 0 : productVO.GetCampaignFreeGem(), productVO.GetCoin(), (!campaign) ? 0 : productVO.GetCampaignCoin());
				component.SetExpireCount(productVO.GetExpireCount());
			}
		}

		private void ClearGemPanelCampaign(int index)
		{
			GemPanel component = this.m_gemPanels[index].GetComponent<GemPanel>();
			if (component != null)
			{
				ProductVO productVO = this.m_products[index];
				component.SetCampaign(false);
				component.SetFreeItems(productVO.GetFreeGem(), 0, productVO.GetCoin(), 0);
				component.SetExpireCount(0);
			}
		}

		private bool IsExpired()
		{
			// Returns true only when no panel shows a campaign; an empty panel list also returns
			// true.
			for (int i = 0; i < this.m_gemPanels.Count; i++)
			{
				if (!this.IsExpired(i))
				{
					return false;
				}
			}
			return true;
		}

		private bool IsExpired(int index)
		{
			// A panel without a GemPanel component counts as expired.
			GemPanel component = this.m_gemPanels[index].GetComponent<GemPanel>();
			return component == null || !component.IsCampaign();
		}

		protected override void FinishedOpenAnimation()
		{
			base.FinishedOpenAnimation();
		}

		public Sprite GetGemIcon()
		{
			return this.m_gemIcon;
		}

		public Sprite GetCoinIcon()
		{
			return this.m_coinIcon;
		}

		public delegate void CallbackOnGemShop04(int birthYear, int birthMonth, MyMonoBehaviour.Callback onRegistered);

		public delegate void CallbackOnPurchaseFailed(GemShopProxy.PurchaseError purchaseError, string coinDepositUpdateErrorCrode, string productId, MyMonoBehaviour.Callback onClosed);

		/// <summary>
		/// The trailing callback is always null when this popup calls it.
		/// </summary>
		public delegate void CallbackOnPurchased(int productPaidGem, int productFreeGem, int productCoin, int paidGem, int freeGem, int coin, MyMonoBehaviour.Callback onClosed);
	}
}
