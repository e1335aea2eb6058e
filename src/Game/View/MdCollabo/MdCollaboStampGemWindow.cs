/*
 * Shows a stamp count and a gem amount in a popup that plays a result sound once opened and closes
 * with OK_HANDLE when its button is pressed. Call SetStamp and SetGem after Build to fill the two
 * texts.
 */
using UnityEngine;
using UnityEngine.UI;
using Core;
using Game.Common;
using Game.Scene;
using Game.VO;
using Game.Model;

namespace Game.View.MdCollabo
{
	// -zk_001- スタンプ進捗を知らせるポップアップ。
  public class MdCollaboStampGemWindow : BasePopup
  {
    [SerializeField]
    Text m_num;

    [SerializeField]
    Text m_text;

    // ==================== 押したボタンの種類を送る命令 ====================
    public static readonly string OK_HANDLE = "OK_HANDLE";
    // ==================== プレファブを取ってくるメソッド ====================
    public static GameObject Build()
    {
      return Build("Prefab/EvdeVia'sUI/StampGemWindow", new Param(true, false, false));
    }
    
    /// <summary>
    /// Closing passes OK_HANDLE so listeners can recognise the OK button.
    /// </summary>
    public void OnClose()
    {
      PlaySe(SoundManager.Se.Tap);
      // OKが押される
      Close(OK_HANDLE, true, true);
    }

    // ==================== プレファブが開いた時    ====================
    protected override void FinishedOpenAnimation()
    {
      base.FinishedOpenAnimation();
      // 　SEを入れる
      PlaySe(SoundManager.Se.Result_se_003);
    }
    
    public void SetStamp(int stamp)
    {
      SetText(m_num, stamp);
    }

    public void SetGem(int gem)
    {
      SetText(m_text, gem);
    }
  }
}
