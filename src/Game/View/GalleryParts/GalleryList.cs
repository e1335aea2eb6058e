/*
 * Drives a collection popup with three tabs (cat achievements, shop-icon achievements and medals)
 * that share one scroll view. Achievements are stored in a nested dictionary keyed by trophy type
 * and then group type. Each group with a released achievement becomes a GalleryPanel, while medals
 * are sorted and cut into pages of 12, each page a MedalPanel. Callers set data and callbacks and
 * then call Open, which builds the selected-medal slots before the first UpdateList. Achievement
 * items are built only once the open animation has finished, and closing hands the selected-medal
 * map, keyed by slot index, to the save callback.
 */
using Core;
using Game.Assets;
using Game.VO;
using Game.View.GalleryParts;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Game.View.GalleryParts
{
  public class GalleryList : Game.Common.BasePopup
  {
    /// <summary>
    /// Event names sent through Call: tapping an achievements button, the open animation ending,
    /// and a medal being put into a slot.
    /// </summary>
    public static readonly string ACHIEVEMENT_HANDLE = "achievement";
    public static readonly string FINISHED_OPEN_ANIMATION = "finishedOpenAnimation";
    public static readonly string SELECTED_MEDAL = "selectedMedal";

    [SerializeField]
    private GalleryScrollList m_galleryScrollList;
    [SerializeField]
    private ScrollRect m_scrollRect;
    [SerializeField]
    private Button m_catButton;
    [SerializeField]
    private GameObject m_catButtonIcon;
    [SerializeField]
    private Button m_shopIconButton;
    [SerializeField]
    private GameObject m_shopIconButtonIcon;
    [SerializeField]
    private Button m_medalButton;
    [SerializeField]
    private GameObject m_medalButtonIcon;
    [SerializeField]
    private Button m_gameCenterButton;
    [SerializeField]
    private Button m_googlePlayButton;
    [SerializeField]
    private GameObject m_selectedMedalWindow;
    [SerializeField]
    private Transform[] m_selectedMedalParents;
    [SerializeField]
    private Button m_sortAcquiredDateButton;
    [SerializeField]
    private Button m_sortTypeButton;
    [SerializeField]
    private Button m_sortAscendingButton;
    [SerializeField]
    private Button m_sortDescendingButton;
    [SerializeField]
    private GameObject m_listBG;
    [SerializeField]
    private GameObject[] m_bgList;
    [SerializeField]
    private GameObject m_gameCenterDisable;

    private Game.Common.MyMonoBehaviour.Callback m_onClose;
    private Action<Game.VO.AchievementVO> m_onAccept;
    private TrophyVO.ETrophyType m_currentTrophyType = TrophyVO.ETrophyType.CAT;
    /// <summary>
    /// Maps trophy type, then group type, to achievements in the order they were added; every inner
    /// list holds at least one entry because AddAchievement creates it together with its first
    /// achievement.
    /// </summary>
    private Dictionary<int, Dictionary<int, List<Game.VO.AchievementVO>>> m_achievements = new Dictionary<int, Dictionary<int, List<Game.VO.AchievementVO>>>();
    private List<GalleryPanel> m_currentGalleryPanels = new List<GalleryPanel>();
    /// <summary>
    /// Set by FinishedOpenAnimation and cleared by OnClose; while false, CreateAchivementList
    /// builds panels without their items.
    /// </summary>
    private bool m_isFinishedOpenAnimation;
    /// <summary>
    /// Holds m_allMedals in the current sort order, cut into pages of 12 by CreateMedals, and is
    /// rebuilt on every sort.
    /// </summary>
    private List<List<Game.VO.MedalVO>> m_medals = new List<List<Game.VO.MedalVO>>();
    private List<Game.VO.MedalVO> m_allMedals = new List<Game.VO.MedalVO>();
    /// <summary>
    /// Maps slot index, numbered from 1 as in Open, to the medal in that slot; a null value marks a
    /// slot emptied by OnRemoveMedal.
    /// </summary>
    private Dictionary<int, Game.VO.MedalVO> m_selectedMedals = new Dictionary<int, Game.VO.MedalVO>();
    private Action<Dictionary<int, Game.VO.MedalVO>> m_saveSelectedMedals;
    private Action<TrophyVO.ETrophyType> m_onUpdateList;
    private TrophyVO.ESortType m_currentSortType = TrophyVO.ESortType.ACQUIRED_DATE;
    private bool m_isAscending = true;
    /// <summary>
    /// Slot views created by Open, one per non-null entry of m_selectedMedalParents.
    /// </summary>
    private List<SelectMedalItem> m_selectMedalItems = new List<SelectMedalItem>();

    public static GameObject Build() { return Game.Common.BasePopup.BuildNonModal("Prefab/Collection/Collection", true, false); }

    public void SetAchievementLoggedIn(bool isLoggedIn)
    {
      SetActive(m_gameCenterDisable, false);
      
      SetActive(m_gameCenterButton, false);
      SetActive(m_googlePlayButton, true);
    }

    protected override void OnSetListeners()
    {
      SetButtonListener(m_gameCenterButton, OnAchievement);
      SetButtonListener(m_googlePlayButton, OnAchievement);

      // The disabled overlay's own Button is also routed to OnAchievement, so tapping it raises
      // the same ACHIEVEMENT_HANDLE event.
      var button = GetComponent<Button>(m_gameCenterDisable, false);
      SetButtonListener(button, OnAchievement);
    }

    public void SetOnUpdateList(Action<TrophyVO.ETrophyType> value) { m_onUpdateList = value; }

    private void OnAchievement()
    {
      PlaySe(SoundManager.Se.Tap);
      Call(ACHIEVEMENT_HANDLE);
    }

    public void SetOnClose(Game.Common.MyMonoBehaviour.Callback onClose) { m_onClose = onClose; }

    public void SetOnAccept(Action<Game.VO.AchievementVO> value) { m_onAccept = value; }

    /// <summary>
    /// Copies the given entries into its own list, where null gives an empty list, and re-sorts
    /// with the current settings so the m_medals pages match.
    /// </summary>
    public void SetMedals(List<Game.VO.MedalVO> values)
    {
      if (m_allMedals == null)
      {
        m_allMedals = new List<Game.VO.MedalVO>();
      }

      m_allMedals.Clear();

      if (values != null)
      {
        m_allMedals.AddRange(values);
      }

      SortMedal(m_currentSortType, m_isAscending);
    }

    /// <summary>
    /// Sorts m_allMedals in place and then re-pages it. By acquired date, ties fall back to display
    /// order in the same direction; for example, ascending with a acquired at 100 and b at 50, the
    /// comparer returns 50, so b comes first. Any other sort type orders by display order alone.
    /// </summary>
    private void SortMedal(TrophyVO.ESortType sortType, bool isAscending)
    {
      m_allMedals.Sort((a, b) =>
      {
        if (sortType == TrophyVO.ESortType.ACQUIRED_DATE)
        {
          if (isAscending)
          {
            if (a.GetAcquiredAt() == b.GetAcquiredAt())
            {
              return a.GetDisplayOrder() - b.GetDisplayOrder();
            }
            else
            {
              return (int)(a.GetAcquiredAt() - b.GetAcquiredAt());
            }
          }
          else
          {
            if (a.GetAcquiredAt() == b.GetAcquiredAt())
            {
              return b.GetDisplayOrder() - a.GetDisplayOrder();
            }
            else
            {
              return (int)(b.GetAcquiredAt() - a.GetAcquiredAt());
            }
          }
        }
        else
        {
          if (isAscending)
          {
            return a.GetDisplayOrder() - b.GetDisplayOrder();
          }
          else
          {
            return b.GetDisplayOrder() - a.GetDisplayOrder();
          }
        }
      });

      m_medals = CreateMedals(m_allMedals);
    }

    /// <summary>
    /// Splits the list into consecutive pages of at most 12, so 25 medals give pages of 12, 12 and
    /// 1. An empty list still yields one empty page, so CreateMedalList builds one panel for it.
    /// </summary>
    private List<List<Game.VO.MedalVO>> CreateMedals(List<Game.VO.MedalVO> values)
    {
      List<Game.VO.MedalVO> tmp = new List<Game.VO.MedalVO>();
      List<List<Game.VO.MedalVO>> show = new List<List<Game.VO.MedalVO>>();
      show.Add(tmp);

      foreach (var value in values)
      {
        if (tmp.Count < 12)
        {
          tmp.Add(value);
        }
        else
        {
          tmp = new List<Game.VO.MedalVO>();
          show.Add(tmp);
          tmp.Add(value);
        }
      }

      return show;
    }

    /// <summary>
    /// Keeps the caller's dictionary itself, so OnRemoveMedal and OnSelectedMedal edit that same
    /// object, which is later passed to the save callback.
    /// </summary>
    public void SetSelectedMedals(Dictionary<int, Game.VO.MedalVO> values)
    {
      m_selectedMedals = values;
    }

    /// <summary>
    /// A null list leaves the stored achievements untouched; otherwise they are cleared and rebuilt
    /// from the list.
    /// </summary>
    public void SetAchievements(List<Game.VO.AchievementVO> values)
    {
      if (values == null)
        return;

      if (m_achievements == null)
      {
        m_achievements = new Dictionary<int, Dictionary<int, List<Game.VO.AchievementVO>>>();
      }

      m_achievements.Clear();

      foreach (var achievement in values)
      {
        AddAchievement(achievement);
      }
    }

    /// <summary>
    /// Files the achievement under its trophy type and then its group type, creating either level
    /// on first use.
    /// </summary>
    private void AddAchievement(Game.VO.AchievementVO value)
    {
      if (value == null)
        return;

      if (m_achievements == null)
      {
        m_achievements = new Dictionary<int, Dictionary<int, List<Game.VO.AchievementVO>>>();
      }

      Dictionary<int, List<Game.VO.AchievementVO>> groups = null;
      if (!m_achievements.TryGetValue(value.GetTrophyType(), out groups))
      {
        groups = new Dictionary<int, List<Game.VO.AchievementVO>>();
        m_achievements.Add(value.GetTrophyType(), groups);
      }

      List<Game.VO.AchievementVO> resources = null;
      if (!groups.TryGetValue(value.GetGroupType(), out resources))
      {
        resources = new List<Game.VO.AchievementVO>();
        groups.Add(value.GetGroupType(), resources);
      }

      resources.Add(value);
    }

    public void SetSaveSelectedMedals(Action<Dictionary<int, Game.VO.MedalVO>> v) { m_saveSelectedMedals = v; }

    /// <summary>
    /// Returns null when either the trophy type or the group type has no entry.
    /// </summary>
    private List<Game.VO.AchievementVO> GetAchievements(int trophyType, int groupType)
    {
      var group = GetAchievements(trophyType);
      if (group == null)
      {
        return null;
      }

      List<Game.VO.AchievementVO> achievements = null;
      group.TryGetValue(groupType, out achievements);

      return achievements;
    }

    private Dictionary<int, List<Game.VO.AchievementVO>> GetAchievements(int trophyType)
    {
      if (m_achievements == null)
        return null;

      Dictionary<int, List<Game.VO.AchievementVO>> group = null;
      m_achievements.TryGetValue(trophyType, out group);

      return group;
    }

    /// <summary>
    /// Slot items are numbered from 1 in the order of non-null parents, so skipped parents leave no
    /// gap in the numbering. A prefab instance without SelectMedalItem ends the loop.
    /// </summary>
    public void Open()
    {
      m_selectMedalItems.Clear();

      if (m_selectedMedalParents != null)
      {
        GameObject prefab = AssetBundlesStorehouse.GetInstance.GetPrefab("Prefab/Collection/SelectMedalItem");
        int index = 1;
        foreach (var parent in m_selectedMedalParents)
        {
          if (parent == null)
            continue;

          GameObject go = Instantiate(prefab);
          var item = GetComponent<SelectMedalItem>(go, true);
          if (item == null)
            break;

          m_selectMedalItems.Add(item);
          item.SetIndex(index);
          item.SetOnRemoveMedal(OnRemoveMedal);
          item.Apply();
          SetParent(go, parent, false);
          ++index;
        }
      }

      UpdateList();
    }

    /// <summary>
    /// The slot's key is kept with a null value instead of being dropped, so the map keeps an entry
    /// for every slot that has held a medal, while slots never filled stay absent. Only the map
    /// changes here.
    /// </summary>
    public void OnRemoveMedal(int index)
    {
      if (m_selectedMedals == null)
        return;

      Game.VO.MedalVO medal = null;
      if (m_selectedMedals.TryGetValue(index, out medal))
      {
        m_selectedMedals.Remove(index);
        m_selectedMedals.Add(index, null);
      }
    }

    /// <summary>
    /// Invokes m_onUpdateList with the current tab before anything is rebuilt, then refreshes tab
    /// buttons and badges, scrolls to the top and rebuilds the list. SetActiveGameObjects runs
    /// before UpdateMedalList marks every medal confirmed, so on this pass the medal badge still
    /// reflects unconfirmed medals.
    /// </summary>
    public void UpdateList()
    {
      Game.Common.MyMonoBehaviour.SafePerform(m_onUpdateList, m_currentTrophyType);

      SetActiveGameObjects();

      if (m_scrollRect == null)
        return;

      m_scrollRect.verticalNormalizedPosition = 1.0f;
      if (m_currentTrophyType == TrophyVO.ETrophyType.MEDAL)
      {
        UpdateMedalList();
      }
      else
      {
        CreateAchivementList();
      }
    }

    /// <summary>
    /// Hides the list background, clears the content except that background, and adds one
    /// MedalPanel per page of m_medals, all sharing m_selectedMedals. A failed instantiation or a
    /// missing MedalPanel stops the remaining pages. Medal panels are not tracked in
    /// m_currentGalleryPanels, so FinishedOpenAnimation does not touch them.
    /// </summary>
    private void CreateMedalList()
    {
      if (m_allMedals == null)
        return;

      if (m_scrollRect == null)
        return;

      SetActive(m_listBG, false);
      
      GameObject prefab = MedalPanel.GetPrefab();
      m_scrollRect.content.RemoveAllChildrenSetExclusion(m_listBG);
      m_currentGalleryPanels.Clear();

      if (prefab == null)
        return;

      foreach (var medals in m_medals)
      {
        GameObject go = GameObject.Instantiate(prefab);
        if (go == null)
          return;

        var panel = GetComponent<MedalPanel>(go);
        if (panel == null)
          return;

        panel.SetMedals(medals);
        panel.SetOnSelected(OnSelectedMedal);
        panel.SetSelectedMedals(m_selectedMedals);
        panel.CreateItems();
        SetParent(go, m_scrollRect.content, true);
      }
    }

    private void CreateAchivementList()
    {
      if (m_scrollRect == null)
        return;

      SetActive(m_listBG, true);

      var tmp = GetAchievements((int)m_currentTrophyType);
      // Groups are ordered by the display order of their first achievement, which AddAchievement
      // guarantees exists.
      var achieves = Utils.ToSortList(tmp, (a, b) =>
      {
        return a.Value[0].GetDisplayOrder() - b.Value[0].GetDisplayOrder();
      });

      GameObject prefab = GalleryPanel.GetPrefab();
      if (prefab == null)
        return;

      m_scrollRect.content.RemoveAllChildrenSetExclusion(m_listBG);
      m_currentGalleryPanels.Clear();
      int index = 0;
      foreach (var achieve in achieves)
      {
        if (achieve == null)
          continue;

        // A group with no released achievement gets no panel and does not advance index.
        if (!achieve.Exists((a) => { return a.IsRelease(); }))
          continue;

        GameObject go = Instantiate(prefab);
        if (go == null)
          continue;

        var panel = GetComponent<GalleryPanel>(go);
        if (panel == null)
          continue;

        m_currentGalleryPanels.Add(panel);
        panel.SetAchievements(achieve, index);
        panel.SetOnAccept(OnAccept);
        // Before the open animation has finished, items are left for FinishedOpenAnimation to
        // create.
        if (m_isFinishedOpenAnimation)
        {
          panel.CreateItems();
        }

        SetParent(go, m_scrollRect.content, true);
        ++index;
      }
      
      // Shows as many background entries as panels were built, in order; with 2 panels and 4
      // entries, the first two are active and the last two inactive.
      foreach (var item in m_bgList)
      {
        SetActive(item, index > 0);
        --index;
      }

      // With the default CAT tab, Open reaches this call, which fills the slots built there with
      // the stored selected medals.
      LoadSelectedMedalIcons();
    }

    /// <summary>
    /// Puts each stored medal into the slot item whose index matches its key, skipping emptied
    /// slots and keys that have no item.
    /// </summary>
    private void LoadSelectedMedalIcons()
    {
      foreach (var pair in m_selectedMedals)
      {
        if (pair.Value == null)
          continue;

        var item = m_selectMedalItems.Find((a) => { return a.GetIndex() == pair.Key; });
        if (item == null)
          continue;

        item.SetMedal(pair.Value);
        item.Apply();
      }
    }

    /// <summary>
    /// The active tab's button is made non-interactable, and the selection window shows only on the
    /// medal tab. A tab badge shows when that type has an achievement that is receivable but not
    /// yet received, or, for medals, when any medal is unconfirmed.
    /// </summary>
    private void SetActiveGameObjects()
    {
      SetInteractable(m_catButton, m_currentTrophyType != TrophyVO.ETrophyType.CAT);
      SetInteractable(m_shopIconButton, m_currentTrophyType != TrophyVO.ETrophyType.SHOP_ICON);
      SetInteractable(m_medalButton, m_currentTrophyType != TrophyVO.ETrophyType.MEDAL);

      SetActive(m_selectedMedalWindow, m_currentTrophyType == TrophyVO.ETrophyType.MEDAL);

      SetActive(m_catButtonIcon, ExistReceivable(TrophyVO.ETrophyType.CAT));
      SetActive(m_shopIconButtonIcon, ExistReceivable(TrophyVO.ETrophyType.SHOP_ICON));
      SetActive(m_medalButtonIcon, m_allMedals.Exists(a => !a.IsConfirmed()));
    }

    private bool ExistReceivable(TrophyVO.ETrophyType trophyType)
    {
      Dictionary<int, List<Game.VO.AchievementVO>> achievements = null;
      m_achievements.TryGetValue((int)trophyType, out achievements);
      if (achievements == null)
        return false;

      foreach (var pair in achievements)
      {
        if (pair.Value.Exists(a => { return a.IsReceivable() && !a.IsReceived(); }))
          return true;
      }

      return false;
    }

    /// <summary>
    /// Ignores a medal that is already in a slot and does nothing when every slot holds a medal;
    /// otherwise it fills the first empty slot item, replaces that slot's entry in the map and
    /// raises SELECTED_MEDAL.
    /// </summary>
    private void OnSelectedMedal(Game.VO.MedalVO medal, GameObject icon)
    {
      if (m_selectedMedals.ContainsValue(medal))
        return;

      var item = m_selectMedalItems.Find((a) => { return !a.ExistMedal(); });
      if (item == null)
        return;

      item.SetMedal(medal);
      item.SetMedalIcon(icon);
      item.Apply();
      // A slot emptied by OnRemoveMedal still has a null entry, so the entry is removed first; Add
      // would throw on an existing key.
      Game.VO.MedalVO dummy = null;
      if (m_selectedMedals.TryGetValue(item.GetIndex(), out dummy))
      {
        m_selectedMedals.Remove(item.GetIndex());
      }
      m_selectedMedals.Add(item.GetIndex(), medal);
      
      Call(SELECTED_MEDAL);
    }

    /// <summary>
    /// Gathers the children of every slot parent except targetParent, then moves them in that order
    /// onto the parents starting from the first, centring each one; parents beyond the icon count
    /// keep what they have.
    /// </summary>
    private void DefragmentationSelectedMedalIcons(Transform targetParent)
    {
      List<GameObject> icons = new List<GameObject>();
      foreach (var parent in m_selectedMedalParents)
      {
        if (parent == targetParent)
          continue;

        foreach (Transform transform in parent)
        {
          if (transform != null)
          {
            icons.Add(transform.gameObject);
          }
        }
      }

      int index = 0;
      foreach (var targetParent2 in m_selectedMedalParents)
      {
        if (icons.Count <= index)
          break;

        var icon = icons[index].transform;
        icon.SetParent(targetParent2);
        icon.localPosition = Vector3.zero;
        ++index;
      }
    }

    /// <summary>
    /// Each tab handler sets the tab and goes through OnChangeList, which plays the tap sound
    /// before rebuilding.
    /// </summary>
    public void OnCatList()
    {
      m_currentTrophyType = TrophyVO.ETrophyType.CAT;
      OnChangeList();
    }

    public void OnShopIconList()
    {
      m_currentTrophyType = TrophyVO.ETrophyType.SHOP_ICON;
      OnChangeList();
    }

    public void OnMedalList()
    {
      m_currentTrophyType = TrophyVO.ETrophyType.MEDAL;
      OnChangeList();
    }

    private void OnChangeList()
    {
      PlaySe(SoundManager.Se.Tap);
      UpdateList();
    }

    /// <summary>
    /// The selection is handed to the save callback before closing starts. Without a window
    /// animation the popup closes at once; otherwise the animation is enabled and closing is left
    /// to FinishedCloseAnimation.
    /// </summary>
    public void OnClickCloseButton()
    {
      PlaySe(SoundManager.Se.Cancel);
      Game.Common.MyMonoBehaviour.SafePerform(m_saveSelectedMedals, m_selectedMedals);

      if (m_windowAnimation == null)
      {
        OnClose();
        return;
      }

      m_windowAnimation.enabled = true;
    }

    private void OnAccept(Game.VO.AchievementVO value) { Game.Common.MyMonoBehaviour.SafePerform(m_onAccept, value); }

    /// <summary>
    /// Stops the animation, sets the flag that lets later achievement lists build their items at
    /// once, builds items for the panels created while it played, then raises
    /// FINISHED_OPEN_ANIMATION.
    /// </summary>
    protected override void FinishedOpenAnimation()
    {
      if (m_windowAnimation == null)
        return;
      m_windowAnimation.Stop();
      m_windowAnimation.enabled = false;
      m_isFinishedOpenAnimation = true;
      foreach (var panel in m_currentGalleryPanels)
      {
        panel.CreateItems();
      }
      
      Call(FINISHED_OPEN_ANIMATION);
    }

    protected override void FinishedCloseAnimation() { OnClose(); }

    /// <summary>
    /// Clearing the flag makes the next opening defer item creation again.
    /// </summary>
    private void OnClose()
    {
      m_isFinishedOpenAnimation = false;
      Close(m_onClose, true, true);
    }

    /// <summary>
    /// The sort handlers store the choice and rebuild the medal list.
    /// </summary>
    public void OnSortAcquiredDate()
    {
      m_currentSortType = TrophyVO.ESortType.ACQUIRED_DATE;
      UpdateMedalList();
    }

    public void OnSortType()
    {
      m_currentSortType = TrophyVO.ESortType.TYPE;
      UpdateMedalList();
    }

    public void OnSortAscending()
    {
      m_isAscending = true;
      UpdateMedalList();
    }

    public void OnSortDescending()
    {
      m_isAscending = false;
      UpdateMedalList();
    }

    /// <summary>
    /// The buttons for the current sort choices are disabled. Every medal is marked confirmed
    /// before re-sorting and rebuilding pages, so the next SetActiveGameObjects hides the medal
    /// badge.
    /// </summary>
    private void UpdateMedalList()
    {
      SetInteractable(m_sortAcquiredDateButton, m_currentSortType != TrophyVO.ESortType.ACQUIRED_DATE);
      SetInteractable(m_sortTypeButton, m_currentSortType != TrophyVO.ESortType.TYPE);
      SetInteractable(m_sortAscendingButton, m_isAscending != true);
      SetInteractable(m_sortDescendingButton, m_isAscending);
      foreach (var medal in m_allMedals)
      {
        medal.SetIsConfirmed(true);
      }
      SortMedal(m_currentSortType, m_isAscending);
      CreateMedalList();
    }
  }
}
