/*
 * Shows download progress while a DownloadProxy fetches the target asset bundles. Each update
 * scales the bar's width to the download rate and prints the counts. When the download finishes,
 * the proxy's finish callback is read, the proxy is disposed, and then the callback runs.
 */
using Game.Common;
using Game.VO;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Scene
{
	public class DownloadScene : BaseScene
	{
		[SerializeField] private GameObject m_downloadTexts = null;
		[SerializeField] private Text m_debugLogText = null;
		
		[SerializeField] private GameObject m_bar = null;
		[SerializeField] private Text m_counter = null;
		
		private Game.Model.DownloadProxy m_downloadProxy = null;
		
		protected override void Initialize()
		{
			m_downloadProxy = new Game.Model.DownloadProxy();
			// Starts fetching the target asset bundles; LoadedAssetBundles finishes when they are in.
			m_downloadProxy.GetTargetAssetBundles(LoadedAssetBundles);
		}
		
		private void LoadAssetBundles()
		{
		}
		
		private void LoadedAssetBundles()
		{
			//コールバック取り出し
			MyMonoBehaviour.Callback callback = m_downloadProxy.GetOnFinished();
			//データダウンロードを止める
			m_downloadProxy.Dispose();
			
			//コールバック登場！ここで呼び出す
			if (callback != null)
			{
				callback();
			}
		}
		
		protected override void UpdateChildScene()
		{
			if (m_bar == null)
			{
				return;
			}
			//バー部分取得
			RectTransform barRectTransform = m_bar.GetComponent<RectTransform>();
			if (barRectTransform == null)
			{
				return;
			}
		
			//バーの横の長さを変形して、バーが進行している演出をする
			Vector3 scale = Vector3.one;
			// The rate becomes the bar's x scale, so a rate of 0.25 draws the bar at a quarter of
			// its full width; the counter then shows, for example, "3 / 12".
			scale.x = m_downloadProxy.GetDownloadRate();
			barRectTransform.localScale = scale;
			
			//カウンターをセット
			m_counter.text = m_downloadProxy.GetDownloadCount() + " / " + m_downloadProxy.GetTotalDownloadCount();
		}
	}
}
