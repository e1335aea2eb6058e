/// <summary>
/// 홈 화면 장식 VO
/// </summary>
namespace Game.VO
{
    /// <summary>
    /// 홈 화면 장식 VO
    /// </summary>
    public class DecorationVO : TrophyVO
    {
        /// <summary>
        /// Decoration VO를 Trophy VO를 통해 생성한다.
        /// </summary>
        protected DecorationVO(Data value) : base(value) {
        }

        /// <summary>
        /// 스트리밍 장식품인지
        /// </summary>
        public virtual bool IsStreaming()
        {
            // Plain decorations are not streaming; subclasses override this.
            return false;
        }

        /// <summary>
        /// 에셋번들 이름 (Root 포함)
        /// </summary>
        public virtual string GetAssetBundleName()
        {
            // Empty by default. IlluminationVO returns its master's bundle name instead.
            return string.Empty;
        }
    }
}
