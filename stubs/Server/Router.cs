// Stand-in for the game's server: the router (API path -> handler) and one API call as a handler sees
// it: its JSON body, its headers, the user it comes from (checked by the signature the client makes in
// ApiLoader.CreateSignature) and the state.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text;
using Game.Model;
using LitJson;

namespace Server
{
	/// <summary>Who may call an endpoint.</summary>
	public enum Access
	{
		/// <summary>Anyone; a known user's headers, when sent, are still checked.</summary>
		Anyone,
		/// <summary>A device with a uuid (X-App-Register or a registered user), signed.</summary>
		Device,
		/// <summary>A registered user (X-App-User-Id), signed.</summary>
		User,
	}

	public delegate object Handler(Call call);

	public struct Route
	{
		public Access Access;
		public Handler Handler;
	}

	public sealed class Router
	{
		readonly Dictionary<string, Route> m_routes = new Dictionary<string, Route>();

		/// <summary>path is the API path without ".mpac", e.g. "/api/users/state".</summary>
		public void Add(string path, Access access, Handler handler)
		{
			m_routes[path] = new Route { Access = access, Handler = handler };
		}

		public bool TryGet(string path, out Route route)
		{
			return m_routes.TryGetValue(path, out route);
		}
	}

	/// <summary>An answer that is an error: HTTP status and the game's error number.</summary>
	public sealed class ApiException : Exception
	{
		public readonly int Status;
		public readonly ErrorCode Code;

		public ApiException(ErrorCode code, int status = 400, string detail = null) : base(detail == null ? code.ToString() : code + ": " + detail)
		{
			Code = code;
			Status = status;
		}
	}

	public sealed class Call
	{
		/// <summary>The client's CLIENT_VERSION_HASH (ApiLoader), a placeholder constant: the signature is made with it as it stands.</summary>
		const string CLIENT_VERSION_HASH = "CLIENT_VERSION_HASH_PLACEHOLDER";

		readonly NameValueCollection m_headers;
		readonly string m_bodyText;
		JsonData m_json;

		public readonly ServerState State;
		public readonly string Path;
		/// <summary>Server time of this call, unix seconds.</summary>
		public readonly long Now;
		/// <summary>The registered user who calls, or null.</summary>
		public UserRecord User { get; private set; }
		/// <summary>The uuid the call is signed with (the user's, or X-App-Register's), or null.</summary>
		public string Uuid { get; private set; }

		public Call(ServerState state, string path, NameValueCollection headers, byte[] body)
		{
			State = state;
			Path = path;
			m_headers = headers;
			m_bodyText = Encoding.UTF8.GetString(body ?? new byte[0]);
			Now = state.Clock();
		}

		public string Header(string name)
		{
			return m_headers[name];
		}

		public string ClientVersion { get { return Header("X-App-Client-Version") ?? string.Empty; } }
		public string DeviceType { get { return Header("X-App-Device-Type") ?? string.Empty; } }

		/// <summary>Finds the caller from the headers and checks the signature, as the endpoint's access asks.</summary>
		public void Authorize(Access access)
		{
			string userId = Header("X-App-User-Id");
			string register = Header("X-App-Register");
			if (!string.IsNullOrEmpty(userId))
			{
				int id;
				UserRecord user;
				if (!int.TryParse(userId, out id) || !State.Users.TryGetValue(id, out user))
				{
					// An endpoint open to anyone answers a user it does not know as anyone else.
					if (access == Access.Anyone) return;
					throw new ApiException(ErrorCode.Request_UserNotFound);
				}
				CheckSignature(user.Uuid);
				User = user;
				Uuid = user.Uuid;
				user.LastAccessAt = Now;
			}
			else if (!string.IsNullOrEmpty(register))
			{
				CheckSignature(register);
				Uuid = register;
			}
			if (access == Access.User && User == null) throw new ApiException(ErrorCode.DALTALOR_UserNotRegistered);
			if (access == Access.Device && Uuid == null) throw new ApiException(ErrorCode.Request_NoTokenError);
		}

		void CheckSignature(string uuid)
		{
			string signature = Header("X-App-Signature");
			if (string.IsNullOrEmpty(signature)) throw new ApiException(ErrorCode.Request_NoTokenError);
			string expected = Core.Utils.MD5(CLIENT_VERSION_HASH + "-" + uuid + "-" + ClientVersion + "-" + DeviceType + "-" + Header("X-App-Time") + "-" + m_bodyText);
			if (!string.Equals(signature, expected, StringComparison.OrdinalIgnoreCase)) throw new ApiException(ErrorCode.Request_InvalidRequestError);
		}

		// ---- the body ----

		/// <summary>The JSON body (an object; "{}" when none was sent).</summary>
		public JsonData Body
		{
			get
			{
				if (m_json == null)
				{
					try
					{
						m_json = string.IsNullOrWhiteSpace(m_bodyText) ? new JsonData() : JsonMapper.ToObject(m_bodyText);
					}
					catch (Exception)
					{
						throw new ApiException(ErrorCode.Request_InvalidJsonRequestError);
					}
					if (m_json.GetJsonType() == JsonType.None) m_json.SetJsonType(JsonType.Object);
					if (!m_json.IsObject) throw new ApiException(ErrorCode.Request_InvalidJsonRequestError);
				}
				return m_json;
			}
		}

		public bool Has(string name)
		{
			return Body.ContainsKey(name) && Body[name] != null;
		}

		public string Str(string name, string fallback = null)
		{
			if (!Has(name)) return fallback;
			JsonData v = Body[name];
			return v.IsString ? (string)v : v.ToJson();
		}

		public long Long(string name, long fallback = 0)
		{
			if (!Has(name)) return fallback;
			JsonData v = Body[name];
			if (v.IsInt) return (int)v;
			if (v.IsLong) return (long)v;
			if (v.IsDouble) return (long)(double)v;
			long parsed;
			if (v.IsString && long.TryParse((string)v, out parsed)) return parsed;
			throw new ApiException(ErrorCode.Request_InvalidParamsError);
		}

		public int Int(string name, int fallback = 0)
		{
			long v = Long(name, fallback);
			if (v < int.MinValue || v > int.MaxValue) throw new ApiException(ErrorCode.Request_InvalidParamsError);
			return (int)v;
		}

		/// <summary>A required field.</summary>
		public int NeedInt(string name)
		{
			if (!Has(name)) throw new ApiException(ErrorCode.Request_InvalidParamsError);
			return Int(name);
		}

		/// <summary>MessagePack sent inside a field: LitJson writes a byte[] as an array of numbers.</summary>
		public T Packed<T>(string name)
		{
			if (!Has(name) || !Body[name].IsArray) throw new ApiException(ErrorCode.Request_InvalidParamsError);
			JsonData array = Body[name];
			byte[] bytes = new byte[array.Count];
			for (int i = 0; i < bytes.Length; i++)
			{
				JsonData b = array[i];
				if (!b.IsInt || (int)b < 0 || (int)b > 255) throw new ApiException(ErrorCode.Request_DecodeError);
				bytes[i] = (byte)(int)b;
			}
			try
			{
				return new MsgPack.ObjectPacker().Unpack<T>(bytes);
			}
			catch (Exception)
			{
				throw new ApiException(ErrorCode.Request_DecodeError);
			}
		}
	}
}
