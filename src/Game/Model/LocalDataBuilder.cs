/*
 * Stores value objects in a local SQL database, building every statement as text by reflecting
 * over their public fields. Field names become column names and field types choose TEXT, REAL or
 * INTEGER, so a type's public fields define its table's schema. The constructor creates tables for
 * each type in DATA_TYPES plus two tables sharing KitchenVO.Data, and each save calls CreateTable
 * again, which skips names recorded in m_createdTables. Loads turn result rows back into objects
 * through GameUtils.AttachDatabaseParams, and all SQL goes through
 * DatabaseAccessor.ThrowQueryToLocal.
 */
using System.Data;
using System.Reflection;
using System.Collections.Generic;
using Game.Common;
using Game.Lib;
using Game.VO;
using UnityEngine;

namespace Game.Model
{
	public class LocalDataBuilder
	{
		static LocalDataBuilder s_instance = null;
		
		public static readonly string USER							= "user";
		public static readonly string SHOP_PROGRESSES				= "shop_progresses";
		public static readonly string SHOP_LEVEL_PROGRESSES			= "shop_level_progresses";
		public static readonly string INTERIOR_TABLE_NAME			= "shop_upgrade_interiors";
		public static readonly string UPGRADE_FOOD_TABLE_NAME		= "shop_upgrade_foods";
		public static readonly string COOKWARE_TABLE_NAME			= "shop_upgrade_cookwares";
		public static readonly string PLAY_LOG_TABLE_NAME			= "stage_play_logs";
		public static readonly string USER_TROPHY_TABLE_NAME		= "trophies";
		public static readonly string USER_ACHIEVEMENT_TABLE_NAME	= "achievements";
		public static readonly string FRIEND_TABLE_NAME				= "friends";
		
		public static readonly string GAME_PREFS_TABLE_NAME			= "game_prefs";
		public static readonly string ASSET_VERSION_TABLE_NAME		= "asset_versions";
		
		/// <summary>
		/// Type-to-table map for the overloads without a table name; UserVO.Data and UserVO.Info
		/// share the user table. Load methods index it directly and throw KeyNotFoundException for
		/// an unmapped type, while save, update and delete methods return silently. Friends,
		/// upgrade foods and cookwares have no entry, so they need the overloads that take a table
		/// name.
		/// </summary>
		static readonly Dictionary<System.Type, string> DATA_TYPES = new Dictionary<System.Type, string>
		{
			{typeof(UserVO.Data),				USER},
			{typeof(UserVO.Info),				USER},
			{typeof(ShopProgressVO.Data),		SHOP_PROGRESSES},
			{typeof(ShopLevelProgressVO.Data),	SHOP_LEVEL_PROGRESSES},
			{typeof(InteriorVO.Data),			INTERIOR_TABLE_NAME},
			
			{typeof(PlayLogVO.SaveData),		PLAY_LOG_TABLE_NAME},
			{typeof(TrophyVO.Data),				USER_TROPHY_TABLE_NAME},
			{typeof(AchievementVO.Data),		USER_ACHIEVEMENT_TABLE_NAME},
			{typeof(GamePrefs.Data),			GAME_PREFS_TABLE_NAME},

			{typeof(DownloadProxy.TargetAssetBundleInfo), ASSET_VERSION_TABLE_NAME},
		};

		/// <summary>
		/// Index name and column list for one table; an empty name means no index is created.
		/// </summary>
		struct INDEX_TABLE
		{
			public string indexName;
			public string indexColumns;
			
			public INDEX_TABLE(string name, string columns)
			{
				indexName = name;
				indexColumns = columns;
			}
		}
		private static readonly Dictionary<string, INDEX_TABLE> INDEX_TABLES = new Dictionary<string, INDEX_TABLE>
		{
			{USER, new INDEX_TABLE(string.Empty, string.Empty)},
			{SHOP_PROGRESSES, new INDEX_TABLE("index_shop_progress_shop_code", "shop_code")},
			{SHOP_LEVEL_PROGRESSES, new INDEX_TABLE("index_shop_level_progress_shop_code", "shop_code")},
			{INTERIOR_TABLE_NAME, new INDEX_TABLE("index_shop_upgrade_interiors_shop_code", "shop_code")},
			{UPGRADE_FOOD_TABLE_NAME, new INDEX_TABLE("index_shop_upgrade_foods_shop_code", "shop_code")},
			{COOKWARE_TABLE_NAME, new INDEX_TABLE("index_shop_upgrade_cookwares_shop_code", "shop_code")},
			{PLAY_LOG_TABLE_NAME, new INDEX_TABLE(string.Empty, string.Empty)},
			{USER_TROPHY_TABLE_NAME, new INDEX_TABLE("index_trophies_code", "code") },
			{USER_ACHIEVEMENT_TABLE_NAME, new INDEX_TABLE("index_achievements_code", "code") },
			{FRIEND_TABLE_NAME, new INDEX_TABLE(string.Empty, string.Empty)},
			{GAME_PREFS_TABLE_NAME, new INDEX_TABLE("index_game_prefs_key", "key")},
			{ASSET_VERSION_TABLE_NAME, new INDEX_TABLE("index_asset_versions_name", "name")},
		};
		
		
		/// <summary>
		/// Columns declared unique at creation; with a replace statement a row carrying an existing
		/// value in such a column takes the place of the old row rather than adding another.
		/// </summary>
		private static readonly Dictionary<string, string[]> UNIQUE_COLUMNS = new Dictionary<string, string[]>
		{
			{ASSET_VERSION_TABLE_NAME, new string[]{"name"}},
			{GAME_PREFS_TABLE_NAME, new string[]{"key"}},
			{USER, new string[]{"uuid"}},
			{SHOP_PROGRESSES, new string[]{"shop_code"}},
			{SHOP_LEVEL_PROGRESSES, new string[]{"unique_id"}},
		};
		
		/// <summary>
		/// One equality condition; CreateWhereStr joins several with "and".
		/// </summary>
		public struct WherePair
		{
			public string	key;
			public object	value;
			
			public WherePair(string key, object value)
			{
				this.key	= key;
				this.value	= value;
			}
		}
		
		DatabaseAccessor	m_databaseAccessor;
		/// <summary>
		/// Names of tables already handled by CreateTable in this session, so repeated saves skip
		/// the create statements.
		/// </summary>
		List<string>		m_createdTables = new List<string>();
		
		LocalDataBuilder()
		{
			m_databaseAccessor = DatabaseAccessor.GetInstance();
			m_createdTables = new List<string>();
			
			CreateDefaultTables();
		}
		
		public static LocalDataBuilder GetInstance()
		{
			if(s_instance == null)
			{
				s_instance = new LocalDataBuilder();
			}
			return s_instance;
		}
		
		public void CreateDefaultTables()
		{
			// Resets the cache so every default table's create statements run again.
			m_createdTables = new List<string>();
			
			foreach(var pair in DATA_TYPES)
			{
				CreateTable(pair.Key, pair.Value);
			}
			CreateTable(typeof(KitchenVO.Data), UPGRADE_FOOD_TABLE_NAME);
			CreateTable(typeof(KitchenVO.Data), COOKWARE_TABLE_NAME);
		}

		object AttachParams(DataRow data, System.Type t)
		{
			return GameUtils.AttachDatabaseParams(data, t);
		}
		
		/// <summary>
		/// With no conditions this returns the first row of the type's table.
		/// </summary>
		public T LoadData<T>()
		{
			System.Type type = typeof(T);
			string tableName = DATA_TYPES[type];
			
			WherePair[] wherePair = new WherePair[0];
			
			return LoadData<T>(tableName, wherePair);
		}
		
		public T LoadData<T>(params WherePair[] wherePair)
		{
			System.Type type = typeof(T);
			string tableName = DATA_TYPES[type];
			
			return LoadData<T>(tableName, wherePair);
		}
		
		/// <summary>
		/// Adds "limit 1" and converts only the first row; with no row it returns whatever
		/// GameUtils.CreateEmptyObject builds for the type.
		/// </summary>
		public T LoadData<T>(string tableName,  params WherePair[] wherePair)
		{
			System.Type type = typeof(T);
			
			string query = "select * from " + tableName;
			string wherequery = CreateWhereStr(wherePair);
			if(!string.IsNullOrEmpty(wherequery))
			{
				query += " where " + wherequery;
			}
			query += " limit 1";
			DataTable table = ThrowQueryToLocal(query);
			
			foreach(DataRow data in table.Rows)
			{
				T loadData = (T)AttachParams(data, type);
				return loadData;
			}
			
			T returnData = (T)GameUtils.CreateEmptyObject(type);
			return returnData;
		}
		
		public T[] LoadDatas<T>()
		{
			System.Type type = typeof(T);
			string tableName = DATA_TYPES[type];
			
			// A null condition array reaches CreateWhereStr, which returns an empty string, so
			// every row is loaded.
			return LoadDatas<T>(tableName, null);
		}
		
		public T[] LoadDatas<T>(params WherePair[] wherePair)
		{
			System.Type type = typeof(T);
			string tableName = DATA_TYPES[type];
			
			return LoadDatas<T>(tableName, wherePair);
		}
		
		/// <summary>
		/// Converts every matching row in result order; no rows gives an empty array.
		/// </summary>
		public T[] LoadDatas<T>(string tableName, params WherePair[] wherePair)
		{
			List<T> list = new List<T>();
			
			System.Type type = typeof(T);
			
			string query = "select * from " + tableName;
			string wherequery = CreateWhereStr(wherePair);
			if(!string.IsNullOrEmpty(wherequery))
			{
				query += " where " + wherequery;
			}
			
			DataTable table = ThrowQueryToLocal(query);
			foreach(DataRow data in table.Rows)
			{
				T loadData = (T)AttachParams(data, type);
				list.Add(loadData);
			}
			
			return list.ToArray();
		}
		
		/// <summary>
		/// insertOnly false leads to a replace statement, true to a plain insert.
		/// </summary>
		public void SaveData<T>(T data, bool insertOnly = false)
		{
			System.Type type;
			type = typeof(T);
			
			if(!DATA_TYPES.ContainsKey(type))
			{
				return;
			}
			
			string tableName = DATA_TYPES[type];
			SaveData<T>(data, tableName, insertOnly);
		}
		
		public void SaveData<T>(T data, string tableName, bool insertOnly)
		{	
			if(data == null)
			{
				return;
			}
			
			if(tableName == UPGRADE_FOOD_TABLE_NAME)
			{
				tableName = UPGRADE_FOOD_TABLE_NAME;
			}
			
			System.Type type;
			type = typeof(T);
			
			// Ensures the table exists before writing, which lets the table-name overloads target
			// tables the constructor did not create.
			CreateTable(type, tableName);
			
			CreateRecord(data, tableName, insertOnly);
		}
		
		public void SaveDatas<T>(T[] datas, bool insertOnly = false)
		{
			if(datas == null || datas.Length <= 0)
			{
				return;
			}
			
			System.Type type;
			type = typeof(T);
			
			if(!DATA_TYPES.ContainsKey(type))
			{
				return;
			}
			
			string tableName = DATA_TYPES[type];
			SaveDatas<T>(datas, tableName, insertOnly);
		}
		
		public void SaveDatas<T>(T[] datas, string tableName, bool insertOnly = false)
		{		
			if(datas == null || datas.Length <= 0)
			{
				return;
			}

			if(tableName == UPGRADE_FOOD_TABLE_NAME)
			{
				tableName = UPGRADE_FOOD_TABLE_NAME;
			}
			
			System.Type type;
			type = typeof(T);
			
			CreateTable(type, tableName);
			
			CreateRecords(datas, tableName, insertOnly);
		}
		
		public void UpdateData<T>(T data)
		{
			WherePair[] wherePair = new WherePair[0];
			UpdateData(data, wherePair);
		}
		
		public void UpdateData<T>(T data, params WherePair[] wherePair)
		{
			System.Type type;
			type = typeof(T);
			
			if(!DATA_TYPES.ContainsKey(type))
			{
				return;
			}
			
			string tableName = DATA_TYPES[type];
			UpdateData<T>(data, tableName, wherePair);
		}
		
		public void UpdateData<T>(T data, string tableName, params WherePair[] wherePair)
		{			
			if(data == null)
			{
				return;
			}
			UpdateRecord<T>(data, tableName, wherePair);
		}
		
		/// <summary>
		/// Builds the schema from the type's public fields: fields string name, float rate and int
		/// code give "create table if not exists t (name TEXT, rate REAL, code INTEGER)". Any field
		/// not string, float or double becomes INTEGER.
		/// </summary>
		void CreateTable(System.Type type, string tableName)
		{
			foreach(string createdTable in m_createdTables)
			{
				if(tableName == createdTable)
				{
					return;
				}
			}
			
			string query = "create table if not exists " + tableName + " (";
			 
			int count = 0;
			
			string[] uniqueColumns;
			// Tables without an entry get no unique columns.
			if(!UNIQUE_COLUMNS.TryGetValue(tableName, out uniqueColumns))
			{
				uniqueColumns = new string[0];
			}
			
			foreach (FieldInfo field in type.GetFields())
			{
				 if (count != 0) { query += ", "; }
				
				string typeName = string.Empty;
				if(field.FieldType == typeof(string))
				{
					typeName = "TEXT";
				}
				else if(field.FieldType == typeof(float) || field.FieldType == typeof(double))
				{
					typeName = "REAL";
				}
				else
				{
					typeName = "INTEGER";
				}
				query += field.Name + " " + typeName;
				
				foreach(string uniqueColumn in uniqueColumns)
				{
					if(uniqueColumn == field.Name)
					{
						query += " unique";
					}
				}
				
				count++;
			}
			query += ")";
			
			ThrowQueryToLocal(query);
			
			INDEX_TABLE indexTable;
			// Stops here when the table has no index entry or an empty index name.
			if(!INDEX_TABLES.TryGetValue(tableName, out indexTable) || string.IsNullOrEmpty(indexTable.indexName))
			{
				return;
			}
			ThrowQueryToLocal("create index if not exists " + indexTable.indexName + " on " + tableName + "(" + indexTable.indexColumns + ")");
			m_createdTables.Add(tableName);
		}
		
		void CreateRecord<T>(T data, string tableName, bool insertOnly)
		{
			if(data == null)
			{
				return;
			}
			
			string query = insertOnly ? "insert" : "replace";
			query += " into " + tableName + " (";
			int count = 0;
			foreach (FieldInfo field in data.GetType().GetFields())
			{
				if (count != 0) { query += ", "; }
				
				query += field.Name;
				count++;
			}
			query += ") values " + CreateValuesQuery(data);
			
			ThrowQueryToLocal(query);
		}
		
		/// <summary>
		/// Takes the column list from the runtime type of the first element, so all elements are
		/// expected to share its fields. Rows are sent in statements of up to 100 value groups: 250
		/// rows make statements of 100, 100 and 50.
		/// </summary>
		void CreateRecords<T>(T[] datas, string tableName, bool insertOnly)
		{
			if(datas.Length == 0)
			{
				return;
			}
			
			string query = insertOnly ? "insert" : "replace";
			query += " into " + tableName + " (";
			int count = 0;
			T data0 = datas[0];
			foreach (FieldInfo field in data0.GetType().GetFields())
			{
				if (count != 0) { query += ", "; }
				
				query += field.Name;
				count++;
			}
			query += ") values ";
			
			List<string> valueQuerys = new List<string>();
			foreach(T data in datas)
			{
				valueQuerys.Add(CreateValuesQuery(data));
			}
			
			string valueQuery = string.Empty;
			count = 0;
			foreach(string query2 in valueQuerys)
			{
				if (count != 0) { valueQuery += ", "; }
				valueQuery += query2;
				count++;
				// Sends the batch and starts a new value list once 100 rows are collected.
				if(count == 100)
				{
					ThrowQueryToLocal(query + valueQuery);
					count = 0;
					valueQuery = string.Empty;
				}
			}
			
			// Sends the last partial batch; when the count is an exact multiple of 100 nothing is
			// left here.
			if(!string.IsNullOrEmpty(valueQuery))
			{
				ThrowQueryToLocal(query + valueQuery);
			}
		}
		
		/// <summary>
		/// Sets every public field of the object; with no conditions the statement has no where
		/// clause and changes every row of the table.
		/// </summary>
		void UpdateRecord<T>(T data, string tableName, params WherePair[] wherePair)
		{
			if(data == null)
			{
				return;
			}
			
			string query = "update " + tableName + " set ";
			int count = 0;
			foreach (FieldInfo field in data.GetType().GetFields())
			{
				if (count > 0) { query += ","; }
				
				query += field.Name + " = ";
				query += CreateValueStr(field, data);
				count++;
			}
			
			string wherequery = CreateWhereStr(wherePair);
			if(!string.IsNullOrEmpty(wherequery))
			{
				query += " where " + wherequery;
			}
			
			ThrowQueryToLocal(query);
			return;
		}
		
		/// <summary>
		/// Emits values in the same GetFields order used for the column list, so values line up
		/// with columns; a null object gives an empty string.
		/// </summary>
		string CreateValuesQuery<T>(T data)
		{
			if(data == null)
			{
				return string.Empty;
			}
			
			string valuesQuery = "(";
			int count = 0;
			foreach (FieldInfo field in data.GetType().GetFields())
			{
				if (count != 0) { valuesQuery += ", "; }
				valuesQuery += CreateValueStr(field, data);
				count++;
			}
			valuesQuery += ")";
			return valuesQuery;
		}

		static string EscapeText(string text)
		{
			// Doubles each double quote so the text stays inside its quoted literal, as in say
			// "hi" becoming say ""hi""; a null string is written as an empty string, not NULL.
			return text == null ? string.Empty : text.Replace("\"", "\"\"");
		}

		/// <summary>
		/// Pairs (code, 3) and (name, "a") give: code = 3 and name = "a". Strings are quoted and
		/// escaped; other values use ToString. Null or empty input gives an empty string, which
		/// callers read as no where clause.
		/// </summary>
		public string CreateWhereStr(params WherePair[] args)
		{
			if(args == null) { return string.Empty; }
			
			string whereStr = string.Empty;
			int count = 0;
			
			foreach(WherePair pair in args)
			{
				if (count > 0) { whereStr += " and "; }
				
				string valueStr = string.Empty;
				
				if(typeof(string) == pair.value.GetType())
				{
					valueStr = '"' + EscapeText((string)pair.value) + '"';
				}
				else
				{
					valueStr = pair.value.ToString();
				}
				
				whereStr += pair.key + " = " + valueStr;
				count++;
			}
			
			return whereStr; 
		}
		
		/// <summary>
		/// Formats one field as a SQL literal: strings quoted and escaped, floating point values in
		/// invariant culture, integer types by ToString. Any other field type is cast to int.
		/// </summary>
		string CreateValueStr<T>(FieldInfo field, T data)
		{
			if(field.FieldType == typeof(string))
			{
				string buf = (string)field.GetValue(data);
				return '"' + EscapeText(buf) + '"';
			}
			else if(field.FieldType == typeof(float) || field.FieldType == typeof(double))
			{
				// Uses the invariant culture, so the decimal separator is always a dot whatever the
				// device locale.
				return System.Convert.ToString(field.GetValue(data), System.Globalization.CultureInfo.InvariantCulture);
			}
			else if(field.FieldType == typeof(int))
			{
				return field.GetValue(data).ToString();
			}
			else if(field.FieldType == typeof(long))
			{
				return ((long)field.GetValue(data)).ToString();
			}
			else if(field.FieldType == typeof(ulong))
			{
				return ((ulong)field.GetValue(data)).ToString();
			}
			else if(field.FieldType == typeof(uint))
			{
				return ((uint)field.GetValue(data)).ToString();
			}
			else
			{
				return ((int)field.GetValue(data)).ToString();
			}
		}

		/// <summary>
		/// Single route for all SQL in this class; the accessor's result table is returned
		/// unchanged.
		/// </summary>
		DataTable ThrowQueryToLocal(string query)
		{
			return m_databaseAccessor.ThrowQueryToLocal(query);
		}
		
		public void DeleteAllRecords<T>()
		{
			System.Type type;
			type = typeof(T);
			
			string tableName;
			// Unmapped types are ignored; the table itself stays and only its rows are removed.
			if(!DATA_TYPES.TryGetValue(type, out tableName))
			{
				return;
			}
			
			string query = "delete from " + tableName;
			ThrowQueryToLocal(query);
		}
		
		public void DeleteRecord<T>(params WherePair[] wherePair)
		{
			System.Type type;
			type = typeof(T);
			
			string tableName;
			if(!DATA_TYPES.TryGetValue(type, out tableName))
			{
				return;
			}
			
			// With no conditions every row of the table is deleted.
			if(wherePair.Length == 0)
			{
				string query = "delete from " + tableName;
				ThrowQueryToLocal(query);
			}
			else
			{
				string wherequery = CreateWhereStr(wherePair);
				string query = "delete from " + tableName + " where " + wherequery;
				
				ThrowQueryToLocal(query);
			}
		}

		/// <summary>
		/// Runs a select with the given equality conditions and reports whether any row came back;
		/// no conditions tests whether the table has any rows.
		/// </summary>
		public bool IsExist(string tableName, params WherePair[] wherePair)
		{
			string query = "select * from " + tableName;
			string wherequery = CreateWhereStr(wherePair);
			if(!string.IsNullOrEmpty(wherequery))
			{
				query += " where " + wherequery;
			}
			
			DataTable table = ThrowQueryToLocal(query);
			if(table == null) { return false; } // これは無いはず
			
			return table.Rows.Count > 0;
		}
	}
}
