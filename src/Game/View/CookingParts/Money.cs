/*
 * Coin a customer leaves behind. SetCustomerVO copies its sprite from a prefab chosen by the
 * customer's rating. A tap directly on it, or ForceAccept, plays the money sound and runs the
 * callback stored by SetParam.
 */
using UnityEngine;
using Game.Common;
using Game.VO;
using Game.Lib;
using Core;
using Game.Assets;
using System.Collections.Generic;

namespace Game.View.CookingParts
{
    /// <summary>
    /// お金
    /// </summary>
    public class Money : BaseTouch
    {
        [SerializeField]
        private SpriteRenderer m_spriteRenderer;

        private MyMonoBehaviour.Callback m_onTouched;

        private CustomerVO m_customerVO;

        public Money() { }

        /// <summary>
        /// タッチ開始
        /// </summary>
        public override void TouchBegan(Vector2 touchPos) {}

        /// <summary>
        /// タッチ中
        /// </summary>
        public override void TouchMoved(Vector2 touchPos) {}

        /// <summary>
        /// タッチ終了
        /// </summary>
        public override bool TouchEnded(Vector2 touchPos, List<GameObject> drops)
        {
            // Only the first drop is examined: if it is this object the coin is collected,
            // otherwise the loop stops. An empty list returns false.
            foreach (GameObject drop in drops)
            {
                if (drop != null && 
                    drop.transform == transform)
                {
                    OnTouch();
                    return true;
                }
                else
                {
                    break;
                }
            }

            return false;
        }

        public void SetCustomerVO(CustomerVO customerVO)
        {
            // A null customer is stored but leaves the current sprite unchanged.
            m_customerVO = customerVO;
            if (m_customerVO != null)
            {
                ChangeImage();
            }
        }

        private void ChangeImage()
        {
            string prefabPath = string.Empty;
            // Ratings are checked from Perfect down to None, and the first that holds picks the
            // prefab.
            if (m_customerVO.IsPerfect())
            {
                prefabPath = "Prefab/Stage/Common/MoneyPerfect";
            }
            else if (m_customerVO.IsExelent())
            {
                prefabPath = "Prefab/Stage/Common/MoneyExelent";
            }
            else if (m_customerVO.IsGreat())
            {
                prefabPath = "Prefab/Stage/Common/MoneyGreat";
            }
            else if (m_customerVO.IsNone())
            {
                prefabPath = "Prefab/Stage/Common/Money";
            }

            GameObject prefab = AssetBundlesStorehouse.GetInstance.GetPrefab(prefabPath);
            if (prefab == null)
            {
                return;
            }

            // Only the sprite is copied from the prefab; the prefab itself is not placed in the
            // scene.
            SpriteRenderer spriteRenderer = MyMonoBehaviour.GetComponent<SpriteRenderer>(prefab);
            if (spriteRenderer == null)
            {
                return;
            }

            SpriteRenderer spriteRendererTarget = m_spriteRenderer;
            // When no renderer is assigned in the inspector, the object's own SpriteRenderer is
            // used.
            if (spriteRendererTarget == null)
            {
                spriteRendererTarget = GetComponent<SpriteRenderer>();
            }
            if (spriteRendererTarget == null)
            {
                return;
            }

            spriteRendererTarget.sprite = spriteRenderer.sprite;
        }

        /// <summary>
        /// タッチしたとき
        /// </summary>
        public void OnTouch()
        {
            PlaySe(SoundManager.Se.Money, gameObject);
            SafePerform(m_onTouched);
        }

        /// <summary>
        /// コールバックの設定
        /// </summary>
        public void SetParam(MyMonoBehaviour.Callback callback)
        {
            m_onTouched = callback;
        }

        /// <summary>
        /// お金を受け取る
        /// </summary>
        public void ForceAccept()
        {
            // Goes through the same path as a tap, so the sound and callback behave identically.
            OnTouch();
        }
    }
}
