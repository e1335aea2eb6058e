/*
 * Medal kind of trophy: it is built from the shared TrophyVO data and supplies its MedalMasterVO
 * to the base class through the GetTrophyMaster override, so master-backed values come from the
 * medal master once it is set.
 */
using UnityEngine;

namespace Game.VO
{
    public class MedalVO : TrophyVO
    {
        public static readonly int NONE_CODE = 0;

        private MedalMasterVO m_medalMaster;

        public MedalVO(TrophyVO.Data data)
            : base(data)
        {
            
        }

        protected override TrophyMasterVO GetTrophyMaster()
        {
            return m_medalMaster;
        }

        public void SetMedalMaster(MedalMasterVO value)
        {
            // A null master is ignored, keeping whatever master was set before.
            if (value == null)
            {
                return;
            }
            // Unlike TrophyMasterVO.SetAchievementMaster, a master with a different code is
            // rejected: it logs a development debug message and leaves the previous master in
            // place.
            if (value.GetCode() != GetCode())
            {
                Core.TextLibrary.DebugLog("Set Illegal MedalMasterVO Code", Core.TextLibrary.ColorTag.red, Core.TextLibrary.DebugFlags.Development);
                return;
            }
            m_medalMaster = value;
        }

        public struct Selected
        {
            public int position_id;
            public int medal_code;
        }
    }
}
