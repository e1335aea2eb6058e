/*
 * Loads a GameObject from an asset bundle and moves it onto the stage scene's sorting layer before
 * returning it.
 */
using UnityEngine;

using Core;

using Game.Assets;
using Game.Lib;
using Game.Scene;

namespace Game.View.CookingParts
{
	public class CookingUtils
	{
		public static GameObject CreateCookingGameObject( string path, string assetBundleName )
		{
			GameObject obj = AssetBundlesStorehouse.GetInstance.GetGameObject( path, assetBundleName );
			UnityUtils.ChangeSortingLayers( obj, StageScene.SORTING_LAYER_NAME, false );
			return obj;
		}
	}
}
