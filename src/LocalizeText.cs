/*
 * Text component that fills itself from a localization key, using a font shared through static
 * fields. ChangeLanguage stores the language and drops the cached font. GetFont then loads lazily
 * from the asset bundle mapped to that language, or returns built-in Arial when that load yields
 * nothing. Each instance applies the cached font in Awake, resolves its key in Start, and listens
 * for font texture rebuilds until OnDestroy.
 */
using Game.Assets;
using Game.VO;
using UnityEngine;
using UnityEngine.UI;

public class LocalizeText : Text
{
	public static Font s_arialFont;

	public static LanguageMasterVO.LANGUAGE s_language = LanguageMasterVO.LANGUAGE.JAPANESE;

	public static Font s_font;

	[HideInInspector]
	public string m_localizeKey = string.Empty;

	[HideInInspector]
	public string m_selectedLocalizeKey = string.Empty;

	private float m_displayTime;

	public string LocalizeKey {
		get {
			return m_localizeKey;
		}
		set {
			m_localizeKey = value;
		}
	}

	public string SelectedLocalizeKey {
		get {
			return m_selectedLocalizeKey;
		}
		set {
			m_selectedLocalizeKey = value;
		}
	}

	public static void ChangeLanguage(LanguageMasterVO.LANGUAGE language)
	{
		s_font = null;
		s_language = language;
	}

	public static void UpdateFont()
	{
		s_font = null;
		GetFont();
	}

	private static Font GetFont()
	{
		if (s_font != null) {
			return s_font;
		}
		string fontName = GetFontName();
		string fontAssetbundleName = GetFontAssetbundleName();
		s_font = AssetBundlesStorehouse.GetInstance.GetFont(fontAssetbundleName, fontName);
		// The Arial fallback is not stored in s_font, so the next call tries the bundle load
		// again.
		if (s_font == null) {
			if (s_arialFont == null) {
				s_arialFont = Resources.GetBuiltinResource(typeof(Font), "Arial.ttf") as Font;
			}
			return s_arialFont;
		}
		return s_font;
	}

	public static string GetFontName()
	{
		string result;
		// A language missing from the table gives an empty name.
		if (LanguageMasterVO.FONT_FILE_TABLE.TryGetValue(s_language, out result)) {
			return result;
		}
		return string.Empty;
	}

	public static string GetFontAssetbundleName()
	{
		string result;
		if (LanguageMasterVO.FONT_ASSETBUNDLE_TABLE.TryGetValue(s_language, out result)) {
			return result;
		}
		return string.Empty;
	}

	public static void LoadedAllFont()
	{
		foreach (string value in LanguageMasterVO.FONT_ASSETBUNDLE_TABLE.Values) {
			// Stores one preference flag per font bundle, keyed "LoadedFont." plus the bundle
			// name.
			string key = "LoadedFont." + value;
			GamePrefs.SetBool(key, true);
		}
	}

	public static void DeletedAllFont()
	{
		foreach (string value in LanguageMasterVO.FONT_ASSETBUNDLE_TABLE.Values) {
			string key = "LoadedFont." + value;
			GamePrefs.SetBool(key, false);
		}
	}

	protected override void Awake()
	{
		// Best-fit text may shrink to size 10 but never grows past the authored font size.
		if (base.resizeTextForBestFit) {
			base.resizeTextMaxSize = base.fontSize;
			base.resizeTextMinSize = 10;
		}
		Font.textureRebuilt += FontTextureRebuilt;
		// Only the already cached font is applied here; loading happens later in
		// SetLocalizeString, and only for texts that have a key.
		base.font = s_font;
		base.Awake();
	}

	private void FontTextureRebuilt(Font font)
	{
		if (m_displayTime - Time.realtimeSinceStartup > 10f) {
			return;
		}
		FontTextureChanged();
	}

	protected override void Start()
	{
		SetLocalizeString();
		base.Start();
	}

	protected override void OnDestroy()
	{
		text = string.Empty;
		Font.textureRebuilt -= FontTextureRebuilt;
		base.OnDestroy();
	}

	private void SetLocalizeString()
	{
		// Without a key, neither the font nor the text is changed.
		if (string.IsNullOrEmpty(m_localizeKey)) {
			return;
		}
		Font loadedFont = GetFont();
		if (loadedFont != null) {
			base.font = loadedFont;
		}
		text = Core.Utils.GetLocalizationString(m_localizeKey);
		// Records when this text was last set, for the rebuild check in FontTextureRebuilt.
		m_displayTime = Time.realtimeSinceStartup;
	}

	public void UpdateLocalizeKey(string key)
	{
		m_localizeKey = key;
		SetLocalizeString();
	}

	public void Relead()
	{
		SetLocalizeString();
	}
}
