/*
 * Keeps loaded AssetBundles in four dictionaries keyed by bundle name and two prefab caches keyed
 * by lowercased asset path, and hands out prefab instances, sprites, audio clips and fonts from
 * them. Every bundle load goes through Load, which starts the RunLoad coroutine. RunLoad waits for
 * a DownloadProxy that is not loading, replays bundles already in memory through the Loaded
 * delegate, and passes only the missing names to the proxy. The proxy's per-bundle results land in
 * Caching, which decides which dictionary keeps each bundle. Background downloads get one proxy
 * per bundle name and merge callers into one callback, and async prefab requests for the same
 * bundle are queued and served together when the first load finishes.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Core;
using Game.View.Common;
using Game.Common;
using Game.Model;

namespace Game.Assets
{
    public class AssetBundlesStorehouse : MyMonoBehaviour
    {
		/// <summary>
		/// Signature RunLoad uses to report each bundle, whether it was already held or freshly
		/// delivered by the proxy; the exclusions dictionary is passed through unchanged to
		/// Caching.
		/// </summary>
		public delegate void Loaded( AssetBundle assetBundle, Dictionary<string, List<string>> exclusions, string assetName );

		private static AssetBundlesStorehouse s_instance = null;
		/// <summary>
		/// Lazily creates a GameObject carrying this component and marks it DontDestroyOnLoad, so
		/// the bundle and prefab caches outlive scene changes.
		/// </summary>
		public static AssetBundlesStorehouse GetInstance
		{
			get 
			{
				if( s_instance == null )
				{
					GameObject go = new GameObject("AssetBundlesStorehouse");
					s_instance = go.AddComponent<AssetBundlesStorehouse>();
					DontDestroyOnLoad(go);
				}

				return s_instance; 
			}
		}

		/// <summary>
		/// Lets callers check for the singleton without the side effect of creating it through
		/// GetInstance.
		/// </summary>
		public static bool IsInstanced()
		{
			return s_instance != null;
		}

		public static readonly string ENCRYPT_PASSWORD = "ASSETBUNDLE_PASSWORD_PLACEHOLDER";
		public static readonly string ENCRYPT_SALT = "ASSETBUNDLE_SALT_PLACEHOLDER";

		// アセットバンドル読み込みを並行した際にバグったので、これらはまとめて行う
		public static readonly string[] COMMON_ASSETBUNDLES = new string[]{
			"loading",
			"common",
			"sound/se",
			"sound/bgm"
		};

		private void Awake()
		{
		}

        public void LoadCommonAssetBundles( MyMonoBehaviour.Callback finished )
        {
            // Guarded only by m_commonPrefabs, so once any prefab from the "loading" bundle is
            // cached this returns at once and the finished callback is not invoked.
            if( m_commonPrefabs.Count > 0 )
            {
                return;
            }

			string[] loads = AssetBundlePairs.GetAssetBundlePairsToArray( COMMON_ASSETBUNDLES );
			// isLocal is true, so RunLoad skips the proxy's target-list query, and showProgress is
			// false; the paired names from AssetBundlePairs go in as preload names.
			Load( loads, COMMON_ASSETBUNDLES, finished, LoadedCommonAssetBundles, true, false );
        }


    	/// <summary>
    	/// Clears only the prefab cache; the bundles in m_commonAssetBundles stay loaded, and a
    	/// later LoadCommonAssetBundles replays them from memory instead of downloading.
    	/// </summary>
    	public void ResetCommonBundles()
		{
            m_commonPrefabs.Clear();
        }

		/// <summary>
		/// Shared by RunLoad, RunLoadAllAssetbundles and Caching; each load that shows progress
		/// replaces it, and Caching ticks whichever instance is current.
		/// </summary>
		private AssetDownloadProgress m_assetDownloadProgress;
		/// <summary>
		/// Set true when LoadGameObjectAsync starts a load and false when that load's completion
		/// delegate runs.
		/// </summary>
		private bool m_isLoadAsync = false;

		/// <summary>
		/// Quality and material bundles delivered by common loads; neither reset method touches
		/// this dictionary.
		/// </summary>
		private Dictionary<string, AssetBundle> m_permanentAssetBundles = new Dictionary<string, AssetBundle>();
		/// <summary>
		/// Quality and material bundles from regular loads; ResetTextureBundles prunes it against
		/// the next load's preload names.
		/// </summary>
		private Dictionary<string, AssetBundle> m_textureAssetBundles = new Dictionary<string, AssetBundle>();
		/// <summary>
		/// Regular bundles from non-common loads; pruned by ResetBundles and by DeleteAssetBundle.
		/// </summary>
		private Dictionary<string, AssetBundle> m_assetBundles = new Dictionary<string, AssetBundle>();
		/// <summary>
		/// Common bundles kept open, plus every bundle finished by a background download.
		/// </summary>
		private Dictionary<string, AssetBundle> m_commonAssetBundles = new Dictionary<string, AssetBundle>();

        /// <summary>
        /// Keys are asset paths with "assets/" and ".prefab" removed and lowercased, matching the
        /// name GetPrefab looks up.
        /// </summary>
        private Dictionary<string, GameObject> m_prefabs = new Dictionary<string, GameObject>();
        private Dictionary<string, GameObject> m_commonPrefabs = new Dictionary<string, GameObject>();
        private Dictionary<string, AssetBundle> m_prefabFindHelper = new Dictionary<string, AssetBundle>();

		/// <summary>
		/// Pool for RunLoad and RunLoadAllAssetbundles; background and target-list proxies are
		/// created outside it.
		/// </summary>
		private List<DownloadProxy> m_downloadProxies = new List<DownloadProxy>();

		/// <summary>
		/// When false, LoadedAssetBundle makes Caching unload each delivered bundle with
		/// Unload(false) instead of storing it.
		/// </summary>
		private bool m_isCaching = true;

		/// <summary>
		/// Keyed by main bundle name; an entry exists only while a LoadGameObjectAsync load for
		/// that bundle is in flight.
		/// </summary>
		private Dictionary<string, List<AsyncLoad>> m_summarizeLoadingAsyncs = new Dictionary<string, List<AsyncLoad>>();

		public void ResetAssetBundles( MyMonoBehaviour.Callback callback )
		{
			DownloadProxy.DeleteAssetBundles(()=>
			{
				// Empty keep lists match nothing, so every regular and texture bundle is unloaded;
				// common and permanent bundles stay.
				ResetBundles( new string[0] );
				ResetTextureBundles( new string[0] );

				SafePerform( callback );
			});
        }

        public void SetCaching( bool value )
        {
            m_isCaching = value;
        }

		private void ResetBundles( string[] loadAssetNames )
		{
			// Cleared unconditionally, so prefabs from kept bundles must be looked up again
			// through GetPrefabFromAssetBundle.
			m_prefabs.Clear();
			List<string> removeNames = new List<string>();
			// Bundles named in loadAssetNames are kept and every other non-null one is unloaded
			// with Unload(true), which also destroys objects loaded from it. Example: loaded {a,
			// b}, names {b} gives a unloaded and removed, b kept.
			foreach (KeyValuePair<string, AssetBundle> item in m_assetBundles)
			{
				bool isFound = false;
				foreach (string loadAssetName in loadAssetNames)
				{
					if( loadAssetName == item.Key )
					{
						isFound = true;
					}
				}
				if( isFound == false && item.Value != null )
				{
					item.Value.Unload( true );
					removeNames.Add( item.Key );
				}
			}
			// Removal happens after the scan because removing from a Dictionary while enumerating
			// it throws.
			foreach (string removeName in removeNames)
			{
             	m_assetBundles.Remove(removeName);
			}
		}

		/// <summary>
		/// Same keep-or-unload rule as ResetBundles, applied to texture bundles, with the Unload
		/// argument chosen by the caller.
		/// </summary>
		private void ResetTextureBundles( string[] loadAssetNames, bool isUnload = true )
		{
			List<string> removeNames = new List<string>();
			foreach (KeyValuePair<string, AssetBundle> item in m_textureAssetBundles)
			{
				bool isFound = false;
				foreach (string loadAssetName in loadAssetNames)
				{
					if( loadAssetName == item.Key )
					{
						isFound = true;
					}
				}
				if( isFound == false && item.Value != null )
				{
					item.Value.Unload( isUnload );
					removeNames.Add( item.Key );
				}
			}
			foreach (string removeName in removeNames)
			{
             	m_textureAssetBundles.Remove(removeName);
			}
		}

		public void LoadAssetBundles( MyMonoBehaviour.Callback finished, string[] preloadAssetBundleNames, string[] assetBundleNames, bool isLocal = false, bool showProgress = true ) 
		{
			// Pruning first leaves the kept bundles in the dictionaries, where RunLoad finds them
			// and replays them instead of downloading.
			ResetTextureBundles( preloadAssetBundleNames );
			ResetBundles( assetBundleNames );

			Load( preloadAssetBundleNames, assetBundleNames, finished, LoadedAssetBundle, isLocal, showProgress );
		}

		public void LoadCookingAssetBundles( MyMonoBehaviour.Callback finished, string shopName, string[] preloadAssetBundleNames, string[] assetBundleNames, Dictionary<string, List<string>> exclusions )
		{
			bool isLocal = false;

			ResetTextureBundles( preloadAssetBundleNames );
			ResetBundles( assetBundleNames );

			Load( preloadAssetBundleNames, assetBundleNames, finished, LoadedAssetBundle, exclusions, isLocal );
		}

		/// <summary>
		/// Does not prune anything; only names missing from m_assetBundles are requested, and if
		/// none are missing finished runs synchronously.
		/// </summary>
		public void AdditionCookingAssetBundles( MyMonoBehaviour.Callback finished, string[] assetNames, Dictionary<string, List<string>> exclusions )
		{
			List<string> loads = new List<string>();
			foreach (string name in assetNames)
			{
				AssetBundle bundle;
				if( !m_assetBundles.TryGetValue( name, out bundle ) )
				{
					loads.Add( name );
				}
			}

			if( loads.Count == 0 )
			{
				if( finished != null )
				{
					finished();
				}
				return;
			}

			bool isLocal = false;
			// No preload names and no progress display; names held in the other dictionaries are
			// still replayed by RunLoad.
			Load( new string[0], loads.ToArray(), finished, LoadedAssetBundle, exclusions, isLocal, false );
		}

		private void Load( string[] preloadAssetBundleNames, string[] assetBundleNames, MyMonoBehaviour.Callback finished, Loaded loaded, bool isLocal = false, bool showProgress = true )
		{
			// Supplies an empty exclusions dictionary, because RunCaching calls TryGetValue on it.
			Load ( preloadAssetBundleNames, assetBundleNames, finished, loaded, new Dictionary<string, List<string>>(), isLocal, showProgress );
		}

		private DownloadProxy GetFreeDownloadProxy()
		{
			// Reuses the first pooled proxy that reports it is not loading before creating another
			// one.
			foreach (DownloadProxy proxy in m_downloadProxies)
			{
				if( !proxy.IsLoading() )
				{
					return proxy;
				}
			}
			// 10個以上のプロキシはだめ
			if( m_downloadProxies.Count > 10 )
			{
				return null;
			}

			GameObject go = new GameObject("DownloadProxy" + m_downloadProxies.Count);
			DownloadProxy downloadProxy = go.AddComponent<DownloadProxy>();
			m_downloadProxies.Add ( downloadProxy );
			// Pooled proxies survive scene loads like the storehouse itself.
			DontDestroyOnLoad(go);

			return downloadProxy;
		}

		private void Load( string[] preloadAssetBundleNames, string[] assetBundleNames, MyMonoBehaviour.Callback finished, Loaded loaded, Dictionary<string, List<string>> exclusions, bool isLocal = false, bool showProgress = true )
		{
			StartCoroutine( RunLoad( preloadAssetBundleNames, assetBundleNames, finished, loaded, exclusions, isLocal, showProgress ) );
		}

		public void LoadBackground( string assetBundleName, Action<bool> finished )
		{
			StartCoroutine( RunLoadBackground( assetBundleName, finished ) );
		}

#region BackgroundDownload

		private Dictionary<string, DownloadProxy> m_backgroundDownloadProxies = new Dictionary<string, DownloadProxy>();
		private Dictionary<string, Action<bool>> m_backgroundDownloadCompletedCallbacks = new Dictionary<string, Action<bool>>();

		private IEnumerator RunLoadBackground( string assetBundleName, Action<bool> finished ) 
		{
			AssetBundle bundle;

			// 共通アセットにある場合はそのまま返す
			if( m_commonAssetBundles.TryGetValue( assetBundleName, out  bundle ) )
			{
				SafePerform( finished, true );
				yield break;
			}

			DownloadProxy downloadProxy;

			// ダウンロード中
			if( m_backgroundDownloadProxies.TryGetValue( assetBundleName, out downloadProxy ) )
			{
				// 同じAssetBundleにリクエストが来た場合は完了時にまとめて通知したい
				Action<bool> existing;
				m_backgroundDownloadCompletedCallbacks.TryGetValue( assetBundleName, out existing );
				// Delegate addition merges callers; with no existing entry, existing is null and
				// the sum is just finished, so every merged caller gets the same result once.
				m_backgroundDownloadCompletedCallbacks[assetBundleName] = existing + finished;
				yield break;
			}

			// This proxy is never added to m_downloadProxies, so GetFreeDownloadProxy cannot hand
			// it out to RunLoad.
			GameObject go = new GameObject("BackgroundDownloadProxy" + m_downloadProxies.Count);
			downloadProxy = go.AddComponent<DownloadProxy>();

			if( downloadProxy == null )
			{
				SafePerform( finished, false );
				yield break;
			}

			// Registered before the download starts, so a second request for the same bundle takes
			// the merge branch above.
			m_backgroundDownloadProxies.Add ( assetBundleName, downloadProxy );

			m_backgroundDownloadCompletedCallbacks.Add( assetBundleName, finished );

			downloadProxy.OnLoading();
			downloadProxy.SetOnError ( LoadedBackgroundError );
			// Completion is reported per bundle through LoadedBackground, so no finished callback
			// is passed.
			downloadProxy.StartDownloadAssetBundles(new string[0], new string[]{assetBundleName}, null, LoadedBackground,
					false, // IsLocal( AssetBundle内部圧縮 )
					true// 標準戻りなのでtrue
			);
		}

		private void LoadedBackground( AssetBundle assetBundle, string assetBundleName )
		{
 			AssetBundle bundle;
			// An existing common entry wins; a second bundle with the same name is neither stored
			// nor unloaded.
			if( assetBundle != null && !m_commonAssetBundles.TryGetValue( assetBundleName, out bundle ) )
			{
				m_commonAssetBundles[assetBundleName] = assetBundle;
			}
			
			Action<bool> callback;
			if( m_backgroundDownloadCompletedCallbacks.TryGetValue( assetBundleName, out callback ) )
			{
				// Callbacks run before the proxy entry is removed, and the proxy is disposed only
				// after them.
				SafePerform( callback, assetBundle != null );
				m_backgroundDownloadCompletedCallbacks.Remove ( assetBundleName);
			}

			DownloadProxy tempHelper;
			if( m_backgroundDownloadProxies.TryGetValue( assetBundleName, out tempHelper ) )
			{
				m_backgroundDownloadProxies.Remove ( assetBundleName );
				tempHelper.Dispose();
			}
		}

		/// <summary>
		/// Failure path: merged callbacks receive false, then the proxy is dropped and disposed,
		/// leaving the name free for a new request.
		/// </summary>
		private void LoadedBackgroundError( string assetBundleName  )
		{
			Action<bool> callback;
			if( m_backgroundDownloadCompletedCallbacks.TryGetValue( assetBundleName, out callback ) )
			{
				SafePerform( callback, false );
				m_backgroundDownloadCompletedCallbacks.Remove ( assetBundleName);
			}

			DownloadProxy tempHelper;
			if( m_backgroundDownloadProxies.TryGetValue( assetBundleName, out tempHelper ) )
			{
				m_backgroundDownloadProxies.Remove ( assetBundleName );
				tempHelper.Dispose();
			}
		}
#endregion

		private IEnumerator RunLoad( string[] preloadAssetBundleNames, string[] assetBundleNames, MyMonoBehaviour.Callback finished, Loaded loaded, Dictionary<string, List<string>> exclusions, bool isLocal, bool showProgress ) 
		{
			// Returns without calling finished when no per-bundle handler is given.
			if( loaded == null )
			{
				yield break;
			}

			// フリーになるまで待機 (10個以上はだめ)
			DownloadProxy downloadProxy = null;
			// Polls once per frame until the pool yields a proxy.
			while( true )
			{
				downloadProxy = GetFreeDownloadProxy();
				if( downloadProxy != null )
				{
					break;
				}
				yield return null;
			}

			// ダウンロード必須アセットと内部アセットを区別
			List<string> preloadAssets = new List<string>();
			List<string> loadAssets = new List<string>();

			// すでにメモリ上にあるアセットは読み込まないようにする 
			Action<AssetBundle, string> loadedAssetBundle = delegate( AssetBundle asset, string name ) 
			{
				if( loaded != null )
				{
					loaded( asset, exclusions, name );
				}
			};

			// アセットバンドル内
			AssetBundle bundle;
			// Each name is looked up in regular, permanent, texture and then common bundles, and a
			// hit is replayed synchronously. Example: preload {x.hd}, names {a, b}, with only a
			// held, replays a and sends x.hd and b to the proxy.
			foreach( string name in preloadAssetBundleNames )
			{
				if( m_assetBundles.TryGetValue( name, out bundle ) )
				{
					loaded( bundle, exclusions, name );
				}
				else if( m_permanentAssetBundles.TryGetValue( name, out bundle ) )
				{
					loaded( bundle, exclusions, name );
				}
				else if( m_textureAssetBundles.TryGetValue( name, out bundle ) )
				{
					loaded( bundle, exclusions, name );
				}
				else if( m_commonAssetBundles.TryGetValue( name, out bundle ) )
				{
					loaded( bundle, exclusions, name );
				}
                else
                {
				    preloadAssets.Add( name );
                }
			}
			foreach( string name in assetBundleNames )
			{
				if( m_assetBundles.TryGetValue( name, out bundle ) )
				{
					loaded( bundle, exclusions, name );
				}
				else if( m_permanentAssetBundles.TryGetValue( name, out bundle ) )
				{
					loaded( bundle, exclusions, name );
				}
				else if( m_textureAssetBundles.TryGetValue( name, out bundle ) )
				{
					loaded( bundle, exclusions, name );
				}
				else if( m_commonAssetBundles.TryGetValue( name, out bundle ) )
				{
					loaded( bundle, exclusions, name );
				}
                else
                {
				    loadAssets.Add( name );
                }
			}

			// リストを一意に
            preloadAssets = Utils.Unique<string>( preloadAssets );
            loadAssets = Utils.Unique<string>( loadAssets );

			// The progress total counts only bundles actually sent to the proxy, not the ones
			// replayed above.
			if( showProgress )
			{
				m_assetDownloadProgress = AssetDownloadProgress.Build();
				if (m_assetDownloadProgress != null)
				{
					m_assetDownloadProgress.SetTotalAssetNum( preloadAssets.Count + loadAssets.Count );
				}
			}

			// Calls finished, then FinishedLoading on the proxy, pairing the OnLoading call made
			// below.
			Callback finishedLoadings = delegate() 
			{
				SafePerform( finished );
				// ダウンロード終了
				downloadProxy.FinishedLoading();
			};

			// AssetBundle読み込み開始
			Callback callback = delegate() 
			{
				downloadProxy.StartDownloadAssetBundles(
						preloadAssets.ToArray(),
						loadAssets.ToArray(),
						finishedLoadings,
						loadedAssetBundle,
						isLocal,
						!isLocal// localならダウンロードはしない
				);
			};

			downloadProxy.OnLoading();

			// Local loads start immediately and pass false as the last argument; otherwise
			// StartDownloadAssetBundles runs only after GetTargetAssetBundles completes.
			if( isLocal == true )
			{
				callback();
			}
			else
			{
				downloadProxy.GetTargetAssetBundles( callback );
			}
		}

		public void LoadAllAssetbundles( string[] excludeAssetbundles, MyMonoBehaviour.Callback callback )
		{
			StartCoroutine( RunLoadAllAssetbundles( excludeAssetbundles, callback ) );
		}

        private IEnumerator RunLoadAllAssetbundles( string[] excludeAssetbundles, MyMonoBehaviour.Callback callback ) 
        {
			// フリーになるまで待機 (10個以上はだめ)
			DownloadProxy downloadProxy = null;
			while( true )
			{
				downloadProxy = GetFreeDownloadProxy();
				if( downloadProxy != null )
				{
					break;
				}
				yield return null;
			}

			// Both delegates read m_assetDownloadProgress when they run, so they use the instance
			// built after LoadAllAssetbundles returns.
			Callback oneComplete = delegate() {
				if(m_assetDownloadProgress != null)
				{
					m_assetDownloadProgress.Loaded();
				}
			};
			Callback allComplete = delegate() {
				if(m_assetDownloadProgress != null)
				{
					m_assetDownloadProgress.Dispose();
				}
				SafePerform( callback );
			};
			int loadAssetBundleNum = downloadProxy.LoadAllAssetbundles( allComplete, oneComplete, excludeAssetbundles );
			// A count of zero or less means nothing is to be loaded, so the callback runs at once
			// and no progress display is built.
			if( loadAssetBundleNum <= 0 )
			{
				SafePerform( callback );
				yield break;
			}

			m_assetDownloadProgress = AssetDownloadProgress.Build();
			if (m_assetDownloadProgress != null)
			{
				m_assetDownloadProgress.SetTotalAssetNum( loadAssetBundleNum );
			}
        }

		public void LoadTargetAssetBundles( MyMonoBehaviour.Callback callback )
		{
			// Creates a fresh proxy on every call, outside the pool; this method does not destroy
			// it.
			GameObject go = new GameObject("LoadTargetAssetBundlesProxy");
			DownloadProxy downloadProxy = go.AddComponent<DownloadProxy>();
			downloadProxy.GetTargetAssetBundles( callback );
		}

        private void LoadedCommonAssetBundles(AssetBundle assetBundle, Dictionary<string, List<string>> exclusions, string assetName)
        {
            // Common loads always cache, whatever m_isCaching says.
            Caching( assetBundle,  ref m_commonPrefabs, exclusions, assetName, true, true );
        }

		private void LoadedAssetBundle( AssetBundle assetBundle, Dictionary<string, List<string>> exclusions, string assetName ) 
		{
			Caching( assetBundle, ref m_prefabs, exclusions, assetName, m_isCaching, false );
		}

        private string[] GetCachingAssetBundles()
        {
            // Only "loading" is unpacked into prefabs; all other common bundles are kept open in
            // m_commonAssetBundles.
            return new string[]{
                "loading",
            };
        }
        private bool IsCachingAssetBundle( string assetName )
        {
            foreach( string item in GetCachingAssetBundles() )
            {
                if( item == assetName )
                {
                    return true;
                }
            }
            return false;
        }

        private void Caching( AssetBundle assetBundle,  ref Dictionary<string, GameObject> cache, Dictionary<string, List<string>> exclusions, 
                              string assetBundleName, bool cachingAssetBundle , bool isCommon)
		{
			// Null bundles return before the progress tick below.
			if( assetBundle == null )
			{
				return;
			}

			// ここだけLowとかHi
			bool isPreloadAssetBundle = (assetBundleName.IndexOf(".hd") >= 0 
                ||  assetBundleName.IndexOf(".sd") >= 0 ||  assetBundleName.IndexOf("material") >= 0 );

			if( cachingAssetBundle == true )
			{
				AssetBundle existBundle;

				// Routing: quality bundles go to permanent for common loads, else to texture
				// unless either dictionary has them; "loading" is unpacked into the prefab cache;
				// other common bundles go to common; the rest go to regular. An existing entry
				// always wins.
				if( isPreloadAssetBundle )
				{
					if( isCommon )
                    {
                        if( !m_permanentAssetBundles.TryGetValue(assetBundleName, out existBundle) )
                        {
					        m_permanentAssetBundles.Add( assetBundleName, assetBundle );
                        }
                    }
					else if( !m_textureAssetBundles.TryGetValue(assetBundleName, out existBundle) && 
					         !m_permanentAssetBundles.TryGetValue(assetBundleName, out existBundle) )
					{
						m_textureAssetBundles.Add( assetBundleName, assetBundle );
					}
				}
				else if( isCommon )
				{
		            if(IsCachingAssetBundle(assetBundleName))
		            {
		                // Prefabs are copied into the cache before the bundle is unloaded with
		                // false, so they stay usable while the bundle itself is not kept.
		                RunCaching( assetBundle,  ref cache, exclusions, assetBundleName );
                        // ここでUnloadしないと バグるのでUnloadする
                        assetBundle.Unload(false);
		            }
                    else
                    {
					    if( !m_commonAssetBundles.TryGetValue(assetBundleName, out existBundle) )
					    {
						    m_commonAssetBundles.Add( assetBundleName, assetBundle );
					    }
                    }
				}
				else if( !m_assetBundles.TryGetValue(assetBundleName, out existBundle) )
				{
					m_assetBundles.Add( assetBundleName, assetBundle );
				}
			}
			else
			{
				// With caching off the bundle is unloaded with false, so objects already loaded
				// from it survive.
				assetBundle.Unload( false );
			}

			// Ticks once per non-null bundle reported, stored or not.
			if( m_assetDownloadProgress != null )
			{
				m_assetDownloadProgress.Loaded();
			}
		}

        private void RunCaching( AssetBundle assetBundle,  ref Dictionary<string, GameObject> cache, Dictionary<string, List<string>> exclusions, string assetName )
        {
            List<string> exclusionsList;
            // No entry for this bundle leaves exclusionsList null, which IsExc treats as no
            // exclusions.
            exclusions.TryGetValue( assetName, out exclusionsList );

            string[] allAssetNames = assetBundle.GetAllAssetNames();
            foreach (string file in allAssetNames)
            {
                if( IsExc( ref exclusionsList, file ) ) 
                {
                    continue;
                }
                GameObject prefab = assetBundle.LoadAsset<GameObject>(file);
                // Example: "assets/ui/title.prefab" becomes the cache key "ui/title"; assets that
                // are not GameObjects load as null and are skipped.
                string fileName = file.Replace("assets/", string.Empty).Replace(".prefab", string.Empty);
                if (prefab != null)
                {
                    cache[fileName] = prefab;
                }
            }
        }

        private bool IsExc( ref List<string> exclusionsList, string filePath )
        {
            if( exclusionsList != null && exclusionsList.Count > 0 )
            {
                // Matching uses only the file name. Example: "assets/ui/title.prefab" becomes
                // "title", so an exclusion "title" skips a title prefab in any folder.
                string fileName = filePath.Substring( filePath.LastIndexOf("/") + 1 ).Replace(".prefab", string.Empty);
                foreach (string exclusion in exclusionsList)
                {
                    if( exclusion == fileName )
                    {
                        return true;
                    }
                }
            }
            return false;
        }

		public GameObject GetGameObject( string name, Transform parent = null, bool originalPosition = false )
		{
			GameObject go = GetGameObject( name, Vector3.zero, parent, originalPosition );
			if( go == null )
			{
				return null;
			}
			return go;
		}

		/// <summary>
		/// A value type: callers set parent or originalPosition before handing it to
		/// LoadAndGetGameObjectAsync, because the queue stores a copy.
		/// </summary>
		public struct AsyncLoad
		{
			public Action<Dictionary<string, GameObject>> callback;
			public string assetBundleName;
			public string[] prefabNames;
			public Transform parent;
	        public bool originalPosition;

			public AsyncLoad( Action<Dictionary<string, GameObject>> callback, string assetBundleName, string[] prefabNames )
			{
				this.callback = callback;
				this.assetBundleName = assetBundleName;
				this.prefabNames = prefabNames;
				this.parent = null;
	            this.originalPosition = false;
			}
			public AsyncLoad( Action<Dictionary<string, GameObject>> callback, string assetBundleName, string prefabName )
			{
				this.callback = callback;
				this.assetBundleName = assetBundleName;
				this.prefabNames = new string[]{ prefabName };
				this.parent = null;
	            this.originalPosition = false;
			}
			/// <summary>
			/// Replaces the whole prefab list with the single name given.
			/// </summary>
			public string SetPrefabName { set{ prefabNames = new string[]{ value }; } }
			public void SetParent( Transform p ) { parent = p; }
			public void SetParent( GameObject go )
			{
				if( go == null )
				{
					return;
				}
				parent = go.transform; 
			}
		}

		public void LoadAndGetGameObjectAsync( AsyncLoad asyncLoad, bool isLocal = false )
		{
			StartCoroutine( LoadGameObjectAsync( asyncLoad, isLocal ) );
		}

		private void GetGameObjectAsync( AsyncLoad loaded ) 
		{
			List<AsyncLoad> loadingAsyncs;
			// No queue entry means no load is in flight for this bundle, so nothing is delivered.
			if( !m_summarizeLoadingAsyncs.TryGetValue( loaded.assetBundleName, out loadingAsyncs ) )
			{
				 return;
			}

			foreach( AsyncLoad load in loadingAsyncs )
			{
				Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
				foreach( string prefabName in load.prefabNames )
				{
					if( string.IsNullOrEmpty( prefabName )  )
					{
						continue;
					}
					// Prefabs are instantiated only when a parent is set; without one the callback
					// receives an empty dictionary.
					if( load.parent != null )
					{
						GameObject go = GetGameObject( prefabName, load.parent, load.originalPosition );
						prefabs[prefabName] = go;
					}
				}
				SafePerform( load.callback, prefabs );
			}

			// Instances already exist, so unloading with false keeps them while dropping the
			// bundle and its cached prefabs.
			DeleteAssetBundle( loaded.assetBundleName , false );

			// Removing the key lets the next request for this bundle start a fresh load.
			m_summarizeLoadingAsyncs.Remove( loaded.assetBundleName );
		}

		private IEnumerator LoadGameObjectAsync( AsyncLoad asyncLoad, bool isLocal = false )
		{
			List<AsyncLoad> loadings;
			// A load for this bundle is already running; the request joins its queue and is served
			// when it finishes.
			if( m_summarizeLoadingAsyncs.TryGetValue ( asyncLoad.assetBundleName, out loadings ) )
			{
				loadings.Add( asyncLoad );
				m_summarizeLoadingAsyncs [asyncLoad.assetBundleName] = loadings;
				yield break;
			}

			// Only the first request's bundle name is used; GetGameObjectAsync serves every queued
			// request for that name.
			Callback loaded = delegate() {
				m_isLoadAsync = false;
				GetGameObjectAsync( asyncLoad );
			};

			m_isLoadAsync = true;

			List<string> preloadAssetBundles = AssetBundlePairs.GetAssetBundlePairs( asyncLoad.assetBundleName );

			// このアセットバンドルが終わるまで次の読み込み中断
			m_summarizeLoadingAsyncs.Add ( asyncLoad.assetBundleName, new List<AsyncLoad>{asyncLoad} );

			Load( preloadAssetBundles.ToArray(), new string[]{ asyncLoad.assetBundleName}, loaded, LoadedAssetBundle, isLocal, false );
		}

		public GameObject GetGameObject( string name, Vector3 position, Transform parent = null, bool originalPosition = false )
		{
			// Rotation is always identity. After SetParent the local position is set again, so
			// position ends up relative to the parent; with originalPosition the prefab's own
			// localPosition is used.
			GameObject src = GetPrefab( name );
			if( src == null )
			{
				return null;
			}

			if( originalPosition == true )
			{
				position = src.transform.localPosition;
			}

			GameObject go = (GameObject)Instantiate( src, position, Quaternion.identity );
			if( go == null )
			{
				return null;
			}

            if( parent != null )
            {
                go.transform.SetParent( parent );
            }

			go.transform.localPosition = position;

			return go;
        }

        public GameObject GetGameObject( string name, string assetBundleName )
        {
            return GetGameObject( name, assetBundleName, Vector3.zero, null, false );
        }

		public GameObject GetGameObject( string name, string assetBundleName, Vector3 position, Transform parent = null, bool originalPosition = false )
		{
			// Looks in the named bundle first, so a prefab existing in several bundles can be
			// taken from a specific one.
			GameObject src = GetPrefab( name, assetBundleName );
			if( src == null )
			{
				return null;
			}

			if( originalPosition == true )
			{
				position = src.transform.localPosition;
			}

			GameObject go = (GameObject)Instantiate( src, position, Quaternion.identity );
			if( go == null )
			{
				return null;
			}

			if( parent != null )
            {
                go.transform.SetParent( parent );
            }

			go.transform.localPosition = position;

			return go;
		}

        public GameObject GetPrefab(string name)
        {
            // Lowercasing matches the cache key format; the lookup order is the regular cache, the
            // common cache, then a full scan.
            name = name.ToLower();

            GameObject prefab;
            if ( ! m_prefabs.TryGetValue( name, out prefab) )
            {
                if( ! m_commonPrefabs.TryGetValue( name, out prefab ) )
                {
                    return GetPrefabFromAssetBundle(name);
                }
            }
            return prefab;
        }

		public GameObject GetPrefab( string name, string assetBundleName )
		{
			// アセットバンドルが読み込んで無い可能性がある
			AssetBundle assetBundle;
			// Loads straight from the named regular or common bundle without caching. Texture and
			// permanent bundles are not searched, and unknown bundles fall back to the name-only
			// lookup.
			string path = ("assets/" + name + ".prefab").ToLower();
			if ( m_assetBundles.TryGetValue( assetBundleName, out assetBundle) )
			{
				return assetBundle.LoadAsset<GameObject>(path);
			}
			if ( m_commonAssetBundles.TryGetValue( assetBundleName, out assetBundle) )
			{
				return assetBundle.LoadAsset<GameObject>(path);
			}
			return GetPrefab(name);
		}

        /// <summary>
        /// 毎回総なめになるので使わないでください。
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        GameObject GetPrefabFromAssetBundle( string name )
        {
            string path = "assets/" + name + ".prefab";

            // Regular bundles are scanned before common ones, and a hit is cached in the matching
            // prefab dictionary; a found path that is not a GameObject returns null without
            // caching.
            foreach (KeyValuePair<string, AssetBundle> item in m_assetBundles)
            {
                AssetBundle assetBundle = item.Value;
                
				string[] allAssetNames = assetBundle.GetAllAssetNames();
                foreach (string file in allAssetNames)
				{
                    if( path == file )
                    {
                        GameObject prefab = assetBundle.LoadAsset<GameObject>(path);
                        if( prefab != null )
                        {
                            m_prefabs[name] = prefab;
                        }
                        return prefab;
                    }
                }            
            }
            
            foreach (KeyValuePair<string, AssetBundle> item in m_commonAssetBundles)
            {
                AssetBundle assetBundle = item.Value;
                
                string[] allAssetNames = assetBundle.GetAllAssetNames();
                foreach (string file in allAssetNames)
                {
                    if( path == file )
                    {
                        GameObject prefab = assetBundle.LoadAsset<GameObject>(path);
                        if( prefab != null )
                        {
                            m_commonPrefabs[name] = prefab;
                        }
                        return prefab;
                    }
                }            
            }
            return null;         
        }

		public AudioClip GetAudioClip( string assetbundleName, string fileName )
        {
            AssetBundle assetbundle;
            // Only common bundles are searched; an asset of another type under that name makes the
            // cast throw.
            if( m_commonAssetBundles.TryGetValue( assetbundleName, out assetbundle) )
            {
                return (AudioClip)assetbundle.LoadAsset( fileName );
            }
            return null;         
		}

		/// <summary>
		/// Must be run as a coroutine by the caller; the callback gets null when the bundle is
		/// missing or the asset is not an AudioClip.
		/// </summary>
		public IEnumerator GetAudioClipAsync( string assetbundleName, string fileName, Action<AudioClip> callback )
		{
			AudioClip clip = null;

            AssetBundle assetbundle;
            if( m_commonAssetBundles.TryGetValue( assetbundleName, out assetbundle) )
            {
				var req = assetbundle.LoadAssetAsync( fileName );
				yield return req;
				clip = req.asset as AudioClip;
			}

			if( callback != null )
			{
				callback( clip );
			}
		}

		public Font GetFont( string assetbundleName, string fileName )
		{
            // Empty names return null before any lookup; for a found bundle every asset name is
            // written to the log before loading.
            if( string.IsNullOrEmpty( assetbundleName ) ||
                string.IsNullOrEmpty( fileName ) )
            {
				return null;
			}

            AssetBundle assetbundle;
            if( m_commonAssetBundles.TryGetValue( assetbundleName, out assetbundle) )
            {
                string[] allAssetNames = assetbundle.GetAllAssetNames();
                foreach (string file in allAssetNames)
				{
					Debug.Log( file );
				}
				
                return (Font)assetbundle.LoadAsset( fileName );
            }
            return null;         
		}

        public void DeletePrefabs( List<string> names )
        {
            foreach ( string name in names )
            {
                DeletePrefab( name );
            }
        }

        public void DeletePrefab(string name)
        {
            // Only the regular prefab cache is touched; common prefabs cannot be removed this way.
            name = name.ToLower();

            GameObject prefab;
            if (m_prefabs.TryGetValue(name, out prefab))
            {
                m_prefabs.Remove(name);   
            }

        }


        public void DeleteAssetBundle( string name, bool unloadAllLoadedObjects  )
        {
			AssetBundle assetBundle;
            if (m_assetBundles.TryGetValue(name, out assetBundle))
            {
				// With false, every cached prefab from this bundle is dropped first, so later
				// lookups cannot reach prefabs of an unloaded bundle; with true, Unload destroys
				// the loaded objects and the cache entries are left alone.
				if ( unloadAllLoadedObjects == false )
				{
					string[] allAssetNames = assetBundle.GetAllAssetNames();
					foreach (string file in allAssetNames)
					{
						DeletePrefab(file.Replace("assets/", string.Empty).Replace(".prefab", string.Empty));
					}
				}
				assetBundle.Unload( unloadAllLoadedObjects );
				m_assetBundles.Remove(name);
            }
		}

		public Sprite GetSprite(string name)
		{
			// Returns the first non-null sprite from the regular bundles, in dictionary
			// enumeration order, using the name exactly as given.
			foreach (KeyValuePair<string, AssetBundle> item in m_assetBundles)
			{
				Sprite sprite = item.Value.LoadAsset<Sprite>(name);
				if (sprite != null)
				{
					return sprite;
				}
			}
			return null;
		}
    }
}
