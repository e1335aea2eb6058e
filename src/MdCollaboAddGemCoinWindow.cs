using UnityEngine;
using UnityEngine.UI;
using Game.Common;
using Game.VO;

public class MdCollaboAddGemCoinWindow : Game.Common.BasePopup {

  public static readonly string OK_HANDLE = "OK_HANDLE";

  #region SerializeField
  [SerializeField]
  private Text          m_title;

  [SerializeField]
  private Text          m_rewardNumberText;

  [SerializeField]
  private Text          m_descriptionText;

  [SerializeField]
  private Text          m_conditionText;

  [SerializeField]
  private GameObject    m_gem;

  [SerializeField]
  private GameObject    m_coin;

  #endregion

  CollaboRewardMasterVO m_reward;

  string m_description = string.Empty;

  public static GameObject Build() {
    return BasePopup.Build("Prefab/EvdeViaUI/AddGemCoinWindow", new BasePopup.Param(true, false, false));
  }

  public void SetMdCollaboReward(CollaboRewardMasterVO reward) {

    m_reward = reward;
  }

  /// <summary>
  /// Exactly one of the gem and coin icons is shown; any reward that is not a gem is treated as
  /// coin.
  /// </summary>
  private void SetReward(bool isGem) {

    SetActive(m_gem , isGem);
    SetActive(m_coin , !isGem);

    if (isGem) {
      m_description = "ジェム";
    } else {
      m_description = "コイン";
    }

    SetTitle(m_description);

    // The quantity and unit are joined and then substituted into the format string already on the
    // label.
    var value = m_reward.GetRewardQuantity() + m_description;
    // The format is read from the label's current text, so a second call finds no placeholder left
    // to fill.
    m_descriptionText.text = string.Format(m_descriptionText.text , value);
  }

  private void SetTitle(string title) {
    m_title.text = string.Format(m_title.text, title);
  }

  private void SetConditionText() {

    m_conditionText.text = string.Format(m_conditionText.text , m_reward.GetLevel());
  }

  private void SetRewardNumber() {

    SetText(m_rewardNumberText , m_reward.GetRewardQuantity());
  }

  /// <summary>
  /// SetMdCollaboReward must be called first, because every step here reads m_reward.
  /// </summary>
  public void Init() {
    SetReward(m_reward.IsRewardTypeGem());
    SetConditionText();
    SetRewardNumber();
  }

  public void OnClose() {
    PlaySe(Core.SoundManager.Se.Tap);
    StartCloseAnimation();
  }

  protected override void FinishedCloseAnimation() {
    // Closing reports OK_HANDLE only after the close animation has finished.
    Close(OK_HANDLE, true, true);
  }

}
