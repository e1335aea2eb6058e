using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Loads scenes in the background. It lives in the "Start" scene and survives every load, so a load
/// it started still finishes after the scene that asked for it is gone. A caller that passes
/// onComplete gets the AsyncOperation once the scene is ready (progress 0.9) and activates it itself
/// by setting allowSceneActivation; without onComplete the scene activates as soon as it is ready.
/// </summary>
public class LoadLevelManager : Core.SingletonMonoBehaviour<LoadLevelManager>
{
	private void Awake()
	{
		// A second manager (the "Start" scene loaded again) gives way to the first.
		LoadLevelManager instance = GetInstance;
		if (instance != null && instance != this)
		{
			Destroy(gameObject);
			return;
		}
		DontDestroyOnLoad(gameObject);
	}

	public void LoadLevelAsync(string sceneName, Action<AsyncOperation> onComplete = null)
	{
		Load(sceneName, LoadSceneMode.Single, onComplete);
	}

	public void LoadLevelAdditiveAsync(string sceneName, Action<AsyncOperation> onComplete = null)
	{
		Load(sceneName, LoadSceneMode.Additive, onComplete);
	}

	private void Load(string sceneName, LoadSceneMode mode, Action<AsyncOperation> onComplete)
	{
		AsyncOperation operation = SceneManager.LoadSceneAsync(sceneName, mode);
		if (onComplete == null)
		{
			return;
		}
		operation.allowSceneActivation = false;
		StartCoroutine(WaitUntilReady(operation, onComplete));
	}

	private IEnumerator WaitUntilReady(AsyncOperation operation, Action<AsyncOperation> onComplete)
	{
		while (operation.progress < 0.9f)
		{
			yield return null;
		}
		onComplete(operation);
	}
}
