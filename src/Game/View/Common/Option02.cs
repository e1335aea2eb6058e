using UnityEngine;
using UnityEngine.EventSystems;


using Core;
using Game.Lib;
using Game.Scene;
using Game.Common;

namespace Game.View.Common {
  /// <summary>
  /// オプション画面
  /// </summary>
  public class Option02 : BasePopup {
    private MyMonoBehaviour.CallbackWithString m_onWebView;
    private MyMonoBehaviour.Callback m_onSupport;
    private string m_termsUrl = string.Empty;
    private string m_supportUrl = string.Empty;
    private string m_creditsUrl = string.Empty;
    private string m_copyRights = string.Empty;

    public static GameObject Build() {
      return BasePopup.Build("Prefab/Option/NewOption_02", new BasePopup.Param(true, false, false));
    }

    public void SetOnWebView(MyMonoBehaviour.CallbackWithString value) {
      m_onWebView = value;
    }

    public void SetOnSupport(MyMonoBehaviour.Callback v) {
      m_onSupport = v;
    }

    public Option02() {

    }

    protected override void Initialize() {
      SetBackButton(new MyMonoBehaviour.Callback(OnClose));
    }

    /// <summary>
    /// Each URL stays empty until Option.OnOther calls this method right after Build.
    /// </summary>
    public void SetUrls(string terms, string support, string credits, string copyRights) {
      m_termsUrl = terms;
      m_supportUrl = support;
      m_creditsUrl = credits;
      m_copyRights = copyRights;
    }

    public void OnUserPolicy() {
      if(m_onWebView != null) {
        // Nothing opens if the web-view callback was never set, but the tap sound still plays.
        m_onWebView(m_termsUrl);
      }
      SoundManager.getInstance.PlaySe(SoundManager.Se.Tap);
    }

    public void OnCopyright() {
      if(m_onWebView != null) {
        m_onWebView(m_copyRights);
      }
      SoundManager.getInstance.PlaySe(SoundManager.Se.Tap);
    }

    public void OnCredit() {
      if(m_onWebView != null) {
        m_onWebView(m_creditsUrl);
      }
      SoundManager.getInstance.PlaySe(SoundManager.Se.Tap);
    }

    public void OnHelp() {
      // SafePerform runs the support callback, which Option uses to load the tag before showing
      // the support page.
      MyMonoBehaviour.SafePerform(m_onSupport);
      SoundManager.getInstance.PlaySe(SoundManager.Se.Tap);
    }

    public void OnClose() {
      Close(true, true);
      SoundManager.getInstance.PlaySe(SoundManager.Se.Cancel);
    }
  }
}
