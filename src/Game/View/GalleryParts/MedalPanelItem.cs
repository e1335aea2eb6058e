/*
 * Shows one medal inside a panel. SetMedal loads the medal's icon prefab into its holder. Each
 * frame, the item checks the shared selection dictionary and shows a select mark numbered with the
 * key under which this medal is stored. OnSelect passes the medal and its loaded icon object to
 * the callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using Game.Common;
using Game.Scene;
using Game.VO;
using Game.View.Common;

namespace Game.View.GalleryParts
{
    public class MedalPanelItem : MyMonoBehaviour
    {
        [SerializeField] private GameObject m_medalParent;
        [SerializeField] private GameObject m_selectIcon;
        [SerializeField] private Text m_numberText;

        MedalVO m_medal;
        GameObject m_medalIcon;
        Action<MedalVO, GameObject> m_onSelect = null;
        Dictionary<int, MedalVO> m_selectedMedals = null;

        void Update()
        {
            if (m_selectedMedals == null)
            {
                return;
            }

            // The mark is cleared every frame and set again only while a matching entry exists, so
            // removing the medal from the dictionary hides it on the next frame. If the medal
            // appears under several keys, the last key enumerated sets the number.
            SetActive(m_selectIcon, false);

            foreach (KeyValuePair<int, MedalVO> kvp in m_selectedMedals)
            {
                if (kvp.Value == null)
                {
                    continue;
                }

                if (kvp.Value.GetCode() == m_medal.GetCode())
                {
                    SetActive(m_selectIcon, true);
                    SetText(m_numberText, kvp.Key);
                    continue;
                }
            }
        }

        public void SetMedal(MedalVO value)
        {
            m_medal = value;
            if (m_medal == null)
            {
                return;
            }

            LoadPrefab(OnLoadMedalIcon, m_medal.GetListPrefabPath(), m_medal.GetListAssetBundleName(), m_medalParent, false, false);
        }

        public void SetSelectedMedals(Dictionary<int, MedalVO> values)
        {
            m_selectedMedals = values;
        }

        public void SetOnSelect(Action<MedalVO, GameObject> value)
        {
            m_onSelect = value;
        }

        void OnLoadMedalIcon(GameObject go)
        {
            // The field stays null until this load callback runs, so a selection made earlier
            // passes a null icon.
            m_medalIcon = go;
            SetParent(m_medalIcon, m_medalParent, false);
        }

        public MedalVO GetMedal()
        {
            return m_medal;
        }

        public void OnSelect()
        {
            SafePerform(m_onSelect, m_medal, m_medalIcon);
        }
    }
}
