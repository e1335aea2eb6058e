/*
 * Shows a single alert popup for shop errors and for purchase completion. The caller builds it,
 * calls one Set method to fill the title and message from localization keys, and OnClose runs the
 * caller's callback before closing. All the error setters share one title key, and SetMessage uses
 * another.
 */
using Core;
using Game.Common;
using Game.Model;
using UnityEngine;

namespace Game.View.GemShop
{
	public class GemShopAlert : BasePopup
	{
		private MyMonoBehaviour.Callback m_onClosed;

		[SerializeField]
		private LocalizeText m_titleText;

		[SerializeField]
		private LocalizeText messageText;

		public static GameObject Build()
		{
			return BasePopup.Build("Prefab/GemShop/GemShopAlert", new BasePopup.Param(true, false, false));
		}

		public void SetOnClosed(MyMonoBehaviour.Callback onClosed)
		{
			this.m_onClosed = onClosed;
		}

		protected override void Initialize()
		{
			base.SetBackButton(new MyMonoBehaviour.Callback(this.OnClose));
		}

		public void SetInitializationError(GemShopProxy.InitializationError initializationError)
		{
			base.SetText(this.m_titleText, "SHOP_24_ERA");
			string key;
			// Each known initialization error maps to its own key; any other value falls back to
			// the same key that SetPurchaseError uses for NotInitialized.
			switch (initializationError)
			{
			case GemShopProxy.InitializationError.NetworkNotReachable:
				key = "SHOP_9_GENZAINETTOWAKUNISETSUZOKUSHITEIMASEN";
				break;
			case GemShopProxy.InitializationError.ProductsUpdated:
				key = "SHOP_31_SHOHINNOJOHOGAKOSHINSAREMASHITAAPURIKESHONOSAIKIDOSHITEKUDASAI";
				break;
			case GemShopProxy.InitializationError.PurchasingUnavailable:
				key = "SHOP_10_DEBAISUNOSETTEINIYORIAPPNAIDENOKONYUGAKINSHISARETEIMASU";
				break;
			case GemShopProxy.InitializationError.NoProductsAvailable:
				key = "SHOP_11_GENZAIKONYUKANOUNASHOHINGASONZAISHIMASEN";
				break;
			case GemShopProxy.InitializationError.AppNotKnown:
				key = "SHOP_12_KONOAPURIKESHONGASUTOANISONZAISHINAITAMESHOHINNOKONYUHADEKIMASEN";
				break;
			default:
				key = "SHOP_13_GENZAISHOHINNOKONYUGAFUKANOUNINATTEIMASU";
				break;
			}
			base.SetText(this.messageText, key);
		}

		public void SetBridgeUserError(GemShopProxy.BridgeUserError bridgeUserError)
		{
			base.SetText(this.m_titleText, "SHOP_24_ERA");
			string key;
			// Only a network failure gets the network message; every other bridge error shares one
			// generic key.
			if (bridgeUserError != GemShopProxy.BridgeUserError.NetworkNotReachable)
			{
				key = "SHOP_25_JOHONOSHUTOKUNISHIPPAISHIMASHITA";
			}
			else
			{
				key = "SHOP_9_GENZAINETTOWAKUNISETSUZOKUSHITEIMASEN";
			}
			base.SetText(this.messageText, key);
		}

		public void SetRegisterError(GemShopProxy.RegisterError registerError)
		{
			base.SetText(this.m_titleText, "SHOP_24_ERA");
			string key;
			// As with bridge errors, only a network failure is told apart from the rest.
			if (registerError != GemShopProxy.RegisterError.NetworkNotReachable)
			{
				key = "SHOP_26_SHONENGETSUNOTOROKUNISHIPPAISHIMASHITA";
			}
			else
			{
				key = "SHOP_9_GENZAINETTOWAKUNISETSUZOKUSHITEIMASEN";
			}
			base.SetText(this.messageText, key);
		}

		public void SetPurchaseError(GemShopProxy.PurchaseError purchaseError, string coinDepositUpdateErrorCrode, string productId)
		{
			base.SetText(this.m_titleText, "SHOP_24_ERA");
			// Most cases set one fixed key; the two coin deposit error cases build their text
			// instead, so that the server's error code can be shown.
			switch (purchaseError)
			{
			case GemShopProxy.PurchaseError.NotInitialized:
				base.SetText(this.messageText, "SHOP_13_GENZAISHOHINNOKONYUGAFUKANOUNINATTEIMASU");
				return;
			case GemShopProxy.PurchaseError.NetworkNotReachable:
				base.SetText(this.messageText, "SHOP_9_GENZAINETTOWAKUNISETSUZOKUSHITEIMASEN");
				return;
			case GemShopProxy.PurchaseError.CoinDepositCreateResourceOverflow:
				base.SetText(this.messageText, "SHOP_18_JIEMUNOSAIDAISHOJIKAZUNIYORUKONYUSEIGENNOTAMETAISHONOSHOHINOKONYUSURUKOTOGADEKIMASENDESHITA");
				return;
			case GemShopProxy.PurchaseError.CoinDepositCreateOfferExpired:
				base.SetText(this.messageText, "SHOP_15_KIKANGENTEISHOHINNOYUKOKIGENOSUGITEIRUTAMETAISHONOSHOHINOKONYUSURUKOTOGADEKIMASENDESHITA");
				return;
			case GemShopProxy.PurchaseError.CoinDepositCreateAgeLimitOver:
				base.SetText(this.messageText, "SHOP_17_NENREINIYORUKONYUSEIGENNOTAMETAISHONOSHOHINOKONYUSURUKOTOGADEKIMASENDESHITA");
				return;
			case GemShopProxy.PurchaseError.CoinDepositCreateError:
				this.SetCoinDepositCreateErrorMessage(purchaseError, coinDepositUpdateErrorCrode);
				return;
			case GemShopProxy.PurchaseError.CoinDepositUpdateRetry:
				base.SetText(this.messageText, "SHOP_21_RESHITONOKENSHOGAKANRYOSHINAITAMESHOHINNOKONYUSHORIGAHORYUSARETEIMASU");
				return;
			case GemShopProxy.PurchaseError.CoinDepositUpdateError:
				this.SetCoinDepositUpdateErrorMessage(purchaseError, coinDepositUpdateErrorCrode, productId);
				return;
			case GemShopProxy.PurchaseError.TimeOut:
				base.SetText(this.messageText, "SHOP_32_SHOHINOKONYUSURUKOTOGADEKIMASENDESHITA");
				return;
			case GemShopProxy.PurchaseError.PurchasingUnavailable:
				base.SetText(this.messageText, "SHOP_10_DEBAISUNOSETTEINIYORIAPPNAIDENOKONYUGAKINSHISARETEIMASU");
				return;
			case GemShopProxy.PurchaseError.ExistingPurchasePending:
				base.SetText(this.messageText, "SHOP_20_ARATANIKONYUORIKUESUTOSHIMASHITAGASUDENIKONYUSHORICHUDESHITA");
				return;
			case GemShopProxy.PurchaseError.ProductUnavailable:
				base.SetText(this.messageText, "SHOP_16_TAISHONOSHOHINGASUTOANISONZAISHINAITAMEKONYUSURUKOTOGADEKIMASENDESHITA");
				return;
			case GemShopProxy.PurchaseError.SignatureInvalid:
				base.SetText(this.messageText, "SHOP_22_RESHITONOKENSHONISHIPPAISHITATAMESHOHINOKONYUSURUKOTOGADEKIMASENDESHITA");
				return;
			// The message is left as the prefab set it; GemShop01 does not forward this case at
			// all.
			case GemShopProxy.PurchaseError.UserCancelled:
				return;
			case GemShopProxy.PurchaseError.PaymentDeclined:
				base.SetText(this.messageText, "SHOP_19_SHIHARAINIMONDAIGASHOJITATAMESHOHINOKONYUSURUKOTOGADEKIMASENDESHITA");
				return;
			case GemShopProxy.PurchaseError.Unknown:
				base.SetText(this.messageText, "SHOP_32_SHOHINOKONYUSURUKOTOGADEKIMASENDESHITA");
				return;
			default:
				base.SetText(this.messageText, "SHOP_13_GENZAISHOHINNOKONYUGAFUKANOUNINATTEIMASU");
				return;
			}
		}

		private void SetCoinDepositCreateErrorMessage(GemShopProxy.PurchaseError purchaseError, string coinDepositUpdateErrorCrode)
		{
			// The localized string is written straight into the text, because an appended code
			// cannot go through SetText, which takes a key.
			string text = Utils.GetLocalizationString("SHOP_32_SHOHINOKONYUSURUKOTOGADEKIMASENDESHITA");
			// For example, a code of "E100" turns the message into the localized text followed by
			// "(E100)".
			if (coinDepositUpdateErrorCrode != string.Empty)
			{
				text += string.Format("({0})", coinDepositUpdateErrorCrode);
			}
			if (this.messageText != null)
			{
				this.messageText.text = text;
			}
		}

		private void SetCoinDepositUpdateErrorMessage(GemShopProxy.PurchaseError purchaseError, string coinDepositUpdateErrorCrode, string productId)
		{
			string text = Utils.GetLocalizationString("SHOP_22_RESHITONOKENSHONISHIPPAISHITATAMESHOHINOKONYUSURUKOTOGADEKIMASENDESHITA");
			if (coinDepositUpdateErrorCrode != string.Empty)
			{
				text += string.Format("({0})", coinDepositUpdateErrorCrode);
			}
			// The product id goes below a blank line, filled into a localized format string.
			if (productId != string.Empty)
			{
				text += string.Format("\n\n" + Utils.GetLocalizationString("SHOP_28_SHOHINID0"), productId);
			}
			if (this.messageText != null)
			{
				this.messageText.text = text;
			}
		}

		public void SetMessage(int paidGem, int freeGem, int coin)
		{
			// The title uses a separate key from the error setters.
			base.SetText(this.m_titleText, "SHOP_30_KONYUKANRYO");
			if (this.messageText != null)
			{
				string text = string.Empty;
				string localizationString = Utils.GetLocalizationString("SHOP_27_JIEMUO0KOKONYUSHIMASHITA");
				if (!string.IsNullOrEmpty(localizationString))
				{
					text += string.Format(localizationString, paidGem);
				}
				// The bonus lines are added only when there is a free gem or coin amount, and each
				// localized piece is skipped when its lookup returns nothing.
				if (freeGem > 0 || coin > 0)
				{
					localizationString = Utils.GetLocalizationString("SHOP_29_OMAKE");
					if (!string.IsNullOrEmpty(localizationString))
					{
						text += "\n\n";
						text += localizationString;
					}
					localizationString = Utils.GetLocalizationString("EVENT_664_JIEMU0KOKOIN0MAI");
					if (!string.IsNullOrEmpty(localizationString))
					{
						text += '\n';
						// One format fills in both amounts, so with 0 free gems and 500 coins both
						// numbers are still shown.
						text += string.Format(localizationString, freeGem, coin);
					}
					localizationString = Utils.GetLocalizationString("ENDLESS_278_KAKUTOKU");
					if (!string.IsNullOrEmpty(localizationString))
					{
						text += '\n';
						text += localizationString;
					}
				}
				this.messageText.text = text;
			}
		}

		public void OnClose()
		{
			MyMonoBehaviour.SafePerform(this.m_onClosed);
			base.Close(true, true);
			global::Core.SoundManager.getInstance.PlaySe(global::Core.SoundManager.Se.Cancel, null, false);
		}
	}
}
