// The host's part (stands in for the Unity player on the phone): sets the settings, starts the server
// stand-in, holds the table that stands for the scene files, runs frames and reads the user's typed
// commands (see README: wait, send, type, tap, slide, web, dump, quit).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

namespace Player
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			PlayerSettings settings = PlayerSettings.Parse(args);
			if (settings == null) return 2;
			int code;
			using (Host host = new Host(settings))
			{
				host.Start();
				TextReader input = settings.scriptFile != null ? new StreamReader(settings.scriptFile) : Console.In;
				code = host.Run(input);
			}
			// The app is gone: its worker threads end with it, as on the phone.
			Environment.Exit(code);
			return code;
		}
	}

	public sealed class PlayerSettings
	{
		public string dataPath = Path.Combine(Directory.GetCurrentDirectory(), ".player-data");
		public string version = "1.0.0";
		public SystemLanguage language = SystemLanguage.Japanese;
		public string server;
		public int port;
		public string scriptFile;
		public int framesPerSecond = 30;

		const string USAGE = "usage: Player [--data DIR] [--server HOST:PORT | --port N] [--language English|Japanese|...] [--fps N] [--script FILE]\n" +
			"  commands (stdin or --script): wait SECONDS | send OBJECT METHOD [ARG] | type OBJECT TEXT | tap OBJECT | slide OBJECT VALUE | web NAME=VALUE... | dump | drag FROM TO | touch OBJECT | days N |\n" +
			"    server off|on|maintenance MINUTES|update VERSION|close|open|masters VERSION | network off|on | beacon SHOPID | bluetooth on|off | pause | resume | quit";

		public static PlayerSettings Parse(string[] args)
		{
			PlayerSettings s = new PlayerSettings();
			for (int i = 0; i < args.Length; i++)
			{
				string value = i + 1 < args.Length ? args[i + 1] : null;
				switch (args[i])
				{
					case "--data": s.dataPath = Path.GetFullPath(value); i++; break;
					case "--server": s.server = value; i++; break;
					case "--port": s.port = int.Parse(value); i++; break;
					case "--language": s.language = (SystemLanguage)Enum.Parse(typeof(SystemLanguage), value, true); i++; break;
					case "--fps": s.framesPerSecond = int.Parse(value); i++; break;
					case "--script": s.scriptFile = value; i++; break;
					default: Console.Error.WriteLine(USAGE); return null;
				}
			}
			return s;
		}
	}

	/// <summary>The running game: settings, the server stand-in, the scene table and the frame loop.</summary>
	public sealed class Host : IDisposable
	{
		readonly PlayerSettings m_settings;
		Server.StandInServer m_server;
		readonly HashSet<int> m_seenPopups = new HashSet<int>();
		readonly ConcurrentQueue<string> m_commands = new ConcurrentQueue<string>();
		/// <summary>The hand's fingers on the screen, one set a frame (touch commands).</summary>
		readonly Queue<Vector2[]> m_fingers = new Queue<Vector2[]>();
		float m_waitUntil;
		bool m_inputEnded, m_quit, m_paused;

		public Host(PlayerSettings settings) { m_settings = settings; }
		public Server.StandInServer Server { get { return m_server; } }

		/// <summary>Settings, server and host map, then the first scene, "Start".</summary>
		public void Start()
		{
			CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
			CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
			Directory.CreateDirectory(m_settings.dataPath);
			Application.Configure(m_settings.dataPath, null, m_settings.version, m_settings.language);
			Application.targetFrameRate = m_settings.framesPerSecond;
			string target = m_settings.server;
			if (target == null)
			{
				// The server keeps its users beside the phone's data, so the next run finds them again.
				m_server = new Server.StandInServer(m_settings.port) { StateFile = Path.Combine(m_settings.dataPath, "server-state.json") };
				m_server.State.LoadMasters(Application.streamingAssetsPath);
				// The store lists the prices its console holds: the Japanese store's masters (StoreStandIn.Currency is JPY).
				foreach (Game.VO.StoreMasterVO.Data m in m_server.State.Masters.Get<Game.VO.StoreMasterVO.Data>())
					if (m.client_type == (int)Game.VO.StoreMasterVO.ClientType.Japan) UnityEngine.Purchasing.StoreStandIn.Prices[m.product_id] = (decimal)m.price;
				m_server.Start();
				target = "127.0.0.1:" + m_server.Port;
			}
			foreach (string host in new[] { Game.Model.RootProxy.DEFAULT_SERVER_HOST, Game.Model.RootProxy.DEFAULT_CDN_HOST, new Uri(GameUrls.BRIDGE_URL).Host })
				HostMap.Set(host, target);
			Engine.Log("[Player] data " + m_settings.dataPath + ", server " + target);
			SceneManager.sceneBuilder = SceneTable.Build;
			SceneManager.LoadSceneAsync("Start");
		}

		/// <summary>Runs frames until quit, reading commands from the input on the side.</summary>
		public int Run(TextReader input)
		{
			Thread reader = new Thread(() =>
			{
				string line;
				while ((line = input.ReadLine()) != null) m_commands.Enqueue(line);
				m_inputEnded = true;
			}) { IsBackground = true };
			reader.Start();
			int frameMs = 1000 / Math.Max(1, m_settings.framesPerSecond);
			while (!m_quit && !Application.isQuitRequested)
			{
				Frame();
				if (Time.realtimeSinceStartup >= m_waitUntil && m_fingers.Count == 0)
				{
					if (m_commands.TryDequeue(out string command)) Execute(command);
					else if (m_inputEnded) break;
				}
				Thread.Sleep(frameMs);
			}
			Engine.Log("[Player] quit");
			return 0;
		}

		/// <summary>One frame, then a log line for each popup that appeared (and each window without a popup script put on the scene's popup layer).</summary>
		public void Frame()
		{
			if (m_fingers.TryDequeue(out Vector2[] fingers)) Input.SetTouches(fingers);
			// In the background the phone runs no frames (no Update, no coroutines, the game's time holds);
			// what other threads hand over (the plug-ins' callbacks) still arrives.
			if (m_paused) { Engine.RunPosted(); return; }
			Engine.Tick();
			foreach (Game.Common.BasePopup popup in UnityEngine.Object.FindObjectsOfType<Game.Common.BasePopup>())
				if (m_seenPopups.Add(popup.GetInstanceID())) Engine.Log("[Popup] " + popup.GetType().Name + " (" + popup.name + ")");
			Transform layer = Game.Scene.BaseScene.GetPopupParentRunningScene();
			if (layer == null) return;
			foreach (Transform window in layer)
				if (window.GetComponents<Game.Common.BasePopup>().Length == 0 && m_seenPopups.Add(window.gameObject.GetInstanceID())) Engine.Log("[Popup] (" + window.name + ")");
		}

		/// <summary>A typed command: the user's hand.</summary>
		public void Execute(string line)
		{
			string[] parts = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 0 || parts[0].StartsWith("#")) return;
			Engine.Log("> " + line.Trim());
			GameObject target = parts.Length > 1 ? Screen.Find(parts[1]) : null;
			switch (parts[0])
			{
				case "wait":
					m_waitUntil = Time.realtimeSinceStartup + float.Parse(parts[1], CultureInfo.InvariantCulture);
					return;
				case "dump":
					Screen.Dump(Engine.Log);
					return;
				case "quit":
					m_quit = true;
					return;
				case "days":
					// Days pass for the server stand-in (its clock moves on); the phone's clock stays.
					if (m_server == null) { Engine.LogError("days: no server stand-in in this run"); return; }
					lock (m_server.State.Sync)
					{
						m_server.State.ClockOffset += (long)(float.Parse(parts[1], CultureInfo.InvariantCulture) * 86400);
						// Kept with the state, so the next start's server clock goes on from here.
						m_server.State.Save(m_server.StateFile);
					}
					return;
				case "network":
					// The phone's network goes away ("off": not reachable, requests fail) or comes back ("on").
					Application.SetInternetReachability(parts.Length > 1 && parts[1] == "off" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork);
					return;
				case "server":
					// The server stand-in goes down ("off": connections refused) or comes back ("on"), or
					// answers every call with maintenance, a forced update or a closed application until
					// "open", or announces newer masters.
					if (m_server == null) { Engine.LogError("server: no server stand-in in this run"); return; }
					string what = parts.Length > 1 ? parts[1] : "on";
					if (what == "off") m_server.Stop();
					if (what == "on") m_server.Start();
					Server.ServerState s = m_server.State;
					lock (s.Sync)
						switch (what)
						{
							case "off": case "on": break;
							case "maintenance": s.MaintenanceUntil = s.Clock() + (long)(float.Parse(parts[2], CultureInfo.InvariantCulture) * 60); break;
							case "update": s.MinimumClientVersion = parts[2]; break;
							case "close": s.Closed = true; break;
							case "open": s.Closed = false; s.MaintenanceUntil = 0; s.MinimumClientVersion = null; break;
							case "masters": s.MasterVersion = parts[2]; break;
							default: Engine.LogError("server off|on|maintenance MINUTES|update VERSION|close|open|masters VERSION"); break;
						}
					return;
				case "beacon":
					// A partner shop's beacon (its shop id) comes in range of the phone: the Beacapp stand-in reports it during a scan.
					if (!Beacapp.Detect(parts.Length > 1 ? parts[1] : "")) Engine.LogError("beacon: the game is not scanning");
					return;
				case "bluetooth":
					// The phone's Bluetooth is switched on or off (the Android stand-in's BluetoothAdapter).
					AndroidDevice.bluetoothOn = parts.Length > 1 && parts[1] == "on";
					return;
				case "pause":
				case "resume":
					// The app goes to the background (the home button, another app) or comes back: OnApplicationPause.
					m_paused = parts[0] == "pause";
					Engine.SendApplicationPause(m_paused);
					return;
				case "web":
					// The user fills in the form of the web page on top and sends it.
					WebViewObject page = UnityEngine.Object.FindObjectsOfType<WebViewObject>().LastOrDefault();
					if (page == null) { Engine.LogError("web: no web page open"); return; }
					page.Submit(line.Trim().Split(' ').Skip(1).Select(f => f.Split(new[] { '=' }, 2)).ToDictionary(f => f[0], f => f.Length > 1 ? f[1] : string.Empty));
					return;
				case "drag":
				case "touch":
					// A finger goes down on the first object's place on the screen, moves to the second's (drag) and lifts.
					GameObject to = parts[0] == "drag" && parts.Length > 2 ? Screen.Find(parts[2]) : target;
					if (target == null || to == null) { Engine.LogError("no active object named " + (target == null ? parts.ElementAtOrDefault(1) : parts[2])); return; }
					Vector3 a = Camera.main.WorldToScreenPoint(target.transform.position), b = Camera.main.WorldToScreenPoint(to.transform.position);
					foreach (float t in new[] { 0f, 0f, 0.25f, 0.5f, 0.75f, 1f, 1f }) m_fingers.Enqueue(new[] { (Vector2)Vector3.Lerp(a, b, t) });
					m_fingers.Enqueue(new Vector2[0]);
					return;
				case "send":
				case "type":
				case "tap":
				case "slide":
					break;
				default:
					Engine.LogError("unknown command: " + parts[0]);
					return;
			}
			if (target == null) { Engine.LogError("no active object named " + (parts.Length > 1 ? parts[1] : "")); return; }
			if (parts[0] == "send")
			{
				string[] rest = parts.Length > 2 ? parts[2].Split(new[] { ' ' }, 2) : new string[0];
				if (rest.Length == 0) { Engine.LogError("send OBJECT METHOD [ARG]"); return; }
				target.SendMessage(rest[0], rest.Length > 1 ? rest[1] : null);
			}
			else if (parts[0] == "type")
			{
				UnityEngine.UI.InputField field = target.GetComponentInChildren<UnityEngine.UI.InputField>();
				if (field == null || !field.SimulateTyping(parts.Length > 2 ? parts[2] : "")) Engine.LogError("no input field to type into: " + parts[1]);
			}
			else if (parts[0] == "slide")
			{
				// A drag of the slider to VALUE (its onValueChanged fires; what the prefab wires to it is sent with "send").
				UnityEngine.UI.Slider slider = target.GetComponents<UnityEngine.UI.Slider>().FirstOrDefault();
				if (slider == null || parts.Length < 3) { Engine.LogError("no slider to move: " + parts[1]); return; }
				slider.value = float.Parse(parts[2], CultureInfo.InvariantCulture);
			}
			else
			{
				UnityEngine.UI.Button button = target.GetComponent<UnityEngine.UI.Button>();
				if (button == null || !button.Press()) Engine.LogError("nothing to tap: " + parts[1]);
			}
		}

		public void Dispose()
		{
			m_server?.Dispose();
		}
	}
}
