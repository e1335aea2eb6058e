using System;
using System.IO;
using Game.Common;
using Game.Model;
using UnityEngine;
using Xunit;

// The game's code keeps global state (engine, prefs, databases, proxies): one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	/// <summary>
	/// Base of the tests: the phone the game runs on, set once per run (a fresh data folder, the
	/// shipped StreamingAssets), and frames of the engine stand-in.
	/// </summary>
	public abstract class OnPhone
	{
		static OnPhone()
		{
			string root = AppContext.BaseDirectory;
			while (!Directory.Exists(Path.Combine(root, "Assets", "StreamingAssets")))
			{
				root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
			}
			string data = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
			Application.Configure(data, Path.Combine(root, "Assets", "StreamingAssets"));
			AppDomain.CurrentDomain.ProcessExit += (s, e) => { try { Directory.Delete(data, true); } catch (Exception) { } };
		}

		protected OnPhone()
		{
		}

		/// <summary>Runs frames until the condition holds (false after the time runs out).</summary>
		protected static bool Run(Func<bool> until, float seconds = 2f)
		{
			return Engine.RunUntil(until, seconds);
		}

		/// <summary>The masters GameEntry loads at the start (the CSVs of StreamingAssets), in English.</summary>
		protected static MasterProxy LoadOriginMasters()
		{
			RootProxy.GetInstance.GetUserProxy().UpdateDefaultLanguage((int)Game.VO.LanguageMasterVO.LANGUAGE.ENGLISH);
			MasterProxy masters = RootProxy.GetInstance.GetMasterProxy();
			bool loaded = false;
			Probe.Make().StartCoroutine(masters.LoadOriginMasters(() => loaded = true));
			Assert.True(Run(() => loaded));
			return masters;
		}
	}

	/// <summary>A game script in a scene, to reach MyMonoBehaviour's waits and to run coroutines.</summary>
	public class Probe : MyMonoBehaviour
	{
		public static Probe Make()
		{
			return new GameObject("probe").AddComponent<Probe>();
		}

		public bool Delay(float time, Callback callback, bool useCookingScale = false)
		{
			return DelayAndRun(time, callback, useCookingScale);
		}
	}
}
