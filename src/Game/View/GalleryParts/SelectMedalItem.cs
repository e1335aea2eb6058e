/*
 * Shows one numbered slot of the selected-medal set. The slot displays either an empty marker or a
 * copy of a medal icon, plus a remove button while a medal is present. Callers set the index,
 * medal and icon, then call Apply. The next Update rebuilds the slot and shows the icon holder
 * again through a one-frame wait.
 */
using UnityEngine;
using UnityEngine.UI;
using Game.Assets;
using Game.Common;
using Game.Scene;
using Game.VO;
using Game.View.Common;
using Core;

namespace Game.View.GalleryParts
{
    public class SelectMedalItem : MyMonoBehaviour
    {
        [SerializeField] private GameObject m_emptyIconParent;
        [SerializeField] private GameObject m_medalIconParent;
        [SerializeField] private Button m_removeButton;
        [SerializeField] private Text m_numberText;

        MedalVO m_medal;
        GameObject m_medalIcon;
        System.Action<int> m_onRemoveMedal;
        int m_index;

        /// <summary>
        /// Starts as true so the first Update builds the slot even if Apply is never called.
        /// </summary>
        bool m_isDirty = true;

        void Update()
        {
            if (m_isDirty)
            {
                UpdateUI();

                // The holder is enabled again inside the WaitOneFrame callback, after UpdateUI has
                // left it hidden.
                WaitOneFrame(() => {
                    SetActive(m_medalIconParent, true);
                });

                m_isDirty = false;
            }
        }

        public void SetIndex(int value)
        {
            m_index = value;
        }

        public int GetIndex()
        {
            return m_index;
        }

        public void SetMedal(MedalVO value)
        {
            m_medal = value;
        }

        public void SetMedalIcon(GameObject value)
        {
            m_medalIcon = value;
        }

        public void SetOnRemoveMedal(System.Action<int> value)
        {
            m_onRemoveMedal = value;

            SetButtonListener(m_removeButton, OnRemoveMedal);
        }

        public void Apply()
        {
            SetActive(m_medalIconParent, false);
            m_isDirty = true;
        }

        void UpdateUI()
        {
            SetText(m_numberText, m_index);

            SetActive(m_removeButton, (m_medal != null));

            SetActive(m_emptyIconParent, (m_medal == null));
            SetActive(m_medalIconParent, false);

            // Old children are cleared on every rebuild, so repeated updates do not stack icons.
            UnityUtils.RemoveAllChildren(m_medalIconParent);

            if (m_medal == null)
            {
                return;
            }

            // Without a source icon, the prefab is loaded from its asset bundle. With one, a copy
            // is instantiated and the source object stays where it is.
            if (m_medalIcon == null)
            {
                LoadPrefab(m_medal.GetListPrefabPath(), m_medal.GetListAssetBundleName(), m_medalIconParent, false, false);
                return;
            }

            GameObject go = (GameObject)Instantiate(m_medalIcon);
            if (go == null)
            {
                return;
            }

            SetParent(go, m_medalIconParent, false);
        }

        public bool ExistMedal()
        {
            return (m_medal != null);
        }

        void OnRemoveMedal()
        {
            // The owner is notified before the medal is cleared, so ExistMedal still returns true
            // during the callback.
            SafePerform(m_onRemoveMedal, m_index);

            m_medal = null;
            
            UpdateUI();
        }
    }
}
