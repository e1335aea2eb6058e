// Stand-in for the Unity engine: AssetBundle, AssetBundleCreateRequest and AssetBundleRequest.
// No real bundle can be read here, so a bundle is a placeholder. Its file is UTF-8 text listing the
// asset paths it holds, one a line (e.g. "assets/ui/button.prefab", "assets/se/tap.ogg"); lines
// starting with '#' are comments, except "#name: sound/se", which gives the bundle's name (else the
// file's path is its name). A file with no listing (or binary data) is a bundle whose listing is
// empty and which gives any asset asked for; so does one that lists "*" (its other lines are then the
// names that GetAllAssetNames gives). An empty or missing file loads as null, as a broken
// bundle does in Unity, and so does a bundle whose name is already loaded and not yet unloaded.
// LoadAsset gives a blank asset of the asked type, named after the file: a prefab is a blank
// GameObject from Engine.CreatePrefab whose root gains the components the code asks for with
// GetComponent; a picture is a Texture2D (or a Sprite), a sound an AudioClip, a font a Font. The same
// name and type give the same object each time. The CRC passed to LoadFromFileAsync is not checked.
// A listing line may name, after the path, the scripts the prefab's root holds that the code never
// asks for with GetComponent (e.g. "Assets/Prefab/Common/Loading/Loading.prefab Loading"): the blank
// prefab carries them, as the real one would. A line whose path goes on past ".prefab/" describes a
// child object of that prefab, as the deserializer would rebuild it from the prefab file (e.g.
// "Assets/K.prefab/Stops/Stop1 CustomerStop BoxCollider2D m_order=1 position=-300,200 size=120,120"):
// the objects on the path are made, the named scripts put on the last one, and each NAME=VALUE sets
// a field or property of its scripts (numbers, enum names, true/false, "x,y" vectors, comma lists,
// and other children's paths for object fields), "position" its local position, "active" whether it
// is active. Such a child holds only what is listed (it is not a blank that gains components).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public class AssetBundle : Object
	{
		static readonly HashSet<string> s_loaded = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
		readonly List<string> m_listing = new List<string>();
		readonly Dictionary<string, string[]> m_scripts = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
		readonly Dictionary<string, List<string[]>> m_children = new Dictionary<string, List<string[]>>(StringComparer.OrdinalIgnoreCase);
		readonly Dictionary<string, Object> m_cache = new Dictionary<string, Object>();
		string m_key;

		AssetBundle() { }

		public static AssetBundleCreateRequest LoadFromFileAsync(string path) { return LoadFromFileAsync(path, 0); }
		public static AssetBundleCreateRequest LoadFromFileAsync(string path, uint crc)
		{
			AssetBundleCreateRequest request = new AssetBundleCreateRequest();
			request.assetBundle = LoadFromFile(path);
			Engine.Post(request.SetDone);
			return request;
		}

		internal static AssetBundle LoadFromFile(string path)
		{
			byte[] data = null;
			try { if (File.Exists(path)) data = File.ReadAllBytes(path); }
			catch (IOException) { }
			catch (UnauthorizedAccessException) { }
			if (data == null || data.Length == 0)
			{
				Engine.LogError("Unable to open archive file: " + path);
				return null;
			}
			AssetBundle bundle = new AssetBundle();
			bundle.name = path;
			if (Array.IndexOf(data, (byte)0) < 0)
				foreach (string raw in Encoding.UTF8.GetString(data).Split('\n'))
				{
					string line = raw.Trim().TrimStart('\uFEFF');
					if (line.StartsWith("#name:")) bundle.name = line.Substring(6).Trim();
					else if (line.Length > 0 && !line.StartsWith("#"))
					{
						string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
						int child = words[0].IndexOf(".prefab/", StringComparison.OrdinalIgnoreCase);
						if (child > 0)
						{
							string prefab = words[0].Substring(0, child + 7);
							if (!bundle.m_children.ContainsKey(prefab)) bundle.m_children[prefab] = new List<string[]>();
							bundle.m_children[prefab].Add(words);
							continue;
						}
						bundle.m_listing.Add(words[0]);
						if (words.Length > 1) bundle.m_scripts[words[0]] = words.Skip(1).ToArray();
					}
				}
			lock (s_loaded)
			{
				if (!s_loaded.Add(bundle.name))
				{
					Engine.LogError("The AssetBundle '" + path + "' can't be loaded because another AssetBundle with the same files is already loaded.");
					return null;
				}
			}
			bundle.m_key = bundle.name;
			return bundle;
		}

		static Type ScriptType(string name)
		{
			foreach (System.Reflection.Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = a.GetType(name) ?? a.GetTypes().FirstOrDefault(x => x.Name == name && typeof(Component).IsAssignableFrom(x));
				if (t != null) return t;
			}
			throw new ArgumentException("no script named " + name);
		}

		/// <summary>The listed asset paths, lower-case as Unity gives them.</summary>
		public string[] GetAllAssetNames() { return m_listing.Where(n => n != "*").Select(n => n.ToLowerInvariant()).ToArray(); }

		public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }
		public T LoadAsset<T>(string name) where T : Object { return (T)LoadAsset(name, typeof(T)); }
		public Object LoadAsset(string name, Type type)
		{
			if (name == null) throw new NullReferenceException("The input asset name cannot be null.");
			if (type == null) throw new NullReferenceException("The input type cannot be null.");
			string path = Find(name);
			if (path == null) return null;
			Type kind = KindOf(path);
			if (kind == null) kind = type == typeof(Object) || typeof(Component).IsAssignableFrom(type) ? typeof(GameObject) : type;
			Type made;
			if (type.IsAssignableFrom(kind)) made = kind;
			else if (type == typeof(Sprite) && kind == typeof(Texture2D)) made = typeof(Sprite);
			else if (typeof(Component).IsAssignableFrom(type) && kind == typeof(GameObject)) made = typeof(GameObject);
			else return null;
			if (made.IsAbstract) return null;

			string key = path.ToLowerInvariant() + "|" + made.FullName;
			Object asset;
			if (!m_cache.TryGetValue(key, out asset) || asset == null)
			{
				string assetName = Path.GetFileNameWithoutExtension(path);
				if (made == typeof(GameObject))
				{
					GameObject prefab = Engine.CreatePrefab(assetName);
					m_scripts.TryGetValue(path, out string[] scripts);
					m_children.TryGetValue(path, out List<string[]> children);
					PrefabListing.Build(prefab, scripts ?? new string[0], children ?? new List<string[]>(), ScriptType);
					asset = prefab;
				}
				else if (made == typeof(Texture2D)) asset = new Texture2D(4, 4);
				else asset = (Object)Activator.CreateInstance(made, true);
				asset.name = assetName;
				m_cache[key] = asset;
			}
			if (typeof(Component).IsAssignableFrom(type)) return ((GameObject)asset).GetComponent(type);
			return asset;
		}

		public AssetBundleRequest LoadAssetAsync(string name)
		{
			AssetBundleRequest request = new AssetBundleRequest();
			request.asset = LoadAsset(name, typeof(Object));
			Engine.Post(request.SetDone);
			return request;
		}

		/// <summary>Frees the bundle (it then equals null); with true, the assets taken from it are destroyed too.</summary>
		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects)
				foreach (Object asset in m_cache.Values)
					if (asset != null) DestroyImmediate(asset);
			m_cache.Clear();
			lock (s_loaded) s_loaded.Remove(m_key);
			DestroyImmediate(this);
		}

		/// <summary>The listed path that the name means (full path, file name, or file name without extension); any name when nothing or "*" is listed.</summary>
		string Find(string name)
		{
			if (m_listing.Count == 0 || m_listing.Contains("*")) return name;
			foreach (string path in m_listing)
				if (string.Equals(path, name, StringComparison.OrdinalIgnoreCase)) return path;
			foreach (string path in m_listing)
				if (string.Equals(Path.GetFileName(path), name, StringComparison.OrdinalIgnoreCase)
					|| string.Equals(Path.GetFileNameWithoutExtension(path), name, StringComparison.OrdinalIgnoreCase)) return path;
			return null;
		}

		static Type KindOf(string path)
		{
			switch (Path.GetExtension(path).ToLowerInvariant())
			{
				case ".prefab": return typeof(GameObject);
				case ".png": case ".jpg": case ".jpeg": case ".tga": case ".psd": case ".bmp": return typeof(Texture2D);
				case ".ogg": case ".wav": case ".mp3": case ".aif": case ".aiff": return typeof(AudioClip);
				case ".ttf": case ".otf": case ".fontsettings": return typeof(Font);
				case ".anim": return typeof(AnimationClip);
				default: return null;
			}
		}
	}

	public class AssetBundleCreateRequest : AsyncOperation
	{
		public AssetBundle assetBundle { get; internal set; }
	}

	public class AssetBundleRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}
}
