/*
 * Holds the single DatabaseAccessor that owns two SQLite connections under the persistent data
 * path: a local data database and a master database. The constructor and Reload open each one and
 * then key it with the string returned by the native _game function. Every later read or write
 * goes through a helper that takes that database's own lock. Master tables are rebuilt by
 * reflection from arrays of plain objects, with columns named after public fields and rows written
 * in batches of 100. UpdateMasterDB swaps the whole master file, and DeleteLocalDB calls DeleteDB
 * on both databases and leaves the connections null until Reload runs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

using UnityEngine;

using Core;

namespace Game.Lib {

    public class DatabaseAccessor
    {
        private const string MATSER_DB_FILE_NAME = "game_data";
        private const string LOCAL_DATA_DB_FILE_NAME = "local_data";
        private const string ORIGINAL_DB_FILE = "@db_format";

        /// <summary>
        /// Created lazily by GetInstance and never replaced afterwards.
        /// </summary>
        private static DatabaseAccessor s_instance;
        /// <summary>
        /// Set true by the constructor and false by the finalizer.
        /// </summary>
        private static bool IS_INSTANTIATION;

        /// <summary>
        /// Static, so UpdateMasterDB writes to the path chosen by the most recent constructor or
        /// Reload run.
        /// </summary>
        private static string s_masterDBPath = String.Empty;

        private SqliteDatabase m_masterDB;
        private object m_masterDBLock = new object();
        private SqliteDatabase m_localDataDB;
        private object m_localDBLock = new object();

        private AndroidJavaClass m_myLib;

        [DllImport("game")]
        private static extern IntPtr _game();

        private DatabaseAccessor()
        {
            IS_INSTANTIATION = true;

            // The Android Java class's static init runs before any database is opened.
            AndroidJavaClass myClass = new AndroidJavaClass("com.daltalor.cookinglibs.SQLCipher");
            myClass.CallStatic("init");

            string tag = Game.Model.RootProxy.DbName;    // release or debug

            // ユーザーデータの初期化
            string fileDirPath = UnityUtils.GetPersistentDataPath();
            lock (m_localDBLock)
            {
                m_localDataDB = new SqliteDatabase(tag + LOCAL_DATA_DB_FILE_NAME, ORIGINAL_DB_FILE, fileDirPath);
                m_localDataDB.Open();
                // Keying follows Open on every open path: here, in Reload and in UpdateMasterDB.
                m_localDataDB.Key(GetKey());
            }

            // This is the path that UpdateMasterDB deletes and rewrites.
            s_masterDBPath = Path.Combine(fileDirPath, tag + MATSER_DB_FILE_NAME);

            lock (m_masterDBLock)
            {

                // IsFinishedTutorial always returns true, so the fourth argument is always false.
                m_masterDB = new SqliteDatabase(tag + MATSER_DB_FILE_NAME, ORIGINAL_DB_FILE, fileDirPath, !IsFinishedTutorial());
                m_masterDB.Open();
                m_masterDB.Key(GetKey());
            }
        }

        /// <summary>
        /// The key is the native return value read as an ANSI string, and it is fetched anew for
        /// every Key call.
        /// </summary>
        static string GetKey()
        {
            return Marshal.PtrToStringAnsi(_game());
        }

        /// <summary>
        /// The first call runs the constructor, which opens both databases; later calls return the
        /// same object.
        /// </summary>
        public static DatabaseAccessor GetInstance()
        {
            if (s_instance == null)
            {
                s_instance = new DatabaseAccessor();
            }

            return s_instance;
        }
        /// <summary>
        /// Only resets the flag; the connections are not closed here.
        /// </summary>
        ~DatabaseAccessor()
        {
            IS_INSTANTIATION = false;
        }

        public void UpdateMasterDB(byte[] bytes)
        {
            lock (m_masterDBLock)
            {
                // The connection is closed before the file is deleted and rewritten, then reopened
                // and re-keyed. All of this happens under the master lock, so no query runs
                // against a half-written file.
                m_masterDB.Close();
                if (File.Exists(s_masterDBPath))
                {
                    File.Delete(s_masterDBPath);
                }
                File.WriteAllBytes(s_masterDBPath, bytes);
                m_masterDB.Open();
                m_masterDB.Key(GetKey());
            }
        }

        /// <summary>
        /// Reopens both databases. After DeleteLocalDB this is what makes the accessor usable
        /// again, because the null checks skip closing connections that were already cleared.
        /// </summary>
        public void Reload()
        {
            string tag = Game.Model.RootProxy.DbName;    // release or debug

            // ユーザーデータの初期化
            string fileDirPath = UnityUtils.GetPersistentDataPath();
            lock (m_localDBLock)
            {
                if (m_localDataDB != null)
                {
                    m_localDataDB.Close();
                }
                m_localDataDB = new SqliteDatabase(tag + LOCAL_DATA_DB_FILE_NAME, ORIGINAL_DB_FILE, fileDirPath);
                m_localDataDB.Open();
                m_localDataDB.Key(GetKey());
            }

            // From here on the master database name always carries the "release_" prefix, whatever
            // DbName returns, while the local database above keeps the DbName prefix.
            tag = "release_";

            s_masterDBPath = Path.Combine(fileDirPath, tag + MATSER_DB_FILE_NAME);
            lock (m_masterDBLock)
            {
                if (m_masterDB != null)
                {
                    m_masterDB.Close();
                }
                m_masterDB = new SqliteDatabase(tag + MATSER_DB_FILE_NAME, ORIGINAL_DB_FILE, fileDirPath, !IsFinishedTutorial());
                m_masterDB.Open();
                m_masterDB.Key(GetKey());
            }
        }

        private bool IsFinishedTutorial()
        {
            return true;

        }

        /// <summary>
        /// Each query holds the master lock only for its own call; the returned DataTable is used
        /// outside the lock.
        /// </summary>
        private DataTable AccessMasterDB(string query)
        {
            lock (m_masterDBLock)
            {
                return m_masterDB.ExecuteQuery(query);
            }
        }

        private void AccessMasterDBNonQuery(string query)
        {
            lock (m_masterDBLock)
            {
                m_masterDB.ExecuteNonQuery(query);
            }
        }

        // データベースと検索しvarに記憶させるヘルパメソッド
        public DataTable GetMasterDatasWithDesignatedColumn(string tableName, string columns)
        {
            // Table and column text are concatenated into the SQL as given, so ("items", "id,
            // name") gives "select id, name from items".
            string query = "select " + columns + " from " + tableName;
            DataTable result = AccessMasterDB(query);
            return result;
        }

        public DataTable GetMasterDatas(string tableName)
        {
            string query = "select * from " + tableName;
            DataTable result = AccessMasterDB(query);
            return result;
        }

        public DataTable GetMasterDatas(string tableName, string whereStr)
        {
            // whereStr is placed verbatim after "where", so callers supply the full condition
            // syntax and quoting.
            string query = "select * from " + tableName + " where " + whereStr;
            DataTable result = AccessMasterDB(query);
            return result;
        }

        /// <summary>
        /// True only when the table exists and has at least one row. A missing table makes the
        /// query throw, and the catch turns that into false.
        /// </summary>
        public bool ExistMasterTable(string tableName)
        {
            string query = "select count(*) from " + tableName;

            try
            {
                DataTable result = AccessMasterDB(query);

                if (result.Rows.Count == 0)
                    return false;

                DataRow data = result.Rows[0];

                // The count column is found by a name containing "count", such as "count(*)",
                // rather than by position.
                foreach (KeyValuePair<string, object> datum in data)
                {
                    if (datum.Key.Contains("count"))
                    {
                        // The cast expects the column value to be boxed as int.
                        int count = (int)datum.Value;
                        return (count > 0);
                    }
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Same locking pattern as AccessMasterDB, using the local database and its lock.
        /// </summary>
        private DataTable LocalDataExecuteQuery(string query)
        {
            lock (m_localDBLock)
            {
                return m_localDataDB.ExecuteQuery(query);
            }
        }

        /// <summary>
        /// ローカル上のデータベースにクエリを投げる
        /// </summary>
        /// <param name="query">Query.</param>
        /// <returns>検索結果</returns>
        public DataTable ThrowQueryToLocal(string query)
        {
            return LocalDataExecuteQuery(query);
        }

        /// <summary>
        /// ローカルDBの削除
        /// </summary>
        public void DeleteLocalDB()
        {
            // Both databases are handled in turn, each under its own lock, and both fields end
            // null. Any query made before Reload then fails on the null reference.
            lock (m_localDBLock)
            {
                if (m_localDataDB != null)
                {
                    m_localDataDB.DeleteDB();
                    m_localDataDB = null;
                }
            }

            lock (m_masterDBLock)
            {
                if (m_masterDB != null)
                {
                    m_masterDB.DeleteDB();
                    m_masterDB = null;
                }
            }
        }

        /// <summary>
        /// Columns come from the runtime type of the first element, so every element should share
        /// that type. An empty array creates and drops nothing.
        /// </summary>
        public void CreateMasterTableAndRecords<T>(T[] datas,string tableName)
        {
            if (datas.Length <= 0)
            {
                return;
            }

            var data = (object)datas[0];
            CreateMasterTable(data.GetType(),tableName);
            // Order matters: the table is dropped and recreated before the rows are inserted.
            CreateMasterRecords<T>(datas, tableName);
        }

        private void CreateMasterRecords<T>(T[] datas,string tableName)
        {
            if (datas.Length == 0)
            {
                return;
            }
            // With "replace into", a row that conflicts with a unique key replaces the old row
            // instead of failing.
            string sql = "replace into " + tableName + " (";
            T data = datas[0];

            // The column list is taken from the first element's fields. Each row below lists its
            // own fields in GetFields order, which must line up with this list.
            FieldInfo[] infos = data.GetType().GetFields();
            int count = 0;
            foreach (FieldInfo info in infos)
            {
                if (count != 0)
                {
                    sql += ", ";
                }
                sql += info.Name;
                count++;
            }
            sql += ") values ";

            List<string> records = new List<string>();

            foreach (T dat in datas)
            {
                count = 0;
                string eachData = "(";
                foreach (FieldInfo info in dat.GetType().GetFields())
                {
                    if (count != 0)
                    {
                        eachData += ", ";
                    }

                    if (info.FieldType == typeof(string))
                    {
                        string value = (string)info.GetValue(dat);
                        if (value != null)
                        {
                            value = value.Replace("\"", "\"\"");
                        }
                        // Strings are double-quoted with inner quotes doubled, so a"b becomes
                        // "a""b". A null string becomes "" and is stored as empty text.
                        eachData += '"' + value + '"';
                    }
                    else if (info.FieldType == typeof(float) || info.FieldType == typeof(double))
                    {
                        // Invariant culture keeps the decimal separator a period, so 1.5 stays
                        // "1.5" even on devices whose locale uses a comma.
                        eachData += Convert.ToString(info.GetValue(dat), CultureInfo.InvariantCulture);
                    }
                    else if (info.FieldType == typeof(int))
                    {
                        eachData += info.GetValue(dat).ToString();
                    }
                    else if (info.FieldType == typeof(long))
                    {
                        long value = (long)info.GetValue(dat);
                        eachData += value.ToString();
                    }
                    else if (info.FieldType == typeof(ulong))
                    {
                        ulong value = (ulong)info.GetValue(dat);
                        eachData += value.ToString();
                    }
                    else if (info.FieldType == typeof(uint))
                    {
                        uint value = (uint)info.GetValue(dat);
                        eachData += value.ToString();
                    }else{
                        // Any other field type is unboxed as int.
                        int value = (int)info.GetValue(dat);
						eachData += value.ToString();
					}

                    count++;
                }
                eachData += ")";
                records.Add(eachData);
            }

            string values = string.Empty;

            count = 0;
            foreach (string record in records)
            {
                if (count != 0)
                {
                    values += ", ";
                }

                values += record;

                count++;

                // Records are flushed 100 at a time, so 250 records produce statements with 100,
                // 100 and 50 rows.
                if (count == 100)
                {
                    AccessMasterDBNonQuery(sql + values);
                    count = 0;
                    values = string.Empty;
                }
            }

            // Sends the final partial batch. When the record count is an exact multiple of 100,
            // nothing is left and no statement is sent.
            if (!string.IsNullOrEmpty(values))
            {
                AccessMasterDBNonQuery(sql + values);
            }
        }

        /// <summary>
        /// マスターテーブルの作成
        /// </summary>
        private void CreateMasterTable(Type type,string tableName)
        {
            // Dropping first means an existing table of that name loses its data and columns
            // before the new schema is created.
            DropMasterTable(tableName);

            string sql = "create table if not exists " + tableName + " (";

            int count = 0;
            foreach (FieldInfo info in type.GetFields())
            {
                if (count != 0)
                {
                    sql += ", ";
                }

                string typeName = String.Empty;

                // String maps to TEXT, float to REAL, and every other type, including double, to
                // INTEGER.
                if (info.FieldType == typeof(string))
                {
                    typeName = "TEXT";
                }
                else if (info.FieldType == typeof(float))
                {
                    typeName = "REAL";
                }
                else
                {
                    typeName = "INTEGER";
                }

                sql += info.Name + " " + typeName;
                count++;
            }
                
            sql += ")";

            AccessMasterDBNonQuery(sql);
        }

        /// <summary>
        /// マスターテーブルの削除
        /// </summary>
        private void DropMasterTable(string tableName)
        {
            string sql = "drop table if exists " + tableName;
            AccessMasterDBNonQuery(sql);
        }

        /// <summary>
        /// Each transaction statement takes the master lock only for itself, so the lock is not
        /// held between Begin and Commit or Rollback.
        /// </summary>
        public void BeginMasterTransaction()
        {
            AccessMasterDBNonQuery("BEGIN TRANSACTION");
        }

        public void CommitMasterTransaction()
        {
            AccessMasterDBNonQuery("COMMIT TRANSACTION");
        }

        public void RollbackMasterTransaction()
        {
            AccessMasterDBNonQuery("ROLLBACK TRANSACTION");
        }

        private string[] SplitTableName(string tableName)
        {
            string[] array = tableName.Split('.');
            return array;
        }
    }
}
