// Stand-in for the game's server: the masters it computes with (ranks, shops, shop levels, profile
// codes, ...). A real server has its own master database and hands the same masters to the client;
// here the one copy is what the app ships in Assets/StreamingAssets: the template database
// @db_format.sql (plain SQL, read into an in-memory SQLite) and the CSV masters, so the server and the
// client always agree. Rows come out as the game's own master VO Data structs (table names from
// MasterBuilder.MASTER_DATA_TYPES, columns matched to fields by name). Without the folder every table
// is empty and the server computes without masters.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using Game.Model;
using Game.VO;
using Microsoft.Data.Sqlite;

namespace Server
{
	public sealed class MasterData
	{
		public const string TEMPLATE = "@db_format.sql";
		/// <summary>The first CSV line names the columns; MasterBuilder.ReadCsv skips the 19 after it.</summary>
		const int CSV_SKIPPED_LINES = 19;

		readonly Dictionary<Type, Array> m_tables = new Dictionary<Type, Array>();
		readonly Dictionary<string, List<Dictionary<string, string>>> m_csvs = new Dictionary<string, List<Dictionary<string, string>>>();
		SqliteConnection m_db;

		/// <summary>The app's StreamingAssets folder the masters were read from, or null when none was found.</summary>
		public string StreamingAssetsPath { get; private set; }

		public MasterData()
		{
			string path = Find();
			if (path != null) Load(path);
		}

		/// <summary>Reads the masters from this StreamingAssets folder (its @db_format.sql and CSVs), dropping what was read before.</summary>
		public void Load(string streamingAssetsPath)
		{
			m_tables.Clear();
			m_csvs.Clear();
			if (m_db != null) m_db.Dispose();
			m_db = null;
			StreamingAssetsPath = streamingAssetsPath;
			string sql = Path.Combine(streamingAssetsPath, TEMPLATE);
			if (!File.Exists(sql)) return;
			m_db = new SqliteConnection("Data Source=:memory:");
			m_db.Open();
			using (SqliteCommand command = m_db.CreateCommand())
			{
				command.CommandText = File.ReadAllText(sql);
				command.ExecuteNonQuery();
			}
		}

		/// <summary>The master tables as one SQLite database file (empty without masters).</summary>
		public byte[] DatabaseFile()
		{
			if (m_db == null) return new byte[0];
			string path = Path.GetTempFileName();
			File.Delete(path);
			using (SqliteCommand command = m_db.CreateCommand())
			{
				command.CommandText = "VACUUM INTO $path";
				command.Parameters.AddWithValue("$path", path);
				command.ExecuteNonQuery();
			}
			byte[] bytes = File.ReadAllBytes(path);
			File.Delete(path);
			return bytes;
		}

		/// <summary>STANDIN_STREAMING_ASSETS, else Assets/StreamingAssets looked for from the working folder and from the assembly's folder upwards.</summary>
		static string Find()
		{
			string fromEnv = Environment.GetEnvironmentVariable("STANDIN_STREAMING_ASSETS");
			if (!string.IsNullOrEmpty(fromEnv) && Directory.Exists(fromEnv)) return fromEnv;
			foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
				for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
				{
					string path = Path.Combine(dir.FullName, "Assets", "StreamingAssets");
					if (File.Exists(Path.Combine(path, TEMPLATE))) return path;
				}
			return null;
		}

		/// <summary>The rows of a CSV master the app ships (in MasterBuilder.ReadCsv's layout), as column -> text; empty when missing.</summary>
		public List<Dictionary<string, string>> Csv(string file)
		{
			List<Dictionary<string, string>> rows;
			if (m_csvs.TryGetValue(file, out rows)) return rows;
			rows = new List<Dictionary<string, string>>();
			string path = StreamingAssetsPath == null ? null : Path.Combine(StreamingAssetsPath, file);
			if (path != null && File.Exists(path))
			{
				string[] lines = File.ReadAllLines(path);
				char separator = lines.Length > 0 && lines[0].Contains("\t") ? '\t' : ',';
				string[] names = lines.Length > 0 ? lines[0].Split(separator) : new string[0];
				for (int i = 1 + CSV_SKIPPED_LINES; i < lines.Length; i++)
				{
					if (lines[i].Length == 0) continue;
					string[] cells = lines[i].Split(separator);
					Dictionary<string, string> row = new Dictionary<string, string>();
					for (int c = 0; c < names.Length && c < cells.Length; c++) row[names[c]] = cells[c];
					rows.Add(row);
				}
			}
			m_csvs[file] = rows;
			return rows;
		}

		/// <summary>The codes listed in a CSV master (its "code" column).</summary>
		public HashSet<int> CsvCodes(string file)
		{
			HashSet<int> codes = new HashSet<int>();
			foreach (Dictionary<string, string> row in Csv(file))
			{
				string text;
				int code;
				if (row.TryGetValue("code", out text) && int.TryParse(text, out code)) codes.Add(code);
			}
			return codes;
		}

		/// <summary>The distinct values of one column of a master table, in row order (empty when missing).</summary>
		public List<string> Column(string table, string column)
		{
			List<string> values = new List<string>();
			if (m_db == null || !TableExists(table)) return values;
			using (SqliteCommand command = m_db.CreateCommand())
			{
				command.CommandText = "SELECT \"" + column.Replace("\"", "") + "\" FROM \"" + table.Replace("\"", "") + "\"";
				try
				{
					using (SqliteDataReader reader = command.ExecuteReader())
						while (reader.Read())
						{
							string v = reader.IsDBNull(0) ? null : System.Convert.ToString(reader.GetValue(0), CultureInfo.InvariantCulture);
							if (v != null && !values.Contains(v)) values.Add(v);
						}
				}
				catch (SqliteException) { }
			}
			return values;
		}

		/// <summary>Every row of the master table for T (empty when the table or the file is missing).</summary>
		public T[] Get<T>() where T : struct
		{
			Array cached;
			if (m_tables.TryGetValue(typeof(T), out cached)) return (T[])cached;
			List<T> rows = new List<T>();
			string table;
			if (m_db != null && MasterBuilder.MASTER_DATA_TYPES.TryGetValue(typeof(T), out table) && TableExists(table))
			{
				using (SqliteCommand command = m_db.CreateCommand())
				{
					command.CommandText = "SELECT * FROM \"" + table + "\"";
					using (SqliteDataReader reader = command.ExecuteReader())
					{
						FieldInfo[] fields = new FieldInfo[reader.FieldCount];
						for (int i = 0; i < reader.FieldCount; i++)
							fields[i] = typeof(T).GetField(reader.GetName(i), BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
						while (reader.Read())
						{
							object row = new T();
							for (int i = 0; i < fields.Length; i++)
								if (fields[i] != null && !reader.IsDBNull(i)) fields[i].SetValue(row, Convert(reader.GetValue(i), fields[i].FieldType));
							rows.Add((T)row);
						}
					}
				}
			}
			T[] result = rows.ToArray();
			m_tables[typeof(T)] = result;
			return result;
		}

		bool TableExists(string table)
		{
			using (SqliteCommand command = m_db.CreateCommand())
			{
				command.CommandText = "SELECT count(*) FROM sqlite_master WHERE type = 'table' AND name = $name";
				command.Parameters.AddWithValue("$name", table);
				return (long)command.ExecuteScalar() > 0;
			}
		}

		static object Convert(object value, Type type)
		{
			if (type.IsInstanceOfType(value)) return value;
			if (type == typeof(bool)) return System.Convert.ToInt64(value, CultureInfo.InvariantCulture) != 0;
			if (type.IsEnum) return Enum.ToObject(type, System.Convert.ToInt64(value, CultureInfo.InvariantCulture));
			if (type == typeof(string)) return System.Convert.ToString(value, CultureInfo.InvariantCulture);
			if (value is string && type.IsPrimitive && ((string)value).Length == 0) return Activator.CreateInstance(type);
			try { return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture); }
			catch (Exception) { return type.IsValueType ? Activator.CreateInstance(type) : null; }
		}

		// ---- the tables the server computes with ----

		public ShopMasterVO.Data[] Shops { get { return Get<ShopMasterVO.Data>(); } }
		public ShopLevelMasterVO.Data[] ShopLevels { get { return Get<ShopLevelMasterVO.Data>(); } }
		public RankupMasterVO.Data[] Rankups { get { return Get<RankupMasterVO.Data>(); } }
		public AdvertisementMasterVO.Data[] Advertisements { get { return Get<AdvertisementMasterVO.Data>(); } }
		public BingoMasterVO.Data[] Bingos { get { return Get<BingoMasterVO.Data>(); } }
		public BingoSeatMasterVO.Data[] BingoSeats { get { return Get<BingoSeatMasterVO.Data>(); } }
		public AchievementMasterVO.Data[] Achievements { get { return Get<AchievementMasterVO.Data>(); } }
		public TutorialMasterVO.Data[] Tutorials { get { return Get<TutorialMasterVO.Data>(); } }

		public bool HasShop(int code)
		{
			foreach (ShopMasterVO.Data s in Shops) if (s.code == code) return true;
			return false;
		}
	}
}
