/*
 * Holds one row of localized text master data, plus static lookup tables that tie the game's
 * LANGUAGE enum to fonts, font asset bundles, Unity SystemLanguage values, display names and text
 * column names. All five tables use the same eleven LANGUAGE members, so a language added to the
 * enum needs an entry in each of them. An instance wraps the Data struct given to its constructor
 * and reads its fields through getters. GetText chooses between the Japanese and English columns
 * based on the instance field m_language. Response carries the Data rows in its language_masters
 * array.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game.VO
{
    /// <summary>
    /// 言語マスタVO
    /// </summary>
    public class LanguageMasterVO
    {
        /// <summary>
        /// それぞれのフォント
        /// </summary>
        private const string JAPANESE_FONT = "assets/font/japanese.otf";
        /// <summary>
        /// Shared by seven languages in FONT_FILE_TABLE: English, French, Italian, German, Spanish,
        /// Russian and Portuguese. Changing this path changes the font for all of them.
        /// </summary>
        private const string ENGLISH_AND_EUROPE_FONT = "assets/font/roman-curillic-english-french-italian-german-western-russian-portuguese.ttf";
        /// <summary>
        /// Used only for LANGUAGE.TRADITIONAL in FONT_FILE_TABLE.
        /// </summary>
        private const string CHINESE_FONT = "assets/font/chinese.otf";
        private const string KORIAN_FONT = "assets/font/korian.otf";
        private const string THAI_FONT = "assets/font/thai.ttf";
        /// <summary>
        /// Each asset bundle name matches one font file path. FONT_ASSETBUNDLE_TABLE groups
        /// languages exactly as FONT_FILE_TABLE does, so the two tables have to be edited together
        /// to stay consistent.
        /// </summary>
        private const string JAPANESE_FONT_ASSETBUNDLE = "font/japanese";
        private const string ENGLISH_AND_EUROPE_FONT_ASSETBUNDLE = "font/english";
        private const string CHINESE_FONT_ASSETBUNDLE = "font/chinese";
        private const string KORIAN_FONT_ASSETBUNDLE = "font/korian";
        private const string THAI_FONT_ASSETBUNDLE = "font/thai";

        /// <summary>
        /// 言語ごとのフォントファイルテーブル
        /// </summary>
        public static readonly Dictionary<LanguageMasterVO.LANGUAGE, string> FONT_FILE_TABLE = new Dictionary<LANGUAGE, string>
        {
            {LanguageMasterVO.LANGUAGE.JAPANESE, JAPANESE_FONT},
            {LanguageMasterVO.LANGUAGE.ENGLISH, ENGLISH_AND_EUROPE_FONT},
            {LanguageMasterVO.LANGUAGE.FRENCH, ENGLISH_AND_EUROPE_FONT},
            {LanguageMasterVO.LANGUAGE.ITALIAN, ENGLISH_AND_EUROPE_FONT},
            {LanguageMasterVO.LANGUAGE.GERMAN, ENGLISH_AND_EUROPE_FONT},
            {LanguageMasterVO.LANGUAGE.SPANISH, ENGLISH_AND_EUROPE_FONT},
            {LanguageMasterVO.LANGUAGE.KOREAN, KORIAN_FONT},
            {LanguageMasterVO.LANGUAGE.TRADITIONAL, CHINESE_FONT},
            {LanguageMasterVO.LANGUAGE.RUSSIAN, ENGLISH_AND_EUROPE_FONT},
            {LanguageMasterVO.LANGUAGE.PORTUGUESE, ENGLISH_AND_EUROPE_FONT},
            {LanguageMasterVO.LANGUAGE.THAI, THAI_FONT},
        };
        /// <summary>
        /// 言語ごとのフォントアセットバンドルテーブル
        /// </summary>
        public static readonly Dictionary<LanguageMasterVO.LANGUAGE, string> FONT_ASSETBUNDLE_TABLE = new Dictionary<LANGUAGE, string>
        {
            {LanguageMasterVO.LANGUAGE.JAPANESE, JAPANESE_FONT_ASSETBUNDLE},
            {LanguageMasterVO.LANGUAGE.ENGLISH, ENGLISH_AND_EUROPE_FONT_ASSETBUNDLE},
            {LanguageMasterVO.LANGUAGE.FRENCH, ENGLISH_AND_EUROPE_FONT_ASSETBUNDLE},
            {LanguageMasterVO.LANGUAGE.ITALIAN, ENGLISH_AND_EUROPE_FONT_ASSETBUNDLE},
            {LanguageMasterVO.LANGUAGE.GERMAN, ENGLISH_AND_EUROPE_FONT_ASSETBUNDLE},
            {LanguageMasterVO.LANGUAGE.SPANISH, ENGLISH_AND_EUROPE_FONT_ASSETBUNDLE},
            {LanguageMasterVO.LANGUAGE.KOREAN, KORIAN_FONT_ASSETBUNDLE},
            {LanguageMasterVO.LANGUAGE.TRADITIONAL, CHINESE_FONT_ASSETBUNDLE},
            {LanguageMasterVO.LANGUAGE.RUSSIAN, ENGLISH_AND_EUROPE_FONT_ASSETBUNDLE},
            {LanguageMasterVO.LANGUAGE.PORTUGUESE, ENGLISH_AND_EUROPE_FONT_ASSETBUNDLE},
            {LanguageMasterVO.LANGUAGE.THAI, THAI_FONT_ASSETBUNDLE},
        };
        /// <summary>
        /// 言語設定テーブル
        /// </summary>
        public static readonly Dictionary<SystemLanguage, LanguageMasterVO.LANGUAGE> LANGUAGE_SETTING_TABLE = new Dictionary<SystemLanguage, LANGUAGE>
        {
            {SystemLanguage.Japanese, LANGUAGE.JAPANESE},
            {SystemLanguage.English, LANGUAGE.ENGLISH},
            {SystemLanguage.French, LANGUAGE.FRENCH},
            {SystemLanguage.Italian, LANGUAGE.ITALIAN},
            {SystemLanguage.German, LANGUAGE.GERMAN},
            {SystemLanguage.Spanish, LANGUAGE.SPANISH},
            {SystemLanguage.Korean, LANGUAGE.KOREAN},
            {SystemLanguage.ChineseTraditional, LANGUAGE.TRADITIONAL},
            {SystemLanguage.Russian, LANGUAGE.RUSSIAN},
            {SystemLanguage.Portuguese, LANGUAGE.PORTUGUESE},
            {SystemLanguage.Thai, LANGUAGE.THAI},
        };

        /// <summary>
        /// 言語の名称
        /// </summary>
        public static readonly Dictionary<LanguageMasterVO.LANGUAGE, string> LANGUAGE_NAME = new Dictionary<LANGUAGE, string>
        {
            {LANGUAGE.JAPANESE, "日本語"},
            {LANGUAGE.ENGLISH, "English"},
            {LANGUAGE.FRENCH,  "Français"},
            {LANGUAGE.ITALIAN, "Italiano"},
            {LANGUAGE.GERMAN, "Deutsch"},
            {LANGUAGE.SPANISH, "Español"},
            {LANGUAGE.KOREAN, "한국어"},
            {LANGUAGE.TRADITIONAL, "繁體中文"},
            {LANGUAGE.RUSSIAN, "русский"},
            {LANGUAGE.PORTUGUESE, "Português"},
            {LANGUAGE.THAI, "ภาษาไทย"},
        };

        /// <summary>
        /// ローカライズのkey比較用
        /// </summary>
        public static readonly Dictionary<LanguageMasterVO.LANGUAGE, string> COMPARISON_TABLE = new Dictionary<LANGUAGE, string>
        {
            {LanguageMasterVO.LANGUAGE.JAPANESE, "text_ja"},
            {LanguageMasterVO.LANGUAGE.ENGLISH, "text_en"},
            {LanguageMasterVO.LANGUAGE.FRENCH, "text_fr"},
            {LanguageMasterVO.LANGUAGE.ITALIAN, "text_it"},
            {LanguageMasterVO.LANGUAGE.GERMAN, "text_de"},
            {LanguageMasterVO.LANGUAGE.SPANISH, "text_es"},
            {LanguageMasterVO.LANGUAGE.KOREAN, "text_ko"},
            {LanguageMasterVO.LANGUAGE.TRADITIONAL, "text_hant"},
            {LanguageMasterVO.LANGUAGE.RUSSIAN, "text_ru"},
            {LanguageMasterVO.LANGUAGE.PORTUGUESE, "text_pt"},
            {LanguageMasterVO.LANGUAGE.THAI, "text_th"},
        };

        /// <summary>
        /// Reverse lookup of LANGUAGE_SETTING_TABLE: it finds the Unity SystemLanguage that maps to
        /// the given game language. For example, LANGUAGE.KOREAN gives SystemLanguage.Korean.
        /// </summary>
        public static SystemLanguage GetOwnSystemLanguage(LanguageMasterVO.LANGUAGE language)
        {
            // Linear scan over the eleven pairs, since the table keeps no inverse dictionary.
            foreach (var pair in LANGUAGE_SETTING_TABLE)
            {
                // Each LANGUAGE member appears exactly once as a value in the table, so the first
                // match is the only match.
                if (pair.Value == language)
                {
                    return pair.Key;
                }
            }

            // Reached for any value that is not a table value, such as (LANGUAGE)8, which has no
            // enum member. English is the fallback.
            return SystemLanguage.English;
        }

        /// <summary>
        /// ディフォルト言語
        /// </summary>
        private LanguageMasterVO.LANGUAGE m_language = LANGUAGE.JAPANESE;

        /// <summary>
        /// Data情報
        /// </summary>
        private LanguageMasterVO.Data m_data;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public LanguageMasterVO(LanguageMasterVO.Data data)
        {
            // Data is a struct, so the instance keeps its own copy. Later changes to the caller's
            // variable are not seen here.
            m_data = data;
        }

        /// <summary>
        /// Data情報の取得
        /// </summary>
        public Data GetData()
        {
            // Returns a copy of the struct, so modifying the result leaves this instance
            // unchanged.
            return m_data;
        }

        /// <summary>
        /// 言語コードの取得
        /// </summary>
        public string GetCode()
        {
            return m_data.code;
        }

        /// <summary>
        /// シーン番号の取得
        /// </summary>
        public string GetScene()
        {
            return m_data.scene;
        }

        /// <summary>
        /// フォントサイズの取得
        /// </summary>
        public int GetFontSize()
        {
            // font_size is returned as stored; a row built without it yields the int default of 0.
            return m_data.font_size;
        }

        /// <summary>
        /// 備考欄の取得
        /// </summary>
        public string GetNote()
        {
            return m_data.note;
        }

        /// <summary>
        /// テキストの取得
        /// </summary>
        public string GetText()
        {
            // Only m_language decides which column is read. m_language is initialized to JAPANESE,
            // so an instance returns text_ja while that field holds its initial value.
            if (IsJapanese())
            {
                return GetJapaneseText();
            }
            else if (IsEnglish())
            {
                return GetEnglishText();
            }
            else
            {
                // FRENCH, ITALIAN, GERMAN, SPANISH, KOREAN, TRADITIONAL, RUSSIAN, PORTUGUESE and
                // THAI all yield String.Empty here. Their text columns can be read only through
                // GetData.
                return string.Empty;
            }
        }

        /// <summary>
        /// 日本語テキストの取得
        /// </summary>
        public string GetJapaneseText()
        {
            return m_data.text_ja;
        }

        /// <summary>
        /// 英語テキストの取得
        /// </summary>
        public string GetEnglishText()
        {
            return m_data.text_en;
        }

        /// <summary>
        /// 日本語表示であるかの判定
        /// </summary>
        public bool IsJapanese()
        {
            // Compares against the instance field m_language, not against the device language or
            // LANGUAGE_SETTING_TABLE.
            return m_language == LanguageMasterVO.LANGUAGE.JAPANESE;
        }

        /// <summary>
        /// 英語表示であるかの判定
        /// </summary>
        public bool IsEnglish()
        {
            return m_language == LanguageMasterVO.LANGUAGE.ENGLISH;
        }

        /// <summary>
        /// データ定義
        /// </summary>
        public struct Data
        {
            /// <summary>
            /// コード
            /// </summary>
            public string   code;

            /// <summary>
            /// シーン
            /// </summary>
            public string   scene;

            /// <summary>
            /// フォントサイズ
            /// </summary>
            public int      font_size;

            /// <summary>
            /// 備考
            /// </summary>
            public string   note;

            /// <summary>
            /// 日本語
            /// </summary>
            public string   text_ja;

            /// <summary>
            /// 英語
            /// </summary>
            public string   text_en;

            /// <summary>
            /// フランス語
            /// </summary>
            public string   text_fr;
		
            /// <summary>
            /// イタリア語
            /// </summary>
            public string   text_it;
		
            /// <summary>
            /// ドイツ語
            /// </summary>
            public string   text_de;
		
            /// <summary>
            /// スペイン語
            /// </summary>
            public string   text_es;
		
            /// <summary>
            /// 韓国語
            /// </summary>
            public string   text_ko;
		
            /// <summary>
            /// 簡体字
            /// </summary>
            public string   text_hans;
		
            /// <summary>
            /// 繁体字
            /// </summary>
            public string   text_hant;

            /// <summary>
            /// ロシア
            /// </summary>
            public string   text_ru;

            /// <summary>
            /// ポルトガル
            /// </summary>
            public string   text_pt;

            /// <summary>
            /// タイ
            /// </summary>
            public string   text_th;
        }

        /// <summary>
        /// Values are explicit and not contiguous, since 8 has no member. Code that walks languages
        /// should iterate the tables or the enum members rather than count from 1 to 12.
        /// </summary>
        public enum LANGUAGE
        {
            JAPANESE = 1,
            ENGLISH = 2,
            FRENCH = 3,
            ITALIAN = 4,
            GERMAN = 5,
            SPANISH = 6,
            KOREAN = 7,
            /// <summary>
            /// TRADITIONAL maps to SystemLanguage.ChineseTraditional, CHINESE_FONT, the chinese
            /// font bundle and the text_hant column.
            /// </summary>
            TRADITIONAL = 9,
            RUSSIAN = 10,
            PORTUGUESE = 11,
            THAI = 12,
        };

        /// <summary>
        /// レスポンス
        /// </summary>
        public struct Response
        {
            /// <summary>
            /// Each element has the shape that the LanguageMasterVO constructor takes.
            /// </summary>
            public Data[] language_masters;
        }
    }
}
