/*
 * Static helpers for the game: fixed error message strings, a counter that pauses and resumes
 * cooking time, and reflection that fills objects from database rows. It also covers iTween linear
 * moves, camera fitting from ResolutionTable, UTF-8 conversion, share-bonus keys, and Android
 * calls for free storage and a system setting. Most methods stand alone. StopCookingTime and
 * RunCookingTime must be called in matched pairs, and AdjustCameraParam relies on
 * GetResolutionTable picking the nearest ratio.
 */
using System;
using System.Collections;
using System.Reflection;

using UnityEngine;

using Core;
using Game.Model;

namespace Game.Lib
{
    public class GameUtils
    {
        /*****************
         * const string
        *****************/
        public enum SNSType
        {
            EVERY_PLAY = 1,     // なんかアプリ
            FACEBOOK = 2,
            TWITTER = 3,
            LINE = 4
        }
        /// <summary>
        /// Counts StopCookingTime calls not yet matched by a RunCookingTime call; the count is
        /// shared by all callers.
        /// </summary>
        private static int COOKING_TIME_STOPED_COUNT = 0;
        /// <summary>
        /// Either 0 while any stop is outstanding or 1 otherwise; read by IsRunCookintTime and
        /// GetCookingTimeScale.
        /// </summary>
        private static float COOKING_TIME_RATE = 1.0f;

        private static readonly string SNS_TEXT_KEY = "POSTING_7_SUKUEAENIKKUSUGARYORIOTSUKURUSONONAMOMESHIKUEZENSEKAIRANKINGUDEKISOIAERUGURUMEAKUSHONRYORIGEMUJIBUNNORYORIPUREIODOGADEJIMANSHICHAORYORIOKIWAMETEKOREKU";
        private static readonly string SNS_URL = "http://www.publisher.example/meshiquest/en/";

        private static readonly string COMMON_ERROR_TITLE = "SHOP_24_ERA";
        private static readonly string COMMON_CONNECTION_ERROR_TITLE = "COMMON_42_TSUSHINERA";
        private static readonly string COMMON_ERROR = "ERROR_2_TSUSHINERAGAHASSEISHIMASHITATSUSHINKANKYONOYOITOKORODESAIDOSETSUZOKUOTAMESHITEMITEKUDASAI";
        private static readonly string COMMON_RETRY_ERROR = "COMMON_43_TSUSHINDEERAGAHASSEISHIMASHITARITORAIOKONAIMASUKAIIEOSUTOTAITORUNIMODORIMASU";
        private static readonly string COMMON_TITLE_ERROR = "ERROR_21_TAITORUNIMODORIMASU";
        private static readonly string COMMON_OFFLINE_MODE_ERROR = "ERROR_33_GENZAIOFURAIMMODODEDOSASHITEIRUTAMEKONOKINOUORIYOSURUKOTOGADEKIMASENTAITORUNIMODORIMASUKA";

        private static readonly string ALWAYS_FINISH_ACTIVITIES = "always_finish_activities";

        /// <summary>
        /// These getters return the constants as they are, without the Utils.GetLocalizationString
        /// lookup that GetSnsText and GetMailBoxReceivedErrorMassage apply.
        /// </summary>
        public static string GetCommonErrorTitle()
        {
            return COMMON_ERROR_TITLE;
        }

        public static string GetCommonConnectionErrorTitle()
        {
            return COMMON_CONNECTION_ERROR_TITLE;
        }

        public static string GetCommonErrorMessage()
        {
            return COMMON_ERROR;
        }

        public static string GetRetryErrorMessage()
        {
            return COMMON_RETRY_ERROR;
        }

        public static string GetTitleErrorMessage()
        {
            return COMMON_TITLE_ERROR;
        }

        public static string GetOfflineModeErrorMessage()
        {
            return COMMON_OFFLINE_MODE_ERROR;
        }

        /// <summary>
        /// シェアFacebook失敗エラーメッセージ
        /// </summary>
        /// <param name="errorType"></param>
        /// <returns></returns>
        public static string GetShareFacebookErrorMessage(SocialShare.ErrorType errorType)
        {
            // Only NotFound has a message; every other error type yields String.Empty, as in the
            // Twitter and LINE variants below.
            switch (errorType)
            {
                case SocialShare.ErrorType.NotFound:
                    return "SNS6_FACEBOOKAPURIGAINSUTORUSARETEINAITAMETOKODEKIMASEN";
            }
            return String.Empty;
        }

        /// <summary>
        /// シェアTwitter失敗エラーメッセージ
        /// </summary>
        /// <param name="errorType"></param>
        /// <returns></returns>
        public static string GetShareTwitterErrorMessage(SocialShare.ErrorType errorType)
        {
            switch (errorType)
            {
                case SocialShare.ErrorType.NotFound:
                    return "SNS7_KOSHIKITWITTERAPURIGAINSUTORUSARETEINAITAMETOKODEKIMASEN";
            }
            return String.Empty;
        }

        /// <summary>
        /// シェアLine失敗エラーメッセージ
        /// </summary>
        /// <param name="errorType"></param>
        /// <returns></returns>
        public static string GetShareLineErrorMessage(SocialShare.ErrorType errorType)
        {
            switch (errorType)
            {
                case SocialShare.ErrorType.NotFound:
                    return "SNS8_LINEAPURIGAINSUTORUSARETEINAITAMETOKODEKIMASEN";
            }
            return String.Empty;
        }

        /// <summary>
        /// プレゼントボックスがいっぱいだった時のメッセージ
        /// </summary>
        /// <returns></returns>
        public static string GetMailBoxReceivedErrorMassage()
        {
            return Utils.GetLocalizationString("MAIL_8_SEIGENOKOERUTAMEUKETOREMASEN");
        }

        /// <summary>
        /// 調理中に差分を計算しないようにする
        /// </summary>
        public static void StopCookingTime()
        {
            // Each stop adds one level, so two StopCookingTime calls need two RunCookingTime calls
            // before the rate returns to 1.
            COOKING_TIME_STOPED_COUNT ++;
            COOKING_TIME_RATE = 0;
        }

        /// <summary>
        /// 調理再開して時間を反映する
        /// </summary>
        public static void RunCookingTime()
        {
            COOKING_TIME_STOPED_COUNT --;

            // The clamp leaves an unmatched extra Run at a count of 0 instead of going negative,
            // so the next Stop still pauses.
            if(COOKING_TIME_STOPED_COUNT <= 0)
            {
                COOKING_TIME_STOPED_COUNT = 0;
                COOKING_TIME_RATE = 1;
            }
        }

        public static bool IsRunCookintTime()
        {
            return COOKING_TIME_RATE > 0;
        }

        public static float GetCookingTimeScale()
        {
            return COOKING_TIME_RATE;
        }

        public static System.Object AttachDatabaseParams(DataRow data, Type t)
        {
            FieldInfo[] info = t.GetFields();
            // Creates the instance through the type's parameterless constructor, which the type
            // must therefore have.
            System.Object obj = t.InvokeMember(null, BindingFlags.CreateInstance, null, null, null);
            foreach (FieldInfo s in info)
            {
            
                // Each public field is looked up in the row by its exact name, so the row is
                // expected to carry a column for every field.
                System.Object value = data[s.Name];

                if (value != null && value.GetType() == typeof(string))
                {
                    // String values are URL-unescaped, the reverse of the escaping
                    // GamePrefs.SetString applies before saving.
                    value = WWW.UnEscapeURL((string)value);
                }
                t.InvokeMember(s.Name, BindingFlags.SetField, null, obj, new object[] { value });
                
            }
            return obj;
        }

        public static System.Object CreateEmptyObject(Type t)
        {
            return t.InvokeMember(null, BindingFlags.CreateInstance, null, null, null);
        }

        /// <summary>
        /// iTweenで指定オブジェクトを距離による移動時間、線形補間で移動
        /// </summary>
        /// <param name="go">移動させるオブジェクト</param>
        /// <param name="pos">移動座標</param>
        public static void MoveToWithLinear(UnityEngine.GameObject go, float time, Vector3 pos, string callbackStr = "", GameObject callbackTarget = null, float delay = 0f)
        {
            // Only x and y go into the tween arguments, so iTween leaves the z position unchanged.
            Hashtable args = new Hashtable();
            args.Add("x", pos.x);
            args.Add("y", pos.y);

            args.Add("easeType", "linear");
            args.Add("time", time);
            args.Add("delay", delay);

            // The completion callback is registered only when both a method name and a target are
            // given; either one alone is ignored.
            if(callbackStr.Length > 0 && callbackTarget != null)
            {
                args.Add("oncomplete", callbackStr);
                args.Add("oncompletetarget", callbackTarget);
            }

            // Running tweens on go are stopped first, so a new move replaces an earlier one rather
            // than running alongside it.
            iTween.Stop(go);
            iTween.MoveTo(go, args);
        }

        /// <summary>
        /// iTweenで指定オブジェクトを距離による移動時間、線形補間で移動
        /// </summary>
        /// <param name="go">移動させるオブジェクト</param>
        /// <param name="pos">移動座標</param>
        public static void MoveByWithLinear(UnityEngine.GameObject go, float time, Vector3 pos, string callbackStr = "", GameObject callbackTarget = null, float delay = 0f)
        {
            Hashtable args = new Hashtable();
            args.Add("x", pos.x);
            args.Add("y", pos.y);
            args.Add("easeType", "linear");
            args.Add("time", time);
            args.Add("delay", delay);
            if (!string.IsNullOrEmpty(callbackStr) && callbackTarget != null)
            {
                args.Add("oncomplete", callbackStr);
                args.Add("oncompletetarget", callbackTarget);
            }
            // Moves relative to the current position and, unlike MoveToWithLinear, does not stop
            // tweens already running on go.
            iTween.MoveBy(go, args);
        }

        /// <summary>
        /// カメラパラメーターを解像度に合わせて調整する
        /// </summary>
        public static void AdjustCameraParam()
        {
            Camera camera = Camera.main;
            if(camera == null)
            {
                return;
            }
            ResolutionTable.Table table = GetResolutionTable();
            camera.orthographicSize = table.cameraSize;
            // Keeps the camera's z and takes x and y from the chosen preset.
            camera.transform.position = new Vector3(table.cameraPositionX, table.cameraPositionY, camera.transform.position.z);
        }

        /// <summary>
        /// 解像度テーブルを取得
        /// </summary>
        /// <returns>解像度テーブル</returns>
        public static ResolutionTable.Table GetResolutionTable()
        {
            // The ratio is height over width. Because the table's rates are below 1, a 1920x1080
            // screen gives 0.5625 and matches the first entry exactly.
            float rate = (float)Screen.height / (float)Screen.width;
            float diff = float.MaxValue;
            var result = new ResolutionTable.Table();
            foreach(ResolutionTable.Table table in ResolutionTable.RESOLUTION_TABLE)
            {
                float val = Math.Abs(table.rate - rate);
                // The strict comparison keeps the earlier entry on ties.
                if(val < diff)
                {
                    diff = val;
                    result = table;
                }
            }
            return result;
        }

        /// <summary>
        /// 画面サイズを取得
        /// </summary>
        /// <returns>画面サイズ</returns>
        public static Vector2 GetScreenSize()
        {
            var result = new Vector2();

            Camera camera = Camera.main;
            if(camera == null)
            {
                // Without a main camera, both sizes stay zero.
                return result;
            }

            // カメラの縦幅を設定する
            result.y = camera.orthographicSize * 2.0f;

            // 縦幅から横幅を算出する
            float rate = (float)Screen.width / (float)Screen.height;
            // For example, an orthographic size of 320 on a 1920x1080 screen gives a height of 640
            // and a width of about 640 × 1.778 ≈ 1137.8 world units.
            result.x = result.y * rate;

            return result;
        }

        public static string ToString(byte[] data)
        {
            // UTF-8 decoding replaces invalid byte sequences with a replacement character instead
            // of throwing.
            return System.Text.Encoding.UTF8.GetString(data);
        }

        public static byte[] ToBytes(string str)
        {
            return System.Text.Encoding.UTF8.GetBytes(str);
        }

        public static string GetShareBonusKey(GameUtils.SNSType snsType)
        {
            // Casts the enum to its int value, so GetShareBonusKey(SNSType.TWITTER) and
            // GetShareBonusKey(3) give the same key.
            return GetShareBonusKey((int)snsType);
        }

        public static string GetShareBonusKey(int snsType)
        {
            return "share_bonus_" + Utils.ZeroPadding(snsType, 2);
        }

        public static string GetScreenShotPath()
        {
            // Always the same file name under the persistent data path.
            return UnityUtils.GetPersistentDataPath() + "/screenshot.png";
        }

        public static string GetSnsText()
        {
            return Core.Utils.GetLocalizationString(SNS_TEXT_KEY);
        }

        public static string GetSnsUrl()
        {
            return SNS_URL;
        }

        public static string GetDeviceType()
        {
            return "2";
        }

        public static string GetSupportKeyword(string tagName)
        {
            // MD5 of a fixed prefix joined with tagName, so equal tag names always give the same
            // keyword.
            return Utils.MD5("SUPPORT_SALT_PLACEHOLDER" + tagName);
        }

        public static void RequestReview()
        {
            NativeReviewRequest.RequestReview();
        }

        public static ulong GetStorageFreeSpace()
        {
            AndroidJavaObject statFs = new AndroidJavaObject("android.os.StatFs", Application.temporaryCachePath);
            int avaliable_blocks = statFs.Call<int>("getAvailableBlocks");
            int block_size = statFs.Call<int>("getBlockSize");
            // Both factors are widened to ulong before multiplying; 2,000,000 blocks of 4096 bytes
            // is 8,192,000,000, which would overflow int.
            ulong available_size = (ulong)avaliable_blocks * (ulong)block_size;
            return available_size;
        }

        public static bool IsAlwaysFinishActivities()
        {
            using (var up = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
                AndroidJavaObject activity = up.GetStatic<AndroidJavaObject>("currentActivity");
                var settings = new AndroidJavaClass("android.provider.Settings$System");
                // Reads the system setting through the current activity's content resolver; a
                // missing setting yields the default 0, which is reported as false.
                int result = settings.CallStatic<int>("getInt", activity.Call<AndroidJavaObject>("getContentResolver"), ALWAYS_FINISH_ACTIVITIES, 0);
                return result != 0;
            }
        }
        /// <summary>
        /// チュートリアル用 TagをSetParentで指定した親に子供として配置する
        /// </summary>
        /// <param name="transform">ターゲットの親</param>
        /// <param name="scene">シーン</param>
        /// <param name="posX">位置X</param>
        /// <param name="posY">位置Y</param>
        public static void CreateTutorialTag(Transform transform, int scene, float posX = 0.0f, float posY = 0.0f)
        {
            // A null parent creates nothing.
            if (transform == null)
            {
                return;
            }

            string tag = "TutorialTag_" + scene;
            GameObject obj = new GameObject(tag);
            // Unity throws when assigning a tag not defined in the project, so a "TutorialTag_"
            // tag must exist for every scene number passed. The object gets that same name, and
            // its position is local to the parent with z fixed at 0.
            obj.tag = tag;
            obj.transform.SetParent(transform);
            obj.transform.localPosition = new Vector3(posX, posY, 0.0f);
        }

    }
}
