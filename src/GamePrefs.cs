/*
 * Stores small key/value settings as Data rows through the LocalDataBuilder singleton, which is
 * fetched lazily on first use. Setters wrap values in Data and pass them to SetValue. Getters load
 * the row matching the key and use is_init to decide whether the int or string column applies,
 * falling back to the caller's default. Strings are URL-escaped on write and unescaped on read,
 * arrays go through JSON, and the PlayerPrefs pair bypasses the database.
 */
using System;
using UnityEngine;

using Game.Lib;
using Game.Model;

public static class GamePrefs
{
    public struct Data
    {
        public string key;
        public int int_value;
        public string string_value;
        public int is_init;

        public Data(string key, int int_value, string string_value)
        {
            this.key = key;
            this.int_value = int_value;
            this.string_value = string_value;
            // is_init marks the row kind: 1 for integer rows whose string is empty, 0 for string
            // rows. So SetString(k, "") produces an integer row, and a later GetString(k, "x")
            // returns "x".
            this.is_init = string.IsNullOrEmpty(string_value) ? 1 : 0;
        }
    }
    private static LocalDataBuilder s_builder = null;

    public static bool GetBoolFromPlayerPrefs(string key, bool defaultValue = false)
    {
        // Reads Unity PlayerPrefs, not the local database, so values stored here are invisible to
        // GetBool and the reverse.
        int value = PlayerPrefs.GetInt(key, defaultValue ? (int)BOOL.TRUE : (int)BOOL.FALSE);
        return value == (int)BOOL.TRUE;
    }

    public static void SetBoolFromPlayerPrefs(string key, bool value)
    {
        PlayerPrefs.SetInt(key, value ? (int)BOOL.TRUE : (int)BOOL.FALSE);
    }

    public static bool GetBool(string key, bool defaultValue = false)
    {
        int value = GetIntValue(key, defaultValue ? (int)BOOL.TRUE : (int)BOOL.FALSE);
        return value == (int)BOOL.TRUE;
    }

    public static void SetBool(string key, bool value)
    {
        SetValue(new Data(key, value ? (int)BOOL.TRUE : (int)BOOL.FALSE, string.Empty));
    }

    /// <summary>
    /// データを取得する
    /// </summary>
    /// <param name="key">Key.</param>
    public static int GetInt(string key, int defaultValue = 0)
    {
        return GetIntValue(key, defaultValue);
    }

    /// <summary>
    /// データを保存する
    /// </summary>
    /// <param name="key">Key.</param>
    /// <param name="value">Value.</param>
    public static void SetInt(string key, int value)
    {
        SetValue(new Data(key, value, string.Empty));
    }

    /// <summary>
    /// 文字列データを取得する
    /// </summary>
    /// <param name="key">Key.</param>
    /// <param name="defaultValue">Default value.</param>
    public static string GetString(string key, string defaultValue = "")
    {
        return GetStringValue(key,defaultValue);
    }

    /// <summary>
    /// 文字列情報を保存する
    /// </summary>
    /// <param name="key">Key.</param>
    /// <param name="value">Value.</param>
    public static void SetString(string key, string value)
    {
        SetValue(new Data(key, 0, WWW.EscapeURL(value)));
    }

    public static int[] GetIntArray(string key)
    {
        return GetIntArray(key, new int[0]);
    }

    public static int[] GetIntArray(string key, int[] defaultValue)
    {
        // The default is passed as its JSON text, so a missing row still yields a parsed array;
        // for new int[0] that text is "[]".
        string value = GetStringValue(key, LitJson.JsonMapper.ToJson(defaultValue));
        if(String.IsNullOrEmpty(value))
        {
            return defaultValue;
        }
        int[] array = LitJson.JsonMapper.ToObject<int[]>(WWW.UnEscapeURL(value));
        return array;
    }

    public static void SetIntArray(string key, int[] value)
    {
        SetValue(new Data(key, 0, LitJson.JsonMapper.ToJson(value)));
    }

    public static byte[] GetByteArray(string key)
    {
        return GetByteArray(key, new byte[0]);
    }

    public static byte[] GetByteArray(string key, byte[] defaultValue)
    {
        string value = GetStringValue(key, LitJson.JsonMapper.ToJson(defaultValue));
        // The default goes in as JSON text and is then unescaped and parsed exactly like a stored
        // value.
        byte[] array = LitJson.JsonMapper.ToObject<byte[]>(WWW.UnEscapeURL(value));
        return array;
    }

    public static void SetByteArray(string key, byte[] value)
    {
        SetValue(new Data(key, 0, LitJson.JsonMapper.ToJson(value)));
    }

    /// <summary>
    /// データを保存
    /// </summary>
    /// <param name="value">情報</param>
    private static void SetValue(Data value)
    {
        // The builder is fetched on first use here and in both getters, so whichever accessor runs
        // first initializes s_builder.
        if (s_builder == null)
        {
            s_builder = LocalDataBuilder.GetInstance();
        }
        s_builder.SaveData(value, false);    // 保険用のためにユーザー設定の時のみupdateのみにする
    }

    /// <summary>
    /// Int型のデータを取得する
    /// </summary>
    /// <returns>The int value.</returns>
    /// <param name="key">Key.</param>
    /// <param name="defaultValue">Default value.</param>
    private static int GetIntValue(string key, int defaultValue)
    {
        if (s_builder == null)
        {
            s_builder = LocalDataBuilder.GetInstance();
        }

        var whereArray = new LocalDataBuilder.WherePair[]{
            new LocalDataBuilder.WherePair("key", key),
        };
        Data data = s_builder.LoadData<Data>(whereArray);
        if (data.is_init == 1)
        {
            return data.int_value;
        }
        else
        {
            return defaultValue;
        }
    }

    /// <summary>
    /// 文字列を取得する
    /// </summary>
    /// <returns>The string value.</returns>
    /// <param name="key">Key.</param>
    /// <param name="defaultvalue">Default value.</param>
    private static string GetStringValue(string key, string defaultvalue)
    {
        if (s_builder == null)
        {
            s_builder = LocalDataBuilder.GetInstance();
        }
        var whereArray = new LocalDataBuilder.WherePair[]{
            new LocalDataBuilder.WherePair("key", key),
        };
        Data data = s_builder.LoadData<Data>(whereArray);
        // String rows have is_init 0. An empty loaded key is taken to mean no row matched, so the
        // default applies.
        if (data.is_init == 0)
        {
            if(string.IsNullOrEmpty(data.key))
            {
                return defaultvalue;
            }
            return WWW.UnEscapeURL(data.string_value);
        }
        else
        {
            return defaultvalue;
        }
    }

    /// <summary>
    /// 足し算
    /// </summary>
    /// <param name="key">Key.</param>
    /// <param name="value">Value.</param>
    public static void AddInt(string key, int value)
    {
        // Reads and then writes without any locking. A missing key starts from 0, so AddInt("k",
        // 5) on a new key stores 5.
        int oldValue = GetInt(key, 0);
        SetInt(key, oldValue + value);
    }

    /// 汎用的に使うbool変数
    private enum BOOL
    {
        /// <summary>
        /// Integer forms of bool used by every bool getter and setter; any stored value other than
        /// 1 reads as false.
        /// </summary>
        FALSE = 0,
        TRUE = 1
    }
}
