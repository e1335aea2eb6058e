/*
 * Fetches one asset bundle per request and reports the outcome through the callbacks carried in
 * Param. Each Download picks one route: load from a streaming path, load a cached local file, or
 * stream the bundle from the server into a local file. Callers call SetParams, then StartDownload.
 * The instance stays busy until success, plus a short delay, frees it; failure callbacks leave it
 * busy so the caller can Retry, with IsRangeToTry counting attempts. Instances register in a
 * static list in Awake and leave it in OnDestroy, which lets DestroyAllDownloader dispose every
 * live downloader.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;

namespace Game.Assets
{
	public class AssetBundleDownloader : Game.Common.MyMonoBehaviour
	{
		private Param m_param;
		/// <summary>
		/// Handle to the outer Download coroutine; DisposeDownload stops it and clears it before
		/// each new start and on every outcome callback.
		/// </summary>
		private Coroutine m_download;
		/// <summary>
		/// Streams the response to the local path; Dispose destroys it and sets it null, which
		/// DownloadFromServer detects in order to abort.
		/// </summary>
		private AssetDownloadHandler m_handler;
		private bool m_isFree = true;
		/// <summary>
		/// Incremented by each StartDownload; compared with m_completedId so a delayed ChangeFree
		/// only frees the instance for the download that actually completed.
		/// </summary>
		private int m_downloadId;
		private int m_completedId = -1;

		public struct Param
		{
			public string path;
			public string localPath;
			public string name;
			public Action<AssetBundle, string> success;
			public Action<UnityWebRequest, AssetBundleDownloader> error;
			public Action<AssetBundleDownloader> timeout;
			public Action<AssetBundleDownloader> offline;
			public int version;
			public string crc;
			public bool isStreaming;
			public bool isLoaded;
			/// <summary>
			/// Zero selects the local-cache route when isLoaded is set. Any nonzero value forces a
			/// server download. Timeouts and handler loss set it to DOWNLOAD_MAX_RETRY_COUNT to end
			/// retries.
			/// </summary>
			public int tryCounter;
			public bool isLoadedAssetMasters;
			/// <summary>
			/// When set, a finished server download is also loaded and passed to success; otherwise
			/// success receives null.
			/// </summary>
			public bool isDownloadAndLoad;
		}

		private static List<AssetBundleDownloader> s_downloaders = new List<AssetBundleDownloader>();

		private static int DOWNLOAD_MAX_RETRY_COUNT = 10;
		private static int DOWNLOAD_SUCCESS_STATE = 200;
		private static float TIME_OUT = 60.0f;

		/// <summary>
		/// AddComponent runs Awake immediately, so the new instance is already registered in
		/// s_downloaders when it is returned. DontDestroyOnLoad keeps it alive across scene loads.
		/// </summary>
		public static AssetBundleDownloader Create()
		{
			GameObject gameObject = new GameObject("AssetBundleDownloader");
			AssetBundleDownloader assetBundleDownloader = gameObject.AddComponent<AssetBundleDownloader>();
			MonoBehaviour.DontDestroyOnLoad(gameObject);
			return assetBundleDownloader;
		}

		public void Awake()
		{
			s_downloaders.Add(this);
		}

		public void Dispose()
		{
			if (m_handler != null)
			{
				m_handler.Destroy();
				m_handler = null;
			}

			StopAllCoroutines();
			GameObject.Destroy(gameObject);
		}

		void OnDestroy()
		{
			s_downloaders.Remove(this);
		}

		/// <summary>
		/// GameObject.Destroy is deferred to the end of the frame, so OnDestroy does not remove
		/// entries from s_downloaders while this loop runs.
		/// </summary>
		public static void DestroyAllDownloader()
		{
			foreach(var item in s_downloaders)
			{
				item.Dispose();
			}
		}

		public bool IsFree()
		{
			return m_isFree;
		}

		public void SetParams(Param param)
		{
			m_param = param;
		}

		/// <summary>
		/// The id is bumped before anything else. Example: download 1 succeeds (m_completedId = 1)
		/// and schedules ChangeFree. StartDownload then runs within 0.1 s, making the id 2.
		/// ChangeFree sees 1 ≠ 2 and leaves the instance busy.
		/// </summary>
		public void StartDownload()
		{
			m_isFree = false;
			m_downloadId++;
			DisposeDownload();
			m_download = StartCoroutine(Download());
		}

		public void Retry()
		{
			// A free instance has either succeeded or never started, so there is nothing to retry.
			if (m_isFree) return;
			StartDownload();
		}
			
		/// <summary>
		/// Waits for Caching.ready, then chooses the route. Streaming loads path/name directly. A
		/// cached local file is used only on the first attempt. Every retry goes to the server.
		/// </summary>
		private IEnumerator Download()
		{
			while(!Caching.ready)
			{
				yield return null;
			}

			var url = m_param.path + "/" + m_param.name;
		
			if(m_param.isStreaming)
			{
				yield return StartCoroutine(DownloadFromStreaming(url));
			}
			else if(m_param.isLoaded && m_param.tryCounter == 0)
			{
				yield return StartCoroutine(DownloadFromLocal(GetLocalPath()));
			}
			else
			{
				yield return StartCoroutine(DownloadFromServer(url));
			}
		}

		private IEnumerator DownloadFromStreaming(string url)
		{
			AssetBundleCreateRequest createRequest = AssetBundle.LoadFromFileAsync(url);

			while(!createRequest.isDone)
			{
				yield return null;
			}

			if(createRequest.assetBundle != null)
			{
				OnComplete(createRequest.assetBundle);
			}
			else
			{
				// No callback fires on this route, so m_isFree stays false.
				throw new Exception("ERROR. can not load assetbundle. name => " + url);
			}
		}

		/// <summary>
		/// A null or unparsable crc gives 0, which makes Unity's LoadFromFileAsync skip the CRC
		/// check.
		/// </summary>
		private uint GetCRC()
		{
			uint crc;
			if(!uint.TryParse(m_param.crc, out crc))
			{
				return 0;
			}
			return crc;
		}

		/// <summary>
		/// A missing local file falls through to the server. The CRC is checked only when online
		/// with masters loaded. If the load fails, the bundle is downloaded again when masters are
		/// loaded; otherwise the offline callback fires.
		/// </summary>
		private IEnumerator DownloadFromLocal(string url)
		{
			string serverPath = m_param.path + "/" + m_param.name;

			if(!File.Exists(url))
			{
				yield return StartCoroutine(DownloadFromServer(serverPath));
				yield break;
			}
				
			AssetBundleCreateRequest createRequest = null;

			if(Core.UnityUtils.IsOnline() && m_param.isLoadedAssetMasters)
			{
				createRequest = AssetBundle.LoadFromFileAsync(url, GetCRC());
			}
			else
			{
				createRequest = AssetBundle.LoadFromFileAsync(url);
			}

			while(createRequest != null && !createRequest.isDone)
			{
				yield return null;
			}

			if(createRequest != null && createRequest.assetBundle != null)
			{
				OnComplete(createRequest.assetBundle);
			}
			else if(m_param.isLoadedAssetMasters)
			{
				yield return StartCoroutine(DownloadFromServer(serverPath));
			}
			else
			{
				OnOffline();
			}
		}

		private IEnumerator DownloadFromServer(string url)
		{
			if(!Core.UnityUtils.IsOnline())
			{
				OnOffline();
				yield break;
			}

			using(UnityWebRequest webRequest = UnityWebRequest.Get(url))
			{
				string localPath = GetLocalPath();
				// 524288 bytes is a 512 KiB buffer for the handler.
				byte[] buffer = new byte[524288];
				m_handler = new AssetDownloadHandler(localPath, buffer);
				webRequest.downloadHandler = m_handler;
				webRequest.Send();
                
				// Stall timer rather than a total limit: any growth in received bytes resets it to
				// 10 s. Example: the last bytes arrive at t = 3, so the timeout fires at about t =
				// 13.
				float timeout = 10f;
				int downloadedCounter = 0;

				while (!webRequest.isDone)
				{
					if(m_handler == null)
					{
						break;
					}

					timeout -= Time.deltaTime;

					if(downloadedCounter < m_handler.GetLoadedDataSize())
					{
						downloadedCounter = (int)m_handler.GetLoadedDataSize();
						timeout = 10f;
					}

					if (timeout < 0 || !Core.UnityUtils.IsOnline())
					{
						// Forcing the counter to the maximum makes the next IsRangeToTry return
						// false (11 is not below 10).
						m_param.tryCounter = DOWNLOAD_MAX_RETRY_COUNT;
						m_handler.ForceCloseFileSteram();
						OnTimeout();
						yield break;
					}
						
					yield return null;
				}

				// A null handler here means Dispose ran during the transfer.
				if(m_handler == null)
				{
					m_param.tryCounter = DOWNLOAD_MAX_RETRY_COUNT;
					OnOffline();
					yield break;
				}

				if(!Core.UnityUtils.IsOnline())
				{
					m_handler.ForceCloseFileSteram();
					OnOffline();
				}
				else if(webRequest == null)
				{
					m_handler.ForceCloseFileSteram();
					OnTimeout();
				}
				else if(!webRequest.isDone)
				{
					m_handler.ForceCloseFileSteram();
					OnTimeout();
				}
				else if(webRequest.isError)
				{
					m_handler.ForceCloseFileSteram();
					OnError(webRequest);
				}
				else if(!File.Exists(localPath))
				{
					m_handler.ForceCloseFileSteram();
					OnError(webRequest);
				}
				else
				{
					string status = webRequest.GetResponseHeader("Status");
					bool success = false;

					if(!string.IsNullOrEmpty(status))
					{
						// Succeeds when the Status header merely contains "200", e.g. "HTTP/1.1
						// 200 OK"; without the header, the numeric responseCode must equal 200.
						success = status.IndexOf(DOWNLOAD_SUCCESS_STATE.ToString()) >= 0;
					}
					else
					{
						success = webRequest.responseCode == DOWNLOAD_SUCCESS_STATE;
					}

					if(!success)
					{
						m_handler.ForceCloseFileSteram();
						OnOffline();
						yield break;
					}

					// Waits for the handler to report IsLoaded before the file is opened as a
					// bundle.
					while(!m_handler.IsLoaded())
					{
						yield return null;
					}

					if(m_param.isDownloadAndLoad)
					{
						AssetBundleCreateRequest createRequest = AssetBundle.LoadFromFileAsync(localPath);

						while(!createRequest.isDone)
						{
							yield return null;
						}

						if(createRequest.assetBundle != null)
						{
							OnComplete(createRequest.assetBundle);
						}
						else
						{
							OnError(webRequest);
						}
					}
					else
					{
						OnComplete(null);
					}
				}

				buffer = null;
			}
		}

		private void SaveAssetBundle(byte[] bytes)
		{
			File.WriteAllBytes(GetLocalPath(), bytes);
		}

		private string GetLocalPath()
		{
			var localPath = m_param.localPath + "/" + m_param.name;
			return localPath;
		}

		private void DisposeDownload()
		{
			if(m_download != null)
			{
				StopCoroutine(m_download);
				m_download = null;
			}
		}

		private void OnTimeout()
		{
			DisposeDownload();
			SafePerform(m_param.timeout, this);
		}

		/// <summary>
		/// The success callback runs before the instance is marked free, and freeing is delayed 0.1
		/// s, gated by ChangeFree's id check.
		/// </summary>
		private void OnComplete(AssetBundle assetBundle)
		{
			DisposeDownload();
			m_completedId = m_downloadId;
			SafePerform(m_param.success, assetBundle, m_param.name);
			DelayAndRun(0.1f, ChangeFree, true);
		}

		/// <summary>
		/// Error, timeout and offline outcomes leave m_isFree false, so only Retry leading to
		/// success, or disposal, releases the instance.
		/// </summary>
		private void OnError(UnityWebRequest www)
		{
			DisposeDownload();
			SafePerform(m_param.error, www, this);
		}

		private void OnOffline()
		{
			DisposeDownload();
			SafePerform(m_param.offline, this);
		}

		private void ChangeFree()
		{
			if (m_completedId != m_downloadId) return;
			m_isFree = true;
		}

		public string GetFileName()
		{
			return m_param.name;
		}

		/// <summary>
		/// Increments the counter before comparing it. Starting from 0, calls return true for
		/// counts 1 through 9 and false at 10, giving nine retries after the first attempt.
		/// </summary>
		public bool IsRangeToTry()
		{
			m_param.tryCounter++;
			return m_param.tryCounter < DOWNLOAD_MAX_RETRY_COUNT;
		}
	}
}
