/*
 * Popup for unlocking a shop. After Build, SetParams stores the progress and an optional ranking
 * event, fills in the name, prices, download size and description, sets the unlock button state,
 * shows any cashback campaign and loads the shop icon asynchronously from its asset bundle. When
 * an event is given, its prices replace the shop's and the button is always enabled; otherwise the
 * button follows the shop's CanOpen. Pressing unlock starts the close and then calls
 * UNLOCK_HANDLE. Closing happens at once, or by re-enabling the window animation, which ends in
 * FinishedCloseAnimation. FINISHED_OPEN_ANIMATION is called once the open animation stops.
 */
using UnityEngine;
using UnityEngine.UI;
using Core;
using Game.Common;
using Game.Assets;
using Game.VO;

namespace Game.View.HomeParts{

  public class ShopLock : BasePopup
  {
    public static readonly string UNLOCK_HANDLE = "unlock";
    public static readonly string FINISHED_OPEN_ANIMATION = "FINISHED_OPEN_ANIMATION";

    [SerializeField]LocalizeText m_shopNameText;
    [SerializeField]LocalizeText m_shopDescriptionText;
    [SerializeField]LocalizeText m_shopDownloadText;
    [SerializeField]Text m_priceCoinText;
    [SerializeField]Text m_priceGemText;
    [SerializeField]Button m_unlockButton;
    [SerializeField]Text m_unlockButtonText;
    [SerializeField]Text m_lockButtonText;
    [SerializeField]Button m_closeButton;
    [SerializeField]Transform m_shopIconParent;
    [SerializeField]GameObject m_unlockIcon;
    [SerializeField]GameObject m_campaign;

    private Game.VO.ShopProgressVO m_shopProgress;
    private Game.VO.RankingEventVO m_event;

    public static GameObject Build(){
      return Build("Prefab/SelectLevel/ShopLock");
    }

    /// <summary>
    /// Progress must not be null: SetTexts checks it, but SetButtonParams, SetCampaignParams and
    /// LoadIcon read it directly.
    /// </summary>
    public void SetParams(Game.VO.ShopProgressVO progress, Game.VO.RankingEventVO eventInSession = null){
      m_event = eventInSession;
      
      SetShopProgress(progress);
      SetTexts();
			SetButtonParams();
      SetCampaignParams();
      LoadIcon();
    }

    private void SetShopProgress(Game.VO.ShopProgressVO value){
      m_shopProgress = value;
    }

    protected override void OnSetListeners()
    {
      SetButtonListener(m_unlockButton, OnUnlock);
      SetButtonListener(m_closeButton, OnClose);
    }
    
    //解放する
    private void OnUnlock()
    {
      PlaySe(Core.SoundManager.Se.Tap);

      // The close starts before the unlock handle is called; without a window animation the popup
      // is already closed when listeners run.
      OnClose();
      Call(UNLOCK_HANDLE);
    }

    //閉じる
    public void OnClose()
    {
      if (m_windowAnimation == null)
      {
        Close();
      }
      else
      {
        m_windowAnimation.enabled = true;
        // The cancel sound plays only on the animated path; the direct Close path is silent.
        Core.SoundManager.getInstance.PlaySe(Core.SoundManager.Se.Cancel);
      }
    }

    //テキストをセットする
    private void SetTexts(){
      if(m_shopProgress == null) return;

      SetText(m_shopNameText, m_shopProgress.GetShopName());
      SetText(m_priceCoinText, m_shopProgress.GetPriceCoin());
      SetText(m_priceGemText, m_shopProgress.GetPriceGem());
      // The download notice takes the asset file size as its parameter.
      SetText(m_shopDownloadText, "STAGEUNROCK_19_KONOSUTEJIOASOBUBAAINIHADAUNRODOGAHITSUYODESU6MB", m_shopProgress.GetAssetsFileSize());

      SetText(m_shopDescriptionText, m_shopProgress.GetDescription());
      // With an event the shop prices are overwritten by the event's prices; the description is
      // written again with the same value.
      if(m_event != null){
        //シーズンイベントテキスト
        SetText(m_shopDescriptionText, m_shopProgress.GetDescription());
        SetText(m_priceCoinText, m_event.GetPriceCoin());
        SetText(m_priceGemText, m_event.GetPriceGem());
      }
    }

		//ボタンの設定
		private void SetButtonParams(){
      // The event path enables unlocking without checking the shop's CanOpen.
      if(m_event != null){
        //シーズンイベント参加画面
        SetActive(m_unlockIcon, false);
        SetInteractable(m_unlockButton, true);
        SetActive(m_lockButtonText, false);
        SetActive(m_unlockButtonText, true);
        return;
      }

      if(! m_shopProgress.CanOpen()){
				//使用不可
				SetInteractable(m_unlockButton, false);
        SetActive(m_unlockIcon, true);
        SetActive(m_lockButtonText, true);
        SetActive(m_unlockButtonText, false);
			}else{
				//使用可
        SetActive(m_unlockIcon, false);
        SetInteractable(m_unlockButton, true);
        SetActive(m_lockButtonText, false);
        SetActive(m_unlockButtonText, true);
			}
		}

    //キャンペーンテキスト
    private void SetCampaignParams(){
      int cashbackGem = m_shopProgress.GetCashbackGem();
      // A cashback of zero or less leaves the campaign object in whatever state the prefab has.
      if(cashbackGem > 0){
        //キャッシュバックのジェムがあるか
        m_campaign.SetActive(true);

        LocalizeText campaignText = m_campaign.GetComponentInChildren<LocalizeText>();
        if(campaignText != null){
          SetText(campaignText, "STAGEUNROCK_9_HAISHINKINENKYAMPENCHUIMAKONYUSURUTOJIEMUXXOKYASSHUBAKKU", cashbackGem);
        }
      }
    }

    /// <summary>
    /// Does not destroy the object directly; it starts the close animation.
    /// </summary>
    public void Destroy(){
      StartCloseAnimation();
    }

    private void LoadIcon()
    {
      // LoadedIcon gets a dictionary keyed by prefab name, so the same GetPrefabName(0) value is
      // used for the lookup there.
      var param = new AssetBundlesStorehouse.AsyncLoad();
      param.callback = LoadedIcon;
      param.assetBundleName = m_shopProgress.GetAssetBundleName();
      param.SetPrefabName = m_shopProgress.GetPrefabName(0);
      param.originalPosition = true;
      param.parent = m_shopIconParent;
      AssetBundlesStorehouse.GetInstance.LoadAndGetGameObjectAsync(param);
    }

    private void LoadedIcon(System.Collections.Generic.Dictionary<string, GameObject> gameObjects)
    {
      GameObject shopIcon;
      gameObjects.TryGetValue(m_shopProgress.GetPrefabName(0), out shopIcon);
      Button button = GetComponent<Button>(shopIcon);
      // The loaded icon's button is disabled, the icon is moved to the parent's origin, and it is
      // put on the Popup sorting layer with 100 added to its sorting orders so it draws with the
      // popup.
      SetEnable(button, false);
      SetLocalPosition(shopIcon, Vector3.zero);
      UnityUtils.ChangeSortingLayers(shopIcon, "Popup");
      UnityUtils.AddSortingOrders(shopIcon, 100);
    }

    protected override void FinishedOpenAnimation()
    {
      if (null == m_windowAnimation)
      {

        return;
      }
      m_windowAnimation.Stop();
      m_windowAnimation.enabled = false;
      // Listeners learn that the popup has fully opened only after the animation is stopped and
      // disabled.
      Call(FINISHED_OPEN_ANIMATION);
    }

    protected override void FinishedCloseAnimation()
    {
      Close();
    }
  }

}
