/*
 * Keeps the player's gallery state: the three displayed medals, and an achievement list built from
 * master data merged with the user's locally recorded achievements. Server calls go through
 * ApiLoader, and each success handler updates local state before calling the caller's callback
 * through SafePerform. The singleton getter creates a persistent GameObject that hosts the
 * component. The constructor resolves the loader and master proxy, and UserProxy is fetched lazily
 * on first use. OnRequestedAchievement calls LoadAchievements itself, so the list is rebuilt
 * before server data is applied.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Core;
using Game.Common;
using Game.VO;
using static Game.VO.ResponseDataElements;
using UnityEngine;
using EventData = Game.VO.MedalVO.Selected;

namespace Game.Model
{
	/// <summary>
	/// ギャラリー情報を扱う。
	/// </summary>
	public class GalleryProxy: MyMonoBehaviour
	{
		/// <summary>
		/// Rebuilt from masters on each LoadAchievements; a user-recorded achievement replaces the
		/// master-built entry with the same code.
		/// </summary>
		private readonly List<AchievementVO> m_achievements = new List<AchievementVO>();
		private readonly List<AchievementVO> m_recievedAchievements = new List<AchievementVO>(); // 達成したアチーブメント
		/// <summary>
		/// Entries from every achievement response are appended here, one per matched code.
		/// </summary>
		private readonly List<AchievementVO> m_progressAchievements = new List<AchievementVO>(); // 進行したアチーブメント
		private static GameObject m_parent;
		
		private ApiLoader m_loader;
		private RootProxy m_rootProxy;
		private MasterProxy m_masterProxy;
		private UserProxy m_userProxy;

		/// <summary>
		/// Set from the server by RequestAchievementCount, then lowered by one per claimed reward
		/// and floored at zero.
		/// </summary>
		private int m_notReceivedCount = 0;

		#region Singleton
		
		private static GalleryProxy s_instance = null;
		
		/// <summary>
		/// AddComponent runs this before the getter assigns s_instance, so the first instance
		/// always reaches SetProxies.
		/// </summary>
		protected GalleryProxy()
		{
			if (s_instance != null)
			{
				DebugLog("LoadLevelManager is singleton.");
			}
			else
			{
				SetProxies();
			}
		}

		public void SetProxies()
		{
			m_loader = ApiLoader.GetInstance();
			m_rootProxy = RootProxy.GetInstance;
			m_masterProxy = m_rootProxy.GetMasterProxy();
		}

		public static GalleryProxy GetInstance
		{
			get
			{
				if (s_instance == null)
				{
					m_parent = new GameObject("GalleryProxy");
					s_instance = m_parent.AddComponent<GalleryProxy>();
					DontDestroyOnLoad(m_parent);
				}
				return s_instance;
			}
		}

		public List<AchievementVO> GetAchievements()
		{
			return m_achievements;
		}

		public int GetNotReceivedCount()
		{
			return m_notReceivedCount;
		}

		#endregion

		#region GetProxies

		/// <summary>
		/// UserProxyを取得する
		/// </summary>
		/// <returns></returns>
		protected UserProxy GetUserProxy()
		{
			if (m_userProxy == null)
			{
				m_userProxy = m_rootProxy.GetUserProxy();
			}
			return m_userProxy;
		}

		#endregion

		/// <summary>
		/// 表示しているメダルを保存する
		/// </summary>
		/// <param name="selected">選択されたメダルデータ</param>
		/// <param name="success">保存できた場合に呼ばれる</param>
		public void SaveSelectedMedals(Dictionary<int, MedalVO> selected, Callback success)
		{
			// When offline, success runs without saving anything, either on the server or in
			// GamePrefs.
			if (!UnityUtils.IsOnline())
			{
				SafePerform(success);
				return;
			}
			
			var codes = new List<int>();
			var list = new List<EventData>();
			
			// Codes are stored in the dictionary's enumeration order. GetSelectedMedals maps index
			// i back to position i + 1, so the two agree only when entries enumerate by position.
			foreach (var keyValue in selected)
			{
				var code = 0;
				// An empty slot is sent and stored as NONE_CODE, so the server and local copy both
				// record the gap.
				if (keyValue.Value == null)
				{
					code = MedalVO.NONE_CODE;
				}
				else
				{
					code = keyValue.Value.GetCode();
				}
				EventData data = new EventData();
				data.position_id = keyValue.Key;
				data.medal_code = code;
				list.Add(data);
				
				codes.Add(code);
			}
			
			var param = new Hashtable
			{
				{"medals", LitJson.JsonMapper.ToJson(list.ToArray())},
			};
			
			// GamePrefs is written only after the server accepts the update. No error handler is
			// passed, so on failure success is not called.
			m_loader.Load("/api/trophies/update_display", param
				, bytes =>
				{
					GamePrefs.SetIntArray("MedalMasterVO.SELECTED_MEDAL_CODES", codes.ToArray());
					SafePerform(success);
				});
		}

		/// <summary>
		/// ローカルに保存されている選択されたメダルを返す
		/// </summary>
		/// <returns></returns>
		public Dictionary<int, MedalVO> GetSelectedMedals()
		{
			var medals = new Dictionary<int, MedalVO>();

			var codes = GamePrefs.GetIntArray("MedalMasterVO.SELECTED_MEDAL_CODES");
			// Always yields keys 1 to 3. For example, stored codes [5, NONE_CODE] give {1: medal
			// 5, 2: null, 3: null}, and a missing array gives three nulls.
			for (int i = 0; i < 3; i++)
			{
				var code = MedalVO.NONE_CODE;
				if (codes != null && i < codes.Length)
				{
					code = codes[i];
				}
				if (code == MedalVO.NONE_CODE)
				{
					medals.Add(i + 1, null);
					continue;
				}
				medals.Add(i + 1, GetUserProxy().GetMedal(code));
			}
			
			return medals;
		}

		#region Achievement

		/// <summary>
		/// サーバーからアチーブメント情報を取得する
		/// </summary>
		/// <param name="success"></param>
		public void RequestAchievements(Callback success, Callback error)
		{
			m_loader.Load("/api/achievements"
				, bytes =>
				{
					var response = BaseProxy.ParseVO<AchievementVO.Response>(bytes, false);
					OnRequestedAchievement(response);
					SafePerform(success);
				}
				, www =>
				{
					SafePerform(error);
				});
		}

		/// <summary>
		/// サーバーからアチーブメント情報を受け取った
		/// </summary>
		/// <param name="response"></param>
		private void OnRequestedAchievement(AchievementVO.Response response)
		{
			// Rebuilding first means server entries whose code matches no master or local
			// achievement are skipped.
			LoadAchievements();
			foreach (var data in response.achievements)
			{
				var achievement =  m_achievements.Find(a => a.GetCode() == data.code);
				if (achievement == null)
				{
					continue;
				}
				achievement.UpdateData(data);
				m_progressAchievements.Add(achievement);
			}
		}

		public void RequestReceivedAchievement(AchievementVO achievement, Callback complete, Callback error)
		{
			// A null achievement returns without calling either callback.
			if (achievement == null)
			{
				return;
			}
			var path = "/api/achievements/received";
			var param = new Hashtable()
			{
				{"code", achievement.GetCode()},
			};
			m_loader.Load(path, param
				, bytes =>
				{
					// Rewards are applied first. The achievement is then marked received, the
					// count lowered, a user record created and complete called. Platform sync runs
					// last, with no callbacks.
					var response = BaseProxy.ParseVO<AchievementRecieved>(bytes, false);
					OnRequestedReceivedAchievement(response);
					achievement.Received();
					m_notReceivedCount = Mathf.Max(0, m_notReceivedCount - 1); // 達成報酬を受け取ったので-1する
					GetUserProxy().CreateAchivementRecord(achievement);
					SafePerform(complete);
					SyncAchievement(achievement);
				}
				, www =>
				{
					SafePerform(error);
				});
		}

		public void SyncAchievement(AchievementVO achievement, Callback complete = null,  Callback error = null)
		{
			// Maps the platform's boolean result onto the optional complete or error callback.
			Action<bool> callback = (result) =>
			                        {
				                        if (result)
				                        {
					                        SafePerform(complete);
				                        }
				                        else
				                        {
					                        SafePerform(error);
				                        }
			                        };
			AchievementManager.getInstance.ReportProgress(achievement.GetAchievementId(), callback);
		}

		public void SyncAchievements(Callback complete)
		{
			// Only received achievements are reported. Each report passes one callback as both
			// complete and error, so every step ends whichever way it turns out.
			var achievements = m_achievements.Where(vo => vo.IsReceived()).ToArray();
			var caller = new MultipleValueCaller<AchievementVO>();
			caller.CallWithSequence(complete, (Callback callback, AchievementVO value) =>
			{
				SyncAchievement(value, callback, callback);
			}, achievements);
		}

		/// <summary>
		/// サーバーから達成した報酬を受け取った
		/// </summary>
		/// <param name="response"></param>
		private void OnRequestedReceivedAchievement(AchievementRecieved response)
		{
			GetUserProxy().AddCoinNum(response.coin);
			GetUserProxy().AddGemNum(response.free_gem, 0);
			GetUserProxy().UpdateExp(response.exp);
		}

		/// <summary>
		/// ローカルからトロフィー情報を読み込む
		/// </summary>
		public void LoadAchievements()
		{
			CreateAchievements();
			
			m_recievedAchievements.Clear();
			m_recievedAchievements.AddRange(GetUserProxy().GetAchievements());
			foreach (var achievement in m_recievedAchievements)
			{
				// The local record replaces the master-built entry and is moved to the end of the
				// list.
				m_achievements.RemoveAll(a => a.GetCode() == achievement.GetCode());
				m_achievements.Add(achievement);
			}
		}

		private void CreateAchievements()
		{
			m_achievements.Clear();
			
			List<AchievementMasterVO> masters = m_masterProxy.GetAchievementMasters();

			foreach (var master in masters)
			{
				if (master == null)
				{
					continue;
				}
				// A fresh entry carries only the code and its trophy master; server progress is
				// applied later through UpdateData.
				var data = new AchievementVO.Data(master.GetCode());
				var vo = new AchievementVO(data);
				vo.SetTrophyMaster(m_masterProxy.GetTrophyMaster(vo.GetCode()));
				m_achievements.Add(vo);
			}
		}

		/// <summary>
		/// サーバーからアチーブメント達成数を取得する
		/// </summary>
		public void RequestAchievementCount(Callback complete)
		{
			var path = "/api/achievements/not_received_count";
			m_loader.Load(path
				, bytes =>
				{
					var response = BaseProxy.ParseVO<AchievementNotReceivedCount>(bytes, false);
					m_notReceivedCount = response.achievement_count;
					SafePerform(complete);
				}
				, www =>
				{
					// A failed request still calls complete, leaving the previous count unchanged.
					SafePerform(complete);
				});
		}

		#endregion
	}
}
