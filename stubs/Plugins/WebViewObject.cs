// Stand-in for the unity-webview plug-in (WebViewObject, a native web view laid over the game):
// nothing is shown and nothing is fetched. The component remembers the URL it was told to load (Url)
// and whether it is visible (Visible), and reports each load as done at once by calling the callback
// given to Init, if any, with that URL. Scripts, cookies, margins and size change nothing.
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
	public delegate void Callback(string message);

	Callback m_callback;

	public string Url { get; private set; }

	public bool Visible { get; private set; }

	public void Init(Callback cb)
	{
		m_callback = cb;
	}

	public void LoadURL(string url)
	{
		Url = url;
		UnityEngine.Engine.Log("[WebView] " + url);
		if (m_callback != null)
		{
			m_callback(url);
		}
	}

	public void EvaluateJS(string js)
	{
	}

	public void RemoveAllCookie()
	{
	}

	public void SetVisibility(bool visibility)
	{
		Visible = visibility;
	}

	public void SetMargins(Vector4 margins)
	{
	}

	public void SetPositionAndSize(int x, int y, int width, int height, float pivotX, float pivotY)
	{
	}
}
