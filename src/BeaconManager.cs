using System;
using UnityEngine;

/// <summary>
/// Scans for the beacons of the partner shops through the Beacapp plug-in (Java side:
/// com.daltalor.cookinglibs.Beacapp, start(objectName, methodName) and stop()). While scanning, the
/// plug-in sends the shop id of each beacon it finds to this object (UnitySendMessage
/// "BeaconManager" "OnBeaconDetected"), which hands it to the callback given to StartBeacapp.
/// Beacons need Bluetooth Low Energy (Android 4.3, API 18, with a Bluetooth adapter); from Android
/// 6 (API 23) a scan also needs the location permission.
/// </summary>
public class BeaconManager : MonoBehaviour
{
	private const string PluginClassName = "com.daltalor.cookinglibs.Beacapp";
	private const int BleApiLevel = 18;
	private const int LocationApiLevel = 23;

	private static BeaconManager s_instance;

	private Action<string> m_onDetected;
	private bool m_scanning;

	public static BeaconManager getInstance
	{
		get
		{
			if (s_instance == null)
			{
				GameObject go = new GameObject("BeaconManager");
				DontDestroyOnLoad(go);
				s_instance = go.AddComponent<BeaconManager>();
			}
			return s_instance;
		}
	}

	public static bool IsEnabledDevice()
	{
		return Core.UnityUtils.GetAndroidApiLevel() >= BleApiLevel && !Core.Bluetooth.IsUnsupported();
	}

	public static bool IsLocationUsed()
	{
		return Core.UnityUtils.GetAndroidApiLevel() >= LocationApiLevel;
	}

	/// <summary>
	/// Starts scanning (once; a later call only replaces the callback).
	/// </summary>
	public void StartBeacapp(Action<string> onDetected)
	{
		m_onDetected = onDetected;
		if (m_scanning || !IsEnabledDevice())
		{
			return;
		}
		using (AndroidJavaClass plugin = new AndroidJavaClass(PluginClassName))
		{
			plugin.CallStatic("start", gameObject.name, "OnBeaconDetected");
		}
		m_scanning = true;
	}

	public void StopBeacapp()
	{
		m_onDetected = null;
		if (!m_scanning)
		{
			return;
		}
		using (AndroidJavaClass plugin = new AndroidJavaClass(PluginClassName))
		{
			plugin.CallStatic("stop");
		}
		m_scanning = false;
	}

	/// <summary>
	/// Called by the plug-in with the shop id of a beacon found.
	/// </summary>
	public void OnBeaconDetected(string shopId)
	{
		if (m_scanning && m_onDetected != null && !string.IsNullOrEmpty(shopId))
		{
			m_onDetected(shopId);
		}
	}
}
