using UnityEngine;
using UnityEngine.UI;
using Game.VO;

namespace Game.View.MdCollabo {
  public class MdCollaboSelectLevelButton : Game.Common.MyMonoBehaviour {

    #region SerializeField
    [SerializeField]
    private GameObject m_stampedDish;
    [SerializeField]
    private GameObject m_notStampedDish;
    [SerializeField]
    private GameObject m_present_off;
    [SerializeField]
    private GameObject m_present_on;
    [SerializeField]
    private GameObject m_gem_off;
    [SerializeField]
    private GameObject m_gem_on;
    [SerializeField]
    private GameObject m_coin_off;
    [SerializeField]
    private GameObject m_coin_on;
    [SerializeField]
    private Text       m_text;
    [SerializeField]
    private GameObject m_humburger;
    [SerializeField]
    private GameObject m_clearedPrefab;
    #endregion

    private int m_level;

    private CollaboRewardMasterVO m_collaboRewardMaster;

    private FoodstuffMasterVO m_foodStuff;

    private CollaboStageLevelStatusVO m_collaboStageLevel;

    private System.Action<int> m_onSelect;

    private bool m_isClear = false;

    private bool m_isStamped = false;

    private bool m_canPlay = false;

    //  初期化
    public void Initialize () {

      // Children are shifted on every call, so calling this repeatedly for an odd level moves them
      // up by a further 95 each time.
      ResetPosition();

      // Clear state is applied last and overrides the reward or no-reward dish.
      if(m_collaboRewardMaster == null) {
        //　報酬データが無い時
        ShowNoRewardDish();
      } else {
        //　報酬データが有る時
        ShowRewardDish();
      }

      //　ハンバーガーがクリアしてるか
      ShowClearDish();
    }

    private void SetHumburger(FoodstuffMasterVO food) {
      
      if(food == null) {
        SetActive(m_humburger, false);
        return;
      }
      loadEmergeFood();
    }

    public void SetLevel(int level) {

      m_level = level;
    }

    public void SetIsStamped(bool isStamp) {
      m_isStamped = isStamp;
    }

    //  報酬のデータ
    public void SetCollaboRewardMaster(CollaboRewardMasterVO collaboReward) {

      m_collaboRewardMaster = collaboReward;
    }

    //  挑戦状態
    public void SetCollaboStageLevelStatus(CollaboStageLevelStatusVO stageLevel) {

      m_collaboStageLevel = stageLevel;
    }

    public void SetFoodStuff(FoodstuffMasterVO foodstuff) {

      m_foodStuff = foodstuff;
    }

    public void SetOnSelect(System.Action<int> callback) {

      m_onSelect = callback;
    }

    public void SetButtonEnable(bool isOpen) {

      m_canPlay = isOpen;
      var button = gameObject.GetComponent<Button>();
      if (button == null) {
        return;
      }
      button.enabled = m_canPlay;
    }

    public void SetIsCleared(bool isClear) {

      m_isClear = isClear;
    }

    private void SetText() {

      if (m_collaboRewardMaster == null) {
        return;
      }
      // The quantity is shown only for gem or coin rewards; lottery tickets show an icon with no
      // number.
      if (m_collaboRewardMaster.IsRewardTypeGem() || m_collaboRewardMaster.IsRewardTypeCoin()) {
        SetText(m_text, m_collaboRewardMaster.GetRewardQuantity());
        SetActive(m_text, true);
      }
    }

    //  報酬データが無い時の表示
    private void ShowNoRewardDish() {

      if(m_isStamped) {
        SetActive(m_stampedDish, true);
        SetActive(m_present_on, false);
        SetActive(m_gem_on, false);
        SetActive(m_coin_on, false);
        SetActive(m_text, false);
        SetHumburger(m_foodStuff);

        // The Button component is required here; without it this line throws.
        gameObject.GetComponent<Button>().enabled = m_canPlay;
      }
      else {
        SetActive(m_notStampedDish, true);
        SetActive(m_present_off, false);
        SetActive(m_gem_off, false);
        SetActive(m_coin_off, false);
        SetActive(m_text, false);

        SetHumburger(m_foodStuff);
      }
    }
    
    //  報酬データが有る時の表示
    private void ShowRewardDish() {

      if(m_isStamped) {
        SetActive(m_stampedDish, true);
        SetActive(m_notStampedDish, false);
        SetActive(m_present_on, m_collaboRewardMaster.IsRewardTypeLotteryTicket());
        SetActive(m_gem_on    , m_collaboRewardMaster.IsRewardTypeGem());
        SetActive(m_coin_on   , m_collaboRewardMaster.IsRewardTypeCoin());
        SetText();

        SetHumburger(m_foodStuff);

        gameObject.GetComponent<Button>().enabled = m_canPlay;
      } else {
        SetActive(m_stampedDish, false);
        SetActive(m_notStampedDish, true);
        SetActive(m_present_off, m_collaboRewardMaster.IsRewardTypeLotteryTicket());
        SetActive(m_gem_off    , m_collaboRewardMaster.IsRewardTypeGem());
        SetActive(m_coin_off   , m_collaboRewardMaster.IsRewardTypeCoin());
        SetText();

        SetHumburger(m_foodStuff);
      }
    }

    //　クリア表示
    private void ShowClearDish() {

      if(m_isClear) {
        SetActive(m_stampedDish, true);
        SetActive(m_notStampedDish, false);
        SetActive(m_clearedPrefab, true);
        SetActive(m_present_on, false);
        SetActive(m_gem_on    , false);
        SetActive(m_coin_on   , false);
        SetActive(m_text, false);

        SetActive(m_humburger, false);
      }
      // This runs even when the level is not cleared, so the button's enabled state always follows
      // m_canPlay.
      Core.UnityUtils.GetComponent<Button>(gameObject, false).enabled = m_canPlay;
    }

    private void ResetPosition() {
      // Odd levels are raised by 95 to stagger the buttons; even levels stay where they are.
      AddOffsetY(m_level % 2 == 0 ? 0: 95);
    }

    private void AddOffsetY(float offset) {
      foreach (Transform child in transform) {
        var v = child.localPosition;
        v.y += offset;
        child.localPosition = v;
      }
    }

    private void loadEmergeFood() {

      var master = m_foodStuff;

      if(master == null) {
        return;
      }

      SetPrefab(GethumburgerPrefabPath(), m_humburger);
    }

    private string GethumburgerPrefabPath() {

      if(m_isStamped) {
        // The _01 suffix is used when stamped and _00 when not, for example EmergeFood_<code>_01.
        return "Prefab/EvdeViaUI/SelectLevel/EmergeFood_" + m_foodStuff.GetCode() + "_01";
      } else {
        return "Prefab/EvdeViaUI/SelectLevel/EmergeFood_" + m_foodStuff.GetCode() + "_00";
      }
    }

    //  クリック
    public void OnClick() {
      if (m_onSelect == null) {
        return;
      }
      PlaySe(Core.SoundManager.Se.Tap);
      SafePerform(m_onSelect, m_level);
    }

    public GameObject GetButtonGameObject() {

      // Returns the stamped dish, not the object that holds the Button.
      return m_stampedDish;
    }

    public void UpdateButton() {

      SetIsStamped(true);
      UpdateDish();
    }

    public void UpdateClearedButton() {
      SetIsCleared(true);

      UpdateDish();
    }

    public void SetNotStampButton() {

      SetActive(m_stampedDish, false);
      SetActive(m_notStampedDish, true);
      SetText();

      SetHumburger(m_foodStuff);

      // The dish, text and food are updated before this check, so levels without a reward still
      // switch to the unstamped look.
      if (m_collaboRewardMaster == null) {
        return;
      }

      SetActive(m_present_off, m_collaboRewardMaster.IsRewardTypeLotteryTicket());
      SetActive(m_gem_off, m_collaboRewardMaster.IsRewardTypeGem());
      SetActive(m_coin_off, m_collaboRewardMaster.IsRewardTypeCoin());
    }

    /// <summary>
    /// Precedence is cleared first, then reward, then foodstuff; with none of them set, only the
    /// dish state changes.
    /// </summary>
    private void UpdateDish() {

      SetActive(m_stampedDish, m_isStamped);
      SetActive(m_notStampedDish, !m_isStamped);

      if (m_isClear) {
        ShowClearDish();
        return;
      }

      if(m_collaboRewardMaster != null) {
        ShowRewardDish();
        return;
      }

      if(m_foodStuff != null) {
        ShowNoRewardDish();
        return;
      }
    }
  }
}
