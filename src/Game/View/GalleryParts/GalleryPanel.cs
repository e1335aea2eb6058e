/*
 * Shows one achievement group as items placed into fixed slot transforms. SetAchievements sorts
 * the group and cancels any pending creation. CreateItems then runs a coroutine that builds one
 * CollectionItem per frame and places each into the slot at the same position. An item is
 * destroyed again when its achievement is absent or unreleased.
 */
using Game.Assets;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Game.View.GalleryParts
{
  public class GalleryPanel : Game.Common.MyMonoBehaviour
  {
    [SerializeField]
    private Transform[] m_parents;

    private List<GameObject> m_items = new List<GameObject>();
    private List<Game.VO.AchievementVO> m_achievements;
    private Action<Game.VO.AchievementVO> m_onAccept;
    private Coroutine m_createItems;

    private int m_panelIndex;

    public static GameObject GetPrefab()
    {
      return AssetBundlesStorehouse.GetInstance.GetPrefab("Prefab/Collection/CollectionList");
    }

    /// <summary>
    /// Sorts the given list itself in place with AchievementVO.Comparison, so the order of the
    /// caller's list changes too.
    /// </summary>
    public void SetAchievements(List<Game.VO.AchievementVO> values, int index)
    {
      m_panelIndex = index;
      if (m_createItems != null)
      {
        StopCoroutine(m_createItems);
        m_createItems = null;
      }

      m_achievements = values;
      m_achievements.Sort(Game.VO.AchievementVO.Comparison);
    }

    public void SetOnAccept(Action<Game.VO.AchievementVO> value) { m_onAccept = value; }

    public void CreateItems()
    {
      m_createItems = StartCoroutine(CreateItemsWithCorutine());
    }

    /// <summary>
    /// Clears earlier items, then waits panelIndex*4/30 seconds for panels past index 1: panel 3
    /// waits 0.4 s, while panels 0 and 1 start at once. After that, one item is built per frame.
    /// </summary>
    public IEnumerator CreateItemsWithCorutine()
    {
      DestroyItems();

      if (m_panelIndex > 1)
      {
        // 1pageは待たずにスタート
        yield return new WaitForSeconds(m_panelIndex * 4 / 30.0f);
      }

      int index = 0;
      GameObject last = null;
      foreach (var achievement in m_achievements)
      {
        yield return null;

        GameObject go = CreateItem();
        AddItem(go, index);
        index++;
        last = go;
      }

      SetActive(last, false);
      yield return null;
      SetActive(last, true);

      m_createItems = null;
    }

    private GameObject CreateItem()
    {
      return CreatePrefab("Prefab/Collection/CollectionItem", false);
    }

    /// <summary>
    /// Fails when the position has no achievement, the achievement is null or unreleased, or the
    /// object lacks GalleryPanelItem; AddItem then destroys the object.
    /// </summary>
    private bool SetItemParam(GameObject go, int index)
    {
      if (index >= m_achievements.Count)
        return false;

      var achievement = m_achievements[index];
      if (achievement == null)
        return false;
     
      if (!achievement.IsRelease())
        return false;

      var item = GetComponent<GalleryPanelItem>(go);
      if (item == null)
        return false;

      item.SetAchievement(achievement);
      item.SetOnAccept(OnAccept);

      return true;
    }

    private void OnAccept(Game.VO.AchievementVO value) { Game.Common.MyMonoBehaviour.SafePerform(m_onAccept, value); }

    /// <summary>
    /// Parenting happens before the item is filled, and a null slot falls back to the panel's own
    /// transform.
    /// </summary>
    private void AddItem(GameObject go, int index)
    {
      if (m_parents == null || m_parents.Length <= index)
        return;

      var parent = m_parents[index];
      if (parent == null)
        parent = transform;
      SetParent(go, parent, false);
      if (!SetItemParam(go, index))
      {
        Destroy(go);
        return;
      }
      m_items.Add(go);
    }

    private void DestroyItems()
    {
      foreach (var item in m_items)
      {
        if (item != null)
        {
          Destroy(item);
        }
      }

      m_items.Clear();
    }
  }
}
