/*
 * Client-side state for one collaboration event: it wraps a collabo master record and adds the
 * reward masters, foodstuff masters, level cap, stamp count and participation, unlock and stamp
 * flags, each of which is set separately. The guarded getters read through to the collabo master
 * (and from there to its shop master) and fall back to 0, an empty string or null when no master
 * is set, so they can be called before SetCollaboMaster. MdCollaboResult is a separate bag of
 * public fields with no behavior.
 */
using System.Collections.Generic;
using Game.Lib;

namespace Game.VO
{
    /// <summary>
    /// Plain public fields only; nothing in this class ties its stamp count, level or reward list
    /// to an MdCollaboVO instance.
    /// </summary>
    public class MdCollaboResult
    {
        public bool stampUpdated;
        public int stampCount;
        public int level;
        public bool stageCleared;
        public List<MdCollaboReward> rewards;
    }

	public class MdCollaboVO
	{
        /// <summary>
        /// Source for the code, shop, name, dates and URLs; it stays null until SetCollaboMaster is
        /// called.
        /// </summary>
        private CollaboMasterVO m_collaboMaster;
        private List<CollaboRewardMasterVO> m_collaboRewardMasters;
        private List<FoodstuffMasterVO> m_foodstuffMasters;
        /// <summary>
        /// Stored exactly as given; nothing here compares it with the levels in the reward masters.
        /// </summary>
        private int m_levelMax;
        /// <summary>
        /// Sticky flag: SetParticipatingIn can raise it but never lowers it.
        /// </summary>
        private bool m_participatingIn;
        private bool m_unlocked;
        private bool m_stampable;
        private int m_stampCount;

		public MdCollaboVO()
		{
		}

        public void SetCollaboMaster(CollaboMasterVO value)
        {
            m_collaboMaster = value;
        }

        public int GetCode(){
            if(m_collaboMaster == null){
                return 0;
            }
            return m_collaboMaster.GetCode();
        }

        public int GetShopCode(){
            if(m_collaboMaster == null){
                return 0;
            }
            return m_collaboMaster.GetShopCode();
        }

        /// <summary>
        /// Goes through GetShopMaster, so the result is empty when either the collabo master or its
        /// shop master is missing.
        /// </summary>
        public string GetShopName()
        {
            ShopMasterVO value = GetShopMaster();
            if(value == null){
                return string.Empty;
            }

            return value.GetShopName();
        }

        public ShopMasterVO GetShopMaster(){
            if(m_collaboMaster == null){
                return null;
            }
            return m_collaboMaster.GetShopMaster();
        }

        public string GetAnnouncement()
        {
            if(m_collaboMaster == null){
                return string.Empty;
            }
            // Appends a fixed Japanese suffix meaning "now being held" to the collabo name, e.g.
            // name "X" gives "X開催中!".
            return m_collaboMaster.GetCollaboName() + "開催中!";
        }

        public string GetAnnouncementMonth(){
            if(m_collaboMaster == null){
                return string.Empty;
            }
            return m_collaboMaster.GetStartMonth();
        }
        public string GetAnnouncementDay(){
            if(m_collaboMaster == null){
                return string.Empty;
            }
            return m_collaboMaster.GetStartDay();
        }

        public string GetAnnouncementDate()
        {
            if(m_collaboMaster == null){
                return string.Empty;
            }

            // Joins start date and time, a wave dash, then end date and time, with single spaces
            // between each date and time; the date and time formats come from the master's own
            // getters.
            return m_collaboMaster.GetStartDate()
            + " " + m_collaboMaster.GetStartTime()
            + "〜" + m_collaboMaster.GetEndDate()
            + " " + m_collaboMaster.GetEndTime()
                ;
        }

		public string GetFinishDate()
		{
			// Converts the master's end Unix time to local time and formats it as MMM.dd.HH:mm
			// after a wave dash, e.g. an end of 5 March 14:30 local would read "〜Mar.05.14:30"
			// under an English culture.
			return "〜" + Core.Utils.ToLocalTime(m_collaboMaster.GetEndUnixTime()).ToString("MMM.dd.HH:mm");
		}

		public string GetFinishDateMD()
		{
			// Same conversion as GetFinishDate but without the time of day, e.g. "〜Mar.05".
			return "〜" + Core.Utils.ToLocalTime(m_collaboMaster.GetEndUnixTime()).ToString("MMM.dd");
		}

        public void SetCollaboRewardMasters(List<CollaboRewardMasterVO> collaboRewardMasters){
            // Keeps the caller's list reference; GetCollaboRewardMasters hands back that same
            // list.
            m_collaboRewardMasters = collaboRewardMasters;
        }
        public List<CollaboRewardMasterVO> GetCollaboRewardMasters(){
            return m_collaboRewardMasters;
        }

        /// <summary>
        /// The stamp-card rewards (use type Stamp) in level order; null before the rewards are set.
        /// </summary>
        public List<CollaboRewardMasterVO> GetCollaboRewardMastersTypeStamp(){
            if(m_collaboRewardMasters == null){
                return null;
            }
            // FindAll builds a new list, so the sort below never reorders the stored reward
            // masters.
            List<CollaboRewardMasterVO> rewards = m_collaboRewardMasters.FindAll(r => r.GetUseType() == CollaboRewardMasterVO.UseType.Stamp);
            // Ascending by level, e.g. levels 3, 1, 2 come out 1, 2, 3; List.Sort is not stable,
            // so rewards that share a level may come out in any order.
            rewards.Sort((a, b) => a.GetLevel().CompareTo(b.GetLevel()));
            return rewards;
        }

        /// <summary>
        /// Stamps pressed on the card so far.
        /// </summary>
        public void SetStampCount(int value){
            // No range check, so any int, including a negative one, is stored.
            m_stampCount = value;
        }
        public int GetStampCount(){
            return m_stampCount;
        }

        public void SetFoodstuffMasters(List<FoodstuffMasterVO> foodstuffMaster){
            m_foodstuffMasters = foodstuffMaster;
        }
        public List<FoodstuffMasterVO> GetFoodstuffMasters(){
            return m_foodstuffMasters;
        }

        public void SetLevelMax(int levelMax)
        {
            m_levelMax = levelMax;
        }

        public int GetLevelMax()
        {
            return m_levelMax;
        }

        public void SetParticipatingIn(bool value){
            // Passing false is ignored, so once this instance is marked as participating it stays
            // marked.
            if(value){
                m_participatingIn = true;
            }
        }

        public bool IsParticipatingIn(){
            return m_participatingIn;
        }

        /// <summary>
        /// Unlocked and stampable are set independently; nothing here requires a stampable collabo
        /// to be unlocked.
        /// </summary>
        public void SetUnlocked(bool value)
        {
            m_unlocked = value;
        }

        public void SetStampable(bool flag)
        {
            m_stampable = flag;
        }

        public bool IsUnlocked()
        {
            return m_unlocked;
        }

        public bool IsStampable()
        {
            return m_stampable;
        }

        /// <summary>
        /// コラボモードの説明ページのURLを取得する
        /// </summary>
        public string GetDescriptionUrl()
        {
            if(m_collaboMaster == null){
                return string.Empty;
            }
            return m_collaboMaster.GetDescriptionUrl();
        }

        /// <summary>
        /// 祭り系コラボの説明ページURLを取得
        /// </summary>
        public string GetDescriptionUrl2()
        {
            if (m_collaboMaster == null)
            {
                return string.Empty;
            }
            return m_collaboMaster.GetDescriptionUrl2();
        }

	}
}
