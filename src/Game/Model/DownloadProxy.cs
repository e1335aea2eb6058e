using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using UnityEngine.Networking;
using System.Collections.Generic;
using Game.Common;
using Game.Assets;
using Game.Scene;
using Core;
using System.Linq;

namespace Game.Model
{
	public class DownloadProxy : MyMonoBehaviour {
		private static readonly string ASSET_VERSIONS = "DownloadProxy.ASSET_VERSIONS";
		private static readonly int DOWNLOADER_MAX = 16;

		static private int s_totalDownloadingCounter = 0;
		static private bool s_canLoadAssetVersions = true;
		static private List<DownloadProxy> s_downloadProxies = new List<DownloadProxy> ();

    public static List<TargetAssetBundleInfo> s_assetbundles = new List<TargetAssetBundleInfo>();
		static private int s_assetVersion = 0;
		static private int s_resourceVersion = 0;
		static private bool s_loadAssetMasters = false;
		static private bool s_loadedAssetMasters = false;

		private ApiLoader m_loader;
		private LocalDataBuilder m_builder;
		private Dictionary<string,TargetAssetBundleInfo> m_assetBundleVersions = new Dictionary<string, TargetAssetBundleInfo>();
		private int m_downloadCounter;
		private int m_totalDownload;
		private MyMonoBehaviour.Callback m_onFinished;
		private Action<AssetBundle, string> m_loadedHandler;
		private bool m_checkCrc = true;
		private bool m_loading;
		private Action<string> m_onError;

		public DownloadProxy()
		{
			m_builder = LocalDataBuilder.GetInstance();
			foreach( TargetAssetBundleInfo data in m_builder.LoadDatas<TargetAssetBundleInfo>() ) {
				if( data.name == null ) {
					continue;
				}
				m_assetBundleVersions.Add( data.name, data );
			}
			s_downloadProxies.Add( this );
		}
		public void SetOnFinished( MyMonoBehaviour.Callback value )
		{
			m_onFinished = value;
		}
		public MyMonoBehaviour.Callback GetOnFinished()
		{
			return m_onFinished;
		}
		public void SetOnError( Action<string> v )
		{
			m_onError = v;
		}

    public struct TargetAssetBundleInfo
    {
      public string name;
      public int version;
      public string crc;
      public string children;

      public TargetAssetBundleInfo(string name, int version, string crc, string children)
      {
        this.name = name;
        this.version = version;
        this.crc = crc;
        this.children = children;
      }
    }

		public struct TargetAssetBundleInfos {
			public TargetAssetBundleInfo[] assets_masters;
			public int assets_version;
			public int resource_version;
		}

		~DownloadProxy()
		{
			s_downloadProxies.Remove( this );
		}
		void Awake()
		{
			m_loader = ApiLoader.GetInstance();
		}

		public void OnLoading()
		{
			m_loading = true;
		}

		public void FinishedLoading()
		{
			m_loading = false;
		}
		
		public bool IsLoading()
		{
			return m_loading;
		}
		
		public void Dispose()
		{
		}
		public float GetDownloadRate()
		{
			if( m_totalDownload == 0 ) {
				return 0f;
			}
			return (float)m_downloadCounter / (float)m_totalDownload;
		}
		public int GetTotalDownloadCount()
		{
			return m_totalDownload;
		}
		public int GetDownloadCount()
		{
			return m_downloadCounter;
		}
		/**
		 * 全アセットバンドルをダウンロードする
		 */
		public void StartDownloadAllAssetBundles( MyMonoBehaviour.Callback finish, Action<AssetBundle, string> success )
		{
			string[] preloadAssetBundleNames = new string[]{};

			string[] assetBundleNames = new string[s_assetbundles.Count];
			int i = 0;
			foreach( var asset in s_assetbundles ) {
				assetBundleNames[i] = asset.name;
				i++;
			}
			m_loadedHandler = success;
			StartCoroutine( DownloadAssetBundles( preloadAssetBundleNames, assetBundleNames, finish ) );
		}

		public void StartDownloadAssetBundles( string[] preloadAssetBundleNames, string[] assetBundleNames, MyMonoBehaviour.Callback finish, Action<AssetBundle, string> success, bool isStreaming, bool checkCrc )
		{
			m_loadedHandler = success;
			m_checkCrc = checkCrc;

			if( isStreaming ) {
				StartCoroutine( LoadStreamingAssetBundles( preloadAssetBundleNames, assetBundleNames, finish ) );
			}else{
				if(m_checkCrc){
					StartCoroutine( DownloadAssetBundles( GetPreloadAssetBundleNames( assetBundleNames, isStreaming ), assetBundleNames, finish ) );
				}else{
					StartCoroutine( DownloadAssetBundles( new string[]{}, assetBundleNames, finish ) );
				}
			}
		}
		private string[] GetPreloadAssetBundleNames( string[] assetBundleNames, bool isStreaming )
		{
			List<string> result = new List<string>();
			foreach( string assetBundleName in assetBundleNames ) {
				result.AddRange( new List<string>( GetPreloadAssetBundleNames( assetBundleName, isStreaming ) ) );
			}
			return Core.Utils.Unique<string>( result ).ToArray();
		}
		private string[] GetPreloadAssetBundleNames( string assetBundleName, bool isStreaming )
		{
			TargetAssetBundleInfo info = GetTargetAssetBundleInfo( assetBundleName, isStreaming );
			if( info.children == null ) {
				return new string[]{};
			}
			return info.children.Split(',');
		}

		public void GetTargetAssetBundles( MyMonoBehaviour.Callback callback )
		{
			if( s_loadAssetMasters ) {
				StartCoroutine( WaitLoadAssetBundleList(callback) );
				return;
			}
			s_loadAssetMasters = true;
			StartCoroutine( LoadAssetBundleList( delegate() {
				s_loadAssetMasters = false;
				SafePerform( callback );
			} ) );
		}
		private IEnumerator WaitLoadAssetBundleList( MyMonoBehaviour.Callback callback )
		{
			while( s_loadAssetMasters ) {
				yield return null;
			}
			SafePerform( callback );
		}
		static public void UpdatedAssetBundles()
		{
			s_assetbundles.Clear();
		}
		IEnumerator LoadAssetBundleList(MyMonoBehaviour.Callback callback)
		{
			if( s_assetbundles.Count > 0 ) {
				SafePerform( callback );
				yield break;
			}
			s_loadedAssetMasters = false;
			if( ! UnityUtils.IsOnline() ) {
				var versionBytes = GamePrefs.GetByteArray( ASSET_VERSIONS );
				if(versionBytes.Length <= 0) {
					s_canLoadAssetVersions = false;
					SafePerform( callback );
					yield break;
				}else{
					CreateAssetBundleVersions(versionBytes);
					s_canLoadAssetVersions = true;
					SafePerform( callback );
					yield break;
				}
			}
			var load = StartCoroutine( m_loader.LoadWithCoroutine( "/api/masters/assets_masters", null, delegate(byte[] bytes) {
				GamePrefs.SetByteArray( ASSET_VERSIONS, bytes );
				CreateAssetBundleVersions(bytes);
				s_canLoadAssetVersions = true;
				UnityEngine.Caching.CleanCache();
				s_loadedAssetMasters = true;
				SafePerform( callback );
			}, delegate(UnityWebRequest www) {
				s_canLoadAssetVersions = false;
				SafePerform( callback );
			} ) );
			yield return load;
		}

		static public int GetResourceVersion()
		{
			return s_resourceVersion;
		}
		static public string GetResourceVersionToString()
		{
			return s_resourceVersion.ToString();
		}

		/**
		 * 受け取ったデータからassetバンドルの情報を作る
		 */
		private void CreateAssetBundleVersions( byte[] bytes )
		{
			var infos = BaseProxy.ParseVO<TargetAssetBundleInfos>( bytes, false );
			s_assetVersion = infos.assets_version;
			s_resourceVersion = infos.resource_version;
      s_assetbundles = new List<TargetAssetBundleInfo>(infos.assets_masters);
		}
		static public int GetCurrentAssetVersion()
		{
			return s_assetVersion;
		}
		static public List<string> GetAssetBundleNames()
		{
			List<string> result = new List<string>();
			foreach (var item in s_assetbundles) {
      	result.Add(item.name);
			}
			return result;
		}
		private void CheckAssetVersion( string version )
		{
			GamePrefs.SetString( "asset_version_num", version );
		}

		/**
		 * アセットバンドルの情報を返す
		 */
		private TargetAssetBundleInfo GetTargetAssetBundleInfo( string assetBundleName, bool isStreaming )
		{
			if( isStreaming || ! s_canLoadAssetVersions || ! m_checkCrc ) {
        return new TargetAssetBundleInfo(assetBundleName, 1, "0", String.Empty);
			}
			return s_assetbundles.FirstOrDefault(v => v.name == assetBundleName);
		}

		/**
		 * アセットバンドルを読み込むIEnumerator
		 */
        private IEnumerator LoadAssetBundles(string[] assetBundleNames, Action<AssetBundle, string> downloadSuccess, int finishDownloadCountNum, bool isStreaming)
        {
            List<AssetBundleDownloader> downloaders = new List<AssetBundleDownloader>();

			foreach( string assetBundleName in assetBundleNames ) {
                TargetAssetBundleInfo info = GetTargetAssetBundleInfo( assetBundleName, isStreaming );
				if( ! isStreaming && m_checkCrc && string.IsNullOrEmpty( info.name ) ) {
					m_downloadCounter++;
                    continue;
				}
				while( true ) {
					if( s_totalDownloadingCounter < DOWNLOADER_MAX ) {
						s_totalDownloadingCounter++;
						yield return null;
						break;
					}
					yield return null;
				}

				// AssetBundleLoaderを生成
				AssetBundleDownloader loader = AssetBundleDownloader.Create();
				downloaders.Add( loader );

				// ロード開始
				DownloadAssetBundle( loader, info, downloadSuccess, isStreaming );
			}
			while( true ) {
				if( finishDownloadCountNum <= m_downloadCounter ) {
					break;
				}
				yield return null;
			}
			DeleteDownloaders( downloaders );
		}

		/**
		 * StreamingAssetsからアセットバンドルを読み込むIEnumerator
		 */
		private IEnumerator LoadStreamingAssetBundles( string[] preloadAssetBundleNames, string[] assetBundleNames, MyMonoBehaviour.Callback finish )
		{
			m_totalDownload = preloadAssetBundleNames.Length + assetBundleNames.Length;
			m_downloadCounter = 0;

			// load成功時の処理
			Action<AssetBundle, string> downloadSuccess = delegate(AssetBundle assetBundle, string assetName)
			{
				DownloadSuccess( assetBundle, assetName );
			};
			yield return StartCoroutine( LoadAssetBundles( preloadAssetBundleNames, downloadSuccess, preloadAssetBundleNames.Length, true ) );
			yield return StartCoroutine( LoadAssetBundles( assetBundleNames, downloadSuccess, m_totalDownload, true ) );
			
			SafePerform( finish );
		}

		/**
		 * ダウンロードIEnumerator
		 */
		private IEnumerator DownloadAssetBundles( string[] preloadAssetBundleNames, string[] assetBundleNames, MyMonoBehaviour.Callback finish )
		{
			m_totalDownload = preloadAssetBundleNames.Length + assetBundleNames.Length;
			m_downloadCounter = 0;

			// load成功時の処理
			Action<AssetBundle, string> downloadSuccess = delegate(AssetBundle assetBundle, string assetName)
			{
				DownloadSuccess( assetBundle, assetName );
			};
			if( preloadAssetBundleNames.Length > 0 ) {
				yield return StartCoroutine( LoadAssetBundles( preloadAssetBundleNames, downloadSuccess, preloadAssetBundleNames.Length, false ) );
			}
			yield return StartCoroutine( LoadAssetBundles( assetBundleNames, downloadSuccess, m_totalDownload, false ) );
			
			// 終了処理
			SafePerform( finish );
		}

		/**
		 * AssetBundleLoaderをDestroyする
		 */
		private void DeleteDownloaders( List<AssetBundleDownloader> downloaders )
		{
			foreach( AssetBundleDownloader downloader in downloaders ) {
				downloader.Dispose();
			}
			downloaders.Clear();
		}

		/**
		 * loadでのエラーが404エラーか
		 */
		private bool IsLoadingError( UnityWebRequest www )
		{
			if( www.responseCode == 404 ) {
				return true;
			}
			return false;
		}
		/**
		 * loadでのエラー
		 */
		private void Error( UnityWebRequest www, AssetBundleDownloader downloader )
		{
			if( www == null ) {
				return;
			}
			if( IsLoadingError( www ) ) {
				m_downloadCounter ++;
				s_totalDownloadingCounter --;
				return;
			}
			OfflineAlert( downloader );
		}
		
		/**
		 * ファイルのパスを取得
		 */
		private string GetFilePath( TargetAssetBundleInfo targetAssetBundleInfo, bool isStreaming )
		{
			string filePath = string.Empty;
			if( isStreaming ) {
				filePath = Path.Combine( Application.streamingAssetsPath, "Assets/" );
			} else {
				filePath = RootProxy.CdnServerHost + "/Assets/";
			}
			#if UNITY_IPHONE
			filePath += "iOS";
			#elif UNITY_ANDROID
			filePath += "Android";
			#elif UNITY_EDITOR_OSX
			filePath += "iOS";
			#else
			filePath += "Android";
			#endif
			if( ! isStreaming ) {
				filePath += "/" + s_assetVersion;
			}
			return filePath;
		}
		/**
		 * アセットバンドルのセーブパス
		 */
		static public string GetDownlodFileSavePath()
		{
			return Path.Combine( UnityUtils.GetPersistentDataPath(), "Assets/" );
		}

		/**
		 * アセット一括ダウンロード
		 */
		public int LoadAllAssetbundles(MyMonoBehaviour.Callback allComplete, MyMonoBehaviour.Callback oneComplete, string[] excludeAssetbundles)
		{
			var needsDownloads = new List<string> ();
			var medalQueue1 = new List<string>();
			var medalQueue2 = new List<string>();
			var medalQueue3 = new List<string>();
			var medalQueue4 = new List<string>();
			var count = 0;
			foreach( string name in GetAssetBundleNames() ) {
				var assetBundleName = name;
				var isExcluded = false;
				foreach( string v in excludeAssetbundles ) {
					if( v == assetBundleName ) {
						isExcluded = true;
						break;
					}
				}
				if( assetBundleName.IndexOf("japanese_special_stage") != -1 ) {
					continue;
				}
				if( isExcluded ) {
					continue;
				}
      			var info = s_assetbundles.FirstOrDefault(v => v.name == assetBundleName);
				if( IsLoaded( info.name, info.version ) ) {
					continue;
				}
				count ++;
				if( assetBundleName.IndexOf("gallery/medals") == -1) {
					needsDownloads.Add( assetBundleName );
				}else if( medalQueue1.Count == medalQueue2.Count ) {
					medalQueue1.Add( assetBundleName );
				}else if( medalQueue2.Count == medalQueue3.Count ) {
					if( medalQueue3.Count == medalQueue4.Count ) {
						medalQueue4.Add( assetBundleName );
					}else{
						medalQueue3.Add( assetBundleName );
					}
				}else{
					medalQueue2.Add( assetBundleName );
				}
			}
			
			m_loadedAssetbundleCounter = 0;
			StartCoroutine( RunLoadAllAssetbundles(allComplete, oneComplete, medalQueue1 ) );
			StartCoroutine( RunLoadAllAssetbundles(allComplete, oneComplete, medalQueue2 ) );
			StartCoroutine( RunLoadAllAssetbundles(allComplete, oneComplete, medalQueue3 ) );
			StartCoroutine( RunLoadAllAssetbundles(allComplete, oneComplete, medalQueue4 ) );
			StartCoroutine( RunLoadAllAssetbundles(allComplete, oneComplete, needsDownloads ) );
			return count;
		}
		private IEnumerator RunLoadAllAssetbundles(MyMonoBehaviour.Callback allComplete, MyMonoBehaviour.Callback oneComplete, List<string> loadAssetBundleNames)
		{
			int downloadCounter = 0;
			int downloadMaxNum = DOWNLOADER_MAX;

			var downloaders = new List<AssetBundleDownloader>();
			foreach( var loadAssetBundleName in loadAssetBundleNames ) {
				while( true ) {
					int i = 0;
					while( i < downloaders.Count ) {
						AssetBundleDownloader loader = downloaders[i];
						if( loader != null ) {
							if( loader.IsFree() ) {
                                loader.Dispose();
                                downloaders.Remove(loader);
							}
						}
						i ++;
					}
					if( downloadCounter < downloadMaxNum ) {
						break;
					}
					yield return null;
				}

      			var info = GetTargetAssetBundleInfo( loadAssetBundleName, false );
				if( string.IsNullOrEmpty( info.name ) ) {
					continue;
				}

				AssetBundleDownloader downloader = AssetBundleDownloader.Create();
				downloaders.Add( downloader );
				downloadCounter ++;
				Action<AssetBundle, string> success = delegate(AssetBundle bundels, string name)
				{
					downloadCounter --;
					SaveLoadedInfo( name );
					SafePerform( oneComplete );
				};
				DownloadAssetBundle( downloader, info, success, false, false );
				yield return null;
			}
			while( true ) {
				if( downloaders.Count <= 0 ) {
					break;
				}
				int i = 0;
				while( i < downloaders.Count ) {
					AssetBundleDownloader loader = downloaders[i];
					if( loader != null ) {
						if( loader.IsFree() ) {
              loader.Dispose();
              downloaders.Remove(loader);
						}
					}
					i ++;
				}
				yield return null;
			}

			LoadedAllAssetbundles( allComplete );
		}
		int m_loadedAssetbundleCounter;



		private void LoadedAllAssetbundles( MyMonoBehaviour.Callback allComplete )
		{
			m_loadedAssetbundleCounter ++;
			if( m_loadedAssetbundleCounter < 5 ) {
				return;
			}
			SafePerform( allComplete );
		}
		private void DownloadAssetBundle( AssetBundleDownloader downloader, TargetAssetBundleInfo targetAssetBundleInfo, Action<AssetBundle, string> success, bool isStreaming, bool downloadAndLoad = true )
		{
			AssetBundleDownloader.Param param = new AssetBundleDownloader.Param();
			bool isLoaded = IsLoaded( targetAssetBundleInfo.name, targetAssetBundleInfo.version );
			if( isLoaded && downloadAndLoad == false ) {
				Debug.Log("ダウンロード済み => "+targetAssetBundleInfo.name);
				SafePerform( success, null, targetAssetBundleInfo.name );
				return;
			}

			param.path = GetFilePath( targetAssetBundleInfo, isStreaming );
			param.localPath = GetDownlodFileSavePath();
			param.name = targetAssetBundleInfo.name;
			param.success = success;
			param.timeout = OfflineAlert;
			param.error = Error;
			param.offline = OfflineAlert;
			param.version = targetAssetBundleInfo.version;
			param.isStreaming = isStreaming;
			param.crc = isStreaming ? GetCommonAssetCrc( targetAssetBundleInfo.name ) : targetAssetBundleInfo.crc;
			param.isLoaded = isLoaded;
			param.tryCounter = 0;
			param.isLoadedAssetMasters = s_loadedAssetMasters;
			if(! m_checkCrc) {
				param.isLoadedAssetMasters = false;
			}
			param.isDownloadAndLoad = downloadAndLoad;
			downloader.SetParams( param );
            downloader.StartDownload();
		}
		/**
		 * オフライン処理
		 */
		private void OfflineAlert(AssetBundleDownloader downloader)
		{
			if( downloader.IsRangeToTry() ) {
				downloader.Retry();
				return;
			}

			if( downloader.GetFileName() != LocalizeText.GetFontAssetbundleName() ) {
				BaseScene.GameDataDownloadFailed();
				AssetBundleDownloader.DestroyAllDownloader();
				s_totalDownloadingCounter = 0;
				StopAllCoroutines();
				return;
			}
			SafePerform( m_onError, downloader.GetFileName() );
		}
		/**
		 * Cssのアセットは静的に取得
		 */
		private string GetCommonAssetCrc( string assetName )
		{
			foreach( var asset in CommonAssetsCrc.COMMON_CRCS ) {
				if( asset.Key == assetName ) {
					return asset.Value.ToString();
				}
			}
			return "0";
		}
		/**
		 * アセットがダウンロード済みか確認する
		 */
		private bool IsLoaded( string assetName, int version )
		{
			if( !UnityUtils.IsOnline() ) {
				return true;
			}
			if( ! s_loadedAssetMasters ) {
				return true;
			}
			TargetAssetBundleInfo targetAssetBundleInfo;
			if( ! m_assetBundleVersions.TryGetValue( assetName, out targetAssetBundleInfo ) ) {
				return false;
			}
			return targetAssetBundleInfo.version == version;
		}

		/**
		 * ダウンロード情報を保存
		 */
		private void SaveLoadedInfo( TargetAssetBundleInfo targetAssetBundleInfo )
		{
			TargetAssetBundleInfo targetAssetBundle;
			if( ! m_assetBundleVersions.TryGetValue( targetAssetBundleInfo.name, out targetAssetBundle ) ) {
				m_assetBundleVersions.Add( targetAssetBundleInfo.name, targetAssetBundleInfo );
			}else{
				m_assetBundleVersions[ targetAssetBundleInfo.name ] = targetAssetBundleInfo;
			}
		}
		private void SaveLoadedInfo( string assetName )
		{
			var targetAssetBundleInfo = s_assetbundles.FirstOrDefault(v => v.name == assetName);
			if( !string.IsNullOrEmpty( targetAssetBundleInfo.name ) ) {
				m_builder.SaveData( targetAssetBundleInfo, false );
				SaveLoadedInfo( targetAssetBundleInfo );
			}
		}
		/**
		 * ダウンロード終了
		 */
		private void DownloadSuccess( AssetBundle assetBundle, string assetName )
		{
			if( m_loadedHandler != null ) {
				m_loadedHandler( assetBundle, assetName );
			}
			m_downloadCounter ++;
			s_totalDownloadingCounter --;
			SaveLoadedInfo( assetName );
		}
		/**
		 * アセットをすべて消す
		 */
		static public void DeleteAssetBundles( MyMonoBehaviour.Callback callback )
		{
			var path = Path.Combine( UnityUtils.GetPersistentDataPath(), "Assets/" );
			foreach( DownloadProxy proxy in s_downloadProxies ) {
				proxy.m_assetBundleVersions.Clear();
			}
			LocalDataBuilder localDataBuilder = LocalDataBuilder.GetInstance();
			localDataBuilder.DeleteAllRecords<TargetAssetBundleInfo>();
			GamePrefs.SetByteArray( ASSET_VERSIONS, new byte[]{} );
			s_assetbundles.Clear();
			Core.Utils.DeleteAllFilesAndDirectoies( path, new string[]{
				"font"
			} );

			AssetBundlesStorehouse commonAssetBundleStorehouse = AssetBundlesStorehouse.GetInstance;
			commonAssetBundleStorehouse.ResetCommonBundles();
			commonAssetBundleStorehouse.LoadCommonAssetBundles( callback );
		}
	}
}
