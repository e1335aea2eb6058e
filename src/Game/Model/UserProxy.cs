/*
 * Keeps the player's profile, shop progress, upgrades, trophies, achievements, mails and play
 * logs, along with the server calls that change them. It holds value objects in memory that mirror
 * rows in the local database, which it reads and writes through LocalDataBuilder. Most server
 * calls go through the inherited Load helpers with a completion delegate and an error delegate;
 * completions parse the response with ParseVO, change m_user or a cached VO, and write the change
 * back through UpdateUserDB or an UpdateData call. Reload fills m_user and the shop dictionaries,
 * loading the user first because the shop code reads the user's level. Upgrades, trophies and
 * achievements are cached per shop or per type and built on first access. RecoveryData rebuilds
 * local tables from the repair endpoints in a fixed order, and RecoveryDataAfterLoadMaster
 * finishes that repair once masters are available.
 */
using UnityEngine;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using Core;
using Game.VO;
using static Game.VO.ResponseDataElements;
using static Game.VO.FacebookResponseDataElements;
using UnityEngine.Networking;
using LitJson;
using static Game.Common.Definitions;
using Game.Lib;
using Facebook.Unity;

namespace Game.Model
{
	/// <summary>
	/// ユーザー情報やユーザー進行状況の管理
	/// </summary>
	public class UserProxy : BaseProxy
	{
        private static readonly int SEND_STAGE_LOG_MAX_NUM = 100;

        /// <summary>
        /// GamePrefs key whose true value means the repair download finished but
        /// RecoveryDataAfterLoadMaster has not yet run. RecoveryData sets it and
        /// CompleteRepairAllProcesses clears it.
        /// </summary>
        private string REPAIRED = "UserProxy.REPAIRED";

        /// <summary>
        /// Set by every repair error handler. RecoveryData resets it at the start and tests it
        /// after each step, so one failed endpoint stops all later steps.
        /// </summary>
        private bool m_isRepairError = false;

        /// <summary>
        /// Shop progress rows rebuilt from /api/repairs/shops, keyed by shop code. The shop-level
        /// step adds star totals into these entries and only then saves them to the database.
        /// </summary>
        private Dictionary<int, ShopProgressVO.Data> m_recoveryShops = new Dictionary<int, ShopProgressVO.Data>();

        /// <summary>
        /// Current player, null until LoadUser or CreateUser runs. Many methods here dereference it
        /// without a check, so they assume Reload or LoadUser has already run.
        /// </summary>
        private UserVO m_user;
        /// <summary>
        /// One ShopProgressVO per shop code, filled by AttachShopProgressData. GetShopProgress
        /// returns null for codes that are not in it.
        /// </summary>
        private Dictionary<int, ShopProgressVO> m_shopProgresses = new Dictionary<int, ShopProgressVO>();
        /// <summary>
        /// Per shop code, one ShopLevelProgressVO per stored level. CreateShopLevelProgresses
        /// replaces each shop's list as a whole.
        /// </summary>
        private Dictionary<int, List<ShopLevelProgressVO>> m_shopLevelProgresses = new Dictionary<int, List<ShopLevelProgressVO>>();
        private LocalDataBuilder m_localDataBuilder;
        private RootProxy m_rootProxy;
        private MasterProxy m_masterProxy;
        private List<FriendVO> m_friends = new List<FriendVO>();
        /// <summary>
        /// Caches of interior, food and cookware upgrades per shop code, filled on first access.
        /// CreateInteriorVO, CreateFoodVO and CreateCookwareVO load them from the database, and the
        /// CreateUseble methods append new entries. The Upgrade* and CreateRelease* methods index
        /// these dictionaries directly, so the shop's entry must already exist before they run.
        /// </summary>
        private Dictionary<int, List<InteriorVO>> m_interiorDatas = new Dictionary<int, List<InteriorVO>>();
        private Dictionary<int, List<KitchenVO>> m_foodDatas = new Dictionary<int, List<KitchenVO>>();
        private Dictionary<int, List<KitchenVO>> m_cookwareDatas = new Dictionary<int, List<KitchenVO>>();
        private FortuneVO m_fortuneVO;
        private UserInfoVO m_userInfoVO;
        /// <summary>
        /// Null means not loaded yet. GetAchievements loads it on first use.
        /// </summary>
        private List<AchievementVO> m_achievements;
        /// <summary>
        /// Trophies keyed by trophy type. Null means not loaded yet, and the getters call
        /// LoadTrophys on first use.
        /// </summary>
        private Dictionary<int, List<TrophyVO>> m_trophys;
        /// <summary>
        /// Cat trophies first seen in the latest RespondedTrophy call. ClearNewTrophys resets their
        /// new flag before the list is refilled.
        /// </summary>
        private List<TrophyVO> m_newTrophys = new List<TrophyVO>();
        private Dictionary<int, List<CatVO>> m_cats = new Dictionary<int, List<CatVO>>();
        private List<ShopIconVO> m_shopIcons = new List<ShopIconVO>();
        private List<MedalVO> m_medals = new List<MedalVO>();
        /// <summary>
        /// Replaced in the constructor by the language matching the device's system language.
        /// GetOwnLanguage falls back to it when the user has no usable stored language.
        /// </summary>
        private LanguageMasterVO.LANGUAGE m_defaultLanguage = LanguageMasterVO.LANGUAGE.JAPANESE;
        private object m_loadDataLock = new object();
        private GalleryProxy m_galleryProxy;
        private AdvertisementMasterVO m_advertisementMaster;
        /// <summary>
        /// These two flags, together with the callback list and its lock, let
        /// RunLoadShopProgressDatas run one load at a time and notify every caller that asked
        /// during that load.
        /// </summary>
        private bool m_loadingShopProgresses;
        private bool m_loadedShopProgresses;
        private List<System.Action> m_loadShopProgressDatasCallbacks = new List<System.Action>();
        private object m_loadShopProgressDatasCallbacksLock = new object();
        private BingoVO m_bingo;

        /// <summary>
        /// Coroutine that rebuilds local data from the repair endpoints. m_user must already exist,
        /// because CheckUser reads its UUID and writes the server's id back into it. The steps run
        /// in this order: user, shops, shop levels, extra levels, upgrades, trophies, achievements,
        /// then tutorials. Each step ends the repair through error when its handler has set
        /// m_isRepairError. Shops must come before shop levels, because the level step adds star
        /// totals into m_recoveryShops. On success the REPAIRED flag is set, so
        /// RecoveryDataAfterLoadMaster can finish the job later.
        /// </summary>
        public IEnumerator RecoveryData(Callback finished, Callback error) {
            m_isRepairError = false;
            yield return StartCoroutine(CheckUser(null, null, false));

            // CheckUser stores the server's id in m_user. An id of 0 or less stops the repair
            // before any data is requested.
            if (m_user.GetId() <= 0) {
                SafePerform(error);
                yield break;
            }

            yield return StartCoroutine(LoadUserData());

            if (m_isRepairError) {
                SafePerform(error);
                yield break;
            }

            yield return StartCoroutine(LoadShopData());

            if (m_isRepairError) {
                SafePerform(error);
                yield break;
            }

            yield return StartCoroutine(LoadShopLevelData());

			if (m_isRepairError)
			{
				SafePerform (error);
				yield break;
			}

			yield return StartCoroutine (LoadShopExtra());

			if (m_isRepairError)
			{
				SafePerform (error);
				yield break;
			}

            yield return StartCoroutine(LoadUpgradeData());

            if (m_isRepairError) {
                SafePerform(error);
                yield break;
            }

            yield return StartCoroutine(LoadTrophyData());

            if (m_isRepairError) {
                SafePerform(error);
                yield break;
            }

            yield return StartCoroutine(LoadAchievementData());

            if (m_isRepairError) {
                SafePerform(error);
                yield break;
            }

            yield return StartCoroutine(LoadTutorialData());

            if (m_isRepairError) {
                SafePerform(error);
                yield break;
            }

            // Marks the download half as done. IsRepaired reports true until
            // RecoveryDataAfterLoadMaster clears the flag.
            GamePrefs.SetBool(REPAIRED, true);
			SafePerform (finished);
        }

        /// <summary>
        /// True between a successful RecoveryData and the next RecoveryDataAfterLoadMaster.
        /// Defaults to false when the key was never written.
        /// </summary>
        public bool IsRepaired() {
            return GamePrefs.GetBool(REPAIRED, false);
        }

        private void CompleteRepairAllProcesses()
        {
            GamePrefs.SetBool(REPAIRED, false);
        }

        /// <summary>
        /// Yielding on LoadWithCoroutine lets RecoveryData wait until the completion or error
        /// delegate has run before it tests m_isRepairError. The other repair steps follow the same
        /// pattern.
        /// </summary>
        private IEnumerator LoadUserData() {
            yield return StartCoroutine(LoadWithCoroutine("/api/repairs/user",
                    new onComplete(RecoveryUserDataLoaded),
                    new onError(RecoveryUserDataError), 0, false));
        }

        /// <summary>
        /// Copies the server's user fields into a new UserVO.Data, renaming fields where the two
        /// schemas differ: user_exp becomes exp, user_rank becomes level and facebook_id becomes
        /// fb_id. It then saves the data locally and replaces m_user. Nothing is saved when m_user
        /// is null.
        /// </summary>
        private void RecoveryUserDataLoaded(byte[] bytes) {
            Game.VO.UserDataRecoveryVO.UserResponse r = ParseVO<Game.VO.UserDataRecoveryVO.UserResponse>(bytes);

            if (m_user == null) return;

            Game.VO.UserDataRecoveryVO.UserData d = r.user;
            UserVO.Data data = new UserVO.Data();

            data.coin = d.coin;
            data.constellation = d.constellation;
            data.country = d.country;
            data.exp = d.user_exp;
            data.fb_id = d.facebook_id;
            data.fb_profile_image = d.facebook_profile_image;
            data.free_gem = d.free_gem;
            data.language = d.language;
            data.level = d.user_rank;
            data.name = d.name;
            data.paid_gem = d.paid_gem;
            data.uuid = d.uuid;

            // The id and uuid come from the current m_user, overwriting the uuid copied from the
            // response just above, so the device's local identity is kept.
            data.id = m_user.GetId();
            data.uuid = m_user.GetUUID();
            data.favorite_food = d.favorite_food;
            data.favorite_animal = d.favorite_animal;
            data.tag_name = d.tag_name;

            // Saved before m_user is replaced; the new UserVO is built from the same data object.
            m_localDataBuilder.SaveData(data);

            m_user = new UserVO(data);
        }

        private void RecoveryUserDataError(UnityWebRequest www) {
            m_isRepairError = true;
        }

        private IEnumerator LoadShopData() {
            yield return StartCoroutine(LoadWithCoroutine("/api/repairs/shops",
                    new onComplete(RecoveryShopDataLoaded),
                    new onError(RecoveryShopDataError), 0, false));
        }

        /// <summary>
        /// For each recovered shop, first makes sure empty rows exist for levels 1 to 41, so the
        /// later level and extra-level saves have rows to fill. Then it records the shop's progress
        /// in m_recoveryShops for the next step.
        /// </summary>
        private void RecoveryShopDataLoaded(byte[] bytes) {
            Game.VO.UserDataRecoveryVO.ShopResponse r = ParseVO<Game.VO.UserDataRecoveryVO.ShopResponse>(bytes);

            foreach (Game.VO.UserDataRecoveryVO.ShopData data in r.shops) {
                int shopCode = data.shop_code;

                SaveShopLevelProgresses(shopCode);
                RecoveryShop(data);
            }
        }

        /// <summary>
        /// The shop is created open. kitchen_progress is the sum of the cookware and foodstuff
        /// upgrade counts, so 3 cookware and 4 foodstuff upgrades give 7. Dictionary.Add throws on
        /// a key that is already present, so each shop code can be added only once during the life
        /// of this proxy.
        /// </summary>
        private void RecoveryShop(Game.VO.UserDataRecoveryVO.ShopData shopData) {
            int shopCode = shopData.shop_code;
            ShopProgressVO.Data shopInfo = new ShopProgressVO.Data(true, shopCode);

            shopInfo.kitchen_progress = shopData.cookware_upgrade_count + shopData.foodstuff_upgrade_count;
            shopInfo.upgrade_progress = shopData.interior_upgrade_count;
            shopInfo.highest_cleard_level = shopData.max_level;
            shopInfo.bonus_item_num = shopData.bonus_count;
            m_recoveryShops.Add(shopCode, shopInfo);
        }

        private void RecoveryShopDataError(UnityWebRequest www) {
            m_isRepairError = true;
        }

        private IEnumerator LoadShopLevelData() {
            yield return StartCoroutine(LoadWithCoroutine("/api/repairs/shop_levels",
                    new onComplete(RecoveryShopLevelDataLoaded),
                    new onError(RecoveryShopLevelDataError), 0, false));
        }

        /// <summary>
        /// Saves one level row per entry. For each entry it also adds that level's earned stars to
        /// the matching shop in m_recoveryShops, so a shop's clear_star_num becomes the sum over
        /// its levels: levels with 3, 2 and 1 stars give 6. Levels of shops that the shop step did
        /// not collect add nothing. The shop rows are saved only here, after the sums, which is why
        /// this step follows LoadShopData. A null shop_levels list returns before that save as
        /// well.
        /// </summary>
        private void RecoveryShopLevelDataLoaded(byte[] bytes) {
            Game.VO.UserDataRecoveryVO.ShopLevelResponse r = ParseVO<Game.VO.UserDataRecoveryVO.ShopLevelResponse>(bytes);

            if (r.shop_levels == null) return;
            List<ShopLevelProgressVO.Data> saveData = new List<ShopLevelProgressVO.Data>();

            foreach (Game.VO.UserDataRecoveryVO.ShopLevelData d in r.shop_levels) {
                ShopLevelProgressVO.Data data = new ShopLevelProgressVO.Data(d.shop_code, d.level);

                data.shop_code = d.shop_code;
                data.level = d.level;
                data.coin = d.max_earnings;
                data.score = d.score;
                data.movie_path = d.movie_url;
                data.star_num = d.earnings_stars;
                data.perfect_count = d.perfect_count;
                data.combo_count = d.combo_count;
                saveData.Add(data);

                // 獲得星数計算
                ShopProgressVO.Data shopProgress;

                // Storing the value back under the same key keeps the summed stars in the map
                // whether the Data type is a class or a struct.
                if (m_recoveryShops.TryGetValue(d.shop_code, out shopProgress))
                {
                    shopProgress.clear_star_num += data.star_num;
                    m_recoveryShops[d.shop_code] = shopProgress;
                }
            }

            // Level rows go in one batch before the shop rows, which now carry their star totals.
            m_localDataBuilder.SaveDatas(saveData.ToArray());

            foreach (KeyValuePair<int, ShopProgressVO.Data> pair in m_recoveryShops)
            {
                m_localDataBuilder.SaveData(pair.Value);
            }
        }

        private void RecoveryShopLevelDataError(UnityWebRequest www) {
            m_isRepairError = true;
        }

		private IEnumerator LoadShopExtra()
		{
			yield return StartCoroutine (LoadWithCoroutine ("/api/repairs/shop_extra_levels",
				new onComplete (RecoveryShopExtraDataLoaded),
				new onError (RecoveryShopExtraDataError), 0, false));
		}

		/// <summary>
		/// Extra-level results go on each shop's level 41 row, the row SaveShopLevelProgresses
		/// created. CreateShopLevelProgress later resolves level 41 as extra level 1. Only score,
		/// perfect count and combo count are restored.
		/// </summary>
		private void RecoveryShopExtraDataLoaded(byte[] bytes) {
			Game.VO.UserDataRecoveryVO.ShopExtralResponse r = ParseVO<Game.VO.UserDataRecoveryVO.ShopExtralResponse>(bytes);

			if (r.shop_extra_levels == null) return;
			List<ShopLevelProgressVO.Data> saveData = new List<ShopLevelProgressVO.Data>();

			foreach (Game.VO.UserDataRecoveryVO.ShopExtraData d in r.shop_extra_levels) {
				ShopLevelProgressVO.Data data = new ShopLevelProgressVO.Data(d.shop_code, 41);

				data.score = d.score;
				data.perfect_count = d.perfect_count;
				data.combo_count = d.combo_count;
				saveData.Add(data);
			}

			m_localDataBuilder.SaveDatas(saveData.ToArray());
		}

		private void RecoveryShopExtraDataError(UnityWebRequest www) {
			m_isRepairError = true;
		}

        private IEnumerator LoadTrophyData() {
            yield return StartCoroutine(LoadWithCoroutine("/api/repairs/trophies",
                    new onComplete(RecoveryTrophyDataLoaded),
                    new onError(RecoveryTrophyDataError), 0, false));
        }

        /// <summary>
        /// Maps the repair fields to TrophyVO.Data (trophy_code to code, trophy_type to type,
        /// acquired_utime to acquired_at) and saves them in one batch. A null list saves nothing
        /// and does not count as an error.
        /// </summary>
        private void RecoveryTrophyDataLoaded(byte[] bytes) {
            Game.VO.UserDataRecoveryVO.TrophyResponse r = ParseVO<Game.VO.UserDataRecoveryVO.TrophyResponse>(bytes);

            if (r.trophies == null) return;
            List<TrophyVO.Data> saveData = new List<TrophyVO.Data>();

            foreach (Game.VO.UserDataRecoveryVO.TrophyData d in r.trophies) {
                TrophyVO.Data data = new TrophyVO.Data();

                data.code = d.trophy_code;
                data.type = d.trophy_type;
                data.acquired_at = d.acquired_utime;
                saveData.Add(data);
            }

            m_localDataBuilder.SaveDatas(saveData.ToArray());
        }

        private void RecoveryTrophyDataError(UnityWebRequest www) {
            m_isRepairError = true;
        }

        private IEnumerator LoadAchievementData() {
            yield return StartCoroutine(LoadWithCoroutine("/api/repairs/achievements",
                    new onComplete(RecoveryAchievementDataLoaded),
                    new onError(RecoveryAchievementDataError), 0, false));
        }

        /// <summary>
        /// Restores each achievement's code and progress count. achieved_utime is narrowed to int
        /// and stored in received. A null list saves nothing.
        /// </summary>
        private void RecoveryAchievementDataLoaded(byte[] bytes) {
            Game.VO.UserDataRecoveryVO.AchievementResponse r = ParseVO<Game.VO.UserDataRecoveryVO.AchievementResponse>(bytes);

            if (r.achievements == null) return;
            List<AchievementVO.Data> saveData = new List<AchievementVO.Data>();

            foreach (Game.VO.UserDataRecoveryVO.AchievementData d in r.achievements) {
                AchievementVO.Data data = new AchievementVO.Data();

                data.code = d.achievement_code;
                data.progress_count = d.progress_count;
                data.received = (int)d.achieved_utime;
                saveData.Add(data);
            }

            m_localDataBuilder.SaveDatas(saveData.ToArray());
        }

        private void RecoveryAchievementDataError(UnityWebRequest www) {
            m_isRepairError = true;
        }

        private IEnumerator LoadUpgradeData() {
            yield return StartCoroutine(LoadWithCoroutine("/api/repairs/shop_upgrades",
                    new onComplete(RecoveryUpgradeDataLoaded), 
                    new onError(RecoveryUpgradeDataError), 0, false));
        }

        /// <summary>
        /// Sorts each repaired upgrade into one of three tables by upgrade_type: 3 goes to
        /// interiors, 2 to cookware, and any other value to foods. The current server time comes
        /// from the X_APP_TIME preference. If that value is missing or is not a number, TryParse
        /// leaves serverTime at 0, so every interior with a positive completion time is treated as
        /// still under construction.
        /// </summary>
        private void RecoveryUpgradeDataLoaded(byte[] bytes) {
            Game.VO.UserDataRecoveryVO.UpgradeResponse r = ParseVO<Game.VO.UserDataRecoveryVO.UpgradeResponse>(bytes);
            if (r.shop_upgrades == null) return;

            List<InteriorVO.Data> interiors = new List<InteriorVO.Data>();
            List<KitchenVO.Data> cookwares = new List<KitchenVO.Data>();
            List<KitchenVO.Data> foods = new List<KitchenVO.Data>();
            long serverTime;

            long.TryParse(GamePrefs.GetString(X_APP_TIME, "0"), out serverTime);

            foreach (Game.VO.UserDataRecoveryVO.UpgradeData d in r.shop_upgrades) {
                if (d.upgrade_type == 3) {
                    interiors.Add(SaveInteriorUpgrade(d, serverTime));
                }
                else if (d.upgrade_type == 2) {
                    cookwares.Add(SaveKitchenUpgrade(d));

                } else {
                    foods.Add(SaveKitchenUpgrade(d));

                }
            }

            // Interiors use the builder's default table for their type, while cookware and food
            // rows name their tables explicitly.
            m_localDataBuilder.SaveDatas(interiors.ToArray());
            m_localDataBuilder.SaveDatas(cookwares.ToArray(), LocalDataBuilder.COOKWARE_TABLE_NAME);
            m_localDataBuilder.SaveDatas(foods.ToArray(), LocalDataBuilder.UPGRADE_FOOD_TABLE_NAME);
        }

        /// <summary>
        /// Kitchen rows are restored as finished at the server's grade, with is_construction 0,
        /// whatever their completion time. upgrade_id becomes the row's type.
        /// </summary>
        private KitchenVO.Data SaveKitchenUpgrade(Game.VO.UserDataRecoveryVO.UpgradeData response) {
            KitchenVO.Data data = new KitchenVO.Data();

            data.on_upgraded_at = response.complete_utime;
            data.level = response.grade;
            data.is_construction = 0;
            data.shop_code = response.shop_code;
            data.type = response.upgrade_id;

            return data;
        }

        /// <summary>
        /// An interior whose completion time is still later than serverTime is restored as under
        /// construction, one grade below the server's grade. With serverTime 1000, grade 3 and
        /// complete_utime 1200, the row gets level 2, is_construction 1 and on_upgraded_at 1200.
        /// With complete_utime 900 it gets level 3, is_construction 0 and on_upgraded_at 0.
        /// upgrade_id becomes the interior's position.
        /// </summary>
        private InteriorVO.Data SaveInteriorUpgrade(Game.VO.UserDataRecoveryVO.UpgradeData response, long serverTime) {
            bool onUpgrade = (response.complete_utime > serverTime);
            int completeGrade = response.grade - (onUpgrade ? 1 : 0);
            InteriorVO.Data data = new InteriorVO.Data() {
                on_upgraded_at = onUpgrade ? response.complete_utime : 0,
                    level = completeGrade,
                    is_construction = (onUpgrade ? 1 : 0),
                    shop_code = response.shop_code,
                    position = response.upgrade_id
            };

            return data;
        }

        private void RecoveryUpgradeDataError(UnityWebRequest www) {
            m_isRepairError = true;
        }

        /// <summary>
        /// Runs both tutorial downloads in turn, even when the first one fails. It then asks the
        /// tutorial proxy, if there is one, to reload its cleared codes from the preferences just
        /// written.
        /// </summary>
        private IEnumerator LoadTutorialData() {
            yield return StartCoroutine(LoadWithCoroutine("/api/repairs/tutorials", 
                new onComplete(RecoveryTutorialDataLoaded), 
                new onError(RecoveryTutorialDataError), 0, false));

            yield return StartCoroutine(LoadWithCoroutine("/api/repairs/stage_tutorials", 
                new onComplete(RecoveryStageTutorialDataLoaded), 
                new onError(RecoveryStageTutorialDataError), 0, false));

            var proxy = m_rootProxy.GetTutorialProxy();

            if (proxy != null)
            {
                proxy.ReloadClearedCodes();
            }
        }

        /// <summary>
        /// Splits a comma-separated list such as "1,4,9" into ints, stores it under
        /// CLEARED_TUTORIAL_CODES and sets the updated flag to false. A null or empty list leaves
        /// the earlier preferences untouched. int.Parse throws on any item that is not an integer,
        /// including the empty item produced by a trailing comma.
        /// </summary>
        private void RecoveryTutorialDataLoaded(byte[] bytes) {
            Game.VO.UserDataRecoveryVO.TutorialResponse r = ParseVO<Game.VO.UserDataRecoveryVO.TutorialResponse>(bytes);

            if (string.IsNullOrEmpty(r.tutorial.cleared_codes)) return;

            List<int> clearedCodeList = new List<int>();
            string[] clearedCodes = r.tutorial.cleared_codes.Split(',');

            foreach (string code in clearedCodes) {
                clearedCodeList.Add(int.Parse(code));
            }

            GamePrefs.SetIntArray("CLEARED_TUTORIAL_CODES", clearedCodeList.ToArray());
			GamePrefs.SetBool ("UPDATED_CLEARED_TUTORIAL", false);
        }

        /// <summary>
        /// Same parsing for stage tutorials, written to STAGE_CLEARED_TUTORIAL_CODES and to its own
        /// updated flag.
        /// </summary>
        private void RecoveryStageTutorialDataLoaded(byte[] bytes) {
			Game.VO.UserDataRecoveryVO.StageTutorialResponse r = ParseVO<Game.VO.UserDataRecoveryVO.StageTutorialResponse>(bytes);

			if (string.IsNullOrEmpty(r.stage_tutorial.cleared_codes)) return;

			List<int> clearedCodeList = new List<int>();
			string[] clearedCodes = r.stage_tutorial.cleared_codes.Split(',');

			foreach (string code in clearedCodes) {
				clearedCodeList.Add(int.Parse(code));
			}

			GamePrefs.SetIntArray("STAGE_CLEARED_TUTORIAL_CODES", clearedCodeList.ToArray());
			GamePrefs.SetBool ("UPDATED_CLEARED_STAGE_TUTORIAL", false);
        }

        private void RecoveryTutorialDataLoaded(byte[] bytes, string key) {

        }

        private void RecoveryTutorialDataError(UnityWebRequest www) {
            m_isRepairError = true;
        }

		private void RecoveryStageTutorialDataError(UnityWebRequest www) {
			m_isRepairError = true;
		}

        /// <summary>
        /// Second half of the repair, run once masters are available. For each shop master it reads
        /// the stored progress row, and if at least one level is cleared it adds the level-0 foods,
        /// cookwares and interiors that this level unlocks. It then clears the REPAIRED flag.
        /// Progress is read from the database, so it reflects what RecoveryData saved.
        /// </summary>
        public void RecoveryDataAfterLoadMaster() {
            foreach (ShopMasterVO master in m_masterProxy.GetShopMasters()) {
                int shopCode = master.GetCode();
                ShopProgressVO.Data progress = GetShopProgressData(shopCode);
                int shopLevel = progress.highest_cleard_level;

                if (shopLevel > 0) {
                    CreateCurrentLevelUsebleUpgrades(progress, shopCode, shopLevel);
                }
            }

            CompleteRepairAllProcesses();
        }

        private void CreateCurrentLevelUsebleUpgrades(ShopProgressVO.Data progress, int shopCode, int level) {
            CreateCurrentLevelUsebleFoods(progress, shopCode, level);
            CreateCurrentLevelUsebleCookwares(shopCode, level);
            CreateCurrentLevelUsebleInteriors(shopCode, level);
        }

        /// <summary>
        /// Considers only level-0 masters whose required clear level is at most level; with level
        /// 5, a master requiring 6 is skipped. Masters that already have a food row are not added
        /// again. If such an existing food is a bonus food, the shop's progress row is updated with
        /// is_locked_bonus set to 1. New rows are saved in one call, which is skipped when there
        /// are none.
        /// </summary>
        private void CreateCurrentLevelUsebleFoods(ShopProgressVO.Data progress, int shopCode, int level) {
            List<KitchenVO.Data> saveDatas = new List<KitchenVO.Data>();

            foreach (FoodstuffMasterVO master in m_masterProxy.GetFoodstuffs(shopCode)) {
                if (master.GetLevel() != 0 || master.GetRequireClearLevel() > level) continue;

                bool isExistRecord = IsExistFood(master);

                if (isExistRecord) {
                    if (master.IsBonus()) {
                        LocalDataBuilder.WherePair[] wheres = new LocalDataBuilder.WherePair[] {
							new LocalDataBuilder.WherePair ("shop_code", shopCode),
                        };

                        progress.is_locked_bonus = 1;
                        m_localDataBuilder.UpdateData(progress, wheres);
                    }

                    continue;
                }

                saveDatas.Add(BuildUsebleFood(master));
            }

            if (saveDatas.Count <= 0) return;

            m_localDataBuilder.SaveDatas(saveDatas.ToArray(), LocalDataBuilder.UPGRADE_FOOD_TABLE_NAME, true);
        }

        /// <summary>
        /// Adds the level-0 cookwares unlocked by level that have no row yet, keyed by shop code
        /// and base type.
        /// </summary>
        private void CreateCurrentLevelUsebleCookwares(int shopCode, int level) {
            List<KitchenVO.Data> saveDatas = new List<KitchenVO.Data>();

            foreach (CookwareMasterVO master in m_masterProxy.GetCookwares(shopCode)) {
                if (master.GetLevel() != 0 || master.GetRequireClearLevel() > level) continue;

                if (IsExistCookware(master)) continue;

                saveDatas.Add(BuildUsebleCookware(master));
            }

            if (saveDatas.Count <= 0) return;

            m_localDataBuilder.SaveDatas(saveDatas.ToArray(), LocalDataBuilder.COOKWARE_TABLE_NAME, true);
        }

        /// <summary>
        /// Adds the level-0 interiors unlocked by level that have no row yet, keyed by shop code
        /// and position.
        /// </summary>
        private void CreateCurrentLevelUsebleInteriors(int shopCode, int level) {
            List<InteriorVO.Data> saveDatas = new List<InteriorVO.Data>();

            foreach (InteriorMasterVO master in m_masterProxy.GetInteriors(shopCode)) {
                if (master.GetLevel() != 0 || master.GetRequireClearLevel() > level) continue;

                if (IsExistInterior(master)) continue;

                saveDatas.Add(BuildUsebleInterior(master));
            }

            if (saveDatas.Count <= 0) return;

            m_localDataBuilder.SaveDatas(saveDatas.ToArray(), true);
        }

		#region UserInfo

        /// <summary>
        /// A user with id 0 counts as not registered. m_user must be loaded.
        /// </summary>
        public bool IsRegistered() {
            return m_user.GetId() != 0;
        }

		/// <summary>
		/// ユーザー端末登録 (初回のみに呼ばれる)
		/// </summary>
		public void Registration(onComplete callback, onError callbackError) 
		{
			// A new GUID is generated on every call, so each call sends a different UUID. Platform
			// and system language are sent as the int values of Unity's enums.
			System.Guid uuid = System.Guid.NewGuid ();
            System.Object obj = new 
            {
                uuid = uuid.ToString (),
                device_type = (int) Application.platform,
                language = (int) Application.systemLanguage,
            };

			string url = string.Format ("http://{0}/api/registration", SERVER_HOST);
			Load (url, obj, callback, callbackError);
		}

		/// <summary>
		/// Queries the Graph API for the player's name and picture. On an error the message goes to
		/// callbackError; otherwise the call continues with GetFbFriends, which makes the final
		/// call to callback. The dictionary casts assume the response contains picture and data,
		/// and a missing key throws inside the delegate.
		/// </summary>
		public void InitializeFbInfo(onComplete callback, System.Action<string> callbackError) {

            FB.API("/me?fields=name,picture", HttpMethod.GET, delegate (IGraphResult result) {
                if (result.Error != null) {
                    callbackError(result.Error);
                    return;
                }

                Dictionary<string, object> picture = (Dictionary<string, object>) result.ResultDictionary ["picture"];
                Dictionary<string, object> data = (Dictionary<string, object>) picture ["data"];
                Dictionary<string, object> value = new Dictionary<string, object>();

                value.Add(DB_KEY_ID, m_user.GetId());

                GetFbFriends(callback, callbackError);
                return;
            });
        }

        /// <summary>
        /// Requests the friend list with id, name and picture, and reads each entry's id, name and
        /// picture url. It then calls callback with an empty byte array, so callers get no payload
        /// from this path.
        /// </summary>
        public void GetFbFriends(onComplete callback, System.Action<string> callbackError) {
            FB.API("/me/friends?fields=id,name,picture", HttpMethod.GET, delegate(IGraphResult result) {
                if (result.Error != null) {
                    callbackError(result.Error);
                    return;
                }

                List<object> friends = (List<object>) result.ResultDictionary["data"];

                foreach (Dictionary<string, object> friend in friends) {
                    string id = friend["id"].ToString();
                    Dictionary<string, object> picture = (Dictionary<string, object>) friend["picture"];
                    Dictionary<string, object> data = (Dictionary<string, object>) picture ["data"];

                    Dictionary<string, object> value = new Dictionary<string, object>();

                    value.Add(DB_KEY_FBID, id);
                    value.Add(DB_KEY_NAME, friend["name"].ToString());
                    value.Add(DB_KEY_PICT, data["url"].ToString());
                }

                callback(new byte[]{});
                return;
            });
        }

        /// <summary>
        /// Key names for friend entries. The helpers below join them, so fb_id "abc" gives
        /// "friend.abc", "friend.abc.id", "friend.abc.name" and "friend.abc.fb_picture".
        /// </summary>
        private readonly string DB_KEY_ID = "id";

        private readonly string DB_KEY_FBID = "fb_id";
        private readonly string DB_KEY_NAME = "name";
        private readonly string DB_KEY_PICT = "fb_picture";

        private string GetFriendKey(string fb_id) {
            return "friend." + fb_id;
        }

        private string GetFriendIdKey(string fb_id) {
            return GetFriendKey(fb_id) + "." + DB_KEY_ID;
        }

        private string GetFriendNameKey(string fb_id) {
            return GetFriendKey(fb_id) + "." + DB_KEY_NAME;
        }

        private string GetFriendPictKey(string fb_id) {
            return GetFriendKey(fb_id) + "." + DB_KEY_PICT;
        }

        /// <summary>
        /// Builds a map from Facebook id to UserVO from the friend table; when two rows share an
        /// fb_id, the first one is kept. If the table yields no friends, the map instead holds five
        /// default users keyed dummy0 to dummy4, so callers never receive an empty map.
        /// </summary>
        public Dictionary<string, UserVO> GetAllFriendsFromLocalDB() {
            Dictionary<string, UserVO> result = new Dictionary<string, UserVO>();

            UserVO.Data[] friends = m_localDataBuilder.LoadDatas<UserVO.Data>(LocalDataBuilder.FRIEND_TABLE_NAME);

            foreach (UserVO.Data friend in friends) {
                if (result.ContainsKey(friend.fb_id)) continue;

                result.Add(friend.fb_id, new UserVO(friend));
            }

            if (result.Count == 0) {
                for (int i = 0; i < 5; i++) {
                    string fb_id = "dummy" + i.ToString();
                    UserVO user = new UserVO(UserVO.CreateDefaultUserData());

                    result.Add(fb_id, user);
                }
            }

            return result;
        }

        /// <summary>
        /// Reads one friend row by fb_id and wraps it in a UserVO. What LoadData returns for an
        /// unknown id decides what that VO holds.
        /// </summary>
        public UserVO GetFriendFromLocalDB(string fb_id) {
            LocalDataBuilder.WherePair[] wheres = new LocalDataBuilder.WherePair[] {
                new LocalDataBuilder.WherePair("fb_id", fb_id)
            };
            UserVO.Data friendData = m_localDataBuilder.LoadData<UserVO.Data>(LocalDataBuilder.FRIEND_TABLE_NAME, wheres);

            UserVO friendUser = new UserVO(friendData);

            return friendUser;
        }
        #endregion
        #region ShopProgress

        /// <summary>
        /// Posts the score for one shop level together with the current user id. callback and
        /// callbackError are passed to Load unchanged.
        /// </summary>
        public void UpdateShopLevelHighScore(int shop_code, int shop_level, uint score, onComplete callback, onError callbackError) {
            System.Object obj = new {
                user_id = m_user.GetId(),
                shop_code = shop_code,
                level = shop_level,
                score = score
            };

            string url = string.Format("http://{0}/api/user/result", SERVER_HOST);

            Load(url, obj, callback, callbackError);
        }

        /// <summary>
        /// Posts the video id for one shop level together with the current user id, using the same
        /// pattern as the score call.
        /// </summary>
        public void UpdateShopLevelVideo(int shop_code, int shop_level, string video_id, onComplete callback, onError callbackError) {
            System.Object obj = new {
                user_id = m_user.GetId(),
                shop_code = shop_code,
                level = shop_level,
                video_id = video_id
            };

            string url = string.Format("http://{0}/api/users/result", SERVER_HOST);

            Load(url, obj, callback, callbackError);
        }

        #endregion

        ~UserProxy() {
            m_localDataBuilder = null;
        }

        public void DeleteLocalData() {

        }

        /// <summary>
        /// Drops the cached user and shop objects and rebuilds them from the local database.
        /// LoadUser must run first, because LoadShopProgresses returns at once while m_user is null
        /// and AttachShopProgressData reads the user's level. Achievements and trophies are set to
        /// null so their getters reload them on next use.
        /// </summary>
        public void Reload() {
            m_user = null;
            m_shopProgresses = new Dictionary<int, ShopProgressVO>();
            m_localDataBuilder = LocalDataBuilder.GetInstance();
            // Makes sure the default tables exist before any row is read below.
            m_localDataBuilder.CreateDefaultTables();

            m_achievements = null;
            m_trophys = null;
            m_newTrophys.Clear();
            m_shopIcons.Clear();
            m_cats.Clear();
            m_medals.Clear();

            LoadUser();
            LoadShopProgresses();
            LoadShopLevelProgresses();
        }

        public string SERVER_HOST {
            get {
                return RootProxy.ServerHost;
            }
        }

        /// <summary>
        /// Takes its collaborators from the shared RootProxy, MasterProxy, LocalDataBuilder and
        /// GalleryProxy instances. It picks the default language from the device's system language
        /// through LANGUAGE_SETTING_TABLE, and uses English for any language that is not in the
        /// table.
        /// </summary>
        public UserProxy() {
            m_rootProxy = RootProxy.GetInstance;
            m_masterProxy = m_rootProxy.GetMasterProxy();
            m_localDataBuilder = LocalDataBuilder.GetInstance();

            m_galleryProxy = GalleryProxy.GetInstance;

			SystemLanguage startSetting = Application.systemLanguage;

			if (!LanguageMasterVO.LANGUAGE_SETTING_TABLE.TryGetValue (startSetting, out m_defaultLanguage)) {
				m_defaultLanguage = LanguageMasterVO.LANGUAGE.ENGLISH;
			}
        }

        public Dictionary<int, CountryMasterVO> GetCountryMasters() {
            return m_masterProxy.GetCountryMasters();
        }

        public UserVO GetUser() {
            return m_user;
        }

		/// <summary>
		/// Uses the user's stored language only for a registered user (id above 0) whose language
		/// value is above 0. Otherwise it returns the default set at construction or by
		/// UpdateDefaultLanguage. Enum.ToObject accepts ints that match no named member, so an
		/// unknown stored value comes back as an unnamed enum value.
		/// </summary>
		public LanguageMasterVO.LANGUAGE GetOwnLanguage() {
			if (m_user != null && m_user.GetId () > 0 && m_user.GetLanguage () > 0) {
				return (LanguageMasterVO.LANGUAGE)System.Enum.ToObject (typeof(LanguageMasterVO.LANGUAGE), m_user.GetLanguage ());
			}
			return m_defaultLanguage;
        }

		public void UpdateDefaultLanguage(int v ){
			m_defaultLanguage = (LanguageMasterVO.LANGUAGE)System.Enum.ToObject (typeof(LanguageMasterVO.LANGUAGE), v);
        }

        /// <summary>
        /// Each CanPay helper returns false when no user is loaded and otherwise leaves the
        /// decision to UserVO.
        /// </summary>
        public bool CanPayCoin(int value) {
            UserVO user = GetUser();
            if (user == null) return false;
            return user.CanPayCoin(value);
        }

        public bool CanPayGem(int value) {
            UserVO user = GetUser();
            if (user == null) return false;
            return user.CanPayGem(value);
        }

        public bool CanPay(int coin, int gem) {
            UserVO user = GetUser();
            if (user == null) return false;
            return user.CanPay(coin, gem);
        }

        #region ShopProgress


        public List<ShopMasterVO> GetShopMasters() {
            return m_masterProxy.GetShopMasters();
        }

        public ShopMasterVO GetShopMaster(int shopCode) {
            return m_masterProxy.GetShopMaster(shopCode);
        }

        /// <summary>
        /// Returns a new list on each call, so callers may sort or filter it freely. The VOs inside
        /// are the live cached objects.
        /// </summary>
        public List<ShopProgressVO> GetShopProgresses() {
            List<ShopProgressVO> result = new List<ShopProgressVO>();
            foreach (KeyValuePair<int, ShopProgressVO> pair in m_shopProgresses) {
                result.Add(pair.Value);
            }

            return result;
        }

        /// <summary>
        /// Filters the live shop progress VOs down to those whose IsOpen is true.
        /// </summary>
        public List<ShopProgressVO> GetOpenShopProgresses() {
            List<ShopProgressVO> shops = GetShopProgresses();

            return shops.FindAll (delegate(ShopProgressVO shop) {
				return shop.IsOpen();
			});
        }

        public ShopProgressVO GetShopProgress(int shopCode) {
            ShopProgressVO val = null;
            m_shopProgresses.TryGetValue(shopCode, out val);
            return val;
        }

        /// <summary>
        /// Sums clear stars only over shops whose IsNormal is true, skipping null entries.
        /// </summary>
        public int GetTotalStarNum() {
            int num = 0;
            foreach (KeyValuePair<int, ShopProgressVO> pair in m_shopProgresses) {
                if (pair.Value == null) continue;
                if (!pair.Value.IsNormal()) continue;
                num += pair.Value.GetClearStarNum();
            }
            return num;
        }

        public List<FriendVO> GetFriends() {
            return m_friends;
        }

        public FriendVO GetFriend(string fbId) {
            foreach (FriendVO friend in m_friends) {
                if (fbId != friend.GetFacebookId()) continue;
                return friend;
            }

            return null;
        }

        /// <summary>
        /// Returns an empty list when there are no friends, never null.
        /// </summary>
        public List<string> GetFriendFacebookIds() {
            List<string> ids = new List<string>();

            if (m_friends == null) return ids;

            foreach (FriendVO friend in m_friends) {
                ids.Add(friend.GetFacebookId());
            }

            return ids;
        }

        /// <summary>
        /// Joins the friend ids with commas, so ids a, b and c give "a,b,c". With no friends the
        /// result is an empty string.
        /// </summary>
        public string GetFriendFacebookIdsToString() {
            string result = string.Empty;

            int count = 0;
            foreach (string id in GetFriendFacebookIds()) {
				if (0 < count) result += ",";
                result += id;
                count++;
            }

            return result;
        }

        /// <summary>
        /// Builds m_user from the local user row once. Later calls do nothing until Reload sets
        /// m_user back to null.
        /// </summary>
        public void LoadUser() {
            if (m_user != null) return;

            CreateUser();
        }

        public void LoadShopProgressDatas(System.Action callback) {
            StartCoroutine(RunLoadShopProgressDatas(callback));
        }

        /// <summary>
        /// Lets several callers share one load. Each call queues its callback, and if a load is
        /// already running the call ends there. Otherwise it passes LoadShopProgresses,
        /// LoadShopLevelProgresses and LoadedShopProgressDatas, in that order, to the object from
        /// ThreadManager.Create, then checks m_loadedShopProgresses once per frame. When the flag
        /// is set, every queued callback runs (null ones are skipped), the queue is replaced and
        /// both flags are reset, so the next call starts a fresh load.
        /// </summary>
        private IEnumerator RunLoadShopProgressDatas(System.Action callback) {
            lock (m_loadShopProgressDatasCallbacksLock) {
                m_loadShopProgressDatasCallbacks.Add(callback);
                
                if (m_loadingShopProgresses) {
                    yield break;
                }
            }

            m_loadingShopProgresses = true;
            var thread = ThreadManager.Create();
            var callbacks = new List<System.Action>() {
                LoadShopProgresses,
                LoadShopLevelProgresses,
                LoadedShopProgressDatas
            };

            thread.AddCallbacks(callbacks);

            while (true) {
                if (m_loadedShopProgresses) {
                    lock (m_loadShopProgressDatasCallbacksLock)
                    {
                        foreach (var loadShopProgressDatasCallback in m_loadShopProgressDatasCallbacks)
                        {
                            if (loadShopProgressDatasCallback != null)
                            {
                                loadShopProgressDatasCallback();
                            }
                        }

                        m_loadShopProgressDatasCallbacks = new List<System.Action>();
                        m_loadingShopProgresses = m_loadedShopProgresses = false;
                    }

                    break;
                }

                // Yielding null waits one frame between checks of the loaded flag.
                yield return null;
            }
        }

        /// <summary>
        /// Placed last in the step list, so the flag is set only after both progress loads have
        /// been handed over and run.
        /// </summary>
        private void LoadedShopProgressDatas() {
            m_loadedShopProgresses = true;
        }

        /// <summary>
        /// Returns without doing anything when no user is loaded. For each shop master it builds a
        /// ShopProgressVO from the stored row. When no progress ends up cached for the code, or the
        /// cached one carries a different shop code, the shop is treated as new: a fresh row is
        /// saved and its default upgrades are created.
        /// </summary>
        private void LoadShopProgresses() {
            if (m_user == null) return;

            foreach (ShopMasterVO master in GetMasterProxy().GetShopMasters()) {
                if (master == null) continue;

                int shopCode = master.GetCode ();

                CreateShopProgress(shopCode);

                ShopProgressVO progress;

                if (!m_shopProgresses.TryGetValue (shopCode, out progress) || progress.GetShopCode () != shopCode) {
                    InitShops(master);
                    InitDafaultShopUpgrades (shopCode);
                }
            }
        }

        /// <summary>
        /// Saves a new progress row that is open when the master says the shop opens by default.
        /// Default-open shops also get their default icon achievement. The new VO is then cached.
        /// </summary>
        private void InitShops(ShopMasterVO master) {
            int shopCode = master.GetCode ();
            ShopProgressVO.Data data = new ShopProgressVO.Data(master.IsDefaultOpen(), shopCode);
			data.shop_code = shopCode;
            m_localDataBuilder.SaveData(data, true);

            if (master.IsDefaultOpen()) {
                CreateDefaultShopIconAchievement(shopCode);
            }

            ShopProgressVO shopProgress = new ShopProgressVO(data);
            AttachShopProgressData(shopProgress);
        }

        /// <summary>
        /// Rebuilds the cached level list of each shop master in turn, skipping null masters.
        /// </summary>
        private void LoadShopLevelProgresses() {
            foreach (ShopMasterVO master in GetMasterProxy().GetShopMasters()) {
                if (master == null) continue;

                int shopCode = master.GetCode ();

                CreateShopLevelProgresses(shopCode);
                List<ShopLevelProgressVO> progresses;
                m_shopLevelProgresses.TryGetValue(shopCode, out progresses);
            }

        }

        /// <summary>
        /// Inserts an empty row for each level from 1 to 41 whose unique_id is not yet in the
        /// table, so existing rows are kept. The repair path calls this before recovered levels are
        /// saved.
        /// </summary>
        private void SaveShopLevelProgresses(int shopCode) {
            List<ShopLevelProgressVO.Data> saveDatas = new List<ShopLevelProgressVO.Data>();

            for (int level = 1; level <= 41; level++) {
                ShopLevelProgressVO.Data progress = new ShopLevelProgressVO.Data(shopCode, level);

                LocalDataBuilder.WherePair[] wheres = new LocalDataBuilder.WherePair[] {
                        new LocalDataBuilder.WherePair("unique_id", progress.unique_id)
                };

                if (m_localDataBuilder.IsExist(LocalDataBuilder.SHOP_LEVEL_PROGRESSES, wheres)) continue;

                saveDatas.Add(progress);
            }

            m_localDataBuilder.SaveDatas(saveDatas.ToArray(), true);
        }

        /// <summary>
        /// Loads the shop's stored level rows, then adds an empty progress for any of levels 1 to
        /// 41 that is missing. Only the added rows are saved, and the finished list replaces the
        /// shop's cached one. If rows for levels 1 to 10 exist, 31 empty rows are created and
        /// stored for levels 11 to 41.
        /// </summary>
        private void CreateShopLevelProgresses(int shopCode) {
            List<ShopLevelProgressVO> progresses = new List<ShopLevelProgressVO>();

            foreach (ShopLevelProgressVO.Data data in LoadShopLevelProgresses(shopCode)) {
                ShopLevelProgressVO progress = CreateShopLevelProgress(shopCode, data);

                if (progress == null) continue;

                progresses.Add(progress);
            }

            //追加データ補完用
            List<ShopLevelProgressVO.Data> saveDatas = new List<ShopLevelProgressVO.Data>();

            for (int level = 1; level <= 41; level++) {
                if (progresses.FindIndex (delegate(ShopLevelProgressVO progress) {
					return progress.GetLevel () == level;
				}) != -1) {
                    continue;
                }

                ShopLevelProgressVO.Data nullData = new ShopLevelProgressVO.Data(shopCode, level);
                ShopLevelProgressVO nullProgress = CreateShopLevelProgress(shopCode, nullData);

                if (nullProgress == null) continue;

                progresses.Add(nullProgress);
                saveDatas.Add(nullData);
            }

            // 追加データのみ、DBに保存
            if (saveDatas.Count > 0) {
                m_localDataBuilder.SaveDatas(saveDatas.ToArray(), true);
            }

            // 最終的なデータでの上書き
            m_shopLevelProgresses[shopCode] = progresses;
        }

        /// <summary>
        /// Levels 1 to 40 get the normal level master with the same number. Levels above 40 get an
        /// extra-level master numbered from 1, so level 41 uses extra level 1.
        /// </summary>
        private ShopLevelProgressVO CreateShopLevelProgress(int shopCode, ShopLevelProgressVO.Data data) {
            ShopLevelProgressVO progress = new ShopLevelProgressVO(data);

            // 0等のエクストラステージが存在しない場合
            if (progress.GetLevel() <= 0) return null;

            // ステージ追加データの場合
            if (progress.GetLevel() > 40)
            {
                progress.SetMasterVO(GetMasterProxy().GetShopExtraLevel(shopCode, progress.GetLevel() - 40));
            } else
            {
                progress.SetMasterVO(GetMasterProxy().GetShopLevel(shopCode, progress.GetLevel()));
            }

            return progress;
        }

        #endregion

        /// <summary>
        /// Fetches the user info and pushes it into the ranking event, MD collabo, collabo and gem
        /// shop proxies, records trophies granted by the server, and syncs the review flags and
        /// share-bonus availability. It then either reports those trophies back with
        /// RequestResponded, which calls callback when that request ends, or calls callback
        /// directly. On error, every dependent proxy is reset to no event or collabo and the
        /// campaign to a default one.
        /// </summary>
        public void LoadUserInfo(Callback callback) {
            Load("/api/users/info",
                bytes => {
                    UserInfoVO.Data data = ParseVO<UserInfoVO.Data>(bytes);
                    m_userInfoVO = new UserInfoVO(data);

                    RankingEventProxy rankingEventProxy = GetRankingEventProxy();

                    rankingEventProxy.SetOpenEvent(m_userInfoVO.GetAvailableEvent());
                    rankingEventProxy.SetReadyEvent(m_userInfoVO.GetAnnouncementEvent());
                    rankingEventProxy.SetPastEvent(m_userInfoVO.GetPastRankingEvent());

                    MdCollaboProxy mdProxy = GetMdCollaboProxy();

                    mdProxy.SetMdCollabo(
                        m_userInfoVO.GetCollaboCode(),
                        m_userInfoVO.IsParticipatingIn(),
                        m_userInfoVO.IsUnlocked(),
                        m_userInfoVO.IsStampable()
                    );
                    mdProxy.SetShopProgressVO(GetShopProgress(mdProxy.GetLastShopCode()));

                    CollaboProxy collaboProxy = GetCollaboProxy();

                    collaboProxy.Initialize(m_userInfoVO.GetCollaboCode());

                    RespondedTrophy(m_userInfoVO.GetTrophies());

                    // ユーザーレビューが利用不可→利用可能へ変更になった場合のみ
                    // レビューの実施状況をリセット
                    if (!m_user.IsReviewAvailable() && m_userInfoVO.IsReviewAvailable())
                    {
                        ResetReview();
                    }

                    // The server's review flags are written to m_user only after the comparison
                    // above, which needs the old value, and are then persisted.
                    m_user.SetIsReviewed(m_userInfoVO.IsReviewed());
                    m_user.SetIsReviewAvailable(m_userInfoVO.IsReviewAvailable());
                    UpdateUserDB(m_user.GetData());

                    // One preference per SNS records whether the share bonus can be claimed.
                    // RequestPosted sets it to false after a successful post.
                    GamePrefs.SetBool(GameUtils.GetShareBonusKey(GameUtils.SNSType.FACEBOOK), m_userInfoVO.IsFacebookAvailable());
                    GamePrefs.SetBool(GameUtils.GetShareBonusKey(GameUtils.SNSType.TWITTER), m_userInfoVO.IsTwitterAvailable());
                    GamePrefs.SetBool(GameUtils.GetShareBonusKey(GameUtils.SNSType.LINE), m_userInfoVO.IsLineAvailable());
                    GamePrefs.SetBool(GameUtils.GetShareBonusKey(GameUtils.SNSType.EVERY_PLAY), m_userInfoVO.IsEveryplayAvailable());

                    if (m_userInfoVO.IsExistTrophy()) {
                        RequestResponded(m_userInfoVO.GetTrophies(), callback);
                    } else {
                        SafePerform(callback);
                    }

					GemShopProxy.getInstance.SetCampain (data.campaign);
                },
                (www) => {
                    // A failed call leaves m_userInfoVO null; GetDisplayBanners and
                    // GetShopProgressesWithAttachProfit check for that.
                    m_userInfoVO = null;
					GemShopProxy.getInstance.SetCampain (new CampaignVO.Data());

                    RankingEventProxy rankingProxy = GetRankingEventProxy();
                    rankingProxy.SetOpenEvent(0);
                    rankingProxy.SetReadyEvent(0);

                    MdCollaboProxy mdProxy = GetMdCollaboProxy();
                    mdProxy.SetMdCollabo(0, false, false, false);
                    mdProxy.SetShopProgressVO(null);

                    CollaboProxy collaboProxy = GetCollaboProxy();

                    collaboProxy.Initialize(0);

                    SafePerform(callback);
                }
            );
        }

        public UserInfoVO GetUserInfo() {
            return m_userInfoVO;
        }

        /// <summary>
        /// Returns an empty array when user info has not been loaded.
        /// </summary>
        public int[] GetDisplayBanners() {
            if (m_userInfoVO == null) return new int[0];

            return m_userInfoVO.GetBannerCodes();
        }

        /// <summary>
        /// Merges the server's user state into m_user and the database through AddjustUserParams,
        /// then sets the SmartBeatManager user id to the UUID. On error, only the master references
        /// are reattached to the local user.
        /// </summary>
        public void LoadUser(Callback callback, Callback error) {
            Load("/api/users/state",
                bytes => {
                    UserVO.ResponseUser data = ParseVO<UserVO.ResponseUser>(bytes);

                    AddjustUserParams(data);
                    SmartBeatManager.getInstance.setUserId(m_user.GetUUID());
                    SafePerform(callback);
                },
                (www) => {
                    AttachUserMasters();
                    SafePerform(error);
                }
            );
        }

		/// <summary>
		/// Resets the profits held on m_userInfoVO after the server accepts them. This relies on an
		/// earlier successful LoadUserInfo having set that field.
		/// </summary>
		public void ProfitsAccept(System.Action<ProfitAccepted> callback, Callback error) {
            Load("/api/stages/profits",
                bytes => {
                    ProfitAccepted data = ParseVO<ProfitAccepted>(bytes);
                    m_userInfoVO.ResetProfit();

                    if (callback != null) callback(data);
                },
				(www) => {
                    SafePerform(error);
                }
            );
        }

        /// <summary>
        /// Attaches each shop's profit from the user info to the live VOs. Without user info, the
        /// profits are left as they were.
        /// </summary>
        public List<ShopProgressVO> GetShopProgressesWithAttachProfit() {
            List<ShopProgressVO> shops = GetShopProgresses();

            foreach (ShopProgressVO shop in shops) {
                if (m_userInfoVO != null) {
                    shop.SetProfit(m_userInfoVO.GetProfit(shop.GetShopCode()));
                }
            }

            return shops;
        }

        /// <summary>
        /// When the bonus is accepted, its coin and free gems are added first. The bingo block then
        /// sets coin and free gems to the server's bingo values, which therefore decide the final
        /// totals: 100 coins plus a 50 coin bonus become 150, and then bingo.coin replaces that. On
        /// error the bingo is cleared and completed receives null.
        /// </summary>
        public void LoadLoginBonus(System.Action<LoginBonusVO> completed) {
            string api = "/api/users/login_bonus";
            BaseProxy.onComplete complete = (bytes) => {
                LoginBonusVO.Data data = ParseVO<LoginBonusVO.Data>(bytes);
                LoginBonusVO value = new LoginBonusVO(data);

                if (value.IsAccept())
				{
					AddCoinNum (value.GetNum (LoginBonusVO.AttachType.MONEY));
					AddGemNum (value.GetNum (LoginBonusVO.AttachType.FREE_GEM), 0);
				}

                CreateBingo(data.bingo);
                UpdateCoinNum(data.bingo.coin);
                UpdateFreeGemNum(data.bingo.free_gem);

                completed (value);
            };
            BaseProxy.onError error = (www) => {
                m_bingo = null;
                completed (null);
            };

            Load(api, complete, error);
        }

		/// <summary>
		/// No error delegate is passed, so completed runs only on success.
		/// </summary>
		public void LoadSealedMail(System.Action<MailVO.Num> completed) {
			string api = "/api/mails/sealed";
			BaseProxy.onComplete complete = (bytes) => {
				MailVO.Num value = ParseVO<MailVO.Num>(bytes);
				completed (value);
			};

			base.Load(api, complete);
		}

		/// <summary>
		/// Marks each mail as new when it was sent after the last send time stored in preferences,
		/// then moves that mark forward to the newest send time. With a stored 100 and mails sent
		/// at 90, 150 and 120, the last two are new and 150 is stored. Mails are sorted newest
		/// first before complete runs.
		/// </summary>
		public void RequestMails(System.Action<List<MailVO>> complete, System.Action<ErrorCode> error) {
			string api = "/api/mails";
			onComplete onComplete = (bytes) => {
				MailVO.Response request = ParseVO<MailVO.Response>(bytes);
				List<MailVO> mails = new List<MailVO>();
				// This preference is only ever written below, as the string form of a long.
				long last = long.Parse(GamePrefs.GetString("UserProxy.lastShowedSendAt", "0"));
				long lastNum = 0;

				for (int i = 0; i < request.mails.Length; i++) {
					MailVO.Data data = request.mails[i];

					data.is_new = last < data.send_at;

					if (lastNum < data.send_at) lastNum = data.send_at;

					mails.Add(new MailVO(data));
				}

				if (lastNum > last) {
					GamePrefs.SetString("UserProxy.lastShowedSendAt", lastNum.ToString());
				}

				mails.Sort(delegate(MailVO a, MailVO b) {
					return (int)(b.GetSendAtTypeLong() - a.GetSendAtTypeLong());
				});

				SafePerform(complete, mails);
			};
			onError onError = (www) => {
					SafePerform(error, ApiLoader.GetErrorCode(www));
			};
			
			Load(api, onComplete, onError);
		}

		/// <summary>
		/// Posts the mail's group and id. On success the received coin, gems and exp are applied
		/// locally through AddMailBonus before complete sees the result.
		/// </summary>
		public void RequestReceiveMailBonus(MailVO mail, System.Action<MailReceivedVO> complete, System.Action<ErrorCode> error) {
			string api = "/api/mails/receive";

			onComplete onComplete = (bytes) => {
				MailReceivedVO.Data received = ParseVO<MailReceivedVO.Data>(bytes);
				AddMailBonus(received);
				SafePerform(complete, new MailReceivedVO(received));
			};

			onError onError = (www) => {
				SafePerform(error, ApiLoader.GetErrorCode(www));
			};

			Hashtable postDate = new Hashtable();
			postDate.Add("mail_group", mail.GetMailGroup());
			postDate.Add("mail_id", mail.GetMailId());
			
			Load(api, postDate, onComplete, onError);
		}

		/// <summary>
		/// Claims every mail at once; the received totals are applied locally in the same way as
		/// for a single mail.
		/// </summary>
		public void ReceiveMailBonuses(System.Action<MailReceivedVO> complete, System.Action<ErrorCode> error) {
			string api = "/api/mails/receive_all";

			onComplete onComplete = (bytes) => {
				MailReceivedVO.Data received = ParseVO<MailReceivedVO.Data>(bytes);
				AddMailBonus(received);
				SafePerform(complete, new MailReceivedVO(received));
			};

			onError onError = (www) => {
				SafePerform(error, ApiLoader.GetErrorCode(www));
			};

			Load(api, onComplete, onError);
		}

		/// <summary>
		/// Applies coin, then free and paid gems, then exp. Returns whether the exp caused at least
		/// one rank-up.
		/// </summary>
		private bool AddMailBonus(MailReceivedVO.Data value) {
			AddCoinNum(value.coin);
			AddGemNum(value.free_gem, value.paid_gem);

			return AddExpAndCheckLevelUp(value.exp);
		}

		/// <summary>
		/// When Facebook is not logged in, the friend list is cleared and completion is immediate.
		/// Otherwise the list is replaced by the friends in the response. completed is also passed
		/// as the error callback, so it runs on failure too, with the previous list kept.
		/// </summary>
		public void RequestFriends(Callback completed)
		{
			if (!m_rootProxy.GetFacebookProxy().IsLoggedIn()) {
				m_friends.Clear();
				SafePerform(completed);
				return;
			}
            m_rootProxy.GetFacebookProxy().RequestFriends
			(
                response => {
					m_friends.Clear();

					foreach (FriendData friendData in response.data)
					{
						FriendVO friend = new FriendVO (friendData);

						m_friends.Add (friend);
                    }

                    SafePerform(completed);
				},
				completed
			);
		}

        /// <summary>
        /// Offline, it completes at once. Otherwise it posts the shop code and the comma-joined
        /// friend ids, stores each returned progress on the friend with that Facebook id, and then
        /// removes every friend whose last login is 0. Errors still call completed.
        /// </summary>
        public void LoadFriendProgresses(int shopCode, Callback completed) {
            if (!UnityUtils.IsOnline()) {
                SafePerform(completed);
                return;
            }

            Hashtable postDate = new Hashtable();
            postDate["shop_code"] = shopCode;
            postDate["friends"] = GetFriendFacebookIdsToString();

            Load("/api/stages/friends",
                postDate,

                bytes => {
                    FriendShopProgressDatas data = ParseVO<FriendShopProgressDatas>(bytes);

                    foreach (FriendVO.ShopProgressData progressData in data.friends) {
                        FriendVO friend = GetFriend(progressData.facebook_id);

                        if (friend == null) continue;

                        friend.SetShopProgress(shopCode, progressData);
                    }

                    // 最後にログインしていない友人は除去
                    m_friends.RemoveAll(delegate(FriendVO friend) {
                        return (friend.GetLastLogin() == 0);
                    });

                    SafePerform(completed);
                },
                (www) => {
                    SafePerform(completed);
                }
            );
        }

        #region UserData

        private Dictionary<string, object> CreateUpdateUserValues() {
            return Utils.ToHash(m_user.GetData());
        }

        private void CreateUser() {
            UserVO.Data data = GetUserData();

            CreateUser(data);
        }

        /// <summary>
        /// Overlays the profile fields from info onto the current user's data, or onto the stored
        /// row when no user is loaded, then creates or updates m_user.
        /// </summary>
        private void CreateUser(UserVO.Info info) {
			UserVO.Data data;

			if (m_user == null) {
				data = GetUserData ();
			} else {
				data = m_user.GetData ();
			}
			data.name = info.name;
			data.country = info.country;
			data.constellation = info.constellation;
			data.language = info.language;
			data.favorite_animal = info.favorite_animal;
			data.favorite_food = info.favorite_food;

            CreateUser(data);
        }

        /// <summary>
        /// Creates m_user on the first call and updates it in place afterwards, so references to
        /// the VO held elsewhere stay valid. Master references are reattached in both cases.
        /// </summary>
        private void CreateUser(UserVO.Data data) {
            if (m_user == null) {
                m_user = new UserVO (data);
            } else {
                m_user.Update (data);
            }

            AttachUserMasters ();
        }

        /// <summary>
        /// Looks up the constellation, country, favorite animal, favorite food and rank-up masters
        /// from the user's current codes. Call it again whenever any of those codes change.
        /// </summary>
        public void AttachUserMasters() {
            if (m_user == null) return;

            m_user.SetConstellationMaster(GetMasterProxy().GetConstellationMaster(m_user.GetConstellationCode()));
            m_user.SetCountryMaster(GetMasterProxy().GetCountryMaster(m_user.GetCountry()));
            m_user.SetFavoriteAnimalMaster(GetMasterProxy().GetFavoriteAnimalMaster(m_user.GetFavoriteAnimal()));
            m_user.SetFavoriteFoodMaster(GetMasterProxy().GetFavoriteFoodMaster(m_user.GetFavoriteFood()));
            m_user.SetRankupMaster(GetMasterProxy().GetRankupMaster(m_user.GetLevel()));
        }

        private UserVO.Data GetUserData() {
            return m_localDataBuilder.LoadData<UserVO.Data>();
        }

        private void UpdateUserDB() {
            if (m_user == null) return;

            UpdateUserDB(m_user.GetData());
        }

        /// <summary>
        /// Throws instead of writing user data without a uuid. Every coin, gem, rank and profile
        /// change is persisted through this method.
        /// </summary>
        private void UpdateUserDB(UserVO.Data data) {
			if (string.IsNullOrEmpty (data.uuid)) throw new System.Exception("uuid is null or empty!!");

            m_localDataBuilder.UpdateData(data);
        }

        /// <summary>
        /// Adds exp, and when it passes the current rank's limit, ranks up, grants that rank's
        /// bonus coin and gems, and recurses with 0 exp. That way a gain large enough for two ranks
        /// yields two rank-ups and two bonuses. Rank and exp are written through UpdateRank only in
        /// the final call, the one that no longer ranks up. Returns true when at least one rank-up
        /// happened.
        /// </summary>
        public bool AddExpAndCheckLevelUp(int addExp) {
            m_user.AddExp(addExp);

            if (m_user.IsOverCurrentRankExp()) {
                m_user.RankUp();
                AddCoinNum(m_user.GetRankupMaster().GetBonusCoin());
                AddGemNum(m_user.GetRankupMaster().GetBonusGem(), 0);
                AddExpAndCheckLevelUp(0);

                return true;
            } 

            UpdateRank(m_user.GetLevel(), m_user.GetExp());

            return false;
        }

        private void UpdateFacebookName(string value) {
            m_user.SetFacebookName(value);
            UpdateUserDB();
        }

        #endregion

        #region REGESTRATION API

#pragma warning disable 169
        public struct RegData
        {
            public int id;
            public string user_token;
        }
#pragma warning restore 169

        /// <summary>
        /// Merges the response into m_user and persists it, then passes the same data through
        /// CreateUser so the master references match the new codes.
        /// </summary>
        public void AddjustUserParams(UserVO.ResponseUser data) {
            m_user.Update (data);

            UserVO.Data updateData = m_user.GetData();
            UpdateUserDB(updateData);
            CreateUser(updateData);
        }

        #endregion

        public void StartCooking() {
            CreateUser();
        }

        /// <summary>
        /// Offline, error is called at once. Otherwise success receives the AP and CDN server names
        /// from the environments endpoint.
        /// </summary>
        public IEnumerator LoadConnectionServer(System.Action<string, string> success, Callback error) {
            if (!UnityUtils.IsOnline()) {
                SafePerform(error);
                yield break;
            }

            yield return StartCoroutine(LoadWithCoroutine("/api/registration/environments",
                bytes => {
                    ConnectionServer data = ParseVO<ConnectionServer>(bytes);
					SafePerform(success, data.ap_server, data.cdn_server);
				},
                www => {
                    SafePerform (error);
                },
				0, false
            ));
        }

        /// <summary>
        /// Asks the server for the user id that belongs to this device's UUID and device type, and
        /// writes that id to m_user before success runs. Offline, success runs when isAllowOffline
        /// is true and error runs otherwise, and the id stays unchanged.
        /// </summary>
        public IEnumerator CheckUser(Callback success, Callback error, bool isAllowOffline) {
            if (!UnityUtils.IsOnline()) {
                if (isAllowOffline) {
                    SafePerform(success);
                    yield break;
                }

                SafePerform(error);
                yield break;
            }

            Hashtable data = new Hashtable ();
            data.Add ("uuid", m_user.GetUUID());
            data.Add ("device_type", GameUtils.GetDeviceType());

            yield return StartCoroutine(LoadWithCoroutine(
                "/api/users/check",
                data,

                bytes => {
                    RegisterChangeDeviceUserComplete(bytes);
                    SafePerform(success);
                },

                www => {
                    SafePerform(error);
                },

				0, false
            ));
        }

		private void RegisterChangeDeviceUserComplete(byte[] bytes) {
			Game.VO.UserDataRecoveryVO.ResponseChangeDevice reponse = ParseVO<Game.VO.UserDataRecoveryVO.ResponseChangeDevice>(bytes);
			m_user.SetId(reponse.user_id);
		}

		/// <summary>
		/// The UUID is set on the existing m_user before the request, so m_user must already be
		/// loaded. On success a user row is built from info, with the given UUID and the server's
		/// id and tag name. If a user row already exists, an exception is thrown and nothing is
		/// saved; otherwise the row is saved and m_user is updated.
		/// </summary>
		public void UserRegistration(string uuid, UserVO.Info info, Callback complete = null, System.Action<ErrorCode> error = null) {
			string api = "/api/registration";

			onComplete onComplete = (bytes) => {
                UserVO.Response response = ParseVO<UserVO.Response>(bytes);
				UserVO.Data data = new UserVO.Data(info);

				data.uuid = uuid;
				data.id = response.id;
				data.tag_name = response.tag_name;

                if (m_localDataBuilder.IsExist(LocalDataBuilder.USER)) {
                    throw new UnityException("already exist user.");
                }

                m_localDataBuilder.SaveData(data, true);
                CreateUser(data);
                SafePerform(complete);
            };

			onError onError = (www) => {
					SafePerform(error, ApiLoader.GetErrorCode(www));
			};

			m_user.SetUUID(uuid);
			Load(api, info, onComplete, onError);
		}

		/// <summary>
		/// After the server accepts the profile, the fields are written straight to the local table
		/// and overlaid on m_user.
		/// </summary>
		public void UpdateProfile(UserVO.Info info, Callback complete, System.Action<ErrorCode> error) {
			string api = "/api/users/update_profile";

			onComplete onComplete = (bytes) => {
				LocalDataBuilder builder = LocalDataBuilder.GetInstance();
				builder.UpdateData(info);
				CreateUser(info);
				SafePerform(complete);
			};

			onError onError = (www) => {
					SafePerform(error, ApiLoader.GetErrorCode(www));
			};

			Load(api, info, onComplete, onError);
		}

        /// <summary>
        /// Applies the server's changeable flags to the user. On error a default Changeable is
        /// applied instead. completed runs in both cases.
        /// </summary>
        public void CheckProfile(Callback completed) {
            string api = "/api/users/check_profile";

            onComplete complete = (bytes) => {
                UserVO.Changeable data = ParseVO<UserVO.Changeable>(bytes);
                m_user.Update(data);
                SafePerform(completed);
            };

            onError error = (www) => {
                UserVO.Changeable data = new UserVO.Changeable();
                m_user.Update(data);
                SafePerform(completed);
            };

            Load(api, complete, error);
        }

        /// <summary>
        /// Sets rank and exp as absolute values and refreshes the rank-up master for the new rank
        /// before saving.
        /// </summary>
        private void UpdateRank(int rank, long exp) {
            m_user.SetRank(rank);
            m_user.SetExp(exp);
            m_user.SetRankupMaster(GetMasterProxy().GetRankupMaster (m_user.GetLevel()));

            UpdateUserDB();
        }

        #region User Parameter

        /// <summary>
        /// The Add methods compute new totals on the VO and then write them through the matching
        /// Update methods, which persist the user. Passing negative values is how costs are paid,
        /// as in RequestUnlockShop.
        /// </summary>
        public void AddGemNum(int freeGem, int paidGem = 0) {
            m_user.AddGem(freeGem, paidGem);
            UpdateGemNum(m_user.GetFreeGem(), m_user.GetPaidGem());
        }

        public void UpdateGemNum(int freeGem, int paidGem) {
            m_user.SetGem(freeGem, paidGem);
            UpdateUserDB();
        }

        public void UpdateFreeGemNum(int freeGem) {
            m_user.SetFreeGem(freeGem);
            UpdateUserDB();
        }

        public void AddCoinNum(int value) {
            m_user.AddCoin(value);
            UpdateCoinNum(m_user.GetCoin());
        }

        public void UpdateCoinNum(int value) {
            m_user.SetCoin(value);
            UpdateUserDB();
        }

        /// <summary>
        /// Turning reviews off also marks the user as reviewed.
        /// </summary>
        private void UpdateReviewAvailable(bool value) {
            m_user.SetIsReviewAvailable(value);
            if (!value) m_user.SetIsReviewed(true);
            UpdateUserDB();
        }
        #endregion

        #region ShopManagement

        /// <summary>
        /// Acts only when the shop's icon master for index 1 exists and IsNotReward holds. It then
        /// creates an achievement for that icon's achievement code, already marked received, and
        /// saves it.
        /// </summary>
        private void CreateDefaultShopIconAchievement(int shopCode) {
            ShopIconMasterVO defaultIcon = m_masterProxy.GetShopIconMaster(shopCode, 1);

            if (defaultIcon == null) return;
            if (!defaultIcon.IsNotReward()) return;

            AchievementVO.Data data = new AchievementVO.Data(defaultIcon.GetAchievementCode());
            AchievementVO value = new AchievementVO(data);
            value.Received();
            value.SetTrophyMaster(m_masterProxy.GetTrophyMaster(data.code));

            CreateAchivementRecord(value);
        }

        /// <summary>
        /// Posts the shop code and the current ranking event code. On success it subtracts the coin
        /// and gems the server charged and opens the shop locally.
        /// </summary>
        public void RequestUnlockShop(int shopCode, Callback callback, System.Action<ErrorCode> error) {
            string api = "/api/stages/unlock";
            
			Hashtable postDate = new Hashtable();
			postDate.Add("shop_code", shopCode);
			postDate.Add("event_code", GetRankingEventProxy().GetEventCode ());

            onComplete complete = (bytes) => {
                UnlockShop response = ParseVO<UnlockShop>(bytes);
                
                AddCoinNum(- response.coin);
                AddGemNum(- response.free_gem, - response.paid_gem);
                UnlockShop(shopCode);
                SafePerform(callback);
            };

            onError onError = (www) => {
					SafePerform(error, ApiLoader.GetErrorCode(www));
			};

			Load(api, postDate, complete, onError);
        }

        /// <summary>
        /// Wraps the stored row for shopCode. AttachShopProgressData does not cache it when the
        /// shop's master or upgrade list is missing.
        /// </summary>
        private void CreateShopProgress(int shopCode) {
            ShopProgressVO shop = new ShopProgressVO(GetShopProgressData(shopCode));

            AttachShopProgressData(shop);
        }

        /// <summary>
        /// Counts the shop's upgrade masters with a non-zero grade, interior ones separately from
        /// the rest, which count as kitchen; grades 0, 1 and 2 of one interior item add 2 to the
        /// interior count. It then sets the master and whether the user's level meets the shop's
        /// requirement, and caches the VO in place of any earlier one. A null VO, master or upgrade
        /// list returns early without caching. m_user must be loaded.
        /// </summary>
        private void AttachShopProgressData(ShopProgressVO shop)
        {
            if (shop == null)
            {
                return;
            }

            int shopCode = shop.GetShopCode();
            ShopMasterVO shopMaster = m_masterProxy.GetShopMaster(shopCode);

            if (shopMaster == null)
            {
                return;
            }

            List<UpgradeMasterVO> upgradeMasters = m_masterProxy.GetUpgrades(shopCode);

            if (upgradeMasters == null)
            {
                return;
            }

            int interiorUpgradeNum = 0;
            int kitchenUpgradeNum = 0;
            foreach (UpgradeMasterVO master in upgradeMasters)
            {
                if (master.GetGrade() == 0) continue;

                if (master.IsInterior())
                {
                    interiorUpgradeNum++;
                } else
                {
                    kitchenUpgradeNum++;
                }
            }

            shop.SetInteriorUpgradeNum(interiorUpgradeNum);
            shop.SetKitchenUpgradeNum(kitchenUpgradeNum);
            shop.SetShopMaster(shopMaster);
            shop.SetCanOpen(shopMaster.OverRequirePlayerLevel(m_user.GetLevel()));

            m_shopProgresses[shopCode] = shop;
        }

        private ShopProgressVO.Data GetShopProgressData(int shopCode) {
            LocalDataBuilder.WherePair[] wheres = new LocalDataBuilder.WherePair[] {
						new LocalDataBuilder.WherePair ("shop_code", shopCode),
			};

            return m_localDataBuilder.LoadData<ShopProgressVO.Data>(wheres);
        }

        private void UpdateShopProgressDB(ShopProgressVO vo) {
            LocalDataBuilder.WherePair[] wheres = new LocalDataBuilder.WherePair[] {
						new LocalDataBuilder.WherePair ("shop_code", vo.GetShopCode())
			};

            m_localDataBuilder.UpdateData(vo.GetData(), wheres);
        }

        /// <summary>
        /// Raises the highest cleared level only when IsCleared says the level is not yet cleared,
        /// then persists the row.
        /// </summary>
        private void UpdateShopProgressClearLevel(int shopCode, int level) {
            ShopProgressVO shop = GetShopProgress(shopCode);

            if (shop == null) return;
            if (shop.IsCleared(level)) return;

            shop.SetHighestCleardLevel (level);
            UpdateShopProgressDB(shop);
        }

        public void ConfirmLevel(int shopCode) {
            ShopProgressVO shop = GetShopProgress(shopCode);

            if (shop == null) return;

            shop.ConfirmLevel();

            UpdateShopProgressDB(shop);
        }

        /// <summary>
        /// Recomputes the shop's stars as the sum over its levels and stores the sum only when it
        /// is greater than the current value, so the total never drops. A cached progress for the
        /// shop is required.
        /// </summary>
        public void UpdateShopProgressStarNum(int shopCode) {
            int totalStarNum = GetShopStarNum(shopCode);
            ShopProgressVO shop = GetShopProgress(shopCode);

            if (totalStarNum <= shop.GetClearStarNum()) return;

            shop.SetClearStarNum(totalStarNum);

            UpdateShopProgressDB(shop);
        }
        #endregion


        #region UpgradeManagement

        /// <summary>
        /// Does nothing, and calls neither callback, when value or its next grade is null.
        /// Otherwise it posts the article code and the next grade. On success it pays the coin and
        /// gems, applies the exp result through UpdateExp and passes the response on.
        /// </summary>
        public void RequestUpgrade(UpgradeVO value, System.Action<Upgrade> complete, System.Action<ErrorCode> error) {
            if (value == null) return;

            UpgradeVO nextValue = value.GetNext();

            if (nextValue == null) return;

            string api = "/api/stages/upgrade";
            
			Hashtable postDate = new Hashtable();
			postDate.Add("article_code", value.GetArticleCode());
			postDate.Add("grade", value.GetNext().GetGrade());

            onComplete onComplete = (bytes) => {
                Upgrade upgrade = ParseVO<Upgrade>(bytes);
                
                AddCoinNum(- upgrade.coin);
                AddGemNum(- upgrade.free_gem, - upgrade.paid_gem);
                UpdateExp(upgrade.exp);
                
				SafePerform(complete, upgrade);
            };

            onError onError = (www) => {
					SafePerform(error, ApiLoader.GetErrorCode(www));
			};

			Load(api, postDate, onComplete, onError);
        }

        /// <summary>
        /// Adds the bonus coin and gems, then sets rank and exp to the server's absolute values
        /// instead of adding to them.
        /// </summary>
        public void UpdateExp(Exp exp) {
            AddCoinNum(exp.bonus_coin);
            AddGemNum(exp.bonus_gem, 0);
            UpdateRank(exp.rank, exp.exp);
        }

        /// <summary>
        /// Instant completion costs gems only; the upgrade's own state is not changed by this call.
        /// </summary>
        public void RequestNoTimeUpgrade(UpgradeVO value, Callback callback, System.Action<ErrorCode> error) {
            string api = "/api/stages/upgrade_immediately";
            
			Hashtable postDate = new Hashtable();
			postDate.Add("article_code", value.GetArticleCode());
            
            onComplete complete = (bytes) => {
                UpgradeImmediately response = ParseVO<UpgradeImmediately>(bytes);

                AddGemNum(- response.free_gem, - response.paid_gem);

                SafePerform(callback);
            };

            onError onError = (www) => {
					SafePerform(error, ApiLoader.GetErrorCode(www));
			};
			
			Load(api, postDate, complete, onError);
        }

        /// <summary>
        /// Adds advance to the stored count, so progress 4 with advance 1 becomes 5. A cached
        /// progress for the shop is required, as in the two methods below.
        /// </summary>
        public void SaveInteriorUpgradeProgress(int shopCode, int advance) {
            ShopProgressVO shopProgress = GetShopProgress(shopCode);
            int progress = shopProgress.GetInteriorUpgradeProgress() + advance;

            shopProgress.SetInteriorUpgradeProgress(progress);

            UpdateShopProgressDB(shopProgress);
        }

        public void SaveKitchenUpgradeProgress(int shopCode, int advance) {
            ShopProgressVO shopProgress = GetShopProgress(shopCode);
            int progress = shopProgress.GetKitchenUpgradeProgress() + advance;
            
            shopProgress.SetKitchenUpgradeProgress(progress);
            
            UpdateShopProgressDB(shopProgress);

        }

        /// <summary>
        /// Subtracts use_num from the shop's bonus items and persists the result.
        /// </summary>
        public void SaveUseBonusItemNum(int shopCode, int use_num) {
            ShopProgressVO shopProgress = GetShopProgress(shopCode);
			shopProgress.AddBonusItem (- use_num);

            UpdateShopProgressDB(shopProgress);
        }

        public void UpdateBonusItemNum(int shopCode, int num) {
            ShopProgressVO shopProgress = GetShopProgress(shopCode);

            if (shopProgress == null) return;

            shopProgress.SetBonusItemNum(num);
            UpdateShopProgressDB(shopProgress);
        }

        /// <summary>
        /// Acts only for an open shop whose bonus is locked. It unlocks the bonus and refills the
        /// bonus items to the master's recharge amount.
        /// </summary>
        private void UnlockBonus(int shopCode) {
            ShopProgressVO shopProgress = GetShopProgress(shopCode);

            if (shopProgress == null) return;
            if (!shopProgress.IsOpen()) return;
            if (!shopProgress.IsLockedBonus()) return;

            shopProgress.UnlockBonus();
            UpdateBonusItemNum(shopCode, GetShopMaster(shopCode).GetRechargeAmount());
            UpdateShopProgressDB(shopProgress);
        }

        /// <summary>
        /// Opens a closed shop and persists it; already open or unknown shops are left as they are.
        /// </summary>
        private void UnlockShop(int shopCode) {
            ShopProgressVO shopProgress = GetShopProgress(shopCode);

            if (shopProgress == null) return;
            if (shopProgress.IsOpen()) return;

            shopProgress.Open();
            UpdateShopProgressDB(shopProgress);
        }

        /// <summary>
        /// The server's charged_bonus replaces the local bonus count instead of being added to it.
        /// The gems the server charged are then subtracted.
        /// </summary>
        public void ChargeBonusItem(int shopCode, int pack, System.Action<ChargeBonus> complete, System.Action<ErrorCode> error) {
            string api = "/api/stages/charge_bonus";
            
			Hashtable postDate = new Hashtable();
			postDate.Add("shop_code", shopCode);
			postDate.Add("pack", pack);
            
            onComplete onComplete = (bytes) => {
                ChargeBonus response = ParseVO<ChargeBonus>(bytes);
                
                UpdateBonusItemNum(shopCode, response.charged_bonus);
                AddGemNum(- response.free_gem, - response.paid_gem);
                
                complete(response);
            };

            onError onError = (www) => {
				SafePerform(error, ApiLoader.GetErrorCode(www));
			};

			Load(api, postDate, onComplete, onError);
        }

        /// <summary>
        /// A pack of zero or less, or an unknown shop, cannot be charged. Otherwise the answer
        /// depends on being able to pay the master's recharge price in gems.
        /// </summary>
        public bool CanChargeBonusItem(int shopCode, int pack) {
            if (pack <= 0) return false;

            ShopMasterVO m = GetShopMaster(shopCode);

            if (m == null) return false;

            return CanPayGem(m.GetRechargePrice());
        }

		/// <summary>
		/// When the shop has no progress, or its bonus is already unlocked, callback receives an
		/// empty UnlockBonus and no request is sent.
		/// </summary>
		public void ForceUnlockBonus(int shopCode, System.Action<UnlockBonus> callback, System.Action<ErrorCode> error) {
            string api = "/api/stages/unlock_bonus";
            
			Hashtable postDate = new Hashtable();
			postDate.Add("shop_code", shopCode);
            
            ShopProgressVO shopProgress = GetShopProgress(shopCode);

            if (shopProgress == null)
			{
				if (callback != null) callback(new UnlockBonus());
				return;
			}
            if (!shopProgress.IsLockedBonus())
			{
				if (callback != null) callback(new UnlockBonus());
				return;
			}
            
            onComplete complete = (bytes) => {
                UnlockBonus response = ParseVO<UnlockBonus>(bytes);

                UnlockBonus(shopCode);
                AddGemNum(- response.free_gem, - response.paid_gem);
                
				if (callback != null) callback(response);
            };

            onError onError = (www) => {
                SafePerform(error, ApiLoader.GetErrorCode(www));
            };

			Load(api, postDate, complete, onError);
        }

        public bool CanUnlockBonus(int shopCode) {
            if (!IsLockedBonus(shopCode)) return false;

            ShopMasterVO m = GetShopMaster(shopCode);

            if (m == null) return false;

            return CanPayGem(m.GetForceUnlockPrice());
        }

        /// <summary>
        /// A shop with no cached progress counts as locked.
        /// </summary>
        public bool IsLockedBonus(int shopCode) {
            ShopProgressVO shopProgress = GetShopProgress(shopCode);

            if (shopProgress == null) return true;

            return shopProgress.IsLockedBonus();
        }

        #endregion

        #region Cooking
        /// <summary>
        /// Sums the clear stars of the shop's cached levels. Returns 0 when the shop has no cached
        /// list.
        /// </summary>
        private int GetShopStarNum(int shopCode) {
            int num = 0;

            List<ShopLevelProgressVO> progresses = GetShopLevelProgresses(shopCode);

            if (progresses == null) return 0;

            foreach (ShopLevelProgressVO progress in progresses) {
                num += progress.GetClearStarNum();
            }

            return num;
        }

        private  ShopLevelProgressVO.Data[] LoadShopLevelProgresses(int shopCode) {
            LocalDataBuilder.WherePair[] wheres = new LocalDataBuilder.WherePair[] {
						new LocalDataBuilder.WherePair ("shop_code", shopCode),
			};

            return m_localDataBuilder.LoadDatas<ShopLevelProgressVO.Data>(wheres);
        }

        private  void UpdateShopLevelProgress(ShopLevelProgressVO vo) {
            UpdateShopLevelProgress(vo.GetData());
        }

        private void UpdateShopLevelProgress(ShopLevelProgressVO.Data data) {
            LocalDataBuilder.WherePair[] wheres = new LocalDataBuilder.WherePair[] {
						new LocalDataBuilder.WherePair ("shop_code", data.shop_code),
                        new LocalDataBuilder.WherePair ("level", data.level)
            };

            m_localDataBuilder.UpdateData(data, wheres);
        }

        /// <summary>
        /// Returns null when the shop has no cached list or when no entry exists for the level.
        /// </summary>
        public ShopLevelProgressVO GetShopLevelProgress(int shopCode, int level) {

            List<ShopLevelProgressVO> progresses = GetShopLevelProgresses(shopCode);

            if (progresses == null) return null;

            return progresses.Find (delegate(ShopLevelProgressVO progress) {
				return progress.GetLevel () == level;
			});
        }

        public List<ShopLevelProgressVO> GetShopLevelProgresses(int shopCode) {
            List<ShopLevelProgressVO> progresses;

            m_shopLevelProgresses.TryGetValue(shopCode, out progresses);

            if (progresses == null) return null;

            return progresses;
        }

        public List<ShopLevelProgressVO> GetShopLevelProgresses () {
            List<ShopLevelProgressVO> result = new List<ShopLevelProgressVO>();

            foreach (KeyValuePair<int, List<ShopLevelProgressVO>> shopPair in m_shopLevelProgresses) {
                foreach (ShopLevelProgressVO progress in shopPair.Value) {
                    result.Add(progress);
                }
            }

            return result;
        }

        /// <summary>
        /// Applies a cooking record to its level progress and persists it, refreshes the shop's
        /// star total, and on a clear raises the shop's highest cleared level. Records without a
        /// level progress are ignored.
        /// </summary>
        public void UpdateShopClearData(CookingRecordVO record, bool isExtra)
        {
            if (record == null) return;

            ShopLevelProgressVO shopLevelProgress = record.GetShopLevelProgress();

            if (shopLevelProgress == null) return;

            shopLevelProgress.Update(record, isExtra);

            UpdateShopLevelProgress(shopLevelProgress);
            UpdateShopProgressStarNum(record.GetShopCode());

            if (record.IsClear()) {
                UpdateShopProgressClearLevel(shopLevelProgress.GetShopCode(), shopLevelProgress.GetLevel());
            }
        }

        /// <summary>
        /// Stores the movie url on one level's progress. Does nothing when that level is not
        /// cached.
        /// </summary>
        public void UpdateShopLevelMovieUrl(int shopCode, int level, string url) {
            UpdateShopLevelProgressMovieUrl(GetShopLevelProgress(shopCode, level), url);
        }

        private void UpdateShopLevelProgressMovieUrl(ShopLevelProgressVO progress, string url) {
            if (progress == null) return;

            progress.SetMoviePath(url);

            UpdateShopLevelProgress(progress);
        }

        #endregion

		#region Upgrade

		/// <summary>
		/// Raises the in-memory grade of every cached item that matches the upgrade: kitchen items
		/// by base type and interiors by position. Nothing is saved here; UpdateUpgradeState does
		/// that.
		/// </summary>
		public void Upgrade(UpgradeVO upgrade) {
			if (upgrade == null) return;

			if (upgrade.IsInterior ()) {
				UpgradeInterior ((InteriorVO)upgrade);
			} else {
				UpgradeKitchen ((KitchenVO)upgrade);
			}
		}

		/// <summary>
		/// The shop's list must already be cached, because the dictionary is indexed directly and
		/// throws for a missing key.
		/// </summary>
		public void UpgradeKitchen(KitchenVO kitchenVO) {
			Dictionary<int, List<KitchenVO>> datas = kitchenVO.IsFood() ? m_foodDatas : m_cookwareDatas;

			foreach (KitchenVO data in datas[kitchenVO.GetShopCode ()]) {
				if (data.GetBaseType () != kitchenVO.GetBaseType ()) continue;

				data.Upgrade ();
			}
		}

		public void UpgradeInterior(InteriorVO interiorVO) {
			foreach (InteriorVO data in m_interiorDatas[interiorVO.GetShopCode ()]) {
				if (data.GetPosition () != interiorVO.GetPosition()) continue;

				data.Upgrade ();
			}
		}

        #endregion

        #region StartUpgrade

        /// <summary>
        /// Creates the starting interiors, cookwares and foods of a newly initialized shop.
        /// </summary>
        private void InitDafaultShopUpgrades(int shopCode) {
            CreateDefaultInteriors(shopCode);
            CreateDefaultUsebleCookwares(shopCode);
            CreateDefaultUsebleFoods(shopCode);
        }

        /// <summary>
        /// Starting interiors are the level-0 masters that need a clear level of at most 1 and have
        /// no row yet.
        /// </summary>
        private void CreateDefaultInteriors(int shopCode) {
            List<InteriorMasterVO> masters = m_masterProxy.GetInteriors(shopCode);

            if (masters == null) return;

            List<InteriorVO.Data> datas = new List<InteriorVO.Data>();

            foreach (InteriorMasterVO master in masters) {
                if (master.GetLevel() != 0) continue;
                if (master.GetRequireClearLevel() > 1) continue;

                if (IsExistInterior(master)) continue;

                datas.Add(BuildUsebleInterior(master));
            }

            CreateUsebleInteriors(shopCode, datas);
        }

        /// <summary>
        /// Adds the level-0 interiors unlocked by clearedLevel, unless a cached interior already
        /// uses the same position or a row for it exists. The shop's cached list must exist.
        /// </summary>
        private void CreateReleaseUsebleInteriors(int shopCode, int clearedLevel = 0) {
            List<InteriorVO.Data> datas = new List<InteriorVO.Data>();

            foreach (InteriorMasterVO master in m_masterProxy.GetInteriors(shopCode)) {
                if (master.GetLevel() != 0) continue;
                if (master.GetRequireClearLevel() > clearedLevel) continue;

                bool isLockedUpgrade = false;

                foreach (InteriorVO value in m_interiorDatas[shopCode]) {
                    if (value.GetPosition() != master.GetPosition()) continue;

                    isLockedUpgrade = true;
                    break;
                }

                if (isLockedUpgrade) continue;
                if (IsExistInterior(master)) continue;

                datas.Add(BuildUsebleInterior(master));
            }

            CreateUsebleInteriors(shopCode, datas);
        }

        /// <summary>
        /// An interior row is identified by shop code and position.
        /// </summary>
        private bool IsExistInterior(InteriorMasterVO master) {
            LocalDataBuilder.WherePair[] wheres = new LocalDataBuilder.WherePair[] {
                        new LocalDataBuilder.WherePair ("shop_code", master.GetShopCode()),
                        new LocalDataBuilder.WherePair ("position", master.GetPosition()),
            };

            return m_localDataBuilder.IsExist(LocalDataBuilder.INTERIOR_TABLE_NAME, wheres);
        }

        private InteriorVO.Data BuildUsebleInterior(InteriorMasterVO master) {
            InteriorVO.Data data = new InteriorVO.Data();

            data.level = master.GetLevel();
            data.position = master.GetPosition();
            data.is_construction = 0;
            data.on_upgraded_at = 0;
            data.shop_code = master.GetShopCode();

            return data;
        }

        /// <summary>
        /// Saves the rows and appends matching VOs to the shop's cached list, creating the list if
        /// needed. An empty list does nothing.
        /// </summary>
        private void CreateUsebleInteriors(int shopCode, List<InteriorVO.Data> datas) {
            if (datas.Count <= 0) return;

            m_localDataBuilder.SaveDatas(datas.ToArray(), true);

            foreach (InteriorVO.Data x in datas) {
                InteriorVO vo = new InteriorVO(x);
                List<InteriorVO> interiors;
                if (!m_interiorDatas.TryGetValue(shopCode, out interiors)) {
                    interiors = new List<InteriorVO>();
                    m_interiorDatas.Add(shopCode, interiors);
                }
                interiors.Add(vo);
            }
        }

        /// <summary>
        /// Starting cookwares are the level-0 masters that need a clear level of at most 1 and have
        /// no row yet.
        /// </summary>
        private void CreateDefaultUsebleCookwares(int shopCode) {
            List<CookwareMasterVO> masters = m_masterProxy.GetCookwares(shopCode);

            if (masters == null) return;

            List<KitchenVO.Data> datas = new List<KitchenVO.Data>();

            foreach (CookwareMasterVO master in masters) {
                if (master.GetLevel() != 0) continue;
                if (master.GetRequireClearLevel() > 1) continue;

                if (IsExistCookware(master)) continue;

                datas.Add(BuildUsebleCookware(master));
            }

            CreateUsebleCookwares(shopCode, datas);
        }

        /// <summary>
        /// Adds the level-0 cookwares unlocked by clearedLevel, unless a cached cookware has the
        /// same base type or a row for it exists. The shop's cached list must exist.
        /// </summary>
        public void CreateReleaseUsebleCookware(int shopCode, int clearedLevel = 0) {
            List<KitchenVO.Data> datas = new List<KitchenVO.Data>();

            foreach (CookwareMasterVO master in m_masterProxy.GetCookwares(shopCode)) {
                if (master.GetLevel() != 0) continue;
                if (master.GetRequireClearLevel() > clearedLevel) continue;

                bool isLockedUpgrade = false;

                foreach (KitchenVO value in m_cookwareDatas[shopCode]) {
                    if (value.GetBaseType() != master.GetBaseType()) continue;

                    isLockedUpgrade = true;
                    break;
                }

                if (isLockedUpgrade) continue;
                if (IsExistCookware(master)) continue;

                datas.Add(BuildUsebleCookware(master));
            }

            CreateUsebleCookwares(shopCode, datas);
        }

        /// <summary>
        /// Cookware and food rows are identified by shop code and base type.
        /// </summary>
        private bool IsExistCookware(KitchenMasterVO master) {
            LocalDataBuilder.WherePair[] wheres = new LocalDataBuilder.WherePair[] {
                        new LocalDataBuilder.WherePair ("shop_code", master.GetShopCode()),
                        new LocalDataBuilder.WherePair ("type", master.GetBaseType()),
            };

            return m_localDataBuilder.IsExist(LocalDataBuilder.COOKWARE_TABLE_NAME, wheres);
        }

        private KitchenVO.Data BuildUsebleCookware(KitchenMasterVO master) {
            KitchenVO.Data data = new KitchenVO.Data();

            data.level = master.GetLevel();
            data.type = master.GetBaseType();
            data.is_construction = 0;
            data.on_upgraded_at = 0;
            data.shop_code = master.GetShopCode();

            return data;
        }

        /// <summary>
        /// Saves cookware rows to the cookware table and appends their VOs to the shop's cached
        /// list.
        /// </summary>
        private void CreateUsebleCookwares(int shopCode, List<KitchenVO.Data> datas) {
            if (datas.Count <= 0) return;

            m_localDataBuilder.SaveDatas(datas.ToArray(), LocalDataBuilder.COOKWARE_TABLE_NAME, true);

            foreach (KitchenVO.Data x in datas) {
                KitchenVO vo = new KitchenVO(x);
                List<KitchenVO> cookwares;
                if (!m_cookwareDatas.TryGetValue(shopCode, out cookwares)) {
                    cookwares = new List<KitchenVO>();
                    m_cookwareDatas.Add(shopCode, cookwares);
                }
                cookwares.Add(vo);
            }
        }

        /// <summary>
        /// Starting foods are the level-0 masters with no required clear level, plus bonus foods
        /// whatever their requirement.
        /// </summary>
        private void CreateDefaultUsebleFoods(int shopCode) {
            List<FoodstuffMasterVO> masters = m_masterProxy.GetFoodstuffs(shopCode);

            if (masters == null) return;

            List<KitchenVO.Data> datas = new List<KitchenVO.Data>();

            foreach (FoodstuffMasterVO master in masters) {
                if (master.GetLevel() != 0) continue;
                if (master.GetRequireClearLevel() > 0 && !master.IsBonus()) continue;

                if (IsExistFood(master)) continue;

                datas.Add(BuildUsebleFood(master));
            }

            CreateUsebleFoods(shopCode, datas);
        }

        /// <summary>
        /// Runs the three release steps for foods, cookwares and interiors after a clear of
        /// cleardLevel.
        /// </summary>
        public void CreateReleaseUsebles(int shopCode, int cleardLevel) {
            CreateReleaseUsebleFoods(shopCode, cleardLevel);
            CreateReleaseUsebleCookware(shopCode, cleardLevel);
            CreateReleaseUsebleInteriors(shopCode, cleardLevel);
        }

        /// <summary>
        /// Works like the other release methods, with one difference. On reaching a bonus master,
        /// it unlocks the shop's bonus if that is still locked and then ends the loop, so masters
        /// listed after it are not examined in this call.
        /// </summary>
        public void CreateReleaseUsebleFoods(int shopCode, int clearedLevel = 0) {
            List<KitchenVO.Data> datas = new List<KitchenVO.Data>();

            foreach (FoodstuffMasterVO master in m_masterProxy.GetFoodstuffs(shopCode)) {
                if (master.GetLevel() != 0) continue;
                if (master.GetRequireClearLevel() > clearedLevel) continue;

                bool isLockedUpgrade = false;

                if (master.IsBonus()) {
                    ShopProgressVO shopProgress = GetShopProgress(shopCode);

                    if (shopProgress.IsLockedBonus()) {
                        UnlockBonus(shopCode);
                    }

                    break;
                }

                foreach (KitchenVO value in m_foodDatas[shopCode]) {
                    if (value.GetBaseType() != master.GetBaseType()) continue;

                    isLockedUpgrade = true;
                    break;
                }

                if (isLockedUpgrade) continue;
                if (IsExistFood(master)) continue;

                datas.Add(BuildUsebleFood(master));
            }

            CreateUsebleFoods(shopCode, datas);
        }

        private bool IsExistFood(KitchenMasterVO master) {
            LocalDataBuilder.WherePair[] wheres = new LocalDataBuilder.WherePair[] {
                        new LocalDataBuilder.WherePair ("shop_code", master.GetShopCode()),
                        new LocalDataBuilder.WherePair ("type", master.GetBaseType()),
            };

            return m_localDataBuilder.IsExist(LocalDataBuilder.UPGRADE_FOOD_TABLE_NAME, wheres);
        }

        private KitchenVO.Data BuildUsebleFood(KitchenMasterVO master) {
            KitchenVO.Data data = new KitchenVO.Data();

            data.level = master.GetLevel();
            data.type = master.GetBaseType();
            data.is_construction = 0;
            data.on_upgraded_at = 0;
            data.shop_code = master.GetShopCode();

            return data;
        }

        /// <summary>
        /// Saves food rows to the upgrade food table and appends their VOs to the shop's cached
        /// list.
        /// </summary>
        private void CreateUsebleFoods(int shopCode, List<KitchenVO.Data> datas) {
            if (datas.Count <= 0) return;

            m_localDataBuilder.SaveDatas(datas.ToArray(), LocalDataBuilder.UPGRADE_FOOD_TABLE_NAME, true);

            foreach (KitchenVO.Data x in datas) {
                KitchenVO vo = new KitchenVO(x);
                List<KitchenVO> foods;
                if (!m_foodDatas.TryGetValue(shopCode, out foods)) {
                    foods = new List<KitchenVO>();
                    m_foodDatas.Add(shopCode, foods);
                }
                foods.Add(vo);
            }
        }
        #endregion

        #region Upgrade


        /// <summary>
        /// Writes an upgrade's current state to the table for its kind: interiors by shop and
        /// position, cookwares and foods by shop and type.
        /// </summary>
        public void UpdateUpgradeState(UpgradeVO upgrade) {
            if (upgrade == null) return;

            if (upgrade.IsInterior ()) {
                UpdateInteriorState((InteriorVO)upgrade);
            } else {
                UpdateKitchenState((KitchenVO)upgrade);
            }
        }

        public void UpdateKitchenState(KitchenVO upgrade) {
            if (upgrade.IsFoodstuff()) {
                UpdateFoodState(upgrade);
            } else {
                UpdateCookwareState(upgrade);
            }
        }

        public void UpdateInteriorState(InteriorVO vo) {
            LocalDataBuilder.WherePair[] wheres = new LocalDataBuilder.WherePair[] {
                        new LocalDataBuilder.WherePair ("shop_code", vo.GetShopCode()),
                        new LocalDataBuilder.WherePair ("position", vo.GetPosition())
            };

            m_localDataBuilder.UpdateData(vo.GetData(), wheres);
        }

        public void UpdateCookwareState(KitchenVO vo) {
            LocalDataBuilder.WherePair[] wheres = new LocalDataBuilder.WherePair[] {
						new LocalDataBuilder.WherePair ("shop_code", vo.GetShopCode()),
                        new LocalDataBuilder.WherePair ("type", vo.GetBaseType())
			};

            m_localDataBuilder.UpdateData(vo.GetData(), LocalDataBuilder.COOKWARE_TABLE_NAME, wheres);
        }

        public void UpdateFoodState(KitchenVO vo) {
            LocalDataBuilder.WherePair[] wheres = new LocalDataBuilder.WherePair[] {
						new LocalDataBuilder.WherePair ("shop_code", vo.GetShopCode()),
                        new LocalDataBuilder.WherePair ("type", vo.GetBaseType())
			};

            m_localDataBuilder.UpdateData(vo.GetData(), LocalDataBuilder.UPGRADE_FOOD_TABLE_NAME, wheres);
        }
        #endregion

        #region StageLogging

        /// <summary>
        /// Stores the play log as URL-escaped JSON with an endless flag and marks the user offline.
        /// SendPlayLogs sets the user back online once no logs remain.
        /// </summary>
        public void SavePlayLog(CookingRecordVO.PlayLog playLog, bool isEndless) {
            PlayLogVO.SaveData saveData;
            
			saveData.json = WWW.EscapeURL (LitJson.JsonMapper.ToJson (playLog));
			saveData.is_endless = isEndless ? 1 : 0;

            m_localDataBuilder.SaveData(saveData, true);

			m_user.SetLineState (UserVO.LineState.OFF_LINE);
			UpdateUserDB ();
        }
        #endregion

        #region ClearResults

        /// <summary>
        /// Undoes the URL escaping applied in SavePlayLog and restores the endless flag from its 0
        /// or 1 value.
        /// </summary>
        private List<PlayLogVO> GetPlayLogs() {
            PlayLogVO.SaveData[] datas = m_localDataBuilder.LoadDatas<PlayLogVO.SaveData>();

            List<PlayLogVO> results = new List<PlayLogVO>();

            foreach (PlayLogVO.SaveData data in datas) {
                results.Add(new PlayLogVO(WWW.UnEscapeURL(data.json), (data.is_endless == 1)));
            }

            return results;
        }

        /// <summary>
        /// Deletes only the logs whose endless flag matches.
        /// </summary>
        public void DeletePlayLogs(bool isEndless) {
            LocalDataBuilder.WherePair wheres = new LocalDataBuilder.WherePair("is_endless", isEndless ? 1 : 0);

            m_localDataBuilder.DeleteRecord<PlayLogVO.SaveData>(
                new LocalDataBuilder.WherePair[] { wheres }
            );
        }

        /// <summary>
        /// Uploads normal-stage logs first and then chains to SendExtraPlayLog for endless ones, so
        /// complete runs after both uploads. With no logs at all, the user is marked online and
        /// complete runs. On success the normal logs are deleted, the coin and exp from the
        /// response are applied, stage data the server corrected is written to level progress, and
        /// the user is marked online once nothing is left.
        /// </summary>
        public void SendPlayLogs(Callback complete, Callback error) {
            List<PlayLogVO> results = GetPlayLogs();

            if (results.Count == 0) {
				m_user.SetLineState (UserVO.LineState.ON_LINE);
                SafePerform(complete);
                return;
            }

            List<CookingRecordVO.Results> stageResults = new List<CookingRecordVO.Results>();
            int playLogNum = 0;

            foreach (PlayLogVO result in results) {
                if (result.IsEndless()) continue;

                string json = result.GetString();
                CookingRecordVO.PlayLog log = LitJson.JsonMapper.ToObject<CookingRecordVO.PlayLog>(json);

                if (!log.isEndless) stageResults.Add(log.results);

                ++playLogNum;
            }

            if (stageResults.Count == 0) {
                SendExtraPlayLog(complete, error);
                return;
            }

            Hashtable value = new Hashtable();
            // The results are packed with ComposeMessagePack and sent under the data key.
            value["data"] = ComposeMessagePack(stageResults.ToArray());

            Load(
                "/api/stages/cleared_logs",
                value,

                bytes => {
                    PlayLogs response = ParseVO<PlayLogs>(bytes);

                    List<int> clearedCodes = new List<int>(response.success);

                    clearedCodes.AddRange(response.accepted);
                    clearedCodes.AddRange(response.error);

                    // All stored normal logs are deleted as soon as the server answers, whichever
                    // result list each code appears in.
                    DeletePlayLogs(false);
                    AddCoinNum(response.coin);
                    UpdateExp(response.exp);
					// Endless logs may still be stored at this point, so online is set only when
					// none remain.
					if (GetPlayLogs().Count == 0) 
					{
						m_user.SetLineState (UserVO.LineState.ON_LINE);
						UpdateUserDB ();
					}

                    if (response.adjust_stage_datas != null && response.adjust_stage_datas.Length > 0) {
                        AdjustStageDatas(response.adjust_stage_datas);
                    }

                    SendExtraPlayLog(complete, error);
                },

                www => {
                    SafePerform(error);
                },

                0
            );
        }

        /// <summary>
        /// Uploads endless logs the same way and deletes them on success. If there are none,
        /// complete runs without a request.
        /// </summary>
        private void SendExtraPlayLog(Callback complete, Callback error) {
            List<PlayLogVO> results = GetPlayLogs();

            if (results.Count == 0) {
                m_user.SetLineState(UserVO.LineState.ON_LINE);
                SafePerform(complete);
                return;
            }

            List<CookingRecordVO.ExtraResults> stageResults = new List<CookingRecordVO.ExtraResults>();

            foreach (PlayLogVO result in results) {
                if (!result.IsEndless()) continue;

                string json = result.GetString();
                CookingRecordVO.PlayLog log = LitJson.JsonMapper.ToObject<CookingRecordVO.PlayLog>(json);

                if (log.isEndless) stageResults.Add(log.extraResults);
            }

            if (stageResults.Count == 0) {
                SafePerform(complete);
                return;
            }

            Hashtable value = new Hashtable();
            value["data"] = ComposeMessagePack(stageResults.ToArray());

            Load(
                "/api/stages/extra/cleared_logs",
                value,

                bytes => {
                    PlayLogs response = ParseVO<PlayLogs>(bytes);

                    List<int> clearedCodes = new List<int>(response.success);

                    clearedCodes.AddRange(response.accepted);
                    clearedCodes.AddRange(response.error);

                    DeletePlayLogs(true);
                    if (GetPlayLogs().Count == 0) 
                    {
                        m_user.SetLineState(UserVO.LineState.ON_LINE);
                        UpdateUserDB();
                    }

                    if (response.adjust_stage_datas != null && response.adjust_stage_datas.Length > 0) {
                        AdjustStageDatas(response.adjust_stage_datas);
                    }

                    SafePerform(complete);
                },

                www => {
                    SafePerform(error);
                },

                0
            );
        }

        private void AdjustStageDatas(AdjustStageData[] datas) {
            foreach (AdjustStageData data in datas) {
                AdjustStageDatas(data);
            }
        }

        /// <summary>
        /// Finds the level progress whose unique id equals the server's code, overwrites its
        /// earnings, score, stars and combo count, writes the row and stops. Codes with no match
        /// change nothing.
        /// </summary>
        private void AdjustStageDatas(AdjustStageData stageData) {
            foreach (KeyValuePair<int, List<ShopLevelProgressVO>> shopDatas in m_shopLevelProgresses) {
                foreach (ShopLevelProgressVO shopLevelData in shopDatas.Value) {
                    if (stageData.code != shopLevelData.GetUniqueId()) continue;

                    ShopLevelProgressVO.Data shopLevelDatas = shopLevelData.GetData();
                    
                    shopLevelDatas.coin = stageData.max_earnings;
                    shopLevelDatas.score = stageData.score;
                    shopLevelDatas.star_num = stageData.earnings_stars;
                    shopLevelDatas.combo_count = stageData.combo_count;

                    UpdateShopLevelProgress(shopLevelDatas);

                    return;
                }
            }
        }
        #endregion

        #region Achievement

        /// <summary>
        /// Loads trophies first when they have not been loaded, since cats are built while trophies
        /// load.
        /// </summary>
        public Dictionary<int, List<CatVO>> GetCats() {
            if (m_trophys == null) LoadTrophys();

            return m_cats;
        }

        /// <summary>
        /// Each Have*Cat method scans every cat group and returns true on the first cat of its
        /// kind, skipping null entries.
        /// </summary>
        public bool HaveShipCat() {
            foreach (KeyValuePair<int, List<CatVO>> catPair in GetCats()) {
                foreach (CatVO cat in catPair.Value) {
                    if (cat == null) continue;
                    if (!cat.IsShipCat()) continue;

                    return true;
                }
            }

            return false;
        }

		public bool HaveHotelCat() {
			foreach (KeyValuePair<int, List<CatVO>> catPair in GetCats()) {
				foreach (CatVO cat in catPair.Value) {
					if (cat == null) continue;
					if (!cat.IsHotelCat()) continue;

					return true;
				}
			}

			return false;
		}

		public bool HaveMenuCat() {
			foreach (KeyValuePair<int, List<CatVO>> catPair in GetCats()) {
				foreach (CatVO cat in catPair.Value) {
					if (cat == null) continue;
					if (!cat.IsMenuCat()) continue;

					return true;
				}
			}

			return false;
		}
		
		public bool HaveHeaderCat() {
			foreach (KeyValuePair<int, List<CatVO>> catPair in GetCats()) {
				foreach (CatVO cat in catPair.Value) {
					if (cat == null) continue;
					if (!cat.IsHeaderCat()) continue;
					
					return true;
				}
			}
			
			return false;
		}

        /// <summary>
        /// Returns a new flat list of every loaded trophy, loading them first if needed.
        /// </summary>
        public List<TrophyVO> GetTrophys() {
            List<TrophyVO> results = new List<TrophyVO>();

            if (m_trophys == null) LoadTrophys();

            foreach (List<TrophyVO> datas in m_trophys.Values) {
                results.AddRange(datas);
            }

            return results;
        }

        /// <summary>
        /// Returns null when no trophies of that type are loaded.
        /// </summary>
        public List<TrophyVO> GetTrophys(int trophyType) {
            List<TrophyVO> results = null;

            if (m_trophys == null) LoadTrophys();

            m_trophys.TryGetValue(trophyType, out results);

            return results;
        }

        /// <summary>
        /// CreateTrophy builds type 3 trophies as MedalVO, which is what makes this cast hold.
        /// </summary>
        public List<MedalVO> GetMedals() {

            List<TrophyVO> trophys = GetTrophys(3);

            if (trophys == null) return null;

            return trophys.ConvertAll<MedalVO>(delegate(TrophyVO value) {
                return (MedalVO)value;
            });
        }

        public MedalVO GetMedal(int code) {
            return (MedalVO)GetTrophy(3, code);
        }

        public TrophyVO GetTrophy(int trophyType, int trophyCode) {
            List<TrophyVO> vos = GetTrophys(trophyType);

            if (vos == null) return null;

            return vos.Find(delegate(TrophyVO vo) {
                return vo.GetCode() == trophyCode;
            });
        }

        /// <summary>
        /// Clears the earlier new flags, then creates and saves each trophy that is not yet known
        /// for its type and code. New cats are flagged new and listed for GetNewTrophys.
        /// </summary>
        private void RespondedTrophy(TrophyVO.Data[] trophys) {
            ClearNewTrophys();

            foreach (TrophyVO.Data data in trophys) {
                TrophyVO trophy = GetTrophy(data.type, data.code);

                if (trophy != null) continue;

                trophy = CreateTrophy(data);

                CreateTrophyRecord(trophy);

                if (!trophy.IsCat()) continue;

                trophy.SetIsNew(true);
                m_newTrophys.Add(trophy);
            }
        }

        private void ClearNewTrophys() {
            foreach (TrophyVO trophy in m_newTrophys) {
                if (trophy == null) continue;
                trophy.SetIsNew(false);
            }

            m_newTrophys.Clear();
        }

        private void CreateTrophyRecord(TrophyVO value) {
            if (value == null) return;

            m_localDataBuilder.SaveData(value.GetData(), true);
        }

        public void UpdateTrophyRecords(List<TrophyVO> values) {
            if (values == null) return;

            foreach (TrophyVO value in values) {
                UpdateTrophyRecord(value);
            }
        }

        private void UpdateTrophyRecord(TrophyVO value) {
            if (value == null) return;

            LocalDataBuilder.WherePair[] wheres = new LocalDataBuilder.WherePair[] {
                new LocalDataBuilder.WherePair ("type", value.GetTrophyType()),
                new LocalDataBuilder.WherePair ("code", value.GetCode())
            };

            m_localDataBuilder.UpdateData(value.GetData(), wheres);
        }

        /// <summary>
        /// The dictionary is created before loading so that AddTrophy, which calls GetTrophys, does
        /// not start a second load. Each value of ETrophyType is then loaded from its rows.
        /// </summary>
        private void LoadTrophys() {
            if (m_trophys == null) m_trophys = new Dictionary<int, List<TrophyVO>>();

            m_trophys.Clear();

            foreach (TrophyVO.ETrophyType type in Utils.GetEnumValues<TrophyVO.ETrophyType>()) {
                LoadTrophys((int)type);
            }
        }

        private void LoadTrophys(int trophyType) {
            LocalDataBuilder.WherePair[] wheres = new LocalDataBuilder.WherePair[] {
                new LocalDataBuilder.WherePair("type", trophyType)
            };

            TrophyVO.Data[] datas = m_localDataBuilder.LoadDatas<TrophyVO.Data>(wheres);

            foreach (TrophyVO.Data data in datas) {
                CreateTrophy(data);
            }
        }

        /// <summary>
        /// Builds the VO class for the trophy's type: 1 as CatVO grouped by its group type, 2 as
        /// ShopIconVO, and 3 as MedalVO. Each gets its master attached and is added to its own list
        /// and to m_trophys. Other types return null and are not stored.
        /// </summary>
        private TrophyVO CreateTrophy(TrophyVO.Data data) {
            if (data.type == 1) {
                CatVO value = new CatVO(data);
                value.SetCatMaster(m_masterProxy.GetCatMaster(data.code));
                List<CatVO> catValues = null;

                if (!m_cats.TryGetValue(value.GetGroupType(), out catValues)) {
                    catValues = new List<CatVO>();
                    m_cats.Add(value.GetGroupType(), catValues);
                }

                catValues.Add(value);
                AddTrophy(value);

                return value;
            }

            if (data.type == 2) {
                ShopIconVO value = new ShopIconVO(data);
                value.SetShopIconMaster(m_masterProxy.GetShopIconMaster(data.code));
                m_shopIcons.Add(value);
                AddTrophy(value);
                return value;
            }

            if (data.type == 3) {
                MedalVO value = new MedalVO(data);
                value.SetMedalMaster(m_masterProxy.GetMedalMaster(data.code));
                m_medals.Add(value);
                AddTrophy(value);
                return value;
            }

            return null;
        }

        /// <summary>
        /// Appends to the list for the trophy's type, creating the list on first use.
        /// </summary>
        private void AddTrophy(TrophyVO trophy) {
            List<TrophyVO> trophys = GetTrophys(trophy.GetTrophyType());

            if (trophys == null) {
                trophys = new List<TrophyVO>();
                m_trophys.Add(trophy.GetTrophyType(), trophys);
            }

            trophys.Add(trophy);
        }

        public List<TrophyVO> GetNewTrophys() {
            return m_newTrophys;
        }

        public List<AchievementVO> GetAchievements() {
            if (m_achievements == null) LoadAchievements();

            return m_achievements;
        }

        /// <summary>
        /// Rebuilds the list from every stored achievement row, skipping rows whose code has no
        /// trophy master.
        /// </summary>
        private void LoadAchievements() {
            if (m_achievements == null) m_achievements = new List<AchievementVO>();

            m_achievements.Clear();

            AchievementVO.Data[] datas = m_localDataBuilder.LoadDatas<AchievementVO.Data>();

            foreach (AchievementVO.Data data in datas) {
                AchievementVO achievement = new AchievementVO(data);

                TrophyMasterVO trophy = m_masterProxy.GetTrophyMaster(achievement.GetCode());

                if (trophy == null) continue;

                achievement.SetTrophyMaster(trophy);
                m_achievements.Add(achievement);
            }
        }

        /// <summary>
        /// Builds three comma-separated code lists, one each for cats, shop icons and medals; cat
        /// codes 5 and 7 give cats "5,7". Trophies without a master are left out. finish runs
        /// whether the report succeeds or fails.
        /// </summary>
        public void RequestResponded(TrophyVO.Data[] trophys, Callback finish) {
            Hashtable value = new Hashtable();
            value["cats"] = string.Empty;
            value["shop_icons"] = string.Empty;
            value["medals"] = string.Empty;

            foreach (TrophyVO.Data data in trophys) {
                string community_play_count = data.code.ToString();
                TrophyMasterVO trophy = m_masterProxy.GetTrophyMaster(data.type, data.code);

                if (trophy == null) continue;

                if (trophy.IsCat()) {
                    if (!string.IsNullOrEmpty((string)value["cats"])) {
                        value["cats"] += ",";
                    }

                    value["cats"] += community_play_count;

                } else if (trophy.IsShopIcon()) {
                    if (!string.IsNullOrEmpty((string)value["shop_icons"])) {
                        value["shop_icons"] += ",";
                    }

                    value["shop_icons"] += community_play_count;

                } else if (trophy.IsMedal()) {
                    if (!string.IsNullOrEmpty((string)value["medals"])) {
                        value["medals"] += ",";
                    }

                    value["medals"] += community_play_count;

                }
            }

            Load(
                "/api/trophies/responded",
                value,

                bytes => {
                    SafePerform(finish);
                },

                www => {
                    SafePerform(finish);
                },

                0
            );
        }

        /// <summary>
        /// Saves the row and reloads the whole achievement list so the new entry appears in it.
        /// </summary>
        public void CreateAchivementRecord(AchievementVO value)
        {
            m_localDataBuilder.SaveData(value.GetData(), true);
			LoadAchievements ();
        }

        /// <summary>
        /// Finds the achievement row to update by its code.
        /// </summary>
        public void UpdateAchievement(AchievementVO value) {
            LocalDataBuilder.WherePair[] wheres = new LocalDataBuilder.WherePair[] {
                new LocalDataBuilder.WherePair ("code", value.GetCode())
            };

            m_localDataBuilder.UpdateData(value.GetData(), wheres);
        }

        #endregion

        /// <summary>
        /// Adds up the high scores of every cached level progress across all shops.
        /// </summary>
        public uint GetTotalScore()
        {
            uint score = 0;

            foreach (ShopLevelProgressVO progress in GetShopLevelProgresses())
            {
                score += ((uint)progress.GetHighScore());
            }

            return score;
        }

        /// <summary>
        /// Returns the cached list when there is one. Otherwise it loads the shop's rows and caches
        /// a non-empty result. An empty result triggers creation of the default interiors, which
        /// CreateUsebleInteriors caches. If no defaults are created either, the method returns
        /// null.
        /// </summary>
        public List<InteriorVO> CreateInteriorVO(int shopCode) {
			List<InteriorVO> interiors;

            if (m_interiorDatas.TryGetValue(shopCode, out interiors)) {
                return interiors;
            }

            interiors = new List<InteriorVO>();

            LocalDataBuilder.WherePair[] wheres = new LocalDataBuilder.WherePair[] {
                new LocalDataBuilder.WherePair ("shop_code", shopCode)
            };

            InteriorVO.Data[] interiorDatas = m_localDataBuilder.LoadDatas<InteriorVO.Data>(wheres);
            if (interiorDatas == null) return null;

            foreach (InteriorVO.Data data in interiorDatas) {
                interiors.Add(new InteriorVO(data));
            }
            
            if (interiors != null && interiors.Count > 0) {
                m_interiorDatas.Add(shopCode, interiors);
            } else {
                CreateDefaultInteriors(shopCode);
                m_interiorDatas.TryGetValue(shopCode, out interiors);
            }

			return interiors;
        }

        /// <summary>
        /// Follows the same cache-then-database-then-defaults order as CreateInteriorVO, using the
        /// upgrade food table and CreateDefaultUsebleFoods.
        /// </summary>
        public List<KitchenVO> CreateFoodVO(int shopCode) {
            List<KitchenVO> foods;

            if (m_foodDatas.TryGetValue(shopCode, out foods)) {
                return foods;
            }

            foods = new List<KitchenVO>();

            LocalDataBuilder.WherePair[] wheres = new LocalDataBuilder.WherePair[] {
                new LocalDataBuilder.WherePair ("shop_code", shopCode)
            };

            KitchenVO.Data[] foodDatas = m_localDataBuilder.LoadDatas<KitchenVO.Data>(LocalDataBuilder.UPGRADE_FOOD_TABLE_NAME, wheres);

            foreach (KitchenVO.Data data in foodDatas) {
                foods.Add(new KitchenVO(data));
            }

            if (foods != null && foods.Count > 0) {
                m_foodDatas.Add(shopCode, foods);
            } else {
                CreateDefaultUsebleFoods(shopCode);
                m_foodDatas.TryGetValue(shopCode, out foods);
            }

			return foods;
        }

        /// <summary>
        /// Follows the same order for cookwares, using the cookware table and
        /// CreateDefaultUsebleCookwares.
        /// </summary>
        public List<KitchenVO> CreateCookwareVO(int shopCode) {
            List<KitchenVO> cookwares;

            if (m_cookwareDatas.TryGetValue(shopCode, out cookwares)) {
                return cookwares;
            }

            cookwares = new List<KitchenVO>();

            LocalDataBuilder.WherePair[] wheres = new LocalDataBuilder.WherePair[] {
                new LocalDataBuilder.WherePair ("shop_code", shopCode)
            };

            KitchenVO.Data[] cookwareDatas = m_localDataBuilder.LoadDatas<KitchenVO.Data>(LocalDataBuilder.COOKWARE_TABLE_NAME, wheres);

            foreach (KitchenVO.Data data in cookwareDatas) {
                cookwares.Add(new KitchenVO(data));
            }

            if (cookwares != null && cookwares.Count > 0) {
                m_cookwareDatas.Add(shopCode, cookwares);
            } else {
                CreateDefaultUsebleCookwares(shopCode);
                m_cookwareDatas.TryGetValue(shopCode, out cookwares);
            }

			return cookwares;
        }

		/// <summary>
		/// Drops the cached cookware list and rebuilds it from the database.
		/// </summary>
		public void ResetCookwareVO(int shopCode) {
			List<KitchenVO> cookwares;

			if (m_cookwareDatas.TryGetValue(shopCode, out cookwares)) {
				m_cookwareDatas.Remove (shopCode);
			}

			CreateCookwareVO (shopCode);
		}

        public FortuneVO GetFortuneVO() {
			return m_fortuneVO;
		}

		/// <summary>
		/// callback also runs on error, and m_fortuneVO then keeps its earlier value.
		/// </summary>
		public void LoadFortune(Callback callback) {
			Load ("/api/users/fortune", 
				bytes => {
					FortuneVO.Data data = ParseVO<FortuneVO.Data>(bytes);
					m_fortuneVO = new FortuneVO (data);
					SafePerform (callback);
				}, 
				www => {
					SafePerform (callback);
				}
			);
		}

		/// <summary>
		/// Counts plays only while reviews are available; otherwise the counter is reset to 0.
		/// </summary>
		public void UpdatePlayCount()
		{
			if (m_user.IsReviewAvailable())
			{
				GamePrefs.AddInt(ReviewMasterVO.PLAY_COUNT_KEY, 1);
			} else
			{
				GamePrefs.SetInt(ReviewMasterVO.PLAY_COUNT_KEY, 0);
			}
		}

		/// <summary>
		/// Clears the shown flag only for review masters that allow redisplay.
		/// </summary>
		private void ResetReview()
		{
			List<ReviewMasterVO> values = m_masterProxy.GetReviewMasters ();
			if (values == null) return;
			foreach (ReviewMasterVO value in values) {
				if (value.Redisplay ()) {
					GamePrefs.SetBool (ReviewMasterVO.REVIEW_KEY + value.GetCode (), false);
				}
			}
		}

		/// <summary>
		/// True only when reviews are available, a play-count review master matches the current
		/// count exactly, and its prompt has not been shown. In addition, that master must allow
		/// redisplay or the user must not have reviewed yet. With masters at 10 and 30 plays, the
		/// prompt can appear at play 10 but not at play 11.
		/// </summary>
		public bool IsReviewPlayCount(){
			if (IsReviewFinishCurrentVersion ()) return false;
			
			ReviewMasterVO value = GetReviewMasterPlayCount();
			
			if (value == null) return false;
			
			if (GamePrefs.GetBool (ReviewMasterVO.REVIEW_KEY + value.GetCode (), false)) {
				return false;
			}

			if (value.Redisplay ()) return true;
			return !IsReviewFinish ();
		}

		/// <summary>
		/// Picks, among GetReviewMasters(2), the master whose value equals the stored play count;
		/// the match is exact equality.
		/// </summary>
		public ReviewMasterVO GetReviewMasterPlayCount(){
			List<ReviewMasterVO> values = m_masterProxy.GetReviewMasters(2);
			if (values == null) return null;
			return values.Find (delegate(ReviewMasterVO value) {
				return value.GetValue () == GamePrefs.GetInt(ReviewMasterVO.PLAY_COUNT_KEY, 0);
			});
		}
		
		/// <summary>
		/// Same test tied to a shop. It uses the master from GetReviewMaster, whose value must
		/// equal the shop's highest cleared level. The shop's progress must be cached.
		/// </summary>
		public bool IsReviewShopClearLevel(int shopCode){
			if (IsReviewFinishCurrentVersion ()) return false;
			
			ReviewMasterVO value = GetReviewMaster (shopCode);
			
			if (value == null) return false;
			
			if (GamePrefs.GetBool (ReviewMasterVO.REVIEW_KEY + value.GetCode (), false)) {
				return false;
			}
	
			if (value.Redisplay ()) return true;

			return !IsReviewFinish ();
		}
		
		public void CheckReview(int reviewCode){
			GamePrefs.SetBool (ReviewMasterVO.REVIEW_KEY + reviewCode, true);
		}
		
		public ReviewMasterVO GetReviewMaster(int shopCode){
			List<ReviewMasterVO> values = m_masterProxy.GetReviewMasters(1, shopCode);
			if (values == null) return null;
			ShopProgressVO shopProgress = GetShopProgress (shopCode);
			return values.Find (delegate(ReviewMasterVO value) {
				return value.GetValue () == shopProgress.GetHighestCleardLevel();
			});
		}
		
		/// <summary>
		/// Reviews being unavailable counts as finished for this version.
		/// </summary>
		public bool IsReviewFinishCurrentVersion(){
			UserVO user = GetUser ();
			return !user.IsReviewAvailable ();
		}
		
		public bool IsReviewFinish(){
			UserVO user = GetUser ();
			return user.IsReviewed ();
		}
		
		/// <summary>
		/// On success it turns reviews off, which also marks the user reviewed. It then resets the
		/// play counter, because UpdatePlayCount now sees reviews off, and marks every review
		/// master as shown. Errors are ignored.
		/// </summary>
		public void RequestReview()
		{
			string api = "/api/users/reviewed_present";
			
			onComplete complete = (byte[] data) => {
                UpdateReviewAvailable(false);
                UpdatePlayCount();
				
				Review();
			};
			
			onError error = (www) => {
				return;
			};
			
			Load (api, complete, error);
		}

        private void Review()
        {
			List<ReviewMasterVO> reviews = m_masterProxy.GetReviewMasters ();
			if (reviews == null) return;
			foreach (ReviewMasterVO review in reviews) {
				GamePrefs.SetBool(ReviewMasterVO.REVIEW_KEY + review.GetCode (), true);
            }
        }

		/// <summary>
		/// Requires a bingo already loaded by LoadLoginBonus. It posts that bingo's code, rebuilds
		/// the bingo from the response, and sets coin and free gems to the returned totals.
		/// </summary>
		public void RequestOneMoreBingo(Callback completed, System.Action<ErrorCode> errored)
		{
			string api = "/api/users/extra_bingo";

			Hashtable req = new Hashtable ();
			req["bingo_code"] = m_bingo.GetCode ();

			onComplete onComplete = (bytes) =>
			{
				BingoVO.Data data = ParseVO<BingoVO.Data>(bytes);
				CreateBingo(data);

				UpdateCoinNum(data.coin);
				UpdateFreeGemNum(data.free_gem);

				SafePerform(completed);
			};

			onError onError = (www) => {
				SafePerform(errored, ApiLoader.GetErrorCode(www));
			};
			
			Load(api, req, onComplete, onError);
		}

        /// <summary>
        /// Wraps each seat with a 1-based index and its master. Whenever a seat has a non-zero
        /// preview index, the seat before it gets last index 0: in seats A, B and C where only C
        /// has a preview index, B's last index becomes 0.
        /// </summary>
        private void CreateBingo(BingoVO.Data data) {
            m_bingo = new BingoVO (data);

			m_bingo.SetBannerMaster (GetMasterProxy ().GetBannerMaster (m_bingo.GetBannerCode ()));

			List<BingoSeatVO> values = new List<BingoSeatVO> ();
			int index = 1;

			BingoSeatVO before = null;

            foreach (BingoSeatVO.Data seat in m_bingo.GetSeats()) {
				BingoSeatVO value = new BingoSeatVO (seat);
				value.SetIndex (index);
				value.SetBingoSeatMaster (GetMasterProxy ().GetBingoSeatMaster (value.GetCode ()));
				values.Add (value);

				if (before != null && value.GetPreviewIndex () != 0) {
					before.SetLastIndex(0);
				}

				before = value;
				index++;
            }

			m_bingo.SetBingoSeats (values);
        }

		public BingoVO GetBingo()
		{
			return m_bingo;
		}

		#region フェイスブック連携

		FacebookProxy GetFacebookProxy() {
			return m_rootProxy.GetFacebookProxy();
		}

		/// <summary>
		/// FacebookSDKを用いたログイン
		/// </summary>
		public bool IsLoggedInFaceBook() {
			return GetFacebookProxy().IsLoggedIn();
		}

		/// <summary>
		/// リンク済みかどうか
		/// </summary>
		public bool IsLinkedFacebook() {
			// Linked only when the SDK session is logged in and the user record also holds a
			// Facebook link.
			return GetFacebookProxy().IsLoggedIn() && m_user.IsLinkedFacebook();
        }

		/// <summary>
		/// Facebookログイン実行
		/// </summary>
		public void RequestFacebookLogin (Callback complete = null, Callback error = null) {
			GetFacebookProxy().RequestLogin (complete, error);
		}

		/// <summary>
		/// Facebookログアウト実行
		/// </summary>
		public void RequestFacebookLogout (){
			GetFacebookProxy().RequestLogout ();
		}

		/// <summary>
		/// Facebook User情報をリクエスト
		/// </summary>
		public void RequestFacebookUserInfo(System.Action<ResponseUserInfo> complete = null, Callback error = null) {
			// Stores the Facebook name on the user and persists it before complete sees the
			// response.
			GetFacebookProxy().RequestUserInfo(
				(ResponseUserInfo response) => {
					UpdateFacebookName(response.name);

					SafePerform(complete, response);
				},
				error
			);
		}

		/// <summary>
		/// FacebookIDをUserDBに登録する
		/// </summary>
		public void RequestLinkFacebook (string id, string profile_url, Callback complete, Callback error) {
			// Stores the id and image that the server returns, rather than the arguments, and
			// persists them.
			string api = "/api/users/link_facebook";

			Hashtable req = new Hashtable ();
			req["facebook_id"] = id;
			req["facebook_profile_image"] = profile_url;

			Load(api, req, (bytes) => {
				UserVO.ResponseUser data = ParseVO<UserVO.ResponseUser>(bytes);

				m_user.SetFacebookId(data.facebook_id);
				m_user.SetFacebookProfileImage(data.facebook_profile_image);
				UpdateUserDB(m_user.GetData());

				SafePerform(complete);
			}, (www) => {
				SafePerform(error);
			});
		}

		/// <summary>
		/// /api/users/unlink_facebook
		/// </summary>
		public void RequestUnlinkFacebook(Callback complete, Callback error) {
			// Logs out of the SDK before the request, so the session ends even if the request
			// fails. On success the server's Facebook fields are stored and the friend list is
			// emptied.
			GetFacebookProxy().RequestLogout();

			string api = "/api/users/unlink_facebook";

			Load(api, (bytes) => {
				UserVO.ResponseUser data = ParseVO<UserVO.ResponseUser>(bytes);

				m_user.SetFacebookId(data.facebook_id);
				m_user.SetFacebookProfileImage(data.facebook_profile_image);
				UpdateUserDB(m_user.GetData());
				m_friends.Clear ();

				SafePerform(complete);
			}, (www) => {
                SafePerform(error);
            });
		}

		public void OnRequestFacebookFriend(IResult result) {

		}



		#endregion

        /// <summary>
        /// After a successful post report, the share-bonus preference for that SNS is set to false.
        /// </summary>
        public void RequestPosted(int snsType, Callback complete = null, Callback error = null)
        {
            string api = "/api/users/sns_posted_present";

			Hashtable value = new Hashtable();
			value.Add("sns_type", snsType);

			Load (api, value,
			(bytes) => {
				GamePrefs.SetBool(GameUtils.GetShareBonusKey(snsType), false);
                SafePerform(complete);
            },
			(www) => {
				SafePerform(error);
			});
        }

		/// <summary>
		/// Sends the environments request without any completion or error handlers.
		/// </summary>
		public void RequestEnvironments() {
			string api = "/api/registration/environments";
			Load(api);
        }

		public void RequestUpdatePushToken(string pushToken, Callback complete = null, Callback error = null)
		{
			string api = "/api/users/update_push_token";
			Hashtable value = new Hashtable();
			value.Add("push_token", pushToken);
			Load (api, value,
			(bytes) => {
				SafePerform(complete);
			},
			(www) => {
				SafePerform(error);
			});

		}


		public void RequestUpgradeStatus(UpgradeVO upgrade, Callback complete, System.Action<ErrorCode> error)
        {
            if (upgrade == null) return;
            RequestUpgradeStatus(Utils.ToList(upgrade), complete, error);
        }

        /// <summary>
        /// Returns without calling back when upgrades is null. Otherwise it joins the article codes
        /// with commas (11 and 12 give "11,12") and asks the server for their status. Each returned
        /// entry whose article code matches one of the given upgrades starts that upgrade with its
        /// remaining time and persists it; other codes are skipped. complete runs after all
        /// entries, or at once when the response has no list.
        /// </summary>
        public void RequestUpgradeStatus(List<UpgradeVO> upgrades, Callback complete, System.Action<ErrorCode> error)
        {
            if (upgrades == null) return;

            string articleCodes = string.Empty;

            foreach (UpgradeVO upgrade in upgrades)
            {
                if (!string.IsNullOrEmpty(articleCodes)) articleCodes += ",";
                articleCodes += upgrade.GetArticleCode();
            }

            System.Action<UpgradeStatuses> res = (UpgradeStatuses response) =>
            {
                if (response.upgrades == null)
                {
                    SafePerform(complete);
                    return;
                }

                foreach (UpgradeStatus upgradeStatus in response.upgrades)
                {
                    UpgradeVO master = upgrades.Find(delegate (UpgradeVO value)
                    {
                        return value.GetArticleCode() == upgradeStatus.article_code;
                    });

                    if (master == null) continue;

                    master.StartUpgrade(upgradeStatus.remain_time);
                    UpdateUpgradeState(master);
                }

                SafePerform(complete);
            };

            RequestUpgradeStatus(articleCodes, res, error);
        }

		/// <summary>
		/// Posts the comma-joined article codes and passes the parsed statuses, or the error code,
		/// to the caller.
		/// </summary>
		public void RequestUpgradeStatus(string articleCodes, System.Action<UpgradeStatuses> complete, System.Action<ErrorCode> error) {
			string api = "/api/stages/upgrade_status";

			Hashtable postDate = new Hashtable();
			postDate.Add("articles", articleCodes);

			onComplete onComplete = (bytes) => {
				UpgradeStatuses upgradeStatuses = ParseVO<UpgradeStatuses>(bytes);
                SafePerform(complete, upgradeStatuses);
			};

			onError onError = (www) => {
					SafePerform(error, ApiLoader.GetErrorCode(www));
			};

			Load(api, postDate, onComplete, onError);
		}

		public void LoadBridgeUserNativeTagName (System.Action<string> success, Callback error) {
			Load ("/api/users/bridge_user_native_tag_name",
				(bytes) => {
					UserInfoVO.BridgeNativeUser data = ParseVO<UserInfoVO.BridgeNativeUser>(bytes);
					SafePerform (success, data.native_tag_name);
				},
				(www) => {
					SafePerform(error);
            });
		}

		public void LoadDisplayGem (System.Action<int, int> success, Callback error) {
			Load ("/api/users/display_gem",
				(bytes) => {
				UserInfoVO.DisplayGem data = ParseVO<UserInfoVO.DisplayGem>(bytes);
					SafePerform (success, data.free_gem, data.paid_gem);
				},
				(www) => {
					SafePerform(error);
            });
		}

		public AdvertisementMasterVO GetAdvertisementMaster(){
			return m_advertisementMaster;
		}

		/// <summary>
		/// Stores the advertisement master for the server's code, or null on error. callback runs
		/// in both cases.
		/// </summary>
		public void CheckAdvertisement (Callback callback) {
			Load ("/api/advertisements/check",
				(bytes) => {
					AdCheck data = ParseVO<AdCheck>(bytes);
					m_advertisementMaster = m_masterProxy.GetAdvertisementMaster(data.advertisement_code);
					SafePerform (callback);
				},
				(www) => {
					m_advertisementMaster = null;
					SafePerform (callback);
				});
		}

		/// <summary>
		/// Needs a master set by a successful CheckAdvertisement, because its code is read before
		/// the request is sent. callback receives the free gems only when the server says the
		/// reward was received, and 0 otherwise or on error.
		/// </summary>
		public void RespondedAdvertisement(CallbackGem callback){
			Hashtable req = new Hashtable ();
			req.Add ("advertisement_code", m_advertisementMaster.GetCode ());
			Load("/api/advertisements/responded", req,
			     (bytes) => {
			AdResponded data = ParseVO<AdResponded>(bytes);
				if (data.received) {
					if (callback != null) {
						callback(data.free_gem);
					}
				} else {
					if (callback != null) {
						callback(0);
					}
				}
			},
			(www) => {
				if (callback != null) {
					callback(0);
				}
			});
		}

		/// <summary>
		/// Response shape of /api/advertisements/check; only advertisement_code is read in this
		/// class.
		/// </summary>
		private struct AdCheck
		{
			public int advertisement_code;
			public int free_gem;
		}

		private struct AdResponded
		{
			public bool received;
			public int free_gem;
		}

		public delegate void CallbackGem(int free_gem);
    }
}
