/*
 * Wraps the SmartBeat SDK in a lazily created singleton component that lives on a GameObject kept
 * across scene loads. Initialize must run before anything else; until then the setters and pause
 * forwarding return without effect. Scene and prefab names become breadcrumbs, and the scene and
 * server host are also attached as extra data.
 */
using UnityEngine;

namespace Core
{
	// ------------------------------------------------------------
	//	SmartBeat
	// ------------------------------------------------------------
	public class SmartBeatManager : MonoBehaviour
	{
		private const string APP_KEY = "YOUR_SMARTBEAT_APP_KEY";

		// initialize flag
		private bool m_initialized = false;

		// instance
		protected static SmartBeatManager s_instance = null;

		// parent
		protected static GameObject s_parent;

		public static SmartBeatManager getInstance
		{
			get
			{
				// The first access creates the host object and keeps it across scene loads, so
				// later calls get the same component.
				if (s_instance == null)
				{
					s_parent = new GameObject ("SmartBeatManager");
					DontDestroyOnLoad (s_parent);
					s_instance = s_parent.AddComponent<SmartBeatManager>();
				}
				return s_instance;
			}
		}
		/// <summary>
		/// 初期化
		/// </summary>
		public void Initialize()
		{
			// Repeat calls are ignored, so init and enableLog run only once.
			if (m_initialized)
				return;

			SmartBeat.SmartBeat.init (APP_KEY, true);
			SmartBeat.SmartBeat.enableLog ();

			m_initialized = true;
		}

		public void setUserId(string userId)
		{
			if (!m_initialized)
				return;
			SmartBeat.SmartBeat.setUserId (userId);
		}

		public void setServerHost(string serverHost)
		{
			if (!m_initialized)
				return;
			SmartBeat.SmartBeat.addExtraData ("ServerHost", serverHost);
		}

		public void setScene(string scene)
		{
			if (!m_initialized)
				return;

			SmartBeat.SmartBeat.addExtraData ("Scene", scene);
			SmartBeat.SmartBeat.leaveBreadcrumb (scene);
		}

		public void setPrefab( string prefab )
		{
			if (!m_initialized)
				return;

			SmartBeat.SmartBeat.leaveBreadcrumb (prefab);
		}

		//------------------------------------------------------------
		// SmartBeat
		//------------------------------------------------------------
		void OnApplicationPause(bool pauseStatus)
		{
			if (!m_initialized)
				return;

			SmartBeat.SmartBeat.onPause (pauseStatus);
		}
	}
}
