// Stand-in for the Facebook Unity SDK (Facebook.Unity): sign-in and the Graph API calls the game makes.
// Init always succeeds; log-in (after Init) answers at once as a logged-in test user, whose session
// stays on the device (the data folder) until LogOut. Graph calls answer with a JSON text in RawResult
// and the same data in ResultDictionary (objects as Dictionary<string, object>, arrays as
// List<object>): "me" gives the test user with a
// blank picture (empty url, so nothing is downloaded), "me/friends" no friends, a "me/photos" post a
// new id. A call made while logged out, or to another path, answers with an error. Callbacks run at
// once, inside the call.
using System;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void InitDelegate();

	public delegate void HideUnityDelegate(bool isUnityShown);

	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public enum HttpMethod
	{
		GET,
		POST,
	}

	public interface IResult
	{
		string Error { get; }
		IDictionary<string, object> ResultDictionary { get; }
		string RawResult { get; }
		bool Cancelled { get; }
	}

	public interface ILoginResult : IResult
	{
	}

	public interface IGraphResult : IResult
	{
	}

	public static class FB
	{
		const string TestUserId = "100000000000001";
		const string TestUserName = "Test User";

		public static bool IsInitialized { get; private set; }

		static bool? s_loggedIn;

		/// <summary>The session is kept on the device (facebook_session in the data folder), as the SDK keeps its access token.</summary>
		public static bool IsLoggedIn
		{
			get
			{
				if (s_loggedIn == null) s_loggedIn = System.IO.File.Exists(SessionPath);
				return s_loggedIn.Value;
			}
			private set
			{
				s_loggedIn = value;
				if (value) System.IO.File.WriteAllText(SessionPath, TestUserId);
				else System.IO.File.Delete(SessionPath);
			}
		}

		static string SessionPath { get { return System.IO.Path.Combine(Application.persistentDataPath, "facebook_session"); } }

		public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null)
		{
			IsInitialized = true;
			if (onInitComplete != null)
			{
				onInitComplete();
			}
		}

		public static void ActivateApp()
		{
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			Result result;
			if (IsInitialized)
			{
				IsLoggedIn = true;
				result = new Result(null, new Dictionary<string, object> { { "user_id", TestUserId } });
			}
			else
			{
				result = new Result("FB.Init() has not been called", null);
			}
			if (callback != null)
			{
				callback(result);
			}
		}

		public static void LogOut()
		{
			IsLoggedIn = false;
		}

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, WWWForm formData = null)
		{
			Result result = Answer(query, method);
			if (callback != null)
			{
				callback(result);
			}
		}

		static Result Answer(string query, HttpMethod method)
		{
			if (!IsLoggedIn)
			{
				return new Result("An active access token must be used to query information about the current user.", null);
			}
			string path = query.Split('?')[0].Trim('/');
			if (path == "me" && method == HttpMethod.GET)
			{
				return new Result(null, new Dictionary<string, object>
				{
					{ "id", TestUserId },
					{ "name", TestUserName },
					{ "picture", new Dictionary<string, object>
						{
							{ "data", new Dictionary<string, object> { { "is_silhouette", true }, { "url", "" } } },
						}
					},
				});
			}
			if (path == "me/friends" && method == HttpMethod.GET)
			{
				return new Result(null, new Dictionary<string, object>
				{
					{ "data", new List<object>() },
					{ "summary", new Dictionary<string, object> { { "total_count", 0 } } },
				});
			}
			if (path == "me/photos" && method == HttpMethod.POST)
			{
				string id = Guid.NewGuid().ToString("N");
				return new Result(null, new Dictionary<string, object> { { "id", id }, { "post_id", TestUserId + "_" + id } });
			}
			return new Result("Unsupported " + method + " request: " + query, null);
		}

		class Result : ILoginResult, IGraphResult
		{
			public Result(string error, Dictionary<string, object> data)
			{
				Error = error;
				ResultDictionary = data;
				RawResult = JsonSerializer.Serialize(error != null ? new Dictionary<string, object> { { "error", new Dictionary<string, object> { { "message", error } } } } : data);
			}

			public string Error { get; private set; }
			public IDictionary<string, object> ResultDictionary { get; private set; }
			public string RawResult { get; private set; }
			public bool Cancelled { get { return false; } }
		}
	}
}
