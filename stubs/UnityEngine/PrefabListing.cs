// Stand-in for the Unity engine: the prefab deserializer's part for a placeholder prefab that a bundle
// listing describes (AssetBundle.cs): the scripts its root holds, and its children with their scripts,
// field values, positions and active state. What the listing does not name stays blank: the root
// still gains what the code asks for, and null inspector fields still get blank children.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	static class PrefabListing
	{
		public static void Build(GameObject prefab, string[] rootWords, List<string[]> children, Func<string, Type> scriptType)
		{
			List<KeyValuePair<GameObject, string[]>> described = new List<KeyValuePair<GameObject, string[]>>();
			described.Add(new KeyValuePair<GameObject, string[]>(prefab, rootWords));
			foreach (string[] words in children)
			{
				string childPath = words[0].Substring(words[0].IndexOf(".prefab/", StringComparison.OrdinalIgnoreCase) + 8);
				described.Add(new KeyValuePair<GameObject, string[]>(Child(prefab, childPath), words.Skip(1).ToArray()));
			}
			List<Component> added = new List<Component>();
			foreach (KeyValuePair<GameObject, string[]> d in described)
				foreach (string word in d.Value.Where(w => !w.Contains("=")))
					added.Add(d.Key.AddComponent(scriptType(word)));
			foreach (KeyValuePair<GameObject, string[]> d in described)
				foreach (string word in d.Value.Where(w => w.Contains("=")))
					Set(prefab, d.Key, word.Substring(0, word.IndexOf('=')), word.Substring(word.IndexOf('=') + 1));
			foreach (Component c in added) Engine.FillInspectorFields(c);
		}

		/// <summary>The child at a path below the root, made (not blank) where it is missing.</summary>
		static GameObject Child(GameObject root, string path)
		{
			Transform at = root.transform;
			foreach (string part in path.Split('/'))
			{
				Transform next = at.Find(part);
				if (next == null)
				{
					GameObject go = new GameObject(part);
					go.transform.SetParent(at, false);
					next = go.transform;
				}
				at = next;
			}
			return at.gameObject;
		}

		static void Set(GameObject root, GameObject go, string name, string value)
		{
			if (name == "position") { go.transform.localPosition = (Vector2)Parse(root, typeof(Vector2), value); return; }
			if (name == "active") { go.SetActive(bool.Parse(value)); return; }
			foreach (Component c in go.GetComponents<Component>())
				for (Type t = c.GetType(); t != null && t != typeof(Object); t = t.BaseType)
				{
					const BindingFlags ALL = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
					FieldInfo f = t.GetField(name, ALL);
					if (f != null) { f.SetValue(c, Parse(root, f.FieldType, value)); return; }
					PropertyInfo p = t.GetProperty(name, ALL);
					if (p != null && p.CanWrite) { p.SetValue(c, Parse(root, p.PropertyType, value)); return; }
				}
			throw new ArgumentException("prefab listing: no field " + name + " on " + go.name);
		}

		static object Parse(GameObject root, Type type, string value)
		{
			if (type.IsEnum) return Enum.Parse(type, value);
			if (type == typeof(string)) return value;
			if (type == typeof(bool)) return bool.Parse(value);
			if (type == typeof(int) || type == typeof(float)) return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
			string[] parts = value.Split(',');
			if (type == typeof(Vector2)) return new Vector2(float.Parse(parts[0], CultureInfo.InvariantCulture), float.Parse(parts[1], CultureInfo.InvariantCulture));
			if (type == typeof(GameObject)) return Child(root, value);
			if (typeof(Component).IsAssignableFrom(type)) return Child(root, value).GetComponent(type);
			Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
			IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
			foreach (string part in parts) list.Add(Parse(root, element, part));
			if (!type.IsArray) return list;
			Array array = Array.CreateInstance(element, list.Count);
			list.CopyTo(array, 0);
			return array;
		}
	}
}
