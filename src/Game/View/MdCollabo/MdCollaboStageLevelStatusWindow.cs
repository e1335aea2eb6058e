using UnityEngine;
using UnityEngine.UI;
using Game.Common;
using Game.VO;

namespace Game.View.MdCollabo {
  public class MdCollaboStageLevelStatusWindow : Game.Common.BasePopup {
    #region SerializeField
    [SerializeField]
    private Text          m_stageLevelText;

    [SerializeField]
    private Common.CountUp m_scoreText;
    [SerializeField]
    private Text          m_noScoreText;
    [SerializeField]
    private GameObject    m_upScore;
    [SerializeField]
    private Text          m_upScoreText;
    [SerializeField]
    private Text          m_coinText;
    [SerializeField]
    private Text          m_comboText;
    [SerializeField]
    private Text          m_perfectText;
    [SerializeField]
    private GameObject    m_back;
    [SerializeField]
    private GameObject    m_newRecord;
    #endregion

    private CollaboStageLevelStatusVO m_collaboStageLevelStatus;
    private CookingRecordVO           m_cookingRecord;

    #region CallbackHandle
    public static readonly string BACK_HANDLE    = "BACK_HANDLE";
    public static readonly string RANKING_HANDLE = "RANKING_HANDLE";
    public static readonly string NEXT_HANDLE    = "NEXT_HANDLE";
    #endregion CallbackHandle

    public static GameObject Build() {
      return BasePopup.Build("Prefab/EvdeViaUI/MdCollaboStageLevelStatusWindow", new BasePopup.Param(true, false, false));
    }

    public void SetCookingRecord(CookingRecordVO value) {

      m_cookingRecord = value;
    }

    public void SetStageLevelStatus(CollaboStageLevelStatusVO value) {

      m_collaboStageLevelStatus = value;
    }

    public void Open() {

      SetActive(m_newRecord, false);

      UpdateUI();
    }

    /// <summary>
    /// The base method is not called; the open animation is paused and the score count-up starts
    /// instead.
    /// </summary>
    protected override void FinishedOpenAnimation() {

      PauseOpenAnimation();
      StartNewRecordAnimation();
    }

    private void StartNewRecordAnimation() {

      if (m_cookingRecord == null) {
        return;
      }
      if (m_collaboStageLevelStatus == null) {
        return;
      }

      // The count-up runs only when the new result beats the stored score.
      if (m_collaboStageLevelStatus.GetScore() >= m_cookingRecord.GetResultScore()) {
        return;
      }

      if(m_scoreText == null) {
        return;
      }

      // Counts from the old best up to the new score, and the difference is shown as the gain.
      m_scoreText.SetDefaultNum(m_collaboStageLevelStatus.GetScore());
      m_scoreText.SetNum(m_cookingRecord.GetResultScore());
      m_scoreText.SetFinished(OnFinishCountUp);
      m_scoreText.StartCountUp();

      var upScore = m_cookingRecord.GetResultScore() - m_collaboStageLevelStatus.GetScore();
      SetText(m_upScoreText , upScore);
      SetActive(m_upScore , true);
    }

    private void OnFinishCountUp() {

      SetActive(m_newRecord, true);
    }

    private void UpdateUI() {

      UpdateStageLevelStatus();

      // The back button is shown only when viewing a level with no new cooking result.
      SetActive(m_back, m_cookingRecord == null);
    }

    private void UpdateStageLevelStatus() {

      if (m_collaboStageLevelStatus == null) {
        return;
      }

      if (m_cookingRecord == null) {
        SetScore(m_collaboStageLevelStatus.GetScore());
        SetText(m_coinText, m_collaboStageLevelStatus.GetCoin());
        SetText(m_comboText, m_collaboStageLevelStatus.GetCombo());
        SetText(m_perfectText, m_collaboStageLevelStatus.GetPerfect());
      } else {
        // With a new result, the stored score is shown without the no-score text, because the
        // count-up will raise it.
        SetScore(m_collaboStageLevelStatus.GetScore(), false);
        // Each stat shows the better of the new result and the stored best.
        SetText(m_coinText, Mathf.Max(m_cookingRecord.GetSales(), m_collaboStageLevelStatus.GetCoin()));
        SetText(m_comboText, Mathf.Max(m_cookingRecord.GetMaxCombo(), m_collaboStageLevelStatus.GetCombo()));
        SetText(m_perfectText, Mathf.Max(m_cookingRecord.GetPerfectCount(), m_collaboStageLevelStatus.GetPerfect()));
      }
      SetText(m_stageLevelText, m_collaboStageLevelStatus.GetLevel());
    }
    
    private void SetScore(int value, bool useNoScoreText = true) {
      SetActive(m_scoreText, false);
      SetActive(m_noScoreText, false);
      if (m_scoreText != null) {
        m_scoreText.SetDefaultNum(value);
      }
      SetActive(m_scoreText, true);
      // A score of zero or less shows the no-score label in place of the number.
      if (useNoScoreText && value <= 0) {
        SetActive(m_scoreText , false);
        SetActive(m_noScoreText , true);
      }
    }

    public void OnRanking() {
      PlaySe(Core.SoundManager.Se.Tap);
      SafePerformButton(RANKING_HANDLE);
    }

    public void OnNext() {
      PlaySe(Core.SoundManager.Se.Tap);
      if (SafePerformButton(NEXT_HANDLE)) {
        StartCloseAnimation();
      }
    }

    public void OnBack() {
      PlaySe(Core.SoundManager.Se.Tap);
      if (SafePerformButton(BACK_HANDLE)) {
        StartCloseAnimation();
      }
    }
  }
}
