/*
 * Wraps one favourite-food record as a profile entry with profile type 6. The code selects the
 * icon, and the secret entry swaps to the shared secret icon when isCommon is set. Comparison puts
 * the secret entry first and orders the rest by ascending code.
 */
using System;
using Core;

namespace Game.VO
{
    /// <summary>
    /// 好きな食べ物マスター
    /// </summary>
    public class FavoriteFoodMasterVO : ProfileMasterVO
    {
        #region Define

        public struct Data
        {
            public int    code;           //!< 好きな食べ物コード
            public string name;           //!< 名前
        }
        #endregion

        #region PublicField
        public static readonly int SECRET_CODE = 0;
        #endregion

        #region PrivateField
        private Data m_data;
        #endregion

        #region Initialize
        public FavoriteFoodMasterVO(Data data)
        {
            m_data = data;
        }
        #endregion

        /// <summary>
        /// When the codes differ, a secret a sorts first and a secret b sorts last. Otherwise the
        /// code difference decides: codes 2 and 5 give -3, so 2 comes first.
        /// </summary>
        public static int Comparison(FavoriteFoodMasterVO a, FavoriteFoodMasterVO b)
        {
            if (a.GetCode() != b.GetCode())
            {
                if (a.IsSecret() == true)
                {
                    return -1;
                }

                if (b.IsSecret() == true)
                {
                    return +1;
                }
            }

            return (a.GetCode() - b.GetCode());
        }

        #region ProfileManager.ProfileMasterVO Override

        public override int GetCode()
        {
            return m_data.code;
        }

        public string GetName()
        {
            return m_data.name;
        }

        public override int GetProfileType()
        {
            return 6;
        }

        public override int GetSecretCode()
        {
            return SECRET_CODE;
        }

        public override string GetPrefabPath(bool isCommon = false)
        {
            if (isCommon == true && this.IsSecret() == true)
            {
                return "Prefab/UserProfileIcon/Secret";
            }

            // Passes the code through Utils.ZeroPadding with width 2, so the icon depends only on
            // the code.
            return "Prefab/UserProfileIcon/favoritefood/favoritefood_" + Utils.ZeroPadding(this.GetCode(), 2);
        }

        public override string GetAssetBundleName(bool isCommon = false)
        {
            if (isCommon == true && this.IsSecret() == true)
            {
                return "userprofileicon/secret";
            }

            // Uses the same padded code as GetPrefabPath under the lower-case bundle folder.
            return "userprofileicon/favoritefood/favoritefood_" + Utils.ZeroPadding(this.GetCode(), 2);
        }
        #endregion
    }
}
