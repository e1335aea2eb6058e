/*
 * Sends the game's HTTP API calls and interprets their results. ApiLoader is a single Unity
 * component that persists across scenes. It builds each POST URL from the server host, signs the
 * body and adds headers, and runs the request as a coroutine with a timeout and an offline check.
 * Success goes to the caller's callback, and the response can be cached per URL; failure goes to
 * retry, maintenance or closure popups. Every response's headers first go to a static hook that
 * BaseProxy installs in its static constructor, so BaseProxy's static flags are set before
 * ApiLoader reads them in OnComplete and CheckNotice. BaseProxy is the base for the proxies: it
 * wraps ApiLoader's loads, runs coroutines on the loader component and decodes MessagePack
 * responses, decrypting them first when asked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using Core;
using Game.Common;
using Game.Lib;
using Game.Scene;
using Game.VO;
using LitJson;
using UnityEngine;
using UnityEngine.Networking;

namespace Game.Model
{
    /// <summary>
    /// Unity component that runs every request coroutine. The request registry, response cache, id
    /// counter and native callbacks are all static, so they are shared whichever instance does the
    /// work.
    /// </summary>
    public class ApiLoader : MyMonoBehaviour
    {
		/// <summary>
		/// These two delegates are used only by the native path in LoadInAnotherThread; the
		/// coroutine path uses onComplete and onError.
		/// </summary>
		public delegate void OnSuccess(byte[] data);
		public delegate void OnFailure(ApiStatus.EHttpStatus status);

		/// <summary>
		/// Real seconds counted from just before Send; when it runs out the request goes to the
		/// retry popup rather than the error callback.
		/// </summary>
		private static readonly float TIME_OUT = 30f;	// 30s

		/// <summary>
		/// Only one pair of handlers is held, and each LoadInAnotherThread call overwrites it, so
		/// native responses are delivered to the handlers of the most recent call.
		/// </summary>
		private static OnSuccess s_onSuccess;
		private static OnFailure s_onFailure;

		/// <summary>
		/// Host object kept across scene loads by DontDestroyOnLoad, so running request coroutines
		/// are not stopped by a scene change.
		/// </summary>
		private static GameObject s_parent = null;
		private static ApiLoader s_instance = null;
		/// <summary>
		/// Snapshot of RootProxy.ServerHost used only by LoadInAnotherThread; it stays empty until
		/// UpdateServerHost runs, while CreateUrl reads RootProxy.ServerHost afresh on every call.
		/// </summary>
		private string m_serverHost = string.Empty;

		public delegate void onError(UnityWebRequest www);
		public delegate void onComplete(byte[] data);
		/// <summary>
		/// Value type, so each copy in the two dictionaries or in a lambda is independent;
		/// Caching's changes to responseData and requestTime reach only the cached copy.
		/// </summary>
		public struct RequestData
		{
			public string url;
			public object requestData;
			public onComplete complete;
			public onError error;
			public MyMonoBehaviour.Callback offline;
			/// <summary>
			/// Key into s_currentRequestDatas; Retry looks the request up again by this id.
			/// </summary>
			public long requestId;
			/// <summary>
			/// Cache validity in the units of Utils.GetNowUnixTime; zero or less means the response
			/// is never cached.
			/// </summary>
			public long lifespan;
			public long requestTime;
			public byte[] responseData;
		}

		/// <summary>
		/// Seeded from the current Unix time on first use and then advanced once per Load, so ids
		/// do not repeat within a session; the current value is also sent as X-App-Token.
		/// </summary>
		private static long s_requestId = 0;
		/// <summary>
		/// In-flight requests. An entry is removed only by a successful completion, so after a
		/// timeout or error it stays and Retry can resend it.
		/// </summary>
		private static Dictionary<long, RequestData> s_currentRequestDatas = new Dictionary<long, RequestData>();
		/// <summary>
		/// One cached response per full URL, extension included, whatever the request body; two
		/// calls to the same API with different bodies share one entry.
		/// </summary>
		private static Dictionary<string, RequestData> s_responseCaches = new Dictionary<string, RequestData>();

		/// <summary>
		/// Called with the response headers before any success or error handling, so the app-state
		/// flags it sets can be checked in the same pass.
		/// </summary>
		private static Action<Dictionary<string, string>> s_parseResponseHeader = null;

		/// <summary>
		/// Sent as X-App-Client-Version and mixed into the signature; it is filled from
		/// GetClientVersion only when null or empty.
		/// </summary>
		private static string s_clientVersion = "CLIENT_VERSION_PLACEHOLDER";
		/// <summary>
		/// Prepended to every signature input in CreateSignature.
		/// </summary>
		private static readonly string CLIENT_VERSION_HASH = "CLIENT_VERSION_HASH_PLACEHOLDER";

		/// <summary>
		/// Lazy singleton. Unity's overloaded null check makes a destroyed component compare equal
		/// to null, so after Dispose a new component is added to the same parent object.
		/// </summary>
		public static ApiLoader GetInstance()
		{
			if(s_parent == null)
			{
				s_parent = new GameObject("ApiLoader");
				GameObject.DontDestroyOnLoad(s_parent);
			}
			if(s_instance == null)
			{
				s_instance = s_parent.AddComponent<ApiLoader>();
			}
			return s_instance;
		}

		/// <summary>
		/// Destroys only the component, not its host object; the static registry and cache survive,
		/// and the next GetInstance adds a fresh component.
		/// </summary>
		public void Dispose()
		{
			GameObject.Destroy(this);
		}

		private void OnDestory()
		{
		}

		/// <summary>
		/// Installed by BaseProxy's static constructor; a later call replaces the single hook.
		/// </summary>
		public static void SetParseResponseHeader(Action<Dictionary<string, string>> value)
		{
			s_parseResponseHeader = value;
		}

        /// <summary>
        /// For api "user/login", aes true gives ServerHost followed by "user/login.cmpac", and aes
        /// false gives "user/login.mpac". The extension only chooses the endpoint; decrypting the
        /// reply is up to the caller, through ParseVO with aes.
        /// </summary>
        private string CreateUrl(string api, bool aes)
        {
            if (aes)
            {
                return RootProxy.ServerHost + api + ".cmpac";
            }
            else
            {
                return RootProxy.ServerHost + api + ".mpac";
            }
        }

		/// <summary>
		/// Overload without a body: the server receives "{}" and the ".mpac" endpoint.
		/// </summary>
		public void Load(string url, onComplete callback, onError callbackError = null, long lifespan = 0)
		{
			Load(url, null, callback, callbackError, lifespan);
		}
        /// <summary>
        /// The id advances even on a cache hit. On a hit the callback runs synchronously, before
        /// Load returns, and the error callback is never called; otherwise the request is
        /// registered and a coroutine is started.
        /// </summary>
        public void Load(string url, object request, onComplete callback = null, onError callbackError = null, long lifespan = 0, bool aes = false)
		{
			url = CreateUrl (url, aes);

			CalcRequestId ();

			if(IsExistCache(url) == false)
			{
				RequestData requestData = AddRequestData(url, request, callback, callbackError, s_requestId, lifespan);
				StartCoroutine(Request(requestData));
			}
			else
			{
				OnCompleteUseCache(GetCache(url));
			}
		}
        /// <summary>
        /// Same flow as Load, but the caller can yield until the request coroutine ends. On timeout
        /// or error the coroutine ends once the popup is shown, and a retry later runs in a new
        /// coroutine that this one does not wait for.
        /// </summary>
        public IEnumerator LoadWithCoroutine(string url, object request, onComplete callback = null, onError callbackError = null, long lifespan = 0, bool aes = false)
        {
            url = CreateUrl(url, aes);

            CalcRequestId();

            if (IsExistCache(url) == false)
			{
                RequestData requestData = AddRequestData(url, request, callback, callbackError, s_requestId, lifespan);

                Coroutine coroutine = StartCoroutine(Request(requestData));
                yield return coroutine;
            }
            else
			{
                OnCompleteUseCache(GetCache(url));
            }
        }
		/// <summary>
		/// Linear scan over in-flight requests comparing full URLs.
		/// </summary>
		private bool IsExistRequest(string url)
		{
			foreach(KeyValuePair<long, RequestData> pair in s_currentRequestDatas)
			{
				RequestData requestData = pair.Value;
				if(requestData.url == url)
				{
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// A hit needs requestTime + lifespan &gt; now. Example: cached at 1000 with lifespan 60 is
		/// a hit up to 1059 and a miss from 1060. Expired entries are not removed here; they are
		/// overwritten by the next Caching for that URL.
		/// </summary>
		private bool IsExistCache(string url)
		{
			RequestData requestData;
			if(s_responseCaches.TryGetValue(url, out requestData) == false)
			{
				return false;
			}
			long nowTime = Utils.GetNowUnixTime();
			return (requestData.lifespan + requestData.requestTime) > nowTime;
		}
		/// <summary>
		/// Returns a default struct when the URL is absent, so callers check IsExistCache first.
		/// </summary>
		private RequestData GetCache(string url)
		{
			RequestData requestData;
			s_responseCaches.TryGetValue(url, out requestData);
			return requestData;
		}
		/// <summary>
		/// Only an unexpired entry is removed; an expired one stays in the map but already counts
		/// as a miss.
		/// </summary>
		public void RemoveCache(string url)
		{
			if(IsExistCache(url) == false)
			{
				return;
			}
			s_responseCaches.Remove(url);
		}
		/// <summary>
		/// If the clock reads T on the first call, the ids issued are T+1, T+2 and so on; later
		/// calls only increment.
		/// </summary>
		private void CalcRequestId()
		{
			if(s_requestId == 0)
			{
				s_requestId = Utils.GetNowUnixTime();
			}
			s_requestId++;
			if(s_requestId > long.MaxValue)
			{
				s_requestId = 0;
			}
		}
		/// <summary>
		/// Stores the entry under requestId, overwriting any entry with the same id; requestTime
		/// stays 0 until Caching stamps the cached copy.
		/// </summary>
		private RequestData AddRequestData(string url, object request, onComplete callback, onError callbackError, long requestId, long lifespan)
		{
			RequestData requestData = new RequestData();
			requestData.url = url;
			requestData.requestData = request;
			requestData.complete = callback;
			requestData.error = callbackError;
			requestData.requestId = requestId;
			requestData.lifespan = lifespan;
			requestData.responseData = new byte[]{};
			s_currentRequestDatas[requestId] = requestData;
			return requestData;
		}
		/// <summary>
		/// The fixed headers are always sent. Signature headers are added only when a user exists:
		/// a registered user signs with their UUID and sends their numeric id; an unregistered user
		/// with a non-empty UUID signs with it and sends it as X-App-Register; otherwise nothing is
		/// signed. X-App-Time and the signature share one nowTime, so the server can recompute the
		/// signature.
		/// </summary>
		private Dictionary<string, string> CreateHeader(string body)
		{
			if(string.IsNullOrEmpty (s_clientVersion))
			{
				s_clientVersion = GetClientVersion ();
			}

			Dictionary<string, string> header = new Dictionary<string, string>();
			long nowTime = Utils.GetNowUnixTime();
			// The user is looked up at send time, so a retried request uses the current login
			// state.
			UserVO user = RootProxy.GetInstance.GetUserProxy().GetUser();
			header.Add("Content-Type", "application/json; charset=UTF-8");

			header.Add("X-App-Client-Version", s_clientVersion);
			header.Add("X-App-Device-Type", GetDeviceType());
			header.Add("X-App-Time", nowTime.ToString());
			header.Add("X-App-Token", s_requestId.ToString());

			if(user != null)
			{
				if(user.IsRegistered())
				{
					header.Add("X-App-Signature", CreateSignature(nowTime, body, user.GetUUID()));
					header.Add("X-App-User-Id",  user.GetId().ToString());
				}
				else
				{
					string uuid = user.GetUUID();
					if(string.IsNullOrEmpty(uuid) == false)
					{
						header.Add("X-App-Signature", CreateSignature(nowTime, body, uuid));
						header.Add("X-App-Register", uuid);
					}
				}
			}

			return header;
		}
		/// <summary>
		/// A null request or header map is skipped silently.
		/// </summary>
		private void AttachRequestHeader(UnityWebRequest www, Dictionary<string, string> header)
		{
			if(www == null)
			{
				return;
			}
			if(header == null)
			{
				return;
			}
			foreach (KeyValuePair<string, string> pair in header) {
				www.SetRequestHeader(pair.Key, pair.Value);
			}
		}
		/// <summary>
		/// Builds the body once per attempt. Null becomes "{}", a byte array is posted unchanged,
		/// and any other object is serialized to JSON. Headers and signature are rebuilt on every
		/// attempt, so a retry carries a fresh time and signature.
		/// </summary>
		private IEnumerator Request(RequestData requestData)
		{
			string body = "{}";
			byte[] postBytes = System.Text.Encoding.UTF8.GetBytes(body);

			if (requestData.requestData != null) {
				if(requestData.requestData is byte[])
				{
					// The bytes are decoded only so the signature covers text matching the posted
					// bytes; the posted bytes are left as they are.
					body = System.Text.Encoding.UTF8.GetString((byte[])requestData.requestData);
					postBytes = (byte[])requestData.requestData;
				}
				else
				{
					body = JsonMapper.ToJson(requestData.requestData);
					postBytes = System.Text.Encoding.UTF8.GetBytes(body);
				}
			}

			using(UnityWebRequest www = new UnityWebRequest( requestData.url, "POST" ))
			{
				// The deadline uses the real-time clock, so time scale and pausing do not stretch
				// it.
				float endTime = Time.realtimeSinceStartup + TIME_OUT;

				www.uploadHandler = new UploadHandlerRaw(postBytes);
				www.downloadHandler = new DownloadHandlerBuffer();

				// ヘッダーの追加
				Dictionary<string, string> headers = CreateHeader(body);
				AttachRequestHeader(www, headers);

				www.Send ();

				// Polled once a frame; leaving with yield break disposes the request through the
				// using block.
				while(!www.isDone)
				{
					// With a null request, GetHttpStatus yields OFFLINE, so OnError passes this
					// straight to the caller's error callback.
					if(IsOnline() == false)
					{
						// オフラインだった。
						OnError(null, requestData);
						yield break;
					}

					// Leaves the entry in s_currentRequestDatas so that the retry popup can resend
					// it.
					if(Time.realtimeSinceStartup >= endTime)
					{
						// のーれすぽんす！！
						TimeOut(requestData);
						yield break;
					}

					yield return null;
				}

				// A transport error or any status that does not map to SUCCESS goes to OnError.
				if(www.isDone && !www.isError && GetHttpStatus(www) == ApiStatus.EHttpStatus.SUCCESS)
				{
					// 成功した。
					OnComplete(www, requestData);
				}
				else
				{
					// 失敗した
					OnError(www, requestData);
				}
			}
		}
		private bool OnRemoteCertificateValidationCallback(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
		{
			return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
		}
		private bool IsOnline()
		{
			return UnityUtils.IsOnline();
		}
		/// <summary>
		/// A timeout never reaches the caller's error callback; only the retry popup is shown.
		/// </summary>
		private void TimeOut(RequestData requestData)
		{
			PopupRetry(requestData);
		}
		private void RemoveRequestData(long requestId)
		{
			s_currentRequestDatas.Remove(requestId);
		}
		/// <summary>
		/// The header hook runs first so that closure and master-version flags from this response
		/// are set before the checks below. The entry is removed so Retry cannot resend a finished
		/// request.
		/// </summary>
		private void OnComplete(UnityWebRequest www, RequestData requestData)
		{
			SafePerform(s_parseResponseHeader, www.GetResponseHeaders());

			RemoveRequestData(requestData.requestId);

			onComplete callback = null;

			ApiStatus.EHttpStatus status = GetHttpStatus (www);
			if (status == ApiStatus.EHttpStatus.SUCCESS)
			{
				callback = requestData.complete;
				Caching(www, requestData);
			}

			// Checked after Caching, so a response can be cached even when closure drops the
			// caller's callback.
			if(BaseProxy.IsClosedApplication() == true)
			{
				BaseScene.PopupClosedApplication();
				return;
			}
			else if(BaseProxy.ExistUpdatedMasterVersionOrder () == true)
			{
				PopupLoadMasters(www, callback);
				return;
			}

			if(callback != null)
			{
				callback (www.downloadHandler.data);
			}
		}
		/// <summary>
		/// Delivers the cached bytes synchronously, skipping the header hook and the closure and
		/// master-version checks that live responses go through.
		/// </summary>
		private void OnCompleteUseCache(RequestData requestData)
		{
			onComplete callback = requestData.complete;

			if(callback != null)
			{
				callback (requestData.responseData);
			}
		}
		private void Caching(UnityWebRequest www, RequestData requestData)
		{
			string url = requestData.url;
			RequestData cacheRequestData;
			s_responseCaches.TryGetValue(url, out cacheRequestData);
			if(requestData.requestId == cacheRequestData.requestId)
			{
				return;
			}

			// A lifespan of zero or less means no caching; both Load overloads in BaseProxy
			// without a lifespan pass 0.
			if(requestData.lifespan <= 0)
			{
				return;
			}

			requestData.responseData = www.downloadHandler.data;
			// Stamped at receipt, so the lifespan counts from now: lifespan 300 stamped at T gives
			// hits until T+299.
			requestData.requestTime = Utils.GetNowUnixTime();

			s_responseCaches[url] = requestData;
		}

		/// <summary>
		/// Runs the header hook with an empty map when there is no response, so the hook never gets
		/// null from here. The entry stays registered for Retry. OFFLINE goes to the caller's
		/// callback, possibly with a null request. BAD_REQUEST shows a notice popup if one is
		/// flagged and otherwise goes to the caller. MAINTENANCE shows a notice or else the retry
		/// popup. Every other status, including CAN_NOT_CONNECT_SERVER, shows the retry popup
		/// without calling the caller.
		/// </summary>
		private void OnError(UnityWebRequest www, RequestData requestData)
		{
			SafePerform(s_parseResponseHeader, www == null ? new Dictionary<string, string>() : www.GetResponseHeaders());


			onError callback = requestData.error;
			ApiStatus.EHttpStatus status = GetHttpStatus( www );
			switch( status )
			{
				case ApiStatus.EHttpStatus.OFFLINE:

					if(callback != null)
					{
						callback(www);
					}
				break;

				case ApiStatus.EHttpStatus.BAD_REQUEST:
					// 強制メンテの可能性がある場合
					if(CheckNotice() == true)
					{
						return;
					}
					// エラーは発生しないはずだが、発生した場合は呼び出し元に返してみる。
					if(callback != null)
					{
						callback(www);
					}
				break;

				case ApiStatus.EHttpStatus.MAINTENANCE:
					// 強制メンテ
					if(CheckNotice () == true)
					{
						return;
					}
					
					// 強制メンテの可能性がある場合
					PopupRetry(requestData);
				break;

				default:
					PopupRetry(requestData);
				break;
			}
            
        }
		/// <summary>
		/// Shows at most one popup, in priority order: closure, then forced maintenance, then
		/// forced update. All three flags are cleared afterwards whatever was shown, so only a
		/// later response can set them again.
		/// </summary>
		private bool CheckNotice()
		{
			bool ret = false;
			if(BaseProxy.IsClosedApplication() == true)
			{
				BaseScene.PopupClosedApplication();
				ret = true;
			}
			else if(BaseProxy.IsForceMaintenance () == true)
			{
				BaseScene.PopupForceMaintenance(BaseProxy.GetForceMaintenanceFinishTime());
				ret = true;
			}
			else if(BaseProxy.IsForceBinaryUpdate () == true)
			{
				BaseScene.PopupForceBinaryUpdate();
				ret = true;
			}
			BaseProxy.InitNoticeFlags ();
			return ret;
		}

		/// <summary>
		/// Resends the stored request under the same id in a new coroutine; it does nothing if the
		/// id is gone because the request already succeeded.
		/// </summary>
		private void Retry(long requestId)
		{
			RequestData requestData;
			bool success = s_currentRequestDatas.TryGetValue(requestId, out requestData);
			if (!success) {
				return;
			}
			StartCoroutine(Request(requestData));
		}

		/// <summary>
		/// A missing request or a device that is offline gives OFFLINE. Error text containing
		/// "Failed to connect" gives CAN_NOT_CONNECT_SERVER. Otherwise the numeric response code
		/// becomes an enum value as is, so a code with no named member still yields a value and
		/// falls to OnError's default branch.
		/// </summary>
		private ApiStatus.EHttpStatus GetHttpStatus( UnityWebRequest www )
		{
			if(www == null || IsOnline() == false)
			{
				return ApiStatus.EHttpStatus.OFFLINE;
			}
			if (string.IsNullOrEmpty (www.error) == false && www.error.IndexOf ("Failed to connect") >= 0) {
				return ApiStatus.EHttpStatus.CAN_NOT_CONNECT_SERVER;
			}
			return (ApiStatus.EHttpStatus)System.Enum.ToObject (typeof(ApiStatus.EHttpStatus), www.responseCode);
		}

		private void PopupRetry(RequestData requestData)
		{
			// Captures only the id; Retry reads the stored entry when the button is pressed.
			Callback retryCallback = () => { Retry(requestData.requestId); };

			// リトライは通信エラー再通信で対応して、再ログインでサーバ切り替わるときのみなので
			BaseScene.PopupRetry(retryCallback, BackTitle);
		}

		private void PopupLoadMasters(UnityWebRequest www, onComplete completed)
		{
			// The bytes are read now because the request is disposed when the using block in
			// Request ends, right after OnComplete returns.
			byte[] data = www.downloadHandler.data;

			Callback callback = () => {
				if(completed != null)
				{
					completed(data);
				}
			};
			BaseScene.PopupUpdateMasters(callback);
		}

		private void BackTitle()
		{
			BaseScene.BackTitle();
		}

		/// <summary>
		/// Joins the hash, UUID, client version, device type, time and body with "-" and hashes the
		/// result with Utils.MD5. Example: UUID "u1", time 1000 and body "{}" give the hash, then
		/// "-u1-", the version, "-", the device type, then "-1000-{}". The server must rebuild
		/// exactly this order.
		/// </summary>
		private string CreateSignature(long timeNow, string body, string uuid)
		{
			string prefix = CLIENT_VERSION_HASH;
			prefix += "-" + uuid;
			prefix += "-" + s_clientVersion;
			prefix += "-" + GetDeviceType();
			prefix += "-" + timeNow.ToString();
			prefix += "-" + body;

			return Utils.MD5(prefix);
		}

		/// <summary>
		/// Reads the numeric code from the response headers; int.Parse throws if the header holds
		/// non-numeric text.
		/// </summary>
		public static ErrorCode GetErrorCode(UnityWebRequest www)
		{
			if(www == null)
			{
				return ErrorCode.Unknown;
			}
			Dictionary<string, string> headers = www.GetResponseHeaders();
			if(headers == null)
			{
				return ErrorCode.Unknown;
			}
			string error;
			if(headers.TryGetValue("X-APP-ERROR-CODE", out error))
			{
				return (ErrorCode)int.Parse(error);
			}
			return ErrorCode.Unknown;
		}

		/// <summary>
		/// Android-only JNI chain: current activity, then application context, then package
		/// manager, then PackageInfo for this app's own package name.
		/// </summary>
		private AndroidJavaObject GetPackageInfo()
		{
			AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject context = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity").Call<AndroidJavaObject>("getApplicationContext");
			AndroidJavaObject pm = context.Call<AndroidJavaObject>("getPackageManager");
			AndroidJavaObject packageInfo = pm.Call<AndroidJavaObject>("getPackageInfo", context.Call<string>("getPackageName"), pm.GetStatic<int>("GET_ACTIVITIES"));
			return packageInfo;
		}

		public string GetClientVersion()
		{
			AndroidJavaObject packageInfo = GetPackageInfo ();
			return packageInfo.Get<string>("versionName") + "." + packageInfo.Get<int>("versionCode");
		}

		private string GetDeviceType()
		{
            return GameUtils.GetDeviceType ();
		}

        /// <summary>
        /// Java interface proxy: native code calls onSuccess and onFailure, which forward to the
        /// static handlers last set by LoadInAnotherThread.
        /// </summary>
        class ResponseCallback : AndroidJavaProxy
        {
            public ResponseCallback() : base("com.daltalor.cookinglibs.WebResponse") { }
            public void onSuccess(string data)
            {
                if (s_onSuccess != null)
                {
                    s_onSuccess(System.Text.Encoding.UTF8.GetBytes(data));
                }
            }
            public void onFailure(int status)
            {
                if (s_onFailure != null)
                {
                    ApiStatus.EHttpStatus st = ApiStatus.EHttpStatus.CAN_NOT_CONNECT_SERVER;
                    // A status of zero or less is treated as a connection failure; a positive
                    // status is cast to the enum as is.
                    if (status > 0)
                    {
                        st = (ApiStatus.EHttpStatus)System.Enum.ToObject(typeof(ApiStatus.EHttpStatus), status);
                    }
                    s_onFailure(st);
                }
            }
        }

        /// <summary>
        /// Call this before LoadInAnotherThread, which otherwise prefixes URLs with an empty host.
        /// </summary>
        public void UpdateServerHost()
		{
			m_serverHost = RootProxy.ServerHost;
		}

		/// <summary>
		/// Builds the URL, body and signature the same way as the coroutine path, but hands the
		/// send to a Java class. It bypasses the cache, the request registry, the header hook and
		/// the retry popups.
		/// </summary>
		public void LoadInAnotherThread(string url, object request, OnSuccess onSuccess = null, OnFailure onFailure = null, bool aes = false)
		{
			url = m_serverHost + url;
			url += aes ? ".cmpac" : ".mpac";

			string body = "{}";
			byte[] postBytes = System.Text.Encoding.UTF8.GetBytes (body);

			if (request != null) {
				if (request is byte[])
				{
					body = System.Text.Encoding.UTF8.GetString ((byte[])request);
					postBytes = (byte[])request;
				}
				else 
				{
					body = JsonMapper.ToJson (request);
					postBytes = System.Text.Encoding.UTF8.GetBytes (body);
				}
			}

			AndroidJavaClass webRequest = new AndroidJavaClass ("com.daltalor.cookinglibs.WebRequest");

			// ヘッダーの追加
			if(string.IsNullOrEmpty (s_clientVersion))
			{
				s_clientVersion = GetClientVersion ();
			}
			long nowTime = Utils.GetNowUnixTime();
			string sign = string.Empty;
			string userId = string.Empty;

			UserVO user = RootProxy.GetInstance.GetUserProxy().GetUser();
			if(user != null)
			{
				// userId starts as the UUID, which is signed whenever it is non-empty. A
				// registered user's userId is then replaced by the numeric id: id 42 sends "42"
				// but signs with the UUID.
				userId = user.GetUUID();
				if(string.IsNullOrEmpty(userId) == false)
				{
					sign = CreateSignature(nowTime, body, userId);
				}
				if(user.IsRegistered())
				{
					userId = user.GetId().ToString();
				}
			}

			// Set before send, replacing any earlier handlers.
			s_onSuccess = onSuccess;
			s_onFailure = onFailure;

            webRequest.CallStatic("setResponseCallback", new ResponseCallback());

            webRequest.CallStatic("send", url, s_clientVersion, GetDeviceType(), nowTime.ToString(), sign, userId, postBytes);
		}
   	}
}
namespace Game.Model
{
	/// <summary>
	/// Base for the proxies and the static store of app state reported in response headers, which
	/// ApiLoader reads.
	/// </summary>
	public class BaseProxy : Definitions
	{
		private const string X_APP_ASSET_VERSION = "X-APP-ASSET-VERSION";
		private const string X_APP_MASTER_VERSION = "X-APP-MASTER-VERSION";
		public const string X_APP_TIME = "X-App-Time";
		private const string X_App_Error_Code = "X-App-Error-Code";

		public delegate void onComplete(byte[] data);
        public delegate void onError(UnityWebRequest www);

		private ApiLoader m_loader;

		private static DatabaseAccessor s_databaseAccessor = null;

		/// <summary>
		/// Set when a response reports a master version different from the stored one; cleared only
		/// by FinishedLoadingMasters.
		/// </summary>
		private static bool s_existUpdatedMasterVersionOrder = false;
		private static string s_nextMasterVersion = string.Empty;
		/// <summary>
		/// While true, ExistUpdatedMasterVersionOrder reports false, so the master downloads do not
		/// trigger the update popup again.
		/// </summary>
		private static bool s_loadingMasters = false;

		private static string s_masterVersion = string.Empty;

		/// <summary>
		/// Notice flags set by ApplicationStatusCheck, read by ApiLoader, and cleared by
		/// InitNoticeFlags after each CheckNotice.
		/// </summary>
		private static bool s_closedApplication = false;
		private static bool s_forceMaintenance = false;
		private static long s_forceMaintenanceFinishTime = 0;
		private static bool s_forceBinaryUpdate = false;

        /// <summary>
        /// ASCII bytes of Base64 text; Decrypt turns them back into strings and AesDecrypt decodes
        /// the Base64.
        /// </summary>
        private static readonly byte[] KEY = System.Text.Encoding.ASCII.GetBytes("AES_KEY_BASE64_PLACEHOLDER");
        private static readonly byte[] IV = System.Text.Encoding.ASCII.GetBytes("AES_IV_BASE64_PLACEHOLDER");

		/// <summary>
		/// Runs before BaseProxy is first used, so the header hook is in place before any proxy's
		/// first request.
		/// </summary>
		static BaseProxy()
		{
			ApiLoader.SetParseResponseHeader(ParseResponseHeader);
			s_databaseAccessor = DatabaseAccessor.GetInstance ();
		}

		/// <summary>
		/// Every proxy shares the one loader component.
		/// </summary>
		public BaseProxy()
		{
			m_loader = ApiLoader.GetInstance();
		}

		/// <summary>
		/// An error-code header takes precedence: when present, the asset version, master version
		/// and server time in that response are ignored. Example: stored master "10" with header
		/// "11" records "11" as next and raises the flag; a header of "10" changes nothing and does
		/// not clear an earlier flag.
		/// </summary>
		private static void ParseResponseHeader(Dictionary<string, string> headers)
		{
			if(headers == null)
			{
				return;
			}
			string value;

			// アプリの状態をチェックしておきます。
			if(headers.TryGetValue(X_App_Error_Code, out value))
			{
				ApplicationStatusCheck(value, headers);
				return;
			}

			// レスポンスヘッダに含まれていた場合は、把握している値と違うかチェックする。
			if(headers.TryGetValue(X_APP_ASSET_VERSION, out value))
			{
				CheckAssetVersion(value);
			}

			// すでに把握しているマスタバージョンであるかチェックする
			string masterVersion = GamePrefs.GetString (X_APP_MASTER_VERSION);
			if (headers.TryGetValue (X_APP_MASTER_VERSION, out value) && value != masterVersion) {
				s_nextMasterVersion = value;
				s_existUpdatedMasterVersionOrder = true;
			}

			// サーバ時刻の保存
			if(headers.TryGetValue(X_APP_TIME, out value))
			{
				GamePrefs.SetString(X_APP_TIME, value);
            }
        }

		/// <summary>
		/// Non-numeric values and statuses not listed here are ignored.
		/// </summary>
		private static void ApplicationStatusCheck(string str, Dictionary<string, string> headers)
		{
			// ステータスはEAppalicationStatus通りの値を送ってきている前提
			int number;
			if(int.TryParse(str, out number) == false)
			{
				return;
			}

			switch((ApiStatus.EApplicationStatus)number)
			{
				case ApiStatus.EApplicationStatus.FORCE_MAINTENANCE:
					string value = string.Empty;
					// If the header is missing, value becomes null, the parse fails, and the
					// finish time is 0.
					headers.TryGetValue("X-App-Force-Maintenance", out value);
					ForceMaintenance(value);
				break;

				case ApiStatus.EApplicationStatus.FORCE_BINARY_UPDATE:
					ForceBinaryUpdate();
				break;

				case ApiStatus.EApplicationStatus.CLOSED_APPLICATION:
					ClosedApplication();
				break;

				default:
				break;
			}
		}

		private static void ClosedApplication()
		{
			s_closedApplication = true;
		}

		private static void ForceMaintenance(string value)
		{
			long number;
			long.TryParse(value, out number);
			s_forceMaintenanceFinishTime = number;
			s_forceMaintenance = true;
		}

		private static void ForceBinaryUpdate()
		{
			s_forceBinaryUpdate = true;
		}

		public static bool IsClosedApplication()
		{
			return s_closedApplication;
		}

		public static bool IsForceMaintenance()
		{
			return s_forceMaintenance;
		}

		public static long GetForceMaintenanceFinishTime()
		{
			return s_forceMaintenanceFinishTime;
		}

		public static bool IsForceBinaryUpdate()
		{
			return s_forceBinaryUpdate;
		}

		/// <summary>
		/// Leaves s_forceMaintenanceFinishTime as it is; only the three flags are reset.
		/// </summary>
		public static void InitNoticeFlags()
		{
			s_closedApplication = false;
			s_forceMaintenance = false;
			s_forceBinaryUpdate = false;
		}

		/// <summary>
		/// Stores the pending version and clears the pending and loading flags, so later responses
		/// are compared against the new value.
		/// </summary>
		public static void UpdatedMasters()
		{
			// マスタが更新された場合は、新マスタバージョンを保存しておく。
			GamePrefs.SetString(X_APP_MASTER_VERSION, s_nextMasterVersion);
			s_masterVersion = s_nextMasterVersion;
			FinishedLoadingMasters ();
		}

		/// <summary>
		/// Read lazily from prefs; an empty stored value is read again on every call.
		/// </summary>
		public static string GetMasterVersion()
		{
			if(string.IsNullOrEmpty(s_masterVersion))
			{
				s_masterVersion = GamePrefs.GetString(X_APP_MASTER_VERSION);
			}
			return s_masterVersion;
		}

		public static string GetNextMasterVersion()
		{
			return s_nextMasterVersion;
		}

		public static bool ExistUpdatedMasterVersionOrder()
		{
			return s_existUpdatedMasterVersionOrder && !s_loadingMasters;
		}
		/// <summary>
		/// Call before issuing master requests so that their own responses do not raise the update
		/// popup again.
		/// </summary>
		public static void StartLoadingMasters()
		{
			s_loadingMasters = true;
		}
		public static void FinishedLoadingMasters()
		{
			s_existUpdatedMasterVersionOrder = false;
			s_loadingMasters = false;
		}

		/// <summary>
		/// Any change from the stored value is saved and DownloadProxy is notified; when nothing is
		/// stored yet, the first value seen counts as a change.
		/// </summary>
		private static void CheckAssetVersion(string version)
		{
			string oldVersion = GamePrefs.GetString(X_APP_ASSET_VERSION);
			if(oldVersion != version)
			{
				GamePrefs.SetString(X_APP_ASSET_VERSION, version);
				DownloadProxy.UpdatedAssetBundles();
			}
		}

		/// <summary>
		/// Wraps the callbacks in null-checking lambdas because BaseProxy's delegate types differ
		/// from ApiLoader's and cannot be passed directly; this path always uses ".mpac".
		/// </summary>
		protected void Load(string url, object request, onComplete callback = null, onError callbackError = null, long lifespan = 0)
		{
			m_loader.Load (url, request, 
				(data) => {
					if(callback != null) 
					{
						callback(data);
					}
				}, 
				(www) => {
					if(callbackError != null) 
					{
						callbackError(www);
					}
				},
				lifespan);
		}

		/// <summary>
		/// No body and lifespan 0, so the response is never cached.
		/// </summary>
		protected void Load(string url, onComplete callback = null, onError callbackError = null)
		{
			Load (url, null, 
				(data) => {
					if(callback != null) 
					{
						callback(data);
					}
				}, 
				(www) => {
					if(callbackError != null) 
					{
						callbackError(www);
					}
				},
				0);
		}

        /// <summary>
        /// CreateOnComplete and CreateOnError keep null as null, so ApiLoader's own null checks
        /// still apply; the loader's coroutine runs on the loader component.
        /// </summary>
        protected IEnumerator LoadWithCoroutine(string url, object request, onComplete callback = null, onError callbackError = null, long lifespan = 0, bool aes = false)
        {
            Coroutine coroutine = StartCoroutine(m_loader.LoadWithCoroutine(url, request, CreateOnComplete(callback), CreateOnError(callbackError), lifespan, aes));
            yield return coroutine;
        }
		protected IEnumerator LoadWithCoroutine(string url, onComplete callback = null, onError callbackError = null, long lifespan = 0, bool aes = false)
        {
			Coroutine coroutine = StartCoroutine(m_loader.LoadWithCoroutine(url, null, CreateOnComplete(callback), CreateOnError(callbackError), lifespan, aes));
            yield return coroutine;
        }

		protected void LoadInAnotherThread(string url, object request, ApiLoader.OnSuccess onSuccess = null, ApiLoader.OnFailure onFailure = null)
		{
            m_loader.LoadInAnotherThread(url, request, onSuccess, onFailure);
        }

        public void UpdateServerHost()
		{
            m_loader.UpdateServerHost();
		}

        private ApiLoader.onComplete CreateOnComplete(onComplete callback )
        {
            if(callback == null)
            {
                return null;
            }
            return (byte[] data) => {
                callback(data);
            };
        }
        private ApiLoader.onError CreateOnError(onError callback)
        {
            if(callback == null)
            {
                return null;
            }
            return (UnityWebRequest www) => {
                callback(www);
            };
        }
        /// <summary>
        /// Returns null when the loader is gone, so LoadWithCoroutine then just waits one frame and
        /// no request is sent.
        /// </summary>
        protected Coroutine StartCoroutine(IEnumerator routine)
		{
            // アプリケーション終了時にm_loaderが無くなっていたので。	今はログアウト時に無くなっている	
            if(m_loader == null)
            {
                return null;
            }

			return m_loader.StartCoroutine( routine );
		}

		protected void MultipleLoad(Callback callback, params Action<Callback>[] apis)
		{
			MultipleMethodCaller caller = new MultipleMethodCaller();
			caller.CallAtOnce (callback, apis);
		}

		protected string ToString(byte[] data)
		{
			return GameUtils.ToString(data);
		}

		/// <summary>
		/// Always decodes MessagePack; with aes set, the bytes are decrypted first.
		/// </summary>
		public static T ParseVO<T>(byte[] bytes, bool aes = false)
		{
			return ParseVOWithMessagePack<T>(bytes, aes);
		}
		public static T ParseVOWithMessagePack<T>(byte[] bytes, bool aes = false)
		{
            if (aes)
            {
                return ParseMessagePack<T>(Decrypt(bytes));
            }
            else
            {
                return ParseMessagePack<T>(bytes);
            }
        }
        /// <summary>
        /// Turns the stored key and IV bytes back into strings before AesDecrypt decodes them from
        /// Base64.
        /// </summary>
        public static byte[] Decrypt(byte[] bytes)
        {
            return Decrypt(GameUtils.ToString(KEY), GameUtils.ToString(IV), bytes);
        }
        public static byte[] Decrypt(string prmKey, string prmIV, byte[] bytes)
        {
            return AesDecrypt(prmKey, prmIV, bytes);
        }
        /// <summary>
        /// AES in CBC mode with PKCS7 padding, a 256-bit key and 128-bit blocks; the Base64 key
        /// must decode to 32 bytes and the IV to 16, or CreateDecryptor rejects them.
        /// </summary>
        public static byte[] AesDecrypt(string prmKey, string prmIV, byte[] bytes)
        {
            RijndaelManaged rijndaelManaged = new RijndaelManaged();
            rijndaelManaged.Padding = PaddingMode.PKCS7;
            rijndaelManaged.Mode = CipherMode.CBC;
            rijndaelManaged.KeySize = 256;
            rijndaelManaged.BlockSize = 128;

            byte[] byteKey = new byte[0];
            byte[] byteIV = new byte[0];

            byteKey = System.Convert.FromBase64String(prmKey);
            byteIV = System.Convert.FromBase64String(prmIV);

            // 復号化
            ICryptoTransform transform = rijndaelManaged.CreateDecryptor(byteKey, byteIV);
            byte[] resultBytes = bytes;
            byte[] plain = new byte[resultBytes.Length];
            MemoryStream mStream = new MemoryStream(resultBytes);
            CryptoStream cStream = new CryptoStream(mStream, transform, CryptoStreamMode.Read);
            cStream.Read(plain, 0, plain.Length);
            return plain;
        }

		/// <summary>
		/// Despite the name, the string is converted with GameUtils.ToBytes and unpacked as
		/// MessagePack, not parsed as JSON.
		/// </summary>
		public static T ParseVOFromString<T>(string json)
		{
			return ParseMessagePack<T> (GameUtils.ToBytes (json));
		}

		/// <summary>
		/// Converts the bytes to text with GameUtils.ToString, then maps the JSON with LitJson.
		/// </summary>
		public static T ParseJson<T>(byte[] bytes)
		{
			return ParseJson<T> (GameUtils.ToString(bytes));
		}
		public static T ParseJson<T>(string json)
		{
			return JsonMapper.ToObject<T>(json);
		}

		/// <summary>
		/// A new packer is created on each call, so callers share no packer state.
		/// </summary>
		public static T ParseMessagePack<T>(byte[] bytes)
		{
			MsgPack.ObjectPacker unPacker = new MsgPack.ObjectPacker ();
			return unPacker.Unpack<T>(bytes);
		}

		public static byte[] ComposeMessagePack(System.Object obj)
		{
			MsgPack.ObjectPacker packer = new MsgPack.ObjectPacker ();
			return packer.Pack(obj);
		}

		/// <summary>
		/// These accessors go through the RootProxy singleton on each call rather than caching
		/// references.
		/// </summary>
		protected UserProxy GetUserProxy()
		{
			return RootProxy.GetInstance.GetUserProxy ();
		}

		protected MasterProxy GetMasterProxy()
		{
			return RootProxy.GetInstance.GetMasterProxy ();
		}
		protected RankingEventProxy GetRankingEventProxy()
		{
			return RootProxy.GetInstance.GetRankingEventProxy ();
		}
        protected MdCollaboProxy GetMdCollaboProxy()
        {
            return RootProxy.GetInstance.GetMdCollaboProxy();
        }
        protected CollaboProxy GetCollaboProxy()
        {
            return RootProxy.GetInstance.GetCollaboProxy();
        }
	}
}
