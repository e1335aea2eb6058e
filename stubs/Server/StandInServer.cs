// Stand-in for the game's own server and CDN, which are not here.
//
// One small HTTP server on http://127.0.0.1:PORT/ (HttpListener; port 0 picks a free one) plays both
// hosts the client knows: the API host (api.app.example, RootProxy's default, DbName "release_") and
// the CDN host (cache.app.example). The client reaches them through the Unity stand-in's host map
// (UnityEngine.Networking.HostMap.Set(host, "127.0.0.1:PORT")); a mapped request carries
// X-Forwarded-Host, so the two hosts can be told apart, though their paths never collide.
//
// API (src/Game/Model/BaseProxy.cs, ApiLoader): POST <path>.mpac with a JSON body (LitJson) whose game
// data, where there is any, is MessagePack inside "data" (a JSON array of byte values). Headers:
// X-App-Client-Version, X-App-Device-Type ("2"), X-App-Time, X-App-Token, and for a known user
// X-App-User-Id (registered) or X-App-Register (its uuid, before registration), with X-App-Signature =
// MD5(CLIENT_VERSION_HASH-uuid-clientVersion-deviceType-time-body), checked here as the client makes
// it (CLIENT_VERSION_HASH is the client's own placeholder constant). The answer is MessagePack made
// by the game's own MsgPack.ObjectPacker from the game's own response VO types, so it decodes exactly
// as BaseProxy.ParseVO<T> reads it. Every answer carries X-App-Time and X-APP-ASSET-VERSION, and
// X-APP-MASTER-VERSION while the server has newer masters (ServerState.MasterVersion).
//
// Errors: HTTP 400 with the error number (Game.Model.ErrorCode) in X-App-Error-Code (the client reads
// it as X-APP-ERROR-CODE; header names are case-blind); maintenance is 503 with code 1192 and
// X-App-Force-Maintenance (its end, unix seconds); a forced update is 400 with 1193; a closed
// application 400 with 1196; an unknown path 404.
//
// CDN: GET /Assets/Android/<asset version>/<bundle name> gives a placeholder bundle (the format of
// stubs/UnityEngine/AssetBundle.cs: "#name: <bundle>" and one asset path a line), made from
// Data/bundles.txt; GET /masters/masters_<master version> gives the newer masters; GET
// /informations/index.html gives the news page.
// It also plays the publisher's account-transfer site (Bridge.cs), reached from the title's web view.
//
// Every answer is computed from the request and the state (ServerState: users, wallets, profiles,
// shop progress, play logs, login days, tutorials, ...), kept in memory behind one lock, and in a
// JSON file between runs when StateFile is set. The masters it computes with are the ones the app
// ships (MasterData: Assets/StreamingAssets); its own rules are data (Data/rules.txt, ng_words.txt).
// Router.cs holds the router and a call's view of its request; each area of endpoints has its own
// file: Registration.cs, Users.cs, LoginBonus.cs, Masters.cs (and Cdn.cs), Stages.cs, Ranking.cs,
// Events.cs, Achievements.cs, Advertisements.cs, Tutorials.cs, Mails.cs, FriendRanking.cs,
// Upgrades.cs, Collabos.cs, Repairs.cs, CoinDeposits.cs.
//
// Settings outside the code: STANDIN_STREAMING_ASSETS (where the app's masters are, when they are not
// found from the working folder), STANDIN_SERVER_STATE (a default StateFile), STANDIN_SERVER_LOG (log
// each exchange to standard error).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Game.Model;

namespace Server
{
	public sealed class StandInServer : IDisposable
	{
		readonly int m_askedPort;
		readonly Router m_router = new Router();
		HttpListener m_listener;
		Thread m_thread;
		volatile bool m_stopping;

		public StandInServer(int port = 0)
		{
			m_askedPort = port;
			State = new ServerState();
			Registration.Register(m_router);
			Users.Register(m_router);
			LoginBonus.Register(m_router);
			Masters.Register(m_router);
			Stages.Register(m_router);
			StageResults.Register(m_router);
			Ranking.Register(m_router);
			Events.Register(m_router);
			Achievements.Register(m_router);
			Advertisements.Register(m_router);
			Tutorials.Register(m_router);
			Mails.Register(m_router);
			FriendRanking.Register(m_router);
			Upgrades.Register(m_router);
			Collabos.Register(m_router);
			Repairs.Register(m_router);
			CoinDeposits.Register(m_router);
		}

		/// <summary>The port it listens on (known after Start).</summary>
		public int Port { get; private set; }

		public ServerState State { get; private set; }

		/// <summary>
		/// A file that keeps the users between runs (JSON; STANDIN_SERVER_STATE by default, else none):
		/// read by Start when it exists, written after every API call that succeeded.
		/// </summary>
		public string StateFile { get; set; } = Environment.GetEnvironmentVariable("STANDIN_SERVER_STATE");

		/// <summary>Where each exchange is reported ("[Server] POST /api/... -> 200"); standard error when STANDIN_SERVER_LOG is set, else none.</summary>
		public Action<string> Log { get; set; } = string.IsNullOrEmpty(Environment.GetEnvironmentVariable("STANDIN_SERVER_LOG")) ? null : (Action<string>)Console.Error.WriteLine;

		public void Start()
		{
			if (m_listener != null) return;
			m_stopping = false;
			if (!string.IsNullOrEmpty(StateFile) && File.Exists(StateFile))
				lock (State.Sync) State.Load(StateFile);
			for (int attempt = 0; ; attempt++)
			{
				// Started again after Stop, it keeps its port, as a server that comes back does.
				int port = m_askedPort != 0 ? m_askedPort : Port != 0 && attempt == 0 ? Port : FreePort();
				HttpListener listener = new HttpListener();
				listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
				try
				{
					listener.Start();
				}
				catch (HttpListenerException) when (m_askedPort == 0 && attempt < 10)
				{
					listener.Close();
					continue;
				}
				m_listener = listener;
				Port = port;
				break;
			}
			HttpListener accepting = m_listener;
			m_thread = new Thread(() => Accept(accepting)) { IsBackground = true, Name = "StandInServer" };
			m_thread.Start();
		}

		static int FreePort()
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		void Accept(HttpListener listener)
		{
			while (!m_stopping)
			{
				HttpListenerContext context;
				try
				{
					context = listener.GetContext();
				}
				catch (Exception) when (m_stopping)
				{
					return;
				}
				catch (HttpListenerException)
				{
					continue;
				}
				Task.Run(() => Serve(context));
			}
		}

		void Serve(HttpListenerContext context)
		{
			HttpListenerRequest request = context.Request;
			HttpListenerResponse response = context.Response;
			Reply reply;
			try
			{
				byte[] body;
				using (MemoryStream ms = new MemoryStream())
				{
					request.InputStream.CopyTo(ms);
					body = ms.ToArray();
				}
				reply = Handle(request.HttpMethod, request.Url.AbsolutePath, request.Url.Query, request.Headers, body);
			}
			catch (Exception e)
			{
				reply = Reply.Fail(500, ErrorCode.DALTALOR_UnknownError);
				Log?.Invoke("[Server] " + e);
			}
			try
			{
				response.StatusCode = reply.Status;
				response.Headers["X-App-Time"] = State.Clock().ToString();
				foreach (KeyValuePair<string, string> h in reply.Headers) response.Headers[h.Key] = h.Value;
				response.ContentType = reply.ContentType;
				response.ContentLength64 = reply.Body.Length;
				response.OutputStream.Write(reply.Body, 0, reply.Body.Length);
				response.Close();
			}
			catch (Exception) { response.Abort(); }
			Log?.Invoke("[Server] " + request.HttpMethod + " " + request.Url.AbsolutePath + " -> " + reply.Status + (reply.Error != null ? " (" + reply.Error + ")" : ""));
		}

		/// <summary>One exchange: the API (POST *.mpac) or the CDN (GET).</summary>
		Reply Handle(string method, string path, string query, System.Collections.Specialized.NameValueCollection headers, byte[] body)
		{
			if (method == "GET" || method == "HEAD") return Cdn.Get(State, path, query);
			if (method != "POST") return Reply.Fail(405, ErrorCode.Request_InvalidRequestError);
			if (Bridge.Handles(path))
				lock (State.Sync)
				{
					Reply page = Bridge.Post(State, path, body);
					if (!string.IsNullOrEmpty(StateFile)) State.Save(StateFile);
					return page;
				}
			if (path.EndsWith(".cmpac"))
			{
				// The encrypted form needs the client's AES key, a placeholder; no caller asks for it.
				return Reply.Fail(400, ErrorCode.Request_NeedEncryptError);
			}
			if (!path.EndsWith(".mpac")) return Reply.Fail(404, ErrorCode.Request_InvalidRequestError);
			string api = path.Substring(0, path.Length - ".mpac".Length);
			Route route;
			if (!m_router.TryGet(api, out route)) return Reply.Fail(404, ErrorCode.Request_InvalidRequestError);
			Call call = new Call(State, api, headers, body);
			lock (State.Sync)
			{
				Reply notice = State.Notice(call);
				if (notice != null) return notice;
				try
				{
					call.Authorize(route.Access);
					object result = route.Handler(call);
					if (!string.IsNullOrEmpty(StateFile)) State.Save(StateFile);
					Reply reply = Reply.Pack(result, State.AssetVersion);
					if (State.MasterVersion != null) reply.Headers["X-APP-MASTER-VERSION"] = State.MasterVersion;
					return reply;
				}
				catch (ApiException e)
				{
					Reply r = Reply.Fail(e.Status, e.Code);
					r.Error = e.Message;
					return r;
				}
			}
		}

		/// <summary>Stops answering (the server is down: connections are refused) until Start.</summary>
		public void Stop()
		{
			m_stopping = true;
			if (m_listener != null)
			{
				try { m_listener.Stop(); m_listener.Close(); } catch (Exception) { }
				m_listener = null;
			}
		}

		public void Dispose() { Stop(); }
	}

	/// <summary>What goes back: status, extra headers, body.</summary>
	public sealed class Reply
	{
		public int Status = 200;
		public string ContentType = "application/x-msgpack";
		public byte[] Body = new byte[0];
		public readonly Dictionary<string, string> Headers = new Dictionary<string, string>();
		public string Error;

		public static Reply Pack(object value, int assetVersion)
		{
			Reply r = new Reply();
			r.Body = new MsgPack.ObjectPacker().Pack(value);
			r.Headers["X-APP-ASSET-VERSION"] = assetVersion.ToString();
			return r;
		}

		public static Reply Fail(int status, ErrorCode code)
		{
			Reply r = new Reply { Status = status, ContentType = "text/plain; charset=utf-8" };
			r.Headers["X-App-Error-Code"] = ((int)code).ToString();
			r.Error = code.ToString();
			r.Body = Encoding.UTF8.GetBytes(code.ToString());
			return r;
		}

		public static Reply Raw(int status, string contentType, byte[] body)
		{
			return new Reply { Status = status, ContentType = contentType, Body = body };
		}
	}
}
