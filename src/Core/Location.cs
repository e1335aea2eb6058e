/*
 * Tracks location permission state with an Android plugin class. OnStatusUpdated stores a status
 * code and invokes the callback registered by Initialize, and the query and request methods
 * combine the plugin's answers with that stored status. A PlayerPrefs flag records whether a
 * permission request has been made, which changes how Settings and RequestPermission act on later
 * calls.
 */
using UnityEngine;

namespace Core {
	public class Location {
		public static void Initialize(Callback callback) {
			// The callback is replaced on every call, even after the first initialization.
			s_callback = callback;

			if (s_initialized) {
				return;
			}

			s_initialized = true;
		}

		public delegate void Callback();

		public enum Status {
			NotDetermined,
			Restricted,
			Denied,
			Authorized,
		}

		public static void OnStatusUpdated(int result) {
			// The integer maps by declaration order: 0 NotDetermined, 1 Restricted, 2 Denied, 3
			// Authorized.
			s_status = (Status)result;

			if (s_callback != null) {
				s_callback.Invoke();
			}
		}

		public static Status GetStatus() {
			return s_status;
		}

		public static bool IsStatusOff() {
			var pluginClass = new AndroidJavaClass("com.daltalor.cookinglibs.Location");

			if (pluginClass.CallStatic<bool>("hasPermission") == false) {
				return true;
			}

			return s_status == Status.Restricted || s_status == Status.Denied;
		}

		public static bool IsEnabledSettings() {
			return true;
		}

		public static void Settings() {
			var pluginClass = new AndroidJavaClass("com.daltalor.cookinglibs.Location");

			// The plugin request runs only while the flag is unset. A false result sets the flag
			// and returns without opening any settings screen.
			if (!HasPermissionBeenRequestedEvenOnce() && pluginClass.CallStatic<bool>("requestPermission") == false) {
				PermissionRequested();
				return;
			}

			if (s_status == Status.Authorized) {
				pluginClass.CallStatic("applicationSettings");
			} else {
				pluginClass.CallStatic("locationSettings");
			}
		}

		public static bool RequestPermission() {
			var pluginClass = new AndroidJavaClass("com.daltalor.cookinglibs.Location");

			// Returns false without asking again once a request has been made, permission is still
			// missing and the plugin reports the request as denied.
			if (HasPermissionBeenRequestedEvenOnce() && pluginClass.CallStatic<bool>("hasPermission") == false && pluginClass.CallStatic<bool>("isRequestForPermissionDenied")) {
				return false;
			}

			if (pluginClass.CallStatic<bool>("requestPermission") == false) {
				PermissionRequested();
				return false;
			}

			return true;
		}

		private static Callback s_callback;
		private static bool s_initialized;
		private static readonly string s_mdPermissionRequestKey = "MdPermissionRequest";

		/// <summary>
		/// Stays Authorized until OnStatusUpdated first reports a value.
		/// </summary>
		private static Status s_status = Status.Authorized;

		private static bool HasPermissionBeenRequestedEvenOnce() {
			int hasPermissionBeenRequestedEvenOnce = PlayerPrefs.GetInt(s_mdPermissionRequestKey, 0);
			return hasPermissionBeenRequestedEvenOnce != 0;
		}

		private static void PermissionRequested() {
			PlayerPrefs.SetInt(s_mdPermissionRequestKey, 1);
		}
	}	
}
