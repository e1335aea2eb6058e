/*
 * Displays the interior prefab for one shop slot and animates its replacement. SetInteriorVO swaps
 * the image without animation when the record differs from the current one. Upgraded fades the
 * current images out over UPGRADE_ANIMATION_TIME; OnUpgraded then swaps the prefab, plays a sound
 * and particle effects, and fades the new images in. The fades drive SetAlpha by name through
 * iTween's onupdate, and m_images holds the instances that each swap destroys and replaces.
 */
using Core;
using Game.Assets;
using Game.Common;
using Game.Lib;
using Game.VO;
using System.Collections.Generic;
using UnityEngine;

namespace Game.View.UpgradeParts
{
    public class Interior : MyMonoBehaviour
    {

        /// <summary>
        /// Slot index set in the inspector and exposed through GetInteriorPosition.
        /// </summary>
        [SerializeField]
        private int m_interiorPosition = 0;

        /// <summary>
        /// Instances created by ChangeImage and destroyed at the next swap; the fades recolor every
        /// entry.
        /// </summary>
        private List<GameObject> m_images = new List<GameObject>();

        private InteriorVO m_interiorVO;

        private static readonly float UPGRADE_ANIMATION_TIME = 0.5f;

        public int GetInteriorPosition()
        {
            return m_interiorPosition;
        }

        public void SetInteriorVO(InteriorVO vo)
        {
            // An equal record skips the rebuild, so repeated refreshes keep the existing instance.
            if(m_interiorVO != null && m_interiorVO.IsEqual(vo))
            {
                return;
            }
            m_interiorVO = vo;
            ChangeImage();
        }

        public void Upgrade(InteriorVO vo)
        {
            m_interiorVO = vo;
            iTween.ValueTo(gameObject, iTween.Hash(
                "from", 1.0f,
                "to", 0.0f,
                "time", UPGRADE_ANIMATION_TIME,
                "onupdate", "SetAlpha"));
            DelayAndRun(UPGRADE_ANIMATION_TIME, OnUpgraded, true);
        }

        private void OnUpgrade()
        {
            ChangeImage();
            PlayEffect("Prefab/Stage/Common/Particle/Upgradeeffect_02");
            Color color = Color.white;
            color.a = 0;
            SetImageColor(color);
            iTween.ValueTo(gameObject, iTween.Hash(
                "from", 0.0f,
                "to", 1.0f,
                "time", UPGRADE_ANIMATION_TIME,
                "onupdate", "SetAlpha"));
        }

        public void Upgraded(InteriorVO vo)
        {
            m_interiorVO = vo;
            // Fades from full alpha to zero; OnUpgraded runs once the same duration has passed.
            iTween.ValueTo(gameObject, iTween.Hash(
                "from", 1.0f,
                "to", 0.0f,
                "time", UPGRADE_ANIMATION_TIME,
                "onupdate", "SetAlpha"));
            DelayAndRun(UPGRADE_ANIMATION_TIME, OnUpgraded, true);
        }

        private void OnUpgraded()
        {
            ChangeImage();
            PlayEffect("Prefab/Stage/Common/Particle/UpgradeSubEffect");
            Color color = Color.white;
            // The new images start fully transparent so that the fade-in begins from nothing.
            color.a = 0;
            SetImageColor(color);
            iTween.ValueTo(gameObject, iTween.Hash(
                "from", 0.0f,
                "to", 1.0f,
                "time", UPGRADE_ANIMATION_TIME,
                "onupdate", "SetAlpha"));
        }

        private void SetAlpha(float value)
        {
            // White with the given alpha, so any earlier tint is replaced.
            Color color = Color.white;
            color.a = value;
            SetImageColor(color);
        }

        private void SetImageColor(Color color)
        {
            foreach (GameObject image in m_images)
            {
                UnityUtils.SetColors(image, color);
            }
        }

        private void ChangeImage()
        {
            UnityUtils.DestroyAll(m_images);
            // The bundle path is the lowercased shop type plus /upgrade_interior; a missing prefab
            // leaves no image once the old ones are destroyed.
            string shopType = m_interiorVO.GetShopMaster().GetShopType().ToLower();
            GameObject go = AssetBundlesStorehouse.GetInstance.GetPrefab(
                m_interiorVO.GetPrefabName(), shopType + "/upgrade_interior");
            if(go == null)
            {
                return;
            }
            GameObject viewGo = GameObject.Instantiate(go);
            SetParent(viewGo, transform, false);
            m_images.Add(viewGo);
        }

        private void PlayEffect(string prefabPath)
        {
            // The sound plays even when the effect prefab is missing.
            PlaySe(SoundManager.Se.Result_se_001);
            // Renderers are collected before any effect is spawned, so new effects do not receive
            // effects of their own.
            SpriteRenderer[] spriteRenderers = GetComponentsInChildren<SpriteRenderer>();
            UnityEngine.UI.Image[] images = GetComponentsInChildren<UnityEngine.UI.Image>();
            GameObject effectPrefab = AssetBundlesStorehouse.GetInstance.GetPrefab(prefabPath);
            if(effectPrefab == null)
            {
                return;
            }

            foreach (SpriteRenderer spriteRenderer in spriteRenderers)
            {
                // Renderers without a sprite get no effect; each spawned effect sits at its
                // renderer's origin with unit local scale.
                if(spriteRenderer.sprite == null)
                {
                    continue;
                }
                GameObject effect = GameObject.Instantiate(effectPrefab);
                effect.transform.SetParent(spriteRenderer.gameObject.transform);
                effect.transform.localPosition = Vector3.zero;
                effect.transform.localScale = Vector3.one;
            }

            foreach (UnityEngine.UI.Image image in images)
            {
                if (image.sprite == null)
                {
                    continue;
                }
                GameObject effect = GameObject.Instantiate(effectPrefab);
                effect.transform.SetParent(image.gameObject.transform);
                effect.transform.localPosition = Vector3.zero;
                effect.transform.localScale = Vector3.one;
            }
        }

    }
}
