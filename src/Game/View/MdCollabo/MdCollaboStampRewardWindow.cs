using UnityEngine;
using Game.Common;
using UnityEngine.UI;
using Game.VO;

namespace Game.View.MdCollabo {
  public class MdCollaboStampRewardWindow : BasePopup {

    public static readonly string OK_HANDLE = "OK_HANDLE";

    #region SerializeField

    [SerializeField]
    private Text m_stampNumber;

    [SerializeField]
    private Text m_rewardNumber;

    [SerializeField]
    private GameObject m_coin;

    [SerializeField]
    private GameObject m_gem;

    #endregion

    private CollaboRewardMasterVO m_collaboReward;

    public static GameObject Build() {
      return BasePopup.Build("Prefab/EvdeViaUI/StampRewardWindow", new BasePopup.Param(true, false, false));
    }

    public void OnClose() {
      // SE再生
      PlaySe(Core.SoundManager.Se.Tap);
      StartCloseAnimation();
    }

    protected override void FinishedOpenAnimation() {
      base.FinishedOpenAnimation();
      // The result sound plays once the open animation has finished.
      PlaySe(Core.SoundManager.Se.Result_se_003);
    }

    protected override void FinishedCloseAnimation() {
      Close(OK_HANDLE, true, true);
    }

    private void SetStamp(int stamp) {

      SetText(m_stampNumber, stamp);
    }

    private void SetGem(int gem) {

      SetActive(m_gem, true);
      SetText(m_rewardNumber, gem);
    }

    private void SetCoin(int coin) {

      SetActive(m_coin , true);
      SetText(m_rewardNumber, coin);
    }

    public void SetCollaboRewardMaster(CollaboRewardMasterVO reward) {

      // This must be set before Initialize, which reads it without a null check.
      m_collaboReward = reward;
    }

    public void Initialize() {

      // The stamp count shown is the reward's level.
      SetStamp(m_collaboReward.GetLevel());

      // Any reward that is not a gem shows the coin icon; neither icon is hidden first, so this
      // expects a fresh window.
      if (m_collaboReward.IsRewardTypeGem()) {

        SetGem(m_collaboReward.GetRewardQuantity());
      } else {
        SetCoin(m_collaboReward.GetRewardQuantity());
      }
    }
  }
}
