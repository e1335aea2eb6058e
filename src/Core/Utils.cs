using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Core
{
	/// <summary>
	/// General helpers: number and time formatting, the localized text table, small collection
	/// helpers, hashing and files.
	/// </summary>
	public static class Utils
	{
		/// <summary>
		/// One localized text of the current language, as the language master holds it.
		/// </summary>
		public struct LocalizationStruct
		{
			public string text;
			public int fontSize;
		}

		// Filled by MasterProxy from the language master for the user's language; an entry is
		// overwritten when the language changes.
		private static readonly Dictionary<string, LocalizationStruct> s_localizations = new Dictionary<string, LocalizationStruct>();

		private static readonly System.Random s_random = new System.Random();

		#region Numbers and text

		/// <summary>
		/// Left-pads with zeros to the given number of digits: 3 with 2 gives "03", 12 with 4
		/// gives "0012". Longer numbers are kept whole.
		/// </summary>
		public static string ZeroPadding(this int value, int digits = 2)
		{
			return value.ToString("D" + Math.Max(digits, 1), CultureInfo.InvariantCulture);
		}

		public static int CountChar(string text, char c)
		{
			if (string.IsNullOrEmpty(text))
			{
				return 0;
			}
			int count = 0;
			foreach (char ch in text)
			{
				if (ch == c)
				{
					count++;
				}
			}
			return count;
		}

		/// <summary>
		/// Upper-cases the first letter of each word: "pizza" gives "Pizza".
		/// </summary>
		public static string ToTitleCase(string text)
		{
			if (string.IsNullOrEmpty(text))
			{
				return text;
			}
			return CultureInfo.InvariantCulture.TextInfo.ToTitleCase(text);
		}

		/// <summary>
		/// Maps value linearly from [inMin, inMax] to [outMin, outMax], clamped to that range:
		/// 15 in [10, 20] to [0.25, 0.5] gives 0.375. An empty input range gives outMax.
		/// </summary>
		public static float ConvertValue(float value, float inMin, float inMax, float outMin, float outMax)
		{
			if (Math.Abs(inMax - inMin) < 1e-6f)
			{
				return outMax;
			}
			float rate = Mathf.Clamp01((value - inMin) / (inMax - inMin));
			return outMin + (outMax - outMin) * rate;
		}

		/// <summary>
		/// 25 (percent) gives 0.25.
		/// </summary>
		public static float ToRateFromPercent(float percent)
		{
			return percent / 100.0f;
		}

		/// <summary>
		/// Whole percent of value in total, truncated: 2 of 3 gives 66. A total of 0 or less
		/// gives 0.
		/// </summary>
		public static int GetPercent(int value, int total)
		{
			if (total <= 0)
			{
				return 0;
			}
			return (int)((long)value * 100 / total);
		}

		/// <summary>
		/// Play time in seconds as minutes, seconds and hundredths (truncated), the form the
		/// endless result shows: 65.5 gives "01:05:50".
		/// </summary>
		public static string GetPlayTimeString(float playTime)
		{
			if (playTime < 0f)
			{
				playTime = 0f;
			}
			int minute = (int)playTime / 60;
			int second = (int)playTime % 60;
			int hundredths = (int)((playTime - (int)playTime) * 100);
			return ZeroPadding(minute, 2) + ":" + ZeroPadding(second, 2) + ":" + ZeroPadding(hundredths, 2);
		}

		#endregion

		#region Localization

		/// <summary>
		/// The text of a localization key in the current language. A string that is not a key
		/// (already a text, a name, a number) comes back as it is; null gives an empty string.
		/// </summary>
		public static string GetLocalizationString(string key)
		{
			if (key == null)
			{
				return string.Empty;
			}
			LocalizationStruct local;
			if (s_localizations.TryGetValue(key, out local) && local.text != null)
			{
				return local.text;
			}
			return key;
		}

		public static void SetLocalizationString(string key, LocalizationStruct value)
		{
			if (key == null)
			{
				return;
			}
			s_localizations[key] = value;
		}

		/// <summary>
		/// Shows a key's text (or the string itself when it is no key). A LocalizeText forgets its
		/// inspector key, so its Start does not replace what the code set.
		/// </summary>
		public static void SetText(Text text, string value)
		{
			if (text == null)
			{
				return;
			}
			LocalizeText localizeText = text as LocalizeText;
			if (localizeText != null)
			{
				localizeText.LocalizeKey = string.Empty;
			}
			text.text = GetLocalizationString(value);
		}

		public static void SetText(Text text, int value)
		{
			SetText(text, value.ToString(CultureInfo.InvariantCulture));
		}

		#endregion

		#region Time

		public static long GetNowUnixTime()
		{
			return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		}

		/// <summary>
		/// Unix seconds as a UTC DateTime.
		/// </summary>
		public static DateTime ToUnixTime(long unixTime)
		{
			return DateTimeOffset.FromUnixTimeSeconds(unixTime).UtcDateTime;
		}

		/// <summary>
		/// Unix seconds as the device's local time.
		/// </summary>
		public static DateTime ToLocalTime(long unixTime)
		{
			return DateTimeOffset.FromUnixTimeSeconds(unixTime).LocalDateTime;
		}

		#endregion

		#region Collections

		/// <summary>
		/// A new list without repeats, in order of first appearance.
		/// </summary>
		public static List<T> Unique<T>(List<T> list)
		{
			if (list == null)
			{
				return new List<T>();
			}
			return list.Distinct().ToList();
		}

		public static List<T> ToList<T>(params T[] values)
		{
			return new List<T>(values ?? new T[0]);
		}

		/// <summary>
		/// The dictionary's values, ordered by comparing the entries (stable for equal entries).
		/// </summary>
		public static List<V> ToSortList<K, V>(Dictionary<K, V> dictionary, Comparison<KeyValuePair<K, V>> comparison)
		{
			if (dictionary == null)
			{
				return new List<V>();
			}
			List<KeyValuePair<K, V>> pairs = dictionary.ToList();
			return pairs.OrderBy(pair => pair, Comparer<KeyValuePair<K, V>>.Create(comparison)).Select(pair => pair.Value).ToList();
		}

		/// <summary>
		/// A sorted copy (stable for equal entries); the given array is left as it is.
		/// </summary>
		public static T[] SortArray<T>(T[] array, Comparison<T> comparison)
		{
			if (array == null)
			{
				return new T[0];
			}
			return array.OrderBy(item => item, Comparer<T>.Create(comparison)).ToArray();
		}

		/// <summary>
		/// A shuffled copy (Fisher-Yates); the given list is left as it is.
		/// </summary>
		public static List<T> Shuffle<T>(List<T> list)
		{
			List<T> result = list == null ? new List<T>() : new List<T>(list);
			lock (s_random)
			{
				for (int i = result.Count - 1; i > 0; i--)
				{
					int j = s_random.Next(i + 1);
					T tmp = result[i];
					result[i] = result[j];
					result[j] = tmp;
				}
			}
			return result;
		}

		public static void MultipleCall<T>(Action<T> action, IEnumerable<T> targets)
		{
			if (action == null || targets == null)
			{
				return;
			}
			foreach (T target in targets)
			{
				action(target);
			}
		}

		/// <summary>
		/// The entry at index, or the default (null) when the array is null or too short.
		/// </summary>
		public static T GetIndexParam<T>(T[] array, int index)
		{
			if (array == null || index < 0 || index >= array.Length)
			{
				return default(T);
			}
			return array[index];
		}

		public static T[] GetEnumValues<T>()
		{
			return (T[])Enum.GetValues(typeof(T));
		}

		#endregion

		#region Objects

		public static void SafePerform(Action callback)
		{
			if (callback != null)
			{
				callback();
			}
		}

		public static void EnabledGameObject(GameObject go, bool value)
		{
			if (go == null)
			{
				return;
			}
			go.SetActive(value);
		}

		/// <summary>
		/// The public fields of a VO's data, by field name, as the server's request body wants
		/// them.
		/// </summary>
		public static Dictionary<string, object> ToHash(object data)
		{
			Dictionary<string, object> result = new Dictionary<string, object>();
			if (data == null)
			{
				return result;
			}
			foreach (FieldInfo field in data.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
			{
				result[field.Name] = field.GetValue(data);
			}
			return result;
		}

		/// <summary>
		/// The value of a public field named fieldName (e.g. a language column of a master row),
		/// or null when there is none.
		/// </summary>
		public static object GetStructField(object data, string fieldName)
		{
			if (data == null || string.IsNullOrEmpty(fieldName))
			{
				return null;
			}
			FieldInfo field = data.GetType().GetField(fieldName, BindingFlags.Public | BindingFlags.Instance);
			return field == null ? null : field.GetValue(data);
		}

		public static string CreateUUID()
		{
			return Guid.NewGuid().ToString();
		}

		/// <summary>
		/// Lower-case hex MD5 of the UTF-8 text.
		/// </summary>
		public static string MD5(string text)
		{
			byte[] hash = System.Security.Cryptography.MD5.HashData(Encoding.UTF8.GetBytes(text ?? string.Empty));
			StringBuilder builder = new StringBuilder(hash.Length * 2);
			foreach (byte b in hash)
			{
				builder.Append(b.ToString("x2"));
			}
			return builder.ToString();
		}

		#endregion

		#region Files

		/// <summary>
		/// Writes an HTML page that posts data to url as a form as soon as it is opened, so a web
		/// view can open a page that wants POST values.
		/// </summary>
		public static void CreatePostHtml(string path, string url, Dictionary<string, string> data)
		{
			StringBuilder html = new StringBuilder();
			html.Append("<!DOCTYPE html>\n<html>\n<head><meta charset=\"utf-8\"></head>\n");
			html.Append("<body onload=\"document.forms[0].submit();\">\n");
			html.Append("<form method=\"post\" action=\"").Append(System.Net.WebUtility.HtmlEncode(url ?? string.Empty)).Append("\">\n");
			if (data != null)
			{
				foreach (KeyValuePair<string, string> pair in data)
				{
					html.Append("<input type=\"hidden\" name=\"").Append(System.Net.WebUtility.HtmlEncode(pair.Key))
						.Append("\" value=\"").Append(System.Net.WebUtility.HtmlEncode(pair.Value ?? string.Empty)).Append("\">\n");
				}
			}
			html.Append("</form>\n</body>\n</html>\n");

			string directory = Path.GetDirectoryName(path);
			if (!string.IsNullOrEmpty(directory))
			{
				Directory.CreateDirectory(directory);
			}
			File.WriteAllText(path, html.ToString(), new UTF8Encoding(false));
		}

		/// <summary>
		/// Deletes every file and folder directly inside path, except those whose name (or name
		/// without extension) is listed in exclusions. The folder itself stays.
		/// </summary>
		public static void DeleteAllFilesAndDirectoies(string path, string[] exclusions)
		{
			if (string.IsNullOrEmpty(path) || !Directory.Exists(path))
			{
				return;
			}
			HashSet<string> excluded = new HashSet<string>(exclusions ?? new string[0]);
			foreach (string file in Directory.GetFiles(path))
			{
				if (excluded.Contains(Path.GetFileName(file)) || excluded.Contains(Path.GetFileNameWithoutExtension(file)))
				{
					continue;
				}
				File.Delete(file);
			}
			foreach (string directory in Directory.GetDirectories(path))
			{
				if (excluded.Contains(Path.GetFileName(directory)))
				{
					continue;
				}
				Directory.Delete(directory, true);
			}
		}

		#endregion
	}
}
