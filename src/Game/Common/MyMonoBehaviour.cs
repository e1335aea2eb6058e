using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Core;
using Game.Assets;
using Game.Lib;

namespace Game.Common
{
	/// <summary>
	/// Base of the game's scripts: null-safe helpers for callbacks, components, UI values, prefabs
	/// from the asset bundles, sound effects, and waits that run as coroutines on this object
	/// (so they stop when it is destroyed or deactivated, as Unity's do).
	/// </summary>
	public class MyMonoBehaviour : MonoBehaviour
	{
		public delegate void Callback();

		public delegate void CallbackWithString(string value);

		#region SafePerform

		public static void SafePerform(Callback callback)
		{
			if (callback != null)
			{
				callback();
			}
		}

		public static void SafePerform(Action callback)
		{
			if (callback != null)
			{
				callback();
			}
		}

		public static void SafePerform<T>(Action<T> callback, T param)
		{
			if (callback != null)
			{
				callback(param);
			}
		}

		public static void SafePerform<T, U>(Action<T, U> callback, T param1, U param2)
		{
			if (callback != null)
			{
				callback(param1, param2);
			}
		}

		public static void SafePerform<T, U, V>(Action<T, U, V> callback, T param1, U param2, V param3)
		{
			if (callback != null)
			{
				callback(param1, param2, param3);
			}
		}

		public static void SafePerform<T, U, V, W>(Action<T, U, V, W> callback, T param1, U param2, V param3, W param4)
		{
			if (callback != null)
			{
				callback(param1, param2, param3, param4);
			}
		}

		#endregion

		#region Components

		/// <summary>
		/// The component on obj, or null when obj is null or has none; a missing component is
		/// reported when isAssert is set.
		/// </summary>
		public static T GetComponent<T>(GameObject obj, bool isAssert = true) where T : class
		{
			return UnityUtils.GetComponent<T>(obj, isAssert);
		}

		public static T GetComponent<T>(Component obj, bool isAssert = true) where T : class
		{
			if (obj == null)
			{
				return null;
			}
			return GetComponent<T>(obj.gameObject, isAssert);
		}

		public static T GetComponentInChildren<T>(GameObject obj, bool includeInactive = false) where T : class
		{
			if (obj == null)
			{
				return null;
			}
			return obj.GetComponentInChildren<T>(includeInactive);
		}

		/// <summary>
		/// The components on obj and its children; empty when obj is null.
		/// </summary>
		public static T[] GetComponentsInChildren<T>(GameObject obj, bool includeInactive = false) where T : class
		{
			if (obj == null)
			{
				return new T[0];
			}
			return obj.GetComponentsInChildren<T>(includeInactive);
		}

		protected bool ExistComponent<T>(GameObject obj) where T : class
		{
			return obj != null && obj.GetComponent<T>() != null;
		}

		/// <summary>
		/// Whether this object or one of its children carries a T.
		/// </summary>
		protected bool ExistComponentInChildren<T>(bool includeInactive) where T : class
		{
			return gameObject.GetComponentInChildren<T>(includeInactive) != null;
		}

		/// <summary>
		/// The active object with this tag, or null (also when the tag is not defined).
		/// </summary>
		protected GameObject FindGameObjectWithTag(string tag)
		{
			try
			{
				return GameObject.FindGameObjectWithTag(tag);
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// The entry at index, or the default (null) when the list is null or too short.
		/// </summary>
		protected T GetListItem<T>(List<T> list, int index)
		{
			if (list == null || index < 0 || index >= list.Count)
			{
				return default(T);
			}
			return list[index];
		}

		#endregion

		#region Values

		protected void SetActive(GameObject obj, bool value)
		{
			if (obj == null)
			{
				return;
			}
			obj.SetActive(value);
		}

		protected void SetActive(Component obj, bool value)
		{
			if (obj == null)
			{
				return;
			}
			obj.gameObject.SetActive(value);
		}

		/// <summary>
		/// Shows a localization key's text, filled with args when given ("{0}" style); a string
		/// that is no key is shown as it is.
		/// </summary>
		protected void SetText(Text text, string value, params object[] args)
		{
			if (text == null)
			{
				return;
			}
			string str = Utils.GetLocalizationString(value);
			if (args != null && args.Length > 0)
			{
				try
				{
					str = string.Format(str, args);
				}
				catch (FormatException)
				{
					Debug.Log("Assert: the text of " + value + " is no format for " + args.Length + " values");
				}
			}
			Utils.SetText(text, str);
		}

		protected void SetText(Text text, int value)
		{
			Utils.SetText(text, value);
		}

		protected void SetInteractable(Selectable target, bool value)
		{
			if (target == null)
			{
				return;
			}
			target.interactable = value;
		}

		protected void SetEnable(Behaviour target, bool value = true)
		{
			if (target == null)
			{
				return;
			}
			target.enabled = value;
		}

		protected void SetLocalPosition(GameObject obj, Vector3 position)
		{
			if (obj == null)
			{
				return;
			}
			obj.transform.localPosition = position;
		}

		protected void SetLocalPositionX(GameObject obj, float x)
		{
			if (obj == null)
			{
				return;
			}
			Vector3 position = obj.transform.localPosition;
			position.x = x;
			obj.transform.localPosition = position;
		}

		protected void SetLocalPositionY(GameObject obj, float y)
		{
			if (obj == null)
			{
				return;
			}
			SetLocalPositionY(obj.transform, y);
		}

		protected void SetLocalPositionY(Transform target, float y)
		{
			if (target == null)
			{
				return;
			}
			Vector3 position = target.localPosition;
			position.y = y;
			target.localPosition = position;
		}

		protected void SetLocalScale(GameObject obj, Vector3 scale)
		{
			if (obj == null)
			{
				return;
			}
			obj.transform.localScale = scale;
		}

		/// <summary>
		/// The same scale on every axis.
		/// </summary>
		protected void SetLocalScale(GameObject obj, float scale)
		{
			SetLocalScale(obj, new Vector3(scale, scale, scale));
		}

		protected void SetLocalScale(Transform target, Vector3 scale)
		{
			if (target == null)
			{
				return;
			}
			target.localScale = scale;
		}

		protected void SetLocalScaleX(Transform target, float x)
		{
			if (target == null)
			{
				return;
			}
			Vector3 scale = target.localScale;
			scale.x = x;
			target.localScale = scale;
		}

		protected void SetSizeDeltaX(RectTransform target, float x)
		{
			if (target == null)
			{
				return;
			}
			Vector2 size = target.sizeDelta;
			size.x = x;
			target.sizeDelta = size;
		}

		protected void SetSizeDeltaY(RectTransform target, float y)
		{
			if (target == null)
			{
				return;
			}
			Vector2 size = target.sizeDelta;
			size.y = y;
			target.sizeDelta = size;
		}

		protected void SetSiblingIndex(GameObject obj, int index)
		{
			if (obj == null)
			{
				return;
			}
			obj.transform.SetSiblingIndex(index);
		}

		protected void SetFillAmount(Image image, float value)
		{
			if (image == null)
			{
				return;
			}
			image.fillAmount = value;
		}

		protected void SetSprite(Image target, Sprite sprite)
		{
			if (target == null)
			{
				return;
			}
			target.sprite = sprite;
		}

		/// <summary>
		/// Copies the source image's sprite; a null source clears the target's sprite.
		/// </summary>
		protected void SetSprite(Image target, Image source)
		{
			SetSprite(target, source == null ? null : source.sprite);
		}

		/// <summary>
		/// Makes callback the button's only runtime listener; null leaves the button without one.
		/// </summary>
		protected void SetButtonListener(Button button, Callback callback)
		{
			if (button == null)
			{
				return;
			}
			button.onClick.RemoveAllListeners();
			if (callback != null)
			{
				button.onClick.AddListener(() => { callback(); });
			}
		}

		#endregion

		#region Hierarchy and prefabs

		/// <summary>
		/// Puts child under parent. With is_copy_resize the child keeps its own local position,
		/// rotation and scale (as in its prefab) under the new parent; without, it keeps its
		/// place and size in the world.
		/// </summary>
		protected void SetParent(GameObject child, GameObject parent, bool is_copy_resize = true)
		{
			if (child == null || parent == null)
			{
				return;
			}
			child.transform.SetParent(parent.transform, !is_copy_resize);
		}

		protected void SetParent(GameObject child, Component parent, bool is_copy_resize = true)
		{
			if (child == null || parent == null)
			{
				return;
			}
			child.transform.SetParent(parent.transform, !is_copy_resize);
		}

		/// <summary>
		/// The prefab asset (not an instance) from the loaded asset bundles, or null.
		/// </summary>
		protected GameObject GetPrefab(string name)
		{
			return AssetBundlesStorehouse.GetInstance.GetPrefab(name);
		}

		/// <summary>
		/// An instance of the prefab at the root of the scene, at the prefab's own position when
		/// originalPosition is set (else at the origin); null when the prefab is not loaded.
		/// </summary>
		protected GameObject CreatePrefab(string name, bool originalPosition = true)
		{
			return AssetBundlesStorehouse.GetInstance.GetGameObject(name, null, originalPosition);
		}

		/// <summary>
		/// An instance of the prefab under parent; null when the prefab is not loaded.
		/// </summary>
		protected GameObject SetPrefab(string name, GameObject parent, bool isWorldPositionStays = false)
		{
			return SetPrefab(name, parent == null ? null : parent.transform, isWorldPositionStays);
		}

		protected GameObject SetPrefab(string name, Component parent, bool isWorldPositionStays = false)
		{
			GameObject go = AssetBundlesStorehouse.GetInstance.GetGameObject(name);
			if (go == null)
			{
				return null;
			}
			if (parent != null)
			{
				go.transform.SetParent(parent.transform, isWorldPositionStays);
			}
			return go;
		}

		/// <summary>
		/// Loads the asset bundle (downloading it unless isLocal) and puts an instance of the
		/// prefab under parent, at the prefab's own position when originalPosition is set. The
		/// callback gets the instance, or null when it could not be made.
		/// </summary>
		protected void LoadPrefab(Action<GameObject> callback, string prefabName, string assetBundleName, GameObject parent, bool originalPosition = false, bool isLocal = false)
		{
			LoadPrefab(callback, prefabName, assetBundleName, parent == null ? null : parent.transform, originalPosition, isLocal);
		}

		protected void LoadPrefab(Action<GameObject> callback, string prefabName, string assetBundleName, Component parent, bool originalPosition = false, bool isLocal = false)
		{
			AssetBundlesStorehouse.AsyncLoad asyncLoad = new AssetBundlesStorehouse.AsyncLoad(
				(Dictionary<string, GameObject> prefabs) =>
				{
					GameObject go = null;
					if (prefabs != null)
					{
						prefabs.TryGetValue(prefabName, out go);
					}
					SafePerform(callback, go);
				},
				assetBundleName,
				prefabName);
			asyncLoad.SetParent(parent == null ? null : parent.transform);
			asyncLoad.originalPosition = originalPosition;
			AssetBundlesStorehouse.GetInstance.LoadAndGetGameObjectAsync(asyncLoad, isLocal);
		}

		protected void LoadPrefab(string prefabName, string assetBundleName, GameObject parent, bool originalPosition = false, bool isLocal = false)
		{
			LoadPrefab(null, prefabName, assetBundleName, parent, originalPosition, isLocal);
		}

		protected void LoadPrefab(string prefabName, string assetBundleName, Component parent, bool originalPosition = false, bool isLocal = false)
		{
			LoadPrefab(null, prefabName, assetBundleName, parent, originalPosition, isLocal);
		}

		#endregion

		#region Sound

		/// <summary>
		/// Plays a sound effect; returns the source index that StopSe needs for a loop, or -1.
		/// </summary>
		protected int PlaySe(SoundManager.Se se, GameObject go = null, bool loop = false)
		{
			return SoundManager.getInstance.PlaySe(se, go, loop);
		}

		protected virtual void StopSe(int index)
		{
			SoundManager.getInstance.StopSe(index);
		}

		#endregion

		#region Waits

		/// <summary>
		/// Runs callback after time seconds. With useCookingScale the wait only advances while
		/// the cooking clock runs (GameUtils.GetCookingTimeScale). Returns false, and runs
		/// nothing, when this object is inactive and cannot run a coroutine.
		/// </summary>
		protected bool DelayAndRun(float time, Callback callback, bool useCookingScale = false)
		{
			if (!CanRunCoroutine())
			{
				return false;
			}
			StartCoroutine(RunDelay(time, callback, useCookingScale));
			return true;
		}

		private IEnumerator RunDelay(float time, Callback callback, bool useCookingScale)
		{
			// Like Unity's waits, even a zero delay lets at least one frame pass.
			if (useCookingScale)
			{
				float elapsed = 0f;
				do
				{
					yield return null;
					elapsed += Time.deltaTime * GameUtils.GetCookingTimeScale();
				}
				while (elapsed < time);
			}
			else
			{
				yield return new WaitForSeconds(time);
			}
			SafePerform(callback);
		}

		/// <summary>
		/// For StartCoroutine: waits time seconds, then runs method.
		/// </summary>
		protected IEnumerator DelayAction(float time, Callback method)
		{
			yield return new WaitForSeconds(time);
			SafePerform(method);
		}

		protected void WaitOneFrame(Callback callback)
		{
			WaitFrame(1, callback);
		}

		/// <summary>
		/// Runs callback after the given number of frames.
		/// </summary>
		protected void WaitFrame(int frame, Callback callback)
		{
			if (!CanRunCoroutine())
			{
				return;
			}
			StartCoroutine(RunWaitFrame(frame, callback));
		}

		private IEnumerator RunWaitFrame(int frame, Callback callback)
		{
			for (int i = 0; i < frame; i++)
			{
				yield return null;
			}
			SafePerform(callback);
		}

		/// <summary>
		/// Runs callback once the animator's current state has played to its end. A missing
		/// animator counts as finished; one that is switched off is waited for.
		/// </summary>
		protected void WaitForFinishAnimator(Animator animator, Callback callback)
		{
			if (animator == null || !CanRunCoroutine())
			{
				SafePerform(callback);
				return;
			}
			StartCoroutine(RunWaitForFinishAnimator(animator, callback));
		}

		private IEnumerator RunWaitForFinishAnimator(Animator animator, Callback callback)
		{
			// The state starts playing at the animator's next update.
			yield return null;
			while (animator != null && animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
			{
				yield return null;
			}
			SafePerform(callback);
		}

		protected void DelayAndDestroy(float time, GameObject target)
		{
			if (target == null)
			{
				return;
			}
			Destroy(target, time);
		}

		/// <summary>
		/// Calls update every frame for time seconds with the elapsed time (the last call may
		/// pass a little more than time), then finished.
		/// </summary>
		protected void LoopRun(float time, Action<float> update, Callback finished = null, bool useCookingScale = false)
		{
			if (!CanRunCoroutine())
			{
				return;
			}
			StartCoroutine(RunLoop(time, update, finished, useCookingScale));
		}

		private IEnumerator RunLoop(float time, Action<float> update, Callback finished, bool useCookingScale)
		{
			float elapsed = 0f;
			while (elapsed < time)
			{
				yield return null;
				elapsed += Time.deltaTime * (useCookingScale ? GameUtils.GetCookingTimeScale() : 1f);
				SafePerform(update, elapsed);
			}
			SafePerform(finished);
		}

		/// <summary>
		/// Calls update every frame with a value going linearly from from to to over time
		/// seconds (ending exactly at to), then finished.
		/// </summary>
		protected void LoopRun(float time, float from, float to, Action<float> update, Callback finished = null)
		{
			LoopRun(time, (float elapsed) =>
			{
				float rate = time <= 0f ? 1f : Mathf.Clamp01(elapsed / time);
				SafePerform(update, from + (to - from) * rate);
			}, finished);
		}

		/// <summary>
		/// Turns the target's sprites from from to to and back over time seconds, then calls
		/// finished (callers call again for a blinking loop).
		/// </summary>
		protected void TurnFlashEffect(GameObject target, float time, Color from, Color to, Callback finished, bool useCookingScale)
		{
			if (target == null)
			{
				SafePerform(finished);
				return;
			}
			LoopRun(time, (float elapsed) =>
			{
				if (target == null)
				{
					return;
				}
				float rate = time <= 0f ? 1f : Mathf.Clamp01(elapsed / time);
				float turn = 1f - Mathf.Abs(rate * 2f - 1f);
				Color color = new Color(
					from.r + (to.r - from.r) * turn,
					from.g + (to.g - from.g) * turn,
					from.b + (to.b - from.b) * turn,
					from.a + (to.a - from.a) * turn);
				target.SetColorSpriteRenderers(color);
			}, () =>
			{
				if (target != null)
				{
					target.SetColorSpriteRenderers(from);
				}
				SafePerform(finished);
			}, useCookingScale);
		}

		/// <summary>
		/// At the end of the frame, saves the screen as a PNG at path (a relative path lies under
		/// the app's data folder), then runs callback.
		/// </summary>
		protected void CaptureScreenshot(string path, Callback callback)
		{
			if (!CanRunCoroutine())
			{
				SafePerform(callback);
				return;
			}
			StartCoroutine(RunCaptureScreenshot(path, callback));
		}

		private IEnumerator RunCaptureScreenshot(string path, Callback callback)
		{
			yield return new WaitForEndOfFrame();

			Texture2D texture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
			texture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
			texture.Apply();
			try
			{
				string filePath = Path.IsPathRooted(path) ? path : Path.Combine(Application.persistentDataPath, path);
				string directory = Path.GetDirectoryName(filePath);
				if (!string.IsNullOrEmpty(directory))
				{
					Directory.CreateDirectory(directory);
				}
				File.WriteAllBytes(filePath, texture.EncodeToPNG());
			}
			catch (Exception e)
			{
				Debug.Log("CaptureScreenshot failed: " + e.Message);
			}
			Destroy(texture);

			yield return null;
			SafePerform(callback);
		}

		private bool CanRunCoroutine()
		{
			return this != null && gameObject.activeInHierarchy;
		}

		#endregion

		#region Debug

		protected void DebugAssert(string message)
		{
			Debug.Log("Assert: " + message);
		}

		protected void DebugAssert(bool condition, string message)
		{
			if (!condition)
			{
				DebugAssert(message);
			}
		}

		protected void DebugLog(string message)
		{
			Debug.Log(message);
		}

		#endregion
	}

	/// <summary>
	/// callback.SafePerform(...): calls the delegate when it is not null.
	/// </summary>
	public static class MyMonoBehaviourExtensions
	{
		public static void SafePerform(this MyMonoBehaviour.Callback callback)
		{
			if (callback != null)
			{
				callback();
			}
		}

		public static void SafePerform<T>(this Action<T> callback, T param)
		{
			if (callback != null)
			{
				callback(param);
			}
		}

		public static void SafePerform<T, U>(this Action<T, U> callback, T param1, U param2)
		{
			if (callback != null)
			{
				callback(param1, param2);
			}
		}

		public static void SafePerform<T, U, V>(this Action<T, U, V> callback, T param1, U param2, V param3)
		{
			if (callback != null)
			{
				callback(param1, param2, param3);
			}
		}
	}
}
