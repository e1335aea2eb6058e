/*
 * Holds one static table of fixed unsigned 32-bit values keyed by asset names and paths such as
 * "common" or "sound/se", shared by every caller through COMMON_CRCS.
 */
using System.Collections.Generic;

using UnityEngine;

public static class CommonAssetsCrc
{
	public static readonly Dictionary<string, uint>		COMMON_CRCS = new Dictionary<string, uint>()
	{
		{ "debug", 									2121207563 },
		{ "Android", 								1930611768 },
		{ "common", 								3105199782 },
		{ "loading",								154934450 },
		{ "sprite/common/window_parts.hd",			3898143979 },
		{ "sprite/common/particle.hd",				548885912 },
		{ "sound/se",								1199244633 },
		{ "sound/bgm",								2075004672 },
		{ "font",									3665017974 }
	};
}
