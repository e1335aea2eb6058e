using UnityEngine;
using UnityEngine.UI;
using static Game.VO.ResourceElements;

namespace Game.View.Common {
  public class AcquireResourcePanel : Game.Common.MyMonoBehaviour {

    #region SerializeField
    [SerializeField]
    private GameObject m_iconParent;

    [SerializeField]
    private Text m_valueText;
    #endregion SerializeField

    public void SetResource(Resource value) {
      // The icon prefab is chosen by resource type; the text shows the raw amount.
      SetPrefab(GetPrefabPath(value.type), m_iconParent, false);
      SetText(m_valueText, value.value);
    }

    private string GetPrefabPath(ResourceType type) {
      // The type's numeric value is zero-padded to two digits, so type 3 loads ResourceIcon_03.
      return "Prefab/Common/Window/ResourceIcon_" + Core.Utils.ZeroPadding((int)type, 2);
    }
  }
}
