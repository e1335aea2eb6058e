/*
 * Progress bar for asset downloads. Callers set the total and then report loaded counts, and the
 * bar width is recomputed in the next Update only after the count has changed.
 */
namespace Game.View.Common
{
	using Game.Common;
	using Game.Assets;

	using Core;
	using UnityEngine;

	public class AssetDownloadProgress : MyMonoBehaviour
	{
		[SerializeField] private RectTransform m_progress = null;

		private int m_totalAssetNum;
		private int m_loadedAssetNum;
		
		private bool m_isUpdateBar;

        /// <summary>
        /// Bar width at 100 percent; the height is always set to 42.4.
        /// </summary>
        private int MAX_WIDTH = 272;

        public static AssetDownloadProgress Build()
        {
            var asset = AssetBundlesStorehouse.GetInstance.GetGameObject("Prefab/Common/Loading/AssetDownloadProgress");
            if (asset == null)
            {
                return null;
            }
            return asset.GetComponent<AssetDownloadProgress>();
        }
		void Awake()
		{
			Camera mainCamera = Camera.main;
			if (mainCamera != null)
			{
				Vector3 mainCameraPos = mainCamera.transform.position;
				// Children are raised by the main camera's y position; without a main camera they
				// stay where they are.
				foreach (Transform componentTransform in transform)
				{
					Vector3 pos = componentTransform.localPosition;
					pos.y += mainCameraPos.y;
					componentTransform.localPosition = pos;
				}
			}
		}
		public void SetTotalAssetNum( int num )
		{
			m_totalAssetNum = num;
			// Resets the loaded count but does not flag the bar for redraw.
			m_loadedAssetNum = 0;
		}
		public void Loaded()
		{
			++m_loadedAssetNum;
			m_isUpdateBar = true;
		}
		
		/// <summary>
		/// 現在のアセットを読み込んだ数
		/// </summary>
		/// <param name="num"></param>
		public void SetLoadedAssetNum(int num)
		{
			// An unchanged count leaves the redraw flag as it is.
			if (m_loadedAssetNum == num)
			{
				return;
			}
			m_loadedAssetNum = num;
			m_isUpdateBar = true;
		}

		
		void Update()
		{
			// 小メモリの端末動作軽減のためフレームを飛ばして更新
			if (m_isUpdateBar )
			{
				UpdateProgressBar();
				m_isUpdateBar = false;
			}
		}

		private void UpdateProgressBar()
		{
			if (m_progress != null && m_totalAssetNum != 0 )
			{
				// e.g. 34 of 136 assets gives 0.25 and a width of 68. Counts past the total are
				// capped at full width, and a zero total leaves the bar unchanged.
				float loadProgress = (float)m_loadedAssetNum / (float)m_totalAssetNum;

				if (loadProgress > 1.0f)
					loadProgress = 1.0f;

                m_progress.sizeDelta = new Vector2(MAX_WIDTH * loadProgress, 42.4f);
			}
		}


        /// <summary>
        /// 一定時間後に削除する.演出用
        /// </summary>
        /// <param name="time">秒</param>
        public void DelayAndDestroy(float time)
		{ 
			// Dispose runs after the given number of seconds.
			DelayAndRun(time, new Callback(Dispose), true);
		}

        /// <summary>
        /// 線画を画面から削除する.
        /// </summary>
        public void Dispose()
        {
            Destroy(gameObject);
        }
	}
}
