using Core;
using Game.Common;
using Game.VO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Game.View.BingoParts {
  /// <summary>
  /// BingoBonusWindow
  /// </summary>
  public class BingoBonusWindow : BasePopup {
    [SerializeField]
    private Text m_gemsNum = default;

    /// <summary>
    /// Build
    /// </summary>
    public static new GameObject Build() {
      return BasePopup.Build(
        "Prefab/Bingo/BingoBonusWindow",
        new Param(
          true,
          false,
          false
        )
      );
    }
    /// <summary>
    /// SetGemsNum
    /// </summary>
    public void SetGemsNum(int num) {
      SetText(m_gemsNum, num);
    }

    public void Open() {
      PlayOpenAnimation();
    }

    /// <summary>
    /// The open animation is stopped and disabled here, so the same component can be re-enabled
    /// later to play the closing motion.
    /// </summary>
    protected override void FinishedOpenAnimation() {
      if (m_windowAnimation == null) {
        return;
      }

      m_windowAnimation.Stop();
      m_windowAnimation.enabled = false;
    }

    public void OnClose() {
      PlaySe(SoundManager.Se.Cancel);
      
      if (m_windowAnimation == null) {
        FinishedCloseAnimation();
        return;
      }

      // With no animation, FinishedCloseAnimation runs at once; otherwise re-enabling the animation drives
      // the close, and FinishedCloseAnimation does the actual Close.
      m_windowAnimation.enabled = true;
    }

    public static readonly string ON_CLOSE = "onClose";
    protected override void FinishedCloseAnimation() {
      // Close passes ON_CLOSE so callers learn the bonus window was dismissed only after the close
      // animation has finished.
      Close(ON_CLOSE, true, true);
    }

  }
}
