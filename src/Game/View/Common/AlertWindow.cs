/*
 * Alert popup built from a prefab with a message and a close callback. It sizes its window to the
 * message's line count and width, and scales the window and text in from zero. OnClose runs the
 * callback and destroys the object.
 */
namespace Game.View.Common
{
	using UnityEngine;
	using UnityEngine.UI;
	using Game.Common;
	using Game.Assets;


	using Core;

	public class AlertWindow : MyMonoBehaviour
	{
		[SerializeField] private Text m_message = null;
		[SerializeField] private GameObject m_window = null;
		[SerializeField] private Transform m_windowParent = null;

		private Callback m_onClose;

		public static GameObject Build(string message, Callback onClose)
		{
			GameObject asset = AssetBundlesStorehouse.GetInstance.GetGameObject("Prefab/Common/Window/AlertWindow");
			if (asset == null)
			{
				// Returns null when the prefab or its AlertWindow component is missing; in the
				// second case the loaded object is destroyed first.
				return null;
			}
			AlertWindow alert = asset.GetComponent<AlertWindow>();
			if (alert == null)
			{
				Destroy(asset);
				return null;
			}
			alert.SetMessage(message);
			alert.SetOnClose(onClose);
			return asset;
		}

		private void Start()
		{
			// Sizing also runs from SetMessage inside Build, so it runs twice and the scale-in
			// tween is started both times.
			RecalcWindowSize();
		}

		private void SetMessage(string message)
		{
			SetTexts(message);
			RecalcWindowSize();
		}

		private void SetOnClose(Callback onClose)
		{
			m_onClose = onClose;
		}

		private void SetTexts(string message)
		{
			Utils.SetText(m_message, message);
		}

		/// <summary>
		/// ウィンドウの大きさを再計算する.
		/// </summary>
		private void RecalcWindowSize()
		{
			if (m_message == null || m_window == null)
			{
				return;
			}

			RectTransform wRect = m_window.GetComponent<RectTransform>();
			RectTransform msgRect = m_message.gameObject.GetComponent<RectTransform>();
			RectTransform window = m_windowParent.GetComponent<RectTransform>();

			if (string.IsNullOrEmpty(m_message.text) || UnityUtils.IsNull(new RectTransform[] { wRect, msgRect, window }))
			{
				// An empty message or a missing rect closes the alert at once, which runs the
				// close callback and destroys it.
				OnClose();
				return;
			}

			// テキストの改行数を調べてウィンドウの大きさを再計算する
			float windowHeight = (Utils.CountChar(m_message.text, '\n') + 1) * m_message.fontSize + 150;
			wRect.sizeDelta = new Vector2(m_message.preferredWidth + 100, windowHeight);
			window.sizeDelta = wRect.sizeDelta;

			// Both start at zero scale, and iTween grows them to full size over half a second.
			wRect.localScale = Vector3.zero;
			msgRect.localScale = Vector3.zero;

			iTween.ScaleTo(m_window, iTween.Hash("x", 1, "y", 1, "z", 1, "time", 0.5f));
			iTween.ScaleTo(m_message.gameObject, iTween.Hash("x", 1, "y", 1, "z", 1, "time", 0.5f));
		}

		public void OnClose()
		{
			SafePerform(m_onClose);
			Destroy(this.gameObject);
		}
	}
}
