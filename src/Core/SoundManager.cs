/*
 * Plays the game's music and sound effects from one lazily built component that survives scene
 * loads. getInstance creates it and then sets it up in order: it builds the BGM table, adds 15
 * pooled and 3 priority AudioSources, fetches every SE clip from an asset bundle and restores
 * saved volumes. PlaySe sends looped or positioned sounds to a free pooled source and returns that
 * source's index. It plays jingle rows after a delay and everything else as one-shots on a
 * priority source. PlayBgm swaps BgmData objects, which do the music playback, passing a fade
 * time. Update copies the configured SE volume and mute onto all eighteen sources every frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Game.Assets;

namespace Core
{
	/// <summary>
	/// Obtain this component through getInstance. Adding it any other way skips the setup there,
	/// which leaves m_bgmDict null and the source arrays full of nulls. PlayBgm and Update then
	/// dereference those nulls.
	/// </summary>
	public class SoundManager : MonoBehaviour 
	{
		/// <summary>
		/// Serializable, so the public m_config field appears in Unity's Inspector. Range(0,1)
		/// limits the Inspector sliders, not assignments made from code. seVolume and mute are
		/// copied onto the SE sources every frame by UpdateSeVolume, and sePanStereo is read by
		/// PlaySe.
		/// </summary>
		[System.Serializable]
		public class Config
		{
			/// <summary>
			/// In this class only UpdateSeVolume reads this flag, so it silences the SE sources and
			/// nothing else.
			/// </summary>
			public bool mute = false;
			[Range(0,1)] public float bgmVolume = DefaultVolume;
			/// <summary>
			/// A value of 0 or below makes PlaySe return -1 at once. LoadVolume overwrites this
			/// with the saved value when the instance is created, and SaveVolume writes it back.
			/// </summary>
			[Range(0,1)] public float seVolume = DefaultVolume;
			public bool sePanStereo = true;	// SEを左右の音を再生するか
		}
		#region bgm
		/// <summary>
		/// Values are fixed explicitly rather than by declaration order, so the numbers run from 0
		/// to 8 with no repeats. Reordering or regrouping the names here does not change them. None
		/// has no entry in m_bgmDict, so PlayBgm(Bgm.None) returns without touching the current
		/// music.
		/// </summary>
		public enum Bgm
		{
			None,
			
			Home,
			
			Japanese01 = 2,
			Japanese02 = 4,
			Japanese03 = 7,
			
			European01 = 5,
			European02 = 8,
			
			Chinese01 = 3,
			Chinese02 = 6,
		}
		#endregion
		
		#region se
		/// <summary>
		/// Most values follow declaration order, but the explicit assignments reorder the numbers.
		/// Tap is 1, Salad 34, and Cat_se_001 35 up to Ramen_se_015 at 176. Result_se_006 to 010
		/// are 177 to 181, Stage_se_015 to 045 are 182 to 212, Result_se_001 to 005 are 213 to 217
		/// and Stage_se_001 to 014 are 218 to 231. Fortune_se_001 resumes at 232, ending with
		/// Stage_se_205 at 419. So all 420 values are distinct. Inserting a name above an explicit
		/// assignment shifts the values after it and can create a collision, which would make
		/// m_seDict's initializer throw.
		/// </summary>
		public enum Se
		{
			None = 0,
			
			// 汎用
			Tap,							// 汎用・ボタンタップ音
			Cancel,							// 汎用・キャンセル音	
			CountUp,						// 汎用・数値上昇音	
			
			// 占い画面
			Result,							// 占い画面・占い結果表示音
			
			// ステージ（+汎用）
			Start,							// ステージ汎用・ステージゲーム開始時ジングル
			Open,							// ステージ汎用・注文ふき出しオープン音
			Combo,							// ステージ汎用・コンボ音
			Money,							// ステージ汎用・お金を入手する音
			SuccessFemale,					// ステージ汎用・客注文成功音（女）
			SuccessMale,					// ステージ汎用・客注文成功音（男）
			FailureFemale,					// ステージ汎用・客注文失敗音（女）
			FailureMale,					// ステージ汎用・客注文失敗音（男）
			Fever,							// ステージ汎用・フィーバー開始音
			Cheer,							// ステージ汎用・クリア時歓声
			Arrive,							// ステージ汎用・★到達音
			Dispose,						// ステージ汎用・ゴミ箱に捨てる音
			Complete,						// ステージ汎用・ドリンク、サイドメニュー完成音
			
			// 寿司屋
			SushiPlate,			// 寿司屋・皿A追加音
			BoilTea,			// 寿司屋・急須沸かし音
			PourTea,			// 寿司屋・急須そそぎ音
			Sushi,				// 寿司屋・ネタつかみ音
			Hold,				// 寿司屋・にぎり音
			SpoonUp,			// 寿司屋・トッピングつかみ音
			SpoonDown,			// 寿司屋・トッピングドロップ音
			RiceCooking,		// 寿司屋・炊飯音
			RiceCooked,			// 寿司屋・炊飯完成音
			
			// 焼き鳥屋
			YakitoriPlate,		// 焼き鳥屋・皿A追加音
			Drink,				// 焼き鳥屋・ドリンクそそぎ音
			Salt,				// 焼き鳥屋・塩かけ音
			Sauce,				// 焼き鳥屋・タレかけ音
			Bake,				// 焼き鳥屋・炭火焼音
			SpitUp,				// 焼き鳥屋・串持ち上げ音
			SpitDown,			// 焼き鳥屋・串ドロップ音
			Salad,				// 焼き鳥屋・サラダ拡販音
			
			// 展開
			Cat_se_001,
			Cat_se_002,
			Cat_se_003,
			Cat_se_004,
			Cat_se_005,
			Cat_se_006,
			Cat_se_007,
			Cat_se_008,
			Chineserestaurant_se_001,
			Chineserestaurant_se_002,
			Chineserestaurant_se_003,
			Chineserestaurant_se_004,
			Chineserestaurant_se_005,
			Chineserestaurant_se_006,
			Chineserestaurant_se_007,
			Chineserestaurant_se_008,
			Chineserestaurant_se_009,
			Chineserestaurant_se_010,
			Chineserestaurant_se_011,
			Chineserestaurant_se_012,
			Chineserestaurant_se_013,
			Chineserestaurant_se_014,
			Chineserestaurant_se_015,
			Chineserestaurant_se_016,
			Chineserestaurant_se_017,
			Chineserestaurant_se_018,
			Cupcake_se_001,
			Cupcake_se_002,
			Cupcake_se_003,
			Cupcake_se_004,
			Cupcake_se_005,
			Cupcake_se_006,
			Cupcake_se_007,
			Cupcake_se_008,
			Cupcake_se_009,
			Cupcake_se_010,
			Cupcake_se_011,
			Cupcake_se_012,
			Cupcake_se_013,
			Cupcake_se_014,
			Cupcake_se_015,
			Cupcake_se_016,
			Curry_se_001,
			Curry_se_002,
			Curry_se_003,
			Curry_se_004,
			Curry_se_005,
			Curry_se_006,
			Curry_se_007,
			Curry_se_008,
			Curry_se_009,
			Curry_se_010,
			Curry_se_011,
			Curry_se_012,
			Curry_se_013,
			Curry_se_014,
			Curry_se_015,
			Curry_se_016,
			Curry_se_017,
			Curry_se_018,
			Curry_se_019,
			Fastfood_se_001,
			Fastfood_se_002,
			Fastfood_se_003,
			Fastfood_se_004,
			Fastfood_se_005,
			Fastfood_se_006,
			Fastfood_se_007,
			Fastfood_se_008,
			Fastfood_se_009,
			Fastfood_se_010,
			Fastfood_se_011,
			Fastfood_se_012,
			Fastfood_se_013,
			Fastfood_se_014,
			Fastfood_se_015,
			Fastfood_se_016,
			Fastfood_se_017,
			French_se_001,
			French_se_002,
			French_se_003,
			French_se_004,
			French_se_005,
			French_se_006,
			French_se_007,
			French_se_008,
			French_se_009,
			French_se_010,
			French_se_011,
			French_se_012,
			French_se_013,
			French_se_014,
			French_se_015,
			French_se_016,
			General_se_004,
			General_se_005,
			General_se_006,
			General_se_007,
			General_se_008,
			General_se_009,
			General_se_010,
			General_se_012,
			General_se_013,
			General_se_014,
			General_se_015,
			General_se_016,
			General_se_017,
			General_se_018,
			General_se_019,
			Itarian_se_001,
			Itarian_se_002,
			Itarian_se_003,
			Itarian_se_004,
			Itarian_se_005,
			Itarian_se_006,
			Itarian_se_007,
			Itarian_se_008,
			Itarian_se_009,
			Itarian_se_010,
			Itarian_se_011,
			Itarian_se_012,
			Itarian_se_013,
			Itarian_se_014,
			Itarian_se_015,
			Itarian_se_016,
			Itarian_se_017,
			Itarian_se_018,
			Ramen_se_001,
			Ramen_se_002,
			Ramen_se_003,
			Ramen_se_004,
			Ramen_se_005,
			Ramen_se_006,
			Ramen_se_007,
			Ramen_se_008,
			Ramen_se_009,
			Ramen_se_010,
			Ramen_se_011,
			Ramen_se_012,
			Ramen_se_013,
			Ramen_se_014,
			Ramen_se_015,
			Result_se_001 = 213,
			Result_se_002,
			Result_se_003,
			Result_se_004,
			Result_se_005,
			Result_se_006 = 177,
			Result_se_007,
			Result_se_008,
			Result_se_009,
			Result_se_010,
			Stage_se_001 = 218,
			Stage_se_002,
			Stage_se_003,
			Stage_se_004,
			Stage_se_005,
			Stage_se_006,
			Stage_se_007,
			Stage_se_008,
			Stage_se_009,
			Stage_se_010,
			Stage_se_011,
			Stage_se_012,
			Stage_se_013,
			Stage_se_014,
			Stage_se_015 = 182,
			Stage_se_016,
			Stage_se_017,
			Stage_se_018,
			Stage_se_019,
			Stage_se_020,
			Stage_se_021,
			Stage_se_022,
			Stage_se_023,
			Stage_se_024,
			Stage_se_025,
			Stage_se_026,
			Stage_se_027,
			Stage_se_028,
			Stage_se_029,
			Stage_se_030,
			Stage_se_031,
			Stage_se_032,
			Stage_se_033,
			Stage_se_034,
			Stage_se_035,
			Stage_se_036,
			Stage_se_037,
			Stage_se_038,
			Stage_se_039,
			Stage_se_040,
			Stage_se_041,
			Stage_se_042,
			Stage_se_043,
			Stage_se_044,
			Stage_se_045,
			Fortune_se_001 = 232,
			Fortune_se_005,
			Fortune_se_006,
			Fortune_se_007,
			Fortune_se_008,
			Fortune_se_009,
			Fortune_se_010,
			Fortune_se_011,
			Fortune_se_012,
			Fortune_se_013,
			General_se_020,
			General_se_021,
			General_se_022,
			Lorrevex_se_001,
			Lorrevex_se_002,
			Lorrevex_se_003,
			Lorrevex_se_004,
			Lorrevex_se_005,
			Lorrevex_se_006,
			General_se_023,
			General_se_024,
			General_se_025,
			General_se_026,
			General_se_027,
			sollevo_se_001,
			soba_se_001,
			Steakhouse_se_001,
			Thaifood_se_001,
			tyouyou_se_001,
			tyouyou_se_002,
			Stage_se_048,
			Stage_se_049,
			Stage_se_050,
			Stage_se_051,
			Stage_se_052,
			Stage_se_053,
			Stage_se_054,
			Stage_se_055,
			Stage_se_056,
			Stage_se_057,
			Stage_se_058,
			Stage_se_059,
			Stage_se_060,
			Stage_se_061,
			Stage_se_062,
			Stage_se_063,
			Stage_se_064,
			Stage_se_065,
			Stage_se_066,
			Stage_se_067,
			Stage_se_068,
			Stage_se_069,
			Stage_se_070,
			Stage_se_071,
			Stage_se_072,
			Stage_se_073,
			Stage_se_074,
			Stage_se_075,
			Stage_se_076,
			Stage_se_077,
			Stage_se_078,
			Stage_se_079,
			Stage_se_080,
			Stage_se_081,
			Stage_se_082,
			Stage_se_083,
			Stage_se_084,
			Stage_se_085,
			Stage_se_086,
			Stage_se_087,
			Stage_se_088,
			Stage_se_089,
			Stage_se_090,
			Stage_se_091,
			Stage_se_092,
			Stage_se_093,
			Stage_se_094,
			Stage_se_095,
			Stage_se_096,
			Stage_se_097,
			Stage_se_098,
			Stage_se_099,
			Stage_se_100,
			Stage_se_101,
			Stage_se_102,
			Stage_se_103,
			Stage_se_104,
			Stage_se_105,
			Stage_se_106,
			Stage_se_107,
			Stage_se_108,
			Stage_se_109,
			Stage_se_110,
			Stage_se_111,
			Stage_se_112,
			Stage_se_113,
			Stage_se_114,
			Stage_se_115,
			Stage_se_116,
			Stage_se_117,
			Stage_se_118,
			Stage_se_119,
			Stage_se_120,
			Stage_se_121,
			Stage_se_122,
			Stage_se_123,
			Stage_se_124,
			Stage_se_125,
			Stage_se_126,
			Stage_se_127,
			Stage_se_128,
			Stage_se_129,
			Stage_se_130,
			Stage_se_131,
			Stage_se_132,
			Stage_se_133,
			Stage_se_134,
			Stage_se_135,
			Stage_se_136,
			Stage_se_137,
			Stage_se_138,
			Stage_se_139,
			Stage_se_140,
			Stage_se_141,
			Stage_se_142,
			Stage_se_143,
			Stage_se_144,
			Stage_se_145,
			Stage_se_146,
			Stage_se_147,
			Stage_se_148,
			Stage_se_149,
			Stage_se_150,
			Stage_se_151,
			Stage_se_152,
			Stage_se_153,
			Stage_se_154,
			Stage_se_155,
			Stage_se_156,
			Stage_se_157,
			Stage_se_158,
			Stage_se_159,
			Stage_se_160,
			Stage_se_161,
			Stage_se_162,
			Stage_se_163,
			Stage_se_164,
			Stage_se_165,
			Stage_se_166,
			Stage_se_167,
			Stage_se_168,
			Stage_se_169,
			Stage_se_170,
			Stage_se_171,
			Stage_se_172,
			Stage_se_173,
			Stage_se_174,
			Stage_se_175,
			Stage_se_176,
			Stage_se_177,
			Stage_se_178,
			Stage_se_179,
			Stage_se_180,
			Stage_se_181,
			Stage_se_182,
			Stage_se_183,
			Stage_se_184,
			Stage_se_185,
			Stage_se_186,
			Stage_se_187,
			Stage_se_188,
			Stage_se_189,
			Stage_se_190,
			Stage_se_191,
			Stage_se_192,
			Stage_se_193,
			Stage_se_194,
			Stage_se_195,
			Stage_se_196,
			Stage_se_197,
			Stage_se_198,
			Stage_se_199,
			Stage_se_200,
			Stage_se_201,
			Stage_se_202,
			Stage_se_203,
			Stage_se_204,
			Stage_se_205,
		}
		
		/// <summary>
		/// One row of m_seDict. fileName becomes the asset path in LoadSeClips, and clip stays null
		/// until LoadSeClips finds that asset. jingle selects the delayed branch in PlaySe.
		/// priority is both the index into m_sePrioritySources, so it must stay within 0 to 2, and
		/// an offset added to a pooled source's AudioSource priority. PlaySe does not consult the
		/// loop column; the caller's loop argument decides there.
		/// </summary>
		private class SeData
		{
			public string fileName {get; set;}
			public AudioClip clip {get; set;}
			public bool loop {get; set;}
			public bool jingle {get; set;}
			public int priority {get; set;}
			public string seName {get; set;}
		}
		#endregion
		
		// 定数
		private const int BgmDefaultPriority = 0;
		/// <summary>
		/// Unity's AudioSource priority runs from 0 (most important) to 256 (least), and 128 is the
		/// midpoint. PlaySe adds the row's priority on top, so a row with priority 2 gets 130 on a
		/// pooled source.
		/// </summary>
		private const int SeDefaultPriority = 128;
		/// <summary>
		/// Shared starting value for the Config volumes, m_bgmVolume and the jingle target. It is
		/// also the fallback LoadVolume uses when PlayerPrefs has no saved key.
		/// </summary>
		private const float DefaultVolume = 0.4f;
		private const float bgmFadeoutTime = 1.5f;		// BGMのフェードアウト時間
		private const float bgmCrossRatio = 0.25f;		// フェードの割合
		private const float bgmStartDelay = 1.125f;		// BGM開始遅延
		/// <summary>
		/// Also the lower bound of the BGM volume reset delay that PlaySe computes for a jingle.
		/// </summary>
		private const float JingleFadeTime = 0.8f;		// ジングル再生までの待ち時間
		/// <summary>
		/// Equal to bgmCrossRatio, 0.25. With a BGM volume of 0.4, PlaySe sets the jingle target to
		/// 0.4 × 0.25 = 0.1.
		/// </summary>
		private const float JingleVolumeRatio = bgmCrossRatio;	// ジングルを再生している間のBGM音量低下率(0-1)
		
		/// <summary>
		/// Used as a divisor in PlaySe. Screen.width is divided by this ratio and then by 2, and
		/// the result is the distance from x = 0 that gives full left or right pan.
		/// </summary>
		private const float SePanStereoRatio = 0.96f;	// SEを左右のパンに再生するスクリーンサイズ基準比率
		
		/// <summary>
		/// Size of the pooled source array. getUnusedSeSource scans this many sources, and StopSe
		/// rejects any index outside 0 to 14.
		/// </summary>
		public const int SeSourcesCount = 15;			// ジングル以外のSEのソース数
		/// <summary>
		/// Size of m_sePrioritySources. Every priority value in m_seDict must be below this,
		/// because PlaySe and PlaySeJingle index the array with it directly.
		/// </summary>
		private const int SePrioritySourcesCount = 3;	// ジングルのSEのソース数
		
		// シリアライズデータ
		public Config m_config = new Config();
		
		// データ登録
		private Dictionary<Bgm, BgmData> m_bgmDict;
		/// <summary>
		/// Built in a field initializer, so each SoundManager instance gets its own table before
		/// getInstance runs its setup. A key listed twice would make the initializer throw
		/// ArgumentException, so the enum values must stay distinct. There is no entry for None or
		/// for Stage_se_001 through Stage_se_014, and PlaySe returns -1 for any value missing here.
		/// Only the first 34 rows, Tap to Salad, set loop, jingle or a non-zero priority; every
		/// later row uses false, false and 0.
		/// </summary>
		private Dictionary<Se, SeData> m_seDict = new Dictionary<Se, SeData>()
		{
			{Se.Tap,            new SeData(){fileName = "Prepro_se_001",        loop = false,   jingle = false,     priority = 0,       seName = "汎用・ボタンタップ音"}},
			{Se.Cancel,         new SeData(){fileName = "Prepro_se_002",        loop = false,   jingle = false,     priority = 0,       seName = "汎用・キャンセル音"}},
			{Se.CountUp,        new SeData(){fileName = "Prepro_se_003",        loop = true,    jingle = false,     priority = 2,       seName = "汎用・数値上昇音"}},
			{Se.Result,         new SeData(){fileName = "Prepro_se_004",        loop = false,   jingle = true,      priority = 2,       seName = "占い画面・占い結果表示音"}},
			{Se.Start,          new SeData(){fileName = "Prepro_se_005",        loop = false,   jingle = true,      priority = 0,       seName = "ステージ汎用・ステージゲーム開始時ジングル"}},
			{Se.Open,           new SeData(){fileName = "Prepro_se_006",        loop = false,   jingle = false,     priority = 2,       seName = "ステージ汎用・注文ふき出しオープン音"}},
			{Se.Combo,          new SeData(){fileName = "Prepro_se_007",        loop = true,    jingle = false,     priority = 2,       seName = "ステージ汎用・コンボ音"}},
			{Se.Money,          new SeData(){fileName = "Prepro_se_008",        loop = false,   jingle = false,     priority = 0,       seName = "ステージ汎用・お金を入手する音"}},
			{Se.SuccessFemale,  new SeData(){fileName = "Prepro_se_009_female", loop = false,   jingle = false,     priority = 0,       seName = "ステージ汎用・客注文成功音（女）"}},
			{Se.SuccessMale,    new SeData(){fileName = "Prepro_se_009_male",   loop = false,   jingle = false,     priority = 0,       seName = "ステージ汎用・客注文成功音（男）"}},
			{Se.FailureFemale,  new SeData(){fileName = "Prepro_se_010_female", loop = false,   jingle = false,     priority = 0,       seName = "ステージ汎用・客注文失敗音（女）"}},
			{Se.FailureMale,    new SeData(){fileName = "Prepro_se_010_male",   loop = false,   jingle = false,     priority = 0,       seName = "ステージ汎用・客注文失敗音（男）"}},
			{Se.Fever,          new SeData(){fileName = "Prepro_se_011",        loop = false,   jingle = false,     priority = 2,       seName = "ステージ汎用・フィーバー開始音"}},
			{Se.Cheer,          new SeData(){fileName = "Prepro_se_012",        loop = true,    jingle = false,     priority = 0,       seName = "ステージ汎用・クリア時歓声"}},
			{Se.Arrive,         new SeData(){fileName = "Prepro_se_013",        loop = false,   jingle = false,     priority = 2,       seName = "ステージ汎用・★到達音"}},
			{Se.Dispose,        new SeData(){fileName = "Prepro_se_014",        loop = false,   jingle = false,     priority = 0,       seName = "ステージ汎用・ゴミ箱に捨てる音"}},
			{Se.Complete,       new SeData(){fileName = "Prepro_se_015",        loop = false,   jingle = false,     priority = 0,       seName = "ステージ汎用・ドリンク、サイドメニュー完成音"}},
			{Se.SushiPlate,     new SeData(){fileName = "Prepro_se_016",        loop = false,   jingle = false,     priority = 0,       seName = "寿司屋・皿A追加音"}},
			{Se.BoilTea,        new SeData(){fileName = "Prepro_se_017",        loop = true,    jingle = false,     priority = 0,       seName = "寿司屋・急須沸かし音"}},
			{Se.PourTea,        new SeData(){fileName = "Prepro_se_018",        loop = true,    jingle = false,     priority = 0,       seName = "寿司屋・急須そそぎ音"}},
			{Se.Sushi,          new SeData(){fileName = "Prepro_se_019",        loop = false,   jingle = false,     priority = 0,       seName = "寿司屋・ネタつかみ音"}},
			{Se.Hold,           new SeData(){fileName = "Prepro_se_020",        loop = true,    jingle = false,     priority = 0,       seName = "寿司屋・にぎり音"}},
			{Se.SpoonUp,        new SeData(){fileName = "Prepro_se_021",        loop = false,   jingle = false,     priority = 0,       seName = "寿司屋・トッピングつかみ音"}},
			{Se.SpoonDown,      new SeData(){fileName = "Prepro_se_022",        loop = false,   jingle = false,     priority = 0,       seName = "寿司屋・トッピングドロップ音"}},
			{Se.RiceCooking,    new SeData(){fileName = "Prepro_se_023",        loop = true,    jingle = false,     priority = 0,       seName = "寿司屋・炊飯音"}},
			{Se.RiceCooked,     new SeData(){fileName = "Prepro_se_024",        loop = false,   jingle = false,     priority = 0,       seName = "寿司屋・炊飯完成音"}},
			{Se.YakitoriPlate,  new SeData(){fileName = "Prepro_se_025",        loop = false,   jingle = false,     priority = 1,       seName = "焼き鳥屋・皿A追加音"}},
			{Se.Drink,          new SeData(){fileName = "Prepro_se_026",        loop = true,    jingle = false,     priority = 1,       seName = "焼き鳥屋・ドリンクそそぎ音"}},
			{Se.Salt,           new SeData(){fileName = "Prepro_se_027",        loop = true,    jingle = false,     priority = 1,       seName = "焼き鳥屋・塩かけ音"}},
			{Se.Sauce,          new SeData(){fileName = "Prepro_se_028",        loop = false,   jingle = false,     priority = 1,       seName = "焼き鳥屋・タレかけ音"}},
			{Se.Bake,           new SeData(){fileName = "Prepro_se_029",        loop = true,    jingle = false,     priority = 1,       seName = "焼き鳥屋・炭火焼音"}},
			{Se.SpitUp,         new SeData(){fileName = "Prepro_se_030",        loop = false,   jingle = false,     priority = 1,       seName = "焼き鳥屋・串持ち上げ音"}},
			{Se.SpitDown,       new SeData(){fileName = "Prepro_se_031",        loop = false,   jingle = false,     priority = 1,       seName = "焼き鳥屋・串ドロップ音"}},
			{Se.Salad,          new SeData(){fileName = "Prepro_se_032",        loop = true,    jingle = false,     priority = 1,       seName = "焼き鳥屋・サラダ拡販音"}},
			{Se.Cat_se_001,			new SeData(){fileName = "Cat_se_001",			loop=false, jingle=false,	priority=0,		seName = "Cat_se_001"}},
			{Se.Cat_se_002,			new SeData(){fileName = "Cat_se_002",			loop=false, jingle=false,	priority=0,		seName = "Cat_se_002"}},
			{Se.Cat_se_003,			new SeData(){fileName = "Cat_se_003",			loop=false, jingle=false,	priority=0,		seName = "Cat_se_003"}},
			{Se.Cat_se_004,			new SeData(){fileName = "Cat_se_004",			loop=false, jingle=false,	priority=0,		seName = "Cat_se_004"}},
			{Se.Cat_se_005,			new SeData(){fileName = "Cat_se_005",			loop=false, jingle=false,	priority=0,		seName = "Cat_se_005"}},
			{Se.Cat_se_006,			new SeData(){fileName = "Cat_se_006",			loop=false, jingle=false,	priority=0,		seName = "Cat_se_006"}},
			{Se.Cat_se_007,			new SeData(){fileName = "Cat_se_007",			loop=false, jingle=false,	priority=0,		seName = "Cat_se_007"}},
			{Se.Cat_se_008,			new SeData(){fileName = "Cat_se_008",			loop=false, jingle=false,	priority=0,		seName = "Cat_se_008"}},
			{Se.Chineserestaurant_se_001,			new SeData(){fileName = "Chineserestaurant_se_001",			loop=false, jingle=false,	priority=0,		seName = "Chineserestaurant_se_001"}},
			{Se.Chineserestaurant_se_002,			new SeData(){fileName = "Chineserestaurant_se_002",			loop=false, jingle=false,	priority=0,		seName = "Chineserestaurant_se_002"}},
			{Se.Chineserestaurant_se_003,			new SeData(){fileName = "Chineserestaurant_se_003",			loop=false, jingle=false,	priority=0,		seName = "Chineserestaurant_se_003"}},
			{Se.Chineserestaurant_se_004,			new SeData(){fileName = "Chineserestaurant_se_004",			loop=false, jingle=false,	priority=0,		seName = "Chineserestaurant_se_004"}},
			{Se.Chineserestaurant_se_005,			new SeData(){fileName = "Chineserestaurant_se_005",			loop=false, jingle=false,	priority=0,		seName = "Chineserestaurant_se_005"}},
			{Se.Chineserestaurant_se_006,			new SeData(){fileName = "Chineserestaurant_se_006",			loop=false, jingle=false,	priority=0,		seName = "Chineserestaurant_se_006"}},
			{Se.Chineserestaurant_se_007,			new SeData(){fileName = "Chineserestaurant_se_007",			loop=false, jingle=false,	priority=0,		seName = "Chineserestaurant_se_007"}},
			{Se.Chineserestaurant_se_008,			new SeData(){fileName = "Chineserestaurant_se_008",			loop=false, jingle=false,	priority=0,		seName = "Chineserestaurant_se_008"}},
			{Se.Chineserestaurant_se_009,			new SeData(){fileName = "Chineserestaurant_se_009",			loop=false, jingle=false,	priority=0,		seName = "Chineserestaurant_se_009"}},
			{Se.Chineserestaurant_se_010,			new SeData(){fileName = "Chineserestaurant_se_010",			loop=false, jingle=false,	priority=0,		seName = "Chineserestaurant_se_010"}},
			{Se.Chineserestaurant_se_011,			new SeData(){fileName = "Chineserestaurant_se_011",			loop=false, jingle=false,	priority=0,		seName = "Chineserestaurant_se_011"}},
			{Se.Chineserestaurant_se_012,			new SeData(){fileName = "Chineserestaurant_se_012",			loop=false, jingle=false,	priority=0,		seName = "Chineserestaurant_se_012"}},
			{Se.Chineserestaurant_se_013,			new SeData(){fileName = "Chineserestaurant_se_013",			loop=false, jingle=false,	priority=0,		seName = "Chineserestaurant_se_013"}},
			{Se.Chineserestaurant_se_014,			new SeData(){fileName = "Chineserestaurant_se_014",			loop=false, jingle=false,	priority=0,		seName = "Chineserestaurant_se_014"}},
			{Se.Chineserestaurant_se_015,			new SeData(){fileName = "Chineserestaurant_se_015",			loop=false, jingle=false,	priority=0,		seName = "Chineserestaurant_se_015"}},
			{Se.Chineserestaurant_se_016,			new SeData(){fileName = "Chineserestaurant_se_016",			loop=false, jingle=false,	priority=0,		seName = "Chineserestaurant_se_016"}},
			{Se.Chineserestaurant_se_017,			new SeData(){fileName = "Chineserestaurant_se_017",			loop=false, jingle=false,	priority=0,		seName = "Chineserestaurant_se_017"}},
			{Se.Chineserestaurant_se_018,			new SeData(){fileName = "Chineserestaurant_se_018",			loop=false, jingle=false,	priority=0,		seName = "Chineserestaurant_se_018"}},
			{Se.Cupcake_se_001,			new SeData(){fileName = "Cupcake_se_001",			loop=false, jingle=false,	priority=0,		seName = "Cupcake_se_001"}},
			{Se.Cupcake_se_002,			new SeData(){fileName = "Cupcake_se_002",			loop=false, jingle=false,	priority=0,		seName = "Cupcake_se_002"}},
			{Se.Cupcake_se_003,			new SeData(){fileName = "Cupcake_se_003",			loop=false, jingle=false,	priority=0,		seName = "Cupcake_se_003"}},
			{Se.Cupcake_se_004,			new SeData(){fileName = "Cupcake_se_004",			loop=false, jingle=false,	priority=0,		seName = "Cupcake_se_004"}},
			{Se.Cupcake_se_005,			new SeData(){fileName = "Cupcake_se_005",			loop=false, jingle=false,	priority=0,		seName = "Cupcake_se_005"}},
			{Se.Cupcake_se_006,			new SeData(){fileName = "Cupcake_se_006",			loop=false, jingle=false,	priority=0,		seName = "Cupcake_se_006"}},
			{Se.Cupcake_se_007,			new SeData(){fileName = "Cupcake_se_007",			loop=false, jingle=false,	priority=0,		seName = "Cupcake_se_007"}},
			{Se.Cupcake_se_008,			new SeData(){fileName = "Cupcake_se_008",			loop=false, jingle=false,	priority=0,		seName = "Cupcake_se_008"}},
			{Se.Cupcake_se_009,			new SeData(){fileName = "Cupcake_se_009",			loop=false, jingle=false,	priority=0,		seName = "Cupcake_se_009"}},
			{Se.Cupcake_se_010,			new SeData(){fileName = "Cupcake_se_010",			loop=false, jingle=false,	priority=0,		seName = "Cupcake_se_010"}},
			{Se.Cupcake_se_011,			new SeData(){fileName = "Cupcake_se_011",			loop=false, jingle=false,	priority=0,		seName = "Cupcake_se_011"}},
			{Se.Cupcake_se_012,			new SeData(){fileName = "Cupcake_se_012",			loop=false, jingle=false,	priority=0,		seName = "Cupcake_se_012"}},
			{Se.Cupcake_se_013,			new SeData(){fileName = "Cupcake_se_013",			loop=false, jingle=false,	priority=0,		seName = "Cupcake_se_013"}},
			{Se.Cupcake_se_014,			new SeData(){fileName = "Cupcake_se_014",			loop=false, jingle=false,	priority=0,		seName = "Cupcake_se_014"}},
			{Se.Cupcake_se_015,			new SeData(){fileName = "Cupcake_se_015",			loop=false, jingle=false,	priority=0,		seName = "Cupcake_se_015"}},
			{Se.Cupcake_se_016,			new SeData(){fileName = "Cupcake_se_016",			loop=false, jingle=false,	priority=0,		seName = "Cupcake_se_016"}},
			{Se.Curry_se_001,			new SeData(){fileName = "Curry_se_001",			loop=false, jingle=false,	priority=0,		seName = "Curry_se_001"}},
			{Se.Curry_se_002,			new SeData(){fileName = "Curry_se_002",			loop=false, jingle=false,	priority=0,		seName = "Curry_se_002"}},
			{Se.Curry_se_003,			new SeData(){fileName = "Curry_se_003",			loop=false, jingle=false,	priority=0,		seName = "Curry_se_003"}},
			{Se.Curry_se_004,			new SeData(){fileName = "Curry_se_004",			loop=false, jingle=false,	priority=0,		seName = "Curry_se_004"}},
			{Se.Curry_se_005,			new SeData(){fileName = "Curry_se_005",			loop=false, jingle=false,	priority=0,		seName = "Curry_se_005"}},
			{Se.Curry_se_006,			new SeData(){fileName = "Curry_se_006",			loop=false, jingle=false,	priority=0,		seName = "Curry_se_006"}},
			{Se.Curry_se_007,			new SeData(){fileName = "Curry_se_007",			loop=false, jingle=false,	priority=0,		seName = "Curry_se_007"}},
			{Se.Curry_se_008,			new SeData(){fileName = "Curry_se_008",			loop=false, jingle=false,	priority=0,		seName = "Curry_se_008"}},
			{Se.Curry_se_009,			new SeData(){fileName = "Curry_se_009",			loop=false, jingle=false,	priority=0,		seName = "Curry_se_009"}},
			{Se.Curry_se_010,			new SeData(){fileName = "Curry_se_010",			loop=false, jingle=false,	priority=0,		seName = "Curry_se_010"}},
			{Se.Curry_se_011,			new SeData(){fileName = "Curry_se_011",			loop=false, jingle=false,	priority=0,		seName = "Curry_se_011"}},
			{Se.Curry_se_012,			new SeData(){fileName = "Curry_se_012",			loop=false, jingle=false,	priority=0,		seName = "Curry_se_012"}},
			{Se.Curry_se_013,			new SeData(){fileName = "Curry_se_013",			loop=false, jingle=false,	priority=0,		seName = "Curry_se_013"}},
			{Se.Curry_se_014,			new SeData(){fileName = "Curry_se_014",			loop=false, jingle=false,	priority=0,		seName = "Curry_se_014"}},
			{Se.Curry_se_015,			new SeData(){fileName = "Curry_se_015",			loop=false, jingle=false,	priority=0,		seName = "Curry_se_015"}},
			{Se.Curry_se_016,			new SeData(){fileName = "Curry_se_016",			loop=false, jingle=false,	priority=0,		seName = "Curry_se_016"}},
			{Se.Curry_se_017,			new SeData(){fileName = "Curry_se_017",			loop=false, jingle=false,	priority=0,		seName = "Curry_se_017"}},
			{Se.Curry_se_018,			new SeData(){fileName = "Curry_se_018",			loop=false, jingle=false,	priority=0,		seName = "Curry_se_018"}},
			{Se.Curry_se_019,			new SeData(){fileName = "Curry_se_019",			loop=false, jingle=false,	priority=0,		seName = "Curry_se_019"}},
			{Se.Fastfood_se_001,			new SeData(){fileName = "Fastfood_se_001",			loop=false, jingle=false,	priority=0,		seName = "Fastfood_se_001"}},
			{Se.Fastfood_se_002,			new SeData(){fileName = "Fastfood_se_002",			loop=false, jingle=false,	priority=0,		seName = "Fastfood_se_002"}},
			{Se.Fastfood_se_003,			new SeData(){fileName = "Fastfood_se_003",			loop=false, jingle=false,	priority=0,		seName = "Fastfood_se_003"}},
			{Se.Fastfood_se_004,			new SeData(){fileName = "Fastfood_se_004",			loop=false, jingle=false,	priority=0,		seName = "Fastfood_se_004"}},
			{Se.Fastfood_se_005,			new SeData(){fileName = "Fastfood_se_005",			loop=false, jingle=false,	priority=0,		seName = "Fastfood_se_005"}},
			{Se.Fastfood_se_006,			new SeData(){fileName = "Fastfood_se_006",			loop=false, jingle=false,	priority=0,		seName = "Fastfood_se_006"}},
			{Se.Fastfood_se_007,			new SeData(){fileName = "Fastfood_se_007",			loop=false, jingle=false,	priority=0,		seName = "Fastfood_se_007"}},
			{Se.Fastfood_se_008,			new SeData(){fileName = "Fastfood_se_008",			loop=false, jingle=false,	priority=0,		seName = "Fastfood_se_008"}},
			{Se.Fastfood_se_009,			new SeData(){fileName = "Fastfood_se_009",			loop=false, jingle=false,	priority=0,		seName = "Fastfood_se_009"}},
			{Se.Fastfood_se_010,			new SeData(){fileName = "Fastfood_se_010",			loop=false, jingle=false,	priority=0,		seName = "Fastfood_se_010"}},
			{Se.Fastfood_se_011,			new SeData(){fileName = "Fastfood_se_011",			loop=false, jingle=false,	priority=0,		seName = "Fastfood_se_011"}},
			{Se.Fastfood_se_012,			new SeData(){fileName = "Fastfood_se_012",			loop=false, jingle=false,	priority=0,		seName = "Fastfood_se_012"}},
			{Se.Fastfood_se_013,			new SeData(){fileName = "Fastfood_se_013",			loop=false, jingle=false,	priority=0,		seName = "Fastfood_se_013"}},
			{Se.Fastfood_se_014,			new SeData(){fileName = "Fastfood_se_014",			loop=false, jingle=false,	priority=0,		seName = "Fastfood_se_014"}},
			{Se.Fastfood_se_015,			new SeData(){fileName = "Fastfood_se_015",			loop=false, jingle=false,	priority=0,		seName = "Fastfood_se_015"}},
			{Se.Fastfood_se_016,			new SeData(){fileName = "Fastfood_se_016",			loop=false, jingle=false,	priority=0,		seName = "Fastfood_se_016"}},
			{Se.Fastfood_se_017,			new SeData(){fileName = "Fastfood_se_017",			loop=false, jingle=false,	priority=0,		seName = "Fastfood_se_017"}},
			{Se.French_se_001,			new SeData(){fileName = "French_se_001",			loop=false, jingle=false,	priority=0,		seName = "French_se_001"}},
			{Se.French_se_002,			new SeData(){fileName = "French_se_002",			loop=false, jingle=false,	priority=0,		seName = "French_se_002"}},
			{Se.French_se_003,			new SeData(){fileName = "French_se_003",			loop=false, jingle=false,	priority=0,		seName = "French_se_003"}},
			{Se.French_se_004,			new SeData(){fileName = "French_se_004",			loop=false, jingle=false,	priority=0,		seName = "French_se_004"}},
			{Se.French_se_005,			new SeData(){fileName = "French_se_005",			loop=false, jingle=false,	priority=0,		seName = "French_se_005"}},
			{Se.French_se_006,			new SeData(){fileName = "French_se_006",			loop=false, jingle=false,	priority=0,		seName = "French_se_006"}},
			{Se.French_se_007,			new SeData(){fileName = "French_se_007",			loop=false, jingle=false,	priority=0,		seName = "French_se_007"}},
			{Se.French_se_008,			new SeData(){fileName = "French_se_008",			loop=false, jingle=false,	priority=0,		seName = "French_se_008"}},
			{Se.French_se_009,			new SeData(){fileName = "French_se_009",			loop=false, jingle=false,	priority=0,		seName = "French_se_009"}},
			{Se.French_se_010,			new SeData(){fileName = "French_se_010",			loop=false, jingle=false,	priority=0,		seName = "French_se_010"}},
			{Se.French_se_011,			new SeData(){fileName = "French_se_011",			loop=false, jingle=false,	priority=0,		seName = "French_se_011"}},
			{Se.French_se_012,			new SeData(){fileName = "French_se_012",			loop=false, jingle=false,	priority=0,		seName = "French_se_012"}},
			{Se.French_se_013,			new SeData(){fileName = "French_se_013",			loop=false, jingle=false,	priority=0,		seName = "French_se_013"}},
			{Se.French_se_014,			new SeData(){fileName = "French_se_014",			loop=false, jingle=false,	priority=0,		seName = "French_se_014"}},
			{Se.French_se_015,			new SeData(){fileName = "French_se_015",			loop=false, jingle=false,	priority=0,		seName = "French_se_015"}},
			{Se.French_se_016,			new SeData(){fileName = "French_se_016",			loop=false, jingle=false,	priority=0,		seName = "French_se_016"}},
			{Se.General_se_004,			new SeData(){fileName = "General_se_004",			loop=false, jingle=false,	priority=0,		seName = "General_se_004"}},
			{Se.General_se_005,			new SeData(){fileName = "General_se_005",			loop=false, jingle=false,	priority=0,		seName = "General_se_005"}},
			{Se.General_se_006,			new SeData(){fileName = "General_se_006",			loop=false, jingle=false,	priority=0,		seName = "General_se_006"}},
			{Se.General_se_007,			new SeData(){fileName = "General_se_007",			loop=false, jingle=false,	priority=0,		seName = "General_se_007"}},
			{Se.General_se_008,			new SeData(){fileName = "General_se_008",			loop=false, jingle=false,	priority=0,		seName = "General_se_008"}},
			{Se.General_se_009,			new SeData(){fileName = "General_se_009",			loop=false, jingle=false,	priority=0,		seName = "General_se_009"}},
			{Se.General_se_010,			new SeData(){fileName = "General_se_010",			loop=false, jingle=false,	priority=0,		seName = "General_se_010"}},
			{Se.General_se_012,			new SeData(){fileName = "General_se_012",			loop=false, jingle=false,	priority=0,		seName = "General_se_012"}},
			{Se.General_se_013,			new SeData(){fileName = "General_se_013",			loop=false, jingle=false,	priority=0,		seName = "General_se_013"}},
			{Se.General_se_014,			new SeData(){fileName = "General_se_014",			loop=false, jingle=false,	priority=0,		seName = "General_se_014"}},
			{Se.General_se_015,			new SeData(){fileName = "General_se_015",			loop=false, jingle=false,	priority=0,		seName = "General_se_015"}},
			{Se.General_se_016,			new SeData(){fileName = "General_se_016",			loop=false, jingle=false,	priority=0,		seName = "General_se_016"}},
			{Se.General_se_017,			new SeData(){fileName = "General_se_017",			loop=false, jingle=false,	priority=0,		seName = "General_se_017"}},
			{Se.General_se_018,			new SeData(){fileName = "General_se_018",			loop=false, jingle=false,	priority=0,		seName = "General_se_018"}},
			{Se.General_se_019,			new SeData(){fileName = "General_se_019",			loop=false, jingle=false,	priority=0,		seName = "General_se_019"}},
			{Se.Itarian_se_001,			new SeData(){fileName = "Itarian_se_001",			loop=false, jingle=false,	priority=0,		seName = "Itarian_se_001"}},
			{Se.Itarian_se_002,			new SeData(){fileName = "Itarian_se_002",			loop=false, jingle=false,	priority=0,		seName = "Itarian_se_002"}},
			{Se.Itarian_se_003,			new SeData(){fileName = "Itarian_se_003",			loop=false, jingle=false,	priority=0,		seName = "Itarian_se_003"}},
			{Se.Itarian_se_004,			new SeData(){fileName = "Itarian_se_004",			loop=false, jingle=false,	priority=0,		seName = "Itarian_se_004"}},
			{Se.Itarian_se_005,			new SeData(){fileName = "Itarian_se_005",			loop=false, jingle=false,	priority=0,		seName = "Itarian_se_005"}},
			{Se.Itarian_se_006,			new SeData(){fileName = "Itarian_se_006",			loop=false, jingle=false,	priority=0,		seName = "Itarian_se_006"}},
			{Se.Itarian_se_007,			new SeData(){fileName = "Itarian_se_007",			loop=false, jingle=false,	priority=0,		seName = "Itarian_se_007"}},
			{Se.Itarian_se_008,			new SeData(){fileName = "Itarian_se_008",			loop=false, jingle=false,	priority=0,		seName = "Itarian_se_008"}},
			{Se.Itarian_se_009,			new SeData(){fileName = "Itarian_se_009",			loop=false, jingle=false,	priority=0,		seName = "Itarian_se_009"}},
			{Se.Itarian_se_010,			new SeData(){fileName = "Itarian_se_010",			loop=false, jingle=false,	priority=0,		seName = "Itarian_se_010"}},
			{Se.Itarian_se_011,			new SeData(){fileName = "Itarian_se_011",			loop=false, jingle=false,	priority=0,		seName = "Itarian_se_011"}},
			{Se.Itarian_se_012,			new SeData(){fileName = "Itarian_se_012",			loop=false, jingle=false,	priority=0,		seName = "Itarian_se_012"}},
			{Se.Itarian_se_013,			new SeData(){fileName = "Itarian_se_013",			loop=false, jingle=false,	priority=0,		seName = "Itarian_se_013"}},
			{Se.Itarian_se_014,			new SeData(){fileName = "Itarian_se_014",			loop=false, jingle=false,	priority=0,		seName = "Itarian_se_014"}},
			{Se.Itarian_se_015,			new SeData(){fileName = "Itarian_se_015",			loop=false, jingle=false,	priority=0,		seName = "Itarian_se_015"}},
			{Se.Itarian_se_016,			new SeData(){fileName = "Itarian_se_016",			loop=false, jingle=false,	priority=0,		seName = "Itarian_se_016"}},
			{Se.Itarian_se_017,			new SeData(){fileName = "Itarian_se_017",			loop=false, jingle=false,	priority=0,		seName = "Itarian_se_017"}},
			{Se.Itarian_se_018,			new SeData(){fileName = "Itarian_se_018",			loop=false, jingle=false,	priority=0,		seName = "Itarian_se_018"}},
			{Se.Ramen_se_001,			new SeData(){fileName = "Ramen_se_001",			loop=false, jingle=false,	priority=0,		seName = "Ramen_se_001"}},
			{Se.Ramen_se_002,			new SeData(){fileName = "Ramen_se_002",			loop=false, jingle=false,	priority=0,		seName = "Ramen_se_002"}},
			{Se.Ramen_se_003,			new SeData(){fileName = "Ramen_se_003",			loop=false, jingle=false,	priority=0,		seName = "Ramen_se_003"}},
			{Se.Ramen_se_004,			new SeData(){fileName = "Ramen_se_004",			loop=false, jingle=false,	priority=0,		seName = "Ramen_se_004"}},
			{Se.Ramen_se_005,			new SeData(){fileName = "Ramen_se_005",			loop=false, jingle=false,	priority=0,		seName = "Ramen_se_005"}},
			{Se.Ramen_se_006,			new SeData(){fileName = "Ramen_se_006",			loop=false, jingle=false,	priority=0,		seName = "Ramen_se_006"}},
			{Se.Ramen_se_007,			new SeData(){fileName = "Ramen_se_007",			loop=false, jingle=false,	priority=0,		seName = "Ramen_se_007"}},
			{Se.Ramen_se_008,			new SeData(){fileName = "Ramen_se_008",			loop=false, jingle=false,	priority=0,		seName = "Ramen_se_008"}},
			{Se.Ramen_se_009,			new SeData(){fileName = "Ramen_se_009",			loop=false, jingle=false,	priority=0,		seName = "Ramen_se_009"}},
			{Se.Ramen_se_010,			new SeData(){fileName = "Ramen_se_010",			loop=false, jingle=false,	priority=0,		seName = "Ramen_se_010"}},
			{Se.Ramen_se_011,			new SeData(){fileName = "Ramen_se_011",			loop=false, jingle=false,	priority=0,		seName = "Ramen_se_011"}},
			{Se.Ramen_se_012,			new SeData(){fileName = "Ramen_se_012",			loop=false, jingle=false,	priority=0,		seName = "Ramen_se_012"}},
			{Se.Ramen_se_013,			new SeData(){fileName = "Ramen_se_013",			loop=false, jingle=false,	priority=0,		seName = "Ramen_se_013"}},
			{Se.Ramen_se_014,			new SeData(){fileName = "Ramen_se_014",			loop=false, jingle=false,	priority=0,		seName = "Ramen_se_014"}},
			{Se.Ramen_se_015,			new SeData(){fileName = "Ramen_se_015",			loop=false, jingle=false,	priority=0,		seName = "Ramen_se_015"}},
			{Se.Result_se_001,			new SeData(){fileName = "Result_se_001",			loop=false, jingle=false,	priority=0,		seName = "Result_se_001"}},
			{Se.Result_se_002,			new SeData(){fileName = "Result_se_002",			loop=false, jingle=false,	priority=0,		seName = "Result_se_002"}},
			{Se.Result_se_003,			new SeData(){fileName = "Result_se_003",			loop=false, jingle=false,	priority=0,		seName = "Result_se_003"}},
			{Se.Result_se_004,			new SeData(){fileName = "Result_se_004",			loop=false, jingle=false,	priority=0,		seName = "Result_se_004"}},
			{Se.Result_se_005,			new SeData(){fileName = "Result_se_005",			loop=false, jingle=false,	priority=0,		seName = "Result_se_005"}},
			{Se.Result_se_006,			new SeData(){fileName = "Result_se_006",			loop=false, jingle=false,	priority=0,		seName = "Result_se_006"}},
			{Se.Result_se_007,			new SeData(){fileName = "Result_se_007",			loop=false, jingle=false,	priority=0,		seName = "Result_se_007"}},
			{Se.Result_se_008,			new SeData(){fileName = "Result_se_008",			loop=false, jingle=false,	priority=0,		seName = "Result_se_008"}},
			{Se.Result_se_009,			new SeData(){fileName = "Result_se_009",			loop=false, jingle=false,	priority=0,		seName = "Result_se_009"}},
			{Se.Result_se_010,			new SeData(){fileName = "Result_se_010",			loop=false, jingle=false,	priority=0,		seName = "Result_se_010"}},
			{Se.Stage_se_015,			new SeData(){fileName = "Stage_se_015",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_015"}},
			{Se.Stage_se_016,			new SeData(){fileName = "Stage_se_016",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_016"}},
			{Se.Stage_se_017,			new SeData(){fileName = "Stage_se_017",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_017"}},
			{Se.Stage_se_018,			new SeData(){fileName = "Stage_se_018",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_018"}},
			{Se.Stage_se_019,			new SeData(){fileName = "Stage_se_019",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_019"}},
			{Se.Stage_se_020,			new SeData(){fileName = "Stage_se_020",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_020"}},
			{Se.Stage_se_021,			new SeData(){fileName = "Stage_se_021",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_021"}},
			{Se.Stage_se_022,			new SeData(){fileName = "Stage_se_022",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_022"}},
			{Se.Stage_se_023,			new SeData(){fileName = "Stage_se_023",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_023"}},
			{Se.Stage_se_024,			new SeData(){fileName = "Stage_se_024",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_024"}},
			{Se.Stage_se_025,			new SeData(){fileName = "Stage_se_025",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_025"}},
			{Se.Stage_se_026,			new SeData(){fileName = "Stage_se_026",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_026"}},
			{Se.Stage_se_027,			new SeData(){fileName = "Stage_se_027",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_027"}},
			{Se.Stage_se_028,			new SeData(){fileName = "Stage_se_028",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_028"}},
			{Se.Stage_se_029,			new SeData(){fileName = "Stage_se_029",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_029"}},
			{Se.Stage_se_030,			new SeData(){fileName = "Stage_se_030",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_030"}},
			{Se.Stage_se_031,			new SeData(){fileName = "Stage_se_031",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_031"}},
			{Se.Stage_se_032,			new SeData(){fileName = "Stage_se_032",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_032"}},
			{Se.Stage_se_033,			new SeData(){fileName = "Stage_se_033",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_033"}},
			{Se.Stage_se_034,			new SeData(){fileName = "Stage_se_034",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_034"}},
			{Se.Stage_se_035,			new SeData(){fileName = "Stage_se_035",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_035"}},
			{Se.Stage_se_036,			new SeData(){fileName = "Stage_se_036",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_036"}},
			{Se.Stage_se_037,			new SeData(){fileName = "Stage_se_037",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_037"}},
			{Se.Stage_se_038,			new SeData(){fileName = "Stage_se_038",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_038"}},
			{Se.Stage_se_039,			new SeData(){fileName = "Stage_se_039",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_039"}},
			{Se.Stage_se_040,			new SeData(){fileName = "Stage_se_040",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_040"}},
			{Se.Stage_se_041,			new SeData(){fileName = "Stage_se_041",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_041"}},
			{Se.Stage_se_042,			new SeData(){fileName = "Stage_se_042",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_042"}},
			{Se.Stage_se_043,			new SeData(){fileName = "Stage_se_043",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_043"}},
			{Se.Stage_se_044,			new SeData(){fileName = "Stage_se_044",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_044"}},
			{Se.Stage_se_045,			new SeData(){fileName = "Stage_se_045",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_045"}},
			{Se.Fortune_se_001,			new SeData(){fileName = "Fortune_se_001",			loop=false, jingle=false,	priority=0,		seName = "Fortune_se_001"}},
			{Se.Fortune_se_005,			new SeData(){fileName = "Fortune_se_005",			loop=false, jingle=false,	priority=0,		seName = "Fortune_se_005"}},
			{Se.Fortune_se_006,			new SeData(){fileName = "Fortune_se_006",			loop=false, jingle=false,	priority=0,		seName = "Fortune_se_006"}},
			{Se.Fortune_se_007,			new SeData(){fileName = "Fortune_se_007",			loop=false, jingle=false,	priority=0,		seName = "Fortune_se_007"}},
			{Se.Fortune_se_008,			new SeData(){fileName = "Fortune_se_008",			loop=false, jingle=false,	priority=0,		seName = "Fortune_se_008"}},
			{Se.Fortune_se_009,			new SeData(){fileName = "Fortune_se_009",			loop=false, jingle=false,	priority=0,		seName = "Fortune_se_009"}},
			{Se.Fortune_se_010,			new SeData(){fileName = "Fortune_se_010",			loop=false, jingle=false,	priority=0,		seName = "Fortune_se_010"}},
			{Se.Fortune_se_011,			new SeData(){fileName = "Fortune_se_011",			loop=false, jingle=false,	priority=0,		seName = "Fortune_se_011"}},
			{Se.Fortune_se_012,			new SeData(){fileName = "Fortune_se_012",			loop=false, jingle=false,	priority=0,		seName = "Fortune_se_012"}},
			{Se.Fortune_se_013,			new SeData(){fileName = "Fortune_se_013",			loop=false, jingle=false,	priority=0,		seName = "Fortune_se_013"}},
			{Se.General_se_020,			new SeData(){fileName = "General_se_020",			loop=false, jingle=false,	priority=0,		seName = "General_se_020"}},
			{Se.General_se_021,			new SeData(){fileName = "General_se_021",			loop=false, jingle=false,	priority=0,		seName = "General_se_021"}},
			{Se.General_se_022,			new SeData(){fileName = "General_se_022",			loop=false, jingle=false,	priority=0,		seName = "General_se_022"}},
			{Se.Lorrevex_se_001,			new SeData(){fileName = "Lorrevex_se_001",			loop=false, jingle=false,	priority=0,		seName = "Lorrevex_se_001"}},
			{Se.Lorrevex_se_002,			new SeData(){fileName = "Lorrevex_se_002",			loop=false, jingle=false,	priority=0,		seName = "Lorrevex_se_002"}},
			{Se.Lorrevex_se_003,			new SeData(){fileName = "Lorrevex_se_003",			loop=false, jingle=false,	priority=0,		seName = "Lorrevex_se_003"}},
			{Se.Lorrevex_se_004,			new SeData(){fileName = "Lorrevex_se_004",			loop=false, jingle=false,	priority=0,		seName = "Lorrevex_se_004"}},
			{Se.Lorrevex_se_005,			new SeData(){fileName = "Lorrevex_se_005",			loop=false, jingle=false,	priority=0,		seName = "Lorrevex_se_005"}},
			{Se.Lorrevex_se_006,			new SeData(){fileName = "Lorrevex_se_006",			loop=false, jingle=false,	priority=0,		seName = "Lorrevex_se_006"}},
			{Se.General_se_023,			new SeData(){fileName = "General_se_023",			loop=false, jingle=false,	priority=0,		seName = "General_se_023"}},
			{Se.General_se_024,			new SeData(){fileName = "General_se_024",			loop=false, jingle=false,	priority=0,		seName = "General_se_024"}},
			{Se.General_se_025,			new SeData(){fileName = "General_se_025",			loop=false, jingle=false,	priority=0,		seName = "General_se_025"}},
			{Se.General_se_026,			new SeData(){fileName = "General_se_026",			loop=false, jingle=false,	priority=0,		seName = "General_se_026"}},
			{Se.General_se_027,			new SeData(){fileName = "General_se_027",			loop=false, jingle=false,	priority=0,		seName = "General_se_027"}},
			{Se.sollevo_se_001,			new SeData(){fileName = "sollevo_se_001",			loop=false, jingle=false,	priority=0,		seName = "sollevo_se_001"}},
			{Se.soba_se_001,			new SeData(){fileName = "soba_se_001",			loop=false, jingle=false,	priority=0,		seName = "soba_se_001"}},
			{Se.Steakhouse_se_001,			new SeData(){fileName = "Steakhouse_se_001",			loop=false, jingle=false,	priority=0,		seName = "Steakhouse_se_001"}},
			{Se.Thaifood_se_001,			new SeData(){fileName = "Thaifood_se_001",			loop=false, jingle=false,	priority=0,		seName = "Thaifood_se_001"}},
			{Se.tyouyou_se_001,			new SeData(){fileName = "tyouyou_se_001",			loop=false, jingle=false,	priority=0,		seName = "tyouyou_se_001"}},
			{Se.tyouyou_se_002,			new SeData(){fileName = "tyouyou_se_002",			loop=false, jingle=false,	priority=0,		seName = "tyouyou_se_002"}},
			{Se.Stage_se_048,			new SeData(){fileName = "Stage_se_048",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_048"}},
			{Se.Stage_se_049,			new SeData(){fileName = "Stage_se_049",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_049"}},
			{Se.Stage_se_050,			new SeData(){fileName = "Stage_se_050",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_050"}},
			{Se.Stage_se_051,			new SeData(){fileName = "Stage_se_051",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_051"}},
			{Se.Stage_se_052,			new SeData(){fileName = "Stage_se_052",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_052"}},
			{Se.Stage_se_053,			new SeData(){fileName = "Stage_se_053",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_053"}},
			{Se.Stage_se_054,			new SeData(){fileName = "Stage_se_054",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_054"}},
			{Se.Stage_se_055,			new SeData(){fileName = "Stage_se_055",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_055"}},
			{Se.Stage_se_056,			new SeData(){fileName = "Stage_se_056",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_056"}},
			{Se.Stage_se_057,			new SeData(){fileName = "Stage_se_057",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_057"}},
			{Se.Stage_se_058,			new SeData(){fileName = "Stage_se_058",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_058"}},
			{Se.Stage_se_059,			new SeData(){fileName = "Stage_se_059",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_059"}},
			{Se.Stage_se_060,			new SeData(){fileName = "Stage_se_060",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_060"}},
			{Se.Stage_se_061,			new SeData(){fileName = "Stage_se_061",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_061"}},
			{Se.Stage_se_062,			new SeData(){fileName = "Stage_se_062",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_062"}},
			{Se.Stage_se_063,			new SeData(){fileName = "Stage_se_063",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_063"}},
			{Se.Stage_se_064,			new SeData(){fileName = "Stage_se_064",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_064"}},
			{Se.Stage_se_065,			new SeData(){fileName = "Stage_se_065",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_065"}},
			{Se.Stage_se_066,			new SeData(){fileName = "Stage_se_066",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_066"}},
			{Se.Stage_se_067,			new SeData(){fileName = "Stage_se_067",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_067"}},
			{Se.Stage_se_068,			new SeData(){fileName = "Stage_se_068",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_068"}},
			{Se.Stage_se_069,			new SeData(){fileName = "Stage_se_069",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_069"}},
			{Se.Stage_se_070,			new SeData(){fileName = "Stage_se_070",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_070"}},
			{Se.Stage_se_071,			new SeData(){fileName = "Stage_se_071",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_071"}},
			{Se.Stage_se_072,			new SeData(){fileName = "Stage_se_072",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_072"}},
			{Se.Stage_se_073,			new SeData(){fileName = "Stage_se_073",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_073"}},
			{Se.Stage_se_074,			new SeData(){fileName = "Stage_se_074",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_074"}},
			{Se.Stage_se_075,			new SeData(){fileName = "Stage_se_075",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_075"}},
			{Se.Stage_se_076,			new SeData(){fileName = "Stage_se_076",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_076"}},
			{Se.Stage_se_077,			new SeData(){fileName = "Stage_se_077",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_077"}},
			{Se.Stage_se_078,			new SeData(){fileName = "Stage_se_078",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_078"}},
			{Se.Stage_se_079,			new SeData(){fileName = "Stage_se_079",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_079"}},
			{Se.Stage_se_080,			new SeData(){fileName = "Stage_se_080",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_080"}},
			{Se.Stage_se_081,			new SeData(){fileName = "Stage_se_081",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_081"}},
			{Se.Stage_se_082,			new SeData(){fileName = "Stage_se_082",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_082"}},
			{Se.Stage_se_083,			new SeData(){fileName = "Stage_se_083",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_083"}},
			{Se.Stage_se_084,			new SeData(){fileName = "Stage_se_084",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_084"}},
			{Se.Stage_se_085,			new SeData(){fileName = "Stage_se_085",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_085"}},
			{Se.Stage_se_086,			new SeData(){fileName = "Stage_se_086",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_086"}},
			{Se.Stage_se_087,			new SeData(){fileName = "Stage_se_087",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_087"}},
			{Se.Stage_se_088,			new SeData(){fileName = "Stage_se_088",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_088"}},
			{Se.Stage_se_089,			new SeData(){fileName = "Stage_se_089",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_089"}},
			{Se.Stage_se_090,			new SeData(){fileName = "Stage_se_090",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_090"}},
			{Se.Stage_se_091,			new SeData(){fileName = "Stage_se_091",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_091"}},
			{Se.Stage_se_092,			new SeData(){fileName = "Stage_se_092",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_092"}},
			{Se.Stage_se_093,			new SeData(){fileName = "Stage_se_093",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_093"}},
			{Se.Stage_se_094,			new SeData(){fileName = "Stage_se_094",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_094"}},
			{Se.Stage_se_095,			new SeData(){fileName = "Stage_se_095",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_095"}},
			{Se.Stage_se_096,			new SeData(){fileName = "Stage_se_096",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_096"}},
			{Se.Stage_se_097,			new SeData(){fileName = "Stage_se_097",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_097"}},
			{Se.Stage_se_098,			new SeData(){fileName = "Stage_se_098",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_098"}},
			{Se.Stage_se_099,			new SeData(){fileName = "Stage_se_099",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_099"}},
			{Se.Stage_se_100,			new SeData(){fileName = "Stage_se_100",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_100"}},
			{Se.Stage_se_101,			new SeData(){fileName = "Stage_se_101",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_101"}},
			{Se.Stage_se_102,			new SeData(){fileName = "Stage_se_102",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_102"}},
			{Se.Stage_se_103,			new SeData(){fileName = "Stage_se_103",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_103"}},
			{Se.Stage_se_104,			new SeData(){fileName = "Stage_se_104",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_104"}},
			{Se.Stage_se_105,			new SeData(){fileName = "Stage_se_105",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_105"}},
			{Se.Stage_se_106,			new SeData(){fileName = "Stage_se_106",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_106"}},
			{Se.Stage_se_107,			new SeData(){fileName = "Stage_se_107",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_107"}},
			{Se.Stage_se_108,			new SeData(){fileName = "Stage_se_108",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_108"}},
			{Se.Stage_se_109,			new SeData(){fileName = "Stage_se_109",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_109"}},
			{Se.Stage_se_110,			new SeData(){fileName = "Stage_se_110",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_110"}},
			{Se.Stage_se_111,			new SeData(){fileName = "Stage_se_111",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_111"}},
			{Se.Stage_se_112,			new SeData(){fileName = "Stage_se_112",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_112"}},
			{Se.Stage_se_113,			new SeData(){fileName = "Stage_se_113",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_113"}},
			{Se.Stage_se_114,			new SeData(){fileName = "Stage_se_114",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_114"}},
			{Se.Stage_se_115,			new SeData(){fileName = "Stage_se_115",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_115"}},
			{Se.Stage_se_116,			new SeData(){fileName = "Stage_se_116",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_116"}},
			{Se.Stage_se_117,			new SeData(){fileName = "Stage_se_117",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_117"}},
			{Se.Stage_se_118,			new SeData(){fileName = "Stage_se_118",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_118"}},
			{Se.Stage_se_119,			new SeData(){fileName = "Stage_se_119",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_119"}},
			{Se.Stage_se_120,			new SeData(){fileName = "Stage_se_120",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_120"}},
			{Se.Stage_se_121,			new SeData(){fileName = "Stage_se_121",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_121"}},
			{Se.Stage_se_122,			new SeData(){fileName = "Stage_se_122",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_122"}},
			{Se.Stage_se_123,			new SeData(){fileName = "Stage_se_123",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_123"}},
			{Se.Stage_se_124,			new SeData(){fileName = "Stage_se_124",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_124"}},
			{Se.Stage_se_125,			new SeData(){fileName = "Stage_se_125",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_125"}},
			{Se.Stage_se_126,			new SeData(){fileName = "Stage_se_126",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_126"}},
			{Se.Stage_se_127,			new SeData(){fileName = "Stage_se_127",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_127"}},
			{Se.Stage_se_128,			new SeData(){fileName = "Stage_se_128",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_128"}},
			{Se.Stage_se_129,			new SeData(){fileName = "Stage_se_129",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_129"}},
			{Se.Stage_se_130,			new SeData(){fileName = "Stage_se_130",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_130"}},
			{Se.Stage_se_131,			new SeData(){fileName = "Stage_se_131",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_131"}},
			{Se.Stage_se_132,			new SeData(){fileName = "Stage_se_132",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_132"}},
			{Se.Stage_se_133,			new SeData(){fileName = "Stage_se_133",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_133"}},
			{Se.Stage_se_134,			new SeData(){fileName = "Stage_se_134",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_134"}},
			{Se.Stage_se_135,			new SeData(){fileName = "Stage_se_135",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_135"}},
			{Se.Stage_se_136,			new SeData(){fileName = "Stage_se_136",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_136"}},
			{Se.Stage_se_137,			new SeData(){fileName = "Stage_se_137",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_137"}},
			{Se.Stage_se_138,			new SeData(){fileName = "Stage_se_138",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_138"}},
			{Se.Stage_se_139,			new SeData(){fileName = "Stage_se_139",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_139"}},
			{Se.Stage_se_140,			new SeData(){fileName = "Stage_se_140",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_140"}},
			{Se.Stage_se_141,			new SeData(){fileName = "Stage_se_141",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_141"}},
			{Se.Stage_se_142,			new SeData(){fileName = "Stage_se_142",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_142"}},
			{Se.Stage_se_143,			new SeData(){fileName = "Stage_se_143",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_143"}},
			{Se.Stage_se_144,			new SeData(){fileName = "Stage_se_144",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_144"}},
			{Se.Stage_se_145,			new SeData(){fileName = "Stage_se_145",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_145"}},
			{Se.Stage_se_146,			new SeData(){fileName = "Stage_se_146",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_146"}},
			{Se.Stage_se_147,			new SeData(){fileName = "Stage_se_147",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_147"}},
			{Se.Stage_se_148,			new SeData(){fileName = "Stage_se_148",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_148"}},
			{Se.Stage_se_149,			new SeData(){fileName = "Stage_se_149",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_149"}},
			{Se.Stage_se_150,			new SeData(){fileName = "Stage_se_150",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_150"}},
			{Se.Stage_se_151,			new SeData(){fileName = "Stage_se_151",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_151"}},
			{Se.Stage_se_152,			new SeData(){fileName = "Stage_se_152",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_152"}},
			{Se.Stage_se_153,			new SeData(){fileName = "Stage_se_153",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_153"}},
			{Se.Stage_se_154,			new SeData(){fileName = "Stage_se_154",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_154"}},
			{Se.Stage_se_155,			new SeData(){fileName = "Stage_se_155",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_155"}},
			{Se.Stage_se_156,			new SeData(){fileName = "Stage_se_156",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_156"}},
			{Se.Stage_se_157,			new SeData(){fileName = "Stage_se_157",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_157"}},
			{Se.Stage_se_158,			new SeData(){fileName = "Stage_se_158",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_158"}},
			{Se.Stage_se_159,			new SeData(){fileName = "Stage_se_159",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_159"}},
			{Se.Stage_se_160,			new SeData(){fileName = "Stage_se_160",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_160"}},
			{Se.Stage_se_161,			new SeData(){fileName = "Stage_se_161",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_161"}},
			{Se.Stage_se_162,			new SeData(){fileName = "Stage_se_162",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_162"}},
			{Se.Stage_se_163,			new SeData(){fileName = "Stage_se_163",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_163"}},
			{Se.Stage_se_164,			new SeData(){fileName = "Stage_se_164",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_164"}},
			{Se.Stage_se_165,			new SeData(){fileName = "Stage_se_165",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_165"}},
			{Se.Stage_se_166,			new SeData(){fileName = "Stage_se_166",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_166"}},
			{Se.Stage_se_167,			new SeData(){fileName = "Stage_se_167",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_167"}},
			{Se.Stage_se_168,			new SeData(){fileName = "Stage_se_168",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_168"}},
			{Se.Stage_se_169,			new SeData(){fileName = "Stage_se_169",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_169"}},
			{Se.Stage_se_170,			new SeData(){fileName = "Stage_se_170",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_170"}},
			{Se.Stage_se_171,			new SeData(){fileName = "Stage_se_171",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_171"}},
			{Se.Stage_se_172,			new SeData(){fileName = "Stage_se_172",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_172"}},
			{Se.Stage_se_173,			new SeData(){fileName = "Stage_se_173",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_173"}},
			{Se.Stage_se_174,			new SeData(){fileName = "Stage_se_174",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_174"}},
			{Se.Stage_se_175,			new SeData(){fileName = "Stage_se_175",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_175"}},
			{Se.Stage_se_176,			new SeData(){fileName = "Stage_se_176",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_176"}},
			{Se.Stage_se_177,			new SeData(){fileName = "Stage_se_177",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_177"}},
			{Se.Stage_se_178,			new SeData(){fileName = "Stage_se_178",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_178"}},
			{Se.Stage_se_179,			new SeData(){fileName = "Stage_se_179",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_179"}},
			{Se.Stage_se_180,			new SeData(){fileName = "Stage_se_180",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_180"}},
			{Se.Stage_se_181,			new SeData(){fileName = "Stage_se_181",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_181"}},
			{Se.Stage_se_182,			new SeData(){fileName = "Stage_se_182",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_182"}},
			{Se.Stage_se_183,			new SeData(){fileName = "Stage_se_183",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_183"}},
			{Se.Stage_se_184,			new SeData(){fileName = "Stage_se_184",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_184"}},
			{Se.Stage_se_185,			new SeData(){fileName = "Stage_se_185",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_185"}},
			{Se.Stage_se_186,			new SeData(){fileName = "Stage_se_186",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_186"}},
			{Se.Stage_se_187,			new SeData(){fileName = "Stage_se_187",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_187"}},
			{Se.Stage_se_188,			new SeData(){fileName = "Stage_se_188",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_188"}},
			{Se.Stage_se_189,			new SeData(){fileName = "Stage_se_189",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_189"}},
			{Se.Stage_se_190,			new SeData(){fileName = "Stage_se_190",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_190"}},
			{Se.Stage_se_191,			new SeData(){fileName = "Stage_se_191",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_191"}},
			{Se.Stage_se_192,			new SeData(){fileName = "Stage_se_192",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_192"}},
			{Se.Stage_se_193,			new SeData(){fileName = "Stage_se_193",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_193"}},
			{Se.Stage_se_194,			new SeData(){fileName = "Stage_se_194",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_194"}},
			{Se.Stage_se_195,			new SeData(){fileName = "Stage_se_195",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_195"}},
			{Se.Stage_se_196,			new SeData(){fileName = "Stage_se_196",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_196"}},
			{Se.Stage_se_197,			new SeData(){fileName = "Stage_se_197",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_197"}},
			{Se.Stage_se_198,			new SeData(){fileName = "Stage_se_198",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_198"}},
			{Se.Stage_se_199,			new SeData(){fileName = "Stage_se_199",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_199"}},
			{Se.Stage_se_200,			new SeData(){fileName = "Stage_se_200",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_200"}},
			{Se.Stage_se_201,			new SeData(){fileName = "Stage_se_201",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_201"}},
			{Se.Stage_se_202,			new SeData(){fileName = "Stage_se_202",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_202"}},
			{Se.Stage_se_203,			new SeData(){fileName = "Stage_se_203",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_203"}},
			{Se.Stage_se_204,			new SeData(){fileName = "Stage_se_204",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_204"}},
			{Se.Stage_se_205,			new SeData(){fileName = "Stage_se_205",			loop=false, jingle=false,	priority=0,		seName = "Stage_se_205"}},
		};
		/// <summary>
		/// Pool for looped and positioned SEs. PlaySe returns an index into this array so the
		/// caller can later pass it to StopSe.
		/// </summary>
		private AudioSource[] m_seSources = new AudioSource[SeSourcesCount];
		/// <summary>
		/// Indexed by SeData.priority. One-shot and jingle SEs play here through PlayOneShot, which
		/// lets several clips overlap on the same source.
		/// </summary>
		private AudioSource[] m_sePrioritySources = new AudioSource[SePrioritySourcesCount];
		
		// ステータス
		private BgmData m_bgmData;
		private int m_bgmSourceIndex = 1;
		/// <summary>
		/// The value the class treats as the current music volume. SetBgmVolume and LoadVolume set
		/// it, PlayBgm and ResetBgmVolume push it to the held BgmData, and SaveVolume writes it to
		/// PlayerPrefs.
		/// </summary>
		private float m_bgmVolume = DefaultVolume;
		private float m_bgmTgtVolume = DefaultVolume;	// 目標値
		/// <summary>
		/// Set together with the target in PlaySe's jingle branch: this keeps m_bgmVolume as it was
		/// at that moment, and the target holds the reduced value.
		/// </summary>
		private float m_bgmOrgVolume;	// 元の音量(ジングルのステータス管理用)
		/// <summary>
		/// Set when a jingle is started and cleared only by StopAllSe. While it is set, a jingle
		/// row falls through to PlaySe's plain one-shot branch and plays with no delay.
		/// </summary>
		private bool m_seJingleFlag = false;
		
		#region static specific
		/// <summary>
		/// Unity's overloaded == makes a destroyed instance compare equal to null, so getInstance
		/// builds a fresh one after that.
		/// </summary>
		protected static SoundManager s_instance;
		/// <summary>
		/// The GameObject that getInstance creates. DontDestroyOnLoad keeps it, and the component
		/// and AudioSources on it, across scene loads.
		/// </summary>
		protected static GameObject s_parent;

		/// <summary>
		/// PlayerPrefs keys read by LoadVolume and written by SaveVolume. Renaming either makes
		/// previously saved values unreachable, and LoadVolume then falls back to DefaultVolume.
		/// </summary>
		private static readonly string s_bgmVolumeKey = "BgmVolume";
		private static readonly string s_seVolumeKey = "SeVolume";
		
		// シーン遷移でこれがnullになる場合がある
		public static SoundManager getInstance
		{
			get
			{
				if(s_instance == null) 
				{
					// The setup runs synchronously inside this getter, so it finishes before Unity
					// can call Update on the new component, which relies on the source arrays
					// being filled.
					s_parent = new GameObject("SoundManager");
					DontDestroyOnLoad(s_parent);
					s_instance = s_parent.AddComponent<SoundManager>();
					
					// Order matters. The BGM table must exist before PlayBgm can be called, the
					// sources before UpdateSeVolume runs, and the clip rows before PlaySe looks
					// them up. LoadVolume comes last and only changes stored values.
					s_instance.AddBgmSources();
					s_instance.AddSeSources();
					s_instance.LoadSeClips();
					
					s_instance.LoadVolume();
				}
				return s_instance;
			}
		}
		#endregion
				
		/// <summary>
		/// Runs every frame, so changes to volume and mute in m_config reach the SE sources within
		/// one frame. Any volume set directly on one of those sources is overwritten.
		/// </summary>
		private void Update()
		{
			UpdateSeVolume();
		}
		
		private void UpdateSeVolume()
		{
			foreach(AudioSource audioSource in m_seSources)
			{
				audioSource.volume = m_config.seVolume;
				audioSource.mute = m_config.mute;
			}
			// Priority sources get the same volume and mute as the pool; there is no separate
			// jingle volume.
			foreach(AudioSource audioSourceJingle in m_sePrioritySources)
			{
				audioSourceJingle.volume = m_config.seVolume;
				audioSourceJingle.mute = m_config.mute;
			}
		}
		
		/// <summary>
		/// Builds the BGM table only once. The early return stops a repeated call from replacing
		/// the BgmData objects, which would defeat PlayBgm's reference comparison against
		/// m_bgmData.
		/// </summary>
		private void AddBgmSources()
		{
			if(m_bgmDict != null)
			{
				return;
			}
			// BgmData consumes the name and number passed to each Create call; this class only
			// keeps the returned objects. Bgm.None has no entry.
			m_bgmDict =
			new Dictionary<Bgm, BgmData>()
			{
				{Bgm.Home,		BgmData.Create("home", 385875)},
				
				{Bgm.Japanese01, BgmData.Create("japan1", 182464)},
				{Bgm.Japanese02, BgmData.Create("japan2", 84092)},
				{Bgm.Japanese03, BgmData.Create("japan3", 414540)},
				
				{Bgm.European01, BgmData.Create("euro1", 165849)},
				{Bgm.European02, BgmData.Create("euro2", 0)},
				
				{Bgm.Chinese01, BgmData.Create("china1", 335808)},
				{Bgm.Chinese02, BgmData.Create("china2", 318650)},
			};
		}
		
		/// <summary>
		/// Adds all 18 AudioSources to this same GameObject, so they persist with it. playOnAwake
		/// is off so that none starts on its own.
		/// </summary>
		private void AddSeSources()
		{
			for(int i = 0; i < SeSourcesCount; ++i)
			{
				AudioSource audioSource = gameObject.AddComponent<AudioSource>();
				// Pooled sources start at the default priority; PlaySe overwrites it on each
				// request.
				audioSource.priority = SeDefaultPriority;
				// At this point the volume is still the default 0.4, because LoadVolume runs
				// afterwards; UpdateSeVolume brings it in line on the next frame.
				audioSource.volume = m_config.seVolume;
				audioSource.playOnAwake = false;
				
				m_seSources[i] = audioSource;
			}
			
			for(int i = 0; i < SePrioritySourcesCount; ++i)
			{
				AudioSource audioSourceJingle = gameObject.AddComponent<AudioSource>();
				// Priority sources get 128, 129 and 130. Unity ranks a lower number higher, so
				// source 0 wins among the three when voices are limited.
				audioSourceJingle.priority = SeDefaultPriority + i;
				audioSourceJingle.volume = m_config.seVolume;
				audioSourceJingle.playOnAwake = false;
				// Priority sources are not looped; pooled sources get their loop flag on each call
				// in PlaySe.
				audioSourceJingle.loop = false;
				
				m_sePrioritySources[i] = audioSourceJingle;
			}
		}
		
		// AssetBundleから必要な全登録済SEをロードする
		private void LoadSeClips()
		{
			// Walks every key of m_seDict once. For example, Se.Tap asks bundle "sound/se" for
			// "assets/se/Prepro_se_001.ogg". In this class clips are fetched only here, once per
			// instance.
			foreach(Se se in m_seDict.Keys)
			{
				var seData = m_seDict[se];
				
				AudioClip clip = Game.Assets.AssetBundlesStorehouse.GetInstance.GetAudioClip("sound/se",
				                                                                             "assets/se/" + seData.fileName + ".ogg");
				// A null result leaves the row's clip null. PlaySe checks for that only before
				// scheduling the jingle volume reset.
				if(clip != null)
				{
					seData.clip = clip;
				}
			}
		}

		// BGMを再生する
		public void PlayBgm(Bgm bgm)
		{
			// Bgm.None and any value without a table entry end here. m_bgmDict is null until
			// AddBgmSources runs, and getInstance makes sure it has.
			if(!m_bgmDict.ContainsKey(bgm))
			{
				return;
			}
			BgmData nextBgm = m_bgmDict[bgm];
			if(nextBgm == null)
			{
				return;		// 何もしない
			}
			// Reference comparison. Asking again for the entry already held in m_bgmData does
			// nothing, even after StopBgm(clear: false) has stopped it, because m_bgmData still
			// points at it.
			if(nextBgm == m_bgmData)
			{
				return;		// 同じのは再生済みだ
			}
			
			// Must be computed before DisposeCurrentBgm clears m_bgmData. Play receives 0 when no
			// BgmData was held and 1.0 when a previous one is being replaced; the old one gets
			// FadeOutAndDispose(1.0).
			float crossingFadeTime = (m_bgmData == null ? 0.0f : 1.0f);
			DisposeCurrentBgm();
			nextBgm.Play(crossingFadeTime);
			// The new entry becomes current before the SetVolume call below, which applies the
			// stored m_bgmVolume to it.
			m_bgmData = nextBgm;

			// 音量を反映させる
			m_bgmData.SetVolume(m_bgmVolume);
		}

		// 現在のBGMを破棄
		private void DisposeCurrentBgm()
		{
			// The fade runs as a coroutine on this component and holds its own reference, so
			// clearing m_bgmData straight away does not cut it short. Destroying or deactivating
			// this GameObject would stop it.
			if(m_bgmData != null)
			{
				StartCoroutine(m_bgmData.FadeOutAndDispose(1.0f));
				m_bgmData = null;
			}
		}
			
		// SE再生(Managerから見たインデックスを返却(ループ時に利用))
		public int PlaySe(Se se, GameObject go = null, bool loop = false)
		{
			// 無音なら何もしない
			if(m_config.seVolume <= 0.0f) return -1;

			// Values with no row, such as None or Stage_se_001 to Stage_se_014, return -1, as in
			// the zero-volume case above. The mute flag does not cause an early return; it only
			// silences the sources.
			if(!m_seDict.ContainsKey(se)) 
			{
				return -1;
			}
			SeData seData = m_seDict[se];
			// Three routes. A loop request or a positioned request takes a pooled source and
			// returns its index. Otherwise a jingle row, if no jingle is flagged, is delayed and
			// returns -1. Everything else plays at once as a one-shot and returns -1. Only the
			// first route yields an index usable with StopSe.
			if((loop == true) || (go != null))
			{
				int returnIndex = -1;
				AudioSource useSource = getUnusedSeSource(out returnIndex);
				
				// When all 15 pooled sources are busy, the request is dropped and -1 is returned;
				// no playing sound is pre-empted.
				if(useSource == null)
				{
					return -1;
				}
				useSource.Stop();
				useSource.clip = seData.clip;
				// Example: Combo has priority 2, so this source gets 130; Tap gets 128.
				useSource.priority = SeDefaultPriority + seData.priority;
				// The caller's loop argument decides looping here, not the row's loop column. A
				// looped sound keeps playing until StopSe with the returned index or StopAllSe.
				useSource.loop = loop;
				
				// 左右のパンニング再生処理
				if(m_config.sePanStereo && (go != null))
				{
					// Example: a Screen.width of 1080 gives 1080 / 0.96 / 2 = 562.5. A GameObject
					// at x = 281.25 then pans to 0.5, x = -562.5 pans fully left, and x = 0 stays
					// centred.
					useSource.panStereo = go.transform.position.x / ((float)Screen.width / SePanStereoRatio / 2);
				}
				else
				{
					// Reset because the pooled source may still hold the pan of an earlier
					// positioned SE.
					useSource.panStereo = 0f;
				}
				useSource.Play();
				return returnIndex;
			}
			else if(seData.jingle && !m_seJingleFlag)
			{
				// Raised before the coroutines start, so a second jingle requested in the meantime
				// goes to the one-shot branch instead of scheduling another delay.
				m_seJingleFlag = true;
				
				// 音量を保持
				m_bgmOrgVolume = m_bgmVolume;
				// Example: with m_bgmVolume at 0.4, the original is kept as 0.4 and the target
				// becomes 0.1.
				m_bgmTgtVolume = m_bgmVolume * JingleVolumeRatio;
				
				// The jingle itself starts JingleFadeTime (0.8 s) after this call, on the priority
				// source chosen by the row.
				StartCoroutine(PlaySeJingle(seData, JingleFadeTime));
				
				// Both coroutines start now, so the reset delay counts from this call, not from
				// the jingle's start. A 3.0 s clip gives max(2.25, 0.8) = 2.25 s, which is 1.45 s
				// into the jingle. A 1.0 s clip gives max(0.25, 0.8) = 0.8 s, the moment the
				// jingle begins.
				if(seData.clip != null)
				{
					// 音量を戻すタイマーを召喚
					StartCoroutine(ResetBgmVolume(System.Math.Max(seData.clip.length - 0.75f, JingleFadeTime)));
				}
			}
			else
			{
				// Rows that reach here play at once through PlayOneShot on the priority source
				// their priority selects, overlapping anything already on it. This includes jingle
				// rows while m_seJingleFlag is set.
				m_sePrioritySources[seData.priority].PlayOneShot(seData.clip);
			}
			return -1;
		}
		
		// 空きSE_AudioSourceを返却する
		private AudioSource getUnusedSeSource(out int index)
		{
			// Linear scan from index 0, so lower indexes are reused first. index is the position
			// of the returned source, or -1 with a null result when all 15 are playing.
			index = 0;
			while(index < SeSourcesCount)
			{
				AudioSource ret = m_seSources[index];
				if(!ret.isPlaying)
				{
					return ret;
				} 
				++index;
			}
			index = -1;
			return null;
		}

		/// <summary>
		/// Waits length seconds, skipping the wait when length is zero or negative, then plays on
		/// the row's priority source. StopAllSe does not cancel a pending wait, so the clip can
		/// still start after it.
		/// </summary>
		private IEnumerator PlaySeJingle(SeData data, float length)
		{
			if(length > 0.0f)
			{
				yield return new WaitForSeconds(length);
			}
			m_sePrioritySources[data.priority].PlayOneShot(data.clip);
		}
		
		/// <summary>
		/// After the wait, this reapplies m_bgmVolume to whichever BgmData is current at that
		/// moment, which may be a different track from the one held when the jingle began. If the
		/// music was cleared in the meantime, nothing happens.
		/// </summary>
		private IEnumerator ResetBgmVolume(float length)
		{
			if(length > 0.0f)
			{
				yield return new WaitForSeconds(length);
			}
			
			// 音量を戻す
			if(m_bgmData != null)
			{
				m_bgmData.SetVolume(m_bgmVolume);
			}
		}

		// BGMのボリュームを設定する
		public void SetBgmVolume(float bgmVolume)
		{
			// Stored even when no music is held, so the next PlayBgm applies it and SaveVolume
			// persists it. No range check is made here.
			m_bgmVolume = bgmVolume;
			if(m_bgmData != null)
			{
				m_bgmData.SetVolume(m_bgmVolume);
			}
		}
		
		/// <summary>
		/// With clear true (the default), DisposeCurrentBgm follows the FadeOut or Stop call,
		/// starts FadeOutAndDispose on the same object and forgets it. With clear false, the
		/// BgmData stays current, so PlayBgm for the same value returns early and SetBgmVolume
		/// still reaches it.
		/// </summary>
		public void StopBgm(bool fadeout=true, bool clear = true)
		{
			if(m_bgmData == null)
			{
				return;
			}

			// フェードアウト
			if(fadeout)
			{
				m_bgmData.FadeOut();
			}
			else
			{
				m_bgmData.Stop();
			}
					
			// 停止時にクリアするかどうか
			if(clear)
			{
				DisposeCurrentBgm();
			}
		}
		
		public void StopSe(int index)
		{
			// Takes an index returned by PlaySe. -1 and anything outside 0 to 14 are ignored. If
			// the sound at that index has finished and a later PlaySe reused the source, this
			// stops the newer sound.
			if(0 > index || SeSourcesCount <= index)
			{
				return;
			}
			AudioSource tgt = m_seSources[index];
			tgt.Stop();
			tgt.clip = null;
		}
		
		/// <summary>
		/// Stops both pools and clears the jingle flag, so the next jingle row takes the delayed
		/// route again. Pending PlaySeJingle and ResetBgmVolume coroutines are left running.
		/// </summary>
		public void StopAllSe()
		{
			foreach(AudioSource tgt in m_seSources)
			{
				tgt.Stop();
				tgt.clip = null;
			}
			
			foreach(AudioSource tgt in m_sePrioritySources)
			{
				tgt.Stop();
				tgt.clip = null;
			}
			m_seJingleFlag = false;
		}
		
		
		
		/// <summary>
		/// Pauses both SE pools only; the music and any pending jingle coroutines are untouched.
		/// </summary>
		public void PauseAllSe()
		{
			foreach(AudioSource tgt in m_seSources)
			{
				tgt.Pause();
			}
			
			foreach(AudioSource tgt in m_sePrioritySources)
			{
				tgt.Pause();
			}
		}
		
		/// <summary>
		/// Resumes the sources in both pools, the counterpart of PauseAllSe.
		/// </summary>
		public void UnPauseAllSe()
		{
			foreach(AudioSource tgt in m_seSources)
			{
				tgt.UnPause();
			}
			
			foreach(AudioSource tgt in m_sePrioritySources)
			{
				tgt.UnPause();
			}
		}
		
		/// <summary>
		/// Returns the stored value that SetBgmVolume and LoadVolume set. It is not read back from
		/// the playing BgmData or from m_config.bgmVolume.
		/// </summary>
		public float GetBgmVolume()
		{
			return m_bgmVolume;
		}
		
		/// <summary>
		/// Missing keys fall back to DefaultVolume (0.4). The BGM value goes through SetBgmVolume
		/// so that a held track would pick it up. The SE value goes into m_config and reaches the
		/// sources on the next Update.
		/// </summary>
		private void LoadVolume()
		{
			// ロードして反映するだけ(ここでは保存しない)
			SetBgmVolume(PlayerPrefs.GetFloat(s_bgmVolumeKey, DefaultVolume));
			m_config.seVolume = PlayerPrefs.GetFloat(s_seVolumeKey, DefaultVolume);
		}
		
		// シーン遷移前、もしくはアプリケーション終了前に必要
		// セーブ前にSoundManagerの保持している情報を吸い上げてPlayerPrefsに格納するのに必要
		public void SaveVolume()
		{
			// Only sets the keys; PlayerPrefs.Save or Unity's own write on quit puts them on disk.
			// The SE value comes from m_config, so an Inspector edit to seVolume is saved as well.
			PlayerPrefs.SetFloat(s_bgmVolumeKey, m_bgmVolume);
			PlayerPrefs.SetFloat(s_seVolumeKey, m_config.seVolume);
		}
	}
}
