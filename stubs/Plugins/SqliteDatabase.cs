// Stand-in for the SQLite plug-in (SqliteDatabase, DataTable, DataRow in the global namespace): a small
// working replacement over Microsoft.Data.Sqlite.
// - `new SqliteDatabase(name, template, dir[, copyFresh])` makes the database file dir/name from the
//   template when the file is not there, or always when copyFresh is true (DatabaseAccessor passes
//   !IsFinishedTutorial() there: a fresh master copy while the tutorial is not done). The template ships
//   as SQL text: <Application.streamingAssetsPath>/<template>.sql is executed into the new file.
// - Key(key): an empty key (what the native `_game()` stand-in gives) means a plain database. A
//   non-empty key is handed to SQLite as `PRAGMA key`, and refused when this SQLite cannot encrypt.
// - ExecuteQuery returns every row as a DataRow indexed by column name (case-insensitive; a column the
//   query did not return reads as null). The callers read values through reflection without converting
//   them (GameUtils.AttachDatabaseParams sets fields with FieldInfo.SetValue, which only widens, and
//   DatabaseAccessor.ExistMasterTable unboxes count(*) as int), so values come in the narrowest type
//   that widens to the field: INTEGER as int (long when it does not fit), REAL as double, or as float in
//   a column declared REAL when the stored number is exactly a float's text (the code declares its
//   float fields REAL and writes them with float.ToString()), TEXT as string, BLOB as byte[], NULL as null.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Microsoft.Data.Sqlite;

public class SqliteDatabase
{
	readonly string m_path;
	SqliteConnection m_connection;

	public SqliteDatabase(string dbName, string templateName, string dirPath)
		: this(dbName, templateName, dirPath, false)
	{
	}

	public SqliteDatabase(string dbName, string templateName, string dirPath, bool copyFresh)
	{
		m_path = Path.Combine(dirPath, dbName);
		if (copyFresh || !File.Exists(m_path))
		{
			CreateFromTemplate(templateName, dirPath);
		}
	}

	public void Open()
	{
		if (m_connection != null)
		{
			return;
		}
		var connection = new SqliteConnection(ConnectionString(m_path));
		connection.Open();
		m_connection = connection;
	}

	public void Close()
	{
		if (m_connection == null)
		{
			return;
		}
		m_connection.Dispose();
		m_connection = null;
	}

	public void Key(string key)
	{
		if (string.IsNullOrEmpty(key))
		{
			return;
		}
		Execute(Connection(), "PRAGMA key = '" + key.Replace("'", "''") + "'", null);
		var cipher = new DataTable();
		Execute(Connection(), "PRAGMA cipher_version", cipher);
		if (cipher.Rows.Count == 0)
		{
			throw new NotSupportedException("SqliteDatabase: this SQLite has no encryption, so a database key cannot be used (" + m_path + ")");
		}
	}

	public DataTable ExecuteQuery(string query)
	{
		var table = new DataTable();
		Execute(Connection(), query, table);
		return table;
	}

	public void ExecuteNonQuery(string query)
	{
		Execute(Connection(), query, null);
	}

	public void DeleteDB()
	{
		Close();
		foreach (string suffix in new[] { "", "-journal", "-wal", "-shm" })
		{
			if (File.Exists(m_path + suffix))
			{
				File.Delete(m_path + suffix);
			}
		}
	}

	SqliteConnection Connection()
	{
		if (m_connection == null)
		{
			throw new InvalidOperationException("SqliteDatabase: " + m_path + " is not open");
		}
		return m_connection;
	}

	// Pooling is off so that Close really closes the file: DatabaseAccessor.UpdateMasterDB closes,
	// replaces the file and opens it again.
	static string ConnectionString(string path)
	{
		return new SqliteConnectionStringBuilder { DataSource = path, Mode = SqliteOpenMode.ReadWriteCreate, Pooling = false }.ToString();
	}

	void CreateFromTemplate(string templateName, string dirPath)
	{
		string templatePath = Path.Combine(UnityEngine.Application.streamingAssetsPath, templateName + ".sql");
		if (!File.Exists(templatePath))
		{
			throw new FileNotFoundException("SqliteDatabase: template " + templateName + " not found", templatePath);
		}
		string sql = File.ReadAllText(templatePath);

		// Built under a temporary name and moved into place, so a failed template leaves no half file.
		Directory.CreateDirectory(dirPath);
		string tempPath = m_path + ".tmp";
		File.Delete(tempPath);
		try
		{
			using (var connection = new SqliteConnection(ConnectionString(tempPath)))
			{
				connection.Open();
				Execute(connection, "PRAGMA journal_mode = OFF; PRAGMA synchronous = OFF", null);
				Execute(connection, sql, null);
			}
			File.Move(tempPath, m_path, true);
		}
		finally
		{
			File.Delete(tempPath);
		}
	}

	// Runs every statement in the text; rows of all result sets go into table when it is given.
	static void Execute(SqliteConnection connection, string sql, DataTable table)
	{
		using (SqliteCommand command = connection.CreateCommand())
		{
			command.CommandText = sql;
			using (SqliteDataReader reader = command.ExecuteReader())
			{
				do
				{
					while (reader.Read())
					{
						if (table == null)
						{
							continue;
						}
						var row = new DataRow();
						for (int i = 0; i < reader.FieldCount; i++)
						{
							row[reader.GetName(i)] = Value(reader, i);
						}
						table.Rows.Add(row);
					}
				} while (reader.NextResult());
			}
		}
	}

	static object Value(SqliteDataReader reader, int i)
	{
		if (reader.IsDBNull(i))
		{
			return null;
		}
		object value = reader.GetValue(i);
		if (value is long l)
		{
			return l >= int.MinValue && l <= int.MaxValue ? (object)(int)l : l;
		}
		if (value is double d)
		{
			float f = (float)d;
			bool realColumn = reader.GetDataTypeName(i).ToUpperInvariant().Contains("REAL");
			if (realColumn && double.Parse(f.ToString("R", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture) == d)
			{
				return f;
			}
			return d;
		}
		return value;
	}
}

public class DataTable
{
	public List<DataRow> Rows { get; } = new List<DataRow>();
}

public class DataRow : Dictionary<string, object>
{
	public DataRow() : base(StringComparer.OrdinalIgnoreCase)
	{
	}

	public new object this[string column]
	{
		get
		{
			object value;
			return TryGetValue(column, out value) ? value : null;
		}
		set { base[column] = value; }
	}
}
