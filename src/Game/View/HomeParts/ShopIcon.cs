/*
 * Home-screen button for one shop, driven by a ShopProgressVO. SetProgress stores the progress
 * and, unless told not to, adds the event announcement flag and rebuilds the icon. Unreleased
 * shops show nothing. A shop that is not yet open shows a locked icon if it can be opened or an
 * event is running. An open shop shows its prefab from its asset bundle, plus an optional gauge,
 * profit icon and achievement balloon. SetUser, SetEvent and SetShopLevelReward should come before
 * SetProgress because the rebuild reads them. A per-shop preference flag makes the locked icon's
 * first appearance wait for ShowAnimation to play an unlock effect. Taps report the shop code
 * through OnTouched.
 */
using UnityEngine;
using UnityEngine.UI;
using Core;
using Game.Common;
using Game.Assets;
using Game.VO;
using Game.View.Common;

namespace Game.View.HomeParts{
  public class ShopIcon : MyMonoBehaviour
  {
    public delegate void OnTouched(int shopCode);
    
    private static readonly string RELESE_SHOP_KEY = "RELEASE_SHOP_KEY_";

    [SerializeField]private int m_shopCode;
    
    [SerializeField]private Transform m_lockIconParent;
    [SerializeField]private Transform m_profitIconParent;
    [SerializeField]private Transform m_shopIconParent;
    [SerializeField]private Transform m_guageParent;
    [SerializeField]private Transform m_announcementParent;
    [SerializeField]private GameObject m_eventGO;
    [SerializeField]private GameObject m_stampIconParent;
    [SerializeField]private GameObject m_achievementBalloonParent;

    private ShopProgressVO m_progress;
    private ShopLevelRewardMasterVO m_shopReward;
    private RankingEventVO m_event;
    /// <summary>
    /// True by default, so the gauge is drawn unless ShowGauge(false) is called before the icon is
    /// built.
    /// </summary>
    private bool m_showGauge = true;
    
    private GameObject m_shopIcon;
    private GameObject m_disabledIcon;
    private GameObject m_profitIcon;
    private GameObject m_profitEffect;
    private OnTouched m_onTouched;
    private Callback m_onProfit;
    private GameObject m_disabledEffectPrefab;

    private UserVO m_user;

    public int GetShopCode(){ return m_shopCode; }
    public void SetShopCode(int shopCode){ m_shopCode = shopCode; }
    
    public void ShowGauge(bool show){ m_showGauge = show; }
    
    public void SetOnTouched(OnTouched value){ m_onTouched = value; }

    public void SetOnProfit(Callback value){ m_onProfit = value; }

    /// <summary>
    /// With imageChange false only the data is replaced and the icons already on screen stay as
    /// they are.
    /// </summary>
    public void SetProgress(ShopProgressVO value, bool imageChange = true){
      m_progress = value;
      
      if( ! imageChange) return;

      SetAnnouncement();
      ChangeImage();
    }

    public void SetShopLevelReward(ShopLevelRewardMasterVO reward){ m_shopReward = reward; }

    public void SetUser(UserVO value){ m_user = value; }

    public void SetEvent(RankingEventVO value){ m_event = value; }

    /// <summary>
    /// With no first-time effect pending the callback runs at once; otherwise the effect plays, and
    /// after its animator finishes it is hidden, the locked icon that SetCloseIcon hid is revealed,
    /// and the callback runs.
    /// </summary>
    public void ShowAnimation(Callback callback){
      if(m_disabledEffectPrefab == null){
        SafePerform(callback);
        return;
      }

      SetActive(m_disabledEffectPrefab, true);

      Animator anim = GetComponentInChildren<Animator>(m_disabledEffectPrefab);
      WaitForFinishAnimator(anim, ()=>{
        SetActive(m_disabledEffectPrefab, false);
        SetActive(m_disabledIcon, true);

        SafePerform(callback);
      });
    }

    //ゲージ
    private void SetGauge(){
      // The rate is clear stars over 120, so 60 stars gives 0.5; it is computed before the parent
      // check, which relies on ChangeImage having already checked m_progress for null.
      float rate = m_progress.GetClearStarNum() / 120.0f;
      if(m_guageParent == null) return;
      
      GameObject go = Game.Assets.AssetBundlesStorehouse.GetInstance.GetGameObject("Prefab/Home/Shop_Gauge");
      if(go == null) return;

      go.transform.SetParent(m_guageParent, false);
      var gauge = go.GetComponent<Gauge>();
      gauge.SetRate(rate);
    }

    //お食事始める時 アイコン変更
    public void ChangeIcon(){
      // The locked icon and any pending effect are removed first; the rebuild then shows the shop
      // prefab only if the progress now reports the shop as open.
      RemoveDisabledIcon();

      SetPrefab("Prefab/Home/Effect/GetStageEffect", m_shopIconParent, false);

      ChangeImage();
    }

    //アイコン画像を変更
    private void ChangeImage(){
      if (m_progress == null) return;

      if (!IsRelease()) return;

      // A released shop whose level requirement is not met, with no event running and not opened,
      // shows no icon at all.
      if (!IsEventInSession() && !CanOpen() && !IsOpen()) return;
      
      if(! IsOpen()){
        //閉じた状態のアイコンをセットする
        SetCloseIcon();
      }else{
        string bundleName = m_progress.GetAssetBundleName();

        LoadPrefab(LoadedPrefab, m_progress.GetPrefabName(-1), bundleName, m_shopIconParent);
        if(m_showGauge)SetGauge();

        if(m_progress.HaveProfit()){
          //利益があった場合は利益Iconをセットする
          SetProfitIcon();
        }
        if(m_shopReward != null) SetAchievementBalloon();
      }
    }

    private bool IsRelease(){
      if (m_progress == null) return false;

      return m_progress.IsRelease();
    }

    private bool IsOpen(){
      if (m_progress == null) return false;

      return m_progress.IsOpen();
    }

    private bool CanOpen(){
      if (m_progress == null) return false;
      if (m_user == null) return false;
      
      // An equal level passes: a requirement of 5 with a user at level 5 returns true.
      return m_progress.GetRequirePlayerLevel() <= m_user.GetLevel();
    }

    private bool IsEventInSession(){
      if (m_event == null) return false;

      return m_event.IsEventInSession();
    }

    private void LoadedPrefab(GameObject prefab){
      m_shopIcon = prefab;
      if(m_shopIcon == null) return;
      Button button = GetComponentInChildren<Button>(m_shopIcon);
      SetButtonListener(button, Touched);
    }

    private void SetCloseIcon(){
      // SetImage destroys the previous locked icon first, so repeated rebuilds keep a single one.
      SetImage("Prefab/Home/ShopClose", m_lockIconParent, ref m_disabledIcon, Touched);

      // The first time, the flag is saved at once, the locked icon is hidden and the effect is
      // spawned inactive for ShowAnimation to play. Later rebuilds find the flag set and show the
      // locked icon directly.
      if(! GamePrefs.GetBool(GetReleaseShopKey())){
        //初めて表示
        GamePrefs.SetBool(GetReleaseShopKey(), true);

        SetActive(m_disabledIcon, false);

        m_disabledEffectPrefab = SetPrefab("Prefab/Home/Effect/GetShopCloseEffect", m_lockIconParent, false);
        SetActive(m_disabledEffectPrefab, false);
      }
    }

    /// <summary>
    /// Setting the flag here means the first-time unlock effect is skipped when the locked icon
    /// later appears.
    /// </summary>
    public void ReleaseShop(){
      GamePrefs.SetBool(GetReleaseShopKey(), true);
    }
    
    private string GetReleaseShopKey(){
      // One preference key per shop: the prefix followed by the shop code passed to ZeroPadding
      // with width 2.
      return RELESE_SHOP_KEY + Core.Utils.ZeroPadding(m_shopCode, 2);
    }

    private void SetProfitIcon(){
      SetImage("Prefab/Home/Shop_profit_icon", m_profitIconParent, ref m_profitIcon, OnProfit);
    }

    //画像をセットする
    private void SetImage(string prefabName, Transform parent, ref GameObject icon, Callback callback){
      // Replacing rather than adding keeps at most one object per slot; the ref parameter writes
      // the new instance back into the caller's field.
      if(icon != null) GameObject.Destroy(icon);

      icon = SetPrefab(prefabName, parent, false);

      var button = GetComponentInChildren<Button>(icon);
      SetButtonListener(button, callback);
    }

    private void OnProfit(){
      PlaySe(Core.SoundManager.Se.Money);

      SafePerform(m_onProfit);
    }

    private void Touched(){
      PlaySe(Core.SoundManager.Se.Tap);

      // With no handler set, a tap only plays the sound.
      if(m_onTouched != null) m_onTouched(m_shopCode);
    }

    private void SetAchievementBalloon(){
      // The balloon appears only after at least one level of the shop has been cleared.
      if(m_progress.GetHighestCleardLevel() != 0){
        GameObject go = SetPrefab("Prefab/Common/Window/AchieveTargetHomeballoon", m_achievementBalloonParent, false);
        AchieveTargetBalloon achieveTargetBalloon = GetComponent<AchieveTargetBalloon>(go);

        if(achieveTargetBalloon == null || go == null) return;

        achieveTargetBalloon.SetShopLevelRewardMaster(m_shopReward);
        achieveTargetBalloon.Init();
      }
    }

    //利益獲得時のエフェクト
    private void ProfitEffect(){
      SetImage("Prefab/Home/Effect/GetProfitEffect", m_profitIconParent, ref m_profitEffect, null);
    }

    //利益獲得
    public bool ProfitAccepted(){
      // Returns true only while a profit icon is showing, swapping it for the profit effect; a
      // second call returns false until SetProfitIcon runs again.
      if(m_profitIcon != null){
        ProfitEffect();

        GameObject.Destroy(m_profitIcon);
        m_profitIcon = null;

        return true;
      }

      return false;
    }

    //Disabledアイコン削除
    private void RemoveDisabledIcon(){
      if(m_disabledIcon != null){
        GameObject.Destroy(m_disabledIcon);
        m_disabledIcon = null;
      }

      if(m_disabledEffectPrefab != null){
        GameObject.Destroy(m_disabledEffectPrefab);
        m_disabledEffectPrefab = null;
      }
    }

    //シーズンイベント開催メッセージ
    private void SetAnnouncement(){
      if (m_progress == null) return;
      if (m_event == null) return;

      // The open flag is added only when IsAnnouncement returns false.
      if (m_event.IsAnnouncement()) return;
      SetPrefab("Prefab/RankingEvent/OpenFlag", m_announcementParent, false);
    }

    public void SetEventPeriod(string date)
    {
      if(m_eventGO != null)
      {
        // The object is shown first and hidden again if it has no Text child to hold the date.
        m_eventGO.SetActive(true);
        Text limitText = m_eventGO.GetComponentInChildren<Text>();
        if(limitText != null)
        {
          limitText.text = date;
        }
        else
        {
          m_eventGO.SetActive(false);
        }
      }
    }

    /// <summary>
    /// 報酬取得可能時に吹き出しアイコンを表示・非表示にする
    /// </summary>
    public void ShowStampIcon(bool flag){
      if (m_stampIconParent == null) return;
      // Each true call instantiates a balloon under the stamp parent; false removes every child
      // there.
      if(flag){
        var icon = Game.Assets.AssetBundlesStorehouse.GetInstance.GetGameObject("Prefab/McDonald'sUI/GetStampBalloon", m_stampIconParent.transform);
      }else{
        Core.UnityUtils.RemoveAllChildren(m_stampIconParent);
      }
    }
  }

}
