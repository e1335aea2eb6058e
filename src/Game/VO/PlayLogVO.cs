/*
 * Holds one serialized play log as a JSON string together with an endless-mode flag, both fixed in
 * the constructor; GetBytes converts that same string with GameUtils.ToBytes. Data and SaveData
 * are separate field layouts, and SaveData stores the endless flag as an int rather than a bool.
 */
using UnityEngine;
using Game.Lib;

namespace Game.VO
{
    public class PlayLogVO
    {
        private bool m_isEndless = false;
        private string m_json = string.Empty;

        public PlayLogVO(string json, bool isEndless)
        {
            m_json = json;
            m_isEndless = isEndless;
        }

        public string GetString()
        {
            return m_json;
        }

        public bool IsEndless()
        {
            return m_isEndless;
        }

        public struct Data
        {
            public string table_name;
            public string key1;
            public string key2;
            public string key3;
            public string key4;
            public object value;
        }

        public struct SaveData
        {
            public int is_endless;
            public string json;
        }

        /// <summary>
        /// Converts the stored JSON through GameUtils.ToBytes each time it is called.
        /// </summary>
        public byte[] GetBytes(){
            return GameUtils.ToBytes(GetString());
        }
    }
}
