/*
 * Keeps one RootProxy on a GameObject that survives scene loads, and through it gives access to
 * the database accessor and the data proxies created together with it. GetInstance builds the
 * object, accessor and proxies on first use; Dispose destroys them, so the next GetInstance starts
 * fresh. Static properties hold the API host, the CDN host and the HTTPS flag; their setters write
 * to PlayerPrefs and their getters add a URL scheme when one is missing. DbName maps a host key to
 * a local database name prefix, and MakeCdnUrl turns versioned resource paths into CDN URLs.
 */
using UnityEngine;
using System.Collections.Generic;
using Game.Common;
using Game.Lib;

namespace Game.Model
{

    /// <summary>
    /// 全Proxyへのアクセスを管理
    /// </summary>
    public class RootProxy : MyMonoBehaviour
    {
        /// <summary>
        /// Set only by GetInstance and cleared by Dispose.
        /// </summary>
        public static RootProxy s_instance;
        /// <summary>
        /// Whether this object exists decides if GetInstance builds everything new or only reads
        /// the component back from it.
        /// </summary>
        private static GameObject s_parent = null;

        private static readonly string APP_ID = "com.example.app";
        /// <summary>
        /// The store page that OpenStore opens, built from APP_ID.
        /// </summary>
        private static readonly string STORE_URL = "market://details?id=" + APP_ID;

        public static readonly string DEFAULT_SERVER_HOST = "api.app.example";
        public static readonly string DEFAULT_CDN_HOST = "cache.app.example";

        /// <summary>
        /// Only a default: the UseHttps getter prefers a value stored in PlayerPrefs.
        /// </summary>
        private static bool s_useHttps = true;
        private static string s_ServerHost = DEFAULT_SERVER_HOST;
        private static string s_CdnServerHost = DEFAULT_CDN_HOST;
        /// <summary>
        /// Key used by DbName to look up s_DBName. It changes only through the DbName setter, not
        /// when ServerHost is set.
        /// </summary>
        private static string s_dbname = DEFAULT_SERVER_HOST;

        /// <summary>
        /// PlayerPrefs keys under which the setters store their values.
        /// </summary>
        private const string USE_HTTPS = "RootProxy.USE_HTTPS";
        private const string SERVER_NAME = "RootProxy.SERVER_NAME";
        private const string CDN_NAME = "RootProxy.CDN_NAME";

        /// <summary>
        /// Maps a server host key, some with a port, to a database name prefix; DbName reads it and
        /// ServerNames lists its keys.
        /// </summary>
        private static readonly Dictionary<string, string> s_DBName = new Dictionary<string, string>
        {
            { "dev.tim.example" , "dev_" },
            { "check.tim.example" , "chk_" },
            { "dev2.tim.example" , "dev2_" },
            { "qa.tim.example" , "qa_" },
            { "qa2.tim.example" , "qa2_" },
            { "qa-event.tim.example", "qa_event_" },
            { "qa-debug.tim.example", "qa_debug_" },
            { "qa-pr.app.example" , "qa_pr_" },
            { "192.168.17.3:3000" , "local_" },
            { "192.168.17.100" , "local2_" },
            { "192.168.15.201" , "local5_" },
            { "192.168.17.2:3000", "local3_" },
            { "192.168.17.63:3000", "local4_" },
            { "192.168.17.17:3000", "local6_" },
            { "api.app.example" , "release_" },
            { "192.168.15.107:3000" , "local7_" },
            { "192.168.15.131:3000" , "localhost_" },
        };


        private static readonly Dictionary<string, string> s_CbnServer = new Dictionary<string, string>
        {
            { "dev.tim.example" , "dev.static.tim.example" },
            { "check.tim.example" , "check-static.tim.example" },
            { "dev2.tim.example" , "dev2.static.tim.example" },
            { "qa.tim.example" , "qa.static.tim.example" },
            { "qa2.tim.example" , "qa2.static.tim.example" },
            { "qa-event.tim.example", "qa-event.static.tim.example" },
            { "qa-debug.tim.example", "qa-debug.static.tim.example" },
            { "qa-pr.app.example" , "qa-pr.static.app.example" },
            { "192.168.17.3:3000" , "192.168.17.3:3001/files" },
            { "192.168.17.100" , "192.168.17.100" },
            { "192.168.15.201" , "192.168.15.201" },
            { "192.168.17.2:3000" , "192.168.17.2:3000" },
            { "192.168.17.63:3000" , "192.168.17.63:3000" },
            { "192.168.17.17:3000" , "192.168.17.17:3000" },
            { "cbt-api.app.example" , "cbt-static.app.example" },
            { "192.168.15.107:3000" , "192.168.15.107:3000" },
            { "192.168.15.131:3000" , "192.168.15.131:3000" },
            { "api.app.example" , "cache.app.example" },
        };


        // proxies
        MasterProxy m_masterProxy;
        UserProxy m_userProxy;
        TutorialProxy m_tutorialProxy;
        RankingProxy m_rankingProxy;
        FacebookProxy m_facebookProxy;
        RankingEventProxy m_rankingEventProxy;
        MdCollaboProxy m_mdCollaboProxy;
        CollaboProxy m_collaboProxy;

        /// <summary>
        /// Set once, when GetInstance first creates the object.
        /// </summary>
        DatabaseAccessor m_databaseAccessor;

        protected RootProxy()
        {
        }

        /// <summary>
        /// Returns the singleton, creating it when needed. On first creation it adds the component
        /// to a new GameObject kept across scene loads, takes the database accessor and builds
        /// every proxy.
        /// </summary>
        public static RootProxy GetInstance
        {
            get
            {

                // s_instance自体がいきなりnullになる？
                // 同じフレーム内でもnullになるので何かおかしいのかも
                // 暫定でインスタンス作り直し
                if (s_instance == null)                
                {
                    // ね　作り直します。

                    if( s_parent == null )
                    {
                        s_parent = new GameObject( "RootProxy" );

                        s_instance = s_parent.AddComponent<RootProxy>();
                        DontDestroyOnLoad( s_parent );

                        // インスタンスがあふれないようにしたいのでここで
                        s_instance.m_databaseAccessor = DatabaseAccessor.GetInstance();
                        s_instance.CreateProxies();
                    }
                    else
                    {
                        // The parent still exists, so the component is read back from it without
                        // building new proxies, and their state survives.
                        s_instance = s_parent.GetComponent<RootProxy>();
                    }
                }

                return s_instance;
            }
        }

        /// <summary>
        /// Unity destroys the object only at the end of the frame, but s_parent is cleared at once,
        /// so a GetInstance call right after Dispose builds a new object.
        /// </summary>
        public static void Dispose()
        {
            s_instance = null;
            Destroy( s_parent );
            s_parent = null;
        }

        public static void Reload()
        {
            GetInstance.ReloadProxies();
        }

        public static void DeleteLocalData()
        {
            // Does nothing while no instance exists, and does not create one.
            if (s_instance == null)
            {
                return;
            }

            s_instance.m_userProxy.DeleteLocalData();    
        }

        /// <summary>
        /// Only the database accessor, the user proxy and the tutorial proxy reload; the other
        /// proxies keep their state.
        /// </summary>
        void ReloadProxies()
        {
            m_databaseAccessor.Reload();
            m_userProxy.Reload();
            m_tutorialProxy.Reload();
        }

        public static bool IsInstanced()
        {
            return s_instance != null;
        }

        void Awake()
        {
            // 継承してるメソッド失くします
        }

        public static string ServerHost
        {
            get
            {
                // An empty host goes through the setter, which also writes the default to
                // PlayerPrefs.
                if( string.IsNullOrEmpty( s_ServerHost ) )
                {
                    ServerHost = DEFAULT_SERVER_HOST;
                }

                if( s_ServerHost.Contains( "http" ) )
                {
                    return s_ServerHost;
                }

                return ( UseHttps ? "https://" : "http://" ) + s_ServerHost;
            }

            set
            {
                s_ServerHost = value;
                // The host is also written to PlayerPrefs and passed to Core.SmartBeatManager.
                PlayerPrefs.SetString(SERVER_NAME, s_ServerHost);

                Core.SmartBeatManager.getInstance.setServerHost(s_ServerHost);
            }
        }

        public static string DbName
        {
            get
            {
                string dbName;
                string serverName = s_dbname;
                if (!s_DBName.TryGetValue(serverName, out dbName) && !s_DBName.TryGetValue(serverName.Replace("http://", string.Empty), out dbName) && !s_DBName.TryGetValue(serverName.Replace("https://", string.Empty), out dbName))
                {
                    throw new System.Exception("not found local DB. server name => " + serverName);
                }
                return dbName;
            }
            set
            {
                s_dbname = value;
            }
        }

        public static List<string> ServerNames
        {
            get
            {
                // Lists the s_DBName keys in the dictionary's enumeration order.
                List<string> serverNames = new List<string>();

                foreach (string serverName in s_DBName.Keys)
                {
                    serverNames.Add(serverName);
                }
                return serverNames;
            }
        }

        public static bool UseHttps
        {
            get
            {
                // A stored PlayerPrefs value wins over s_useHttps, which acts only as the default.
                return GamePrefs.GetBoolFromPlayerPrefs( USE_HTTPS, s_useHttps );
            }

            set
            {
                s_useHttps = value;
                GamePrefs.SetBoolFromPlayerPrefs( USE_HTTPS, s_useHttps );
            }
        }

        public static string CdnServerHost
        {
            get
            {
                if( string.IsNullOrEmpty( s_CdnServerHost ) )
                {
                    CdnServerHost = DEFAULT_CDN_HOST;
                }

                if( s_CdnServerHost.Contains( "http" ) )
                {
                    return s_CdnServerHost;
                }

                return "http://" + s_CdnServerHost;
            }

            set
            {
                s_CdnServerHost = value;
                PlayerPrefs.SetString(CDN_NAME, s_CdnServerHost);
            }
        }

        //----- Proxies -----

        void CreateProxies()
        {
            // Runs only when GetInstance creates the object for the first time.
            m_masterProxy = new MasterProxy();
            m_userProxy = new UserProxy();
            m_tutorialProxy = new TutorialProxy();
            m_rankingProxy = new RankingProxy();
            m_facebookProxy = new FacebookProxy();
            m_rankingEventProxy = new RankingEventProxy();
            m_mdCollaboProxy = new MdCollaboProxy();
            m_collaboProxy = new CollaboProxy();
        }

        // RootProxyのプロクシのアクセッサ
        public DatabaseAccessor GetDatabaseAccessor()
        {
            return m_databaseAccessor;
        }

        public MasterProxy GetMasterProxy()
        {
            return m_masterProxy;
        }

        public UserProxy GetUserProxy()
        {
            return m_userProxy;
        }

        public TutorialProxy GetTutorialProxy()
        {
            return m_tutorialProxy;
        }

        public RankingProxy GetRankingProxy()
        {
            return m_rankingProxy;
        }

        public FacebookProxy GetFacebookProxy()
        {
            return m_facebookProxy;
        }

        public RankingEventProxy GetRankingEventProxy()
        {
            return m_rankingEventProxy;
        }

        public MdCollaboProxy GetMdCollaboProxy()
        {
            return m_mdCollaboProxy;
        }

        public CollaboProxy GetCollaboProxy()
        {
            return m_collaboProxy;
        }

        // 特殊炒めるようのプロクシ発行
        public TipsProxy CreateTipsProxy()
        {
            return new TipsProxy(m_masterProxy.GetTips());
        }

        public void OpenStore()
        {
            Application.OpenURL(STORE_URL);
        }

        public static string MakeCdnUrl(string url)
        {
            // A URL without a "{0}" placeholder is returned unchanged. Otherwise the resource
            // version fills the placeholder and the CDN host is put in front, so "/res/{0}/a.png"
            // with version v becomes CdnServerHost + "/res/v/a.png".
            if (!url.Contains("{0}"))
            {
                return url;
            }
            return CdnServerHost + string.Format(url, DownloadProxy.GetResourceVersionToString());
        }
    }
}
