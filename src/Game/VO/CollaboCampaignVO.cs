/*
 * Wraps an optional campaign master and forwards code and URL lookups to it.
 */
namespace Game.VO
{
    public class CollaboCampaignVO
    {
        public CollaboCampaignMasterVO m_collaboCampaignMaster;
        public CollaboCampaignVO()
        {
        }

        public int GetCode()
        {
            // With no master attached, the code reads as 0.
            if(m_collaboCampaignMaster == null)
            {
                return 0;
            }
            return m_collaboCampaignMaster.GetCode();
        }

        public void SetCollaboCampaignMaster(CollaboCampaignMasterVO value)
        {
            // A null value is ignored, so a master that is already set is kept.
            if(value == null)
            {
                return;
            }
            m_collaboCampaignMaster = value;
        }

        public string GetDescriptionUrl()
        {
            // The null-conditional call yields null while no master is set, and the same holds for
            // the reward URL below.
            return m_collaboCampaignMaster?.GetDetailUrl();
        }

        public string GetRewardUrl()
        {
            return m_collaboCampaignMaster?.GetRewardUrl();
        }
    }
}
