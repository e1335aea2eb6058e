/// <summary>
/// 작품 조명 트로피 VO
/// </summary>
namespace Game.VO
{
    /// <summary>
    /// 홈 화면 장식 VO
    /// </summary>
    public class IlluminationVO : DecorationVO
    {
        /// <summary>
        /// Also serves as the trophy master through GetTrophyMaster. It stays null until
        /// SetIlluminationMaster is called.
        /// </summary>
        private IlluminationMasterVO m_illuminationMaster;

        /// <summary>
        /// 작품 조명 VO를 생성한다.
        /// </summary>
        public IlluminationVO(Data data) : base(data)
        {
        }

        public void SetIlluminationMaster(IlluminationMasterVO value)
        {
            m_illuminationMaster = value;
        }

        protected override TrophyMasterVO GetTrophyMaster()
        {
            return m_illuminationMaster;
        }

        public override string GetAssetBundleName()
        {
            if (m_illuminationMaster == null)
            {
                // Without a master, the bundle name is empty, the same as the base default.
                return string.Empty;
            }
            return m_illuminationMaster.GetAssetBundleName();
        }       
    }
}
