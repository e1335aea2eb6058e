/*
 * Shows one bingo card from a BingoSeatVO, building one BingoSeatItem per food slot under the
 * matching parent object and reusing items found by food code on later refreshes. SetBingo and
 * SetFoodImages need to be called before SetBingoSeat, because SetBingoSeat runs UpdateUI at once,
 * and UpdateUI reads drawn numbers from m_bingo and sprites from m_foodImages. A tap on an item
 * goes up through OnSelect to the callback from SetOnSelect. The Show...Effect methods play line,
 * reach and completion animations in steps and invoke the given callback when the last animator
 * finishes.
 */
using System.Collections.Generic;
using Game.Common;
using Game.VO;
using UnityEngine;
using UnityEngine.UI;

namespace Game.View.BingoParts {
  /// <summary>
  /// BingoSeat
  /// </summary>
  public class BingoSeat : MyMonoBehaviour {
    [SerializeField]
    private GameObject m_seatParent = default;
    [SerializeField]
    private List<GameObject> m_itemParents = default;
    [SerializeField]
    private GameObject[] m_bingoEffect = default;
    [SerializeField]
    private GameObject[] m_waitingEffect = default;
    [SerializeField]
    private GameObject m_waitingTextEffect = default;
    [SerializeField]
    private Text m_prizeGemText = default;
    [SerializeField]
    private GameObject m_todayEffectParent = default;
    private BingoVO m_bingo;
    private BingoSeatVO m_bingoSeat;
    private GameObject m_seatBg;
    private System.Action<FoodMasterVO> m_onSelect;
    private GameObject m_today;
    private GameObject m_bingoAnimation;
    private List<BingoSeatItem> m_bingoSeatItems = new List<BingoSeatItem>();
    /// <summary>
    /// Maps a food code to the object whose Image supplies that food's sprite; while it is null,
    /// items get no image.
    /// </summary>
    private Dictionary<int, GameObject> m_foodImages;
    public void SetBingo(BingoVO value) {
      m_bingo = value;
    }
    public void SetBingoSeat(BingoSeatVO value) {
      m_bingoSeat = value;
      UpdateUI();
    }
    public void SetOnSelect(System.Action<FoodMasterVO> value) {
      m_onSelect = value;
    }
    public void UpdateUI() {
      if (m_bingoSeat == null) {
        return;
      }

      // The background prefab is created on the first refresh only and kept for later ones.
      if (m_seatBg == null) {
        m_seatBg = SetPrefab(m_bingoSeat.GetSeatBgPrefabPath(), m_seatParent, false);
      }

      SetText(m_prizeGemText, m_bingoSeat.GetPrizeGem());

      // The today marker and all effects are hidden first; the loop below shows the marker again
      // only on the preview slot.
      SetActive(m_today, false);

      if (m_waitingEffect != null) {
        foreach (var effect in m_waitingEffect) {
          SetActive(effect, false);
        }
      }

      if (m_bingoEffect != null) {
        foreach (var effect in m_bingoEffect) {
          SetActive(effect, false);
        }
      }

      var bingoSeatItemPrefab = GetPrefab("Prefab/Bingo/BingoSeatItem");
      // Slots are 1-based and slot i uses m_itemParents[i - 1]; with 9 foods but 8 parents, slot 9
      // is skipped.
      for (int i = 1; i <= m_bingoSeat.GetFoodMasters().Count; i++) {
        if (i - 1 >= m_itemParents.Count) {
          continue;
        }

        var foodMaster = m_bingoSeat.GetFoodMaster(i);
        if (foodMaster == null) {
          continue;
        }

        // An existing item is found by food code, so a refresh with the same foods updates items
        // in place; a new food gets a new item under this slot's parent.
        var bingoSeatItem = m_bingoSeatItems.Find(a => a.GetFoodCode() == foodMaster.GetCode());
        GameObject bingoSeatItemGo = null;
        if (bingoSeatItem == null) {
          bingoSeatItemGo = Instantiate(bingoSeatItemPrefab);
          bingoSeatItem = GetComponent<BingoSeatItem>(bingoSeatItemGo, false);
          SetParent(bingoSeatItemGo, m_itemParents[i - 1], false);
          m_bingoSeatItems.Add(bingoSeatItem);
        }
        bingoSeatItem.SetFoodMaster(foodMaster);
        bingoSeatItem.SetFoodImage(GetFoodImage(foodMaster.GetCode()));
        // IsMarked and GetPreviewIndex take the same 1-based slot number i.
        bingoSeatItem.SetIsMark(m_bingoSeat.IsMarked(i));
        bingoSeatItem.SetNumber(m_bingo.GetNumber(foodMaster.GetCode()));
        bingoSeatItem.SetOnSelect(OnSelect);

        if (m_bingoSeat.GetPreviewIndex() == i) {
          if (m_today == null) {
            m_today = SetPrefab("Prefab/Bingo/Today", m_todayEffectParent, false);
          }
          SetActive(m_today, true);
          // The one shared marker is moved over the preview slot's parent, so only one slot shows
          // it.
          m_today.transform.position = m_itemParents[i - 1].transform.position;
        }
      }
    }

    private void OnSelect(FoodMasterVO value) {
      SafePerform(m_onSelect, value);
    }
    public int GetBingoSeatCode() {
      // 0 stands for no seat set.
      if (m_bingoSeat == null) {
        return 0;
      }
      return m_bingoSeat.GetCode();
    }
    public bool IsBingo() {
      if (m_bingoSeat == null) {
        return false;
      }
      return m_bingoSeat.GetBingoLines().Length > 0;
    }
    public bool IsChance() {
      if (m_bingoSeat == null) {
        return false;
      }
      return m_bingoSeat.GetWaitingIndexes().Length > 0;
    }
    public bool IsUsing() {
      if (m_bingoSeat == null) {
        return false;
      }
      return m_bingoSeat.IsUsing();
    }
    public bool IsComplete() {
      if (m_bingoSeat == null) {
        return false;
      }
      return m_bingoSeat.IsComplete();
    }
    public bool IsOpen() {
      if (m_bingoSeat == null) {
        return false;
      }
      return m_bingoSeat.IsOpen();
    }
    public void ShowChanceEffect(Callback callback) {
      GameObject effect = null;
      // Waiting indexes are 1-based into m_waitingEffect; only the animator of the last effect
      // shown is awaited before the text effect plays.
      foreach (var waitingIndex in m_bingoSeat.GetWaitingIndexes()) {
        effect = m_waitingEffect[waitingIndex - 1];
        SetActive(effect, true);
      }
      WaitForFinishAnimator(GetComponentInChildren<Animator>(effect, false), delegate () {
        ShowChanceTextEffect(callback);
      });
    }
    /// <summary>
    /// Every reach effect is hidden first, then the text effect plays and is hidden again before
    /// the callback runs.
    /// </summary>
    private void ShowChanceTextEffect(Callback callback) {
      if (m_waitingEffect != null) {
        foreach (var effect in m_waitingEffect) {
          SetActive(effect, false);
        }
      }
      SetActive(m_waitingTextEffect, true);
      WaitForFinishAnimator(GetComponentInChildren<Animator>(m_waitingTextEffect, false), delegate () {
        SetActive(m_waitingTextEffect, false);
        SafePerform(callback);
      });
    }
    public void ShowBingoEffect(Callback callback, GameObject parent) {
      GameObject effect = null;
      // Bingo lines are 1-based into m_bingoEffect; only the animator of the last line effect
      // shown is awaited.
      foreach (var bingoLine in m_bingoSeat.GetBingoLines()) {
        effect = m_bingoEffect[bingoLine - 1];
        SetActive(effect, true);
      }
      WaitForFinishAnimator(GetComponentInChildren<Animator>(effect, false), delegate () {
        ShowBingoTextEffect(callback, parent);
      });
    }
    private void ShowBingoTextEffect(Callback callback, GameObject parent) {
      if (m_bingoEffect != null) {
        foreach (var effect in m_bingoEffect) {
          SetActive(effect, false);
        }
      }
      // The bingo animation is created under the parent from the first call and reused afterwards;
      // a different parent passed on a later call is ignored.
      if (m_bingoAnimation == null) {
        m_bingoAnimation = SetPrefab("Prefab/Bingo/Bingo_Effect_01", parent, false);
      }
      SetActive(m_bingoAnimation, true);
      WaitForFinishAnimator(GetComponent<Animator>(m_bingoAnimation, false), delegate () {
        SetActive(m_bingoAnimation, false);
        SafePerform(callback);
      });
    }
    public void ShowCompleteEffect(Callback callback) {
      // A seat that is not complete skips the effect and invokes the callback at once.
      if (!m_bingoSeat.IsComplete()) {
        SafePerform(callback);
        return;
      }
      // A new Complete prefab is made on each call and destroyed once its animator ends.
      var target = SetPrefab("Prefab/Bingo/Complete", this.transform, false);
      WaitForFinishAnimator(GetComponentInChildren<Animator>(target, false), delegate () {
        if (target != null) {
          Destroy(target);
        }
        SafePerform(callback);
      });
    }
    public int GetSeatIndex() {
      return m_bingoSeat.GetIndex();
    }
    public void SetFoodImages(Dictionary<int, GameObject> values) {
      m_foodImages = values;
    }
    /// <summary>
    /// A food code missing from the map leaves imageObject null before the Image lookup.
    /// </summary>
    private Image GetFoodImage(int foodCode) {
      if (m_foodImages == null) {
        return  null;
      }
      GameObject imageObject = null;
      m_foodImages.TryGetValue(foodCode, out imageObject);
      return GetComponent<Image>(imageObject, false);
    }
  }
}
