// Stand-in for the Unity engine: the player loop. It keeps the live objects, sends the messages that
// Unity sends by name (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy,
// OnApplicationPause), runs coroutines, destroys objects at the end of the frame,
// copies objects for Instantiate, and does the scene deserializer's part with blanks: a null inspector
// field (public or [SerializeField]) of a GameObject or component type gets a blank child object that
// carries that component. The host (stubs/Player) calls Tick once a frame (while the app is in the
// background, only RunPosted).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		static readonly List<GameObject> s_gameObjects = new List<GameObject>();
		static readonly List<Component> s_components = new List<Component>();
		static readonly List<KeyValuePair<float, Object>> s_destroyQueue = new List<KeyValuePair<float, Object>>();
		static readonly List<Action> s_posted = new List<Action>();
		static readonly Dictionary<string, MethodInfo> s_methods = new Dictionary<string, MethodInfo>();
		static List<Component> s_loading;

		/// <summary>Where the engine's log goes (the Player may redirect it).</summary>
		public static Action<string> LogWriter = line => Console.WriteLine(line);
		public static void Log(string message) { LogWriter(message); }
		public static void LogError(string message) { LogWriter("[Error] " + message); }
		public static void LogException(Exception e)
		{
			if (e is TargetInvocationException t && t.InnerException != null) e = t.InnerException;
			LogWriter("[Exception] " + e);
		}

		internal static void Register(GameObject go) { s_gameObjects.Add(go); }
		internal static void Register(Component c) { s_components.Add(c); }
		static bool InScene(GameObject go) { return go != null && !go.m_destroyed && !go.transform.root.gameObject.m_isAsset; }
		internal static IEnumerable<GameObject> AllGameObjects() { return s_gameObjects.ToArray().Where(InScene); }
		internal static IEnumerable<GameObject> RootObjects() { return AllGameObjects().Where(g => g.transform.parent == null); }
		internal static IEnumerable<Component> AllComponents() { return s_components.ToArray().Where(c => !c.m_destroyed && InScene(c.m_gameObject)); }
		/// <summary>The scene's root objects, for the host's dump of the screen.</summary>
		public static GameObject[] GetRootObjects() { return RootObjects().ToArray(); }

		/// <summary>Runs an action on the main thread at the next frame (for work finished on another thread).</summary>
		public static void Post(Action action) { lock (s_posted) s_posted.Add(action); }

		// ---- messages ----
		static MethodInfo FindMethod(Type type, string name, int argCount)
		{
			string key = type.FullName + ":" + name + ":" + argCount;
			lock (s_methods)
			{
				if (s_methods.TryGetValue(key, out MethodInfo cached)) return cached;
				MethodInfo found = null;
				for (Type t = type; t != null && found == null; t = t.BaseType)
					found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argCount && !m.IsGenericMethodDefinition);
				s_methods[key] = found;
				return found;
			}
		}

		/// <summary>Calls the named method as Unity's messages do; returns its result.</summary>
		public static object Call(MonoBehaviour target, string name, object arg = null)
		{
			MethodInfo m = arg != null ? FindMethod(target.GetType(), name, 1) : null;
			object[] args = new object[0];
			if (m != null) args = new[] { ConvertArg(arg, m.GetParameters()[0].ParameterType) };
			else
			{
				m = FindMethod(target.GetType(), name, 0);
				if (m == null && arg == null && (m = FindMethod(target.GetType(), name, 1)) != null)
					args = new object[] { null };
			}
			if (m == null) return null;
			try { return m.Invoke(target, args); }
			catch (Exception e) { LogException(e); return null; }
		}
		static object ConvertArg(object arg, Type to)
		{
			if (arg == null || to.IsInstanceOfType(arg)) return arg;
			if (to.IsEnum) return Enum.Parse(to, arg.ToString());
			return Convert.ChangeType(arg, to, System.Globalization.CultureInfo.InvariantCulture);
		}
		/// <summary>SendMessage: calls the method and starts it as a coroutine when it returns one.</summary>
		internal static bool Invoke(MonoBehaviour target, string name, object arg, bool startCoroutine)
		{
			if (FindMethod(target.GetType(), name, 0) == null && FindMethod(target.GetType(), name, 1) == null) return false;
			object r = Call(target, name, arg);
			if (startCoroutine && r is IEnumerator e && target.isActiveAndEnabled) target.StartCoroutine(e);
			return true;
		}
		static void Message(MonoBehaviour b, string name)
		{
			if (FindMethod(b.GetType(), name, 0) == null) return;
			object r = Call(b, name);
			// Any message whose method returns an IEnumerator is started as a coroutine here, so
			// an Awake or Update written as one runs its body in steps. Unity accepts Start as a
			// coroutine but reports an Awake or Update written as one as an error.
			if (r is IEnumerator e && b.gameObject != null && b.gameObject.activeInHierarchy) b.StartCoroutine(e);
		}

		static IEnumerable<GameObject> Subtree(GameObject go, bool onlyActiveChildren)
		{
			yield return go;
			foreach (Transform c in go.transform)
				if (!onlyActiveChildren || c.gameObject.m_activeSelf)
					foreach (GameObject g in Subtree(c.gameObject, onlyActiveChildren)) yield return g;
		}

		static void Wake(MonoBehaviour b)
		{
			if (!b.m_awoken)
			{
				b.m_awoken = true;
				Message(b, "Awake");
			}
			if (b.m_enabled && !b.m_destroyed && b.gameObject.activeInHierarchy) Message(b, "OnEnable");
		}

		internal static void Added(Component c)
		{
			if (s_loading != null) { s_loading.Add(c); return; }
			if (c is MonoBehaviour b && InScene(c.gameObject) && c.gameObject.activeInHierarchy) Wake(b);
		}

		internal static void ActivationChanged(GameObject go, bool active)
		{
			if (!InScene(go) || s_loading != null) return;
			foreach (GameObject g in Subtree(go, true).ToArray())
				foreach (Component c in g.m_components.ToArray())
				{
					if (!(c is MonoBehaviour b) || c.m_destroyed) continue;
					if (active) Wake(b);
					else
					{
						if (b.m_awoken && b.m_enabled) Message(b, "OnDisable");
						b.StopAllCoroutines();
					}
				}
		}

		internal static void EnabledChanged(Behaviour behaviour, bool enabled)
		{
			if (!(behaviour is MonoBehaviour b) || !InScene(b.gameObject) || s_loading != null) return;
			if (enabled) Wake(b);
			else if (b.m_awoken) Message(b, "OnDisable");
		}

		/// <summary>Sends OnApplicationPause(paused) to every live behaviour.</summary>
		public static void SendApplicationPause(bool paused)
		{
			foreach (Component c in AllComponents())
				if (c is MonoBehaviour b && b.m_awoken && FindMethod(b.GetType(), "OnApplicationPause", 1) != null) Call(b, "OnApplicationPause", paused);
		}

		// ---- destroy ----
		internal static void ScheduleDestroy(Object obj, float t)
		{
			s_destroyQueue.Add(new KeyValuePair<float, Object>(Time.time + t, obj));
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj == null) return;
			if (obj is GameObject go)
			{
				foreach (Transform child in go.transform) DestroyNow(child.gameObject);
				foreach (Component c in go.m_components.ToArray().Reverse()) DestroyComponent(c);
				go.transform.m_parent?.m_children.Remove(go.transform);
				go.m_destroyed = true;
				s_gameObjects.Remove(go);
			}
			else if (obj is Component comp)
			{
				if (comp is Transform) { DestroyNow(comp.gameObject); return; }
				DestroyComponent(comp);
				comp.m_gameObject.m_components.Remove(comp);
			}
			else obj.m_destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			if (c.m_destroyed) return;
			if (c is MonoBehaviour b && InScene(c.gameObject))
			{
				if (b.m_awoken && b.m_enabled && c.gameObject.activeInHierarchy) Message(b, "OnDisable");
				b.StopAllCoroutines();
				if (b.m_awoken) Message(b, "OnDestroy");
			}
			c.m_destroyed = true;
			s_components.Remove(c);
		}

		// ---- the frame ----
		/// <summary>Runs one frame: Start, Update, coroutines, LateUpdate, end of frame, destroy.</summary>
		public static void Tick()
		{
			// Unlike Unity's player loop, this frame has no FixedUpdate, physics or rendering
			// step. Only Start, Update, the coroutine steps, LateUpdate and the destroy queue run.
			Time.BeginFrame();
			RunPosted();
			SceneManagement.SceneManager.Advance();

			MonoBehaviour[] behaviours = AllComponents().OfType<MonoBehaviour>().ToArray();
			foreach (MonoBehaviour b in behaviours)
				if (!b.m_started && b.m_awoken && b.isActiveAndEnabled && !b.m_destroyed)
				{
					b.m_started = true;
					Message(b, "Start");
				}
			foreach (MonoBehaviour b in behaviours)
				if (b.m_started && b.isActiveAndEnabled && !b.m_destroyed) Message(b, "Update");

			StepCoroutines(false);

			foreach (MonoBehaviour b in behaviours)
				if (b.m_started && b.isActiveAndEnabled && !b.m_destroyed) Message(b, "LateUpdate");

			StepCoroutines(true);

			foreach (KeyValuePair<float, Object> d in s_destroyQueue.ToArray())
				if (d.Key <= Time.time)
				{
					s_destroyQueue.Remove(d);
					DestroyNow(d.Value);
				}
		}

		/// <summary>Runs the work handed over from other threads (plug-in callbacks and messages, finished requests).</summary>
		public static void RunPosted()
		{
			Action[] posted;
			lock (s_posted) { posted = s_posted.ToArray(); s_posted.Clear(); }
			foreach (Action a in posted)
			{
				try { a(); } catch (Exception e) { LogException(e); }
			}
		}

		static void StepCoroutines(bool endOfFrame)
		{
			foreach (Component c in AllComponents().ToArray())
				if (c is MonoBehaviour b && b.m_coroutines.Count > 0)
					foreach (Coroutine co in b.m_coroutines.ToArray())
						if (!co.m_done && (!endOfFrame || co.WaitsForEndOfFrame)) co.Step(endOfFrame, false);
		}

		/// <summary>Runs frames until the condition holds or the real time runs out; true when it held.</summary>
		public static bool RunUntil(Func<bool> condition, float seconds, int frameMilliseconds = 16)
		{
			Stopwatch w = Stopwatch.StartNew();
			while (w.Elapsed.TotalSeconds < seconds)
			{
				if (condition()) return true;
				Tick();
				System.Threading.Thread.Sleep(frameMilliseconds);
			}
			return condition();
		}

		// ---- loading: scenes and prefabs ----
		/// <summary>Objects built between BeginLoad and EndLoad are woken only at EndLoad, after their inspector fields are filled.</summary>
		public static void BeginLoad() { s_loading = new List<Component>(); }
		public static void EndLoad()
		{
			List<Component> loaded = s_loading;
			s_loading = null;
			foreach (Component c in loaded.ToArray()) FillInspectorFields(c);
			foreach (Component c in loaded)
				if (c is MonoBehaviour b && !c.m_destroyed && InScene(c.gameObject) && c.gameObject.activeInHierarchy) Wake(b);
		}

		/// <summary>Creates a blank prefab asset: not in the scene, and its GetComponent adds what the code asks for.</summary>
		public static GameObject CreatePrefab(string name)
		{
			GameObject go = new GameObject(name) { isPlaceholder = true };
			go.m_isAsset = true;
			return go;
		}

		internal static bool IsSerialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
			if (typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
			return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
		}
		static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Object); t = t.BaseType)
			{
				if (t.Assembly == typeof(Engine).Assembly) continue;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (IsSerialized(f)) yield return f;
			}
		}

		/// <summary>Fills the null inspector fields of a component, as a scene or prefab would have them.</summary>
		public static void FillInspectorFields(Component c) { Fill(c, new HashSet<Type> { c.GetType() }, 0); }

		/// <summary>
		/// Unity leaves an unassigned object field null. Here it gets a blank child named after the
		/// field (without any "m_" prefix) that carries the field's type, and that new component is
		/// filled in turn. An abstract type, a type already on the current path or a depth past 6
		/// stops the recursion, so a script holding a field of its own type gets one blank, not an
		/// endless chain.
		/// </summary>
		static void Fill(Component c, HashSet<Type> path, int depth)
		{
			if (depth > 6) return;
			foreach (FieldInfo f in SerializedFields(c.GetType()))
			{
				Type ft = f.FieldType;
				object value = f.GetValue(c);
				if (value != null && !(value is Object o && o == null)) continue;
				if (ft == typeof(string)) { f.SetValue(c, ""); continue; }
				if (ft.IsArray && ft.GetArrayRank() == 1) { f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0)); continue; }
				if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) { f.SetValue(c, Activator.CreateInstance(ft)); continue; }
				if (ft != typeof(GameObject) && (!typeof(Component).IsAssignableFrom(ft) || ft.IsAbstract || path.Contains(ft))) continue;
				string childName = f.Name.StartsWith("m_") ? f.Name.Substring(2) : f.Name;
				GameObject child = new GameObject(childName) { isPlaceholder = true };
				child.transform.SetParent(c.transform, false);
				if (c.gameObject.m_isAsset) child.m_isAsset = c.gameObject.m_isAsset;
				if (ft == typeof(GameObject)) { f.SetValue(c, child); continue; }
				Component added = typeof(Transform).IsAssignableFrom(ft) ? child.transform : child.AddComponent(ft);
				f.SetValue(c, added);
				path.Add(ft);
				Fill(added, path, depth + 1);
				path.Remove(ft);
			}
		}

		/// <summary>Puts a component of a derived type in the place of a blank one, with the blank's field values.</summary>
		internal static Component Replace(Component old, Type type)
		{
			GameObject go = old.gameObject;
			Component c = (Component)Activator.CreateInstance(type, true);
			for (Type t = old.GetType(); t != null && t != typeof(Object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsLiteral) f.SetValue(c, f.GetValue(old));
			// Unity has no way to change a component's type in place. The copy here is a new
			// object, so clearing these flags lets Added send it Awake and OnEnable as a fresh
			// component when its object is active in the scene, and Tick then gives it Start.
			if (c is MonoBehaviour b) { b.m_awoken = false; b.m_started = false; }
			go.m_components[go.m_components.IndexOf(old)] = c;
			s_components[s_components.IndexOf(old)] = c;
			old.m_destroyed = true;
			FillInspectorFields(c);
			Added(c);
			return c;
		}

		// ---- Instantiate ----
		static readonly string[] s_bookkeeping = { "m_gameObject", "m_parent", "m_children", "m_coroutines", "m_awoken", "m_started", "m_destroyed", "m_id", "m_components", "m_isAsset", "m_dontDestroyOnLoad" };

		internal static Object Clone(Object original, Transform parent, Vector3? position, bool worldPositionStays)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject rootOriginal = original as GameObject ?? (original as Component)?.gameObject;
			if (rootOriginal == null) return original.CloneShallow();

			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			List<Component> outer = s_loading;
			s_loading = new List<Component>();
			GameObject copy = CloneTree(rootOriginal, map);
			foreach (KeyValuePair<Object, Object> pair in map.ToArray())
				if (pair.Key is Component c) CopyFields(c, (Component)pair.Value, map);
			copy.name = rootOriginal.name + "(Clone)";
			List<Component> created = s_loading;
			s_loading = outer;

			if (parent != null) copy.transform.SetParent(parent, false);
			if (position.HasValue) copy.transform.position = position.Value;
			else if (parent != null && worldPositionStays) copy.transform.position = rootOriginal.transform.position;
			if (outer != null) outer.AddRange(created);
			else
				foreach (Component c in created)
					if (c is MonoBehaviour b && !c.m_destroyed && InScene(c.gameObject) && c.gameObject.activeInHierarchy) Wake(b);
			return original is GameObject ? copy : map[original];
		}

		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(src.name) { isPlaceholder = src.isPlaceholder, layer = src.layer, tag = src.tag };
			go.m_activeSelf = src.m_activeSelf;
			map[src] = go;
			map[src.transform] = go.transform;
			foreach (Component c in src.m_components)
			{
				if (c is Transform || c.m_destroyed) continue;
				Component nc = go.AddComponentInternal(c.GetType());
				s_loading.Add(nc);
				map[c] = nc;
			}
			foreach (Transform child in src.transform)
			{
				GameObject cc = CloneTree(child.gameObject, map);
				cc.transform.m_parent = go.transform;
				go.transform.m_children.Add(cc.transform);
			}
			return go;
		}

		static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
		{
			for (Type t = src.GetType(); t != null && t != typeof(Object); t = t.BaseType)
			{
				bool engineType = t.Assembly == typeof(Engine).Assembly || t.Assembly.GetName().Name == "Plugins";
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsLiteral || s_bookkeeping.Contains(f.Name)) continue;
					if (engineType ? f.IsInitOnly && !f.FieldType.IsValueType && !(f.GetValue(src) is ICopiedOnInstantiate) : !IsSerialized(f)) continue;
					f.SetValue(dst, CopyValue(f.GetValue(src), map));
				}
			}
		}

		static object CopyValue(object v, Dictionary<Object, Object> map)
		{
			if (v == null) return null;
			if (v is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
			if (v is ICopiedOnInstantiate copied) return copied.CopyForInstantiate();
			if (v is Array a && a.Rank == 1)
			{
				Array n = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map), i);
				return n;
			}
			Type t = v.GetType();
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList n = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v) n.Add(CopyValue(e, map));
				return n;
			}
			return v;
		}
	}

	/// <summary>A value held by a component that Instantiate copies instead of sharing (e.g. a UnityEvent).</summary>
	public interface ICopiedOnInstantiate { object CopyForInstantiate(); }

	public static class Time
	{
		/// <summary>
		/// The clock starts when Time is first touched, not when the application starts as in
		/// Unity, so realtimeSinceStartup counts from that first use.
		/// </summary>
		static readonly Stopwatch s_clock = Stopwatch.StartNew();
		static double s_last;
		static float s_levelLoad;
		public static float timeScale { get; set; } = 1f;
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float time { get; private set; }
		public static float unscaledTime { get; private set; }
		public static int frameCount { get; private set; }
		public static float realtimeSinceStartup { get { return (float)s_clock.Elapsed.TotalSeconds; } }
		public static float timeSinceLevelLoad { get { return time - s_levelLoad; } }
		internal static void LevelLoaded() { s_levelLoad = time; }

		internal static void BeginFrame()
		{
			double now = s_clock.Elapsed.TotalSeconds;
			float dt = frameCount == 0 ? 0f : (float)Math.Min(now - s_last, 0.333);
			s_last = now;
			frameCount++;
			unscaledDeltaTime = dt;
			unscaledTime += dt;
			deltaTime = dt * timeScale;
			time += deltaTime;
		}
	}
}
