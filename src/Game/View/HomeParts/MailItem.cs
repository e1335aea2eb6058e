/*
 * Renders one mail row. SetMail stores a MailVO and at once fills the title, body, gem and coin
 * amounts, the new badge and the deadline text, then chooses which of the receive, URL and copy
 * buttons to show from the mail type. The mail type also picks between the receive wording and the
 * display-only wording for the deadline. Each button handler plays a tap sound and passes the
 * stored mail to the callback registered through the matching setter, so the setters should run
 * before the player can tap.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Core;
using Game.VO;

namespace Game.View.HomeParts
{
  public class MailItem : Game.Common.MyMonoBehaviour
  {

    [SerializeField]
    private Text m_title;
    [SerializeField]
    private Text m_body;
    [SerializeField]
    private GameObject m_gem;
    [SerializeField]
    private Text m_gemNum;
    [SerializeField]
    private GameObject m_coin;
    [SerializeField]
    private Text m_coinNum;
    [SerializeField]
    private LocalizeText m_limitText;
    [SerializeField]
    private GameObject m_newIcon;
    [SerializeField]
    private GameObject m_urlButton;
    [SerializeField]
    private GameObject m_itemReceiveButton;
    [SerializeField]
    private GameObject m_copyButton;
    [SerializeField]
    private Text m_copyText;


    private MailVO m_mail;
    private Action<MailVO> m_onClickReceiveButton;
    private Action<MailVO> m_onClickUrlButton;
    private Action<MailVO> m_onCopy;

    //期限　テキスト
    private string m_localizeLimitReceiveDateKey = "EVENT_689_UKETORIKIGENATO0NICHI"; //受け取り
    private string m_localizeLimitReceiveTimeKey = "EVENT_691_UKETORIKIGENATO0"; //受け取り
    private string m_localizeLimitDisplayDateKey = "EVENT_690_HYOJIKIGENATO0NICHI"; //表示
    private string m_localizeLimitDisplayTimeKey = "EVENT_692_HYOJIKIGENATO0"; //表示

    //期限
    private void SetTextLimitTime()
    {
      // Type 2 is the reward-receiving mail; every other type gets the display-only deadline
      // wording.
      int category = m_mail.GetMailType();
      if (category == 2)
      {
        //報酬受け取り
        if (m_mail.GetLimitDate() == 0) SetText(m_limitText, m_localizeLimitReceiveTimeKey, m_mail.GetLimitHours()); //何時間表示
        else SetText(m_limitText, m_localizeLimitReceiveDateKey, m_mail.GetLimitDate());
      }
      else
      {
        //表示のみ
        if (m_mail.GetLimitDate() == 0) SetText(m_limitText, m_localizeLimitDisplayTimeKey, m_mail.GetLimitHours()); //何時間表示
        else SetText( m_limitText,  m_localizeLimitDisplayDateKey, m_mail.GetLimitDate());
      }
    }

    //メールの表示
    private void UpdateUI()
    {
      // A null mail leaves whatever the row showed before.
      if (m_mail == null) return;

      int category = m_mail.GetMailType();
      
      SetText(m_title, m_mail.GetTitle());
      // The body stores line breaks as the two characters backslash and n; turning them into real
      // newlines lets the Text component break lines where the sender intended.
      SetText(m_body, m_mail.GetBody().Replace("\\n", "\n"));
      SetText(m_gemNum, m_mail.GetGem());
      SetText(m_coinNum, m_mail.GetCoin());
      SetActive(m_newIcon, m_mail.isNew());
      SetTextLimitTime();
      SetText(m_copyText, "当選ID確認");

      // The gem and coin blocks are toggled separately, so a mail can show either, both or
      // neither.
      SetActive(m_gem, m_mail.ExistGem());
      SetActive(m_coin, m_mail.ExistCoin());
      
      // Type 2 shows only the receive button, type 3 only the URL button, type 4 the URL and copy
      // buttons, and any other type hides all three.
      if (category == 2)
      {
        SetActive(m_itemReceiveButton, true);SetActive(m_urlButton, false);
        SetActive(m_copyButton, false);
      }
      else if(category == 3)
      {
        SetActive(m_itemReceiveButton, false);SetActive(m_urlButton, true);
        SetActive(m_copyButton, false);
      }
      else if(category == 4)
      {
        SetActive(m_urlButton, true);
        SetActive(m_copyButton, true);
        SetActive(m_itemReceiveButton, false);
      }
      else
      {
        SetActive(m_itemReceiveButton, false);SetActive(m_urlButton, false);
        SetActive(m_copyButton, false);
      }
    }

    
    //メール設定
    public void SetMail(MailVO mail)
    {
      m_mail = mail;
      UpdateUI();
    }

    //メール受け取りボタン
    public void SetOnClickReceiveButton(Action<MailVO> value)
    {
      m_onClickReceiveButton = value;
    }

    //URLボタン
    public void SetOnClickUrlButton(Action<MailVO> value)
    {
      m_onClickUrlButton = value;
    }
    
    public void SetOnCopy(Action<MailVO> value)
    {
      m_onCopy = value;
    }

    public void OnClickReceiveButton()
    {
      SoundManager.getInstance.PlaySe(SoundManager.Se.Tap);
      
       SafePerform<MailVO>(m_onClickReceiveButton, m_mail);
    }

    public void OnClickURLButton()
    {
      SoundManager.getInstance.PlaySe(SoundManager.Se.Tap);

      SafePerform(m_onClickUrlButton, m_mail);
    }

    public void OnCopy()
    {
      SoundManager.getInstance.PlaySe(SoundManager.Se.Tap);

      SafePerform(m_onCopy, m_mail);
    }

    //閉じる
    private void Close()
    {
      GameObject.Destroy(gameObject);
    }
  }

}
