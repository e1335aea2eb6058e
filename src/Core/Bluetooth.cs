using UnityEngine;

namespace Core
{
	/// <summary>
	/// The device's Bluetooth, read from Android's BluetoothAdapter at each ask. A device with no
	/// adapter does not support Bluetooth; its state reads Off. After Initialize, a watcher that
	/// survives scene loads looks at the state once a second and calls the callback when it changed
	/// (for example when the player comes back from the settings screen with Bluetooth on).
	/// </summary>
	public class Bluetooth
	{
		public delegate void Callback();

		public enum State
		{
			Off,
			On,
		}

		/// <summary>
		/// The states under the names the stage-select code compares against.
		/// </summary>
		public static class STATUS
		{
			public const State OFF = State.Off;
		}

		private const float WatchInterval = 1.0f;

		private static Callback s_callback;
		private static Watcher s_watcher;

		public static void Initialize(Callback callback)
		{
			// The callback is replaced on every call; the watcher is made once.
			s_callback = callback;
			if (s_watcher == null)
			{
				GameObject go = new GameObject("Bluetooth");
				Object.DontDestroyOnLoad(go);
				s_watcher = go.AddComponent<Watcher>();
			}
		}

		public static State GetState()
		{
			AndroidJavaObject adapter = GetAdapter();
			if (adapter == null)
			{
				return State.Off;
			}
			return adapter.Call<bool>("isEnabled") ? State.On : State.Off;
		}

		public static bool IsOff()
		{
			return GetState() == State.Off;
		}

		public static bool IsUnsupported()
		{
			return GetAdapter() == null;
		}

		/// <summary>
		/// The Bluetooth settings screen can always be opened on Android.
		/// </summary>
		public static bool IsEnabledSettings()
		{
			return true;
		}

		/// <summary>
		/// Opens the system's Bluetooth settings screen.
		/// </summary>
		public static void Settings()
		{
			using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			{
				AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
				AndroidJavaObject intent = new AndroidJavaObject("android.content.Intent", "android.settings.BLUETOOTH_SETTINGS");
				activity.Call("startActivity", intent);
			}
		}

		private static AndroidJavaObject GetAdapter()
		{
			using (AndroidJavaClass adapterClass = new AndroidJavaClass("android.bluetooth.BluetoothAdapter"))
			{
				return adapterClass.CallStatic<AndroidJavaObject>("getDefaultAdapter");
			}
		}

		private class Watcher : MonoBehaviour
		{
			private State m_state;
			private float m_nextCheck;

			private void Start()
			{
				m_state = GetState();
				m_nextCheck = Time.realtimeSinceStartup + WatchInterval;
			}

			private void Update()
			{
				if (Time.realtimeSinceStartup < m_nextCheck)
				{
					return;
				}
				m_nextCheck = Time.realtimeSinceStartup + WatchInterval;
				State state = GetState();
				if (state == m_state)
				{
					return;
				}
				m_state = state;
				if (s_callback != null)
				{
					s_callback.Invoke();
				}
			}
		}
	}
}
