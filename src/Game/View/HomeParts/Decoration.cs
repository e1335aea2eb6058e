using UnityEngine;
using System.Collections.Generic;

namespace Game.View.HomeParts {
  public class Decoration : Game.Common.MyMonoBehaviour {
    private Game.VO.DecorationVO           m_decoration;
    private GameObject                     m_decorationPrefab;
    private List<Transform>                m_effectParents = new List<Transform>(); 
    private List<GameObject>               m_effectPrefabs = new List<GameObject>();
    private bool                           m_isAppear      = false;
    private bool                           m_isAppeared    = false;
    private bool                           m_isLoaded      = false;

    /// <summary>
    /// The effects are shown once, after loading completes and Appear has been called, in either
    /// order.
    /// </summary>
    void Update() {
      if(!m_isLoaded) {
        return;
      }
      if(m_isAppeared) {
        return;
      }
      if (m_isAppear) {
        foreach (var effect in m_effectPrefabs) {
          SetActive(effect , true);
        }
        // The decoration itself appears 0.2 seconds after its effects.
        DelayAndRun(0.2f, OnShowDecoration);
        m_isAppeared = true;
      }
    }

    public void SetDecoration(Game.VO.DecorationVO value) {
      m_decoration = value;
      if (m_decoration == null) {
        return;
      }
      // The load is asynchronous; LoadedGameObject is called later, and Update does nothing until
      // then.
      var loadedGameObjects = new Game.Assets.AssetBundlesStorehouse.AsyncLoad (
          LoadedGameObject , 
          m_decoration.GetAssetBundleName() , 
          m_decoration.GetPrefabPath()
      );
      loadedGameObjects.originalPosition = true;
      loadedGameObjects.SetParent(gameObject);
      Game.Assets.AssetBundlesStorehouse.GetInstance.LoadAndGetGameObjectAsync(loadedGameObjects , m_decoration.IsStreaming());
    }

    private void LoadedGameObject(Dictionary<string, GameObject> gameObjects) {
      gameObjects.TryGetValue(m_decoration.GetPrefabPath(), out m_decorationPrefab);
      // The decoration starts hidden, and only new decorations wait for Appear with effects;
      // others are shown at once.
      SetActive(m_decorationPrefab, false);
      if (m_decoration.IsNew()) {
        SetAppearEffect();
      } else {
        SetActive(m_decorationPrefab , true);
      }
      m_isLoaded = true;
    }

    public void Appear(Callback callback) {
      // Repeated calls are ignored, and the callback runs only on the first call.
      if (m_isAppear) {
        return;
      }
      m_isAppear = true;
      SafePerform(callback);
    }

    private void SetAppearEffect() {
      if (m_decorationPrefab == null) {
        return;
      }

      // Looks for children named Effect_01, Effect_02 and so on, stopping at the first missing
      // number.
      var effectNumber = 1;
      while (true) {
        Transform parent = m_decorationPrefab.transform.FindChild("Effect_"+Core.Utils.ZeroPadding(effectNumber, 2));
        if (parent == null) {
          break;
        }
        m_effectParents.Add(parent);
        effectNumber ++;
      }

      var effecPath = string.Empty;
      if (m_decoration.IsCat()) {
        effecPath = "Prefab/Home/Effect/GetCatEffect";
      } else {
        effecPath = "Prefab/Home/Effect/GetIlluminationEffect";
      }

      // With no effect anchors, a single effect is placed at the decoration's local position.
      if (m_effectParents.Count <= 0) {
        var effectPrefab = CreatePrefab(effecPath);
        if (effectPrefab == null) {
          return; 
        }
        effectPrefab.transform.localPosition = m_decorationPrefab.transform.localPosition;
        m_effectPrefabs.Add(effectPrefab);
        SetActive(effectPrefab , false);
      }

      foreach (var parent in m_effectParents) {
        GameObject go = null;
        go = SetPrefab(effecPath, parent);
        // If one effect fails to load, the anchors after it get no effect.
        if (go == null) {
          return;
        }
        m_effectPrefabs.Add(go);
        SetActive(go , false);
      }
    }


    private void OnShowDecoration() {
      SetActive(m_decorationPrefab , true);
    }

    public void Dispose() {
      // Unity's overloaded comparison makes this false once the object has been destroyed.
      if (this != null) {
        Destroy(gameObject);
      }
    }
  }
}
