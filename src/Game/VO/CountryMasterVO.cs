/*
 * Wraps one country record as a selectable profile entry. The stored Data supplies the code, both
 * names, the ISO code and the time zone, and a per-instance language flag decides which name
 * GetName returns. The ISO code builds both the flag icon's prefab path and its asset bundle name.
 * Comparison sorts countries with the secret entry first and the rest by localized name, so the
 * order can change with each instance's language flag.
 */
using System;
using Core;

namespace Game.VO
{
    /// <summary>
    /// 国マスター
    /// </summary>
    public class CountryMasterVO : ProfileMasterVO
    {
        #region Define
        private enum LANGUAGE
        {
            JAPANESE,
            ENGLISH,
        }

        public struct Response
        {
            public Data[] country_masters;
        }

        public struct Data
        {
            public int    code;           //!< 国コード
            public string name_ja;        //!< 名前(日本語)
            public string name_en;        //!< 名前(英語)
            public string iso_code;       //!< iso_code
            public string timezone;       //!< タイムゾーン
        }
        #endregion

        #region PublicField
        public static readonly int SECRET_CODE = 0;
        #endregion

        #region PrivateField
        private Data m_data;
        /// <summary>
        /// Starts at JAPANESE, the enum's zero value, so GetName returns the Japanese name until
        /// SetEnglish is called.
        /// </summary>
        private LANGUAGE m_language;
        #endregion

        #region Initialize
        public CountryMasterVO(Data value)
        {
            m_data = value;
        }
        #endregion

        #region ProfileManager.ProfileMasterVO Override
        public override int GetCode()
        {
            return m_data.code;
        }
        #endregion

        #region Method
        public string GetNameJa()
        {
            return m_data.name_ja;
        }

        public string GetNameEn()
        {
            return m_data.name_en;
        }

        /// <summary>
        /// The language flag is checked only for JAPANESE, so any other value falls back to the
        /// English name.
        /// </summary>
        public string GetName()
        {
            if (IsJapanese() == true)
            {
                return GetNameJa();
            }

            return GetNameEn();
        }

        public string GetIsoCode()
        {
            return m_data.iso_code;
        }

        public string GetTimezone()
        {
            return m_data.timezone;
        }

        public bool IsJapanese()
        {
            return (m_language == LANGUAGE.JAPANESE);
        }

        public bool IsEnglish()
        {
            return (m_language == LANGUAGE.ENGLISH);
        }

        public void SetJapanese()
        {
            m_language = LANGUAGE.JAPANESE;
        }

        public void SetEnglish()
        {
            m_language = LANGUAGE.ENGLISH;
        }

        public override int GetSecretCode()
        {
            return SECRET_CODE;
        }


        /// <summary>
        /// Fixed profile type for countries; the favourite animal and favourite food masters return
        /// 5 and 6.
        /// </summary>
        public override int GetProfileType()
        {
            return 2;
        }

        /// <summary>
        /// The secret icon is chosen only when isCommon is true and the entry is secret; otherwise
        /// the ISO code is appended exactly as stored.
        /// </summary>
        public override string GetPrefabPath(bool isCommon = false)
        {
            if (isCommon == true && this.IsSecret() == true)
            {
                return "Prefab/UserProfileIcon/Secret";
            }

            return "Prefab/UserProfileIcon/Country/Flag_" + this.GetIsoCode();
        }

        /// <summary>
        /// Unlike GetPrefabPath, this lower-cases the ISO code, so a code of JP gives
        /// userprofileicon/country/flag_jp; a null ISO code throws at ToLower.
        /// </summary>
        public override string GetAssetBundleName(bool isCommon = false)
        {
            if (isCommon == true && this.IsSecret() == true)
            {
                return "userprofileicon/secret";
            }

            return "userprofileicon/country/flag_" + this.GetIsoCode().ToLower();
        }

        /// <summary>
        /// Sort callback. When the codes differ, a secret a sorts before b and a secret b sorts
        /// after a; equal codes or two non-secret entries fall through to the name comparison.
        /// </summary>
        public static int Comparison(CountryMasterVO a, CountryMasterVO b)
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

            // Each name from GetName is passed through Utils.GetLocalizationString and compared
            // with string.CompareTo, which is culture-sensitive, so the order follows the shown
            // text rather than the codes.
            return Utils.GetLocalizationString(a.GetName()).CompareTo(Utils.GetLocalizationString(b.GetName()));
        }
        #endregion
    }
}
