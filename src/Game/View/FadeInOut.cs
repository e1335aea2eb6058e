/*
 * Fades a black sprite by changing its alpha by 0.2 every frame while animation is on. A fade-in
 * runs alpha down from 1 and a fade-out runs it up from 0. When the value leaves 0..1, the
 * optional completion callback runs and, if m_isDestory is set, the object destroys itself.
 * SetIsAnimation pauses or resumes the stepping.
 */
using UnityEngine;
using Game.Common;

namespace Game.View
{
    public class FadeInOut : MyMonoBehaviour
    {
        private SpriteRenderer m_renderer;
        private Callback m_onComplete;

        [SerializeField]
        private bool m_isDestory = true;

        [SerializeField]
        private bool m_isFadeIn = true;
        private float m_fadeAlpha = 1f;

        private bool m_isAnimation = true;

        public Callback SetOnComplete { set { m_onComplete = value; } }

        // Use this for initialization
        void Start()
        {
            m_renderer = transform.GetComponent<SpriteRenderer>();

            // Start sets the starting alpha from the direction, replacing the field's default.
            m_fadeAlpha = m_isFadeIn ? 1f : 0f;
        }

        // Update is called once per frame
        void Update()
        {
            if (!m_isAnimation)
            {
                return;
            }

            Fade();
        }

        public void SetIsAnimation(bool value)
        {
            m_isAnimation = value;
        }

        private void Fade()
        {
            if (m_renderer == null)
            {
                return;
            }

            m_renderer.color = new Color(0, 0, 0, m_fadeAlpha);
            // The step is applied per frame, so the duration depends on frame rate. The colour
            // drawn this frame uses the value from before the step.
            m_fadeAlpha += m_isFadeIn ? -0.2f : 0.2f;

            // Animation stops once the new value falls outside 0..1, for example when a fade-in
            // steps below 0 after drawing a value near 0. The callback and the destroy happen on
            // that same frame.
            m_isAnimation = m_fadeAlpha >= 0 && m_fadeAlpha <= 1;

            if (m_isAnimation)
            {
                return;
            }

            if (m_onComplete != null)
            {
                m_onComplete();
            }

            if (m_isDestory)
            {
                Destroy(transform.gameObject);
            }
        }
    }
}
