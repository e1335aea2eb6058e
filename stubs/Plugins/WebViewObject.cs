// Stand-in for the unity-webview plug-in (WebViewObject, a native web view laid over the game):
// nothing is shown. The component remembers the URL it was told to load (Url) and whether it is
// visible (Visible), and reports each load as done at once by calling the callback given to Init, if
// any, with that URL. Scripts, cookies, margins and size change nothing, and a page is not fetched,
// with one exception: a page whose body submits its form on load (the forms the game writes with
// Utils.CreatePostHtml) has that form posted, as its script would, and the answer becomes the page:
// its text is logged ("[WebView] POST url -> status: text") and its form kept, so that the user can
// fill it and send it (Submit; the Player's "web NAME=VALUE..."). Posts go only to hosts the host map
// sends to a stand-in (UnityEngine.Networking.HostMap); any other is logged as not reached.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Networking;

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

	static readonly HttpClient s_client = new HttpClient(new SocketsHttpHandler { UseProxy = false, UseCookies = false });

	/// <summary>The form of the page shown (its action and fields), or null.</summary>
	string m_formAction;
	Dictionary<string, string> m_formFields;

	public void LoadURL(string url)
	{
		Url = url;
		UnityEngine.Engine.Log("[WebView] " + url);
		m_formAction = null;
		if (url.StartsWith("file://") && File.Exists(new Uri(url).LocalPath))
		{
			string html = File.ReadAllText(new Uri(url).LocalPath);
			ReadForm(html, url);
			if (Regex.IsMatch(html, "onload=\"[^\"]*\\.submit\\(\\)")) Submit(null);
		}
		if (m_callback != null)
		{
			m_callback(url);
		}
	}

	/// <summary>Posts the page's form with these fields filled in (the user's typing and the submit button).</summary>
	public void Submit(IDictionary<string, string> typed)
	{
		if (m_formAction == null) { UnityEngine.Engine.LogError("[WebView] no form on the page"); return; }
		Dictionary<string, string> fields = new Dictionary<string, string>(m_formFields);
		if (typed != null) foreach (KeyValuePair<string, string> f in typed) fields[f.Key] = f.Value;
		string action = m_formAction;
		Uri target = HostMap.Resolve(action);
		if (target.AbsoluteUri == new Uri(action).AbsoluteUri) { UnityEngine.Engine.Log("[WebView] POST " + action + " not reached (no stand-in for its host)"); m_formAction = null; return; }
		using (HttpResponseMessage response = s_client.Send(new HttpRequestMessage(HttpMethod.Post, target) { Content = new FormUrlEncodedContent(fields) }))
		{
			string html = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
			Url = action;
			ReadForm(html, action);
			string text = WebUtility.HtmlDecode(Regex.Replace(Regex.Replace(html, "<(script|style)[^>]*>.*?</\\1>", " ", RegexOptions.Singleline), "<[^>]+>", " "));
			UnityEngine.Engine.Log("[WebView] POST " + action + " -> " + (int)response.StatusCode + ": " + Regex.Replace(text, "\\s+", " ").Trim());
		}
	}

	/// <summary>Keeps the page's first form: its action (against the page's address) and its named fields' values.</summary>
	void ReadForm(string html, string pageUrl)
	{
		Match form = Regex.Match(html, "<form[^>]*action=\"([^\"]*)\"[^>]*>(.*?)</form>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
		m_formAction = form.Success ? new Uri(new Uri(pageUrl), WebUtility.HtmlDecode(form.Groups[1].Value)).AbsoluteUri : null;
		m_formFields = new Dictionary<string, string>();
		if (!form.Success) return;
		foreach (Match input in Regex.Matches(form.Groups[2].Value, "<input[^>]*>", RegexOptions.IgnoreCase))
		{
			Match name = Regex.Match(input.Value, "name=\"([^\"]*)\""), value = Regex.Match(input.Value, "value=\"([^\"]*)\"");
			if (name.Success) m_formFields[WebUtility.HtmlDecode(name.Groups[1].Value)] = value.Success ? WebUtility.HtmlDecode(value.Groups[1].Value) : string.Empty;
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
