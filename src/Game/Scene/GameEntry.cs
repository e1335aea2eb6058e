/*
 * Runs the boot sequence. After a 1.8 s delay, Load sets up the device and starts several
 * independent initializations. Master data, then user data, then the common asset bundles load in
 * a chain, while achievement sign-in, Facebook setup and the logo animation each report on their
 * own. Each report sets a flag and calls Complete, so whichever of the four arrives last loads the
 * next scene. GotoNextScene activates that scene 1.5 s after the splash finish animation is
 * re-enabled.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using Core;
using UnityEngine;
using Game.Common;
using Game.Model;
using Game.VO;
using static Game.Common.Definitions;
using Game.Assets;


namespace Game.Scene
{
	public class GameEntry : BaseScene
	{
		[SerializeField] private Animator m_splashAnimation;
		[SerializeField] private GameObject m_titleLogoJ;
		[SerializeField] private GameObject m_titleLogoW;
		private float m_initFacebookTime;
		private bool m_loadedAssetBundle;
		private bool m_initializedAchievement;
		private bool m_initializedFacebook;
		private bool m_finishedLogoAnimation;
		private AsyncOperation m_nextScene;
		/// <summary>
		/// Static, so a name written by LoadNextScene stays for later reads in the same run.
		/// </summary>
		public static string LOAD_SCENE_NAME = "Title";
		
		private struct CopyFile
		{
			public string originalFileName;
			public string generateFileName;
			
			public CopyFile(string original, string generate)
			{
				originalFileName = original;
				generateFileName = generate;
			}
		}
		
		/// <summary>
		/// CopyStreamingAssetsFiles copies these entries in list order, and each file finishes
		/// before the next one starts.
		/// </summary>
		private static readonly List<CopyFile> COPY_STREAMING_ASSET_FILES = new List<CopyFile>();
		
		protected override void Initialize()
		{
			// With isJ false, the J logo is hidden and the W logo is shown.
			bool isJ = false;
			SetActive(m_titleLogoJ, isJ);
			SetActive(m_titleLogoW, !isJ);
			DelayAndRun(1.8f, Load, true);
		}
		
		protected override void UpdateChildScene()
		{
		}

		/// <summary>
		/// Sets the logo flag and also disables the splash Animator, which
		/// PlaySplashFinishAnimation re-enables later.
		/// </summary>
		public void FinishedJalrirenFadeAnimation() {
			m_splashAnimation.enabled = false;
			FinishedLogoAnimation();
		}
		
		//読み込み開始
		private void Load()
		{
			//スリープしないように
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
			// multitouchを無効化
			Input.multiTouchEnabled = false;
			//アセットバンドルのキャッシュサイズを100MBに制限する
			Caching.maximumAvailableDiskSpace = 104857600;
			
			//SmartBeat計測を有効にするか判断と計測時の処理初期化
			InitSmartBeat();
			//Everyplayの初期化
			SetupEveryplay();
			// 104857600 is 100 × 1024 × 1024 bytes. Of the work started below, only the master
			// chain (ending at the asset bundles), achievement sign-in and Facebook setup report
			// to Complete; the other calls are not waited for.
			MessagingManager.getInstance.Initialize();
			//AdMobのリクエスト初期化
			AdMobManager.getInstance.RequestInterstitial();
			AdMobManager.getInstance.RequestRewardBasedVideo();
			//マスターデータのロード
			LoadMasters();
			//アチーブメントの初期化
			InitAchievement();
			//フェイスブックの初期化
			InitFacebook();
			//広告の初期化
			AdProxy.Init();
		}
		
		/// <summary>
		/// The draw happens once. The seed is the current Unix time modulo 10000 (a time ending in
		/// 12345 gives 2345), Next(10) returns 0 to 9, and only 9 marks the user, about one in ten.
		/// JudgedSmartBeatUser stops the draw from repeating on later launches, and the manager
		/// starts only for marked users.
		/// </summary>
		private void InitSmartBeat()
		{
			//もし、未判定ユーザーなら
			if(!GamePrefs.GetBoolFromPlayerPrefs("JudgedSmartBeatUser", false))
			{
				//現在日時
				long tempTime = Core.Utils.GetNowUnixTime() % 10000;
				//現時刻からseedを作成
				System.Random random = new System.Random((int)tempTime);
				//判定用に0から9の乱数
				int tempNum = random.Next(10);
				//9が出たら、SmartBeat計測対象ユーザーに登録
				GamePrefs.SetBoolFromPlayerPrefs("SmartBeatUser", tempNum == 9);
				//ユーザー判定済みに更新
				GamePrefs.SetBoolFromPlayerPrefs("JudgedSmartBeatUser", true);
			}
			//SmartBeat計測をしないプレイヤーは処理実行しない
			if(GamePrefs.GetBoolFromPlayerPrefs("SmartBeatUser", false))
			{
				//SmartBeat計測をするプレイヤー限定処理
				Core.SmartBeatManager.getInstance.Initialize();
			}
		}
		
		/// <summary>
		/// The flag is cleared before Authenticate, so only the first launch signs in; later
		/// launches report done right away. Both success and failure set the flag, so boot does not
		/// wait on the sign-in result.
		/// </summary>
		private void InitAchievement()
		{
			//初回起動時だけ
			bool isInitialActivation = GamePrefs.GetBool("UserSettingKeys.INITIAL_ACTIVATION", true);
			if(!isInitialActivation)
			{
				InitializedAchievement();
				return;
			}
			//フラグを変更して保存してから認証を行う
			GamePrefs.SetBool("UserSettingKeys.INITIAL_ACTIVATION", false);
			AchievementManager.getInstance.Authenticate(
				(bool result) => { InitializedAchievement(); });			
		}

		private void InitFacebook()
		{
			m_initFacebookTime = Time.realtimeSinceStartup;
			// When setup completes, OnInitCompleteFacebook records the app activation and sets the
			// Facebook flag.
			Facebook.Unity.FB.Init(OnInitCompleteFacebook, OnHideUnity);
		}

		private void OnInitCompleteFacebook()
		{
			// アプリの起動を記録
			Facebook.Unity.FB.ActivateApp();
			
			InitializedFacebook();
		}
		
		private void OnHideUnity(bool isGameShown)
		{
		}
		
		private void SetupEveryplay()
		{
			//Everyplayの録画サポートが終ったところでReadyForRecordingデリゲートが呼ばれます
			Everyplay.ReadyForRecording += OnReadyForRecordingEveryplay;
			Everyplay.Initialize();
		}
		
		/// <summary>
		/// The handler removes itself on its first call, so it runs at most once for each
		/// subscription.
		/// </summary>
		private void OnReadyForRecordingEveryplay(bool isSupported)
		{
			//Everyplayのイベントを解除します(複数登録を回避）
			Everyplay.ReadyForRecording -= OnReadyForRecordingEveryplay;
		}
		
		/// <summary>
		/// Copies the listed files one after another and then starts the master load.
		/// </summary>
		private IEnumerator CopyStreamingAssetsFiles()
		{
			//コピー実行
			foreach (var param in COPY_STREAMING_ASSET_FILES)
			{
				yield return StartCoroutine(CopyStreamingAssetsFile(param.originalFileName, param.generateFileName));
			}
		
			LoadMasters();
		}
		
		//ファイルコピー
		private IEnumerator CopyStreamingAssetsFile(string original, string copy)
		{
			string originalPath = Path.Combine(Application.streamingAssetsPath, original);
			string copyPath = Path.Combine(Core.UnityUtils.GetPersistentDataPath(), copy);
			if (!File.Exists(copyPath))
			{
				// Creates each directory on the path except the last segment, which is the file
				// name. For "/data/app/files/a.txt", the split gives five parts: the first creates
				// "/", then "/data", then "/data/app", then "/data/app/files", and the loop stops
				// before "a.txt". Each directory is followed by a one-frame wait.
				string currentPath = string.Empty;
				string[] dirs = copyPath.Split('/');
				int index = 1;
				foreach (string dir in dirs)
				{
					if (index == dirs.Length)
					{
						break;
					}
					string currentDir = (index == 1) ? dir + "/" : Path.Combine(currentPath, dir);
					if (!Directory.Exists(currentDir))
					{
						Directory.CreateDirectory(currentDir);
					}
					currentPath = currentDir;
					index++;
					yield return null;
				}
				// Reads the source from the streaming assets path and checks it once per frame
				// until it is done.
				WWW www = new WWW(originalPath);
				while (!www.isDone)
				{
					yield return null;
				}
				if (string.IsNullOrEmpty(www.error))
				{
				}
			}
		}
		
		//マスターデータの初期化
		private void LoadMasters()
		{
			// The version check runs first, so a new app version clears the downloaded-masters
			// flag before the masters load.
			InitializeVersionUpParams();
		
			MasterProxy masterProxy = RootProxy.GetInstance.GetMasterProxy();
			StartCoroutine(masterProxy.LoadOriginMasters(LoadUser));
		}
		
		//アップデート判定
		private void InitializeVersionUpParams()
		{
			//プロジェクトバージョン
			string nowVersion = Application.version;
			//保存バージョン
			string savedVersion = GamePrefs.GetString("UserSettingKeys.SAVED_VERSION", string.Empty);
		
			//同じバージョンなら何もしない
			if(nowVersion == savedVersion)
			{
				return;
			}
			//バージョンが変わったら、マスターを再ダウンロードする。
			GamePrefs.SetBool("UserSettingKeys.DOWNLOADED_MASTERS", false);
		
			//すぐ上書きする
			GamePrefs.SetString("UserSettingKeys.SAVED_VERSION", nowVersion);
		}
		
		//ユーザー情報の取得
		private void LoadUser()
		{

			//ユーザー情報ロード
			UserProxy userProxy = RootProxy.GetInstance.GetUserProxy();
			userProxy.LoadUser();
				
			// User data loads synchronously before the asset bundle load starts. The home masters
			// are handed to a ThreadManager and do not hold up Complete.
			LoadCommonAssets();
			LoadHomeMasters();
		}
		
		private void LoadHomeMasters()
		{
			// ホームの素材を先にDLしてしまう
			MasterProxy masterProxy = RootProxy.GetInstance.GetMasterProxy();
			ThreadManager manager = ThreadManager.Create();
			manager.AddCallbacks(masterProxy.GetHomeMasters());
		}
		
		//ショップごとの所持ボールやステージを使うからロードするタイミング上がめちゃくちゃ大事。
		private void LoadShopProgress()
		{
			//ショップ情報の取得
			RootProxy.GetInstance.GetUserProxy().LoadShopProgressDatas(LoadCommonAssets);
		}
		
		//リソース割り当て
		private void LoadCommonAssets()
		{
			AssetBundlesStorehouse.GetInstance.LoadCommonAssetBundles(LoadedAssetBundle);
		}

		private void FinishedLogoAnimation()
		{
			m_finishedLogoAnimation = true;
			Complete();
		}

		private void InitializedFacebook()
		{
			m_initializedFacebook = true;
			Complete();
		}

		private void InitializedAchievement()
		{
			m_initializedAchievement = true;
			Complete();
		}

		private void LoadedAssetBundle()
		{
			m_loadedAssetBundle = true;
			Complete();
		}	

		/// <summary>
		/// If, for example, Facebook finishes last, the other three flags are already true, so its
		/// call passes this check and the next scene loads.
		/// </summary>
		private void Complete()
		{
			if (!(m_loadedAssetBundle && m_initializedAchievement && m_initializedFacebook && m_finishedLogoAnimation))
			{
				return;
			}

			LoadNextScene();
		}

		private void LoadNextScene()
		{
			//初期化がすんでいない場合、Titleに遷移する。
			UserProxy userProxy = RootProxy.GetInstance.GetUserProxy();
			UserVO userVO = userProxy.GetUser();
			// A user with no UUID goes to the title scene; otherwise the scene named in
			// LOAD_SCENE_NAME loads, which is "Title" by default.
			if (string.IsNullOrEmpty(userVO.GetUUID()))
			{
				LOAD_SCENE_NAME = SCENE_NAME_TITLE;
			}
			
			LoadScene (LOAD_SCENE_NAME, LoadedNextScene);
		}

		private void LoadedNextScene(AsyncOperation async)
		{
			m_nextScene = async;
			PlaySplashFinishAnimation();
		}
		
		private void PlaySplashFinishAnimation()
		{
			if (m_splashAnimation != null)
			{
				m_splashAnimation.enabled = true;
				// The splash Animator is re-enabled, and 1.5 s later GotoNextScene lets the loaded
				// scene activate.
				DelayAndRun(1.5f, GotoNextScene, true);
			}
		}

		private void GotoNextScene()
		{
			if (m_nextScene != null)
			{
				m_nextScene.allowSceneActivation = true;
			}
		}
	}
}
