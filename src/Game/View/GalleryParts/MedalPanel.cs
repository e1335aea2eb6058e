/*
 * Fills a fixed set of slot transforms with medal items, one per medal, spread across frames by a
 * coroutine. The medal list, the selection dictionary and the selection callback are set first.
 * CreateItems then instantiates a MedalPanelItem for each medal in order, up to the number of
 * slots. Item selections come back through OnSelected and are forwarded to the callback given to
 * SetOnSelected.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Game.Common;
using Game.VO;
using Game.Scene;
using Game.View.Common;
using Core;
using Game.Assets;

namespace Game.View.GalleryParts
{

    public class MedalPanel : MyMonoBehaviour
    {
        [SerializeField] private Transform[] m_parents;

        System.Action<MedalVO, GameObject> m_onSelected = null;
        /// <summary>
        /// The same dictionary object is handed to every created item, and each item reads it every
        /// frame. Changes to it therefore show on all items without recreating them.
        /// </summary>
        Dictionary<int, MedalVO> m_selectedMedals = null;
        List<MedalVO> m_medals = new List<MedalVO>();

        public static GameObject GetPrefab()
        {
            return AssetBundlesStorehouse.GetInstance.GetPrefab("Prefab/Collection/MedalPanel");
        }

        public void SetMedals(List<MedalVO> values)
        {
            m_medals = values;
        }

        public void SetOnSelected(System.Action<MedalVO, GameObject> value)
        {
            m_onSelected = value;
        }

        public void SetSelectedMedals(Dictionary<int, MedalVO> values)
        {
            m_selectedMedals = values;
        }

        public void CreateItems()
        {
            // SetSelectedMedals must be called before this, because each item receives the
            // dictionary reference when it is created.
            StartCoroutine(CreateIcons());
        }

        IEnumerator CreateIcons()
        {
            if (m_medals == null)
            {
                yield break;
            }

            if (m_parents == null)
            {
                yield break;
            }

            int index = 0;
            GameObject prefab = AssetBundlesStorehouse.GetInstance.GetPrefab("Prefab/Collection/MedalPanelItem");
            foreach (MedalVO medal in m_medals)
            {

                // Medals beyond the slot count get no item: with 10 medals and 8 slots, only the
                // first 8 are created.
                if (m_parents.Length <= index)
                {
                    break;
                }
                Transform parent = m_parents[index];
                GameObject go = Instantiate(prefab);
                MedalPanelItem source = GetComponent<MedalPanelItem>(go, false);
                if (source == null)
                {
                    // The loop stops at the first instance without a MedalPanelItem, so later
                    // medals get no items.
                    break;
                }

                source.SetMedal(medal);
                source.SetOnSelect(OnSelected);
                source.SetSelectedMedals(m_selectedMedals);

                SetParent(go, parent, false);
                
                index++;

                // Yielding here creates one item per frame.
                yield return null;
            }
        }

        void LoadIcon(MedalVO medal, Transform parent)
        {
            if (medal == null)
            {
                return;
            }

            AssetBundlesStorehouse.AsyncLoad param = new AssetBundlesStorehouse.AsyncLoad();
            param.callback = LoadedIcon;
            param.assetBundleName = medal.GetListAssetBundleName();
            param.SetPrefabName = medal.GetListPrefabPath();
            param.originalPosition = true;
            param.parent = parent;
            AssetBundlesStorehouse.GetInstance.LoadAndGetGameObjectAsync(param, false);
        }

        void LoadedIcon(Dictionary<string, GameObject> gameObjects)
        {
        }

        public void OnSelected(MedalVO medal, GameObject icon)
        {
            SafePerform(m_onSelected, medal, icon);
        }
    }

}
