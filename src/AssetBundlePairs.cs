/*
 * Maps an asset bundle name to the shared sprite bundles it needs, appending a ".hd" or ".sd"
 * quality suffix to each dependency on the way out. The single-name lookup builds a fresh suffixed
 * list from the static table, or an empty list for names not in it. The array overload
 * concatenates the per-name results and hands them to Core.Utils.Unique. The List overload
 * converts to an array and goes through the array path. The ToArray variants wrap those results.
 */
using UnityEngine;
using System.Collections.Generic;

public static class AssetBundlePairs
{
	/// <summary>
	/// No member of this class assigns this field, so every name this class returns ends in ".hd".
	/// </summary>
	private static bool s_useHD = true;

	/// <summary>
	/// Keys and values are bare bundle names without a quality suffix; the suffix is added only to
	/// the values at lookup time. Lookup uses the dictionary's default ordinal, case-sensitive
	/// comparer, so callers must pass names exactly as written here. A duplicate key in this
	/// initializer would throw ArgumentException when the type is first used.
	/// </summary>
	private static readonly Dictionary<string, List<string>> PAIRS = new Dictionary<string, List<string>>
	{
		{"accepted_profit", new List<string>{"sprite/common/window_parts"}},
		{"banner", new List<string>{"sprite/common/window_parts"}},
		{"bingo", new List<string>{"sprite/common/window_parts", "sprite/common/particle"}},
		{"common", new List<string>{"sprite/common/window_parts", "sprite/common/particle"}},
		{"gem_shop", new List<string>{"sprite/common/window_parts"}},
		{"home_effect", new List<string>{"sprite/common/particle"}},
		{"home_pack", new List<string>{"sprite/common/window_parts", "sprite/common/particle"}},
		{"home_window", new List<string>{"sprite/common/window_parts"}},
		{"ranking", new List<string>{"sprite/common/window_parts", "sprite/common/particle"}},
		{"ranking_event", new List<string>{"sprite/common/window_parts", "sprite/common/particle"}},
		{"ranking_event_reward", new List<string>{"sprite/common/window_parts", "sprite/common/particle"}},
		{"rankup", new List<string>{"sprite/common/window_parts", "sprite/common/particle"}},
		{"result", new List<string>{"sprite/common/particle"}},
		{"stage_common", new List<string>{"sprite/common/window_parts", "sprite/common/particle"}},
		{"upgrade_common", new List<string>{"sprite/common/window_parts"}},
		{"upgrade_timer", new List<string>{"sprite/common/window_parts"}},
		{"cat/03", new List<string>{"sprite/common/particle"}},
		{"cat/08", new List<string>{"sprite/common/particle"}},
		{"cat/09", new List<string>{"sprite/common/particle"}},
		{"cat/11", new List<string>{"sprite/common/particle"}},
		{"chineserestaurant/cookware_textures", new List<string>{"sprite/common/particle"}},
		{"chineserestaurant/kitchen", new List<string>{"sprite/common/particle"}},
		{"cupcake/cookware_textures", new List<string>{"sprite/common/particle"}},
		{"cupcake/kitchen", new List<string>{"sprite/common/particle"}},
		{"curry/cookware_textures", new List<string>{"sprite/common/particle"}},
		{"curry/kitchen", new List<string>{"sprite/common/particle"}},
		{"fastfoodcourt/cookware_textures", new List<string>{"sprite/common/particle"}},
		{"fastfoodcourt/kitchen", new List<string>{"sprite/common/particle"}},
		{"frenchrestaurant/cookware_textures", new List<string>{"sprite/common/particle"}},
		{"frenchrestaurant/kitchen", new List<string>{"sprite/common/particle"}},
		{"japanese_special_stage/md_ui", new List<string>{"sprite/common/window_parts", "sprite/common/particle"}},
		{"japanese_special_stage/kimura/cookware_textures", new List<string>{"sprite/common/particle"}},
		{"japanese_special_stage/kimura/kitchen", new List<string>{"sprite/common/particle"}},
		{"japanese_special_stage/md/cookware_textures", new List<string>{"sprite/common/particle"}},
		{"japanese_special_stage/md/foods", new List<string>{"sprite/common/particle"}},
		{"japanese_special_stage/md/kitchen", new List<string>{"sprite/common/particle"}},
		{"japanese_special_stage/torisiki/cookware_textures", new List<string>{"sprite/common/particle"}},
		{"japanese_special_stage/torisiki/kitchen", new List<string>{"sprite/common/particle"}},
		{"japanese_special_stage/window/collabo_select_level", new List<string>{"sprite/common/window_parts", "sprite/common/particle"}},
		{"pasta/cookware_textures", new List<string>{"sprite/common/particle"}},
		{"pasta/foods", new List<string>{"sprite/common/particle"}},
		{"pasta/kitchen", new List<string>{"sprite/common/particle"}},
		{"ramen/cookware_textures", new List<string>{"sprite/common/particle"}},
		{"ramen/kitchen", new List<string>{"sprite/common/particle"}},
		{"select_level/cats/03_04", new List<string>{"sprite/common/particle"}},
		{"select_level/cats/08_04", new List<string>{"sprite/common/particle"}},
		{"select_level/cats/09_04", new List<string>{"sprite/common/particle"}},
		{"select_level/cats/11_04", new List<string>{"sprite/common/particle"}},
		{"shop_icon/02", new List<string>{"sprite/common/particle"}},
		{"shop_icon/03", new List<string>{"sprite/common/particle"}},
		{"sushi/cookware_textures", new List<string>{"sprite/common/particle"}},
		{"sushi/kitchen", new List<string>{"sprite/common/particle"}},
		{"userprofileicon/secret", new List<string>{"sprite/common/window_parts"}},
		{"userprofileicon/blood/blood_00", new List<string>{"sprite/common/window_parts"}},
		{"userprofileicon/constellation/constellation_00", new List<string>{"sprite/common/window_parts"}},
		{"userprofileicon/favoriteanimal/favoriteanimal_00", new List<string>{"sprite/common/window_parts"}},
		{"userprofileicon/favoritefood/favoritefood_00", new List<string>{"sprite/common/window_parts"}},
		{"window/friend_ranking", new List<string>{"sprite/common/particle"}},
		{"window/option", new List<string>{"sprite/common/window_parts"}},
		{"window/select_level", new List<string>{"sprite/common/window_parts", "sprite/common/particle"}},
		{"yakitori/cookware_textures", new List<string>{"sprite/common/particle"}},
		{"yakitori/kitchen", new List<string>{"sprite/common/particle"}}
	};

	/// <summary>
	/// Example: "sprite/common/particle" becomes "sprite/common/particle.hd" while s_useHD is true,
	/// and "sprite/common/particle.sd" otherwise.
	/// </summary>
	private static string AttachAssetBundleQuality(string assetBundleName)
	{
		return assetBundleName + (s_useHD ? ".hd" : ".sd");
	}

	/// <summary>
	/// A new list is built on every call, so callers can modify the result without altering PAIRS.
	/// For example, "bingo" yields ["sprite/common/window_parts.hd", "sprite/common/particle.hd"].
	/// A null name makes TryGetValue throw ArgumentNullException.
	/// </summary>
	public static List<string> GetAssetBundlePairs(string name)
	{
		List<string> assetBundleNames = null;

		if(PAIRS.TryGetValue(name, out assetBundleNames))
		{
			List<string> names = new List<string>();

			foreach(var item in assetBundleNames)
			{
				names.Add(AttachAssetBundleQuality(item));
			}

			return names;
		}
		else
		{
			// Unknown names, such as any bundle with no shared dependencies, give an empty list
			// rather than null, so callers can AddRange or iterate without a null check.
			return new List<string>();
		}
	}

	/// <summary>
	/// Example: ["bingo", "banner"] concatenates to window_parts.hd, particle.hd, window_parts.hd
	/// before Core.Utils.Unique is applied. A null array throws in the foreach.
	/// </summary>
	public static List<string> GetAssetBundlePairs(string[] names)
	{
		List<string> assetBundleNames = new List<string>();

		foreach(var name in names)
		{
			assetBundleNames.AddRange(GetAssetBundlePairs(name));
		}

		return Core.Utils.Unique(assetBundleNames);
	}

	/// <summary>
	/// The array path already applies Core.Utils.Unique, and this overload applies it a second time
	/// to that result.
	/// </summary>
	public static List<string> GetAssetBundlePairs(List<string> names)
	{
		return Core.Utils.Unique(GetAssetBundlePairs(names.ToArray()));
	}

	public static string[] GetAssetBundlePairsToArray(string[] names)
	{
		return GetAssetBundlePairs(names).ToArray();
	}

	public static string[] GetAssetBundlePairsToArray(List<string> names)
	{
		return GetAssetBundlePairs(names).ToArray();
	}
}
