/*
 * One tappable cell of a bingo card. It holds a food record and shows a number. When marked, it
 * shows its button and an image whose sprite Update copies every frame from the Image set through
 * SetFoodImage. A tap passes the stored food record to the callback from SetOnSelect.
 */
using Game.Common;
using Game.VO;
using UnityEngine;
using UnityEngine.UI;

namespace Game.View {
  /// <summary>
  /// BingoSeatItem
  /// </summary>
  public class BingoSeatItem : MyMonoBehaviour {
    [SerializeField]
    private Image m_image = default;
    [SerializeField]
    private Button m_button = default;
    [SerializeField]
    private Text m_numberText = default;
    private FoodMasterVO m_foodMaster;
    private System.Action<FoodMasterVO> m_onSelect;
    private bool m_isMark;
    private Image m_foodImage;
    private void Update() {

      if (m_image == null) {
        return;
      }

      if (m_foodImage == null) {
        return;
      }

      SetSprite(m_image, m_foodImage);
    }
    public void SetIsMark(bool value) {
      m_isMark = value;
      // Unmarked cells hide the button as well, so only marked cells take taps.
      SetActive(m_button, m_isMark);
      SetActive(m_image, m_isMark);
    }
    public void SetNumber(int value) {
      SetText(m_numberText, value);
    }
    public void SetFoodMaster(FoodMasterVO value) {
      m_foodMaster = value;
    }
    public int GetFoodCode() {
      // 0 means no food set; BingoSeat matches items by this code.
      if (m_foodMaster == null) {
        return 0;
      }
      return m_foodMaster.GetCode();
    }
    public void SetOnSelect(System.Action<FoodMasterVO> value) {
      m_onSelect = value;
      SetButtonListener(m_button, OnSelect);
    }
    private void OnSelect() {
      SafePerform(m_onSelect, m_foodMaster);
    }
    public void SetFoodImage(Image value) {
      m_foodImage = value;
    }

  }
}
