// Stand-in for the Unity engine: the scene manager. Scenes are engine assets and are not written here:
// the host hands in sceneBuilder, which makes the named scene's root objects and their scripts.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single = 0, Additive = 1 }

	public struct Scene
	{
		public string name { get; internal set; }
	}

	public static class SceneManager
	{
		class Pending { public string name; public LoadSceneMode mode; public AsyncOperation op; public int frame; }
		static readonly List<Pending> s_pending = new List<Pending>();
		static Scene s_active;

		/// <summary>Builds the root objects and scripts of the named scene (set by the host's scene table).</summary>
		public static Action<string> sceneBuilder;
		public static event Action<Scene, LoadSceneMode> sceneLoaded;

		public static Scene GetActiveScene() { return s_active; }

		public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			Pending p = new Pending { name = sceneName, mode = mode, op = new AsyncOperation(), frame = Time.frameCount };
			s_pending.Add(p);
			return p.op;
		}

		/// <summary>Called once a frame: a load is ready (progress 0.9) a frame after it was asked for, and
		/// is activated, in the order asked, once its allowSceneActivation is true.</summary>
		internal static void Advance()
		{
			while (s_pending.Count > 0)
			{
				Pending p = s_pending[0];
				if (p.frame >= Time.frameCount) return;
				p.op.progress = 0.9f;
				if (!p.op.allowSceneActivation) return;
				s_pending.RemoveAt(0);
				Activate(p);
			}
		}

		static void Activate(Pending p)
		{
			if (p.mode == LoadSceneMode.Single)
				foreach (GameObject root in Engine.GetRootObjects())
					if (!root.m_dontDestroyOnLoad) Engine.DestroyNow(root);
			Engine.Log("[Scene] " + p.name);
			Engine.BeginLoad();
			try { sceneBuilder?.Invoke(p.name); }
			finally { Engine.EndLoad(); }
			Scene scene = new Scene { name = p.name };
			if (p.mode == LoadSceneMode.Single) { s_active = scene; Time.LevelLoaded(); }
			p.op.SetDone();
			sceneLoaded?.Invoke(scene, p.mode);
		}
	}
}
