/*
 * Shows the coins and gems just received from mail. Build instantiates the window prefab, the
 * caller passes a MailReceivedVO through SetMailReceivedVO, and Open plays the open animation and
 * reveals the coin, gem or combined panel with the amounts. SetMailReceivedVO must come before
 * Open, because ShowReceivedBox reads m_received without a null check. OnClose fires CLOSE_HANDLE
 * and then closes at once when there is no window animation, or re-enables the animation so that
 * FinishedCloseAnimation closes the window afterwards.
 */
using UnityEngine;
using UnityEngine.UI;
using Game.Common;

namespace Game.View.HomeParts
{
  /// <summary>
  /// 新メニュー通知欄のメールボックス受け取り時のポップアップ
  /// </summary>
  public class ReceivedMailWindow : BasePopup
  {
    #region Constant
    public static readonly string CLOSE_HANDLE = "CLOSE_HANDLE";
    #endregion

    #region Serialize
    [SerializeField]
    GameObject m_contentMoney;
    [SerializeField]
    GameObject m_contentMoneyAndGem;
    [SerializeField]
    GameObject m_contentGem;
    [SerializeField]
    Text[] m_moneyNums;
    [SerializeField]
    Text[] m_gemNums;
    #endregion

    #region Member
    Game.VO.MailReceivedVO m_received;
    #endregion


    #region Public Method
    //プレハブ生成
    public static GameObject Build()
    {
      return Build("Prefab/MailBox/ReceivedMailWindow", new Param(true, false));
    }

    public void Open()
    {
      PlayOpenAnimation();
      ShowReceivedBox();
    }

    public void SetMailReceivedVO(Game.VO.MailReceivedVO v)
    {
      m_received = v;
    }

    void ShowReceivedBox()
    {
      // All three panels are hidden first, so a contents type outside the three cases leaves none
      // visible.
      SetActive(m_contentMoney, false);
      SetActive(m_contentGem, false);
      SetActive(m_contentMoneyAndGem, false);

      switch (m_received.GetMailReceivedContents())
      {
        case Game.VO.MailReceivedVO.MailReceivedContentsType.MONEY:
          SetActive(m_contentMoney, true);
          break;
        case Game.VO.MailReceivedVO.MailReceivedContentsType.GEM:
          SetActive(m_contentGem, true);
          break;
        case Game.VO.MailReceivedVO.MailReceivedContentsType.MONEY_AND_GEM:
          SetActive(m_contentMoneyAndGem, true);
          break;
      }

      // Every money text, in every panel, gets the same coin count, so whichever panel is active
      // shows the right amount.
      foreach (var t in m_moneyNums)
      {
        SetText(t, m_received.GetCoin());
      }

      foreach (var t in m_gemNums)
      {
        SetText(t, m_received.GetGem());
      }
    }

    protected override void FinishedOpenAnimation()
    {
      // The animation is stopped and disabled once opening ends; OnClose re-enables it to run the
      // close part.
      if (null == m_windowAnimation)
      {

        return;
      }
      m_windowAnimation.Stop();
      m_windowAnimation.enabled = false;
    }
    public void OnClose()
    {
      PlaySe(Core.SoundManager.Se.Cancel);

      if (m_windowAnimation == null)
      {
        // The handle fires before Close, so listeners run while the window still exists.
        SafePerformButton(CLOSE_HANDLE);
        Close();
      }
      else
      {
        SafePerformButton(CLOSE_HANDLE);
        m_windowAnimation.enabled = true;
      }
    }

    protected override void FinishedCloseAnimation()
    {
      Close();
    }
    #endregion
  }
}
