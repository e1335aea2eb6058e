/*
 * Reloads the stage: master data and stage assets load in parallel, and the stage scene is
 * activated only after both are done. The master path hands a list of actions to
 * Model.ThreadManager; its last action sets m_isLoadedMaster, which a coroutine polls each frame.
 * The asset path loads the shop's asset bundles, then loads the stage scene and keeps its
 * AsyncOperation. Each path calls OnPreloadComplete once, and the second call flips
 * allowSceneActivation.
 */
namespace Game.Scene
{

	public class ReloadStage : BaseScene
	{
		/// <summary>
		/// 次のScene確保用のAsync
		/// </summary>
		private UnityEngine.AsyncOperation m_nextSceneAsync;

		/// <summary>
		/// プリロードのカウンター
		/// </summary>
		private int m_preloadCounter;

		/// <summary>
		/// マスタデータのロードが完了しているか
		/// </summary>
		private bool m_isLoadedMaster;

		/// <summary>
		/// 初期化処理
		/// </summary>
		protected override void Initialize()
		{
			// カウンターの初期化
			m_preloadCounter = 0;

			// With no loading screen up, one is shown with stage tips and assets load only after
			// its close animation; with one already up, assets load at once.
			if (Loading.GetCurrentSource() == null) {
				ShowLoading(true, GetStageTipsScene());
				Loading loading = Loading.GetCurrentSource();
				if (loading != null) {
					loading.CloseAnimation(LoadAssets);
				}
			} else {
				// アセットの読み込み開始
				LoadAssets();
			}

			// ロード画面表示
			ShowNowLoading(true);

			// マスタデータの読み込み開始
			LoadMasters();
		}

		/// <summary>
		/// マスタデータの読み込みを行う
		/// </summary>
		private void LoadMasters()
		{
			// 読み込み完了を監視
			StartCoroutine(MonitoringLoadedMaster());

			// LoadedMasters comes after the two loading actions in the list, so the flag it sets
			// marks the end of the whole list.
			Model.CookingProxy cookingProxy = Model.CookingProxy.GetInstance;
			// マスタデータ読み込み終了 -> 読み込み終了監視開始 -> 読み込みが完了するとSceneの読み込み終了とする
			System.Collections.Generic.List<System.Action> actionList = new System.Collections.Generic.List<System.Action>(){ 
				cookingProxy.LoadStageMasters,
				cookingProxy.ResetCookwareVO,
				LoadedMasters
			};
		
			Model.ThreadManager threadManager = Model.ThreadManager.Create();

			threadManager.AddCallbacks(actionList);
		}
			
		/// <summary>
		/// マスタデータの読み込みが完了したらコールされる
		/// </summary>
		private void LoadedMasters()
		{
			m_isLoadedMaster = true;
		}

		/// <summary>
		/// マスタデータの読み込み完了を監視するCoroutine
		/// </summary>
		private System.Collections.IEnumerator MonitoringLoadedMaster()
		{
			// Polls once per frame; reaching the end counts as the master-data half of the two
			// completions.
			while (!m_isLoadedMaster) {
				yield return null;
			}

			// 読み込み終了
			OnPreloadComplete();
		}

		/// <summary>
		/// Assetの読み込みを行う
		/// </summary>
		private void LoadAssets()
		{	
			// The lowercased shop type becomes the bundle path prefix, so a type of "Bakery"
			// yields names such as "bakery/kitchen".
			string shopName = Model.CookingProxy.GetInstance.GetShopMaster().GetShopType().ToLower();
			int shopCode = Model.CookingProxy.GetInstance.GetShopMaster().GetCode();
			string[] assetBundleNames = GetShopAssetBundleName(shopName, shopCode);
			System.Collections.Generic.List<string> shopAssetBundlePairs = AssetBundlePairs.GetAssetBundlePairs(assetBundleNames);

			// AssetBundleの読み込みを開始して、完了時にCallback関数を呼ぶ
			Assets.AssetBundlesStorehouse.GetInstance.LoadCookingAssetBundles(
				LoadStage,
				shopName,
				shopAssetBundlePairs.ToArray(),
				assetBundleNames,
				new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>>()
			);
		}

		/// <summary>
		/// Builds the bundle list from a fixed common set, event-specific UI bundles and
		/// shop-specific bundles; a regular shop with no event gets 12 + 1 + 6 = 19 names.
		/// </summary>
		private string[] GetShopAssetBundleName(string shopName, int shopCode)
		{
			bool isCollabo = Model.CookingProxy.GetInstance.GetShopMaster().IsCollabo();
			System.Collections.Generic.List<string> assetBundleNames = new System.Collections.Generic.List<string>(){ 
				"stage_start",
				"customer",
				"stage_common",
				"result",
				"tutorial",
				"header",
				"ranking",
				"window/friend_ranking",
				"window/option",
				"banner",
				"gem_shop",
				"rankup",
			};

			Model.RootProxy rootProxy = Model.RootProxy.GetInstance;
			// MD collabo shops get only the md_ui bundle here and skip the select-level and
			// ranking-event bundles.
			if (rootProxy.GetMdCollaboProxy().ExistMdCollabo(shopCode)) {
				assetBundleNames.Add("japanese_special_stage/md_ui");
			} else {
				int collaboCode = rootProxy.GetCollaboProxy().CollaboShopCode;
				// The collabo shop loads its own select-level window in addition to the regular
				// one.
				if (shopCode == collaboCode) {
					assetBundleNames.Add("japanese_special_stage/window/collabo_select_level");
					assetBundleNames.Add("window/select_level");
				} else {
					assetBundleNames.Add("window/select_level");
				}
				Model.RankingEventProxy rankingEventProxy = rootProxy.GetRankingEventProxy();
				if (rankingEventProxy != null && rankingEventProxy.ExistOpening(shopCode)) {
					assetBundleNames.Add("ranking_event");
				}
			}

			// Collabo shops take four bundles from under japanese_special_stage and have no
			// interior bundles; regular shops take six.
			if (isCollabo) {
				assetBundleNames.Add("japanese_special_stage/" + shopName + "/cookware_textures");
				assetBundleNames.Add("japanese_special_stage/" + shopName + "/cooking");
				assetBundleNames.Add("japanese_special_stage/" + shopName + "/kitchen");
				assetBundleNames.Add("japanese_special_stage/" + shopName + "/foods");
			} else {
				assetBundleNames.Add(shopName + "/cookware_textures");
				assetBundleNames.Add(shopName + "/cooking");
				assetBundleNames.Add(shopName + "/kitchen");
				assetBundleNames.Add(shopName + "/foods");
				assetBundleNames.Add(shopName + "/upgrade_interior");
				assetBundleNames.Add(shopName + "/interior");
			}
			return assetBundleNames.ToArray();
		}
			
		/// <summary>
		/// StageをLoadする
		/// </summary>
		private void LoadStage()
		{
			// Waits 0.1 seconds before starting the stage scene load.
			DelayAndRun(0.1f, () => {
				LoadScene(SCENE_NAME_STAGE, LoadedStage);

			}
			, true
			);
		}

		/// <summary>
		/// Loadが完了したらコールされる
		/// </summary>
		private void LoadedStage(UnityEngine.AsyncOperation async)
		{
			// Stored so OnComplete can activate the scene; it is set before this path counts, so
			// it is non-null whichever path finishes second.
			m_nextSceneAsync = async;
			OnPreloadComplete();
		}

		/// <summary>
		/// プリロートの完了をチェック
		/// </summary>
		private void OnPreloadComplete()
		{
			m_preloadCounter++;

			// 読み込み完了のチェック
			if (m_preloadCounter < 2) {
				return;
			}

			// In Unity, an AsyncOperation whose allowSceneActivation is false holds the loaded
			// scene back, and setting it to true lets activation proceed.
			OnComplete();
		}

		/// <summary>
		/// 読み込みが全て完了したらコールされる
		/// </summary>
		private void OnComplete()
		{
			// Sceneをアクティブへ
			m_nextSceneAsync.allowSceneActivation = true;
		}
	}
}
