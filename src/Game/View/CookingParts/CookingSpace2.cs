using UnityEngine;
using System.Collections.Generic;
using Game.Common;

namespace Game.View.CookingParts {
  /// <summary>
  /// 指定の具材を置いた時に「ドサッ」となるアニメーションをつける
  /// </summary>
  public class CookingSpace2 : CookingSpace {
    [SerializeField]
    private List<int> m_addFoodstuffAnimationNumber;

    private Dictionary<int, GameObject> m_animationPrefabs = new Dictionary<int, GameObject>();
    private Game.View.Common.AnimationEventHandler m_animationEventHandler;
    private Collider2D m_collider;

    /// <summary>
    /// Each listed ingredient number gets one hidden animation instance, built up front for the
    /// current foodstuff level.
    /// </summary>
    protected override void Start() {
      base.Start();
      // With no numbers configured, nothing is built and AddFoodstuff never starts an animation.
      if (m_addFoodstuffAnimationNumber == null || m_addFoodstuffAnimationNumber.Count == 0) {
        return;
      }
      m_collider = GetCollider();
      foreach (var numer in m_addFoodstuffAnimationNumber) {
        var foodstuffLevel = GetCurrentFoodstuffLevel(numer);
        var prefab = GetAnimationPrefab(numer, foodstuffLevel);
        if(prefab == null) {
          continue;
        }
        // Dictionary.Add throws on a duplicate key, so each ingredient number may appear only once
        // in the list.
        m_animationPrefabs.Add(numer, prefab);
      }
    }

    public override bool AddFoodstuff(Game.VO.FoodstuffMasterVO foodstuff) {
      if(!base.AddFoodstuff(foodstuff)) {
        return false;
      }
      // Animations play only after the base class has accepted the ingredient.
      foreach (var numer in m_addFoodstuffAnimationNumber) {
        if(foodstuff.GetBaseType() == numer) {
          StartAnimation(numer);
        }
      }
      return true;
    }

    private GameObject GetAnimationPrefab(int foodstuffNum, int foodstuffLevel) {
      var prefab = CreatePrefab(GetAnimationPrefabName(foodstuffNum, foodstuffLevel));
      // Instances are parented under this station and kept inactive until an animation starts.
      SetParent(prefab, transform, false);
      SetActive(prefab, false);

      return prefab;
    }

    public string GetAnimationPrefabName(int foodstuffNum, int foodstuffLevel) {
      // For example, ingredient 3 at level 1 loads
      // Prefab/Stage/<shop>/Foods/Animation/Animation_03_01.
      return "Prefab/Stage/" + GetCurrentShopName() + 
                      "/Foods/Animation/Animation_" + 
                      Core.Utils.ZeroPadding(foodstuffNum, 2)+ "_" + 
                      Core.Utils.ZeroPadding(foodstuffLevel, 2);
    }

    /// <summary>
    /// アニメーションスタート。
    /// </summary>
    private void StartAnimation(int num) {
      GameObject go = null;
      if (m_animationPrefabs.TryGetValue(num, out go)) {
        m_animationEventHandler = Core.UnityUtils.GetComponent<Game.View.Common.AnimationEventHandler>(go, true);
        if (m_animationEventHandler == null) {
          return;
        }
        // Activating the object plays the animation, and its finish event hides it again and
        // restores input; the collider stays off until then.
        m_animationEventHandler.SetListener(Game.View.Common.AnimationEventHandler.FINISH_HANDLE, () => { FinishedAnimation(go); });
        SetEnable(m_collider, false);
        SetActive(go, true);
      }
    }

    private void FinishedAnimation(GameObject go) {
      SetEnable(m_collider, true);
      SetActive(go, false);
    }
  }
}
