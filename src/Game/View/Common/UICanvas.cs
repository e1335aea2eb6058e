using UnityEngine;
using Game.Lib;

namespace Game.View.Common
{
    public class UICanvas : Game.Common.MyMonoBehaviour {

        /// カメラ
        private Camera m_mainCamera;

        /// 自身のトランスフォーム
        private RectTransform m_transform;

        /// 計算したか
        private bool m_isCalculated = false;

        /// ここから初期化するか
        [SerializeField] private bool m_isInitialize = true;

        /// <summary>
        /// Use this for initialization
        /// </summary>
        void Start () {
            m_transform = GetComponent<RectTransform>();
        }
	
        /// <summary>
        /// Update is called once per frame
        /// </summary>
        void Update () {
            // Sizes the canvas once, after Camera.main exists; ReCalc allows another pass.
            if (m_isCalculated) { return; }

            // 計算できる状態か
            if (m_mainCamera != null || m_transform == null || !m_isInitialize) { return; }
		
            // カメラ メインカメラ設定
            m_mainCamera = Camera.main;
            if( m_mainCamera == null) { return; }

            // サイズ取得
            Vector2 size = GameUtils.GetScreenSize();
            m_transform.sizeDelta = size;

            m_isCalculated = true;
        }

        /// <summary>
        /// 再計算
        /// </summary>
        public void ReCalc()
        {
            m_mainCamera = null;
            m_isCalculated = false;
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public void Initialize()
        {
            m_isInitialize = true;
        }

        /// <summary>
        /// リセット
        /// </summary>
        public void Reset()
        {
            // Also turns off initialization; Initialize must be called before sizing runs again.
            m_mainCamera = null;
            m_isInitialize = false;
        }
    }
}
