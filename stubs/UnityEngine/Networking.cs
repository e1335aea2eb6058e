// Stand-in for the Unity engine: UnityEngine.Networking (UnityWebRequest, its download and upload
// handlers) and the host map. Requests are real HTTP, made with one shared HttpClient on a background
// task; the results (body chunks, status, headers) are handed to the main thread with Engine.Post, so
// isDone flips and `yield return` resumes on a frame, and DownloadHandlerScript's hooks run on the
// main thread as in Unity. Every request goes through HostMap, which (like a hosts file) sends the
// code's own hosts to the server stand-in; a host that is neither mapped nor on this machine is never
// called (it fails as an unknown host). Each request is logged: "[Request] POST <url> -> 200".
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
	/// <summary>
	/// Where the code's hosts really are, like a hosts file: HostMap.Set("api.app.example", "127.0.0.1:5080")
	/// sends http and https requests for that host to http://127.0.0.1:5080 with the same path and query.
	/// Set("*", target) maps every host that has no entry of its own.
	/// </summary>
	public static class HostMap
	{
		static readonly Dictionary<string, string> s_map = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		/// <summary>Maps a host name (no scheme, no port) to "address:port"; a null or empty target removes it.</summary>
		public static void Set(string host, string target)
		{
			lock (s_map)
			{
				if (string.IsNullOrEmpty(target)) s_map.Remove(host);
				else s_map[host] = target;
			}
		}

		/// <summary>The address a request for this URL really goes to: http://target/path?query for a mapped host, else the URL itself.</summary>
		public static Uri Resolve(string url)
		{
			Uri uri = new Uri(url, UriKind.Absolute);
			if (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps) return uri;
			string target;
			lock (s_map)
			{
				if (!s_map.TryGetValue(uri.Host, out target) && (IsLocal(uri) || !s_map.TryGetValue("*", out target))) return uri;
			}
			return new Uri("http://" + target + uri.PathAndQuery);
		}

		internal static bool IsLocal(Uri uri)
		{
			IPAddress ip;
			return uri.IsLoopback || (IPAddress.TryParse(uri.Host.Trim('[', ']'), out ip) && IPAddress.IsLoopback(ip));
		}

		internal static readonly HttpClient Client = new HttpClient(new SocketsHttpHandler
		{
			UseCookies = false,
			AllowAutoRedirect = true,
			ConnectTimeout = TimeSpan.FromSeconds(15),
			UseProxy = false,
		}) { Timeout = Timeout.InfiniteTimeSpan };
	}

	/// <summary>One HTTP exchange on a background task. onChunk runs on that task; the log line is posted to the main thread.</summary>
	internal sealed class HttpExchange
	{
		public string method = "GET";
		public string url;
		public Dictionary<string, string> requestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		public byte[] body;
		public int timeoutSeconds;
		public Action<long> onLength;
		public Action<byte[], int> onChunk;
		public readonly CancellationTokenSource cancel = new CancellationTokenSource();

		public long status;
		public string error;
		public volatile bool aborted;
		public readonly Dictionary<string, string> responseHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		public string statusLine;
		public long received;
		public long contentLength = -1;
		public long sent;

		static readonly HashSet<string> s_contentHeaders = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
		{ "Content-Type", "Content-Length", "Content-Encoding", "Content-Language", "Content-MD5", "Content-Disposition", "Expires", "Last-Modified" };

		/// <summary>Starts the exchange; the task ends when the whole body has been handed to onChunk or it failed.</summary>
		public Task Start()
		{
			bool offline = Application.internetReachability == NetworkReachability.NotReachable;
			return Task.Run(() => Run(offline));
		}

		async Task Run(bool offline)
		{
			Uri target = null, original = null;
			try
			{
				original = new Uri(url);
				target = HostMap.Resolve(url);
				bool mapped = target.Host != original.Host;
				if (offline || (!mapped && !HostMap.IsLocal(target)))
				{
					error = "Cannot resolve destination host";
					return;
				}
				using (HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(method), target))
				{
					if (body != null || method == "POST" || method == "PUT")
					{
						request.Content = new ByteArrayContent(body ?? new byte[0]);
						request.Content.Headers.ContentType = null;
					}
					if (mapped)
					{
						request.Headers.TryAddWithoutValidation("X-Forwarded-Host", original.Authority);
						request.Headers.TryAddWithoutValidation("X-Forwarded-Proto", original.Scheme);
					}
					foreach (KeyValuePair<string, string> h in requestHeaders)
					{
						if (s_contentHeaders.Contains(h.Key))
						{
							if (request.Content == null) continue;
							if (h.Key.Equals("Content-Length", StringComparison.OrdinalIgnoreCase)) continue;
							request.Content.Headers.Remove(h.Key);
							request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
						}
						else if (!h.Key.Equals("Host", StringComparison.OrdinalIgnoreCase)) request.Headers.TryAddWithoutValidation(h.Key, h.Value);
					}
					if (timeoutSeconds > 0) cancel.CancelAfter(TimeSpan.FromSeconds(timeoutSeconds));
					using (HttpResponseMessage response = await HostMap.Client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancel.Token))
					{
						sent = body != null ? body.Length : 0;
						status = (int)response.StatusCode;
						statusLine = "HTTP/" + response.Version.ToString(2) + " " + status + " " + response.ReasonPhrase;
						foreach (KeyValuePair<string, IEnumerable<string>> h in response.Headers) responseHeaders[h.Key] = string.Join(", ", h.Value);
						foreach (KeyValuePair<string, IEnumerable<string>> h in response.Content.Headers) responseHeaders[h.Key] = string.Join(", ", h.Value);
						contentLength = response.Content.Headers.ContentLength ?? -1;
						if (contentLength >= 0) onLength?.Invoke(contentLength);
						using (Stream stream = await response.Content.ReadAsStreamAsync(cancel.Token))
						{
							byte[] buffer = new byte[64 * 1024];
							int n;
							while ((n = await stream.ReadAsync(buffer, 0, buffer.Length, cancel.Token)) > 0)
							{
								byte[] chunk = new byte[n];
								Buffer.BlockCopy(buffer, 0, chunk, 0, n);
								Interlocked.Add(ref received, n);
								onChunk?.Invoke(chunk, n);
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				error = ErrorText(e);
			}
			finally
			{
				string line = "[Request] " + method + " " + url + (target != null && target.Host != original.Host ? " (via " + target.Authority + ")" : "")
					+ " -> " + (error == null ? status.ToString() : (status > 0 ? status + " " : "") + error);
				Engine.Post(() => Engine.Log(line));
			}
		}

		string ErrorText(Exception e)
		{
			if (aborted) return "Request aborted";
			if (e is OperationCanceledException) return "Request timeout";
			for (Exception x = e; x != null; x = x.InnerException)
				if (x is SocketException s)
				{
					if (s.SocketErrorCode == SocketError.HostNotFound || s.SocketErrorCode == SocketError.NoData || s.SocketErrorCode == SocketError.TryAgain) return "Cannot resolve destination host";
					if (status == 0) return "Cannot connect to destination host";
					return "Failed to receive data";
				}
			if (e is UriFormatException) return "Unknown Error: " + e.Message;
			return status == 0 ? "Cannot connect to destination host" : "Failed to receive data";
		}

		public void Abort()
		{
			aborted = true;
			try { cancel.Cancel(); } catch (ObjectDisposedException) { }
		}
	}

	/// <summary>What Send returns: an AsyncOperation that is done when the request is.</summary>
	public class UnityWebRequestAsyncOperation : AsyncOperation
	{
		public UnityWebRequest webRequest { get; internal set; }
	}

	public class UnityWebRequest : IDisposable
	{
		public const string kHttpVerbGET = "GET";

		readonly Dictionary<string, string> m_requestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		HttpExchange m_exchange;
		UnityWebRequestAsyncOperation m_operation;
		volatile bool m_isDone;
		string m_error;
		bool m_disposed;

		public UnityWebRequest() { method = kHttpVerbGET; }
		public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
		public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
		{
			this.url = url;
			this.method = method;
			this.downloadHandler = downloadHandler;
			this.uploadHandler = uploadHandler;
		}

		public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null); }

		public string url { get; set; }
		public string method { get; set; }
		/// <summary>Seconds before the request fails with "Request timeout"; 0 waits as long as it takes.</summary>
		public int timeout { get; set; }
		public DownloadHandler downloadHandler { get; set; }
		public UploadHandler uploadHandler { get; set; }
		public bool disposeDownloadHandlerOnDispose { get; set; } = true;
		public bool disposeUploadHandlerOnDispose { get; set; } = true;

		public bool isDone { get { return m_isDone; } }
		/// <summary>A system error (no connection, timeout, abort), as Unity 5 reports it; an HTTP error status is not one.</summary>
		public bool isError { get { return m_error != null; } }
		public string error { get { return m_error; } }
		public long responseCode { get; private set; }
		public float uploadProgress { get { return m_exchange == null ? -1f : (m_isDone || m_exchange.status > 0 ? 1f : 0f); } }
		public float downloadProgress
		{
			get
			{
				if (m_exchange == null) return -1f;
				if (m_isDone) return 1f;
				if (downloadHandler is DownloadHandlerScript s) return s.Progress;
				long length = Interlocked.Read(ref m_exchange.contentLength);
				return length > 0 ? Math.Min(1f, (float)Interlocked.Read(ref m_exchange.received) / length) : 0f;
			}
		}
		public ulong uploadedBytes { get { return m_exchange == null ? 0UL : (ulong)m_exchange.sent; } }
		public ulong downloadedBytes { get { return m_exchange == null ? 0UL : (ulong)Interlocked.Read(ref m_exchange.received); } }

		public void SetRequestHeader(string name, string value)
		{
			if (m_exchange != null) throw new InvalidOperationException("UnityWebRequest has already been sent; cannot modify headers");
			m_requestHeaders[name] = value;
		}

		Dictionary<string, string> m_responseHeaders;
		public string GetResponseHeader(string name)
		{
			string v;
			return m_responseHeaders != null && m_responseHeaders.TryGetValue(name, out v) ? v : null;
		}
		/// <summary>The response headers (names match whatever case is asked), or null before a response.</summary>
		public Dictionary<string, string> GetResponseHeaders()
		{
			return m_responseHeaders == null ? null : new Dictionary<string, string>(m_responseHeaders, StringComparer.OrdinalIgnoreCase);
		}

		public AsyncOperation Send() { return SendWebRequest(); }

		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			if (m_disposed) throw new ObjectDisposedException("UnityWebRequest");
			if (m_operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent; cannot begin a new request");
			m_operation = new UnityWebRequestAsyncOperation { webRequest = this };
			Uri parsed;
			if (string.IsNullOrEmpty(url) || !Uri.TryCreate(url, UriKind.Absolute, out parsed))
			{
				m_exchange = new HttpExchange();
				Finish("Cannot resolve destination host");
				return m_operation;
			}
			DownloadHandler handler = downloadHandler;
			HttpExchange x = m_exchange = new HttpExchange
			{
				method = method ?? kHttpVerbGET,
				url = url,
				body = uploadHandler?.data,
				timeoutSeconds = timeout,
			};
			if (uploadHandler != null && !string.IsNullOrEmpty(uploadHandler.contentType)) x.requestHeaders["Content-Type"] = uploadHandler.contentType;
			foreach (KeyValuePair<string, string> h in m_requestHeaders) x.requestHeaders[h.Key] = h.Value;
			if (handler != null)
			{
				x.onLength = length => Engine.Post(() => { if (!m_isDone) handler.OnContentLength(length); });
				x.onChunk = (chunk, n) => Engine.Post(() =>
				{
					if (m_isDone || x.aborted) return;
					if (!handler.OnData(chunk, n)) Abort();
				});
			}
			x.Start().ContinueWith(t => Engine.Post(() =>
			{
				if (m_isDone) return;
				responseCode = x.error != null && !(x.status > 0 && x.error == "Failed to receive data") ? 0 : x.status;
				if (x.statusLine != null) m_responseHeaders = new Dictionary<string, string>(x.responseHeaders, StringComparer.OrdinalIgnoreCase);
				if (x.error == null && handler != null) handler.OnComplete();
				Finish(x.error);
			}));
			return m_operation;
		}

		void Finish(string error)
		{
			m_error = error;
			m_isDone = true;
			m_operation.SetDone();
		}

		/// <summary>Stops the request: it is done at once, with the error "Request aborted".</summary>
		public void Abort()
		{
			if (m_exchange == null || m_isDone) return;
			m_exchange.Abort();
			responseCode = 0;
			Finish("Request aborted");
		}

		public void Dispose()
		{
			if (m_disposed) return;
			Abort();
			m_disposed = true;
			if (disposeDownloadHandlerOnDispose) downloadHandler?.Dispose();
			if (disposeUploadHandlerOnDispose) uploadHandler?.Dispose();
		}
	}

	/// <summary>Receives the body. Its hooks (ReceiveData, ReceiveContentLength, CompleteContent) run on the main thread.</summary>
	public abstract class DownloadHandler : IDisposable
	{
		public bool isDone { get; private set; }
		public byte[] data { get { return GetData(); } }

		protected virtual byte[] GetData() { return null; }
		protected virtual bool ReceiveData(byte[] data, int dataLength) { return true; }
		protected virtual void ReceiveContentLength(int contentLength) { }
		protected virtual void CompleteContent() { }
		protected virtual float GetProgress() { return 0f; }
		public virtual void Dispose() { }

		internal float Progress { get { return GetProgress(); } }
		internal void OnContentLength(long length) { ReceiveContentLength((int)Math.Min(length, int.MaxValue)); }
		internal bool OnData(byte[] chunk, int n) { return ReceiveData(chunk, n); }
		internal void OnComplete()
		{
			CompleteContent();
			isDone = true;
		}
	}

	/// <summary>Keeps the whole body in memory.</summary>
	public sealed class DownloadHandlerBuffer : DownloadHandler
	{
		readonly MemoryStream m_stream = new MemoryStream();
		protected override byte[] GetData() { return m_stream.ToArray(); }
		protected override bool ReceiveData(byte[] data, int dataLength)
		{
			m_stream.Write(data, 0, dataLength);
			return true;
		}
	}

	/// <summary>A handler whose subclass takes the body as it arrives (ReceiveData may return false to abort).</summary>
	public abstract class DownloadHandlerScript : DownloadHandler
	{
		public DownloadHandlerScript() { }
		/// <summary>Unity reuses the given buffer for each chunk; here every chunk comes in an array of its own.</summary>
		public DownloadHandlerScript(byte[] preallocatedBuffer)
		{
			if (preallocatedBuffer == null || preallocatedBuffer.Length < 1) throw new ArgumentException("Cannot create a preallocated-buffer DownloadHandlerScript backed by a null or zero-length array");
		}
	}

	public abstract class UploadHandler : IDisposable
	{
		public byte[] data { get { return GetData(); } }
		public string contentType { get; set; }
		protected virtual byte[] GetData() { return null; }
		public virtual void Dispose() { }
	}

	/// <summary>Sends the given bytes as the body (Content-Type application/octet-stream unless set).</summary>
	public sealed class UploadHandlerRaw : UploadHandler
	{
		readonly byte[] m_data;
		public UploadHandlerRaw(byte[] data)
		{
			m_data = data;
			contentType = "application/octet-stream";
		}
		protected override byte[] GetData() { return m_data; }
	}
}
