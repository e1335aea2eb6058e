using System.Collections.Generic;
using Game.Model;
using UnityEngine;

public static class GameUrls
{
	private const string TERMS = "term.html";
	private const string INFOMATION_URL = "{0}/informations/index.html?client_type={1}&lang_code={2}&device_type={3}";
	private const string PRIVACY_POLICY = "http://www.publisher.example/privacy/index_en.html";
	private const string COPYRIGHTS = "en/copyrights.html";
	private const string CREDITS = "en/credit.html";
	private const string FUND_SETTLEMENT_LAW = "none";
	private const string SPECIFIED_COMMERCIAL_TRANSACTION_LAW = "none";
	private const string SPPORT_URL = "https://support.publisher.example/main.php?id=15981&la=1";
	private const string GAME_ID = "143";

	/// <summary>
	/// The backup paths below are relative and hold a {0} placeholder for a type value.
	/// </summary>
	public static readonly string BRIDGE_URL = "https://bridge.publisher.example/i18n/ntv/" + GAME_ID + "/";
	public static readonly string BRIDGE_BACKUP_REG_URL = "reg/top?type={0}&lang=en";
	public static readonly string BRIDGE_BACKUP_UPDATE_URL = "update/top?type={0}&lang=en";

	/// <summary>
	/// Language codes for the notice page query; languages missing here fall back to en in
	/// GetInfomationUrl.
	/// </summary>
	private static readonly Dictionary<SystemLanguage, string> LANGUAGE_CODE = new Dictionary<SystemLanguage, string>
	{
		{ SystemLanguage.Japanese, "ja" },
		{ SystemLanguage.English, "en" },
		{ SystemLanguage.French, "fr" },
		{ SystemLanguage.Italian, "it" },
		{ SystemLanguage.German, "de" },
		{ SystemLanguage.Spanish, "es" },
		{ SystemLanguage.Korean, "ko" },
		{ SystemLanguage.ChineseTraditional, "zh-tw" },
		{ SystemLanguage.ChineseSimplified, "zh-tw" },
		{ SystemLanguage.Russian, "ru" },
		{ SystemLanguage.Portuguese, "pt" },
		{ SystemLanguage.Thai, "th" },
	};

	/// <summary>
	/// Folder names for localized CDN pages; Italian, Russian, Portuguese and Thai share the
	/// English folder.
	/// </summary>
	private static readonly Dictionary<SystemLanguage, string> LANGUAGE_PATH = new Dictionary<SystemLanguage, string>
	{
		{ SystemLanguage.Japanese, "ja/" },
		{ SystemLanguage.English, "en/" },
		{ SystemLanguage.French, "fr/" },
		{ SystemLanguage.Italian, "en/" },
		{ SystemLanguage.German, "de/" },
		{ SystemLanguage.Spanish, "es/" },
		{ SystemLanguage.Korean, "ko/" },
		{ SystemLanguage.ChineseTraditional, "zh-tw/" },
		{ SystemLanguage.ChineseSimplified, "zh-tw/" },
		{ SystemLanguage.Russian, "en/" },
		{ SystemLanguage.Portuguese, "en/" },
		{ SystemLanguage.Thai, "en/" },
	};

	private static string GetLanguagePath(SystemLanguage ownLanguage)
	{
		string result;
		if (!LANGUAGE_PATH.TryGetValue(ownLanguage, out result))
		{
			// Languages without an entry use the English folder.
			return "en/";
		}
		return result;
	}

	private static string GetCdnServerDomain()
	{
		// The {0} slot takes the resource version, so version v1 yields
		// host/resources/v1/common_html/.
		return RootProxy.CdnServerHost + "/resources/{0}/common_html/";
	}

	public static string GetTermsUrl(string resourceVersion, SystemLanguage ownLanguage)
	{
		string domain = string.Format(GetCdnServerDomain(), resourceVersion);
		string languagePath = GetLanguagePath(ownLanguage);
		// For Japanese and version v1 this gives host/resources/v1/common_html/ja/term.html.
		return domain + languagePath + TERMS;
	}

	public static string GetPlaivacyPolicyUrl()
	{
		return PRIVACY_POLICY;
	}

	public static string GetFundSettlementLawUrl(string resourceVersion)
	{
		// The language is fixed to Japanese, so every caller gets the ja/ folder.
		SystemLanguage ownLanguage = SystemLanguage.Japanese;
		string languagePath = GetLanguagePath(ownLanguage);
		return string.Format(GetCdnServerDomain(), resourceVersion) + languagePath + FUND_SETTLEMENT_LAW;
	}

	public static string GetSpecifiedCommercialTransactionLawUrl(string resourceVersion, SystemLanguage ownLanguage)
	{
		string languagePath = GetLanguagePath(ownLanguage);
		return string.Format(GetCdnServerDomain(), resourceVersion) + languagePath + SPECIFIED_COMMERCIAL_TRANSACTION_LAW;
	}

	public static string GetSupportUrl()
	{
		return SPPORT_URL;
	}
	
	public static string GetCredits(string resourceVersion)
	{
		return string.Format(GetCdnServerDomain(), resourceVersion) + CREDITS;
	}

	public static string GetCopyRightsUrl(string resourceVersion)
	{
		return string.Format(GetCdnServerDomain(), resourceVersion) + COPYRIGHTS;
	}

	public static string GetInfomationUrl(SystemLanguage ownLanguage)
	{
		string clientType = "2";
		string languageCode;
		if (!LANGUAGE_CODE.TryGetValue(ownLanguage, out languageCode))
		{
			languageCode = "en";
		}
		int deviceType = 2;
		// The server host fills the first slot, and client and device type are both fixed at 2.
		// For English this gives
		// host/informations/index.html?client_type=2&lang_code=en&device_type=2.
		return string.Format(INFOMATION_URL, RootProxy.ServerHost, clientType, languageCode, deviceType);
	}
}
