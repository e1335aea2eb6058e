/*
 * Keeps the client-side state of ranking events: the running, announced and finished event, each
 * built from master data by event code, plus collect-item missions, ranking standings and reward
 * results loaded from server endpoints. SetOpenEvent must have produced an open event before
 * LoadRankingEventInfo or the ranking-range methods run, because they use it without a null check.
 * Missions are built lazily from master data, cached in m_eventMissions and then updated with
 * server progress. Each category's own lower rank is stored in GamePrefs so GetRangeUpRankings can
 * compare it on a later call. The three network loads run the caller's callback in both their
 * success and error handlers.
 */
using System.Collections;
using System.Collections.Generic;
using static Game.Common.Definitions;
using Game.VO;

namespace Game.Model
{
	public class RankingEventProxy : BaseProxy
	{
		public RankingEventProxy()
		{
		}

		// イベント情報
		private RankingEventVO m_openRankingEvent; // 開催中のイベント情報
		private RankingEventVO m_readyRankingEvent; // 開催前のイベント情報
		private RankingEventVO m_pastRankingEvent; // 開催済のイベント情報

		// イベントミッション情報
		private List<RankingEventMissionVO> m_eventMissions;

		// 報酬情報
		private RankingEventRewardVO m_rankingEventReward;

		/// <summary>
		/// Set to true only by the error handler of LoadRankingEventInfo and back to false by its
		/// success handler; read through FinishedRankingEvent.
		/// </summary>
		private bool m_finishedRankingEvent;

		/// <summary>
		/// Key prefix for GamePrefs; each category's ToString() text is appended, so every category
		/// keeps its own saved rank.
		/// </summary>
		private static readonly string SAVE_CURRENT_RANGE = "save_current_range";

		public bool ExistOpening()
		{
			return m_openRankingEvent != null;
		}

		/// <summary>
		/// Returns false when no event is open, so the shop code is only read from an existing
		/// event.
		/// </summary>
		public bool ExistOpening(int shopCode)
		{
			if (! ExistOpening()) {
				return false;
			}

			return m_openRankingEvent.GetShopCode() == shopCode;
		}

		/// <summary>
		/// Returns 0 when no event is open; GetRankingEventMissions compares each mission's event
		/// code with this value.
		/// </summary>
		public int GetEventCode()
		{
			if (! ExistOpening()) {
				return 0;
			}
			
			return m_openRankingEvent.GetCode();
		}

		public bool ExistReady()
		{
			return m_readyRankingEvent != null;
		}

		/// <summary>
		/// A missing master clears both the open event and the cached missions, so the next mission
		/// load rebuilds from master data.
		/// </summary>
		public void SetOpenEvent(int eventCode)
		{
			MasterProxy masterProxy = GetMasterProxy();
			RankingEventMasterVO rankingEventMaster = masterProxy.GetRankingEventMaster(eventCode);
			if (rankingEventMaster == null) {
				m_openRankingEvent = null;
				m_eventMissions = null;
				return ;
			}

			m_openRankingEvent = new RankingEventVO();
			m_openRankingEvent.SetIsEventInSession(true);
			m_openRankingEvent.SetEventMaster(rankingEventMaster);
		}

		/// <summary>
		/// The announced event is marked with the announcement flag instead of the in-session flag.
		/// </summary>
		public void SetReadyEvent(int eventCode)
		{
			MasterProxy masterProxy = GetMasterProxy();
			RankingEventMasterVO rankingEventMaster = masterProxy.GetRankingEventMaster(eventCode);
			if (rankingEventMaster == null) {
				m_readyRankingEvent = null;
				return ;
			}
			
			m_readyRankingEvent = new RankingEventVO();
			m_readyRankingEvent.SetIsAnnouncement(true);
			m_readyRankingEvent.SetEventMaster(rankingEventMaster);
		}

		/// <summary>
		/// The finished event gets the master data but neither the in-session nor the announcement
		/// flag.
		/// </summary>
		public void SetPastEvent(int eventCode)
		{
			MasterProxy masterProxy = GetMasterProxy();
			RankingEventMasterVO rankingEventMaster = masterProxy.GetRankingEventMaster(eventCode);
			if (rankingEventMaster == null) {
				m_pastRankingEvent = null;
				return ;
			}
			
			m_pastRankingEvent = new RankingEventVO();
			m_pastRankingEvent.SetEventMaster(rankingEventMaster);
		}

		public RankingEventVO GetRankingEvent()
		{
			return m_openRankingEvent;
		}

		public RankingEventVO GetReadyRankingEvent()
		{
			return m_readyRankingEvent;
		}

		public RankingEventVO GetPastRankingEvent()
		{
			return m_pastRankingEvent;
		}

		/// <summary>
		/// Takes one of three paths: no open event runs the callback at once; cached missions are
		/// reset and reattached without a request; otherwise collect_info is requested and its
		/// progress applied.
		/// </summary>
		public void LoadRankingEventMissionProgresses(Callback complete)
		{
			RankingEventVO eventVO = GetRankingEvent();
			string path = "/api/events/collect_info";
			
			if (eventVO == null) {
				SafePerform(complete);
				return ;
			}

			if (m_eventMissions != null) {
				foreach (RankingEventMissionVO eventMission in m_eventMissions) {
					eventMission.SetRewardCodes(new int[0]); // 取り直し
				}

				// No request is sent on this path, so mission progress stays as last set.
				eventVO.SetRankingEventMissions(GetRankingEventMissions());
				SafePerform(complete);
				return ;
			}

			Hashtable parameters = new Hashtable {
				{ "event_code", eventVO.GetCode() },
			};
			
			// GetRankingEventMissions is called inside the update and again when attaching, so
			// both see the same cached list.
			onComplete onComplete = (byte[] bytes) => {
				RankingEventMissionVO.Response response = ParseVO<RankingEventMissionVO.Response>(bytes, false);

				// 進捗情報を Updateする
				UpdateRankingEventMissions(response.collect_items);
				m_openRankingEvent.SetRankingEventMissions(GetRankingEventMissions());
				SafePerform(complete);
			};
			
			// On a failed request the event's missions are left as they were and the callback
			// still runs.
			onError onError = (UnityEngine.Networking.UnityWebRequest www) => {
				SafePerform(complete);
			};
			
			Load(path, parameters, onComplete, onError);
		}

		/// <summary>
		/// GetRankingEventMissions runs before the null checks, so the cached list is built from
		/// master data even when the server sent nothing.
		/// </summary>
		private void UpdateRankingEventMissions(RankingEventMissionVO.ResponseData[] missions)
		{
			List<RankingEventMissionVO> eventMissions = GetRankingEventMissions();

			if (missions == null) {
				return ;
			}

			if (eventMissions == null) {
				return ;
			}

			// Each server entry is matched by collect item code; entries with no matching mission
			// are skipped.
			foreach (RankingEventMissionVO.ResponseData mission in missions) {
				RankingEventMissionVO currentMission = eventMissions.Find((RankingEventMissionVO eventMission) => {
					return (eventMission.GetCollectItemCode() == mission.code);
				});
				if (currentMission == null) {
					continue;
				}

				currentMission.Update(mission);
			}
		}

		/// <summary>
		/// Public overload used by callers that hold CollectItem data; matching and null handling
		/// are the same as the private overload.
		/// </summary>
		public void UpdateRankingEventMissions(ResponseDataElements.CollectItem[] collectItems)
		{
			List<RankingEventMissionVO> eventMissions = GetRankingEventMissions();
			
			if (collectItems == null) {
				return ;
			}
			
			if (eventMissions == null) {
				return ;
			}

			foreach (ResponseDataElements.CollectItem collectItem in collectItems) {
				RankingEventMissionVO currentMission = eventMissions.Find((RankingEventMissionVO eventMission) => {
					return (eventMission.GetCollectItemCode() == collectItem.code);
				});
				if (currentMission == null) {
					continue;
				}
				
				currentMission.Update(collectItem);
			}
		}

		/// <summary>
		/// The cache is kept only when at least one mission belongs to the current open event; an
		/// empty cached list always leads to a rebuild, since Exists finds nothing.
		/// </summary>
		private List<RankingEventMissionVO> GetRankingEventMissions()
		{
			if (m_eventMissions != null && m_eventMissions.Exists((RankingEventMissionVO item) => {
				return (item.GetEventCode() == GetEventCode());
			})) {
				return m_eventMissions;
			}

			m_eventMissions = new List<RankingEventMissionVO>();

			MasterProxy masterProxy = GetMasterProxy();
			// Needs an open event. With no collect item masters the new empty list stays cached
			// and is returned.
			List<CollectItemMasterVO> collectItemMasters = masterProxy.GetCollectItemMasters(m_openRankingEvent.GetCode());
			if (collectItemMasters == null) {
				return m_eventMissions;
			}

			foreach (CollectItemMasterVO collectItemMaster in collectItemMasters) {
				RankingEventMissionVO eventMission = CreateCollectItem(collectItemMaster);
				// CreateCollectItem returns null when data is missing, and those entries are left
				// out of the list.
				if (eventMission == null) {
					continue;
				}
				
				m_eventMissions.Add(eventMission);
			}

			return m_eventMissions;
		}

		/// <summary>
		/// Returns null when the master or MasterProxy is missing; otherwise the mission carries
		/// its item master and the reward masters for its event and item code.
		/// </summary>
		private RankingEventMissionVO CreateCollectItem(CollectItemMasterVO collectItemMaster)
		{
			if (collectItemMaster == null) {
				return null;
			}
			
			RankingEventMissionVO eventMission = new RankingEventMissionVO(new RankingEventMissionVO.Data(collectItemMaster.GetEventCode(), collectItemMaster.GetCode()));
			
			MasterProxy masterProxy = GetMasterProxy();
			if (masterProxy == null) {
				return null;
			}
			eventMission.SetCollectItemMaster(collectItemMaster);
			eventMission.SetCollectRewardMasters(masterProxy.GetCollectRewardMasters(eventMission.GetEventCode(), eventMission.GetCollectItemCode()));
			
			return eventMission;
		}
		
		/// <summary>
		/// Returns null when no mission has the given collect item code, as List.Find gives the
		/// default value.
		/// </summary>
		private RankingEventMissionVO GetEventMission(int code) {
			List<RankingEventMissionVO> eventMissions = GetRankingEventMissions();
			
			return eventMissions.Find((RankingEventMissionVO eventMission) => {
				return (eventMission.GetCollectItemCode() == code);
			});
		}

		public bool FinishedRankingEvent()
		{
			return m_finishedRankingEvent;
		}

		/// <summary>
		/// Needs an open event. On success the standings are parsed and each range of every
		/// category gets its ranking master; on error the finished flag is set instead, and the
		/// callback runs in both cases.
		/// </summary>
		public void LoadRankingEventInfo(Callback success)
		{
			string path = "/api/events/ranking_info";
			
			Hashtable parameters = new Hashtable {
				{ "event_code", m_openRankingEvent.GetCode() },
			};
			
			onComplete onComplete = (byte[] bytes) => {
				m_finishedRankingEvent = false;

				RankingEventVO.Ranking response = ParseVO<RankingEventVO.Ranking>(bytes, false);

				m_openRankingEvent.SetTypeRanking(response);

				MasterProxy masterProxy = GetMasterProxy();
				foreach (RankingEventTypeRankingVO typeRanking in m_openRankingEvent.GetTypeRankings()) {
					foreach (RankingEventTypeRankingRangeVO range in typeRanking.GetRanges()) {
						RankingMasterVO rankingMaster = masterProxy.GetRankingMaster(range.GetRankingCode());
						range.SetRankingMaster(rankingMaster);
					}
				}

				SafePerform(success);
			};
			
			onError onError = (UnityEngine.Networking.UnityWebRequest www) => {
				m_finishedRankingEvent = true;
				SafePerform(success);
			};
			
			Load(path, parameters, onComplete, onError);
		}

		// 保存したランキングの順位を更新する
		public void SaveAllRankingRange()
		{
			// Categories without an own range are skipped, so their previously saved rank stays
			// unchanged.
			foreach (RankingEventTypeRankingVO rankingType in m_openRankingEvent.GetTypeRankings()) {
				RankingEventTypeRankingRangeVO range = rankingType.GetOwnRange();
				if (range == null) {
					continue;
				}
				
				GamePrefs.SetInt(SAVE_CURRENT_RANGE + rankingType.GetRankingType().ToString(), range.GetLowerRank());
			}
		}

		/// <summary>
		/// Saves only the first category equal to rankingType that has an own range.
		/// </summary>
		public void SaveCurrentRankingRange(RankingVO.CATEGORY rankingType)
		{
			foreach (RankingEventTypeRankingVO rankingTypeOne in m_openRankingEvent.GetTypeRankings()) {
				RankingEventTypeRankingRangeVO range = rankingTypeOne.GetOwnRange();
				if (range == null) {
					continue;
				}

				if (rankingType != rankingTypeOne.GetRankingType()) {
					continue;
				}
				
				GamePrefs.SetInt(SAVE_CURRENT_RANGE + rankingTypeOne.GetRankingType().ToString(), range.GetLowerRank());
				break;
			}
		}
		
		// 順位が上がったランキングを取得する
		public List<RankingVO.CATEGORY> GetRangeUpRankings(bool isSave)
		{
			List<RankingVO.CATEGORY> rankingTypes = new List<RankingVO.CATEGORY>();
			
			foreach (RankingEventTypeRankingVO rankingType in m_openRankingEvent.GetTypeRankings()) {
				RankingEventTypeRankingRangeVO range = rankingType.GetOwnRange();
				if (range == null) {
					continue;
				}

				int previousRanking = GamePrefs.GetInt(SAVE_CURRENT_RANGE + rankingType.GetRankingType().ToString(), int.MaxValue);
				int currentRanking = range.GetLowerRank();
				if (previousRanking > currentRanking && previousRanking < int.MaxValue) {
					rankingTypes.Add(rankingType.GetRankingType());
				}
				
				// With isSave true the current rank overwrites the saved one, so the same
				// improvement is not reported again.
				if (isSave) {
					GamePrefs.SetInt(SAVE_CURRENT_RANGE + rankingType.GetRankingType().ToString(), currentRanking);
				}
			}

			return rankingTypes;
		}

		// 報酬受取情報を取得する
		public void RequestCheckReward(Callback completed)
		{
			string path = "/api/events/check_reward";

			onComplete onComplete = (byte[] bytes) => {
				RankingEventRewardVO.Response response = ParseVO<RankingEventRewardVO.Response>(bytes, false);

				if (response.ranking_event.event_code == 0) {
					m_rankingEventReward = null;
					SafePerform(completed);
					return ;
				}
				
				m_rankingEventReward = new RankingEventRewardVO(response.ranking_event);
				// The reward gets its event master, one result per result entry, and its free gems
				// and coins are added to the user's local totals.
				m_rankingEventReward.SetRankingEventMaster(GetMasterProxy().GetRankingEventMaster(m_rankingEventReward.GetEventCode()));
				
				List<RankingEventResultVO> results = new List<RankingEventResultVO>();
				RankingEventResultVO.Data[] resultsData = m_rankingEventReward.GetResults();
				if (resultsData != null) {
					foreach (RankingEventResultVO.Data resultData in resultsData) {
						results.Add(CreateRankingEventResult(resultData));
					}
				}
				m_rankingEventReward.SetRankingEventResults(results);

				UserProxy userProxy = GetUserProxy();
				userProxy.AddGemNum(m_rankingEventReward.GetFreeGem(), 0);
				userProxy.AddCoinNum(m_rankingEventReward.GetCoin());

				SafePerform(completed);
			};

			onError onError = (UnityEngine.Networking.UnityWebRequest www) => {
				m_rankingEventReward = null;
				SafePerform(completed);
			};

			Load(path, onComplete, onError);
		}
		
		/// <summary>
		/// Builds one reward master per reward code in the same order; a null code array gives an
		/// empty list.
		/// </summary>
		private RankingEventResultVO CreateRankingEventResult(RankingEventResultVO.Data data)
		{
			RankingEventResultVO result = new RankingEventResultVO(data);

			List<RankingRewardMasterVO> rankingRewardMasters = new List<RankingRewardMasterVO>();
			int[] rewardCodes = result.GetRewardCodes();
			if (rewardCodes != null) {
				foreach (int rewardCode in rewardCodes) {
					rankingRewardMasters.Add(GetMasterProxy().GetRankingRewardMaster(rewardCode));
				}
			}
			result.SetRankingRewardMasters(rankingRewardMasters);

			return result;
		}

		public RankingEventRewardVO GetRankingEventReward()
		{
			return m_rankingEventReward;
		}
	}
}
