using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Game.Common;
using static Game.VO.ResourceElements;

namespace Game.View.Common {
  public class AcquireResourceWindow : Game.Common.BasePopup {

    #region SerializeField
    [SerializeField]
    private LocalizeText m_titleText;

    [SerializeField]
    private LocalizeText m_descriptionText;
    
    [SerializeField]
    private GameObject m_resouceParent;
    #endregion SerializeField

    #region CallbackHandle
    public static readonly string OPENED_HANDLE = "OPENED_HANDLE";
    public static readonly string NEXT_HANDLE   = "NEXT_HANDLE";
    #endregion CallbackHandle

    public static GameObject Build() {
      return BasePopup.Build("Prefab/Common/Window/AcquireResourceWindow", new BasePopup.Param(true, false, false));
    }

#region SetValue
    public void SetTitleText(string value) {
      SetText(m_titleText, value);
    }

    public void SetDescriptionText(string value) {
      SetText(m_descriptionText, value);
    }

    public void SetResources(List<Resource> values) {
      if (values == null) {
        return;
      }
      SetResources(values.ToArray());
    }

    /// <summary>
    /// Adds one panel per resource under m_resouceParent; a null array does nothing and an empty
    /// one adds no panels.
    /// </summary>
    public void SetResources(params Resource[] values) {
      if (values == null) {
        return;
      }
      foreach (var value in values) {
        // A prefab without an AcquireResourcePanel component is skipped rather than stopping the
        // remaining resources.
        var panel = GetComponent<AcquireResourcePanel>(SetPrefab("Prefab/Common/Window/AcquireResourcePanel", m_resouceParent, false), false);
        if (panel == null) {
          continue;
        }
        panel.SetResource(value);
      }
    }

    public void SetResource(ResourceType type1, int value1) {
      SetResources( new Resource(type1, value1));
    }

    public void SetResources(ResourceType type1, int value1, ResourceType type2, int value2) {
      SetResources(new Resource(type1, value1), new Resource(type2, value2));
    }

    /// <summary>
    /// Zero or negative amounts are dropped, so passing coin 0 and gem 5 shows only the gem panel,
    /// and passing both as 0 shows nothing.
    /// </summary>
    public void SetResourcesWithoutNothing(int coin, int gem) {
      var lists = new List<Resource>();
      if (coin > 0) {
        lists.Add(new Resource(ResourceType.Coin, coin));
      }
      if (gem > 0) {
        lists.Add(new Resource(ResourceType.Gem, gem));
      }
      SetResources(lists);
    }
#endregion SetValue
    /// <summary>
    /// Back behaves exactly like Next, so both fire NEXT_HANDLE.
    /// </summary>
    public void OnBack() {
      OnNext();
    }

    public void OnNext() {
      PlaySe(Core.SoundManager.Se.Tap);
      // The window closes only when SafePerformButton returns true for NEXT_HANDLE.
      if (SafePerformButton(NEXT_HANDLE)) {
        StartCloseAnimation();
      }
    }

    protected override void FinishedOpenAnimation() {
      base.FinishedOpenAnimation();
      // Listeners on OPENED_HANDLE run only after the open animation has finished.
      Call(OPENED_HANDLE);
    }
  }
}
