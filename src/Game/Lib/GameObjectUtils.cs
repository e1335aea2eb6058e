/*
 * Declares an empty MonoBehaviour and GameObject extension methods that forward their arguments
 * unchanged to GameUtils.MoveToWithLinear and UnityUtils.GetComponent.
 */
using UnityEngine;
using Core;

namespace Game.Lib
{
	public class GameObjectUtils : MonoBehaviour
	{

	}

	/// <summary>
	/// GameObject extensions over GameUtils, e.g. go.MoveToWithLinear(0.5f, pos).
	/// </summary>
	public static class GameObjectExtensions
	{
		/// <summary>
		/// Inherits the GameUtils behaviour: running tweens on go are stopped first, and only x and
		/// y are targeted.
		/// </summary>
		public static void MoveToWithLinear(this GameObject go, float time, Vector3 pos, string callbackStr = "", GameObject callbackTarget = null, float delay = 0f)
		{
			GameUtils.MoveToWithLinear(go, time, pos, callbackStr, callbackTarget, delay);
		}

		/// <summary>
		/// The component on go, or null; with isAssert a missing one is written to the log.
		/// </summary>
		public static T GetComponent<T>(this GameObject go, bool isAssert) where T : class
		{
			return UnityUtils.GetComponent<T>(go, isAssert);
		}
	}

}
