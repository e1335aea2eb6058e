// Stand-in for the Unity engine: AndroidJavaObject, AndroidJavaClass and AndroidJavaProxy, the bridge
// to the phone's Java side. There is no Java here: the device is played by AndroidDevice, a table of
// handlers keyed by Java class name (AndroidDevice.Classes) that the Player or a test may extend or
// override. The classes the code uses answer as a phone would: the activity, package and file paths
// (from Application), the activity's startActivity (logged with its Intent's action, e.g. the
// Bluetooth settings), android.os.Build$VERSION, StatFs (the real free disk space), the game's plug-ins
// (SQLCipher, Location, LocalNotification, SocialShare: logged, with the device's state from the
// fields below) and com.daltalor.cookinglibs.WebRequest, which does the real HTTP POST through the
// host map and answers its WebResponse callback on the main thread. A class with no handler answers
// every call with the default value, as a missing method would leave it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace UnityEngine
{
	public enum AndroidCallKind { New, Call, CallStatic, Get, GetStatic, Set, SetStatic }

	/// <summary>One call into Java: who, what, with which arguments, and the C# type the caller wants back.</summary>
	public sealed class AndroidCall
	{
		public AndroidJavaObject target;
		public AndroidCallKind kind;
		public string member;
		public object[] args;
		public Type returnType;
		public string className { get { return target.className; } }
		public object Arg(int i) { return args != null && i < args.Length ? args[i] : null; }
	}

	/// <summary>The phone: its Java classes (handlers) and the state they report.</summary>
	public static class AndroidDevice
	{
		public static int sdkInt = 26;
		public static string release = "8.0.0";
		public static string packageName = "example.app";
		public static int versionCode = 1;
		public static bool locationPermission = true;
		/// <summary>What requestPermission does when permission is missing: grant it (true) or leave it denied.</summary>
		public static bool grantLocationOnRequest = true;
		public static bool bluetoothSupported = true;
		public static bool bluetoothOn = true;
		/// <summary>What the share sheet reports back to the game ("SUCCESS", "NOT_AVAILABLE", ...).</summary>
		public static string shareResult = "SUCCESS";
		public static readonly Dictionary<string, int> systemSettings = new Dictionary<string, int>();
		public static readonly List<string> notifications = new List<string>();
		public static readonly List<string> shares = new List<string>();

		/// <summary>Handlers keyed by Java class name; the return value is converted to the caller's type (null gives the default).</summary>
		public static readonly Dictionary<string, Func<AndroidCall, object>> Classes = new Dictionary<string, Func<AndroidCall, object>>
		{
			{ "com.unity3d.player.UnityPlayer", c => c.member == "currentActivity" ? NewObject("android.app.Activity") : null },
			{ "android.app.Activity", Activity },
			{ "android.content.Intent", c => { if (c.kind == AndroidCallKind.New) c.target.fields["action"] = c.Arg(0); return null; } },
			{ "android.content.pm.PackageManager", c => c.member == "GET_ACTIVITIES" ? (object)1 : c.member == "getPackageInfo" ? NewObject("android.content.pm.PackageInfo") : null },
			{ "android.content.pm.PackageInfo", c => c.member == "versionName" ? Application.version : c.member == "versionCode" ? (object)versionCode : c.member == "packageName" ? packageName : null },
			{ "java.io.File", c => c.member == "getCanonicalPath" || c.member == "getAbsolutePath" || c.member == "getPath" ? Path.GetFullPath((string)c.target.fields["path"]) : null },
			{ "android.os.Build$VERSION", c => c.member == "SDK_INT" ? (object)sdkInt : c.member == "RELEASE" ? release : null },
			{ "android.os.StatFs", StatFs },
			{ "android.provider.Settings$System", c =>
				{
					int v;
					return c.member == "getInt" ? (object)(systemSettings.TryGetValue((string)c.Arg(1) ?? "", out v) ? v : Convert.ToInt32(c.Arg(2) ?? 0)) : null;
				} },
			{ "com.daltalor.cookinglibs.SQLCipher", c => Logged(c, null) },
			{ "com.daltalor.cookinglibs.Location", Location },
			{ "com.daltalor.cookinglibs.LocalNotification", c =>
				{
					if (c.member == "send") notifications.Add(c.Arg(0) + " / " + c.Arg(1));
					return Logged(c, null);
				} },
			{ "com.android.social.SocialShare", SocialShare },
			{ "com.daltalor.cookinglibs.WebRequest", WebRequest },
			{ "android.bluetooth.BluetoothAdapter", c => c.member == "getDefaultAdapter" ? (bluetoothSupported ? NewObject("android.bluetooth.BluetoothAdapter") : null)
				: c.member == "isEnabled" ? (object)bluetoothOn : c.member == "getState" ? (object)(bluetoothOn ? 12 : 10) : null },
		};

		/// <summary>A Java object made by the device side (no constructor handler runs).</summary>
		public static AndroidJavaObject NewObject(string className) { return new AndroidJavaObject(true, className); }

		/// <summary>As the Java side's UnityPlayer.UnitySendMessage: calls the method taking one string on the named object, next frame.</summary>
		public static void UnitySendMessage(string objectName, string method, string message)
		{
			Engine.Post(() =>
			{
				GameObject go = GameObject.Find(objectName);
				if (go == null) { Engine.LogError("UnitySendMessage: object " + objectName + " not found"); return; }
				foreach (Component c in go.GetComponents<Component>())
				{
					MethodInfo m = c?.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(string) }, null);
					if (m == null) continue;
					try { m.Invoke(c, new object[] { message }); }
					catch (Exception e) { Engine.LogException(e); }
				}
			});
		}

		internal static object Handle(AndroidCall call)
		{
			Func<AndroidCall, object> handler;
			lock (Classes)
			{
				if (!Classes.TryGetValue(call.className, out handler)) return null;
			}
			return handler(call);
		}

		static object Logged(AndroidCall c, object result)
		{
			if (c.kind == AndroidCallKind.Call || c.kind == AndroidCallKind.CallStatic)
				Engine.Log("[Device] " + c.className + "." + c.member + "(" + string.Join(", ", (c.args ?? new object[0]).Select(a => a is byte[] b ? "byte[" + b.Length + "]" : "" + a)) + ")");
			return result;
		}

		static object Activity(AndroidCall c)
		{
			switch (c.member)
			{
				case "getApplicationContext": return c.target;
				case "getPackageManager": return NewObject("android.content.pm.PackageManager");
				case "getPackageName": return packageName;
				case "getContentResolver": return NewObject("android.content.ContentResolver");
				case "getFilesDir": return File(Application.persistentDataPath);
				case "getCacheDir": return File(Application.temporaryCachePath);
				case "startActivity":
					AndroidJavaObject intent = c.Arg(0) as AndroidJavaObject;
					object action = null;
					intent?.fields.TryGetValue("action", out action);
					Engine.Log("[Device] startActivity(" + action + ")");
					return null;
				default: return null;
			}
		}
		static AndroidJavaObject File(string path)
		{
			AndroidJavaObject f = NewObject("java.io.File");
			f.fields["path"] = path;
			return f;
		}

		static object StatFs(AndroidCall c)
		{
			const int blockSize = 4096;
			if (c.kind == AndroidCallKind.New) { c.target.fields["path"] = "" + c.Arg(0); return null; }
			if (c.member == "getBlockSize") return blockSize;
			if (c.member != "getAvailableBlocks") return null;
			string dir = Path.GetFullPath((string)c.target.fields["path"]);
			while (!Directory.Exists(dir) && Path.GetDirectoryName(dir) != null) dir = Path.GetDirectoryName(dir);
			long free = new DriveInfo(dir).AvailableFreeSpace;
			return (int)Math.Min(free / blockSize, int.MaxValue);
		}

		static object Location(AndroidCall c)
		{
			if (c.member != "hasPermission" && c.member != "isRequestForPermissionDenied") Logged(c, null);
			switch (c.member)
			{
				case "hasPermission": return locationPermission;
				case "isRequestForPermissionDenied": return !locationPermission && !grantLocationOnRequest;
				case "requestPermission":
					// Already granted: true. Otherwise the OS dialog is shown (false), and the user's answer comes from the device state.
					if (locationPermission) return true;
					if (grantLocationOnRequest) locationPermission = true;
					return false;
				default: return null;
			}
		}

		static object SocialShare(AndroidCall c)
		{
			Logged(c, null);
			if (c.member == "Post")
			{
				shares.Add(string.Join(" | ", (c.args ?? new object[0]).Select(a => "" + a)));
				UnitySendMessage("SocialShare", "OnPosted", shareResult);
			}
			return null;
		}

		// ---- com.daltalor.cookinglibs.WebRequest: setResponseCallback(WebResponse), send(url, clientVersion, deviceType, time, signature, userId, body) ----
		static AndroidJavaProxy s_webResponse;

		static object WebRequest(AndroidCall c)
		{
			if (c.member == "setResponseCallback") { s_webResponse = c.Arg(0) as AndroidJavaProxy; return null; }
			if (c.member != "send") return null;
			AndroidJavaProxy callback = s_webResponse;
			HttpExchange x = new HttpExchange { method = "POST", url = (string)c.Arg(0), body = c.Arg(6) as byte[] ?? new byte[0], timeoutSeconds = 30 };
			x.requestHeaders["Content-Type"] = "application/json; charset=UTF-8";
			x.requestHeaders["X-App-Client-Version"] = "" + c.Arg(1);
			x.requestHeaders["X-App-Device-Type"] = "" + c.Arg(2);
			x.requestHeaders["X-App-Time"] = "" + c.Arg(3);
			if (!string.IsNullOrEmpty(c.Arg(4) as string)) x.requestHeaders["X-App-Signature"] = (string)c.Arg(4);
			if (!string.IsNullOrEmpty(c.Arg(5) as string)) x.requestHeaders["X-App-User-Id"] = (string)c.Arg(5);
			MemoryStream body = new MemoryStream();
			x.onChunk = (chunk, n) => body.Write(chunk, 0, n);
			x.Start().ContinueWith(t => Engine.Post(() =>
			{
				if (callback == null) return;
				if (x.error == null && x.status == 200) callback.Invoke("onSuccess", new object[] { Encoding.UTF8.GetString(body.ToArray()) });
				else callback.Invoke("onFailure", new object[] { x.error == null ? (int)x.status : 0 });
			}));
			return null;
		}
	}

	public class AndroidJavaObject : IDisposable
	{
		internal readonly string className;
		/// <summary>The Java object's own fields (what Get/Set reach when no handler answers).</summary>
		public readonly Dictionary<string, object> fields = new Dictionary<string, object>();

		public AndroidJavaObject(string className, params object[] args)
		{
			this.className = className;
			AndroidDevice.Handle(new AndroidCall { target = this, kind = AndroidCallKind.New, member = "<init>", args = args });
		}
		internal AndroidJavaObject(bool made, string className) { this.className = className; }

		protected T Run<T>(AndroidCallKind kind, string member, object[] args)
		{
			object r = AndroidDevice.Handle(new AndroidCall { target = this, kind = kind, member = member, args = args, returnType = typeof(T) });
			if (r == null && (kind == AndroidCallKind.Get || kind == AndroidCallKind.GetStatic)) fields.TryGetValue(member, out r);
			if (r == null) return default(T);
			if (r is T t) return t;
			return (T)Convert.ChangeType(r, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
		}

		public void Call(string methodName, params object[] args) { Run<object>(AndroidCallKind.Call, methodName, args); }
		public T Call<T>(string methodName, params object[] args) { return Run<T>(AndroidCallKind.Call, methodName, args); }
		public void CallStatic(string methodName, params object[] args) { Run<object>(AndroidCallKind.CallStatic, methodName, args); }
		public T CallStatic<T>(string methodName, params object[] args) { return Run<T>(AndroidCallKind.CallStatic, methodName, args); }
		public T Get<T>(string fieldName) { return Run<T>(AndroidCallKind.Get, fieldName, null); }
		public T GetStatic<T>(string fieldName) { return Run<T>(AndroidCallKind.GetStatic, fieldName, null); }
		/// <summary>A non-zero handle: every class resolves on this device.</summary>
		public IntPtr GetRawClass() { return new IntPtr(1); }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(true, className) { }
	}

	/// <summary>A C# object standing for a Java interface; the device calls its methods by name through Invoke.</summary>
	public class AndroidJavaProxy
	{
		public readonly string javaInterface;
		public AndroidJavaProxy(string javaInterface) { this.javaInterface = javaInterface; }

		public virtual AndroidJavaObject Invoke(string methodName, object[] args)
		{
			args = args ?? new object[0];
			MethodInfo m = GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
				.FirstOrDefault(x => x.Name == methodName && x.GetParameters().Length == args.Length);
			if (m == null) throw new Exception("No such proxy method: " + GetType().Name + "." + methodName);
			try { return m.Invoke(this, args) as AndroidJavaObject; }
			catch (TargetInvocationException e) { Engine.LogException(e); return null; }
		}
	}
}
