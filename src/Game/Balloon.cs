/*
 * Shows a speech balloon that holds child objects in numbered slots and shows a clock and a
 * progress gauge for a customer evaluation. The slots come from one of two serialized arrays, and
 * the order number's parity picks which one. SetOrderNum must run before any Add, because until
 * then the slot count is zero and every Add is ignored. Placed children are kept in a dictionary
 * keyed by slot index. ChangeEvaluation picks the radial progress that SetRate later drives, and
 * it switches which clock objects are visible.
 */
using UnityEngine;
using System.Collections.Generic;
using Core;
using Game.View.Common;

namespace Game {
namespace View {
namespace CookingParts {
  public class Balloon : Game.Common.MyMonoBehaviour {
    [SerializeField]
    SpriteRenderer m_balloonImage = null;
    /// <summary>
    /// Maps a slot index to the child placed in it. A key that is present is exactly what IsUsing
    /// reports as an occupied slot.
    /// </summary>
    Dictionary<int, GameObject> m_children = new Dictionary<int, GameObject>();
    [SerializeField]
    GameObject[] m_evenTargets = null;
    [SerializeField]
    GameObject[] m_oddTargets = null;
    /// <summary>
    /// Stays null until SetOrderNum runs, and GetTargetCount then reports 0 slots.
    /// </summary>
    GameObject[] m_currentTargets = null;
    [SerializeField]
    UnityEngine.UI.Text m_perfectCount = null;
    [SerializeField]
    GameObject m_perfectClock = null;
    [SerializeField]
    GameObject m_exelentClock = null;
    [SerializeField]
    GameObject m_exelentProgress = null;
    [SerializeField]
    GameObject m_greatClock = null;
    [SerializeField]
    GameObject m_greatProgress = null;
    [SerializeField]
    GameObject m_angreeClock = null;
    [SerializeField]
    GameObject m_angreeProgress = null;
    /// <summary>
    /// The gauge that SetRate updates. It is null for PERFECT, so SetRate does nothing in that
    /// state.
    /// </summary>
    RadialProgress m_currentRadialProgress = null;


    bool m_orderIsEven = false;
    /// <summary>
    /// Any coroutine held here is stopped and cleared each time ChangeEvaluation gets past its
    /// image check.
    /// </summary>
    Coroutine m_alphaAnimation = null;
    VO.CustomerVO.Evaluation m_currentEvaluation = VO.CustomerVO.Evaluation.PERFECT;

    /// <summary>
    /// Uses the first free slot. When every slot is taken, GetTargetIndex returns the slot count,
    /// GetGameObject returns null for it, and the child is ignored rather than destroyed.
    /// </summary>
    public void Add(GameObject child) {
      Add(GetTargetIndex(), child);
    }

    public List<GameObject> GetGameObjects() {
      return new List<GameObject>(m_children.Values);
    }

    /// <summary>
    /// Destroys every stored child and empties the map, so every slot is free again.
    /// </summary>
    public void Clear() {
      foreach (GameObject go in m_children.Values) {
        if (go != null) {
          GameObject.Destroy(go);
        }
      }
      m_children.Clear();
    }

    /// <summary>
    /// For example, 4 selects the even targets and 3 selects the odd ones. Children already placed
    /// keep their keys and their parents.
    /// </summary>
    public void SetOrderNum(int num) {
      m_orderIsEven = (num % 2) == 0;
      m_currentTargets = m_orderIsEven ? m_evenTargets : m_oddTargets;
    }

    public void SetPerfectCount(float count) {
      // Rounds up, so 2.1 seconds shows as 3 and 0 shows as 0.
      SetText(m_perfectCount, Mathf.CeilToInt(count));
    }

    public void HidePerfectCount() {
      if(m_perfectCount == null) {
        return;
      }
      m_perfectCount.text = string.Empty;
    }

    public void SetRate(float rate) {
      if(m_currentRadialProgress == null) {
        return;
      }
      m_currentRadialProgress.UpdateAmount(rate);
    }

    /// <summary>
    /// Destroys the child in the slot and frees that slot. Returns false when the slot holds
    /// nothing.
    /// </summary>
    public bool Remove(int index) {
      if (index < 0 || index > GetTargetCount()) {
        return false;
      }
      GameObject removee = null;
      m_children.TryGetValue(index, out removee);
      if (removee == null) {
        return false;
      }
      m_children.Remove(index);
      GameObject.Destroy(removee);
      return true;
    }

    /// <summary>
    /// The caller must choose a slot that is not in use, because Dictionary.Add throws on a
    /// duplicate key. A null child or an out-of-range slot is ignored.
    /// </summary>
    public void Add(int index, GameObject child) {
      if (child == null) {
        return;
      }
      GameObject parent = GetGameObject(index);
      if (parent == null) {
        return;
      }
      SetParent(child, parent, false);
      m_children.Add(index, child);
      if (m_balloonImage == null) {
        return;
      }
      // Without a balloon image the child is still parented and recorded, but its sorting is left
      // as it was.
      UnityUtils.ChangeSortingLayers(child, m_balloonImage.sortingLayerName, false);
      UnityUtils.AddSortingOrder(child, m_balloonImage.sortingOrder);
    }

    public GameObject GetGameObject(int index) {
      if (index < 0 || index >= GetTargetCount()) {
        return null;
      }
      return m_currentTargets[index];
    }

    int GetTargetCount() {
      if (m_currentTargets == null) {
        return 0;
      }
      return m_currentTargets.Length;
    }

    /// <summary>
    /// Scans from slot 0 upward. For example, with 3 slots where 0 and 1 are used, it returns 2,
    /// and with all three used it returns 3.
    /// </summary>
    int GetTargetIndex() {
      for (int i = 0; i < GetTargetCount(); i++) {
        if (!IsUsing(i)) {
          return i;
        }
      }
      return GetTargetCount();
    }

    GameObject GetTarget() {
      int index = GetTargetIndex();
      if (index >= GetTargetCount()) {
        return null;
      }
      return m_currentTargets[index];
    }

    public bool IsUsing(int index) {
      // Negative indices report true, so callers treat them as unavailable.
      if (index < 0 || index > GetTargetCount()) {
        return true;
      }
      GameObject removee = null;
      return m_children.TryGetValue(index, out removee);
    }

    public int GetCount() {
      return m_children.Count;
    }

    public void ChangeImage() {
      if (m_balloonImage == null) {
        return;
      }
    }

    /// <summary>
    /// Only the objects that match m_currentEvaluation stay active. PERFECT has a clock but no
    /// progress object, and NONE uses the angree pair.
    /// </summary>
    void SelectDisplayClocks() {
      SetActive(m_perfectClock, m_currentEvaluation == VO.CustomerVO.Evaluation.PERFECT);
      SetActive(m_exelentClock, m_currentEvaluation == VO.CustomerVO.Evaluation.EXCELENT);
      SetActive(m_exelentProgress, m_currentEvaluation == VO.CustomerVO.Evaluation.EXCELENT);
      SetActive(m_greatClock, m_currentEvaluation == VO.CustomerVO.Evaluation.GREAT);
      SetActive(m_greatProgress, m_currentEvaluation == VO.CustomerVO.Evaluation.GREAT);
      SetActive(m_angreeClock, m_currentEvaluation == VO.CustomerVO.Evaluation.NONE);
      SetActive(m_angreeProgress, m_currentEvaluation == VO.CustomerVO.Evaluation.NONE);
    }

    /// <summary>
    /// Returns before changing anything when there is no balloon image, and the stored evaluation
    /// is left unchanged too. The evaluation is stored before SelectDisplayClocks because that
    /// method reads it. A value outside the four cases keeps the previous gauge.
    /// </summary>
    public void ChangeEvaluation(VO.CustomerVO.Evaluation evaluation) {
      if (m_balloonImage == null) {
        return;
      }
      Color from = Color.white;
      Color to = Color.white;
      if (m_alphaAnimation != null) {
        StopCoroutine(m_alphaAnimation);
        m_alphaAnimation = null;
      }
      m_currentEvaluation = evaluation;
      switch (m_currentEvaluation) {
        case VO.CustomerVO.Evaluation.PERFECT:
          m_currentRadialProgress = null;
          break;
        case VO.CustomerVO.Evaluation.EXCELENT:
          m_currentRadialProgress = m_exelentProgress.GetComponent<RadialProgress>(); 
          break;
        case VO.CustomerVO.Evaluation.GREAT:
          m_currentRadialProgress = m_greatProgress.GetComponent<RadialProgress>(); 
          break;
        case VO.CustomerVO.Evaluation.NONE:
          m_currentRadialProgress = m_angreeProgress.GetComponent<RadialProgress>(); 
          break;
      }
      SelectDisplayClocks();
    }

    void ShowEvaluationIcon(GameObject icon, bool active) {
      if (icon == null) {
        return;
      }
      icon.SetActive(active);
    }
  }
}
}
}
