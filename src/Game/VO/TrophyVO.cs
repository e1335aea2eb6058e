
/*
 * Base class for an acquired trophy. It holds the saved Data record (type, code, acquisition time
 * and confirmed flag) and a new flag that exists only in memory. Every master-backed getter calls
 * the virtual GetTrophyMaster, which returns null in this class, so those getters return an empty
 * string or 0 unless a subclass overrides it. The constructor is protected, so instances come from
 * subclasses. IsCat, IsShopIcon and IsMedal compare the stored int type against ETrophyType.
 */
namespace Game.VO
{
	public class TrophyVO
	{
		public enum ETrophyType
		{
			CAT = 1,
			SHOP_ICON = 2,
			MEDAL = 3,
		}

		public enum ESortType
		{
			ACQUIRED_DATE = 1,
			TYPE = 2,
		}

		public const string USER_GET_TOROPHY_OR_CAT = "TrophyVO.USER_GET_TOROPHY_OR_CAT";

		public struct Data
		{
			public int type;
			public int code;
			public long acquired_at;
			public int is_confirmed;
		}

		/// <summary>
		/// Held by value, so the copy from GetData does not change this object; SetIsConfirmed
		/// writes to the field directly.
		/// </summary>
		private Data m_data;
		/// <summary>
		/// Not part of Data, so GetData does not carry it.
		/// </summary>
		private bool m_isNew = false;

		protected TrophyVO(Data value)
		{
			m_data = value;
		}

		public int GetTrophyType()
		{
			return m_data.type;
		}

		public int GetCode()
		{
			return m_data.code;
		}

		public long GetAcquiredAt()
		{
			return m_data.acquired_at;
		}

		public Data GetData()
		{
			return m_data;
		}

		public string GetName()
		{
			TrophyMasterVO masterVO = GetTrophyMaster();
			if(masterVO == null){
				return string.Empty;
			}
			return masterVO.GetName();
		}

		public int GetAchievementCode()
		{
			TrophyMasterVO masterVO = GetTrophyMaster();
			if(masterVO == null){
				return 0;
			}
			return masterVO.GetAchievementCode();
		}

		public string GetAchievementDescription()
		{
			TrophyMasterVO masterVO = GetTrophyMaster();
			if(masterVO == null){
				return string.Empty;
			}
			return masterVO.GetAchievementDescription();
		}

		/// <summary>
		/// Virtual so that a subclass can supply a path without going through the master.
		/// </summary>
		public virtual string GetPrefabPath()
		{
			TrophyMasterVO masterVO = GetTrophyMaster();
			if(masterVO == null){
				return string.Empty;
			}
			return masterVO.GetPrefabPath();
		}

		public string GetListPrefabPath()
		{
			TrophyMasterVO masterVO = GetTrophyMaster();
			if(masterVO == null){
				return string.Empty;
			}
			return masterVO.GetListPrefabPath();
		}

		public string GetListAssetBundleName()
		{
			TrophyMasterVO masterVO = GetTrophyMaster();
			if(masterVO == null){
				return string.Empty;
			}
			return masterVO.GetListAssetBundleName();
		}

		public int GetGroupType()
		{
			TrophyMasterVO masterVO = GetTrophyMaster();
			if(masterVO == null){
				return 0;
			}
			return masterVO.GetGroupType();
		}

		public int GetLevel()
		{
			TrophyMasterVO masterVO = GetTrophyMaster();
			if(masterVO == null){
				return 0;
			}
			return masterVO.GetLevel();
		}

		/// <summary>
		/// Override point for every master-backed getter; returning null makes them fall back to
		/// their empty defaults.
		/// </summary>
		protected virtual TrophyMasterVO GetTrophyMaster()
		{
			return null;
		}

		public bool IsCat()
		{
			return GetTrophyType() == (int)ETrophyType.CAT;
		}

		public bool IsShopIcon()
		{
			return GetTrophyType() == (int)ETrophyType.SHOP_ICON;
		}

		public bool IsMedal()
		{
			return GetTrophyType() == (int)ETrophyType.MEDAL;
		}

		public void SetIsNew(bool value)
		{
			m_isNew = value;
		}

		public bool IsNew()
		{
			return m_isNew;
		}

		public int GetDisplayOrder()
		{
			TrophyMasterVO masterVO = GetTrophyMaster();
			if(masterVO == null){
				return 0;
			}
			return masterVO.GetDisplayOrder();
		}

		/// <summary>
		/// Stored as an int, where 1 means confirmed and any other value means not confirmed.
		/// </summary>
		public bool IsConfirmed()
		{
			return m_data.is_confirmed == 1;
		}

		public void SetIsConfirmed(bool value)
		{
			m_data.is_confirmed = value ? 1 : 0;
		}
	}
}
