/*
 * Turns master data into arrays of value objects and loads it into the local master database. Each
 * VO Data type is tied to one table name in MASTER_DATA_TYPES. The BuildMasters methods look up
 * the table for the requested type, read its rows through the shared DatabaseAccessor and convert
 * each row with GameUtils.AttachDatabaseParams. CreateTableAndRecords and the transaction methods
 * write in the other direction. ReadCsv is a coroutine that fills objects from a delimited text
 * file under StreamingAssets by reflection. Setup must run first, because every database call goes
 * through an accessor field that is only assigned there.
 */
using UnityEngine;

using System;
using System.IO;
using System.Reflection;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using Game.Lib;
using Game.VO;
using Game;

namespace Game.Model{
	/**
	 * @brief	各種マスターデータからオブジェクトを構築するクラス
	 */
	public class MasterBuilder {
		/** 食材マスタデータ */
		public static readonly string FOODSTUFF_MASTER		= "foodstuff_masters";
		/** レシピマスタデータ */
		public static readonly string RECIPE_MASTER			= "recipe_masters";
		/** 店舗マスタデータ */
		public static readonly string SHOP_MASTER			= "shop_masters";
		/** 客マスタデータ */
		public static readonly string CUSTOMER_MASTER		= "customer_masters";
		/** シェフレベルデータ */
		public static readonly string SHOP_LEVEL_MASTER		= "shop_level_masters";
		/** 重複しない名前テーブル */
		public static readonly string PERSON_MASTER			= "person_masters";
		/** 調理器具マスタデータ */
		public static readonly string COOKWARE_MASTER		= "cookware_masters";
		/** アップグレードマスタデータ */
		public static readonly string UPGRADE_MASTERS		= "upgrade_masters";
		/** 内装マスタデータ */
		public static readonly string INTERIOR_MASTERS		= "interior_masters";
		/** 国マスタデータ */
		public static readonly string COUNTRY_MASTERS		= "country_masters";
		/** 言語マスタデータ */
		public static readonly string LANGUAGE_MASTERS		= "language_masters";
		/** RANKUPマスタデータ */
		public static readonly string RANKUP_MASTERS		= "rankup_masters";
		/** 実績マスタデータ */
		public static readonly string ACHIEVEMENT_MASTERS	= "achievement_masters";
		/** キャットマスタデータ */
		public static readonly string CAT_MASTERS			= "cat_masters";
		/** お店アイコンマスタ */
		public static readonly string SHOP_ICON_MASTERS		= "shop_icon_masters";
		/** メダルマスタ */
		public static readonly string MEDAL_MASTERS			= "medal_masters";
		/** ステージチュートリアルマスタ */
		public static readonly string STAGE_TUTORIAL_MASTERS= "stage_tutorial_masters";
		/** チュートリアルマスタ */
		public static readonly string TUTORIAL_MASTERS		= "tutorial_masters";
		/** ストアレビューマスタ */
		public static readonly string REVIEW_MASTERS		= "review_masters";
		/** ストアマスタデータ */
		public static readonly string STORE_MASTERS			= "store_masters";
		/** エクストラチャレンジユーマスタ */
		public static readonly string CAMPAIGN_MASTERS		= "campaign_masters";
		/** ストアマスタ(マスタデータ通し番号対応用) */
		public static readonly string CAMPAIGN_STORE_MASTERS= "campaign_store_masters";
		/** イベントマスタ */
		public static readonly string EVENT_MASTERS			= "event_masters";
		/** コレクトアイテム */
		public static readonly string COLLECT_ITEM_MASTERS	= "collect_item_masters";
		/** コレクト報酬 */
		public static readonly string COLLECT_REWARD_MASTERS= "collect_reward_masters";
		/** ランキング報酬 */
		public static readonly string RANKING_REWARD_MASTERS= "ranking_reward_masters";
		/** 追加客データ */
		public static readonly string EXTRA_CUSTOMER_MASTERS = "extra_customer_masters";
		/** 追加ライセンス */
		public static readonly string SHOP_EXTRA_LEVEL_MASTERS = "shop_extra_level_masters";
		/** ランキング値設定マスタ */
		public static readonly string RANKING_MASTERS = "ranking_masters";
		/** ビンゴ */
		public static readonly string BINGO_MASTERS					= "bingo_masters";
		/** ビンゴ */
		public static readonly string BINGO_SEAT_MASTERS			= "bingo_seat_masters";
		/** フード */
		public static readonly string FOOD_MASTERS					= "food_masters";
		/** バナーマスタ */
		public static readonly string BANNER_MASTERS				= "banner_masters";
		/** コラボ */
		public static readonly string COLLABO_MASTERS = "collabo_masters";
		/** コラボリワード */
		public static readonly string COLLABO_REWARD_MASTERS = "collabo_reward_masters";
		/** 特別ログインボーナスマスタ */
		public static readonly string SPECIAL_LOGIN_BONUS_MASTERS = "special_login_bonus_masters";
		/** 特別ログインリワードマスタ */
		public static readonly string SPECIAL_LOGIN_REWARD_MASTERS = "special_login_reward_masters";
		/** 豆知識 */
		public static readonly string TIPS_MASTERS = "tips_masters";
		/** シェフレベルリワードマスタ */
		public static readonly string SHOP_LEVEL_REWARD_MASTERS = "shop_level_reward_masters";
		/** 広告ボタン */
		public static readonly string ADVERTISEMENT_MASTERS= "advertisement_masters";

		//NOTE: 構築処理のごとにマスタデータのタイプを切り替える必要がある
		public static readonly Dictionary<Type, string> MASTER_DATA_TYPES = new Dictionary<Type, string>()
		{
			{ typeof(FoodstuffMasterVO.Data), FOODSTUFF_MASTER},
			{ typeof(RecipeMasterVO.Data), RECIPE_MASTER},
			{ typeof(ShopMasterVO.Data), SHOP_MASTER},
			{ typeof(CustomerMasterVO.Data), CUSTOMER_MASTER},
			{ typeof(ShopLevelMasterVO.Data), SHOP_LEVEL_MASTER},
			{ typeof(PersonMasterVO.Data), PERSON_MASTER},
			{ typeof(CookwareMasterVO.Data), COOKWARE_MASTER },
			{ typeof(UpgradeMasterVO.Data), UPGRADE_MASTERS },
			{ typeof(InteriorMasterVO.Data), INTERIOR_MASTERS },
			{ typeof(CountryMasterVO.Data), COUNTRY_MASTERS },
			{ typeof(LanguageMasterVO.Data), LANGUAGE_MASTERS },
			{ typeof(RankupMasterVO.Data), RANKUP_MASTERS },
			{ typeof(AchievementMasterVO.Data), ACHIEVEMENT_MASTERS },
			{ typeof(CatMasterVO.Data), CAT_MASTERS },
			{ typeof(ShopIconMasterVO.Data), SHOP_ICON_MASTERS },
			{ typeof(MedalMasterVO.Data), MEDAL_MASTERS },
			{ typeof(StageTutorialMasterVO.Data), STAGE_TUTORIAL_MASTERS },
			{ typeof(TutorialMasterVO.Data), TUTORIAL_MASTERS },
			{ typeof(ReviewMasterVO.Data), REVIEW_MASTERS},
			{ typeof(StoreMasterVO.Data), STORE_MASTERS },
			{ typeof(CampaignMasterVO.Data), CAMPAIGN_MASTERS },
			{ typeof(CampaignStoreMasterVO.Data), CAMPAIGN_STORE_MASTERS },
			{ typeof(RankingEventMasterVO.Data), EVENT_MASTERS },
			{ typeof(CollectItemMasterVO.Data), COLLECT_ITEM_MASTERS },
			{ typeof(CollectRewardMasterVO.Data), COLLECT_REWARD_MASTERS },
			{ typeof(RankingRewardMasterVO.Data), RANKING_REWARD_MASTERS },
			{ typeof(ShopExtraLevelMasterVO.Data), SHOP_EXTRA_LEVEL_MASTERS },
			{ typeof(ExtraCustomerMasterVO.Data), EXTRA_CUSTOMER_MASTERS },
			{ typeof(RankingMasterVO.Data), RANKING_MASTERS },
			{ typeof(BingoMasterVO.Data), BINGO_MASTERS },
			{ typeof(BingoSeatMasterVO.Data), BINGO_SEAT_MASTERS },
			{ typeof(FoodMasterVO.Data), FOOD_MASTERS },
			{ typeof(BannerMasterVO.Data), BANNER_MASTERS},
			{ typeof(CollaboMasterVO.Data), COLLABO_MASTERS },
			{ typeof(CollaboRewardMasterVO.Data), COLLABO_REWARD_MASTERS },
			{ typeof(SpecialLoginBonusMastersVO.Data), SPECIAL_LOGIN_BONUS_MASTERS },
			{ typeof(SpecialLoginRewardMastersVO.Data), SPECIAL_LOGIN_REWARD_MASTERS },
			{ typeof(TipsMasterVO.Data), TIPS_MASTERS },
			{ typeof(ShopLevelRewardMasterVO.Data), SHOP_LEVEL_REWARD_MASTERS },
			{ typeof(AdvertisementMasterVO.Data), ADVERTISEMENT_MASTERS }
		};


		/** インスタンス化許可フラグ */
		static private bool IS_INSTANTIATION = false;
		/// <summary>
		/// Only sets the shared static flag. It does not fetch the accessor, so Setup is still
		/// needed before any database call.
		/// </summary>
		public MasterBuilder(){
			IS_INSTANTIATION = true;
		}
		~MasterBuilder() {
			IS_INSTANTIATION = false;
		}


		/** データベースアクセサー */
		private DatabaseAccessor m_databaseAccessor;
		/**
		 * @brief マスターデータの更新
		 * @param bytes 圧縮されたCSVのバイト列
		 */
		public void UpdateMaster(byte[] bytes){
			// The bytes go to the accessor unchanged. m_databaseAccessor is still null here unless
			// Setup has run.
			m_databaseAccessor.UpdateMasterDB(bytes);
		}
		/**
		 * @brief	初期構築処理
		 */
		public void Setup(){
			CreateDatabaseAccessor();
		}
		/**
		 * @brief	データベースアクセサーの生成
		 */
		private void CreateDatabaseAccessor(){
			// Calling Setup again keeps the accessor already held instead of fetching it again.
			if(m_databaseAccessor == null){
				m_databaseAccessor = DatabaseAccessor.GetInstance();
			}
		}


		/**
		 * @brief	指定した型のリストを構築して配列で返す
		 */
		public T[] BuildMasters<T>() {
			List<T> masterList = new List<T>();

			//NOTE: 構築処理のごとにマスタデータのタイプを切り替える必要がある
			Type t = typeof(T);
			// The dictionary indexer throws KeyNotFoundException for a type with no entry, so
			// every VO type passed as T must be registered in MASTER_DATA_TYPES.
			string masterType = MASTER_DATA_TYPES[t];
			// A missing table is not treated as an error: the caller gets an empty array, the same
			// result as a table with no rows.
			if(!IsExistmasterTable(masterType)){
				return masterList.ToArray();
			}
			DataTable dataTable = m_databaseAccessor.GetMasterDatas(masterType);

			foreach (DataRow data in dataTable.Rows) {
				// The utility builds a new object of type t from the row's columns, and the cast
				// to T fails if that object is not a T.
				T master = (T)AttachParams(data, t);
				masterList.Add(master);
			}
			return masterList.ToArray();
		}
		/**
		 * @brief	指定した型のリストを構築して配列で返す
		 */
		public T[] BuildMasters<T>(string whereStr) {
			List<T> masterList = new List<T>();
			
			//NOTE: 構築処理のごとにマスタデータのタイプを切り替える必要がある
			Type t = typeof(T);
			string masterType = MASTER_DATA_TYPES[t];
			if(!IsExistmasterTable(masterType)){
				return masterList.ToArray();
			}
			// whereStr is handed to the accessor as given, and the accessor decides how it filters
			// the rows.
			DataTable dataTable = m_databaseAccessor.GetMasterDatas(masterType, whereStr);
			
			foreach (DataRow data in dataTable.Rows) {
				T master = (T)AttachParams(data, t);
				masterList.Add(master);
			}
			return masterList.ToArray();
		}
		/// <summary>
		/// Follows the same flow as BuildMasters, except the accessor is asked only for the listed
		/// columns.
		/// </summary>
		public T[] BuildMastersWithDesignatedColumn<T>(string columns) {
			List<T> masterList = new List<T>();
			
			//NOTE: 構築処理のごとにマスタデータのタイプを切り替える必要がある
			Type t = typeof(T);
			string masterType = MASTER_DATA_TYPES[t];
			if(!IsExistmasterTable(masterType)){
				return masterList.ToArray();
			}
			DataTable dataTable = m_databaseAccessor.GetMasterDatasWithDesignatedColumn(masterType, columns);
			
			foreach (DataRow data in dataTable.Rows) {
				T master = (T)AttachParams(data, t);
				masterList.Add(master);
			}
			return masterList.ToArray();
		}
		/// <summary>
		/// Asks the accessor whether a table with this name exists. Each BuildMasters variant calls
		/// it before reading.
		/// </summary>
		public bool IsExistmasterTable(string tableName){
			return m_databaseAccessor.ExistMasterTable(tableName);
		}


		/**
		 * @brief オブジェクトにパラメータをセットする
		 */
		private object AttachParams(DataRow data, Type t) {
			return GameUtils.AttachDatabaseParams(data, t);
		}

		/**
		 * @brief	マスターテーブルとレコードを生成する
		 */
		public void CreateTableAndRecords<T>(T[] datas){
			// Null and empty arrays are ignored, so no table is created for a master with no
			// records.
			if(datas == null){
				return;
			}
			
			if(datas.Length <= 0){
				return;
			}
			
			// The table name comes from the runtime type of datas[0], not from T. That element
			// must be non-null and its exact type must be registered in MASTER_DATA_TYPES, or the
			// lookup throws.
			string tableName = string.Empty;
			//受け取ったリスト内のデータの最初のもので判断してテーブルを作る
			object tmp_param = datas[0];
			
			//NOTE: 構築処理のごとにマスタデータのタイプを切り替える必要がある
			tableName = MASTER_DATA_TYPES[tmp_param.GetType()];
			// This check only catches a registered type that maps to an empty name, since unknown
			// types have already thrown.
			if(string.IsNullOrEmpty(tableName)){return;}
			
			// Every element is written to the one table chosen from the first element.
			m_databaseAccessor.CreateMasterTableAndRecords<T>(datas, tableName);
		}
		/**
		 * @brief	トランザクション処理をはじめる
		 */
		public void BeginTransaction(){
			// Begin, Commit and Rollback pass straight through to the accessor's master
			// transaction methods, so pairing them correctly is up to the caller.
			m_databaseAccessor.BeginMasterTransaction();
		}
		/**
		 * @brief	トランザクション処理を確定する
		 */
		public void CommitTransaction(){
			m_databaseAccessor.CommitMasterTransaction();
		}
		/**
		 * @brief	トランザクション処理をキャンセルする
		 */
		public void RollbackTransaction(){
			m_databaseAccessor.RollbackMasterTransaction();
		}
		/**
		 * @brief	StreamingAssetsのCSVを読み込んでマスターのリストを構築する
		 */
		public IEnumerator ReadCsv<T>(string csv, System.Action<List<T>> callback, bool isComma = true) {
			Type type = typeof(T);
			List<T> masters = new List<T>();
			string filePath = System.IO.Path.Combine(Application.streamingAssetsPath, csv);
			WWW www = new WWW(filePath);
			yield return www;
			// The whole downloaded text is then read line by line from memory.
			TextReader reader = new StringReader(www.text);
			string line = reader.ReadLine();
			// An empty file or a blank first line ends the read early, and the callback receives
			// an empty list.
			if(string.IsNullOrEmpty(line)){
				callback(masters);
				yield break;
			}
			// The first line is the header. Each of its cells names the public field that the cell
			// in the same column of every data line sets.
			List<string> names = new List<string>();
			var names_arr = line.Split(new char[] { isComma ? ',' : '\t' });
			for(var i=0; i<names_arr.Length; i++){
				var name = names_arr[i];
				names.Add(name);
			}
			// The next 19 lines are always discarded whatever they hold, so data rows start on the
			// 21st line of the file.
			for (int i = 0; i < 19; i++) {
				reader.ReadLine();
			}
			while ((line = reader.ReadLine()) != null) {
				// Each data line creates a new T through its public parameterless constructor.
				object master = type.InvokeMember(null, BindingFlags.CreateInstance, null, null, null);
				var params_arr = line.Split(new char[] { isComma ? ',' : '\t' });
				var index = 0;
				foreach (var param in params_arr) {
					if(names.Count < index + 1){
						//同じセルに入ってしまっていた文章は読み込みをスキップ
						break;
					}
					// A line with fewer cells than the header leaves the remaining fields at their
					// constructor values.
					var name = names[index];
					// GetField returns null when the header name matches no public field, and
					// CastFromString then throws when it reads info.FieldType.
					var info = type.GetField(name);
					var value = CastFromString(param, info);
					type.InvokeMember(name, BindingFlags.SetField, null, master, new object[] { value });
					index++;
				}
				// A blank data line still yields an object, because Split returns one empty cell.
				// That cell parses only if the first header field is a string.
				masters.Add((T)master);
			}
			// The callback runs once, after every line is read, with the objects in file order.
			callback(masters);
		}

		/**
		 * @brief	文字列からインスタンスを構築する
		 */
		public static object CastFromString(object value, FieldInfo info) {
			// Only string, int, float and double fields are converted. A field of any other type
			// is given the cell's text unchanged.
			Type type = info.FieldType;
			if (type == typeof(string)) {
				return value;
			} else if (type == typeof(int)) {
				// int cells are parsed with the current culture, float and double cells with the
				// invariant culture; all throw on empty or malformed text, which ends the
				// coroutine without the callback being called.
				return int.Parse(value.ToString());
			} else if (type == typeof(float)) {
				return float.Parse(value.ToString(), System.Globalization.CultureInfo.InvariantCulture);
			} else if (type == typeof(double)) {
				return double.Parse(value.ToString(), System.Globalization.CultureInfo.InvariantCulture);
			}
			return value;
		}
	}
}
