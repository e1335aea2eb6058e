/*
 * Popup with one button. Build loads its prefab through BasePopup.Build. OnSetListeners wires the
 * button to OnClose, which plays a tap sound, sends CLOSE_HANDLE through Call and then starts the
 * close animation.
 */
using Core;
using Game.Common;
using Game.VO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Game.View.BingoParts {
  /// <summary>
  /// BigHitWindow
  /// </summary>
  public class BigHitWindow : BasePopup {
    /// <summary>
    /// CLOSE_HANDLE
    /// </summary>
    public static readonly string CLOSE_HANDLE = "CLOSE_HANDLE";
    [SerializeField]
    private Button m_button = default;

    /// <summary>
    /// Build
    /// </summary>
    public static new GameObject Build() {
      return BasePopup.Build(
        "Prefab/Bingo/BigHitWindow",
        new Param(
          true,
          false,
          false
        )
      );
    }
    protected override void OnSetListeners() {
      SetButtonListener(
        m_button,
        OnClose
      );
    }

    private void OnClose() {
      PlaySe(SoundManager.Se.Tap);

      // Listeners get CLOSE_HANDLE before the close animation begins.
      Call(CLOSE_HANDLE);

      StartCloseAnimation();
    }

  }
}
