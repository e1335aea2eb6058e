// Stand-in for the Unity engine: WWW (the old download class) and WWWForm. An http(s) URL is a real
// request through the host map (see Networking.cs), logged like UnityWebRequest's; a file:// URL or a
// plain local path (how the code reads StreamingAssets) reads the file on a background task. Either
// way the result reaches the main thread on a later frame, and a coroutine can `yield return` a WWW.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		readonly string m_url;
		volatile bool m_isDone;
		HttpExchange m_exchange;
		byte[] m_bytes = new byte[0];
		string m_error;

		public WWW(string url)
		{
			m_url = url;
			Uri uri;
			bool http = Uri.TryCreate(url, UriKind.Absolute, out uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
			if (http) Request();
			else ReadFile(uri != null && uri.IsFile ? uri.LocalPath : url);
		}

		void Request()
		{
			HttpExchange x = m_exchange = new HttpExchange { method = "GET", url = m_url };
			MemoryStream body = new MemoryStream();
			x.onChunk = (chunk, n) => { lock (body) body.Write(chunk, 0, n); };
			x.Start().ContinueWith(t => Engine.Post(() =>
			{
				if (m_isDone) return;
				lock (body) m_bytes = body.ToArray();
				// WWW reports an HTTP error status as its error text, e.g. "404 Not Found".
				if (x.error != null) m_error = x.error;
				else if (x.status >= 400) m_error = x.statusLine.Substring(x.statusLine.IndexOf(' ') + 1);
				m_isDone = true;
			}));
		}

		void ReadFile(string path)
		{
			Task.Run(() =>
			{
				byte[] data = null;
				string error = null;
				try { data = File.ReadAllBytes(path); }
				catch (Exception) { error = "Couldn't open file " + path; }
				Engine.Post(() =>
				{
					if (m_isDone) return;
					if (data != null) m_bytes = data;
					m_error = error;
					m_isDone = true;
				});
			});
		}

		public override bool keepWaiting { get { return !m_isDone; } }
		public bool isDone { get { return m_isDone; } }
		public string url { get { return m_url; } }
		public string error { get { return m_error; } }
		public string text { get { return m_bytes.Length == 0 ? "" : Encoding.UTF8.GetString(m_bytes); } }

		/// <summary>A new texture from the downloaded image (its size read from the PNG or JPEG data).</summary>
		public Texture2D texture
		{
			get
			{
				Texture2D t = new Texture2D(2, 2);
				t.LoadImage(m_bytes);
				return t;
			}
		}

		/// <summary>Stops a request still running; the object stays not done.</summary>
		public void Dispose()
		{
			if (!m_isDone && m_exchange != null) m_exchange.Abort();
		}

		// ---- URL escaping as Unity's WWWTranscoder does it: space as '+', other reserved bytes as %xx (lower-case hex) ----
		const string Forbidden = "@&;:<>=?\"'/\\!#%+$,{}|^[]`";

		public static string EscapeURL(string s) { return EscapeURL(s, Encoding.UTF8); }
		public static string EscapeURL(string s, Encoding e)
		{
			if (s == null) return null;
			if (s == "") return "";
			StringBuilder b = new StringBuilder();
			foreach (byte c in e.GetBytes(s))
			{
				if (c == ' ') b.Append('+');
				else if (c < 32 || c > 126 || Forbidden.IndexOf((char)c) >= 0) b.Append('%').Append(c.ToString("x2"));
				else b.Append((char)c);
			}
			return b.ToString();
		}

		public static string UnEscapeURL(string s) { return UnEscapeURL(s, Encoding.UTF8); }
		public static string UnEscapeURL(string s, Encoding e)
		{
			if (s == null) return null;
			if (s.IndexOf('%') < 0 && s.IndexOf('+') < 0) return s;
			List<byte> bytes = new List<byte>();
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c == '+') bytes.Add((byte)' ');
				else if (c == '%' && i + 2 < s.Length && Uri.IsHexDigit(s[i + 1]) && Uri.IsHexDigit(s[i + 2]))
				{
					bytes.Add(Convert.ToByte(s.Substring(i + 1, 2), 16));
					i += 2;
				}
				else
				{
					int n = char.IsHighSurrogate(c) && i + 1 < s.Length ? 2 : 1;
					bytes.AddRange(e.GetBytes(s.Substring(i, n)));
					i += n - 1;
				}
			}
			return e.GetString(bytes.ToArray());
		}
	}

	/// <summary>Form data for a POST: only the Facebook stand-in is given one, and it sends nothing.</summary>
	public class WWWForm
	{
		public void AddField(string fieldName, string value) { }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null) { }
	}
}
