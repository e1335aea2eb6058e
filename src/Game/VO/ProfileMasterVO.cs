/*
 * Abstract base for profile master entries. Subclasses supply the code, secret code, profile type,
 * prefab path and asset bundle name. The base class derives the type checks and the secret check
 * from those values.
 */
namespace Game.VO
{
    /// <summary>
    /// プロフィールマスター
    /// </summary>
    public abstract class ProfileMasterVO
    {
        /// <summary>
        /// プロフィールタイプ
        /// </summary>
        public enum EProfileType
        {
            /// <summary>
            /// GetProfileType returns an int, which the Is… checks compare against these members
            /// cast to int. The values are not contiguous.
            /// </summary>
            COUNTRY = 2,
            CONSTELLATION = 3,
            FAVORITE_ANIMAL = 5,
            FAVORITE_FOOD = 6,
        }

        /// <summary>
        /// コードを返す
        /// </summary>
        public abstract int GetCode();

        /// <summary>
        /// 隠しBGMプロフィールのコードを返す
        /// </summary>
        public abstract int GetSecretCode();

        /// <summary>
        /// プロフィールタイプを返す
        /// </summary>
        public abstract int GetProfileType();

        /// <summary>
        /// プレハブのパスを返す
        /// </summary>
        public abstract string GetPrefabPath(bool isCommon = false);

        /// <summary>
        /// isCommon defaults to false, the same default as GetPrefabPath.
        /// </summary>
        public abstract string GetAssetBundleName(bool isCommon = false);

        /// <summary>
        /// コンストラクタ
        /// </summary>
        protected ProfileMasterVO()
        {
        }

        /// <summary>
        /// 共通ディレクトリのパスを返す
        /// </summary>
        protected string GetCommonPrefabDirectoryPath()
        {
            // Ends with a slash so a file name can be appended directly.
            return "Prefab/UserProfileIcon/";
        }

        public bool IsCountry()
        {
            return GetProfileType() == (int)EProfileType.COUNTRY;
        }

        public bool IsConstellation()
        {
            return GetProfileType() == (int)EProfileType.CONSTELLATION;
        }

        public bool IsFavoriteAnimal()
        {
            return GetProfileType() == (int)EProfileType.FAVORITE_ANIMAL;
        }

        public bool IsFavoriteFood()
        {
            return GetProfileType() == (int)EProfileType.FAVORITE_FOOD;
        }

        /// <summary>
        /// 隠しBGMプロフィールかどうか
        /// </summary>
        public bool IsSecret()
        {
            // True when the entry's own code equals the code its subclass reports as the secret
            // one.
            return GetCode() == GetSecretCode();
        }
    }
}
