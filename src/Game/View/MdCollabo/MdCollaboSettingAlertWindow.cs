/*
 * Shows a popup asking the player to turn on location or Bluetooth, and reports which button
 * closed it. The opener calls Build, then SetType to pick the message and SetButton to pick the
 * button row. Each button plays its sound and closes the popup with YES_HANDLE or NO_HANDLE as the
 * result.
 */
using UnityEngine;
using Core;
using Game.Common;
using Game.Scene;
using Game.VO;
using Game.Model;

namespace Game.View.MdCollabo
{
  public class MdCollaboSettingAlertWindow : BasePopup
  {
    public enum Type
    {
      Location,
      Bluetooth,
    }

    [SerializeField]
    GameObject m_location;

    [SerializeField]
    GameObject m_bluetooth;

    [SerializeField]
    GameObject m_yesNo;

    [SerializeField]
    GameObject m_No;

    // ==================== YES NO を押しました！ ====================
    public static readonly string YES_HANDLE = "YES_HANDLE";
    /// <summary>
    /// Closing passes one of these two strings, so a listener tells the two buttons apart by
    /// comparing the result against these fields.
    /// </summary>
    public static readonly string NO_HANDLE = "NO_HANDLE";
    // ==================== プレファブを取ってくるメソッド ====================
    public static GameObject Build()
    {
      return Build("Prefab/EvdeVia'sUI/SettingAlertWindow", new Param(true, false, false));
    }

    // ==================== プレファブが開いた時    ====================
    protected override void FinishedOpenAnimation()
    {
      base.FinishedOpenAnimation();
      // 　SEを入れる
      PlaySe(SoundManager.Se.General_se_019);
    }
    
    public void SetType(Type type)
    {
      // Exactly one of the two message objects stays active, since the enum has only these two
      // values.
      SetActive(m_location, type == Type.Location);
      SetActive(m_bluetooth, type == Type.Bluetooth);
    }
    
    public void SetButton(bool yesNo)
    {
      SetActive(m_yesNo, yesNo);
      SetActive(m_No, !yesNo);
    }
    
    public void OnYes()
    {
      PlaySe(SoundManager.Se.Tap);
      // YESが押される
      Close(YES_HANDLE, true, true);
    }

    public void OnNo()
    {
      PlaySe(SoundManager.Se.Cancel);
      // NOが押される
      Close(NO_HANDLE, true, true);
    }
  }
}
