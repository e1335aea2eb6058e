// Stand-in for the game's server: the masters area. /api/masters/assets_masters is the asset bundle list
// (DownloadProxy.TargetAssetBundleInfos): every bundle of Data/bundles.txt (the CDN's), with its
// version, and the asset and resource versions (the CDN folder "/Assets/Android/<asset version>/").
// The bundle list itself (Bundles) is read from Data/bundles.txt (see the top of that file), whose
// placeholders expand over the masters the app ships (MasterData), e.g. one shop icon bundle per shop.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Game.Model;

namespace Server
{
	static class Masters
	{
		public static void Register(Router router)
		{
			router.Add("/api/masters/assets_masters", Access.Anyone, AssetsMasters);
		}

		static object AssetsMasters(Call call)
		{
			ServerState s = call.State;
			DownloadProxy.TargetAssetBundleInfos infos = new DownloadProxy.TargetAssetBundleInfos();
			infos.assets_version = s.AssetVersion;
			infos.resource_version = s.ResourceVersion;
			infos.assets_masters = s.Bundles.All
				.Select(b => new DownloadProxy.TargetAssetBundleInfo(b.Name, b.Version, "0", string.Join(",", b.Children)))
				.ToArray();
			return infos;
		}
	}

	/// <summary>The placeholder bundles (Data/bundles.txt): each one's name, version, whether the app ships it, and its asset paths.</summary>
	public sealed class Bundles
	{
		public sealed class Bundle
		{
			public string Name;
			public int Version = 1;
			public readonly List<string> Children = new List<string>();
			public readonly List<string> Assets = new List<string>();
		}

		public readonly List<Bundle> All = new List<Bundle>();

		static readonly Regex PLACEHOLDER = new Regex(@"\{([^{}|]*)(?:\|([^{}]*))?\}");

		public Bundles(string text, MasterData masters)
		{
			Bundle current = null;
			List<string> template = null;
			int lineNumber = 0;
			List<KeyValuePair<Bundle, List<string>>> blocks = new List<KeyValuePair<Bundle, List<string>>>();
			foreach (string raw in text.Split('\n'))
			{
				lineNumber++;
				string line = raw.Trim();
				if (line.Length == 0 || line.StartsWith("#")) continue;
				if (line.StartsWith("bundle "))
				{
					string[] parts = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
					current = new Bundle { Name = parts[1] };
					foreach (string flag in parts.Skip(2))
					{
						if (flag.StartsWith("version=")) current.Version = int.Parse(flag.Substring(8));
						else if (flag.StartsWith("children=")) current.Children.AddRange(flag.Substring(9).Split(','));
						else throw new FormatException("bundles.txt line " + lineNumber + ": unknown flag " + flag);
					}
					template = new List<string>();
					blocks.Add(new KeyValuePair<Bundle, List<string>>(current, template));
				}
				else if (current == null) throw new FormatException("bundles.txt line " + lineNumber + ": asset before any bundle");
				else template.Add(line);
			}
			foreach (KeyValuePair<Bundle, List<string>> block in blocks)
			{
				Match m = PLACEHOLDER.Match(block.Key.Name);
				List<string> values = m.Success ? Values(masters, m.Groups[1].Value) : new List<string> { null };
				foreach (string value in values)
				{
					string formatted = value == null ? null : Format(value, m.Groups[2].Value);
					Bundle b = new Bundle
					{
						Name = (value == null ? block.Key.Name : block.Key.Name.Substring(0, m.Index) + formatted + block.Key.Name.Substring(m.Index + m.Length)).ToLowerInvariant(),
						Version = block.Key.Version,
					};
					b.Children.AddRange(block.Key.Children);
					foreach (string asset in block.Value)
						b.Assets.AddRange(Expand(masters, formatted == null ? asset : asset.Replace("{}", formatted)));
					if (Find(b.Name) != null) throw new FormatException("bundles.txt: bundle " + b.Name + " twice");
					All.Add(b);
				}
			}
		}

		/// <summary>A line with placeholders becomes one line for each value of the first, recursively.</summary>
		static IEnumerable<string> Expand(MasterData masters, string line)
		{
			Match m = PLACEHOLDER.Match(line);
			if (!m.Success) { yield return line; yield break; }
			foreach (string value in Values(masters, m.Groups[1].Value))
				foreach (string rest in Expand(masters, line.Substring(0, m.Index) + Format(value, m.Groups[2].Value) + line.Substring(m.Index + m.Length)))
					yield return rest;
		}

		/// <summary>
		/// The values a placeholder stands for: "A..B" numbers, "table.column" of a master table,
		/// "file.csv:column" of a CSV master. An empty value counts: the code loads "flag_" + iso code
		/// for the secret country, whose iso code is empty.
		/// </summary>
		static List<string> Values(MasterData masters, string source)
		{
			int dots = source.IndexOf("..", StringComparison.Ordinal);
			if (dots > 0)
			{
				int from = int.Parse(source.Substring(0, dots)), to = int.Parse(source.Substring(dots + 2));
				return Enumerable.Range(from, Math.Max(0, to - from + 1)).Select(i => i.ToString()).ToList();
			}
			int colon = source.IndexOf(':');
			if (colon > 0)
			{
				string column = source.Substring(colon + 1);
				List<string> values = new List<string>();
				foreach (Dictionary<string, string> row in masters.Csv(source.Substring(0, colon)))
				{
					string v;
					if (row.TryGetValue(column, out v) && !values.Contains(v)) values.Add(v);
				}
				return values;
			}
			int dot = source.IndexOf('.');
			if (dot > 0) return masters.Column(source.Substring(0, dot), source.Substring(dot + 1));
			throw new FormatException("bundles.txt: unknown placeholder {" + source + "}");
		}

		/// <summary>"00" pads a number to two digits; no format leaves the value as it is.</summary>
		static string Format(string value, string format)
		{
			int n;
			if (!string.IsNullOrEmpty(format) && format.All(c => c == '0') && int.TryParse(value, out n)) return n.ToString(new string('0', format.Length));
			return value;
		}

		public Bundle Find(string name)
		{
			return All.FirstOrDefault(b => b.Name == name);
		}

		/// <summary>The placeholder bundle file (stubs/UnityEngine/AssetBundle.cs): its name line and one asset path a line.</summary>
		public static byte[] FileOf(Bundle bundle)
		{
			StringBuilder b = new StringBuilder();
			b.Append("#name: ").Append(bundle.Name).Append('\n');
			b.Append("# placeholder asset bundle, version ").Append(bundle.Version).Append('\n');
			foreach (string asset in bundle.Assets) b.Append(asset).Append('\n');
			return Encoding.UTF8.GetBytes(b.ToString());
		}
	}
}
