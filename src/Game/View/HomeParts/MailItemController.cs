/*
 * Builds the mail list. SetItems instantiates the mail row prefab once per MailVO under this
 * object, gives each row its mail, and routes the row's three button events through private relays
 * to the callbacks registered here. The relays read the controller's fields at click time, so
 * callbacks may be set before or after SetItems. CleanItem hands the tracked rows to
 * UnityUtils.DestroyAll. FilterItems is a separate helper that keeps the mails whose category type
 * equals the filter, in input order.
 */
using System;
using System.Collections.Generic;
using Game.Assets;
using Game.Common;
using Game.VO;
using UnityEngine;
using Core;

namespace Game.View.HomeParts
{

  public class MailItemController : MyMonoBehaviour
  {
    private System.Action<MailVO> m_onClickReceiveButton;
    private System.Action<MailVO> m_onClickUrlButton;
    private System.Action<MailVO> m_onCopy;
    private List<GameObject> m_items = new List<GameObject>();

    //メールのセット
    public void SetItems(List<MailVO> mailData)
    {
      // The prefab is fetched once per call, and rows are appended to m_items, so calling SetItems
      // twice without CleanItem leaves both sets of rows on screen.
      GameObject prefab = GetPrefab("Prefab/MailBox/NewMailItem");
      
      foreach (MailVO mail in mailData)
      {
        var go = GameObject.Instantiate(prefab);
        SetParent(go, gameObject.transform,false);
        SetSource(go, mail);
        m_items.Add(go);
      }
    }

    /// <summary>
    /// This compares GetCategoryType, not the GetMailType that MailItem uses for its buttons; if no
    /// mail matches, an empty list is returned.
    /// </summary>
    public List<MailVO> FilterItems(List<MailVO> mails, int filter)
    {
      List<MailVO> filterdMail = new List<MailVO>();
      foreach (MailVO mail in mails)
      {
        if(mail.GetCategoryType() == filter){
          filterdMail.Add(mail);
        }
      }

      return filterdMail;
    }

    public void SetOnClickReceiveButton(System.Action<MailVO> value)
    {
      m_onClickReceiveButton = value;
    }

    //URLボタン
    public void SetOnClickUrlButton(System.Action<MailVO> value)
    {
      m_onClickUrlButton = value;
    }

    public void SetOnCopy(Action<MailVO> value)
    {
      m_onCopy = value;
    }

    //データのセット
    private void SetSource(GameObject go, MailVO mail)
    {
      // Registering the controller's own relays, not the stored callbacks, lets callbacks set
      // later still reach rows that already exist.
      var item = GetComponent<MailItem>(go);
      item.SetMail(mail);
      item.SetOnClickReceiveButton(OnClickReceiveButton);
      item.SetOnClickUrlButton(OnClickUrlButton);
      item.SetOnCopy(OnCopy);
    }

    public void CleanItem()
    {
      UnityUtils.DestroyAll(m_items);
    }

    private void OnClickReceiveButton(MailVO mail)
    {
      SafePerform<MailVO>(m_onClickReceiveButton, mail);
    }

    private void OnClickUrlButton(MailVO mail)
    {
      SafePerform(m_onClickUrlButton, mail);
    }
    
    private void OnCopy(MailVO mail)
    {
      SafePerform(m_onCopy, mail);
    }
    
    
  }

}
