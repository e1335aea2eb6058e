/*
 * Gives the home screen one lazily created access point that forwards most reads and loads to the
 * user and master proxies taken from the root proxy. The first GetInstance call builds a
 * persistent GameObject, attaches this component and wires the proxies, and every instance method
 * relies on that having happened. Besides forwarding, it holds the selected shop code, level and
 * extra flag for callers, plus the last login bonus fetched, which GetSpecialLoginBonus combines
 * with master data. Load methods adapt the caller's callbacks to the user proxy's callback types
 * and invoke them through SafePerform.
 */
using UnityEngine;
using System.Collections.Generic;
using Game.Common;
using Game.Lib;
using Game.VO;
using System;

using Definitions = Game.Common.Definitions;

namespace Game.Model
{
	public class HomeProxy : MyMonoBehaviour
	{
		/// <summary>
		/// Protected, so instances come from AddComponent in GetInstance rather than from new; when
		/// one already exists this only logs and does not stop the second.
		/// </summary>
		protected HomeProxy()             // guarantee this will be always a singleton only - can't use the constructor!
	    {
	        if (s_instance != null) 
				DebugLog("LoadLevelManager is singleton.");
		}
		/// <summary>
		/// Holder object created in GetInstance; Dispose destroys it, and with it the component.
		/// </summary>
		static GameObject m_parent;
		RootProxy m_rootProxy;
		UserProxy m_userProxy;
		MasterProxy m_masterProxy;
		RankingProxy m_rankingProxy;
		
		/// <summary>
		/// Selection state written and read by callers through the setters and getters below, with
		/// no checks on the values.
		/// </summary>
		int m_selectedShopCode;
		int m_selectedShopLevel;
		bool m_isExtra;
		public static HomeProxy s_instance = null;
		
		/// <summary>
		/// Null until a LoadLoginBonus response arrives; GetLoginBonus and GetSpecialLoginBonus
		/// read it.
		/// </summary>
		LoginBonusVO m_loginBonus;
		LoginBonusMasterVO m_loginBonusMaster;
		
		~HomeProxy()
		{
		}

		public static HomeProxy GetInstance
		{
			get
			{
				// Creates the instance only on first access; later calls return the same
				// component.
				if(s_instance == null)
				{
					m_parent = new GameObject("HomeProxy");
					s_instance = m_parent.AddComponent<HomeProxy>();
					// Keeps the holder and its proxy references alive across scene loads.
					DontDestroyOnLoad(m_parent);
					// Must run before any forwarding method, since all of them use the proxy
					// fields it fills.
					s_instance.SetProxies();
				}
				return s_instance;
			}
		}
	    
	    public static bool IsInstancable()
		{
	        return s_instance != null;
		}

		public void SetSelectedShopCode(int shopCode) { m_selectedShopCode = shopCode; }
		
		public void ConfirmLevel(int shopCode)
		{
			m_userProxy.ConfirmLevel(shopCode);
		}
		
		public FoodstuffMasterVO GetFoodstuffMaster(int shopCode, int shopLevel)
		{
			// Passes 0 as the third argument to the master proxy lookup.
			return m_masterProxy.GetNewReleaseFoodstuff(shopCode, shopLevel, 0);
		}
		
		public int GetSelectedShopCode() { return m_selectedShopCode; }

		public void SetSelectedShopLevel(int level){ m_selectedShopLevel = level; }

		public int GetSelectedShopLevel(){ return m_selectedShopLevel; }

		public void SetIsExtra(bool value) { m_isExtra = value; }

		public bool IsExtra() { return m_isExtra; }

		/// <summary>
		/// Takes the user, master and ranking proxies from the root proxy, which is itself fetched
		/// through its own GetInstance.
		/// </summary>
		void SetProxies()
		{
			m_rootProxy = RootProxy.GetInstance;
			m_userProxy = m_rootProxy.GetUserProxy();
			m_masterProxy = m_rootProxy.GetMasterProxy();
			m_rankingProxy = m_rootProxy.GetRankingProxy();
		}

		public static void Dispose()
		{
			// Destroys the holder GameObject made by GetInstance.
			GameObject.Destroy( m_parent);
		}
		public void LoadProgresses(Action callback)
		{
			m_userProxy.LoadShopProgressDatas(callback);
		}
		
		public FortuneVO GetFortuneVO(){ return m_userProxy.GetFortuneVO(); }
		
		public void LoadUser(MyMonoBehaviour.Callback complete, MyMonoBehaviour.Callback error)
		{
			// Wraps the MyMonoBehaviour callbacks as the Definitions.Callback type the user proxy
			// expects; each one runs through SafePerform.
			Definitions.Callback succeeded = () =>
			{
				MyMonoBehaviour.SafePerform(complete);
			};
			Definitions.Callback failed = () =>
			{
				MyMonoBehaviour.SafePerform(error);
			};
			m_userProxy.LoadUser(succeeded, failed);
		}
		public void LoadFortune(MyMonoBehaviour.Callback callback)
		{
			Definitions.Callback succeeded = () =>
			{
				MyMonoBehaviour.SafePerform(callback);
			};
			m_userProxy.LoadFortune(succeeded);
		}
		public void LoadUserInfo(MyMonoBehaviour.Callback callback)
		{
			Definitions.Callback succeeded = () =>
			{
				MyMonoBehaviour.SafePerform(callback);
			};
			m_userProxy.LoadUserInfo(succeeded);
		}
		public UserInfoVO GetUserInfo() { return m_userProxy.GetUserInfo(); }
		
		public void CheckAdvertisement(MyMonoBehaviour.Callback callback)
		{
			Definitions.Callback succeeded = () =>
			{
				MyMonoBehaviour.SafePerform(callback);
			};
			m_userProxy.CheckAdvertisement(succeeded);
		}
		
		public void RespondedAdvertisement(UserProxy.CallbackGem callback)
		{
			m_userProxy.RespondedAdvertisement(callback);
		}
		
		public AdvertisementMasterVO GetAdvertisementMaster() { return m_userProxy.GetAdvertisementMaster(); }
		
		public bool ExistProfit()
		{
			// Returns false while user info has not been loaded yet instead of calling into a null
			// object.
			var userInfo = m_userProxy.GetUserInfo();
			if(userInfo == null)
			{
				return false;
			}
			return userInfo.ExistProfit();
		}
		
		public void ProfitsAccept(System.Action<ResponseDataElements.ProfitAccepted> callback, MyMonoBehaviour.Callback error)
		{
			m_userProxy.ProfitsAccept(callback, () =>
			{	MyMonoBehaviour.SafePerform(error);	});
		}
		
		public void SendPlayLogs(MyMonoBehaviour.Callback finished)
		{
			// The same finished callback is given for both outcomes, so the caller continues
			// whether the log upload succeeds or fails.
			m_userProxy.SendPlayLogs(() =>
			{
				MyMonoBehaviour.SafePerform(finished);
			}, () =>
			{
				MyMonoBehaviour.SafePerform(finished);
			});
		}
		
		public void SendClearedTutorials()
		{
			TutorialProxy tutorialProxy = m_rootProxy.GetTutorialProxy();
			// Does nothing when the root proxy has no tutorial proxy.
			if(tutorialProxy == null)
			{
				return;
			}
			tutorialProxy.SendClearedTutorials();
		}
		
		public void LoadFriends(MyMonoBehaviour.Callback completed)
		{
			m_userProxy.RequestFriends(() =>
			{
				MyMonoBehaviour.SafePerform(completed);
			});
		}
		
		public List<FriendVO> GetFriends()
		{
			return m_userProxy.GetFriends();
		}
		
		public void LoadFriendProgresses(int shopCode, MyMonoBehaviour.Callback completed)
		{
			m_userProxy.LoadFriendProgresses(shopCode, () => { completed(); });
		}
		
		public Dictionary<int, CountryMasterVO> GetCountryMasters() { return m_userProxy.GetCountryMasters(); }
		
		public LoginBonusVO GetLoginBonus()
		{
			return m_loginBonus;
		}
		
		/// <summary>
		/// Returns null when the special bonus is not accepted, its code is 0 or no master exists
		/// for that code; otherwise it packs the master, its reward masters, the received flags and
		/// the login count into one object.
		/// </summary>
		public SpecialLoginBonusVO GetSpecialLoginBonus()
		{
			if(!m_loginBonus.IsAcceptSpecial())
				return null;
			
			int specialLoginBonusCode = m_loginBonus.GetSpecialLoginBonusCode();
			if(specialLoginBonusCode == 0)
				return null;
			
			SpecialLoginBonusMastersVO specialLoginBonusMaster = m_masterProxy.GetSpecialLoginBonusMaster(specialLoginBonusCode);
			if(specialLoginBonusMaster == null)
				return null;
			List<SpecialLoginRewardMastersVO> specialLoginRewardMasters = m_masterProxy.GetSpecialLoginRewardMasters(specialLoginBonusCode);
			
			bool[] receivedFlags = m_loginBonus.GetSpecialLoginBonusReceived();
			// Login count is the 1-based position of the last set flag.
			int loginCount = GetSpecialLoginBonusLoginCount(receivedFlags);
			
			// Clears the flag of the latest received day before building the result; for flags
			// {true, true, false} the count is 2 and the flags passed on become {true, false,
			// false}.
			receivedFlags[loginCount - 1] = false;
			
			SpecialLoginBonusVO special = new SpecialLoginBonusVO(specialLoginBonusMaster, specialLoginRewardMasters, receivedFlags, loginCount);
			return special;
		}
		
		/// <summary>
		/// Scans from the end; {true, false, true, false} gives 3, and all false gives 0.
		/// </summary>
		int GetSpecialLoginBonusLoginCount(bool[] flags)
		{
			for(int i = flags.Length - 1; i >= 0; --i)
			{
				if(flags[i])
					return i + 1;
			}
			
			return 0;
		}
		
		public void LoadLoginBonus(MyMonoBehaviour.Callback callback)
		{
			Action<LoginBonusVO> responseCallback = (LoginBonusVO loginBonus) =>
			{
				// Stores the bonus before invoking the callback, so GetLoginBonus already returns
				// the new value inside it.
				m_loginBonus = loginBonus;
				if(callback != null)
				{
					callback();
				}
			};
			m_userProxy.LoadLoginBonus(responseCallback);
		}
		
		public UserVO GetUser() { return m_userProxy.GetUser(); }
		public List<ShopMasterVO> GetShopMasters() { return m_userProxy.GetShopMasters(); }
		public ShopMasterVO GetShopMaster(int shopCode) { return m_userProxy.GetShopMaster(shopCode); }
		public List<ShopProgressVO> GetShopProgresses() { return m_userProxy.GetShopProgresses(); }

		public List<ShopProgressVO> GetShopProgressesWithAttachProfit() {
			return m_userProxy.GetShopProgressesWithAttachProfit ();
		}

		public ShopProgressVO GetShopProgressVO(int shopCode)
		{
			// Linear search over the user proxy's progress list; returns null when no entry has
			// the code.
			foreach(ShopProgressVO progressVO in GetShopProgresses())
			{
				if(progressVO.GetShopCode() == shopCode)
					return progressVO;
			}
			return null;
		}
		
		public ShopLevelProgressVO GetShopLevelProgress(int shopCode, int level) { return m_userProxy.GetShopLevelProgress(shopCode, level); }
		public List<ShopLevelProgressVO> GetShopLevelProgresses(int shopCode) { return m_userProxy.GetShopLevelProgresses(shopCode); }
		public uint GetTotalScore() {return m_userProxy.GetTotalScore(); }
		
		public List<AchievementVO> GetAchievements() { return m_userProxy.GetAchievements(); }
		public List<TrophyVO> GetTrophys() { return m_userProxy.GetTrophys(); }
		public List<TrophyVO> GetTrophys(int trophyType) { return m_userProxy.GetTrophys(trophyType); }
		public List<TrophyVO> GetNewTrophys() { return m_userProxy.GetNewTrophys(); }
		
		public Dictionary<int, List<CatVO>> GetCats() { return m_userProxy.GetCats(); }
		
		/// <summary>
		/// Always passes 1 as the second argument of the master lookup.
		/// </summary>
		public ShopIconMasterVO GetShopIconMaster(int shopCode) { return m_masterProxy.GetShopIconMaster(shopCode, 1); }
	}
}
