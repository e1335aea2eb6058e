/*
 * Shows one food entry. SetFoodMaster stores the record and writes its name, and SetNumber writes
 * a count. SetFoodImage stores a source Image, and Update copies its sprite into m_image every
 * frame, so later changes to that source show without further calls.
 */
using Game.Common;
using Game.VO;
using UnityEngine;
using UnityEngine.UI;

namespace Game.View.BingoParts {
  /// <summary>
  /// BingoFood
  /// </summary>
  public class BingoFood : MyMonoBehaviour {
    [SerializeField]
    private Image m_image = default;
    [SerializeField]
    private Text m_numberText = default;
    [SerializeField]
    private LocalizeText m_nameText = default;
    private FoodMasterVO m_foodMaster;
    private Image m_foodImage;
    private void Update() {
      if (m_image == null) {
        return;
      }
      SetSprite(m_image, m_foodImage);
    }
    public void SetFoodMaster(FoodMasterVO value) {
      m_foodMaster = value;
      // A null record is still stored, but the name text keeps its old value.
      if (m_foodMaster == null) {
        return;
      }
      SetText(m_nameText, m_foodMaster.GetName());
    }
    public FoodMasterVO GetFoodMaster() {
      return m_foodMaster;
    }
    public void SetNumber(int value) {
      SetText(m_numberText, value);
    }
    public void SetFoodImage(Image value) {
      m_foodImage = value;
    }

  }
}
