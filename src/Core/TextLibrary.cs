using UnityEngine;

namespace Core
{
	/// <summary>
	/// Colored, flagged log lines for data checks (illegal master codes and the like).
	/// </summary>
	public static class TextLibrary
	{
		public enum ColorTag
		{
			red,
		}

		/// <summary>
		/// Which kind of build a message is meant for.
		/// </summary>
		public enum DebugFlags
		{
			Development,
		}

		/// <summary>
		/// Writes the message in Unity's rich-text color tag, prefixed with its flag, e.g.
		/// "[Development] &lt;color=red&gt;Set Illegal MedalMasterVO Code&lt;/color&gt;".
		/// </summary>
		public static void DebugLog(string message, ColorTag color, DebugFlags flag)
		{
			Debug.Log("[" + flag + "] <color=" + color + ">" + message + "</color>");
		}
	}
}
