// The host's part: finds the object a typed command names, and prints the screen as text (and the sounds playing).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
	public static class Screen
	{
		/// <summary>All active objects, depth first, in sibling order.</summary>
		static IEnumerable<GameObject> Active()
		{
			Stack<Transform> stack = new Stack<Transform>(Engine.GetRootObjects().Select(g => g.transform).Reverse());
			while (stack.Count > 0)
			{
				Transform t = stack.Pop();
				if (!t.gameObject.activeSelf) continue;
				yield return t.gameObject;
				for (int i = t.childCount - 1; i >= 0; i--) stack.Push(t.GetChild(i));
			}
		}

		static string PathOf(Transform t) { return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name; }
		static bool NameMatches(GameObject go, string name)
		{
			return go.name == name || go.name == name + "(Clone)" || go.name.EndsWith("/" + name) || go.name.EndsWith("/" + name + "(Clone)");
		}

		/// <summary>The last active object (the one on top) whose name or path ends with NAME; "NAME#n" takes the n-th.</summary>
		public static GameObject Find(string name)
		{
			int index = -1;
			int hash = name.LastIndexOf('#');
			if (hash > 0 && int.TryParse(name.Substring(hash + 1), out int n)) { index = n; name = name.Substring(0, hash); }
			List<GameObject> found = Active().Where(g => name.Contains("/") ? ("/" + PathOf(g.transform).Replace("(Clone)", "")).EndsWith("/" + name.Replace("(Clone)", "")) : NameMatches(g, name)).ToList();
			if (found.Count == 0) return null;
			return index >= 0 ? (index < found.Count ? found[index] : null) : found[found.Count - 1];
		}

		/// <summary>The screen as text: each active object that shows or takes something, with its path.</summary>
		public static void Dump(Action<string> write)
		{
			write("[Screen] " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
			foreach (GameObject go in Active())
			{
				List<string> parts = new List<string>();
				// GetComponents: a blank placeholder's GetComponent would add what it asks for.
				Text text = go.GetComponents<Text>().FirstOrDefault();
				if (text != null && text.enabled && !string.IsNullOrEmpty(text.text)) parts.Add("\"" + text.text.Replace("\n", "\\n") + "\"");
				InputField input = go.GetComponents<InputField>().FirstOrDefault();
				if (input != null) parts.Add("[input \"" + input.text + "\"]");
				Button button = go.GetComponents<Button>().FirstOrDefault();
				if (button != null) parts.Add(button.interactable ? "[button]" : "[button, off]");
				Dropdown dropdown = go.GetComponents<Dropdown>().FirstOrDefault();
				if (dropdown != null) parts.Add("[dropdown " + dropdown.value + "/" + dropdown.options.Count + "]");
				Slider slider = go.GetComponents<Slider>().FirstOrDefault();
				if (slider != null) parts.Add("[slider " + slider.value.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) + "]");
				foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
					if (mb.GetType().Assembly.GetName().Name == "Game" && !(mb is Game.Common.BasePopup) && mb.GetType().Name.EndsWith("Scene")) parts.Add("<" + mb.GetType().Name + ">");
				foreach (Game.Common.BasePopup popup in go.GetComponents<Game.Common.BasePopup>()) parts.Add("<popup " + popup.GetType().Name + ">");
				if (parts.Count > 0) write("  " + PathOf(go.transform) + " " + string.Join(" ", parts));
			}
			// What is heard now: each source playing its clip (music after its fades).
			foreach (AudioSource source in UnityEngine.Object.FindObjectsOfType<AudioSource>())
				if (source.clip != null && source.isPlaying) write("  [Sound] playing " + source.clip.name + " volume " + (source.mute ? 0f : source.volume).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture));
		}
	}
}
