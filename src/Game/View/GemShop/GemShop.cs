/*
 * Static entry point for the gem shop purchase flow around GemShopProxy. Start stores the two
 * callbacks, shows the loading screen and registers the main four handlers before starting the
 * proxy. Initialization success opens the GemShop01 popup, and purchases or failures open a
 * GemShopAlert. Closing GemShop01 requests campaign info and calls Recover, which swaps in a
 * reduced handler set and restarts the proxy with true. Purchase results also push the new gem and
 * coin totals into the user proxy.
 */
using UnityEngine;
using Core;
using Game.Common;
using Game.Scene;
using Game.Model;
using Game.View.Common;

namespace Game.View.GemShop
{
    /// <summary>
    /// 課金ライブラリの管理、初期化を行う
    /// 
    /// 課金ライブラリをセットアップし、データ変動の更新を行う。
    /// </summary>
    public class GemShop : MyMonoBehaviour
    {
        /// <summary>
        /// These are static fields because the proxy handlers are static methods with no captured
        /// state. Start overwrites both, while Recover clears only the campaign callback.
        /// </summary>
        private static Callback s_onCampaignFinished = null;
        private static Callback s_onShopOpened = null;

        /// <summary>
        /// リカバー
        /// </summary>
        public static void Recover(Callback callbackOnSuccess)
        {
            s_onCampaignFinished = null;

            // The handlers registered here replace those from Start. Initialization errors are
            // ignored, and only CoinDepositUpdateError purchase failures raise an alert.
            GemShopProxy.getInstance.SetInitializeDelegates(() =>
                                                            {
                                                                SafePerform(callbackOnSuccess);
                                                            },
                                                            (GemShopProxy.InitializationError initializationError) =>
                                                            {
                                                            },
                                                            (int productPaidGem, int productFreeGem, int productCoin, int paidGem, int freeGem, int coin) =>
                                                            {
                                                                NowLoading.Close();
                                                                // callbackOnSuccess is invoked on initialization
                                                                // success and is also passed to the purchase alert
                                                                // as its close callback.
                                                                OnGemShopPurchased(productPaidGem, productFreeGem, productCoin, paidGem, freeGem, coin, callbackOnSuccess);
                                                            },
                                                            (GemShopProxy.PurchaseError purchaseError, string coinDepositUpdateErrorCrode, string productId) =>
                                                            {
                                                                if (purchaseError == GemShopProxy.PurchaseError.CoinDepositUpdateError)
                                                                {
                                                                    OnGemShopPurchaseFailed(purchaseError, coinDepositUpdateErrorCrode, productId, null);
                                                                }
                                                            });
            GemShopProxy.getInstance.StartPurchase(true);
        }

        /// <summary>
        /// 課金ライブラリの起動
        /// </summary>
        public static void Start(Callback onCampaignFinished = null, Callback onShopOpened = null)
        {
            s_onCampaignFinished = onCampaignFinished;
            s_onShopOpened = onShopOpened;

            // Each of the four handlers registered below closes this loading screen first.
            NowLoading.Open();

            GemShopProxy.getInstance.SetInitializeDelegates(OnPurchaseInitialized,
                                                            OnPurchaseInitializeFailed,
                                                            OnPurchased,
                                                            OnPurchaseFailed);
            GemShopProxy.getInstance.StartPurchase(false);
        }


        static void OnPurchaseInitialized()
        {
            NowLoading.Close();

            ShowGemShop01();
        }

        static void OnPurchaseInitializeFailed(GemShopProxy.InitializationError initializationError)
        {
            NowLoading.Close();

            GameObject go = GemShopAlert.Build();
            BaseScene.SetPopupRunningScene(go);
            // Without a GemShopAlert component, the popup still opens but receives no error
            // details.
            GemShopAlert gemShopAlert = go.GetComponent<GemShopAlert>();
            if (gemShopAlert != null)
            {
                gemShopAlert.SetInitializationError(initializationError);
            }
        }

        static void OnPurchased(int productPaidGem, int productFreeGem, int productCoin, int paidGem, int freeGem, int coin)
        {
            NowLoading.Close();

            OnGemShopPurchased(productPaidGem, productFreeGem, productCoin, paidGem, freeGem, coin, null);
        }

        static void OnPurchaseFailed(GemShopProxy.PurchaseError purchaseError, string coinDepositUpdateErrorCrode, string productId)
        {
            NowLoading.Close();

            // An already-updated deposit is not treated as an error; the shop popup opens as it
            // does after a normal initialization.
            if (purchaseError == GemShopProxy.PurchaseError.CoinDepositAlreadyUpdated)
            {
                ShowGemShop01(); // ここでいったんGemShop01の表示
            }
            else
            {
                OnGemShopPurchaseFailed(purchaseError, coinDepositUpdateErrorCrode, productId, null);
            }
        }

        /// <summary>
        /// ジェムショップのUI部分の生成
        /// </summary>
        static void ShowGemShop01()
        {
            GameObject go = GemShop01.Build();
            BaseScene.SetPopupRunningScene(go);
            GemShop01 gemShop01 = go.GetComponent<GemShop01>();
            
            if (gemShop01 != null)
            {
                // The hooks are set before s_onShopOpened fires, so the opened callback sees a
                // fully wired popup.
                gemShop01.SetOnClearCampaign(s_onCampaignFinished);
                gemShop01.RemoveButtons();

                // Purchases made inside the popup report through the same alert methods used for
                // proxy results.
                gemShop01.SetOnPurchased(OnGemShopPurchased);
                gemShop01.SetOnPurchaseFailed(OnGemShopPurchaseFailed);
                // Closing the popup refreshes campaign info and registers the reduced Recover
                // handlers with no success callback.
                gemShop01.SetOnClose(() =>
                {
                    GemShopProxy.getInstance.RequestCampaignInfo(null, null);
                    Recover(null);
                });

				// 開くボタンを押したジェムショップを開くので、ここで通知
				SafePerform(s_onShopOpened);
            }
        }

        /// <summary>
        /// 課金がうまくできた時の処理
        /// </summary>
        /// <param name="productPaidGem">購入したパック内容に入っていたpaidGem</param>
        /// <param name="productFreeGem">購入したパック内容に入っていたfreeGem</param>
        /// <param name="productCoin">購入したパック内容に入っていたcoin</param>
        /// <param name="paidGem">PaidGemの現在の表示数値</param>
        /// <param name="freeGem">FreeGemの現在の表示数値</param>
        /// <param name="coin">Coinの現在の表示数値</param>
        static void OnGemShopPurchased(int productPaidGem, int productFreeGem, int productCoin, int paidGem, int freeGem, int coin, Callback onClosed)
        {
            UserProxy userProxy = RootProxy.GetInstance.GetUserProxy();

            // The result alert opens before the totals are written. The product amounts go to the
            // alert, while the current totals go to the user proxy.
            GameObject go = GemShopAlert.Build();
            BaseScene.SetPopupRunningScene(go);
            GemShopAlert gemShopAlert = go.GetComponent<GemShopAlert>();
            if (gemShopAlert != null)
            {
                gemShopAlert.SetOnClosed(onClosed);
                gemShopAlert.SetMessage(productPaidGem, productFreeGem, productCoin);
            }

            // UpdateGemNum takes free gems first, then paid gems.
            userProxy.UpdateGemNum(freeGem, paidGem);
            userProxy.UpdateCoinNum(coin);
        }

		static void OnGemShopPurchaseFailed(GemShopProxy.PurchaseError purchaseError, string coinDepositUpdateErrorCrode, string productId, Callback onClosed)
		{
            // Both calls inside this class pass a null onClosed, so those alerts have no follow-up
            // callback.
            GameObject go = GemShopAlert.Build();
			BaseScene.SetPopupRunningScene(go);
			GemShopAlert gemShopAlert = go.GetComponent<GemShopAlert>();
			if (gemShopAlert != null)
			{
                gemShopAlert.SetOnClosed(onClosed);
                gemShopAlert.SetPurchaseError(purchaseError, coinDepositUpdateErrorCrode, productId);
            }
        }
    }
}
