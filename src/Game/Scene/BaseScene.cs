/*
 * Base behaviour for the game's Unity scenes. On Awake it records itself as the running scene in a
 * static field, creates the root proxy once, moves marked objects to the main camera's x and y,
 * points the shared touch listener at itself and fills a pool of tap effects. Each frame Update
 * runs the subclass hook and then the Android back-key routing, which goes to an open tutorial,
 * then the top popup, then the scene's own OnBackKey. Static helpers place popups, loading popups
 * and effects under the running scene's named child transforms and drive the master update, retry,
 * maintenance and error windows. A master update runs two coroutines on the running scene, one
 * downloading and one polling until the download ends, which then either goes back to title or
 * calls back.
 */
namespace Game.Scene {

using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Game.Common;
using Game.Assets;
using Game.Model;
using Game.VO;
using Game.Lib;
using Game.View.Common;
using Game.View.TutorialParts;
using Core;
using Game.View.CookingParts;

using Definitions = Game.Common.Definitions;
using SoundManager = Core.SoundManager;
using GameUtils = Game.Lib.GameUtils;

/// <summary>
/// Subclasses that override Awake or Update must call the base versions, or the running-scene
/// pointer, touch wiring, effect pool and back-key handling are skipped for that scene.
/// </summary>
public class BaseScene : BaseView
{
	public static readonly bool MYDEBUG = false;

	/// <summary>
	/// Set in the inspector; AdjustCamera gives each of these the main camera's x and y and keeps
	/// its own z.
	/// </summary>
	[SerializeField]
	private List<Transform> m_adjustCameraTargets = new List<Transform> ();

	/// <summary>
	/// Hidden tap effects ready for reuse. GetTouchEffect moves an entry from here to the active
	/// list, and ResetTouchEffect moves it back when its effect finishes.
	/// </summary>
	private List<GameObject> m_freeTouchEffects = new List<GameObject> ();
	private List<GameObject> m_activeTouchEffects = new List<GameObject> ();
	protected const string SCENE_NAME_START				= "Start";
	protected const string SCENE_NAME_TITLE				= "Title";
	protected const string SCENE_NAME_GOTO_TITLE		= "GotoTitle";

	protected const string SCENE_NAME_GOTO_HOME			= "GotoHome";
	protected const string SCENE_NAME_HOME				= "Home";

	protected const string SCENE_NAME_GOTO_UPGRADE		= "GotoUpgrade";
	protected const string SCENE_NAME_UPGRADE			= "Upgrade";

	protected const string SCENE_NAME_RELOAD_STAGE			= "ReloadStage";
	protected const string SCENE_NAME_STAGE				= "Stage";

	protected const string SCENE_NAME_QUESTIONNAIRE		= "Questionnaire";
	protected const string SCENE_NAME_GOTO_QUESTIONNAIRE= "GotoQuestionnaire";

	/// <summary>
	/// GamePrefs key that WaitLoadedMasters sets to false when a master update starts and to true
	/// only after the download loop ends, so an interrupted update leaves it false.
	/// </summary>
	protected const string IS_INITIALIZZE_MASTERS	= "BaseScene.IS_INITIALIZZE_MASTERS";

	/// <summary>
	/// Assigned in every Awake, so it holds the scene that woke last; all static helpers below act
	/// on it.
	/// </summary>
	private static BaseScene s_runningScene = null;

	private static GameObject s_modal = null;

	/// <summary>
	/// Used once: OnApplicationPause clears it before calling it. The wake callback is kept and
	/// runs on every resume.
	/// </summary>
	private static MyMonoBehaviour.Callback s_onCloseApplication = null;
	protected static MyMonoBehaviour.Callback s_onWakeApplication = null;
	
	private static RootProxy s_rootProxy = null;

	private bool m_useBackKey = true;

	/// <summary>
	/// Shared by all scenes and built only once; each Awake replaces its handlers with the new
	/// scene's methods.
	/// </summary>
	private static TouchListener s_touchListener = null;

	private static GameObject s_loadingWindow = null;

	/// <summary>
	/// Latch for LoadScene; the class never clears it, so each scene instance starts at most one
	/// scene change through LoadScene.
	/// </summary>
	private bool m_isNextSceneLoading = false;

	private static AssetDownloadProgress s_masterDownloadProgress = null;
	/// <summary>
	/// Stays true while Escape is held, so one press is handled once and not on every frame.
	/// </summary>
	private bool m_isInputBackKey = false;

	public static void SetOnCloseApplication(MyMonoBehaviour.Callback value) {
		s_onCloseApplication = value;
	}

	protected virtual void Awake()
	{
		SmartBeatManager.getInstance.setScene (this.GetType ().FullName);
		s_runningScene = this;

		// 必要なプロキシを作成
		if (s_rootProxy == null) {
			// The proxy is static, so only the first scene to wake creates it; later scenes reuse
			// it.
			this.CreateProxies();
		}

		this.AdjustCamera();
		this.AddTouchListener();

		// エフェクトのプールを確保
		m_freeTouchEffects.Clear();
		// Ten hidden copies are pre-made. If the prefab is missing the pool starts empty, and
		// GetTouchEffect then makes an effect on demand for each tap.
		GameObject goEffect = AssetBundlesStorehouse.GetInstance.GetPrefab("Prefab/Common/Effect/TapEffect");
		if (goEffect != null) {
			for (int i = 0; i < 10; i++) {
				GameObject go = Instantiate(goEffect) as GameObject;
				go.SetActive(false);
				Effect e = go.GetComponent<Effect>();
				if (e != null)
				{
					// Effects made on demand in GetTouchEffect get the same call, so effects from
					// both sources can go back to the pool through ResetTouchEffect.
					e.DontDestroy();
				}
				m_freeTouchEffects.Add(go);
			}
		}

		m_useBackKey = true;

		// Runs during every scene's Awake, so memory left by the previous scene is reclaimed at
		// the scene change, at the cost of a pause.
		System.GC.Collect ();
		Resources.UnloadUnusedAssets ();
	}

	private void AdjustCamera() 
	{
		GameUtils.AdjustCameraParam();
		
		// オブジェクトのZ座標をカメラに合わせて調整
		Camera camera = Camera.main;
		if(camera == null)
			return;
		
		// Example: with the camera at (0, 1, -10) and a target at z 5, the target moves to (0, 1,
		// 5). Nothing moves if there is no main camera.
		foreach(Transform target in m_adjustCameraTargets) { 
			Vector3 pos = camera.transform.position;
			pos.z = target.position.z;
			target.position = pos;
		}
	}

	private void AddTouchListener()
	{
		// If Build fails the field stays null: this scene gets no touch handlers, and the next
		// scene's Awake tries again.
		if (s_touchListener == null) {
			s_touchListener = TouchListener.Build("TouchScreenListener");

			if (s_touchListener == null)
			{
				return;
			}
			// With world points enabled, positions passed to the handlers are already world
			// coordinates, which ScreenTouchBegan uses directly.
			s_touchListener.IsForce();
			s_touchListener.UseWorldPoint();
		}

		// Overwriting the handlers stops the listener from calling back into the scene that was
		// replaced.
		s_touchListener.SetTouchBegan = ScreenTouchBegan;
		s_touchListener.SetTouchMoved = ScreenTouchMoved;
		s_touchListener.SetTouchCanceled = ScreenTouchCanceled;
		s_touchListener.SetTouchEnded = ScreenTouchEnded;
	}

	/// <summary>
	/// Returns a pooled effect, or makes a new one when the pool is empty. A new effect is not put
	/// on the active list, but ResetTouchEffect later adds it to the free pool, so the pool grows
	/// past ten when taps overlap. Returns null if the prefab cannot be made or has no Effect
	/// component.
	/// </summary>
	private GameObject GetTouchEffect() {
		bool isNew = false;
		GameObject returnGo = null;
		if (m_freeTouchEffects.Count > 0) {
			returnGo = m_freeTouchEffects[0];
			m_freeTouchEffects.RemoveAt(0);
			// A pooled entry can be a destroyed object, which Unity compares equal to null. It is
			// then not added to the active list, and a fresh effect is made in its place.
			if (returnGo == null) {
				isNew = true;
			} else {
				m_activeTouchEffects.Add (returnGo);
			}
		} else {
			isNew = true;
		}
		if (isNew) {
			returnGo = AssetBundlesStorehouse.GetInstance.GetGameObject("Prefab/Common/Effect/TapEffect");
			if (returnGo != null) {
				Effect e = returnGo.GetComponent<Effect>();
				if (e == null)
				{
					// An object without an Effect could never report that it finished or return to
					// the pool, so it is discarded.
					GameObject.Destroy(returnGo);
					return null;
				}
				e.DontDestroy();
			}
			return returnGo;
		} else {
			return returnGo;
		}
	}

	protected void QuitApplicationAlert() {
		// The quit popup's second button closes the application; the window is parented under this
		// scene's Popup transform.
		CommonAlertWindow window = MyMonoBehaviour.GetComponent<CommonAlertWindow>(CommonAlertWindow.Build("Prefab/Common/UI_common/QuitApplication"), true);
		if(window == null)
			return;
		
		window.SetText("ERROR_50_APURIOSHURYOSHIMASUKA");
		window.SetButton2Callback(QuitApplication);
		window.Open();
		
		SetPopup(window);
	}
	private void QuitApplication() {
		Application.Quit();
	}

	/// <summary>
	/// Works for effects that are not on the active list too, because List.Remove just returns
	/// false for them.
	/// </summary>
	private void ResetTouchEffect(GameObject go) {
		go.SetActive(false);
		m_activeTouchEffects.Remove(go);
		m_freeTouchEffects.Add(go);
	}

	/// <summary>
	/// Hides each effect on the active list and returns it to the pool. The loop ends because each
	/// ResetTouchEffect removes item 0. Effects made on demand were never on that list, so they are
	/// not affected.
	/// </summary>
	protected void ForceDestroyTouchEffect () {
		while (m_activeTouchEffects.Count > 0) {
			GameObject go = m_activeTouchEffects[0];
			this.ResetTouchEffect(go);
		}
	}

	protected virtual void ScreenTouchBegan(Vector2 touchPos)
	{
		// No tap effects while time is stopped.
		if (Time.timeScale <= 0) {
			return;
		}
		GameObject go = this.GetTouchEffect();
		if (go == null) {
			return;
		}

		go.SetActive(true);
		// The world point from the listener is used with z set to 0.
		go.transform.position = new Vector3(touchPos.x, touchPos.y, 0);
		Effect e = go.GetComponent<Effect>();
		if(e == null)
			return;

		// The timer restarts for a reused effect, and its end callback puts the same object back
		// in the free pool.
		e.ResetTime();
		e.SetCallback(delegate {
			ResetTouchEffect(go);
		});
	}

	protected virtual void ScreenTouchMoved(Vector2 touchPos)
	{

	}

	protected virtual void ScreenTouchEnded(Vector2 touchPos)
	{

	}

	protected virtual void ScreenTouchCanceled(Vector2 touchPos)
	{
		// A cancelled touch is handled as an ended touch, so subclasses only need to override
		// ScreenTouchEnded.
		this.ScreenTouchEnded(touchPos);
	}

	private void CreateProxies()
	{
		s_rootProxy = RootProxy.GetInstance;		
	}

	protected virtual void Update()
	{
		this.UpdateChildScene();
		this.BackKey ();
	}

	protected void EnableBackKey(bool enabled)
	{
		this.m_useBackKey = enabled;
	}

	/// <summary>
	/// Only Android is handled. Input.GetKey is true on every frame the key is held, so the latch
	/// passes only the first frame of each press.
	/// </summary>
	protected void BackKey ()
	{
		if(!m_useBackKey)
			return;

		if (Application.platform == RuntimePlatform.Android)
		{
			if (Input.GetKey (KeyCode.Escape)) {
				if(m_isInputBackKey) return;
				m_isInputBackKey = true;

				if(CommonTutorialWindow.ExtstTutorialWindow()) {
					CommonTutorialWindow.InvokeCurrentTutorialBackKey();
				}
				else {
					BasePopup backPopup = GetTopPriorityPopup();
					if(backPopup != null) {
						backPopup.OnBackButton();
					}
					else {
						this.OnBackKey();
					}
				}
			}
			else {
				m_isInputBackKey = false;
			}
		}
	}

	protected virtual void OnBackKey()
	{

	}

	// 一番優先的なポップアップを取得。同じSortingLayerならSortingOrderが大きいもの。
	protected BasePopup GetTopPriorityPopup () {
		// Starting at int.MinValue means the first popup with a Canvas is always taken. Children
		// without a BasePopup or a Canvas are ignored. Returns null when there is no Popup child
		// or no popup. Example: orders 5, 7, 7 in child order pick the third child.
		BasePopup ret = null;
		int sortOrder = int.MinValue;
		
		// ゲームオブジェクトから[Popup]を取得
		Transform parent = GetPopupParent();
		if(parent == null)
			return null;
		
		// popup内走査
		foreach(Transform child in parent) {
			BasePopup basePopup = child.gameObject.GetComponent<BasePopup>();
			if(basePopup != null) {
				Canvas canvas = child.GetComponent<Canvas>();
				// 多分いつもcanvasは取得できる。
				if(canvas != null) {
					int newSortOrder = canvas.sortingOrder;
					// 同じorderでも後出ししてるものを優先させたい（遷移するダイアログなど）
					if(sortOrder <= newSortOrder) {
						ret = basePopup;
						sortOrder = newSortOrder;
					}
				}
			}
		}

		return ret;
	}

	protected T GetPopupWindow<T> () {
		Transform parent = GetPopupParent();
		// GetComponentInChildren also checks the Popup transform itself and returns the first
		// match found.
		T ret = parent.GetComponentInChildren<T>();

		return ret;
	}

	protected virtual void UpdateChildScene()
	{

	}

	/// <summary>
	/// Unity passes true when the app goes to the background. The close callback is cleared before
	/// it runs, so it fires once, and it can register a new one while it runs.
	/// </summary>
	private void OnApplicationPause(bool isClose)
	{
		AdProxy.OnApplicationPause (isClose);
		if (isClose && s_onCloseApplication != null) {
			MyMonoBehaviour.Callback closeCallback = s_onCloseApplication;
			s_onCloseApplication = null;
			closeCallback();
		} else if(!isClose && s_onWakeApplication != null) {
			s_onWakeApplication();
		}
	}

	protected void LoadLevelAdditiveAsync(string sceneName, System.Action<AsyncOperation> onComplete = null)
	{
		LoadLevelManager manager = LoadLevelManager.GetInstance;
		if (manager == null)
		{
			return;
		}
		manager.LoadLevelAdditiveAsync (sceneName, onComplete);
	}
	
	/// <summary>
	/// A scene is loaded only through LoadLevelAsync when isAsync is true. The method returns
	/// without loading if the manager is unavailable.
	/// </summary>
	protected void LoadLevel(string sceneName, System.Action<AsyncOperation> onComplete = null, bool isAsync = true)
	{
		LoadLevelManager manager = LoadLevelManager.GetInstance;
		if (manager == null)
		{
			return;
		}
		if (isAsync) {
			manager.LoadLevelAsync(sceneName, onComplete);
		}
	}

	/// <summary>
	/// The first call wins and later calls are ignored. Back-key handling is switched off for the
	/// rest of this scene so a back press cannot act during the change.
	/// </summary>
	protected void LoadScene(string name, System.Action<AsyncOperation> onComplete = null) {
		if(m_isNextSceneLoading)
			return;

		m_isNextSceneLoading = true;
		this.m_useBackKey = false;
		LoadLevel(name, onComplete);
	}

	protected void ShowLoadingWindow()
	{
		LoadLevel("Loading");
	}

	/// <summary>
	/// With Disable the tips are hidden. Otherwise Loading gets three callbacks that share one
	/// TipsProxy: build the list for the scene, mark each tip shown, and restore state for the
	/// scene at the end.
	/// </summary>
	protected static void StartTips(TipsMasterVO.DisplayScene scene){
		Loading loading = Loading.GetCurrentSource();
		if (loading == null)
		{
			return;
		}
		if (scene == TipsMasterVO.DisplayScene.Disable) {
			loading.SetTipsActive(false);
			return;
		}
		TipsProxy tipsProxy = RootProxy.GetInstance.CreateTipsProxy();
		
		Loading.TipsStart tipsStart = () => 
		{
			List<TipsMasterVO> retList = tipsProxy.CreateList(scene);
			return retList;
		};
		
		Loading.TipsDisplayed tipsDisplayed = (TipsMasterVO vo) => 
		{
			tipsProxy.Displayed(vo);
		};
		
		Loading.TipsEnd tipsEnd = () => 
		{
			tipsProxy.Restore(scene);
		};
		
		loading.StartTips(tipsStart, tipsDisplayed, tipsEnd);
	}

	/// <summary>
	/// The window is kept in a static field so RemoveLoading can find it from any scene. With
	/// isDontDestroy it survives scene loads until it is removed.
	/// </summary>
	protected static void ShowLoading(bool isDontDestroy = false, TipsMasterVO.DisplayScene scene = TipsMasterVO.DisplayScene.Disable)
	{
		s_loadingWindow = AssetBundlesStorehouse.GetInstance.GetGameObject("Prefab/Common/Loading/Loading");
		if(isDontDestroy)
		{
			DontDestroyOnLoad(s_loadingWindow);
		}
		StartTips (scene);
	}

	protected static void RemoveLoading()
	{
		if (s_loadingWindow == null)
		{
			return;
		}
		GameObject.Destroy (s_loadingWindow);
	}

	protected void RemoveLoadingWindow(System.Action<bool> onComplete)
	{
	}

	protected void ChangeOrderInLayer(GameObject go, int index)
	{
		UnityUtils.ChangeOrderInLayer (go, index);
	}

	/// <summary>
	/// worldPositionStays is false, so the popup keeps its local layout under the parent. Nothing
	/// happens if this scene has no Popup child.
	/// </summary>
	protected void SetPopup(GameObject popup)
	{
		Transform parent = this.GetPopupParent ();
		if (popup != null && parent != null) {
			popup.transform.SetParent (parent, false);
			UnityUtils.ChangeSortingLayers(popup, "Popup", false);
		}
	}

	protected void SetPopup(MyMonoBehaviour popup)
	{
		if(popup == null)
			return;
		
		SetPopup(popup.gameObject);
	}

	/// <summary>
	/// Same as SetPopup but with the LoadingPopup sorting layer; the static retry, maintenance,
	/// update and error helpers use this one.
	/// </summary>
	protected void SetLoadingPopup(GameObject popup)
	{
		Transform parent = this.GetPopupParent ();
		if (popup != null && parent != null) {
			popup.transform.SetParent (parent, false);
			UnityUtils.ChangeSortingLayers(popup, "LoadingPopup", false);
		}
	}

	protected void SetEffect(GameObject effect)
	{
		Transform parent = GetEffectParent ();
		if (effect != null && parent != null) {
			effect.transform.SetParent (parent, false);
			UnityUtils.ChangeSortingLayers(effect, "Effect", false);
		}
	}
	
	protected void SetDebug(GameObject debug)
	{
		Transform parent = GetDebugParent();
		UnityUtils.ChangeSortingLayers(debug, "Debug", false);
		if (debug != null && parent != null)
		{
			debug.transform.SetParent(parent, false);
		}
	}

	protected void ButtonsEnabled()
	{
		// FindObjectsOfType returns only active objects, so buttons on inactive objects stay as
		// they are.
		UnityEngine.UI.Button[] buttons = GameObject.FindObjectsOfType<UnityEngine.UI.Button>();
		foreach(UnityEngine.UI.Button button in buttons)
		{
			button.enabled = true;
		}
	}

	protected GarbageCan GetGarbageCan()
	{
		return GameObject.FindObjectOfType<GarbageCan>();
	}

	protected Transform GetPopupParent()
	{
		return transform.Find ("Popup");
	}

	protected Transform GetEffectParent()
	{
		return transform.Find ("Effect");
	}

	protected Transform GetDebugParent()
	{
		return this.transform.Find("Debug");
	}

	public Transform GetCacheParent()
	{
		return transform.Find ("Cache");
	}

	public static void HideModal()
	{
		// The field is cleared after Destroy, so later calls return at once.
		if (s_modal == null) {
			return;
		}
		Destroy(s_modal);
		s_modal = null;
	}
	
	public static BaseScene GetRunningScene()
	{
		return BaseScene.s_runningScene;
	}

	public static Transform GetPopupParentRunningScene()
	{
		if (s_runningScene == null) {
			return null;
		}
		return s_runningScene.GetPopupParent();
	}

	public Object InstantiateGameObject(Object value)
	{
		return Instantiate (value);
	}

	public static void SetPopupRunningScene(GameObject popup)
	{
		if (s_runningScene == null) {
			return;
		}
		s_runningScene.SetPopup (popup);
	}

	public static void SetLoadingPopupRunningScene(GameObject popup)
	{
		s_runningScene.SetLoadingPopup(popup);
	}
	
	public static void SetEffectRunnningScene(GameObject effect)
	{
		if (s_runningScene == null) {
			return;
		}
		s_runningScene.SetEffect(effect);
	}

	private delegate IEnumerator LoadMasterFunc(Definitions.Callback c);

	/// <summary>
	/// Passes every api, together with the final callback, to a new MultipleMethodCaller.
	/// </summary>
	protected void MultipleApiLoad(MyMonoBehaviour.Callback callback, params System.Action<MyMonoBehaviour.Callback>[] apis)
	{
		MultipleMethodCaller methodCaller = new MultipleMethodCaller ();
		methodCaller.CallAtOnce(callback, apis);
	}

	protected void MultipleApiLoadWithSequence(MyMonoBehaviour.Callback callback, params System.Action<MyMonoBehaviour.Callback>[] apis)
	{
		MultipleMethodCaller methodCaller = new MultipleMethodCaller ();
		methodCaller.CallWithSequence (callback, apis);
	}

	protected void MultipleCallWithSequence<T>(MyMonoBehaviour.Callback callback, System.Action<MyMonoBehaviour.Callback, T> method, params T[] values) where T : class
	{
		MultipleValueCaller<T> multipleValueCaller = new MultipleValueCaller<T> ();
		multipleValueCaller.CallWithSequence (callback, method, values);
	}

	/// <summary>
	/// The window is still shown when it has no RetryWindow component, but then its callbacks are
	/// not set.
	/// </summary>
	public static void PopupRetry(MyMonoBehaviour.Callback onRetry, MyMonoBehaviour.Callback onBackTitle)
	{
		GameObject retryWindow = RetryWindow.Build();
		if (retryWindow == null) {
			return;
		}
		RetryWindow window = retryWindow.GetComponent<RetryWindow>();
		if (window != null) {
			window.SetCallbacks(onRetry, onBackTitle);
		}
		
		BaseScene.GetRunningScene().SetLoadingPopup(retryWindow);
	}
	
	public static void GameDataDownloadFailed()
	{
		CommonAlertWindow window = MyMonoBehaviour.GetComponent<CommonAlertWindow>(
										CommonAlertWindow.Build(string.Empty), true);
		if (window == null) {
			return;
		}
		window.Open();
		window.SetText("COMMON_58_GEMUDETANOKOSHINNISHIPPAISHIMASHITATAITORUNIMODORIMASU");
		// Closing this alert goes back to the title scene.
		window.SetCallback(BackTitle);
		
		BaseScene.GetRunningScene().SetLoadingPopup(window.gameObject);
	}

	public static void PopupUpdateMasters(MyMonoBehaviour.Callback callback)
	{
		GameObject updateWindow = UpdateMasterWindow.Build ();
		if(updateWindow == null) return;

		UpdateMasterWindow window = updateWindow.GetComponent<UpdateMasterWindow>();
		if(window != null)
		{
			// Confirming in the window starts UpdateMasters, and the given callback runs after the
			// masters are loaded.
			window.SetCallback (() => UpdateMasters(callback));
		}
		
		BaseScene.GetRunningScene().SetLoadingPopup(updateWindow);
	}

	public static void PopupClosedApplication()
	{
		GameObject betaWindow = AssetBundlesStorehouse.GetInstance.GetGameObject("Prefab/Common/Window/BetatestWindow");
		if (betaWindow == null) {
			return;
		}
		
		BaseScene.GetRunningScene ().SetLoadingPopup (betaWindow);
	}

	public static void PopupForceMaintenance(long finishTime)
	{
		GameObject updateWindow = MaintenanceWindow.Build ();
		MaintenanceWindow window = MyMonoBehaviour.GetComponent<MaintenanceWindow>(updateWindow, true);
		if(window == null) return;
		// Closing the maintenance window goes back to title.
		window.SetFinishTime(finishTime);
		window.SetCallback(BackTitle);
		BaseScene.GetRunningScene().SetLoadingPopup(updateWindow);
	}

	public static void PopupForceBinaryUpdate()
	{
		CommonAlertWindow window = MyMonoBehaviour.GetComponent<CommonAlertWindow>(
											CommonAlertWindow.Build("Prefab/Common/Window/ForceBinaryUpdateWindow"), true);
		if(window == null)
			return;

		// Confirming opens the store through the root proxy.
		window.SetCallback(RootProxy.GetInstance.OpenStore);
		window.Open();

		BaseScene.GetRunningScene().SetLoadingPopup(window.gameObject);
	}

	/// <summary>
	/// StartLoadingMasters runs before the two coroutines. Both coroutines run on the running
	/// scene, so they stop if that scene object is destroyed. If there is no master proxy, nothing
	/// starts and the callback never runs.
	/// </summary>
	private static void UpdateMasters(MyMonoBehaviour.Callback callback)
	{
		MasterProxy m = RootProxy.GetInstance.GetMasterProxy();
		if (m != null)
		{
			BaseProxy.StartLoadingMasters();
			BaseScene.GetRunningScene().StartCoroutine(m.UpdateAllMasters(FaildUpgradeMasters));
			BaseScene.GetRunningScene().StartCoroutine(WaitLoadedMasters(callback));
			s_masterDownloadProgress = AssetDownloadProgress.Build();
			if(s_masterDownloadProgress != null) {
				// MasterProxy.LOAD_MASTER_LENGTH is the total count of masters shown in the progress
				// bar. WaitLoadedMasters sets the same value when loading finishes, so the bar always
				// ends full.
				s_masterDownloadProgress.SetTotalAssetNum(MasterProxy.LOAD_MASTER_LENGTH);
			}
		}
	}

	/// <summary>
	/// Marks loading as finished and shows the failure alert, which leads back to title.
	/// </summary>
	private static void FaildUpgradeMasters()
	{
		BaseProxy.FinishedLoadingMasters();
		GameDataDownloadFailed();
	}

	/// <summary>
	/// Checks each frame whether the download is still running and copies the proxy's progress into
	/// the bar. When it ends, it sets the prefs flag, fills the bar, removes the bar after two
	/// seconds and marks the masters as updated.
	/// </summary>
	private static IEnumerator WaitLoadedMasters(MyMonoBehaviour.Callback callback)
	{
		MasterProxy proxy = RootProxy.GetInstance.GetMasterProxy();
		GamePrefs.SetBool(BaseScene.IS_INITIALIZZE_MASTERS, false);

		while (MasterProxy.IsDownloadMasters())
		{
			if(s_masterDownloadProgress != null)
			{
				s_masterDownloadProgress.SetLoadedAssetNum(proxy.GetMasterLoadProgress());
			}
			yield return null;
		}

		GamePrefs.SetBool(BaseScene.IS_INITIALIZZE_MASTERS, true);
		if(s_masterDownloadProgress != null)
		{
			s_masterDownloadProgress.SetLoadedAssetNum(MasterProxy.LOAD_MASTER_LENGTH);
			s_masterDownloadProgress.DelayAndDestroy(2f);
		}
		
		BaseProxy.UpdatedMasters();
		
		// The running scene is read again here and may be a different scene from the one that
		// started the update; its override picks title or the callback.
		if (BaseScene.GetRunningScene().ReturnToTitleAfterLoading())
		{
			BackTitle();
		} 
		else 
		{
			MyMonoBehaviour.SafePerform(callback);
		}
	}

	/// <summary>
	/// Goes through LoadScene, so nothing happens if the running scene has already started another
	/// scene change.
	/// </summary>
	public static void BackTitle()
	{
		RemoveLoading();
		BaseScene.GetRunningScene().LoadScene(SCENE_NAME_GOTO_TITLE, null);
	}

	/// <summary>
	/// Default is to go back to title after a master update; scenes that should continue return
	/// false.
	/// </summary>
	protected virtual bool ReturnToTitleAfterLoading()
	{
		return true;
	}

	/// <summary>
	/// Returns without opening if the built object has no WebViewWindow. Otherwise it opens the
	/// url, parents the window as a popup and plays the tap sound.
	/// </summary>
	protected void OnWebView(string url, MyMonoBehaviour.Callback onClose = null)
	{
		GameObject obj = WebViewWindow.Build(string.Empty);
		WebViewWindow controller = MyMonoBehaviour.GetComponent<WebViewWindow>(obj, false);
		if (controller == null) {
			return;
		}
		
		controller.SetOnClose (onClose);
		controller.Open (url);
		SetPopup (obj);
		SoundManager.getInstance.PlaySe(SoundManager.Se.Tap);
	}

	public void ShowNowLoading(bool flg){
		if (flg) {
			NowLoading.Open();
		} else {
			NowLoading.Close();
		}
	}

	/// <summary>
	/// The flag is inverted for the overlay: true closes DisableTouch so touches pass again, false
	/// opens it to block them.
	/// </summary>
	protected void EnableTouch(bool flg){
		if(flg){
			DisableTouch.Close();
		}else{
			DisableTouch.Open();
		}
	}

	protected bool IsPrevTutorialScene(TutorialMasterVO.TutorialScene scene){
		return CommonTutorialWindow.IsPrevScene (scene);
	}
	
	/// <summary>
	/// Returns the first tutorial in list order that matches the scene and whose required rank the
	/// user meets. Example: a user at rank 3 and matching tutorials needing rank 5 then 2 gets the
	/// second one. Returns null when a proxy or the user is missing.
	/// </summary>
	protected TutorialMasterVO GetMatchedTutorial(TutorialMasterVO.TutorialScene scene){

		UserProxy userProxy = RootProxy.GetInstance.GetUserProxy();
		TutorialProxy tutorialProxy = RootProxy.GetInstance.GetTutorialProxy ();
		
		if (tutorialProxy == null || userProxy == null)
		{
			return null;
		}
		UserVO user = userProxy.GetUser();
		if (user == null)
		{
			return null;
		}
		int userRank = user.GetLevel();
		
		List<TutorialMasterVO> tutorials = tutorialProxy.GetTutorials ();
		foreach (TutorialMasterVO tutorial in tutorials) {
			if(!tutorial.IsMatchTutorialScene(scene)) {
				continue;
			}

			if(userRank < tutorial.GetNecessaryUserRank()) {
				continue;
			}
			return tutorial;
		}
		return null;
	}

	/// <summary>
	/// The tutorial is marked cleared before the window opens, not when it closes. Returns true
	/// only when a window was opened.
	/// </summary>
	protected bool OpenTutorialWindow(TutorialMasterVO.TutorialScene scene, MyMonoBehaviour.Callback callback = null){
		TutorialMasterVO tutorial = GetMatchedTutorial (scene);
		if (tutorial == null) {
			return false;
		}
		TutorialProxy proxy = RootProxy.GetInstance.GetTutorialProxy ();
		GameObject obj = CommonTutorialWindow.Build();
		if (obj == null) {
			return false;
		}
		CommonTutorialWindow window = obj.GetComponent<CommonTutorialWindow> ();
		if (window == null) {
			Destroy(obj);
			return false;
		}
		window.SetTutorial(tutorial);
		window.CommonTutorialSettings(callback);
		window.SetCloseCallback(() => { });

		proxy.ClearedTutorial (tutorial);
		window.Open();
		return true;
	}

	protected RankingProxy GetRankingProxy()
	{
		return RootProxy.GetInstance.GetRankingProxy();
	}

	protected RankingEventProxy GetRankingEventProxy(){
		return RootProxy.GetInstance.GetRankingEventProxy();
	}

	protected MdCollaboProxy GetMdCollaboProxy(){
		return RootProxy.GetInstance.GetMdCollaboProxy();
	}

	/// <summary>
	/// A collaboration shop comes first, then a ranking event open for the shop's code, otherwise
	/// plain cooking tips.
	/// </summary>
	protected TipsMasterVO.DisplayScene GetStageTipsScene(){
		ShopMasterVO shopMaster = CookingProxy.GetInstance.GetShopMaster ();
		if (shopMaster.IsCollabo ()) {
			return TipsMasterVO.DisplayScene.GotoCollaborationStage;
		}
		RankingEventProxy proxy = GetRankingEventProxy();
		if (proxy.ExistOpening(shopMaster.GetCode())) {
			return TipsMasterVO.DisplayScene.GotoRankingEventStage;
		}
		return TipsMasterVO.DisplayScene.GotoCooking;
	}
	
	protected void ShowOfflineModeWindow()
	{
		// Confirming the offline alert goes back to title.
		AlertBox.Create(AlertBox.ALERTBOX_TYPE.OFFLINE, GameUtils.GetOfflineModeErrorMessage(), BackTitle);
	}
	
	protected void ShowCommonErrorWindow()
	{
		AlertBox.Create(AlertBox.ALERTBOX_TYPE.OK);
	}
	
	protected void ShowGemErrorWindow(MyMonoBehaviour.Callback onShop)
	{
		GameObject obj = AlertGem.Build();
		if (obj == null) {
			return;
		}
		
		AlertGem window = MyMonoBehaviour.GetComponent<AlertGem>(obj, false);
		if (window == null) {
			return;
		}
		
		// The shop button in the alert calls onShop.
		window.SetListeners(new Dictionary<string, MyMonoBehaviour.Callback>{
			{ AlertGem.SHOP_HANDLE, onShop }
		});
		
		this.SetPopup(obj);
	}
	
	protected void ShowCoinErrorWindow(MyMonoBehaviour.Callback onShop)
	{
		GameObject obj = AlertCoin.Build();
		AlertCoin window = MyMonoBehaviour.GetComponent<AlertCoin>(obj, false);
		// The built object is destroyed when it has no AlertCoin, so no window without handlers is
		// left behind.
		if (window == null) {
			if(obj != null) {
				GameObject.Destroy (obj);
			}
			return;
		}
		
		window.SetListeners(new Dictionary<string, MyMonoBehaviour.Callback>{
			{ AlertCoin.SHOP_HANDLE, onShop }
		});
		
		this.SetPopup(obj);
	}

	/// <summary>
	/// Each share helper posts and then passes its own SNS type and the result to OnShared.
	/// </summary>
	protected void OnShareFacebook(MyMonoBehaviour.Callback callback)
	{
		UnityUtils.PostFacebook(GameUtils.GetSnsText(), GameUtils.GetSnsUrl(), GameUtils.GetScreenShotPath(), (Core.SocialShare.ErrorType error) => {
			OnShared(GameUtils.SNSType.FACEBOOK, error, callback);
		});	
	}

	protected void OnShareTwitter(MyMonoBehaviour.Callback callback)
	{
		UnityUtils.PostTwitter(GameUtils.GetSnsText(), GameUtils.GetSnsUrl(), GameUtils.GetScreenShotPath(), (Core.SocialShare.ErrorType error) => {
			OnShared(GameUtils.SNSType.TWITTER, error, callback);
		});	 
	}

	protected void OnShareLine(MyMonoBehaviour.Callback callback)
	{
		UnityUtils.PostLine(GameUtils.GetScreenShotPath(), (Core.SocialShare.ErrorType error) => {
			OnShared(GameUtils.SNSType.LINE, error, callback);
		});	
	}
	
	protected void OnShared(GameUtils.SNSType snsType, Core.SocialShare.ErrorType errorType, MyMonoBehaviour.Callback callback)
	{
		// Success and cancel both send the posted request, and the callback runs whether that
		// request succeeds or fails. ShowSnsErrorWindow is called for every result and shows a
		// window only when the message lookup returns text.
		if (errorType == Core.SocialShare.ErrorType.None || errorType == Core.SocialShare.ErrorType.Cancel)
		{
			RootProxy.GetInstance.GetUserProxy().RequestPosted((int)snsType, 
			() => {
				MyMonoBehaviour.SafePerform(callback);
			},
			() => {
				MyMonoBehaviour.SafePerform(callback);
			});
		}
		ShowSnsErrorWindow(snsType, errorType);
	}

	protected void ShowSnsErrorWindow(GameUtils.SNSType snsType, Core.SocialShare.ErrorType errorType)
	{
		// SNS types not in the switch leave the message empty, so no alert is shown.
		string message = string.Empty;
		switch(snsType)
		{
		case GameUtils.SNSType.FACEBOOK:
			message = GameUtils.GetShareFacebookErrorMessage(errorType);
			break;
		case GameUtils.SNSType.TWITTER:
			message = GameUtils.GetShareTwitterErrorMessage(errorType);
			break;
		case GameUtils.SNSType.LINE:
			message = GameUtils.GetShareLineErrorMessage(errorType);
			break;
		}
		
		if (string.IsNullOrEmpty(message))
		{
			return;
		}
		
		AlertBox.Create(AlertBox.ALERTBOX_TYPE.OK, GameUtils.GetCommonErrorTitle(), message);
	}
}

}
