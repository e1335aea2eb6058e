/*
 * Option01 is the first option popup. It stores the callbacks handed in by Option and forwards
 * button taps to them with a tap sound, while the Facebook button goes through the base class's
 * keyed listeners using the two handle strings. It also ties the BGM and SE sliders to
 * SoundManager, shows each volume as a step out of 10, and saves the volume on close. Initialize
 * sets the back button, applies the stored link flag to the button label and loads the slider
 * values, and slider events are ignored until that load is done.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


using Core;
using Game.Lib;
using Game.Model;
using Game.Scene;
using Game.Common;
using Game.VO;

namespace Game.View.Common {
  /// <summary>
  /// オプション画面
  /// </summary>
  public class Option01 : BasePopup {
    /// <summary>
    /// These strings are the keys of Option.ShowOption's listener dictionary, and Call with one of
    /// them runs the handler registered under it.
    /// </summary>
    public static readonly string SIGNIN_FACEBOOK_HANDLE = "SIGNIN_FACEBOOK_HANDLE";
    public static readonly string SIGNOUT_FACEBOOK_HANDLE = "SIGNOUT_FACEBOOK_HANDLE";

    [SerializeField]
    private LocalizeText m_fbButtonText;
    [SerializeField]
    private Text m_bgmVolumeText;
    [SerializeField]
    private Text m_seVolumeText;
    [SerializeField]
    private Slider m_bgmVolumeSlider;
    [SerializeField]
    private Slider m_seVolumeSlider;

    // 内部データ
    private MyMonoBehaviour.Callback m_onProfile;
    private MyMonoBehaviour.Callback m_onGem;
    private MyMonoBehaviour.Callback m_onOther;
    private MyMonoBehaviour.Callback m_backTitle;
    private MyMonoBehaviour.CallbackWithString m_onWebview;

    /// <summary>
    /// Stays false until InitSound has set both sliders, so change handlers that fire while the
    /// values are being assigned return without writing back to SoundManager.
    /// </summary>
    private bool m_soundInitialized; // 音づけスライダーを初期化しているかのフラグ
    private bool m_isLinkFacebook;
    /// <summary>
    /// -1 never equals a computed step (0 to 10), so the first update always writes the label.
    /// </summary>
    private int m_bgmVolume = -1;
    private int m_seVolume = -1;
    private string m_infomationUrl = string.Empty;

    public static GameObject Build() {
      return BasePopup.Build("Prefab/Option/NewOption_01", new BasePopup.Param(true, false, false));
    }

    public void SetOnProfile(MyMonoBehaviour.Callback value) {
      m_onProfile = value;
    }

    public void SetOnGem(MyMonoBehaviour.Callback value) {
      m_onGem = value;
    }

    public void SetOnOther(MyMonoBehaviour.Callback value) {
      m_onOther = value;
    }

    public void SetBackTitle(MyMonoBehaviour.Callback v) {
      m_backTitle = v;
    }

    public void SetWebview(MyMonoBehaviour.CallbackWithString v) {
      m_onWebview = v;
    }

    public void SetInfomationUrl(string url) {
      m_infomationUrl = url;
    }

    protected override void Initialize() {
      SetBackButton(new MyMonoBehaviour.Callback(OnClose));
      UpdatefbButton(m_isLinkFacebook);
      InitSound();
    }

    public void SetIsLinkFacebook(bool value) {
      m_isLinkFacebook = value;
      UpdatefbButton(m_isLinkFacebook);
    }

    private void UpdatefbButton(bool isLoggedIn) {
      // Chooses between two localization keys depending on whether the account is linked.
      SetText(m_fbButtonText, isLoggedIn ? "COMMON_20_SAINAUTO" : "COMMON_19_SAININ");
    }

    private void InitSound() {
      if(m_bgmVolumeSlider != null) {
        m_bgmVolumeSlider.value = SoundManager.getInstance.GetBgmVolume();
        UpdateBgmVolumeText();
      }
      if(m_seVolumeSlider != null) {
        // SE volume is read and written directly on m_config, while BGM goes through GetBgmVolume
        // and SetBgmVolume.
        m_seVolumeSlider.value = SoundManager.getInstance.m_config.seVolume;
        UpdateSeVolumeText();
      }
      m_soundInitialized = true;
    }

    private void UpdateBgmVolumeText() {
      if(m_bgmVolumeText != null) {
        // 音量値の計算
        int volumeValue = 0;
        if(m_bgmVolumeSlider.value > 0.0f) {
          // Step 0 is shown only when the slider is exactly 0, and any other value maps to 1
          // through 10. With maxValue 1, 0.5 gives (int)4.5+1 = 5, 0.01 gives 1, and 1.0 gives 10.
          volumeValue = (int)(m_bgmVolumeSlider.value * (9.0f / m_bgmVolumeSlider.maxValue)) + 1;
        }

        // The label is rewritten only when the step changes, not on every slider event.
        if(m_bgmVolume != volumeValue) {
          m_bgmVolumeText.text = string.Format("{0}/10", volumeValue);
          m_bgmVolume = volumeValue;
        }
      }
    }

    private void UpdateSeVolumeText() {
      if(m_seVolumeText != null) {
        // 音量値の計算
        int volumeValue = 0;
        if(m_seVolumeSlider.value > 0.0f) {
          // Uses the same 0-to-10 mapping as the BGM label.
          volumeValue = (int)(m_seVolumeSlider.value * (9.0f / m_seVolumeSlider.maxValue)) + 1;
        }
        if(m_seVolume != volumeValue) {
          m_seVolumeText.text = string.Format("{0}/10", volumeValue);
          m_seVolume = volumeValue;
        }
      }
    }

    /// <summary>
    /// BGMのスライダー変更が発生したら
    /// </summary>
    public void OnBgmVolumeChanged() {
      if(m_soundInitialized == false) {
        return;
      }

      if(m_bgmVolumeSlider != null) {
        // 音量に設定する
        SoundManager.getInstance.SetBgmVolume(m_bgmVolumeSlider.value);

        // テキストも更新する
        UpdateBgmVolumeText();
      }
    }

    public void OnSeVolumeChanged() {
      if(m_soundInitialized == false) {
        return;
      }

      if(m_seVolumeSlider != null) {
        // 音量に設定する
        SoundManager.getInstance.m_config.seVolume = m_seVolumeSlider.value;

        // テキストも更新する
        UpdateSeVolumeText();
      }
    }

    public void OnProfile() {
      if(m_onProfile != null) {
        m_onProfile();
      }
      SoundManager.getInstance.PlaySe(SoundManager.Se.Tap);
    }

    public void OnInfomation() {
      if(m_onWebview != null) {
        m_onWebview(m_infomationUrl);
      }
    }

    public void OnFB() {
      // Branches on the cached flag, which Option refreshes from the proxy after each link or
      // unlink request.
      if(m_isLinkFacebook) {
        SignoutFB();
      } else {
        SigninFB();
      }
    }

    private void SignoutFB() {
      SoundManager.getInstance.PlaySe(SoundManager.Se.Tap);
      Call(SIGNOUT_FACEBOOK_HANDLE);
    }

    private void SigninFB() {
      SoundManager.getInstance.PlaySe(SoundManager.Se.Tap);
      Call(SIGNIN_FACEBOOK_HANDLE);
    }

    public void OnGem() {
      if(m_onGem != null) {
        m_onGem();
      }
      SoundManager.getInstance.PlaySe(SoundManager.Se.Tap);
    }

    public void OnOther() {
      if(m_onOther != null) {
        m_onOther();
      }
      SoundManager.getInstance.PlaySe(SoundManager.Se.Tap);
    }

    public void OnBackTitle() {
      // Unlike the other buttons, this one plays no tap sound here.
      MyMonoBehaviour.SafePerform(m_backTitle);
    }

    public void OnClose() {
      Close(true, true);
      // Volume is saved only when the popup closes, so slider changes persist only if the popup is
      // closed this way.
      SoundManager.getInstance.SaveVolume();
      SoundManager.getInstance.PlaySe(SoundManager.Se.Cancel);
    }
  }
}
