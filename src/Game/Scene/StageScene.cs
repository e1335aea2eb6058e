using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Core;
using Game.Lib;
using Game.VO;
using Game.View;
using Game.View.ResultParts;
using Game.View.CookingParts;
using Game.View.HomeParts;
using Game.View.SelectLevel;
using Game.View.UpgradeParts;
using Game.View.Common;
using static Game.VO.ResponseDataElements;
using Game.Model;
using Game.View.GemShop;
using Game.Assets;
using Game.View.TutorialParts;
using Game.View.EventParts;
using Game.View.RankingParts;
using static Game.Common.Definitions;
using Game.View.Collaboration;
using Game.View.MdCollabo;

namespace Game.Scene
{
	public class StageScene : CommonViewScene
	{
		private static readonly int STACK_DROP_COUNT	= 5;
		private const float START_SCROLL_OFFSET_Y = 360;
		private const float EFFECT_SKIP_TOUCH_DISTANCE = 200;
		public static float COOKING_TIME_RATE			= 1f;
		public static string SORTING_LAYER_NAME			= "Kitchen";
		private RankingEventTop m_rankingEventTop = null;
		private RankingEventVO m_currentRankingEvent = null;
		private RankingEventProxy m_rankingEventProxy = null;
		
		private AsyncOperation m_async;
		private Game.View.ResultParts.CookingResult m_result;
		private EndlessResult m_endlessResult;
		private SelectLevelWindow m_levelWindow;
		private CollaboSelectLevel m_collaboLevelWindow;
		private bool m_showGetShopiconEffect;
		private bool m_showNewFoodEffect;
		private bool m_showGetStageAchievementEffect;
		private bool m_playClearEffect;
		
		[SerializeField]
		private Transform m_cookingParent;
		[SerializeField]
		private Image m_screenShotImage;
		[SerializeField]
		private Animator m_screenshotAnimation;
		
		private GameObject m_touchTarget;
		private BaseTouch m_touchTargetSource;
		private TouchListener m_touchListener;
		private GameObject m_preRollOver;
		private ICookingHeader m_header;
		private GarbageCan m_garbageCan;
		private CookingProxy m_cookingProxy;
		private UpgradeProxy m_upgradeProxy;
		private CustomerManager m_customerManager;
		private CookingEffectManager m_cookingEffectManager;
		private int m_addTipValue;
		private float m_addWaitTime;
		private float m_addEvalutionTime;
		private int m_addCustomerCount;
		private StageStartAnimation m_startAnimation;
		private Transform m_interiorBg;
		private Transform m_kitchenBg;
		private Texture2D m_screenShotTexture;
		private GameObject m_moveTrailEffect;
		private BaseCookware[] m_cookwares;
		private StageParamVO m_stageParam;
		private CookingRecordVO m_recordVO;
		private UserProxy m_userProxy;
		private MasterProxy m_masterProxy;
		private bool m_isEndless;
		private bool m_isShowMenu;
		private bool m_startCooking;
		private GameObject m_clearEffect;
		private float m_defaultCookingPositionY;
		private bool m_isScrollAnimation;
		private List<UpgradeVO> m_interiors = new List<UpgradeVO>();
		private List<UpgradeVO> m_kitchens = new List<UpgradeVO>();
		private List<UpgradeVO> m_foods = new List<UpgradeVO>();
		private List<GameObject> m_drops = new List<GameObject>();
		private List<GameObject> m_moveEffects = new List<GameObject>();
		
		private void ShowRankingEventTop()
		{
			if (UnityUtils.IsOnline() == false)
				return;
			
			m_rankingEventProxy = RootProxy.GetInstance.GetRankingEventProxy();
			
			if (m_rankingEventProxy.ExistOpening () == false) {
				return;
			}
			
			m_currentRankingEvent = m_rankingEventProxy.GetRankingEvent();
			
			ShowNowLoading(true);
			
			var apis = new Action<Callback>[]
			{
				(callback) =>
				{
					m_rankingEventProxy.LoadRankingEventMissionProgresses(new Game.Common.Definitions.Callback(() =>
					{
						SafePerform(callback);
					}));
				},
				(callback) =>
				{
					m_rankingEventProxy.LoadRankingEventInfo(new Game.Common.Definitions.Callback(()=>{
						SafePerform (callback);
					}));
				}
			};
			
			MultipleApiLoad(new Callback(LoadedRankingEventInfo), apis);
		}
		
		private void LoadedRankingEventInfo()
		{
			var go = RankingEventTop.Build();
			if(go == null) return;
			m_rankingEventTop = go.GetComponent<RankingEventTop>();
			if(m_rankingEventTop == null) { UnityEngine.Object.Destroy(go); return; }
			Dictionary<string, Callback> listeners = new Dictionary<string, Callback>
			{
				{ RankingEventTop.CLOSE_HANDLE, new Callback(OnBackHome) },
				{ RankingEventTop.FINISHED_START_ANIMATION, () =>
					{
						ShowNowLoading(false);
						OpendRankingEventTop();
					}},
				{ RankingEventTop.ON_PLAY, new Callback(OnTouchPlayButton) },
				{ RankingEventTop.REWARD_DESCRIPTION_HANDLE, new Callback(ShowRankingEventRewardDescriptionWindow)},
				{ RankingEventTop.RANKING_HANDLE, new Callback(ShowRanking)},
				{ RankingEventTop.ON_CHANGE_RANKING, new Callback (OnChangeRanking) }
			};
			
			var rankingEvent = m_rankingEventProxy.GetRankingEvent();
			
			m_rankingEventTop.SetListeners(listeners);
			m_rankingEventTop.SetUser(m_userProxy.GetUser());
			m_rankingEventTop.SetRankingEventVO(rankingEvent);
			m_rankingEventTop.SetRangeUpRankingTypes (m_rankingEventProxy.GetRangeUpRankings(false));
			m_rankingEventTop.SetCookingRecord(m_cookingProxy.GetCookingRecordVO());
			m_rankingEventTop.SetOpenGotRewordsWindow (OpenGotRewordsWindow);
			m_rankingEventTop.SetOnProfile (OnProfile);
			m_rankingEventTop.SetIsClear(m_recordVO.IsClear());
			
			SetPopup(go);
			m_rankingEventTop.Open();
			
			ChangeOrderInLayer(go, 1);
		}
		private void ShowRanking ()
		{
			ShowNowLoading (true);
			
			RankingParamVO rankingParam = new RankingParamVO();
			rankingParam.SetCode (m_currentRankingEvent.GetCode ());
			rankingParam.SetIsEvent(true);
			
			var callback = new Callback (() => {
				if (GetRankingProxy().GetRankingInfo() == null) {
					ShowNowLoading (false);
					ShowCommonErrorWindow();
					return;
				}
				GetRankingProxy().RequestRanking (rankingParam, (ranking) => {
					if (ranking == null) {
						ShowNowLoading(false);
						ShowCommonErrorWindow();
						return;
					}
					ShowRanking (GetRankingProxy().GetRankingParam(), ranking);
				});
				
			}
			);
			
			if (GetRankingProxy().GetRankingInfo () == null) {
				GetRankingProxy().RequestRankingInfo(new Game.Common.Definitions.Callback(() => {
					SafePerform (callback);
				}));
			}
			else {
				SafePerform (callback);
			}
		}
		
		private void ShowRanking (RankingParamVO rankingParam, List<RankingVO> ranking)
		{
			var rankingEventMap = Ranking.Build();
			var rankingEvent = rankingEventMap.GetComponent<Ranking>(false);
			if(rankingEvent == null) { return; }
			
			Dictionary<string, Callback> listeners = new Dictionary<string, Callback>
			{
				{ Ranking.FINISHED_START_ANIMATION, () =>
					{
						var progs = m_userProxy.GetShopProgresses();
						if (!rankingParam.IsEvent()) {
							if (progs.Exists(prog => prog.IsOpenExtra()) 
								&& OpenTutorialWindow(TutorialMasterVO.TutorialScene.ENDLESS_RANKING)) {
								return;
							}
						}
					}},
				{ Ranking.LOGIN_HANDLE, () => {
						RequestFaceBookLogin (new Callback(()=>{
							rankingEvent.SetIsLinkedFacebook(m_userProxy.IsLinkedFacebook());
							OnSwitchRanking(rankingEvent.GetRankingParam());
						}));
					}}
			};
			
			rankingEvent.SetListeners(listeners);
			rankingEvent.SetRankingParam(rankingParam);
			rankingEvent.SetRankingInfo(GetRankingProxy().GetRankingInfo());
			rankingEvent.SetUser(m_userProxy.GetUser());
			rankingEvent.SetRankingEvent(GetRankingEventProxy().GetRankingEvent());
			rankingEvent.SetPastRankingEvent(GetRankingEventProxy().GetPastRankingEvent());
			rankingEvent.SetShopProgresses(m_userProxy.GetShopProgresses());
			rankingEvent.SetOnRanking(OnSwitchRanking);
			rankingEvent.Open();
			rankingEvent.SetRanking(ranking);
			
			SetPopup(rankingEventMap);
			ChangeOrderInLayer(rankingEventMap, 3);
		}
		
		private void OnSwitchRanking(RankingParamVO rankingParam)
		{
			ShowNowLoading(true);
			GetRankingProxy().RequestRanking (rankingParam, OnRequestedRanking);
		}
		private void OnRequestedRanking (List<RankingVO> ranking)
		{
			var ranking_ = GetComponentInChildren<Ranking>();
			if (ranking_ == null)	{ return; }
			if (ranking == null) {
				ShowNowLoading(false);
				ShowCommonErrorWindow ();
				ranking_.SetRankingParam (GetRankingProxy().GetRankingParam ());
				ranking_.UpdateUI ();
				return;
			}
			ranking_.SetRanking(ranking);
			
			ShowNowLoading(false);
		}
		
		private void OnProfile ()
		{
			var go = CommonAlertWindow.Build ("Prefab/RankingEvent/ProfileSettingWindow");
			if (go == null) { return; }
			var alert = go.GetComponent<CommonAlertWindow>();
			if (alert == null) { UnityEngine.Object.Destroy(go); return; }
			
			alert.SetButton2Callback (new Callback (() => {
				Option.OnProfile(new Callback(UpdatedProfile));
				Option.SetUpdatedLanguage (null);
			}));
			
			alert.Open ();
			SetPopup (go);
		}
		
		private void UpdatedProfile ()
		{
			if (m_rankingEventTop == null) return;
			
			m_rankingEventTop.OnClickCloseButton();
			ShowRankingEventTop();
		}
		
		private void OpenGotRewordsWindow (List<CollectRewardMasterVO> rewords)
		{
			if (rewords.Count == 0) {
				return;
			}
			
			var go = GetMedalWindow.Build();
			if(go == null) { return; }
			var view = go.GetComponent<GetMedalWindow>();
			
			view.SetRewordMasters (rewords);
			
			view.Open ();
			
			SetPopup (go);
		}
		
		private void OnChangeRanking ()
		{
#if DEBUG
			Debug.Log ("OnChangeRanking:" + m_rankingEventTop.GetCurrentRankingType());
#endif
			m_rankingEventProxy.SaveCurrentRankingRange(m_rankingEventTop.GetCurrentRankingType());
		}
		
		private void OpendRankingEventTop()
		{
#if DEBUG
			Debug.Log ("OpendRankingEventTop");
#endif
			
			SetActive(m_levelWindow.gameObject, false);
		}
		
		private void OnTouchPlayButton ()
		{
#if DEBUG
			Debug.Log ("OnTouchPlayButton:");
#endif
			ShowRankingEventSelectLevel();
		}
		
		
		private void ShowRankingEventSelectLevel()
		{
			SetActive(m_levelWindow.gameObject, true);
			ChangeOrderInLayer(m_levelWindow.gameObject, 2);
			
			m_levelWindow.Reopen();
			
			Dictionary<string, Callback> listeners = new Dictionary<string, Callback>
			{
				{ SelectLevelWindow.CLOSE_HANDLE,						new Callback(OnBackHome)},
				{ SelectLevelWindow.HOME_HANDLE,						new Callback(OnBackHome)},
				{ SelectLevelWindow.UPGRADE_HANDLE,					new Callback(OnUpgrade)},
				{ SelectLevelWindow.RANKING_HANDLE,					new Callback(ShowEventRanking)},
				{ SelectLevelWindow.FINISHED_START_ANIMATION,			null},
				{ RankingEventTop.REWARD_DESCRIPTION_HANDLE,	new Callback(ShowRankingEventRewardDescriptionWindow)}
			};
			
			m_levelWindow.SetListeners(listeners);
		}
		
		private void ShowRankingEventRewardDescriptionWindow ()
		{
			var go = RankingEventRewardDescriptionWindow.Build();
			var view = go.GetComponent<RankingEventRewardDescriptionWindow>(false);
			if(view == null) { return; }
			
			Dictionary<string, Callback> listeners = new Dictionary<string, Callback>
			{
				{ RankingEventRewardDescriptionWindow.CLOSE_HANDLE, null },
				{ RankingEventRewardDescriptionWindow.PROFILE_HANDLE, new Callback(OnProfile)},
			};
			
			view.SetListeners(listeners);
			view.SetRankingEvent(m_rankingEventProxy.GetRankingEvent());
			
			SetPopup(go);
			ChangeOrderInLayer(go, 3);
		}
		
		private void ShowFinishEffect(Callback callback)
		{
			DelayAndRun(2f, callback, false);
			int stars = m_recordVO.GetStarNum();
			if (stars <= 0) return;
			if(m_recordVO.IsCollabo()) stars = 3;
			m_clearEffect = m_cookingEffectManager.ClearEffect(stars);
			
			PlaySe(SoundManager.Se.Cheer);
		}
		
		private void ShowResultEffect()
		{
			var callbacks	= new Action<Callback>[]
			{
				ShowTimeUp,
				ShowJudgement
			};
			
			MultipleApiLoadWithSequence(new Callback(OnCleared), callbacks);
		}
		
		private void ShowTimeUp(Callback callback)
		{
			if (m_isEndless) {
				SafePerform(callback);
				return;
			}
			
			if (!m_header.IsTimeUp()) {
				SafePerform(callback);
				return;
			}
			
			m_cookingEffectManager.StageTimeUp (() => {
				DelayAndRun (0.25f, callback, false);
			});
		}
		
		private void ShowJudgement(Callback callback)
		{
			if (m_isEndless) {
				ShowClearEffect(callback);
				return;
			}
			
			if (m_recordVO.IsClear()) {
				ShowClearEffect (() => {
					ShowEvaluationEffect (callback);
				});
			}
			else {
				m_cookingEffectManager.StageFailed(callback);
			}
		}
		
		private void ShowClearEffect (Callback callback)
		{
			if (m_isEndless) {
				m_cookingEffectManager.StageFinish (callback);
			}
			else {
				m_cookingEffectManager.StageClear (callback);
			}
		}
		
		private void ShowEvaluationEffect (Callback callback)
		{
			GameObject effect = null;
			if (m_recordVO.IsFantastic()) {
				effect = m_cookingEffectManager.FantasticClearEffect (callback);
			}
			else if (m_recordVO.IsGreat())
				effect = m_cookingEffectManager.GreatClearEffect (callback);
			
			if (effect == null) {
				SafePerform (callback);
			}
			else {
				SetSkipEffectListener (effect, callback);
			}
		}
		
		private void SetSkipEffectListener (GameObject effect, Callback callback)
		{
			if (m_touchListener != null) {
				
				m_playClearEffect = true;
				
				var touchBeginPos = Vector2.zero;
				m_touchListener.SetTouchBegan = (touchPos) => {
					touchBeginPos = touchPos;
				};
				
				m_touchListener.SetTouchEnded = (touchPos) => {
					if (UnityUtils.Distance2D (touchBeginPos, touchPos) > EFFECT_SKIP_TOUCH_DISTANCE) return;
					
					if (effect != null) UnityEngine.Object.Destroy(effect);
					SafePerform (callback);
				}; 
			}
		}
		
		private void OnCleared ()
		{
#if DEBUG
			Debug.Log ("OnCleared");
#endif
			m_playClearEffect = false;
			
			if (m_isEndless == false) {
				CookingResult.PreBuild ();
			}
			
			ScreenShot (new Callback (ShowResult));
			
			if(m_touchListener != null) {
				m_touchListener.SetTouchBegan	 = null;
				m_touchListener.SetTouchMoved	 = null;
				m_touchListener.SetTouchEnded	 = null;
				m_touchListener.SetTouchCanceled = null;
				
				TouchListener.DisabledTouches();
				m_touchListener.Cancel();
			}
		}
		
		private void ScreenShot (Callback callback)
		{
			StartCoroutine (RunScreenShot (callback));
		}
		
		private IEnumerator RunScreenShot (Callback callback)
		{
			if (m_screenShotImage == null) {
				SafePerform (callback);
				yield break;
			}
			
			ForceDestroyTouchEffect();
			
			yield return new WaitForEndOfFrame ();
			
			Texture2D texture = new Texture2D (Screen.width, Screen.height);
			texture.ReadPixels (new Rect (0, 0, Screen.width, Screen.height), 0, 0);
			Time.timeScale = 0;
			
			yield return null;
			
			SafePerform (callback);
			
			texture.Apply ();
			yield return null;
			
			Sprite sprite = Sprite.Create (texture, new Rect (0, 0, texture.width, texture.height), Vector2.zero);
			m_screenShotImage.sprite = sprite;
			
			RectTransform rect = m_screenShotImage.GetComponent<RectTransform> ();
			Vector2 size = GameUtils.GetScreenSize ();
			rect.sizeDelta = size;
			
			if (m_screenshotAnimation != null) m_screenshotAnimation.enabled = true;
			
			SetActive (m_cookingParent, false);
			SetActive (m_clearEffect, false);
			SetActive (m_header, false);
			
			Time.timeScale = 1;
		}
		
		private void ShowUserRankup ()
		{
			var rankup = UserRankup.Build().GetComponent <UserRankup> (true);
			if (rankup == null) {
				m_result.FinishedUserRankupEffect ();
				return;
			}
			rankup.SetUser (m_cookingProxy.GetUser ());
			rankup.SetOnOk (m_result.FinishedUserRankupEffect);
			SetPopup (rankup);
			
			OpenTutorialWindow(TutorialMasterVO.TutorialScene.USER_RANK_UP);
		}
		
		private void ShowNewStage(ShopIconMasterVO value)
		{
			ShopMasterVO shopMaster = m_masterProxy.GetShopMasterRequirePlayerLevel(m_cookingProxy.GetUser().GetLevel() + 1);
			if (shopMaster != null) {
				int shopCode = shopMaster.GetCode();
				if (GetRankingEventProxy().ExistOpening(shopCode)) {
					shopMaster = null;
				}
				ShopProgressVO preProg = m_userProxy.GetShopProgress(shopCode);
				if (preProg.IsOpen()) {
					shopMaster = null;
				}
				if (!preProg.IsRelease()) {
					shopMaster = null;
				}
			}
			m_result.SetNextOpenStage(shopMaster, UnityUtils.IsOnline());
			
			if (value == null) {
				m_result.FinishedGetNewStageEffect();
				return;
			}
			
			var go = AddShopIconWindow.Build();
			var view = go.GetComponent<AddShopIconWindow>(false);
			if(view == null) { if(go != null) Destroy(go); m_result.FinishedGetNewStageEffect(); return; }
			
			GamePrefs.SetBool ("TrophyVO.USER_GET_TOROPHY_OR_CAT", true);
			Dictionary<string, Callback> listeners = new Dictionary<string, Callback>
			{
				{ AddShopIconWindow.OK_HANDLE, m_result.FinishedGetNewStageEffect}
			};
			
			view.SetListeners(listeners);
			view.SetCanUnlock(true);
			view.SetShopIconMaster(value);
			
			SetPopup(go);
		}
		
		private void ShowResult ()
		{
			Everyplay.UploadDidStart += OnSharedVideo;
			if (m_isEndless) {
				ShowEndlessResult ();
			}
			else {
				ShowNormalResult ();
			}
		}
		
		private void ShowNormalResult ()
		{
			var result = CookingResult.Build ();
			m_result = result.GetComponent<Game.View.ResultParts.CookingResult> (false);
			
			if (m_result != null) {
				var shopMaster = m_cookingProxy.GetNextOpenStage ();
				var shopCode = shopMaster == null ? 0 : shopMaster.GetCode();
				var listeners = new Dictionary<string, Callback>
				{
					{ Game.View.ResultParts.CookingResult.OK_HANDLE,												new Callback (OnCloseResult)},
					{ Game.View.ResultParts.CookingResult.USER_RANK_UP_HANDLE,						new Callback(ShowUserRankup) },
					{ Game.View.ResultParts.CookingResult.GET_NEW_STAGE_HANDLE, 					new Callback(() => {
						ShowNewStage(m_masterProxy.GetShopIconMaster(shopCode, 1));
					})},
					{ Game.View.ResultParts.CookingResult.FACEBOOK_HANDLE,						new Callback (() => {
						OnShareFacebook(new Callback(() => {
							m_result.UpdateSnsGemIcon();
						}));
					})},
					{ Game.View.ResultParts.CookingResult.TWITTER_HANDLE,						new Callback (() => {
						OnShareTwitter(new Callback(() => {
							m_result.UpdateSnsGemIcon();
						}));
					})},
					{ Game.View.ResultParts.CookingResult.LINE_HANDLE,						new Callback (() => {
						OnShareLine(new Callback(() => {
							m_result.UpdateSnsGemIcon();
						}));
					})},
					{ Game.View.ResultParts.CookingResult.MOVIE_HANDLE,						new Callback(() => {
						OnShareVideo(new Callback(() => {
							m_result.UpdateSnsGemIcon();
						}));
					})},
					{Game.View.ResultParts.CookingResult.FINISH_STAR_EFFECT_HANDLE,		new Callback(() => {
						if(Everyplay.IsRecording())
							Everyplay.StopRecording();
						OpenTutorialWindow(TutorialMasterVO.TutorialScene.RESULT_SCORE);
					})}
				};
				
				m_result.SetListeners(listeners);
				m_result.SetRecord(m_recordVO);
				m_result.SetUser(m_cookingProxy.GetUser());
				m_result.SetNextOpenStage(shopMaster, UnityUtils.IsOnline());
				m_result.Open();
				
				SetPopup(result);
			}
		}
		
		private void ShowStageAchievementWindow ()
		{
		}
		
		private void OnShareVideo(Callback callback)
		{
			if (!Everyplay.IsSupported() ||
				!Everyplay.IsRecordingSupported()) {
				AlertBox.Create(AlertBox.ALERTBOX_TYPE.OK, "SHOP_24_ERA", "SNS4_OTSUKAINOTAMMATSUDEHADOGATOKOKINOUORIYODEKIMASEN");
				return;
			}
			if (GameUtils.IsAlwaysFinishActivities())
			{
				AlertBox.Create(AlertBox.ALERTBOX_TYPE.OK, "SHOP_24_ERA", "SNS5_KAIHATSUSHAMUKEOPUSHONAKUTEIBITEIOHOJISHINAIOFUNISHITEKUDASAI");
				return;
			}
			
			m_userProxy.RequestPosted (1, () => {
				SafePerform (callback);
			}, () => {
				SafePerform (callback);
			});
			
			var metadata = new Dictionary<string, object>() {
				{"score", m_recordVO.GetResultScore ()},
				{"level", m_recordVO.GetLevel ()},
				{"shop", Core.Utils.GetLocalizationString (m_cookingProxy.GetShopMaster ().GetShopName ())},
				{"stars", m_recordVO.GetStarNum()}
			};

			Everyplay.SetMetadata(metadata);
			
			// 共有画面を表示
			Everyplay.ShowSharingModal();
		}
		
		private void OnSharedVideo(int videoId)
		{
			ShowNowLoading (true);
			m_cookingProxy.SendMovieUrl(videoId, () => {
				ShowNowLoading (false);
			});
		}
		
		private void ShowEndlessResult ()
		{
			var result = EndlessResult.Build ();
			m_endlessResult = result.GetComponent<EndlessResult>(false);
			
			if (m_endlessResult != null) {
				var listeners = new Dictionary<string, Callback>
				{
					{ Game.View.ResultParts.EndlessResult.OK_HANDLE,						new Callback(OnCloseResult)},
					{ Game.View.ResultParts.EndlessResult.FACEBOOK_HANDLE,				new Callback (()=> {
						OnShareFacebook(new Callback(() => {
							m_endlessResult.UpdateSnsGemIcon();
						}));
					})},
					{ Game.View.ResultParts.EndlessResult.TWITTER_HANDLE,					new Callback (() => {
						OnShareTwitter(new Callback(() => {
							m_endlessResult.UpdateSnsGemIcon();
						}));
					})},
					{ Game.View.ResultParts.EndlessResult.LINE_HANDLE,					new Callback (() => {
						OnShareLine(new Callback(() => {
							m_endlessResult.UpdateSnsGemIcon();
						}));
					})},
					{ Game.View.ResultParts.EndlessResult.MOVIE_HANDLE,					new Callback(() => {
						OnShareVideo(new Callback(() => {
							m_endlessResult.UpdateSnsGemIcon();
						}));
					})},
				};
				
				m_endlessResult.SetListeners(listeners);
				m_endlessResult.SetRecord(m_recordVO);
				m_endlessResult.SetPlayTime(m_header.GetClearTime());
				m_endlessResult.Open();

#if DEBUG
				Debug.Log ("---------------------");
				Debug.Log ("EndlessResult : " + m_endlessResult);
#endif
				SetPopup(result);
			}
		}
		
		private void CreateResultFriendRankingWindow(Callback callback, bool isFirst = true)
		{
			ShowFriendRankingWindow(
				(window, listeners) =>
				{
					listeners[RankingWindow.HOME_HANDLE] = new Callback(() =>
					                                                    {
						OnBackHome();
					});
					listeners[RankingWindow.PLAY_HANDLE] = new Callback(() =>
					                                                    {
						SafePerform(callback);
					});
					listeners[RankingWindow.MOVIE_HANDLE] = new Callback(() =>
					                                                     {
						OnShareVideo(new Callback(() => {
							window.UpdateSnsGemIcon();
						}));
					});
					listeners[RankingWindow.CLOSE_HANDLE] = new Callback(() =>
					                                                     {
						SafePerform(callback);
					});
					listeners[RankingWindow.CHANGE_FACEBOOK_LOGIN_HANDLE] = new Callback(() =>
					                                                                     {
						CreateResultFriendRankingWindow(callback, false);
					});
					
					Action<ShopLevelRankingParamVO> doSwitchRanking = param =>
					{
						var ranking = GetRankingProxy().GetShopLevelFriendRanking(param);
						if (ranking == null) {
							// オンライン対応したとき
							ShowNowLoading(true);
							GetRankingProxy().RequestShopLevelFriendRanking(param, rankings => {
								ShowNowLoading(false);
								window.SetRanking(rankings);
							});
							return;
						}
						window.SetRanking(ranking);
					};
					
					int shopCode = m_recordVO.IsEventInSession() ? m_recordVO.GetEventCode() : m_recordVO.GetShopCode();
					var shopLevelRankingParam = new ShopLevelRankingParamVO(
						shopCode, 
						m_cookingProxy.GetLevel(),
						m_isEndless,
						m_recordVO.IsEventInSession()
					);
					
					window.SetShopMaster(m_cookingProxy.GetShopMaster());
					if (isFirst)
						window.SetPreRank(m_recordVO.GetPreRankingRank());
					else
						window.SetPreRank(-1);
					window.SetRankingEvent(m_recordVO.GetRankingEvent());
					window.SetShopLevelRankingParam(shopLevelRankingParam);
					window.ShowSnsButtons();
					window.HideHomeButton();
					window.HideBackButton();
					window.SetIsFacebookLogin(m_userProxy.IsLinkedFacebook());
					window.SetUpdateRanking(doSwitchRanking);
				},
				true
			);
		}
		
		private void OnCloseResult ()
		{
			Everyplay.UploadDidStart -= OnSharedVideo;
			
			bool isOffline    = !UnityUtils.IsOnline();
			bool isRankUp     = m_recordVO.IsRankingRankUp() && (m_recordVO.IsClear() || m_isEndless) && !m_recordVO.IsCollabo();
			
			if (isOffline) {
				OnCloseResultFriendRanking ();
				return;
			}
			
			if (!isRankUp) {
				OnCloseResultFriendRanking ();
				return;
			}
			
			CreateResultFriendRankingWindow(new Callback(OnCloseResultFriendRanking));
		}
		
		private void OnCloseResultFriendRanking ()
		{
			ShowReviewWindow (new Callback(OnCloseReview));
		}
		
		private void ShowReviewWindow (Callback callback)
		{
			if (m_userProxy.IsReviewPlayCount()) {
				var reviewMaster = m_userProxy.GetReviewMasterPlayCount();
				if (reviewMaster == null) {
					SafePerform(callback);
					return;
				}
				m_userProxy.CheckReview (reviewMaster.GetCode());
				ShowReviewWindow (reviewMaster, new Callback (OnCloseReview));
				return;
			}
			
			if (m_userProxy.IsReviewShopClearLevel(m_recordVO.GetShopCode())) {
				var reviewMaster = m_userProxy.GetReviewMaster(m_recordVO.GetShopCode());
				if (reviewMaster == null) {
					SafePerform(callback);
					return;
				}
				
				m_userProxy.CheckReview(reviewMaster.GetCode());
				ShowReviewWindow (reviewMaster, callback);
				return;
			}
			
			SafePerform(callback);
		}
		
		private void OnCloseReview ()
		{
			var trail = m_moveTrailEffect.GetComponent <TrailRenderer>(false);
			if (trail != null)
				trail.time = 0;
			SoundManager.getInstance.PlayBgm (Core.SoundManager.Bgm.Home);
			if (m_recordVO.IsMdCollabo()) {
				ShowMdCollaboSelectLevelWindow ();
				return;
			}
			if (RootProxy.GetInstance.GetCollaboProxy().IsCollabo (m_cookingProxy.GetShopCode ())) {
				ShowCollaboSelectLevelWindow ();
				return;
			}
			ShowResultSelectLevel ();
		}
		
		private void ShowReviewWindow (ReviewMasterVO reviewMaster, Callback callback = null)
		{
			var go = ReviewWindow.Build ();
			var view = go.GetComponent<ReviewWindow> (true);
			if(view == null) { SafePerform (callback); return; }
			
			var listeners = new Dictionary<string, Callback> {
				{ ReviewWindow.REVIEW_HANDLE,		new Callback(OnReview) },
				{ ReviewWindow.CLOSE_HANDLE, 		callback}
			};
			view.SetListeners(listeners);
			view.SetReviewMaster(reviewMaster);
			SetPopup(go);
		}
		
		private void OnReview()
		{
			UserProxy userProxy	= RootProxy.GetInstance.GetUserProxy();
			userProxy.RequestReview();
			Model.RootProxy.GetInstance.OpenStore();
		}
		
		private void OnErrorEventInfo()
		{
			OnBackHome();
		}
		
		private void ShowEventRanking ()
		{
		}
		
		private void OnLoggedInRanking ()
		{
		}
		
		private void OnSwitchRanking(int category, bool isEvent, bool isRanker)
		{
		}
		
		private void OnLoadedRanking(List<RankingVO> ranking)
		{
			var ranking_ = GetComponentInChildren<Ranking>();
			if(ranking_ == null)	{ return; }
			
			ranking_.SetRanking(ranking);
		}
		
		private void ShowResultSelectLevel ()
		{
			Dictionary<string, Callback> listeners = new Dictionary<string, Callback>
			{
				{ SelectLevelWindow.CLOSE_HANDLE,			new Callback(OnBackHome)},
				{ SelectLevelWindow.HOME_HANDLE,			new Callback(OnBackHome)},
				{ SelectLevelWindow.UPGRADE_HANDLE,			new Callback(OnUpgrade)},
				{ SelectLevelWindow.RANKING_HANDLE,			new Callback(ShowEventRanking)},
				{ SelectLevelWindow.FINISHED_START_ANIMATION,		new Callback(FinishedLevelWindowStartAnimation)},
				{ SelectLevelWindow.OPEND_EXTRA,			new Callback(OpendExtra)}
			};
			GameObject levelWindow = SelectLevelWindow.Build();
			if(levelWindow == null) { return; }
			m_levelWindow	= levelWindow.GetComponent<SelectLevelWindow>(false);
			if(m_levelWindow == null) { return; }
			int shopCode = m_cookingProxy.GetShopCode();
			var prog	= m_upgradeProxy.GetShopProgressVO(shopCode);
			m_levelWindow.SetShopProgressVO(prog);
			m_levelWindow.SetListeners(listeners);
			m_levelWindow.SetOnSelected (OnSelectedLevel);
			m_levelWindow.SetFoodUpgradeMasters(m_masterProxy.GetFoodUpgradeMastersWithoutBonus(shopCode));
			m_levelWindow.SetShopLevelProgresses(m_upgradeProxy.GetShopLevelProgresses(shopCode));
			m_levelWindow.SetShopLevelReward(m_masterProxy.GetShopLevelRewardClosestToClearedLevel(shopCode, prog.GetHighestCleardLevel()));
			m_levelWindow.SetCatMasters(m_masterProxy.GetCatMasters());
			m_levelWindow.SetTotalStarNum(m_userProxy.GetTotalStarNum());
			m_levelWindow.SetFriends(m_upgradeProxy.GetFriends());
			m_levelWindow.SetupResultSceneView();
			m_levelWindow.SetPlayedStageLevel(m_isEndless ? 41 : m_recordVO.GetLevel());
			m_levelWindow.SetPlayedStagePreStarNum(m_recordVO.GetPreStarNum());
			
			m_levelWindow.Open(false, m_recordVO.IsRankingEvent());
			SetPopup(levelWindow);
		}
		
		private void OpendExtra ()
		{
			if (OpenTutorialWindow(TutorialMasterVO.TutorialScene.OPEND_EXTRA_MODE, () => {
				GetTorophyEffectOrOpenNextStage();
			})) return;
			GetTorophyEffectOrOpenNextStage();
		}
		
		private void FinishedSelectLevelAllEffect()
		{
			if(m_levelWindow != null) m_levelWindow.FinishedAllAnimation();
			if(m_collaboLevelWindow != null) m_collaboLevelWindow.EnableButton();
			
			if (m_recordVO.IsRankingEvent()) {
				ShowRankingEventTop ();
				return;
			}
			if (OpenTutorialWindow(TutorialMasterVO.TutorialScene.STAGE_RESULT, OnUpgrade)) return;
			
			TutorialMasterVO.TutorialScene failedTutorial = GetFailedTutorial (m_recordVO);
			if (failedTutorial != TutorialMasterVO.TutorialScene.NONE) {
				OpenTutorialWindow (failedTutorial, OnUpgrade);
			}
		}
		
		private TutorialMasterVO.TutorialScene GetFailedTutorial (CookingRecordVO record)
		{
			if (record == null) {
				return TutorialMasterVO.TutorialScene.NONE;
			}
			
			if (record.IsCollabo()) {
				return TutorialMasterVO.TutorialScene.NONE;
			}
			
			if (record.GetStarNum() <= 0) {
				return TutorialMasterVO.TutorialScene.FAILED_COOKING;
			}
			
			if (record.GetStarNum() < 3) {
				return TutorialMasterVO.TutorialScene.INCOMPLETE_COOKING;
			}
			
			return TutorialMasterVO.TutorialScene.NONE;
		}
		
		private void FinishedLevelWindowStartAnimation ()
		{
			
			if(m_isEndless) { return; }
			
			int gotStarNum;
			gotStarNum	= m_recordVO.GetGainStar();
			m_levelWindow.PlayGetStarAnimations(gotStarNum, new Callback(ShowGotNewStars));
		}
		
		private void ShowGotNewStars()
		{
			int gotStarNum = m_recordVO.GetStarNum() - m_recordVO.GetPreStarNum();
			if (gotStarNum > 0)
			{
				NewStarsAnimation gotNewStars = NewStarsAnimation.Build(false, gotStarNum == 1);
				if(gotNewStars == null) { return; }
				gotNewStars.SetGotStarNum(m_recordVO.GetStarNum() - m_recordVO.GetPreStarNum());
				gotNewStars.SetAppearedGotNewStars(AppearedGotNewStars);
				gotNewStars.SetFinishedGotNewStarsAnimation(FinishedGotNewStarsAnimation);
				SetPopup(gotNewStars);
			}
			else {
				FinishedSelectLevelAllEffect();
			}
		}
		
		private void AppearedGotNewStars()
		{
#if DEBUG
			Debug.Log("SelectLevelWindow.StartCatBarsAnimation");
#endif
			if (m_levelWindow != null) {
				m_levelWindow.StartCatBarsAnimation();
			}
			
		}
		
		private void FinishedGotNewStarsAnimation()
		{
#if DEBUG
			Debug.Log("GetExtraStage");
#endif
			GetExtraStage();
		}
		private void GetTorophyEffectOrOpenNextStage()
		{
#if DEBUG
			Debug.Log("GetTorophyEffectOrOpenNextStage");
#endif
			
			CatMasterVO newCat = null;
			if (m_levelWindow != null) {
				newCat = m_levelWindow.GetNewCat();
			}
			if (ShowNewCatsAnimation(newCat)) { return; }
			
			bool isFirstClear = m_recordVO.GetPreStarNum() == 0;
			ShopProgressVO prog = m_cookingProxy.GetShopProgress();
			if (isFirstClear) {
				if(!m_showGetShopiconEffect)
				if (m_recordVO.GetLevel() % 10 == 0 && ShowAddShopIconWindow(m_cookingProxy.GetShopIconMaster()))
				{
					m_showGetShopiconEffect = true;
					return;
				}
				if(!m_showNewFoodEffect)
				if (ShowAddFoodWindow(m_cookingProxy.GetFoodstuffMaster(prog.GetShopCode(), prog.GetHighestCleardLevel()))) {
					m_showNewFoodEffect = true;
					return;
				}
				if(!m_showGetStageAchievementEffect)
				if (ShowStageTargetAchievementWindow(m_masterProxy.GetShopLevelReward(prog.GetShopCode(), prog.GetHighestCleardLevel()))) {
					m_showGetStageAchievementEffect = true;
					return;
				}
			}
			
			FinishedSelectLevelAllEffect();
		}	
		
		private void GetExtraStage()
		{
			if (m_recordVO.GetPreStarNum () != 0) {
				PlayNextLevelOpenAnimation();
				return;
			}
			if (m_recordVO.GetLevel() != 40) {
				PlayNextLevelOpenAnimation();
				return;
			}
			ShowExtraStageWindow(new Callback(PlayNextLevelOpenAnimation));
		}
		
		private void PlayNextLevelOpenAnimation()
		{
			if (m_levelWindow == null) {
				GetTorophyEffectOrOpenNextStage();
				return;
			}
			m_levelWindow.PlayNextLevelOpenAnimation(new Callback(GetTorophyEffectOrOpenNextStage));
		}
		
		private bool ShowNewCatsAnimation(CatMasterVO value)
		{
			if (value == null) {
				return false;
			}
			
			var go = AddCatWindow.Build();
			var view	= go.GetComponent<AddCatWindow>(false);
			if (view == null) { if (go != null)Destroy(go); return false; }
			GamePrefs.SetBool ("TrophyVO.USER_GET_TOROPHY_OR_CAT", true);
			Dictionary<string, Callback> listeners = new Dictionary<string, Callback>
			{
				{ AddCatWindow.OK_HANDLE, new Callback(GetTorophyEffectOrOpenNextStage)}
			};
			view.SetCatMaster(value);
			view.SetListeners(listeners);
			view.Open(UnityUtils.IsOnline());
			SetActive (go, false);
			WaitOneFrame (() => {
				SetActive (go, true);
			});
			SetPopup(go);
			OpenTutorialWindow(TutorialMasterVO.TutorialScene.GET_CAT);
			return true;
		}
		
		private bool ShowAddFoodWindow (FoodstuffMasterVO foodstuffMaster)
		{
			if (foodstuffMaster == null) {
				return false;
			}
			if (foodstuffMaster.IsBonus()) {
				return false;
			}
			var go = AddFoodWindow.Build();
			var view	= go.GetComponent<AddFoodWindow>(false);
			if (view == null) { if (go != null)Destroy(go); return false; }
			
			Dictionary<string, Callback> listeners = new Dictionary<string, Callback>
			{
				{ AddFoodWindow.OK_HANDLE, new Callback(GetTorophyEffectOrOpenNextStage)}
			};
			
			view.SetListeners(listeners);
			view.SetFoodstuffMaster(foodstuffMaster);
			SetPopup(go);
			return true;
		}
		
		private void ShowExtraStageWindow(Callback callback)
		{
			if (ShowExtraStageWindow(m_recordVO.IsRankingEvent(), callback, m_cookingProxy.GetShopMaster())) {
				return;
			}
			SafePerform(callback);
		}
		
		private bool ShowAddShopIconWindow (ShopIconMasterVO shopIconMaster)
		{
			if (shopIconMaster == null) {
				return false;
			}
			var go = AddShopIconWindow.Build();
			var view = go.GetComponent<AddShopIconWindow>(false);
			if (view == null) { Destroy(go); return false; }
			GamePrefs.SetBool ("TrophyVO.USER_GET_TOROPHY_OR_CAT", true);
			
			Dictionary<string, Callback> listeners = new Dictionary<string, Callback>
			{
				{ AddShopIconWindow.OK_HANDLE, new Callback(GetTorophyEffectOrOpenNextStage)}
			};
			
			view.SetListeners(listeners);
			view.SetShopIconMaster(shopIconMaster);
			SetPopup(go);
			OpenTutorialWindow(TutorialMasterVO.TutorialScene.GET_SHOP_ICON);
			return true;
		}
		
		private void ShowFriendRanking (int level, bool isExtra)
		{
			var go = ShowFriendRankingWindow(
				(window, listeners) =>
				{
					listeners[RankingWindow.HOME_HANDLE] = new Callback(() =>
					                                                    {
						OnBackHome();
					});
					listeners[RankingWindow.PLAY_HANDLE] = new Callback(() =>
					                                                    {
						OnPlay(level, isExtra);
					});
					listeners[RankingWindow.CHANGE_FACEBOOK_LOGIN_HANDLE] = new Callback(() =>
					                                                                     {
						ShowFriendRanking(level, isExtra);
					});
					
					int shopCode = m_recordVO.IsEventInSession() ? m_recordVO.GetEventCode() : m_recordVO.GetShopCode();
					var shopLevelRankingParam = new ShopLevelRankingParamVO(
						shopCode, 
						level,
						isExtra,
						m_recordVO.IsEventInSession()
					);
					window.SetShopMaster(m_cookingProxy.GetShopMaster());
					window.SetRankingEvent(m_recordVO.GetRankingEvent());
					window.SetShopLevelRankingParam(shopLevelRankingParam);
					window.SetIsFacebookLogin(m_userProxy.IsLinkedFacebook());
					
					SetUpdateRankingCallback(window);
				},
				false
			);
			ChangeOrderInLayer(go, 3);
		}
		
		/// <summary>
		/// レベルセレクト(ボタン押下直後に呼ばれる)
		/// </summary>
		/// <param name="level"></param>
		private void OnSelectedLevel (int level, bool isExtra)
		{
			ShowFriendRanking(level, isExtra);
		}
		
		private void OnSelectedLevelCollabo (int level, bool isExtra)
		{
			OnPlay(level, isExtra);
		}
		
		private void OnUpgrade ()
		{
			if (!m_cookingProxy.GetUser().IsOnLine())
			{
				ShowOfflineModeWindow();
				if (m_levelWindow != null)
				{
					m_levelWindow.OnHandleError();
				}
				return;
			}
			GamePrefs.SetBool(SelectLevelWindow.CLEARED_STAGE_TUTORIAL, true);
			LoadScene(SCENE_NAME_GOTO_UPGRADE, LoadedReloadStage);
		}
		
		private void OnPlay(int level, bool isExtra)
		{
			m_cookingProxy.SetLevel(level);
			m_cookingProxy.SetEndlessMode(isExtra);
			OnRetry();
		}
		
		public void OnRePlay()
		{
			OnRetry();
		}
		
		
		private void OnRetry()
		{	
			DisposeSingletons();
			ShowLoading (true, GetStageTipsScene());
			Loading loading = Loading.GetCurrentSource();
			if (loading != null) {
				loading.CloseAnimation(new Callback(() => {
					LoadScene(SCENE_NAME_RELOAD_STAGE, null);
				}));
			}
		}
		
		private void OnBackHome()
		{
			GamePrefs.SetBool ("TrophyVO.USER_GET_TOROPHY_OR_CAT", false);
			DisposeSingletons();
			LoadScene(SCENE_NAME_GOTO_HOME, LoadedReloadStage);
		}
		
		private void LoadedReloadStage(AsyncOperation async)
		{
			m_async = async;
			
			GameObject fadeOut = AssetBundlesStorehouse.GetInstance.GetPrefab("Prefab/Common/Fade/FadeOut");
			GameObject obj = (GameObject)Instantiate(fadeOut, Vector3.zero, Quaternion.identity);
			obj.SetActive(true);
			
			FadeInOut fadeInOut = obj.GetComponent<FadeInOut>();
			if (fadeInOut != null) {
				fadeInOut.SetOnComplete = FadeOutComplete;
			}
		}

		private void FadeOutComplete ()
		{
			if (m_async != null) {
				m_async.allowSceneActivation = true;
				m_async = null;
			}
		}

		private bool ShowStageTargetAchievementWindow (ShopLevelRewardMasterVO rewardMaster)
		{
			if (rewardMaster == null) {
				return false;
			}
			var go = AchieveTargetWindow.Build();
			if (go == null) {
				return false;
			}
			var view	= go.GetComponent<AchieveTargetWindow>(false);
			if (view == null) { if (go != null)Destroy(go); return false; }

			Dictionary<string, Callback> listeners = new Dictionary<string, Callback>
			{
				{ AchieveTargetWindow.OK_HANDLE, new Callback(GetTorophyEffectOrOpenNextStage)}
			};

			view.SetListeners(listeners);
			view.SetGemText(rewardMaster.GetRewardFreeGem());
			view.SetDescriptionText(rewardMaster.GetClearedDescription(), rewardMaster.GetLevel());
			SetPopup(go);
			return true;
		}
		
		private void ShowMdCollaboSelectLevelWindow ()
		{
			MdCollabo mMdCollabo = MdCollabo.getInstance;
			mMdCollabo.SetOnSelect ((code, level) => {
				OnPlay (level, false);
			});
			mMdCollabo.SetOnSelectAnimationFinish (null);
			mMdCollabo.ReturnFromStage (new Callback (OnBackHome));
		}
		
		private void ShowCollaboSelectLevelWindow ()
		{
			if (UnityUtils.IsOnline() == false)
			{
				PopupRetry(new Callback(ShowCollaboSelectLevelWindow), new Callback(BackTitle));
				return;
			}
			
			RootProxy.GetInstance.GetCollaboProxy().RequestCheckReward(rewards => {
				ShowCollaboSelectLevelWindow(rewards);
			}, code => {
				switch (code)
				{
				case ErrorCode.Collabo_CollaboUnavailable:
					AlertBox.Create(AlertBox.ALERTBOX_TYPE.NO, Lib.GameUtils.GetCommonErrorTitle(), "ERROR_9_KONOIBENTOHASUDENISHURYOSHITEIMASU",new Callback(BackTitle));
					break;
				default:
					PopupRetry(new Callback(() => {ShowCollaboSelectLevelWindow(); }), new Callback(BackTitle));
					break;
				}
			});
		}
		
		private void ShowCollaboSelectLevelWindow (List<CollaboRewardVO> rewards)
		{
			var loadFn = new Action (() => {
				GameObject levelWindow = CollaboSelectLevel.Build();
				if(levelWindow == null) { return; }
				m_collaboLevelWindow = levelWindow.GetComponent<CollaboSelectLevel>(false);
				if(m_collaboLevelWindow == null) { return; }
				Dictionary<string, Callback> listeners = new Dictionary<string, Callback>
				{
					{ CollaboSelectLevel.CLOSE_HANDLE,				new Callback(OnBackHome)},
					{ CollaboSelectLevel.HOME_HANDLE,				new Callback(OnBackHome)},
					{ CollaboSelectLevel.DETAIL_HANDLE,				new Callback(() =>
					{
						OpenCollaboBanner ();
					})},
					{ CollaboSelectLevel.FINISHED_START_ANIMATION,	new Callback(() =>
					{
						if (m_recordVO.GetStarNum () != 0) {
							m_collaboLevelWindow.DisableButton();
							GotRewardWindowLauncher(() => {
								if(!m_collaboLevelWindow.PlayNextLevelOpenAnimation(() => {
									GotFoodPictureWindowLauncher(() => {
										GotFoodWindowLauncher(() => {
											FinishedSelectLevelAllEffect();
										});
									});
									
								})) {
									FinishedSelectLevelAllEffect();
								}
							});
						}
					})},
					{ CollaboSelectLevel.FACEBOOK_HANDLE,				new Callback(() => {
						OnShareFacebook(new Callback(() => {
							if(m_collaboLevelWindow != null){
								m_collaboLevelWindow.UpdateSnsGemIcon();
							}
						}));
					})},
					{ CollaboSelectLevel.TWITTER_HANDLE,				new Callback(() => {
						OnShareTwitter(new Callback(() => {
							if(m_collaboLevelWindow != null){
								m_collaboLevelWindow.UpdateSnsGemIcon();
							}
						}));
					})},
					{ CollaboSelectLevel.LINE_HANDLE,				new Callback(() => {
						OnShareLine(new Callback(() => {
							if(m_collaboLevelWindow != null){
								m_collaboLevelWindow.UpdateSnsGemIcon();
							}
						}));
					})}
				};
				
				int shopCode = m_cookingProxy.GetShopCode();
				ShopProgressVO prog = m_upgradeProxy.GetShopProgressVO(shopCode);
				m_collaboLevelWindow.SetShopProgressVO(prog);
				m_collaboLevelWindow.SetListeners(listeners);
				m_collaboLevelWindow.SetOnSelected(OnSelectedLevelCollabo);
				m_collaboLevelWindow.SetFoodUpgradeMasters(m_masterProxy.GetFoodUpgradeMastersWithoutBonusCollabo(shopCode));
				m_collaboLevelWindow.SetStageProgress(prog.GetHighestCleardLevel(), m_recordVO.GetLevel(), m_recordVO.GetPreStarNum() == 0);
				m_collaboLevelWindow.Open(false);
				SetPopup(levelWindow);
			});
			loadFn();
		}
		
		private void GotRewardWindowLauncher (Action callback)
		{
			if (m_recordVO.GetPreStarNum() == 0) {
				var mMasters	= RootProxy.GetInstance.GetCollaboProxy().CollaboVO.CollaboRewardMVOs;
				var mVO			= mMasters.FirstOrDefault(mvo => mvo.GetLevel() == m_recordVO.GetLevel());
				if (mVO != null) {
					switch (mVO.GetRewardType()) {
					case CollaboRewardMasterVO.RewardType.FreeGem:
						ShowCollaboClearRewardGemWindow (callback, mVO.GetLevel(), mVO.GetRewardQuantity());
						break;
					case CollaboRewardMasterVO.RewardType.Coin:
						ShowCollaboClearRewardCoinWindow (callback, mVO.GetLevel(), mVO.GetRewardQuantity());
						break;
					case CollaboRewardMasterVO.RewardType.LotteryTicket:
						ShowCollaboClearRewardSPWindow (callback, mVO.GetImageUrl());
						break;
					}
				} else {
					Utils.SafePerform (callback);
				}
			} else {
				Utils.SafePerform (callback);
			}
		}
		
		private void GotFoodPictureWindowLauncher (Action callback)
		{
			var shopProgress = m_cookingProxy.GetShopProgress ();
			var foodVO		 = m_cookingProxy.GetFoodstuffMaster (shopProgress.GetShopCode (), shopProgress.GetHighestCleardLevel ());
			
			if (foodVO == null) {
				callback();
				return;
			}
			
			if (string.IsNullOrEmpty (foodVO.GetImageName ()) && string.IsNullOrEmpty (foodVO.GetImageUrl ())) {
				callback ();
				return;
			}
			
			if (ShowCollaboAddClbfoodWindow (callback, foodVO.GetImageUrl(), foodVO.GetImageName())) {
				return;
			}
			callback ();
		}
		
		private void GotFoodWindowLauncher (Action callback)
		{
			var shopProgress = m_cookingProxy.GetShopProgress ();
			var foodVO		 = m_cookingProxy.GetFoodstuffMaster (shopProgress.GetShopCode (), shopProgress.GetHighestCleardLevel ());
			
			if (!ShowGotFoodWindowCollaboration(foodVO, callback)) {
				SafePerform (callback);
			}
		}
		
		private void ShowCollaboClearRewardGemWindow (Action callback, int stage, int quantity)
		{
			var go = CollaboClearRewardWindow.BuildGem();
			var view = go.GetComponent<CollaboClearRewardWindow> (false);
			if (view == null) { if (go != null) Destroy (go); return; }
			Dictionary<string, Callback> listeners = new Dictionary<string, Callback> {
				{ CollaboClearRewardWindow.OK_HANDLE,	new Callback(() => {
					callback();
				})}
			};
			view.SetListeners (listeners);
			view.SetParams (stage, quantity);
			SetPopup (go);
		}
		
		private void ShowCollaboClearRewardCoinWindow (Action callback, int stage, int quantity)
		{
			var go = CollaboClearRewardWindow.BuildCoin();
			var view = go.GetComponent<CollaboClearRewardWindow> (false);
			if (view == null) { if (go != null) Destroy (go); return; }
			Dictionary<string, Callback> listeners = new Dictionary<string, Callback> {
				{ CollaboClearRewardWindow.OK_HANDLE,	new Callback(() => {
					callback();
				})}
			};
			view.SetListeners (listeners);
			view.SetParams (stage, quantity);
			SetPopup (go);
		}
		
		private void ShowCollaboClearRewardSPWindow (Action callback, string url)
		{
			var go = CollaboClearRewardSPWindow.Build();
			var view = go.GetComponent<CollaboClearRewardSPWindow> (false);
			if (view == null) { if (go != null) Destroy (go); return; }
			Dictionary<string, Callback> listeners = new Dictionary<string, Callback> {
				{ CollaboClearRewardSPWindow.OK_HANDLE,	new Callback(() => {
					callback();
				})}
			};
			view.SetListeners (listeners);
			view.SetParams (url);
			SetPopup (go);
		}
		
		private bool ShowCollaboAddClbfoodWindow (Action callback, string url, string text)
		{
			var go = CollaboAddClbfoodWindow.Build();
			var view = go.GetComponent<CollaboAddClbfoodWindow> (false);
			
			if (view == null) { if (go != null) Destroy (go); return false; }
			
			Dictionary<string, Callback> listeners = new Dictionary<string, Callback> {
				{ CollaboAddClbfoodWindow.OK_HANDLE,	new Callback(() => {
					callback();
				})}
			};
			view.SetListeners (listeners);
			view.SetParams (url, text);
			
			SetPopup (go);
			return true;
		}
		
		private bool ShowGotFoodWindowCollaboration (FoodstuffMasterVO foodstuffMaster, Action callback)
		{
			if (foodstuffMaster == null || foodstuffMaster.IsBonus()) {
				return false;
			}
			
			var go = AddFoodWindow.Build ();
			var view = go.GetComponent<AddFoodWindow>(true);
			
			if (view == null) {
				return false;
			}
			
			Dictionary<string, Callback> listeners = new Dictionary<string, Callback>
			{
				{ AddFoodWindow.OK_HANDLE, new Callback(() => {
					Utils.SafePerform (callback);
				})}
			};
			
			view.SetListeners (listeners);
			view.SetFoodstuffMaster (foodstuffMaster);
			SetPopup (go);
			return true;
		}
		
		/*================================================================================
		  =tutorial
		================================================================================*/
		private List<StageTutorialMasterVO> m_stageTutorials = new List<StageTutorialMasterVO>();
		private StageTutorialWindow m_tutorialWindow;
		private TutorialProxy m_tutorialProxy;
		private StageTutorialMasterVO m_currentTutorial;
		
		private Vector2 m_touchEndedPos = Vector2.zero;
		
		private void InitStageTutorial()
		{
			m_tutorialProxy	= RootProxy.GetInstance.GetTutorialProxy();
			m_tutorialProxy.Reload();
			m_stageTutorials = m_tutorialProxy.GetStageTutorials(m_cookingProxy.GetShopCode(), m_cookingProxy.GetLevel());
		}
		
		private void SearchFirstEnabledTutorial()
		{
			// 現在のウインドウを閉じる。
			DisposeTutorialWindow ();
			
			StageTutorialMasterVO tutorial = null;
			ShopProgressVO prog = m_cookingProxy.GetShopProgress();
			if (prog == null) return;
			int rechargeFoodType = prog.GetRechargeFoodType();
			bool isLockedBonus = !prog.IsLockedBonus();
			foreach (StageTutorialMasterVO m_tutorial in m_stageTutorials) {
				if (m_tutorial.GetTriggerFoodType() == rechargeFoodType
					&& m_tutorial.IsFirstEnabled()
					&& isLockedBonus /* ボーナス解放オンじゃないとダメ */) {
					tutorial = m_tutorial;
					break;
				}
				foreach (BaseCookware cookware in m_cookwares) {
					if (!cookware.IsEnable()) {
						continue;
					}
					if (cookware.IsFoodContainer() != m_tutorial.TriggerIsFood()) {
						continue;
					}
					if (m_tutorial.IsFirstEnabled() &&
					    cookware.GetKitchenVoType() == m_tutorial.GetTriggerType()) {
						tutorial = m_tutorial;
						break;
					}
				}
				if (tutorial != null) {
					break;
				}
			}
			if (tutorial != null) {
				m_currentTutorial = tutorial;
				ShowTutorial();
			}
		}
		
		private void SearchCookingCompleteTutorial(AddFoodCookware baseCookware)
		{
			StageTutorialMasterVO tutorial = null;
			foreach (StageTutorialMasterVO m_tutorial in m_stageTutorials) {
				if (m_tutorial.IsCookingComplete() &&
				    baseCookware.GetKitchenVoType() == m_tutorial.GetTriggerType()) {
					tutorial = m_tutorial;
					break;
				}
			}
			if (tutorial != null) {
				m_currentTutorial = tutorial;
				ShowTutorial();
			}
		}
		
		private void SearchAcceptedFoodTutorial(BaseCookware baseCookware = null)
		{
			// 入力値検証
			if (baseCookware == null) {
				return;
			}
			if (m_currentTutorial != null) {
				return;
			}
			
			StageTutorialMasterVO tutorial = null;
			foreach (StageTutorialMasterVO m_tutorial in m_stageTutorials) {
				if (m_tutorial.IsAccept() &&
				    baseCookware.GetKitchenVoType() == m_tutorial.GetTriggerType()) {
					tutorial = m_tutorial;
					break;
				}
			}
			
			if (tutorial != null) {
				m_currentTutorial = tutorial;
				ShowTutorial();
			}	
			else if (baseCookware is AddFoodCookware) {
				AddFoodCookware addFoodCookware = (AddFoodCookware)baseCookware;
				if (addFoodCookware.IsCompletedRecipe()) {
					SearchCookingCompleteTutorial(addFoodCookware);
				}
			}
		}
		
		private void CookingProcessFinishedTutorial(BaseCookware baseCookware = null)
		{
			// 入力値検証
			if (baseCookware == null)
			{
				return;
			}
			
			StageTutorialMasterVO tutorial = null;
			foreach (StageTutorialMasterVO m_tutorial in m_stageTutorials) {
				if (m_tutorial.IsProcessFinished() &&
				    baseCookware.GetKitchenVoType() == m_tutorial.GetTriggerType()) {
					tutorial = m_tutorial;
					break;
				}
			}
			
			if (tutorial != null) {
				DisposeTutorialWindow ();
				m_currentTutorial = tutorial;
				ShowTutorial();
			}
		}
		
		private void OrderTutorial(DeliverySpace deliverySpace)
		{
			StageTutorialMasterVO tutorial = null;
			foreach (StageTutorialMasterVO m_tutorial in m_stageTutorials) {
				
				if (m_tutorial.IsOrder()) {
					tutorial = m_tutorial;
					break;
				}
			}
			
			if (tutorial != null) {
				DisposeTutorialWindow ();
				
				m_currentTutorial = tutorial;
				ShowTutorial();
			}
		}
		
		private void CantDeliveryTutorial()
		{
			StageTutorialMasterVO tutorial = null;
			foreach (StageTutorialMasterVO m_tutorial in m_stageTutorials) {
				
				if (m_tutorial.CantDelivery()) {
					tutorial = m_tutorial;
					break;
				}
			}
			
			if (tutorial != null) {
				DisposeTutorialWindow ();
				
				m_currentTutorial = tutorial;
				ShowTutorial();
			}
		}
		
		private void BonusOrderTutorial()
		{
			StageTutorialMasterVO tutorial = null;
			foreach (StageTutorialMasterVO m_tutorial in m_stageTutorials) {
				
				if (m_tutorial.IsBonusOrder()) {
					tutorial = m_tutorial;
					break;
				}
			}
			
			if (tutorial != null) {
				DisposeTutorialWindow ();
				
				m_currentTutorial = tutorial;
				ShowTutorial();
			}
		}
		
		
		
		private void CookingProcessFaildTutorial(BaseCookware baseCookware = null)
		{
			// 入力値検証
			if (baseCookware == null)
			{
				return;
			}
			
			StageTutorialMasterVO tutorial = null;
			foreach (StageTutorialMasterVO m_tutorial in m_stageTutorials) {
				if (m_tutorial.IsFaild()) {
					if (m_tutorial.GetTriggerType() == -1 ||
					    baseCookware.GetKitchenVoType() == m_tutorial.GetTriggerType()) {
						tutorial = m_tutorial;
						break;
					}
				}
			}
			
			if (tutorial != null) {
				DisposeTutorialWindow ();
				
				m_currentTutorial = tutorial;
				ShowTutorial();
			}
		}
		
		private void CookingCompleteTutorial(BaseCookware baseCookware = null)
		{
			// 入力値検証
			if (baseCookware == null)
			{
				return;
			}
			
			StageTutorialMasterVO tutorial = null;
			foreach (StageTutorialMasterVO m_tutorial in m_stageTutorials) {
				if (m_tutorial.IsCookingComplete()) {
					if (m_tutorial.GetTriggerType() == -1 ||
					    baseCookware.GetKitchenVoType() == m_tutorial.GetTriggerType()) {
						tutorial = m_tutorial;
						break;
					}
				}
			}
			
			if (tutorial != null) {
				DisposeTutorialWindow ();
				
				m_currentTutorial = tutorial;
				ShowTutorial();
			}
			
		}
		
		private void BreakCookwareTutorial()
		{
			StageTutorialMasterVO tutorial = null;
			foreach (StageTutorialMasterVO m_tutorial in m_stageTutorials) {
				if (m_tutorial.IsBreakCookware()) {
					tutorial = m_tutorial;
					break;
				}
			}
			if (tutorial != null) {
				DisposeTutorialWindow ();
				
				m_currentTutorial = tutorial;
				ShowTutorial();
			}
		}
		
		private void PopMoneyTutorial()
		{
			StageTutorialMasterVO tutorial = null;
			foreach (StageTutorialMasterVO m_tutorial in m_stageTutorials) {
				if (m_tutorial.IsPopMoney()) {
					tutorial = m_tutorial;
					break;
				}
			}
			if (tutorial != null) {
				DisposeTutorialWindow ();
				
				m_currentTutorial = tutorial;
				ShowTutorial();
			}
		}
		
		private void DeliveryFaildTutorial()
		{
			StageTutorialMasterVO tutorial = null;
			foreach (StageTutorialMasterVO m_tutorial in m_stageTutorials) {
				if (m_tutorial.IsDeliveryFaild()) {
					tutorial = m_tutorial;
					break;
				}
			}
			if (tutorial != null) {
				DisposeTutorialWindow ();
				
				m_currentTutorial = tutorial;
				ShowTutorial();
			}
		}
		
		/// <returns><c>true</c> コラボ項目: <c>false</c> そうでない項目</returns>
		private bool IsCollaboStage()
		{
			ShopMasterVO master = m_cookingProxy.GetShopMaster();
			if (master == null) {
				return false;
			}
			return master.IsCollabo();
		}
		
		private void FailedTutorial (Callback callback)
		{
			if (IsCollaboStage()) { return; }
			OpenTutorialWindow(TutorialMasterVO.TutorialScene.FAILED_COOKING, callback);
		}
		
		private void IncompleteCookingTutorial (Callback callback)
		{
			if (IsCollaboStage()) { return; }
			OpenTutorialWindow(TutorialMasterVO.TutorialScene.INCOMPLETE_COOKING, callback);
		}
		
		private bool FirstClear (Callback callback)
		{
			return OpenTutorialWindow(TutorialMasterVO.TutorialScene.NEW_FRIEND_RANKING, callback);
		}
		
		private void ShowTutorial()
		{
			if (!BaseCookware.IsCooking()) { return; }
			if (m_tutorialWindow != null) {
				return;
			}
			m_tutorialWindow	= CreateTutorialWindow();
			if (m_tutorialWindow == null) { return; }
			m_tutorialWindow.SetNextTutorial(new Callback(NextTutorial));
			m_tutorialWindow.SetTutorial(m_currentTutorial);
			m_tutorialWindow.Open();
			
			SaveClearTutorialCode(m_currentTutorial);
			m_stageParam.SetIsOperationDisable(m_currentTutorial.IsOperationDisable());
		}
		
		private StageTutorialWindow CreateTutorialWindow()
		{
			GameObject go = StageTutorialWindow.Build();
			if(go == null) { return null; }
			return go.GetComponent<StageTutorialWindow>();
		}
		
		private void DisposeTutorialWindow()
		{
			if (m_tutorialWindow != null) {
				m_tutorialWindow.Dispose();
			}
			m_tutorialWindow = null;
			m_currentTutorial = null;
		}
		
		private void NextTutorial()
		{
			if (m_currentTutorial == null) {
				return;
			}
			
			StageTutorialMasterVO nextTutorial = m_currentTutorial.GetNext();
			if (nextTutorial != null) {
				SaveClearTutorialCode(nextTutorial);
				m_tutorialWindow.SetTutorial(nextTutorial);
				m_currentTutorial = nextTutorial;
				m_stageParam.SetIsOperationDisable(nextTutorial.IsOperationDisable());
			}
			else {
				m_tutorialWindow.Dispose();
				m_tutorialWindow = null;
				m_currentTutorial = null;
				SearchFirstEnabledTutorial();
			}
		}
		
		private void SaveClearTutorialCode(StageTutorialMasterVO tutorial)
		{
			m_tutorialProxy.ClearedStageTutorial(tutorial);
			m_stageTutorials.Remove(tutorial);
		}
		
		private bool IsTutorialOperationTarget(GameObject hitObject)
		{
			if (m_currentTutorial != null && hitObject != null) {
				var source = hitObject.GetComponent<BaseTouch>();
				if (source is Money) {
					if (!m_currentTutorial.IsPopMoney()) {
						return false;
					}
				}
				else {
					BaseCookware cookware = (BaseCookware)source;
					if (cookware != null) {
						if (cookware.IsFoodContainer() != m_currentTutorial.TouchIsFood()) {
							return false;
						}
						if (cookware.GetKitchenVoType() != m_currentTutorial.GetTouchType()) {
							return false;
						}
					}
				}
			}
			return true;
		}
		/*================================================================================
		=tutorial
		================================================================================*/
		
		protected override void Awake ()
		{
			SetOnCloseApplication(new Callback(OnCloseApplication));
			s_onWakeApplication = new Callback(OnWakeApplication);
			
			// Awakeで初期化を行わないとBaseCookwareのコレクション登録が行えない。
			m_cookingProxy = CookingProxy.GetInstance;
			BaseCookware.SetStorage(m_cookingProxy);
			base.Awake ();
		}
		
		private void OnCloseApplication ()
		{
			OnMenu ();
			SetOnCloseApplication(new Callback(OnCloseApplication));
			if (!m_isShowMenu) {
				GameUtils.StopCookingTime ();
			}
		}
		
		private void OnWakeApplication ()
		{
			if (!m_isShowMenu) {
				WaitOneFrame(new Callback(GameUtils.RunCookingTime));
			}
		}
		
		protected override void UpdateChildScene () {}
		
		private void OnDestroy()
		{
			DisposeSingletons();
			
			SetOnCloseApplication(null);
			s_onWakeApplication = null;
			
			SoundManager.getInstance.StopAllSe();
		}
		
		protected override void Initialize()
		{
			if(m_cookingProxy == null) { return; }
			
			m_startCooking = false;
			m_masterProxy	= RootProxy.GetInstance.GetMasterProxy();
			
			m_userProxy	= RootProxy.GetInstance.GetUserProxy();
			m_stageParam = new StageParamVO();
			
			BaseCookware.StopCooking();

			InitStageTutorial();

			// ステージの見た目とステージに関するﾏｽﾀ作る
			m_upgradeProxy = new UpgradeProxy();
			m_isEndless = m_cookingProxy.IsEndless();
			int stageLevel = m_cookingProxy.GetLevel() + (m_isEndless ? 40 : 0);
			var interiors = m_upgradeProxy.GetInteriors(m_cookingProxy.GetHighestShopProgressMaster());
			m_interiors = interiors.FindAll(a => {return a.IsEnable();});
			
			var kitchens = m_upgradeProxy.GetKitchens(m_cookingProxy.GetHighestShopProgressMaster());
			var shows = kitchens.FindAll(a => { return a.IsShowBg () && a.GetRequireClearLevel() < stageLevel; });
			m_kitchens = shows.FindAll(a => { return a.IsCookware(); });
			m_foods = shows.FindAll (a => { return a.IsFoodstuff(); });
			
			CalcInteriorEffects();
			
			m_cookingProxy.CreateCookingRecordVO();
			m_recordVO = m_cookingProxy.GetCookingRecordVO();
			
			CreateHeader();
			CreateKitchen();
			AddInteriorImages();
			AddCookwareImages();
			
			SoundManager.getInstance.PlayBgm(m_cookingProxy.GetBgmEnum());
			
			SaveLastPlayLevel();
			
			StartCoroutine(AfterGenerates());
		}
		
		private void SaveLastPlayLevel()
		{
			ShopProgressVO prog = m_cookingProxy.GetShopProgress();
			if (prog == null) {
				return;
			}
			GamePrefs.SetInt(prog.GetLastPlayLevelKey(), m_cookingProxy.GetLevel());
		}
		
		private IEnumerator AfterGenerates()
		{
			CreateCookingEffect();
			GarbageCanSettings();
			CreateCustomers();
			PreloadMoveEffects();
			CreateTouchEventListener();
			
			yield return new WaitForEndOfFrame();
			
			StandbyStartCameraPosition();
			
			yield return null;
			
			FadeIn(FinishedFadeIn);
		}
		
		private void FinishedFadeIn ()
		{
			if (Everyplay.IsRecording())
			{
				Everyplay.StopRecording();
			}
			if (Everyplay.IsSupported() &&
				Everyplay.IsRecordingSupported())
			{
				Everyplay.StartRecording();
			}

			string shopType = m_cookingProxy.GetShopMaster().GetShopType().ToLower();
			AssetBundlesStorehouse.GetInstance.DeleteAssetBundle(shopType + "_upgrade_interior", false);
			StartCoroutine(StartScroll());
		}
		
		private void StandbyStartCameraPosition()
		{
			if(m_cookingParent != null) {
				Vector3 pos = m_cookingParent.position;
				pos.y -= START_SCROLL_OFFSET_Y;
				m_cookingParent.position = pos;
			}
		}
		
		private IEnumerator StartScroll()
		{
			if(m_cookingParent != null) {
				Vector3 pos = m_cookingParent.position;
				m_defaultCookingPositionY = pos.y + START_SCROLL_OFFSET_Y;
				
				StartScrollSkipTouchListener();
				m_isScrollAnimation = true;
				while(true)
				{
					pos = m_cookingParent.position;
					pos.y += EFFECT_SKIP_TOUCH_DISTANCE * Time.deltaTime;
					if (pos.y >= m_defaultCookingPositionY) {
						pos.y = m_defaultCookingPositionY;
						m_cookingParent.position = pos;
						m_isScrollAnimation = false;
						break;
					}
					m_cookingParent.position = pos;
					yield return null;
				}
			}
			StartAnimation();
		}
		
		private void StartScrollSkipTouchListener()
		{
			if (m_touchListener != null) {
				var touchBeginPos = Vector2.zero;
				m_touchListener.SetTouchBegan = (touchPos) => {
					touchBeginPos = touchPos;
				};
				
				m_touchListener.SetTouchEnded = (touchPos) => {
					if (UnityUtils.Distance2D (touchBeginPos, touchPos) > EFFECT_SKIP_TOUCH_DISTANCE) return;
					
					ForceFinishScroll();
				};
			}
		}
		
		private void ForceFinishScroll()
		{
			Vector3 pos = m_cookingParent.position;
			pos.y = m_defaultCookingPositionY;
			m_cookingParent.position = pos;
		}
		
		private void StartAnimation()
		{
			BaseCookware.StopCooking();
			
			if (RootProxy.GetInstance.GetMdCollaboProxy().ExistMdCollabo (m_cookingProxy.GetShopCode())== false)
			{
				var code = RootProxy.GetInstance.GetCollaboProxy().CollaboShopCode;
				if (m_cookingProxy.GetShopCode() == code) {
					CollaboSelectLevel.PreBuild();
				} else {
					SelectLevelWindow.PreBuild();
				}
			}

			var go = StageStartAnimation.Build(m_isEndless);
			SetPopup(go);
			m_startAnimation = go.GetComponent<StageStartAnimation>();
			if(m_startAnimation != null)
			{
				m_startAnimation.SetOnClose(new Callback(StartCooking));
				m_startAnimation.SetParams(m_cookingProxy.GetShopLevelProgress());
				m_startAnimation.SetFinishedPrepared(true);
			}
		}
		
		
		private void StartCooking()
		{
			m_startAnimation = null;
			
			GameUtils.StopCookingTime ();
			if (m_isEndless && OpenTutorialWindow(TutorialMasterVO.TutorialScene.PLAY_EXTRA_MODE, StartCooking)) { return; }
			
			BaseCookware.SetCustomerManager(m_customerManager);
			m_customerManager.StartComing();
			m_header.StartCooking();
			m_cookingProxy.StartCooking();
			BaseCookware.StartCooking();
			TouchListener.EnabledTouches();
			
			SearchFirstEnabledTutorial();
			AddTouchEventListener ();
			
			GameUtils.RunCookingTime ();
			
			m_startCooking = true;
		}
		
		private void AddInteriorImages()
		{
			foreach (Interior interior in GetComponentsInChildren<Interior>())
			{
				foreach (InteriorVO interiorVO in m_interiors)
				{
					if (!interiorVO.IsEnable()) { continue; }
					
					if (interiorVO.GetPosition() == interior.GetInteriorPosition()) {
						interior.SetInteriorVO(interiorVO);
						break;
					}
				}
			}
		}
		
		private void AddCookwareImages()
		{
			foreach (BaseCookware cookware in GetComponentsInChildren<BaseCookware>())
			{
				List<KitchenVO> kitchens = cookware.IsFoodContainer() ? m_foods.ConvertAll<KitchenVO>(a => { return (KitchenVO)a;}) : m_kitchens.ConvertAll<KitchenVO>(a => { return (KitchenVO)a;});
				foreach (KitchenVO kitchenVO in kitchens)
				{
					if (!kitchenVO.IsShowBg()) { continue; }
					if (kitchenVO.GetBaseType() == cookware.GetKitchenVoType()
					    && kitchenVO.GetLevel() >= cookware.GetCookwareLevel()
					    ) {
						cookware.SetKitchenVO(kitchenVO);
						cookware.SetOnRepairCookware(OnRepairCookware);
						cookware.SetOnShowRepairButton(OnShowRepairButton);
						break;
					}
				}
			}
			
			var bonus = GetComponentInChildren <BonusFood>();
			if (bonus != null) {
				bonus.SetOnChargeBonusItemButton(OnChargeBonusItemButton);
				bonus.SetIsOnline (m_cookingProxy.GetUser().IsOnLine ());
			}
		}
		
		private void FadeIn(Callback callback)
		{
			Loading loading = Loading.GetCurrentSource();
			if (loading == null) { return; }
			loading.OpenAnimation(new Callback(() => {
				loading.Dispose();
				SafePerform(callback);
			}));
			
			ShowNowLoading (false);
		}
		
		private void CalcInteriorEffects()
		{
			m_addCustomerCount = 0;
			m_addTipValue = 0;
			m_addWaitTime = 0;
			m_addEvalutionTime = 0;
			foreach (InteriorVO interior in m_interiors)
			{
				m_addTipValue += interior.GetAddTips();
				m_addWaitTime += interior.GetUpTime();
				m_addEvalutionTime += interior.GetUpEvalutionTime();
				m_addCustomerCount += interior.GetAddCustomerNum();
			}
			
			m_cookingProxy.SetAddCustomerCount(m_addCustomerCount);
		}
		
		private void GarbageCanSettings()
		{
			m_garbageCan = GetGarbageCan();
			if(m_garbageCan != null) {m_garbageCan.SetGarbageFood(GarbageFood);}
		}
		
		private void CreateKitchen()
		{
			string shopType	 = m_cookingProxy.GetShopMaster().GetShopType();
			shopType = Utils.ToTitleCase (shopType);
			string path		 = "Prefab/Stage/" + shopType + "/Cooking/Cooking";
			GameObject go	 = AssetBundlesStorehouse.GetInstance.GetGameObject(path);

			Cooking cooking = go.GetComponent<Cooking>(false);
			if (cooking != null) {
				cooking.Create(shopType);
				m_interiorBg = cooking.GetInteriorBg();
				m_kitchenBg = cooking.GetKitchenBg();
			}

			UnityUtils.SetParent(m_cookingParent, go, false);
			
			m_cookwares = go.GetComponentsInChildren<BaseCookware>(false);
			foreach (BaseCookware cookware in m_cookwares)
			{
				cookware.SetCookingProcessFinished(FinishedProcess);
				cookware.SetCookingProcessFaild(FailedProcess);
				cookware.SetAcceptedCommodity(AcceptedCommodity);
				cookware.SetPassedCommodity(PassedCommodity);
				cookware.SetOnTouched(CookwareOnTouched);
				cookware.SetBreakCookware(BreakCookware);
				cookware.SetCookingComplete(CookingCompleted);
			}
		}
		
		private void CreateHeader() {
			if(m_header == null) {
				Transform header = transform.Find("Header");
				if(header == null) { return; }
				GameObject go;
				if (m_isEndless) {
					go = SetPrefab("Prefab/Common/Header/EndlessHeader", header, false);
				} else {
					go = SetPrefab("Prefab/Common/Header/StageHeader", header, false);
				}
				m_header = go.GetComponent<ICookingHeader>(false);
			}
			if(m_header != null) {
				ShopLevelProgressVO shopLevelProg = m_cookingProxy.GetShopLevelProgress();
				if (shopLevelProg.GetShopCode() != 2 || shopLevelProg.GetLevel() != 1 || shopLevelProg.IsClear()) {
					m_header.SetOnMenu(OnMenu);
				}
				m_header.SetOnFinish(OnCookingFinish);
				m_header.SetShopLevelMaster(m_cookingProxy.GetShopLevelMaster());
				m_header.SetRecordVO(m_recordVO);
				m_header.SetIsOnline (m_userProxy.GetUser().IsOnLine ());
			}
		}
		
		private void CreateCustomers()
		{
			m_customerManager = CustomerManager.GetInstance();
			if(m_customerManager != null)
			{
				m_customerManager.SetEndless(m_isEndless);
				m_customerManager.SetCustomers(m_cookingProxy.CreateCustomers(m_addTipValue, m_addWaitTime, m_addEvalutionTime));
				m_customerManager.SetOnAppearedCustomer(OnAppearedCustomer);
				m_customerManager.SetTouchedMoney(OnTouchedMoney);
				m_customerManager.SetFinish(OnCookingFinish);
				m_customerManager.SetDeliveryCompleted(OnDeliveryCompleted);
				m_customerManager.SetOnDeliveried(OnDeliveried);
				m_customerManager.SetStartDelivery(Ordered);
				m_customerManager.SetBonusOrder(BonusOrder);
				m_customerManager.SetStageParam(m_stageParam);
			}
		}
		
		private void DeliveryFaild (Customer customer)
		{
			if(m_isEndless)
			{
				if (m_cookingEffectManager != null)
					m_cookingEffectManager.EndlessDeliveryFailedEffect(customer, m_header.GetMissEffectPosition(), () => {m_header.DeliveryFailed();});
			}
			else
			{
				if(m_cookingEffectManager != null)
					m_cookingEffectManager.ExpireComboEffect(customer, m_recordVO);
			}
			
			m_cookingProxy.DeliveryFaild();
			DeliveryFaildTutorial();
		}
		
		private void CreateCookingEffect()
		{
			m_cookingEffectManager = CookingEffectManager.GetInstance();
			m_cookingEffectManager.Caching(m_isEndless);
		}
		
		private void CreateTouchEventListener()
		{
			if(m_touchListener != null) { return; }
			m_touchListener	= TouchListener.Build("TouchListener");
		}
		
		private void AddTouchEventListener()
		{
			if(m_touchListener == null) { return; }
			m_touchListener.UseWorldPoint();
			m_touchListener.SetTouchBegan = TouchBegin;
			m_touchListener.SetTouchMoved = TouchMove;
			m_touchListener.SetTouchEnded = TouchEnded;
			m_touchListener.SetTouchCanceled = TouchCanceled;
		}
		
		private void DisabledTouchEventListener()
		{
			if(m_touchListener == null) { return; }
			m_touchListener.SetTouchBegan = null;
			m_touchListener.SetTouchMoved = null;
			m_touchListener.SetTouchEnded = null;
			m_touchListener.SetTouchCanceled = null;
		}
		
		private void OnCookingFinish()
		{
			m_header.FinishCooking();
			m_recordVO.SetPlayTime(m_header.GetClearTime());
			m_cookingProxy.FinishCooking();
			
			if(m_header.IsTimeUp())
			{
				m_customerManager.ForceFinish();
			}
			else
			{
				DelayAndRun(2f, new Callback(m_customerManager.ForceFinish), false);
			}
			
			BaseScene.SetOnCloseApplication(null);
			StartCoroutine(m_customerManager.WaitForFinish(new Callback(OnFinish)));
		}
		
		private void OnFinish ()
		{
			BaseCookware.StopCooking();
			SoundManager.getInstance.StopAllSe();
			DisabledTouchEventListener();
			m_cookingProxy.SendClearedStageTutorials();

			if(m_recordVO.IsCollabo()) {
				MultipleApiLoad(new Callback(ShowResultEffect), new Action<Callback>[]
				                {
									SendCollaboResult,
									ShowFinishEffect
				                });
				return;
			}
			
			UpdateKitchenVO();
			m_cookingProxy.SaveCookingRecord();

			MultipleApiLoad(new Callback(ShowResultEffect), new Action<Callback>[]
			                {
				SendResult,
				ShowFinishEffect
			                });
		}
		
		private void SendResult (Callback callback)
		{
			m_cookingProxy.SendResult(callback, ShowResultError);
		}
		
		private void SendCollaboResult (Callback callback)
		{
			if (UnityUtils.IsOnline() == false)
			{
				PopupRetry(new Callback(() => {
					SendCollaboResult (callback);
				}), new Callback(BackTitle));
				return;
			}
			
			m_cookingProxy.SendCollaboResult (() => {
				UpdateKitchenVO();

				m_cookingProxy.SaveCookingRecord();

				SafePerform (callback);
			}, code => {
				switch (code)
				{
				case ErrorCode.Collabo_CollaboUnavailable:
					UpdateKitchenVO();
	
					m_cookingProxy.SaveCookingRecord();

					AlertBox.Create(AlertBox.ALERTBOX_TYPE.NO, Lib.GameUtils.GetCommonErrorTitle(), "ERROR_9_KONOIBENTOHASUDENISHURYOSHITEIMASU",new Callback(BackTitle));
					break;
				default:

					PopupRetry(new Callback(() => {
						SendCollaboResult (callback);
					}), new Callback(BackTitle));
					break;
				}
			});
		}
		
		private void ShowResultError (AlertBox.ALERTBOX_TYPE type, Callback callback, string title, string message)
		{
			AlertBox.Create(type, title, message, value => {
				OnErrorResult(value, callback);
			});
		}
		
		private void OnErrorResult (bool value, Callback callback)
		{
			if (value) {
				SendResult(callback);
			} else {
				BackTitle();
			}
		}
		
		private void UpdateKitchenVO ()
		{
			foreach (KitchenVO kitchenVO in m_kitchens)
			{
				m_cookingProxy.UpdateKitchenRecord(kitchenVO);
			}
		}
		
		private void DisposeSingletons()
		{
			if (m_customerManager != null)
			{
				m_customerManager.Dispose();
				m_customerManager = null;
			}
			if (m_cookingEffectManager != null)
			{
				m_cookingEffectManager.Dispose();
				m_cookingEffectManager = null;
			}
		}
		
		private void OnAppearedCustomer()
		{
			if(m_header != null) { m_header.AppearedCustomer(); }
		}
		private void OnDeliveried(CommodityVO commodity, Vector3 effectPos)
		{
			m_cookingProxy.DeliveryCommodity(commodity);
			
			if(m_cookingEffectManager != null) { m_cookingEffectManager.ComboEffect((Vector2)effectPos, m_recordVO); }
			m_header.AddCombo();
		}
		
		private void OnDeliveryCompleted(Customer customer)
		{
			CustomerVO customerVO = customer.GetCustomer();
			if(customerVO.IsTimeUp()) { DeliveryFaild(customer); return; }
			if(customerVO.IsCompletedOrder() == false) { return; }
			
			m_cookingProxy.DeliveryComplete(customerVO);
			
			if(m_isEndless)
			{
				if (m_cookingEffectManager != null) {
					m_cookingEffectManager.EndlessDeliveriedEffect(customer, m_recordVO, m_touchEndedPos, m_header.GetPerfectPosition(), ()=>{m_header.AddPerfect();});
				}
			}
			else
			{
				if(m_cookingEffectManager != null)
					m_cookingEffectManager.DeliveryCompleteEffect(customer, m_recordVO, AddPerfect, m_touchEndedPos, m_header.GetPerfectPosition());
			}
			
			PopMoneyTutorial();
		}
		
		private void AddPerfect()
		{
			if(m_header != null) { m_header.AddPerfect(); }
		}
		
		
		
		private void GarbageFood(int value)
		{
			m_cookingProxy.CalcDisposed(value);
			if(m_cookingEffectManager != null) { m_cookingEffectManager.CostEffect(m_touchEndedPos, value); }
			UpdateHeader();
		}
		
		private void OnTouchedMoney (CustomerVO customerVO, Vector2 pos)
		{
			m_cookingProxy.CalcProfit(customerVO);
			if(m_cookingEffectManager != null) { m_cookingEffectManager.MoneyEffect(m_header.GetCoinIconPosition(), pos, ()=>{FinishedMoneyEffect(customerVO);}); }
			TouchedMoney();
		}
		
		private void FinishedMoneyEffect(CustomerVO customerVO)
		{
			UpdateHeader();
		}
		
		private void UpdateHeader() {
			if(m_header != null) { m_header.AddCoin(); }
		}
		
		private bool IsFirstStage()
		{
			return m_cookingProxy.GetShopProgress().GetHighestCleardLevel() == 0 && m_cookingProxy.GetShopCode() == 2;
		}
		
		//**************************************************
		protected override void OnBackKey ()
		{
			if (m_isScrollAnimation) {
				ForceFinishScroll();
			}
			else if (m_playClearEffect) {
				if (m_touchListener != null) {
					m_touchListener.ForceTouchEnd();
				}
			} else {
				OnMenu();
			}
		}
		
		
		private void OnMenu()
		{
			bool isEnabledHomeAndRetryButton = true;
			
			if (ExistComponentInChildren<BonusItemWindow>(false)) return;
			if (ExistComponentInChildren<Pause>(false)) { return; }
			if(m_startCooking == false) { return; }
			if(!BaseCookware.IsCooking()) { return; }
			if (IsFirstStage()) {
				isEnabledHomeAndRetryButton = false;
			}
			else if ( m_currentTutorial != null ) {
				isEnabledHomeAndRetryButton = false;
			}
			else if ( m_stageParam.IsOperationDisable() ) {
				isEnabledHomeAndRetryButton = false;
			}
			
			ForceFinishEndedTouchAnimation ();
			TouchListener.DisabledTouches();
			
			var go = Pause.Build();
			Pause view = go.GetComponent<Pause>(false);
			if (view == null) {
				if (go != null)Destroy(go);
				return;
			}
			
			view.EnabledHomeAndRetryButton(isEnabledHomeAndRetryButton);
			Dictionary<string, Callback> listeners = new Dictionary<string, Callback>
			{
				{ Pause.BACK_HANDLE,	 new Callback(OnMenuClose) },
				{ Pause.RETRY_HANDLE,	 new Callback(OnRetry) },
				{ Pause.HOME_HANDLE,	 new Callback(OnBackHome) },
				{ Pause.OPTION_HANDLE,	 new Callback(OnOption) }
			};
			
			view.SetListeners(listeners);			
			
			SetPopup(go);
			m_isShowMenu = true;
		}
		private void ForceFinishEndedTouchAnimation()
		{
			if (m_cookwares == null) return;
			foreach (BaseCookware cookware in m_cookwares) {
				cookware.ForceFinishEndedTouchAnimation ();
			}
		}
		
		
		private void OnMenuClose()
		{
			TouchListener.EnabledTouches();
			m_isShowMenu = false;
		}
		
		private void OnOption()
		{
			Option.ShowOption();
		}
		
		private void OnWebView(string url)
		{	
			GameObject go = WebViewWindow.Build(string.Empty);
			SetPopup(go);
			
			WebViewWindow webView = go.GetComponent<WebViewWindow>();
			webView.Open(url);
			SetPopup(go);
		}

		private void InitMoveEffect(Vector2 touchPos)
		{
			if(m_moveTrailEffect == null) {
				m_moveTrailEffect = AssetBundlesStorehouse.GetInstance.GetGameObject("Prefab/Common/Effect/MoveTrail");
			}
			if(m_moveTrailEffect != null) {
				m_moveTrailEffect.SetActive (false);
				m_moveTrailEffect.transform.position = new Vector3(touchPos.x, touchPos.y, 0f);
			}
		}
		
		private void PreloadMoveEffects()
		{
			GameObject prefab = AssetBundlesStorehouse.GetInstance.GetPrefab("Prefab/Common/Effect/MoveEffect");
			for (int i = 0; i < 50; i++) {
				GameObject go = Instantiate(prefab);
				go.SetActive(false);
				Effect effect = go.GetComponent<Effect>();
				if (effect != null) {
					effect.DontDestroy();
				}
				m_moveEffects.Add(go);
			}
		}
		
		private GameObject GetMoveEffect()
		{
			bool recreate = false;
			GameObject go = null;
			if (m_moveEffects.Count > 0) {
				go = m_moveEffects[0];
				m_moveEffects.RemoveAt(0);
				if (go == null) {
					recreate = true;
				}
			}
			else {
				recreate = true;
			}
			
			if (recreate) {
				go = AssetBundlesStorehouse.GetInstance.GetGameObject("Prefab/Common/Effect/MoveEffect");
				Effect effect = go.GetComponent<Effect>();
				if (effect != null) {
					effect.DontDestroy();
				}
				return go;
			}
			return go;
		}
		
		private void ResetTouchEffect(GameObject go)
		{
			go.SetActive(false);
			m_moveEffects.Add(go);
		}
		
		private void ShowMoveEffect(Vector2 touchPos)
		{
			if(m_moveTrailEffect != null && m_recordVO != null) {
				int combo = m_recordVO.GetCombo();
				if (combo > 60) {
					combo = 60;
				}
				TrailRenderer trail = m_moveTrailEffect.GetComponent<TrailRenderer>();
				if (trail != null) {
					trail.time = combo * 0.005f;
					m_moveTrailEffect.SetActive (true);
					m_moveTrailEffect.transform.position = new Vector3(touchPos.x, touchPos.y, 0f);
				}
				GameObject go = GetMoveEffect();
				if (go == null) { return;}
				
				go.SetActive (true);
				go.transform.position = m_moveTrailEffect.transform.position;
				
				Effect effect = go.GetComponent<Effect>();
				if(effect != null) {
					effect.SetEffectTime(combo * 0.021f);
					effect.ResetTime();
					effect.SetCallback(() => {
						ResetTouchEffect(go);
					});
				}
				else {
					ResetTouchEffect(go);
				}
			}
		}
		
		//**************************************************
		// Cookingのタッチイベント
		//**************************************************
		private void FirstEnabled()
		{
			if (ActionFinished()) { return; }
			SearchFirstEnabledTutorial();
		}
		
		private void PassedCommodity (BaseCookware baseCookware)
		{
#if DEBUG
			Debug.Log (baseCookware.GetKitchenVoType());
#endif
		}
		
		private void AcceptedCommodity(BaseCookware baseCookware)
		{
			if (ActionFinished()) { return; }
			
			SearchAcceptedFoodTutorial(baseCookware);
		}
		
		private void FinishedProcess(BaseCookware baseCookware) {
			if (ActionFinished()) { return; }
			
			CookingProcessFinishedTutorial(baseCookware);
		}
		
		private void Ordered(DeliverySpace deliverySpace)
		{
			if (ActionFinished()) { return; }
			
			OrderTutorial(deliverySpace);
		}
		
		private void CantDelivery ()
		{
			if (m_currentTutorial != null && !m_currentTutorial.CantDelivery()) { return; }
			if (ActionFinished()) { return; }
			
			if (m_currentTutorial == null) {
				CantDeliveryTutorial();
			}
		}
		
		private void BonusOrder()
		{
			if (ActionFinished()) { return; }
			
			BonusOrderTutorial();
		}
		
		private void FailedProcess(BaseCookware baseCookware)
		{
			if (ActionFinished()) { return; }
			
			CookingProcessFaildTutorial(baseCookware);
		}
		
		private void DeliveryCompleted(DeliverySpace deliverySpace) {
			if (ActionFinished()) { return; }
		}
		
		private void CookingCompleted(BaseCookware baseCookware)
		{
			if (ActionFinished()) { return; }
			
			CookingCompleteTutorial(baseCookware);
		}
		
		private void CookwareOnTouched(BaseCookware cookware) {
			if (ActionFinished()) { return; }
		}
		
		private void BreakCookware() {
			if (ActionFinished()) { return; }
			
			BreakCookwareTutorial();
		}
		
		private void TouchedMoney()
		{
			if (ActionFinished()) { return; }
			if (m_currentTutorial != null && m_currentTutorial.IsPopMoney()) {
				DisposeTutorialWindow ();
			}
		}
		
		private bool ActionFinished()
		{
			if (m_tutorialWindow == null) { return false; }
			
			if (m_currentTutorial == null) { return false; }
			
			if (m_currentTutorial.CanTouch()) {
				
				m_tutorialWindow.SatisfyConditions();
				return true;
			}
			return false;
		}
		
		//**************************************************
		private void TouchBegin(Vector2 touchPos)
		{
			if(m_isShowMenu) { return; }
			
			if (m_currentTutorial != null && !m_currentTutorial.CanTouch()) {
				if (m_tutorialWindow != null) {
					m_tutorialWindow.OnScreenTouch();
				}
				return;
			}
			
			GameObject hitObject = GetHitObject(touchPos);
			if (!IsTutorialOperationTarget(hitObject)) {
				return;
			}
			
			if (m_currentTutorial == null && m_stageParam.IsOperationDisable()) {
				return;
			}
			
			if (m_currentTutorial != null && m_currentTutorial.IsAcceptFinishProcess() && ExistComponent<SemiAutoCookware>(hitObject)) {
				return;
			}
			
			InitMoveEffect(touchPos);
			m_touchTarget = hitObject;
			if(m_touchTarget == null) { return; }
			m_touchTargetSource = m_touchTarget.GetComponent<BaseTouch>();
			if(m_touchTargetSource == null) { return; }
			m_touchTargetSource.TouchBegan(touchPos);
		}
		
		private void TouchMove(Vector2 touchPos)
		{
			if(m_isShowMenu) { return; }
			
			ShowMoveEffect(touchPos);
			if(m_touchTargetSource == null) { return; }
			m_touchTargetSource.TouchMoved(touchPos);
			
			GameObject go = GetHitObject(touchPos);
			
			m_drops.Add(go);
			if (m_drops.Count > STACK_DROP_COUNT) {
				m_drops.RemoveAt(0);
			}
			
			if (go != null && m_touchTargetSource != null && m_touchTargetSource is BaseCookware) {
				BaseCookware baseCookware = (BaseCookware)m_touchTargetSource;
				if (baseCookware.IsGrabbing()) {
					BaseCookware moveOnCookware = go.GetComponent<BaseCookware>();
					if (moveOnCookware != null) {
						moveOnCookware.Rollover(m_touchTarget);
					}
				}
			}
			
			if (m_preRollOver != null && m_preRollOver != go) {
				BaseCookware cookware = m_preRollOver.GetComponent<BaseCookware>();
				if (cookware != null) {
					cookware.Rollout();
				}
			}
			
			m_preRollOver = go;
		}
		
		private void TouchCanceled(Vector2 touchPos)
		{
			TouchEnded(touchPos, null);
		}
		
		private void TouchEnded(Vector2 touchPos)
		{
			TouchEnded(touchPos, GetHitObject(touchPos));
		}
		
		/// <summary>
		/// touchをcancelした場合drop=nullとしてTouchEndedを呼ぶ
		/// </summary>
		/// <param name="touchPos"></param>
		/// <param name="drop"></param>
		private void TouchEnded(Vector2 touchPos, GameObject drop)
		{
			if(m_isShowMenu) { return; }
			
			if(m_tutorialWindow != null) { m_tutorialWindow.OnScreenTouched(); }
			
			if (m_currentTutorial != null && !m_currentTutorial.CanTouch()) {
				return;
			}
			
			m_drops.Add(drop);
			if (m_drops.Count > STACK_DROP_COUNT) {
				m_drops.RemoveAt(0);
			}
			
			bool isDeliveryOnly = m_currentTutorial != null && m_currentTutorial.IsDeliveryOnly();
			if (m_stageParam.IsOperationDisable() || isDeliveryOnly) {
				foreach (var objects in m_drops) {
					if (objects != null && objects.GetComponent<GarbageCan>() != null) {
						m_drops.Clear();
						break;
					}
				}
			}
			
			// 初プレイ時はゴミ箱を触っても捨てれない
			if (IsFirstStage()) {
				foreach (var objects in m_drops) {
					if (objects != null && objects.GetComponent<GarbageCan>() != null) {
						m_drops.Clear();
						break;
					}
				}
			}
			
			if (isDeliveryOnly && !(m_touchTargetSource is FoodSpace)) {
				m_touchTargetSource = null;
			}
			
			m_touchEndedPos	= touchPos;
			
			if (m_preRollOver != null) {
				AddFoodCookware addFoodCookware = m_preRollOver.GetComponent<AddFoodCookware>();
				if (addFoodCookware != null) {
					addFoodCookware.Rollout();
				}
			}
			
			if (m_touchTargetSource == null) {
				m_drops.Clear();
				return;
			}
			
			m_drops.Reverse();
			bool deliveryCompleted = m_touchTargetSource.TouchEnded(touchPos, m_drops);
			if (!deliveryCompleted) {
				foreach (GameObject drops in m_drops) {
					if (ExistComponent<DeliverySpace>(drops)) {
						CantDelivery();
						break;
					}
				}
			}
			
			m_touchTargetSource	= null;
			m_touchTarget		= null;
			m_preRollOver		= null;
			m_drops.Clear();
		}
		
		private readonly List<Vector2> m_distances = new List<Vector2>
		{
			new Vector2(0,0),
			new Vector2(-10,0),
			new Vector2(10,0),
			new Vector2(0,10),
			new Vector2(0,-10),
			new Vector2(7,7),
			new Vector2(7,-7),
			new Vector2(-7,-7),
			new Vector2(-7,7)
		};
		
		/// <summary>
		/// 今回のタッチ位置にあるオブジェクト情報を返します
		/// </summary>
		/// <param name="pos">ワールド座標</param>
		/// <returns>Gameobject object</returns>
		private GameObject GetHitObject(Vector2 pos)
		{
			foreach (Vector2 distance in m_distances)
			{
				Vector2 point = pos + distance;
				if (Physics2D.OverlapPoint(point))
				{
					RaycastHit2D hitPoint = Physics2D.Raycast(point, -Vector2.up);
					if (hitPoint) {
						GameObject hitCollider = hitPoint.collider.gameObject;
						return hitCollider;
					}
				}
			}
			return null;
		}
		
		/// <summary>
		/// 壊れてる調理器具の修理ボタンが押された時の処理
		/// </summary>
		/// <param name="value">Value.</param>
		private void OnRepairCookware (KitchenVO value)
		{
			m_cookingProxy.RepairCookware(value);
		}
		
		/// <summary>
		/// 壊れてる調理器具に登録する処理
		/// </summary>
		private void OnShowRepairButton(KitchenVO value)
		{
			if (value == null) {
				return;
			}
			value.SetUserCoin(m_cookingProxy.GetUserCoin());
		}
		
		private void ShowChargeBonusItemWindow ()
		{
			var window = GetComponentInChildren <BonusItemWindow> ();
			if (window != null) {
				return;
			}
			var go = BonusItemWindow.Build();
			if (go == null) {
				return;
			}
			window = go.GetComponent<BonusItemWindow> (false);
			if (window == null) {
				return;
			}
			window.SetOnChargeBonusItemButton (OnChargeBonusItem);
			window.SetShopMaster (m_cookingProxy.GetShopMaster ());
			window.SetBonusItemCount (m_cookingProxy.GetCurrentBonusCount ());
			window.SetBonusFood (m_cookingProxy.GetCurrentBonusFood ());
			SetPopup (go);
		}
		
		private void OnChargeBonusItemButton ()
		{
			ShowChargeBonusItemWindow ();
		}
		
		/// <summary>
		/// チャージボタンが押された時の処理
		/// </summary>
		/// <param name="pack">Pack.</param>
		private void OnChargeBonusItem (int pack)
		{
			if (m_cookingProxy.CanChargeBonusItem (pack) == false) {
				ShowGemWindow ();
			} else {
				ShowNowLoading (true);
				m_cookingProxy.ChargeBonusItem (pack, OnChargedBonusItem, OnErrorChargeBonusItem);
			}
			return;
		}
		
		/// <summary>
		/// チャージ処理が成功した時の処理
		/// </summary>
		/// <param name="chargeBonus">Charge bonus.</param>
		private void OnChargedBonusItem (ChargeBonus chargeBonus)
		{
			ShowNowLoading (false);
			var window = GetComponentInChildren<BonusItemWindow> ();
			if (window == null) {
				return;
			}
			window.Close ();
			var bonus = GetComponentInChildren<BonusFood> ();
			if (bonus == null) {
				return;
			}
			bonus.ShowChargeEffect ();
		}
		
		/// <summary>
		/// チャージ処理が失敗した時の処理
		/// </summary>
		/// <param name="code">Code.</param>
		private void OnErrorChargeBonusItem (ErrorCode code)
		{
			ShowNowLoading (false);
			switch (code) {
			case ErrorCode.User_NotEnoughGemError:
				ShowGemWindow ();
				break;
			case ErrorCode.User_ResourceOverflowError:
				AlertBox.Create (AlertBox.ALERTBOX_TYPE.OK, Lib.GameUtils.GetCommonErrorTitle (), "KITCHENUPG_25_KONOMISENOGENTEIMENYUSHOJIKAZUJOGENNITASSHITATAMEKONYUSURUKOTOGADEKIMASENDESHITA"); 
				break;
			default:
				ShowCommonErrorWindow ();
				break;
			}
		}
		
		private void ShowGemWindow ()
		{
			var gem = AlertGem.Build ();
			if (gem == null) {
				return;
			}
			var view = gem.GetComponent<AlertGem> (false);
			if (view == null) {
				return;
			}
			Dictionary<string, Callback> listeners = new Dictionary<string, Callback> {
				{ AlertGem.SHOP_HANDLE, new Callback (OnShop) }
			};
			view.SetListeners (listeners);
			SetPopup (gem);
		}
		
		private void OnShop ()
		{
			if (m_userProxy.GetUser ().IsOnLine () == false) {
				ShowOfflineModeWindow ();
				return;
			}
			GemShop.Start ();
		}
	}
}
