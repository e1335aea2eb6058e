/*
 * Loads the game's master tables into memory and answers lookups over them. LoadOriginMasters
 * creates m_masterBuilder and reads bundled CSV tables in concurrent coroutines. UpdateAllMasters
 * downloads a new master file, and a chain of ThreadManager callbacks decrypts it into the
 * builder, rebuilds the home collections, cross-links them and re-attaches user data. Cooking
 * tables are not preloaded: each cooking lookup queries the builder per shop or shop level on
 * first use and caches the result until RemoveCookingMasterCaches clears it. A progress counter
 * guarded by m_progressLock is shared between the download worker and main-thread readers.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Core;
using Game.Common;
using static Game.Common.Definitions;
using Game.Model;
using Game.VO;
using static Game.VO.ResponseDataElements;
using UnityEngine;
using UnityEngine.Networking;

namespace Game.Model
{
    /// <summary>
    /// Owns every master collection. The constructor allocates them, and the loaders clear and
    /// refill those same instances in place, so a list returned by a getter such as GetCatMasters
    /// is the live collection and changes its contents during a reload.
    /// </summary>
    public class MasterProxy : BaseProxy
    {
        /// <summary>
        /// DisposeUpdateMasterData writes this value into the progress counter when an update
        /// finishes, so callers can compare GetMasterLoadProgress against it to detect completion.
        /// </summary>
        public const int LOAD_MASTER_LENGTH = 24;
        /// <summary>
        /// File names of the CSV tables that the LoadOriginMasters coroutines read through
        /// m_masterBuilder.ReadCsv. The bundle-language and tips files are read in that same pass.
        /// </summary>
        private static readonly string JP_LOCATION_CODE_CSV = "jp_code.csv";
        private static readonly string COUNTRY_CODE_CSV = "country_masters.csv";
        private static readonly string BLOOD_TYPE_CODE_CSV = "blood_type.csv";
        private static readonly string CONSTELLATION_CODE_CSV = "constellation.csv";
        private static readonly string FAVORITE_ANIMAL_CODE_CSV = "favorite_animal.csv";
        private static readonly string FAVORITE_FOOD_CODE_CSV = "favorite_food.csv";
        private static readonly string BUNDLE_LANGUAGE_MASTER_CSV = "localize_masters.csv";
        private static readonly string TIPS_MASTERS_CSV = "tips_masters.csv";

        /// <summary>
        /// Every collection is allocated here, and the loaders below only clear and refill these
        /// instances. m_progressLock is also created here because the progress methods lock on it
        /// from worker callbacks.
        /// </summary>
        public MasterProxy() : base()
        {
            m_shops = new Dictionary<int, ShopMasterVO>();
            m_rankupMasters = new Dictionary<int, RankupMasterVO>();
            m_achievementMasters = new List<AchievementMasterVO>();
            m_catMasters = new List<CatMasterVO>();
            m_shopIconMasters = new List<ShopIconMasterVO>();
            m_medalMasters = new List<MedalMasterVO>();
            m_tutorialMasters = new List<TutorialMasterVO>();
            m_tipsMasters = new List<TipsMasterVO>();
            m_locationCodeMasters = new Dictionary<int, LocationCodeMasterVO>();
            m_bloodTypeMasters = new Dictionary<int, BloodTypeMasterVO>();
            m_constellationMasters = new Dictionary<int, ConstellationMasterVO>();
            m_favoriteAnimalMasters = new Dictionary<int, FavoriteAnimalMasterVO>();
            m_favoriteFoodMasters = new Dictionary<int, FavoriteFoodMasterVO>();
            m_countryMasters = new Dictionary<int, CountryMasterVO>();
            m_reviewMasters = new List<ReviewMasterVO>();
            m_storeMasters = new List<StoreMasterVO>();
            m_campaignMasters = new List<CampaignMasterVO>();
            m_campaignStoreMasters = new List<CampaignStoreMasterVO>();
            m_eventMasters = new List<RankingEventMasterVO>();
            m_collectItemMasters = new Dictionary<int, List<CollectItemMasterVO>>();
            m_collectRewardMasters = new Dictionary<int, List<CollectRewardMasterVO>>();
            m_rankingRewardMasters = new List<RankingRewardMasterVO>();
            m_rankingMasters = new Dictionary<int, List<RankingMasterVO>>();
            m_bingoMasters = new List<BingoMasterVO>();
            m_bingoSeatMasters = new List<BingoSeatMasterVO>();
            m_foodMasters = new List<FoodMasterVO>();
            m_bannerMasters = new List<BannerMasterVO>();
            m_collaboMasters = new List<CollaboMasterVO>();
            m_collaboRewardMasters = new List<CollaboRewardMasterVO>();
            m_SpecialLoginBonusMasters = new List<SpecialLoginBonusMastersVO>();
            m_SpecialLoginRewardMasters = new List<SpecialLoginRewardMastersVO>();
            m_advertisementMasters = new List<AdvertisementMasterVO>();
            m_progressLock = new object();

            // Cookingの最初に必要になるマスター
            m_customers = new Dictionary<int, List<CustomerMasterVO>>();
            // The cooking caches are keyed by shop code or shop-level code and start empty. The
            // Get methods below fill them on demand, and RemoveCookingMasterCaches empties them.
            m_extraCustomers = new Dictionary<int, List<ExtraCustomerMasterVO>>();
            m_persons = new Dictionary<int, PersonMasterVO>();
            m_recipes = new Dictionary<int, List<RecipeMasterVO>>();
            m_foodStuffs = new Dictionary<int, List<FoodstuffMasterVO>>();
            m_upgrades = new Dictionary<int, List<UpgradeMasterVO>>();
            m_shopLevels = new Dictionary<int, Dictionary<int, ShopLevelMasterVO>>();
            m_shopExtraLevels = new Dictionary<int, Dictionary<int, ShopExtraLevelMasterVO>>();
            m_cookwares = new Dictionary<int, List<CookwareMasterVO>>();
            m_interiors = new Dictionary<int, List<InteriorMasterVO>>();
            m_stageTutorials = new Dictionary<int, List<StageTutorialMasterVO>>();
            m_shopLevelReward = new Dictionary<int, Dictionary<int, ShopLevelRewardMasterVO>>();
        }

        /// <summary>
        /// Empties only the lazily filled cooking caches, so the next lookup for any shop rebuilds
        /// its entry from m_masterBuilder. RunLoadedMasterDataSaveProcess calls this before parsing
        /// a download, so VOs built from the previous data are not served afterwards. Home
        /// collections such as m_shops are left alone here; their own loaders rebuild them.
        /// </summary>
        public void RemoveCookingMasterCaches()
        {
            m_customers.Clear();
            m_extraCustomers.Clear();
            m_persons.Clear();            
            m_recipes.Clear();            
            m_foodStuffs.Clear();            
            m_upgrades.Clear();            
            m_shopLevels.Clear();            
            m_shopExtraLevels.Clear();            
            m_cookwares.Clear();            
            m_interiors.Clear();            
            m_stageTutorials.Clear();   
            m_shopLevelReward.Clear();                   
        }


        /// <summary>
        /// Results are cached per shopCode, including the default -1. A positive code also pulls
        /// the shared rows with shop_code -1, so shop 3 queries "shop_code = 3 or shop_code = -1".
        /// Zero or a negative code gets only the shared rows, but that result is still cached under
        /// its own key.
        /// </summary>
        public List<StageTutorialMasterVO> GetStageTutorialMasters(int shopCode = -1)
        {
            List<StageTutorialMasterVO> list;
            if (m_stageTutorials.TryGetValue(shopCode, out list) == false)
            {
                list = new List<StageTutorialMasterVO>();
                StageTutorialMasterVO.Data[] datas;
				if(shopCode > 0) {
					datas = m_masterBuilder.BuildMasters<StageTutorialMasterVO.Data>(string.Format("shop_code = {0} or shop_code = -1", shopCode));
				} else {
					datas = m_masterBuilder.BuildMasters<StageTutorialMasterVO.Data>(string.Format("shop_code = -1"));
				}
                foreach (StageTutorialMasterVO.Data data in datas)
                {
                    StageTutorialMasterVO master = new StageTutorialMasterVO(data);
                    list.Add(master);
                }
                // Linking needs the whole list, so it runs after every VO exists. A tutorial whose
                // next code is in neither the shop rows nor the shared rows ends up with no
                // successor.
                AttachNextStageTutorial(list);
                m_stageTutorials[shopCode] = list;
            }
            return list;
        }
        /// <summary>
        /// Builds one shop's interior VOs from the builder on first request and caches them. Each
        /// VO gets its upgrade through the interior overload of AttachUpgradeMaster, which in turn
        /// loads GetUpgrades for the same shop. A query with no rows caches an empty list.
        /// </summary>
        public List<InteriorMasterVO> GetInteriors(int shopCode)
        {
            List<InteriorMasterVO> list = null;
            if (m_interiors.TryGetValue(shopCode, out list) == false)
            {
                list = new List<InteriorMasterVO>();
                InteriorMasterVO.Data[] datas = m_masterBuilder.BuildMasters<InteriorMasterVO.Data>(string.Format("shop_code = {0}", shopCode));
                foreach (InteriorMasterVO.Data data in datas)
                {
                    InteriorMasterVO master = new InteriorMasterVO(data);
                    AttachUpgradeMaster(master);
                    list.Add(master);
                }
                m_interiors[shopCode] = list;
            }
            return list;
        }
        /// <summary>
        /// Uses the same lazy per-shop pattern as GetInteriors. Cookware VOs take the
        /// KitchenMasterVO overload of AttachUpgradeMaster, which pairs each VO with an upgrade
        /// whose IsFoodstuff flag agrees with the VO's own.
        /// </summary>
        public List<CookwareMasterVO> GetCookwares(int shopCode)
        {
            List<CookwareMasterVO> list = null;
            if (m_cookwares.TryGetValue(shopCode, out list) == false)
            {
                list = new List<CookwareMasterVO>();
                CookwareMasterVO.Data[] datas = m_masterBuilder.BuildMasters<CookwareMasterVO.Data>(string.Format("shop_code = {0}", shopCode));
                foreach (CookwareMasterVO.Data data in datas)
                {
                    CookwareMasterVO master = new CookwareMasterVO(data);
                    AttachUpgradeMaster(master);
                    list.Add(master);
                }
                m_cookwares[shopCode] = list;
            }
            return list;
        }
        /// <summary>
        /// Linear scan of the shop's cached cookwares for the first entry matching both base type
        /// and level; level defaults to 0. Returns null when no entry matches, for example type 4
        /// at level 2 when only levels 0 and 1 exist.
        /// </summary>
        public CookwareMasterVO GetCookware(int shopCode, int type, int level = 0)
        {
            var list = GetCookwares(shopCode);
            foreach (var cookware in list)
            {
                if (cookware.GetBaseType() == type)
                {
                    if (cookware.GetLevel() == level)
                    {
                        return cookware;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// LoadShopLevelMaster fills the cache as a side effect; its return value is ignored and
        /// the lookup goes through m_shopLevels again. If the builder returned null rows, nothing
        /// is cached, TryGetValue fails and the method returns null; the next call runs the query
        /// again.
        /// </summary>
        public ShopLevelMasterVO GetShopLevel(int shopCode, int level)
        {
            Dictionary<int, ShopLevelMasterVO> dataByOneShop;
            ShopLevelMasterVO master = null;

            LoadShopLevelMaster(shopCode);
            
            if (m_shopLevels.TryGetValue(shopCode, out dataByOneShop) == false) return null;

            dataByOneShop.TryGetValue(level, out master);

            return master;
        }
        /// <summary>
        /// Returns a new list copied from the level dictionary's values, so callers can change it
        /// without touching the cache. The list is not sorted, unlike GetShopLevelRewardMasters. A
        /// null load result becomes an empty list.
        /// </summary>
        public List<ShopLevelMasterVO> GetShopLevelMasters(int shopCode)
        {
            Dictionary<int, ShopLevelMasterVO> dataByOneShop;

            if (m_shopLevels.TryGetValue(shopCode, out dataByOneShop) == false)
            {
                dataByOneShop = LoadShopLevelMaster(shopCode);
            }

            if (dataByOneShop == null) return new List<ShopLevelMasterVO>() ;

            return new List<ShopLevelMasterVO>(dataByOneShop.Values);
        }
        
        /// <summary>
        /// Loads and caches one shop's levels keyed by level number. Dictionary.Add throws
        /// ArgumentException if two rows share a level, and the shop is only cached after every row
        /// has been added. A null result from the builder returns null and caches nothing.
        /// </summary>
        Dictionary<int, ShopLevelMasterVO> LoadShopLevelMaster(int shopCode)
        {
            Dictionary<int, ShopLevelMasterVO> dataByOneShop;
            if (m_shopLevels.TryGetValue(shopCode, out dataByOneShop) == false)
            {
                dataByOneShop = new Dictionary<int, ShopLevelMasterVO>();
                ShopLevelMasterVO.Data[] datas = m_masterBuilder.BuildMasters<ShopLevelMasterVO.Data>(string.Format("shop_code = {0}", shopCode));
                if (datas == null ) return null;

                foreach (ShopLevelMasterVO.Data data in datas)
                {
                    ShopLevelMasterVO master = new ShopLevelMasterVO(data);
                    dataByOneShop.Add(master.GetLevel(), master);
                }
                m_shopLevels.Add(shopCode, dataByOneShop);
            }

            return dataByOneShop;
        }


        /// <summary>
        /// Splits a combined shop-level code into a shop code (the thousands) and a level (the last
        /// three digits). For 3012: 3012 * 0.001f is 3.012, truncated to shop 3, and 3012 % 1000 is
        /// level 12. AttachCustomersParam resolves customers' shop-level codes through this
        /// overload.
        /// </summary>
        public ShopLevelMasterVO GetShopLevel(int code)
        {
            int shopCode = (int)(code * 0.001f);
            int level = code % 1000;

            return GetShopLevel(shopCode, level);
        }
        /// <summary>
        /// On a cache miss, the requested level is picked out while iterating the new rows rather
        /// than looked up afterwards. On a hit, it is read from the cached dictionary. Both
        /// branches return null when the level is absent. A duplicate level makes Dictionary.Add
        /// throw before the shop is cached.
        /// </summary>
        public ShopExtraLevelMasterVO GetShopExtraLevel(int shopCode, int level)
        {
            Dictionary<int, ShopExtraLevelMasterVO> dataByOneShop;
            ShopExtraLevelMasterVO master = null;

            // キャッシュがない場合は読み込み
            if(m_shopExtraLevels.TryGetValue(shopCode, out dataByOneShop) == false)
            {
                dataByOneShop = new Dictionary<int, ShopExtraLevelMasterVO>();
                ShopExtraLevelMasterVO.Data[] datas = m_masterBuilder.BuildMasters<ShopExtraLevelMasterVO.Data>(string.Format("shop_code = {0}", shopCode));
                foreach (ShopExtraLevelMasterVO.Data data in datas)
                {
                    ShopExtraLevelMasterVO tmp = new ShopExtraLevelMasterVO(data);
                    dataByOneShop.Add(tmp.GetLevel(), tmp);
                    if (level == tmp.GetLevel()) master = tmp;
                }
                m_shopExtraLevels.Add(shopCode, dataByOneShop);
            }
            else
            {
                dataByOneShop.TryGetValue(level, out master);
            }
            return master;
        }
        /// <summary>
        /// Same split as GetShopLevel(int): code 5003 becomes shop 5, level 3.
        /// </summary>
        public ShopExtraLevelMasterVO GetShopExtraLevel(int code)
        {
            int shopCode = (int)(code * 0.001f);
            int level = code % 1000;

            return GetShopExtraLevel(shopCode, level);
        }
        /// <summary>
        /// Mirrors GetShopLevel over the reward cache: make sure the shop is loaded, then look up
        /// the level. Returns null when either the shop or the level is missing.
        /// </summary>
        public ShopLevelRewardMasterVO GetShopLevelReward(int shopCode, int level)
        {
           Dictionary<int, ShopLevelRewardMasterVO> dataByOneShop;
            ShopLevelRewardMasterVO master = null;

            LoadShopLevelRewardMaster(shopCode);
            
            if (m_shopLevelReward.TryGetValue(shopCode, out dataByOneShop) == false) return null;

            dataByOneShop.TryGetValue(level, out master);

            return master;
        }
        /// <summary>
        /// Copies the shop's rewards into a new list and sorts it by ascending level.
        /// GetShopLevelRewardClosestToClearedLevel relies on this order.
        /// </summary>
        public List<ShopLevelRewardMasterVO> GetShopLevelRewardMasters(int shopCode)
        {
            Dictionary<int, ShopLevelRewardMasterVO> dataByOneShop;

            if (m_shopLevelReward.TryGetValue(shopCode, out dataByOneShop) == false)
            {
                dataByOneShop = LoadShopLevelRewardMaster(shopCode);
            }

            if (dataByOneShop == null) return new List<ShopLevelRewardMasterVO>();

            List<ShopLevelRewardMasterVO> list = new List<ShopLevelRewardMasterVO>(dataByOneShop.Values);

            list.Sort((a, b) => a.GetLevel() - b.GetLevel());

            return list;
        }
        /// <summary>
        /// Returns the first reward in the sorted list whose level is strictly above clearedLevel.
        /// With reward levels 5, 10 and 20: clearedLevel 10 gives the level-20 reward, clearedLevel
        /// 4 gives level 5, and clearedLevel 20 or more gives null.
        /// </summary>
        public ShopLevelRewardMasterVO GetShopLevelRewardClosestToClearedLevel(int shopCode, int clearedLevel)
        {
            List<ShopLevelRewardMasterVO> list = GetShopLevelRewardMasters(shopCode);

            foreach(ShopLevelRewardMasterVO master in list)
            {
                if(clearedLevel < master.GetLevel())
                {
                    return master;
                }                
            }

            return null;
        }
        
        /// <summary>
        /// Follows the same load-and-cache rules as LoadShopLevelMaster, applied to the shop-level
        /// reward table.
        /// </summary>
        Dictionary<int, ShopLevelRewardMasterVO> LoadShopLevelRewardMaster(int shopCode)
        {
            Dictionary<int, ShopLevelRewardMasterVO> dataByOneShop;
            if (m_shopLevelReward.TryGetValue(shopCode, out dataByOneShop) == false)
            {
                dataByOneShop = new Dictionary<int, ShopLevelRewardMasterVO>();
                ShopLevelRewardMasterVO.Data[] datas = m_masterBuilder.BuildMasters<ShopLevelRewardMasterVO.Data>(string.Format("shop_code = {0}", shopCode));
                if (datas == null ) return null;

                foreach (ShopLevelRewardMasterVO.Data data in datas)
                {
                    ShopLevelRewardMasterVO master = new ShopLevelRewardMasterVO(data);
                    dataByOneShop.Add(master.GetLevel(), master);
                }
                m_shopLevelReward.Add(shopCode, dataByOneShop);
            }

            return dataByOneShop;
        }
        /// <summary>
        /// Cached per shop-level code. After the VOs are built, AttachCustomersParam fills in
        /// person and order data. Doing so can load the person, shop-level, recipe, foodstuff and
        /// upgrade caches along the way.
        /// </summary>
        public List<CustomerMasterVO> GetCustomers(int shopLevelCode)
        {
            List<CustomerMasterVO> list;
            if (m_customers.TryGetValue(shopLevelCode, out list) == false)
            {
                list = new List<CustomerMasterVO>();
                CustomerMasterVO.Data[] datas = m_masterBuilder.BuildMasters<CustomerMasterVO.Data>(string.Format("shop_level_code = {0}", shopLevelCode));
                foreach (CustomerMasterVO.Data data in datas)
                {
                    CustomerMasterVO master = new CustomerMasterVO(data);
                    list.Add(master);
                }
                // ConvertAll makes a new list holding the same VO objects typed as
                // ICustomerMasterVO. The attach step therefore changes the cached customers while
                // sharing its code with GetExtraCustomers.
                AttachCustomersParam(list.ConvertAll(x => (ICustomerMasterVO)x));
                m_customers[shopLevelCode] = list;
            }
            return list;
        }

        /// <summary>
        /// Same as GetCustomers, but the query filters on shop_extra_level_code. Both the argument
        /// and the cache key are therefore an extra-level code, whatever the parameter is called.
        /// </summary>
        public List<ExtraCustomerMasterVO> GetExtraCustomers(int shopLevelCode)
        {
            List<ExtraCustomerMasterVO> list;
            if (m_extraCustomers.TryGetValue(shopLevelCode, out list) == false)
            {
                list = new List<ExtraCustomerMasterVO>();
                ExtraCustomerMasterVO.Data[] datas = m_masterBuilder.BuildMasters<ExtraCustomerMasterVO.Data>(string.Format("shop_extra_level_code = {0}", shopLevelCode));
                foreach (ExtraCustomerMasterVO.Data data in datas)
                {
                    ExtraCustomerMasterVO master = new ExtraCustomerMasterVO(data);
                    list.Add(master);
                }
                AttachCustomersParam(list.ConvertAll(x => (ICustomerMasterVO)x));
                m_extraCustomers[shopLevelCode] = list;
            }
            return list;
        }


        /// <summary>
        /// Loads the whole person table on the first call made while the cache is empty, and serves
        /// later lookups from it. If the table has no rows, the cache stays empty and the load
        /// repeats on every call. Dictionary.Add throws on a repeated code. Unknown codes return
        /// null.
        /// </summary>
        public PersonMasterVO GetPerson(int code)
        {
            if (m_persons.Count == 0)
            {
                PersonMasterVO.Data[] datas = m_masterBuilder.BuildMasters<PersonMasterVO.Data>();
                foreach (PersonMasterVO.Data data in datas)
                {
                    m_persons.Add(data.code, new PersonMasterVO(data));
                }
            }
            PersonMasterVO person;
            if (m_persons.TryGetValue(code, out person) == false)
            {
                return null;
            }
            return person;
        }

        /// <summary>
        /// Cached per shop. Foodstuffs are attached before the list is cached, which in turn loads
        /// the shop's foodstuffs and upgrades. Add is used because the TryGetValue miss has just
        /// shown the key is absent.
        /// </summary>
        public List<RecipeMasterVO> GetRecipes(int shopCode)
        {
            List<RecipeMasterVO> list = null;
            if(m_recipes.TryGetValue(shopCode, out list) == false)
            {
                list = new List<RecipeMasterVO>();
                RecipeMasterVO.Data[] datas = m_masterBuilder.BuildMasters<RecipeMasterVO.Data>(string.Format("shop_code = {0}", shopCode));
                foreach(var data in datas)
                {
                    list.Add(new RecipeMasterVO(data));
                }
                AttachFoodstuffsOfRecipe(list);
                m_recipes.Add(shopCode, list);
            }
            return list;
        }
        /// <summary>
        /// Linear search by recipe code within one shop, returning null if absent.
        /// AttachCustomersParam uses it to turn a customer's order codes into recipes.
        /// </summary>
        public RecipeMasterVO GetRecipe(int shopCode, int recipeCode)
        {
            var masters = GetRecipes(shopCode);
            if (masters == null) return null;
            foreach (var r in masters)
            {
                if (r.GetCode() == recipeCode) return r;
            }
            return null;
        }
        /// <summary>
        /// Returns the first recipe with the given base type for which IsOwnFoodstuff is true for
        /// every listed option type. An empty optionTypes list matches the first recipe with that
        /// base type. A recipe owning further option types beyond those listed still matches.
        /// </summary>
        public RecipeMasterVO GetRecipe(int shopCode, int baseType, List<int> optionTypes)
        {
            var masters = GetRecipes(shopCode);
            if (masters == null) return null;
            foreach (var r in masters)
            {
                if (r.GetBaseType() != baseType)
                {
                    continue;
                }
                bool flag = true;
                foreach (int type in optionTypes)
                {
                    if (r.IsOwnFoodstuff(type) == false)
                    {
                        flag = false;
                        break;
                    }
                }
                if (flag)
                {
                    return r;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first recipe, in master order, whose ContainFoodstuffs accepts the given
        /// type list. The matching rule itself lives in RecipeMasterVO.
        /// </summary>
        public RecipeMasterVO GetRecipe(int shopCode, List<int> foodstuffTypes)
        {
            var masters = GetRecipes(shopCode);
            if (masters == null) return null;
            foreach (var r in masters)
            {
                if (r.ContainFoodstuffs(foodstuffTypes))
                {
                    return r;
                }
            }
            return null;
        }
        /// <summary>
        /// Same search as the type-list overload, but passes foodstuff VOs to ContainFoodstuffs.
        /// </summary>
        public RecipeMasterVO GetRecipe(int shopCode, List<FoodstuffMasterVO> foodstuffs)
        {
            var masters = GetRecipes(shopCode);
            if (masters == null) return null;
            foreach (var r in masters)
            {
                if (r.ContainFoodstuffs(foodstuffs))
                {
                    return r;
                }
            }
            return null;
        }
        /// <summary>
        /// Cached per shop. GetShopMaster is read once before the loop, so m_shops must already
        /// hold the shop (LoadShopsWithThread). Otherwise every foodstuff gets a null shop master,
        /// and that null stays cached until RemoveCookingMasterCaches.
        /// </summary>
        public List<FoodstuffMasterVO> GetFoodstuffs(int shopCode)
        {
            List<FoodstuffMasterVO> list = null;
            if (m_foodStuffs.TryGetValue(shopCode, out list) == false)
            {
                list = new List<FoodstuffMasterVO>();
                FoodstuffMasterVO.Data[] datas = m_masterBuilder.BuildMasters<FoodstuffMasterVO.Data>(string.Format("shop_code = {0}", shopCode));
                ShopMasterVO shop = GetShopMaster(shopCode);
                foreach (FoodstuffMasterVO.Data data in datas)
                {
                    FoodstuffMasterVO master = new FoodstuffMasterVO(data);
                    AttachUpgradeMaster(master);
                    master.SetShopMaster(shop);
                    list.Add(master);
                }
                m_foodStuffs.Add(shopCode, list);
            }
            return list;
        }
        /// <summary>
        /// Returns the first foodstuff matching both base type and level. Level defaults to 0,
        /// which is the form GetFoodstuffMasters(shopCode, types) and recipe attaching ask for.
        /// </summary>
        public FoodstuffMasterVO GetFoodstuffTheType(int shopCode, int type, int level = 0)
        {
            List<FoodstuffMasterVO> masters = GetFoodstuffs(shopCode);
            if (masters == null) return null;
            foreach(var m in masters)
            {
                if (type == m.GetBaseType())
                {
                    if (m.GetLevel() == level)
                    {
                        return m;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Linear search of the shop's cached foodstuffs by foodstuff code, returning null when
        /// none matches.
        /// </summary>
        public FoodstuffMasterVO GetFoodstuffTheFoodstuffCode(int shopCode, int foodstuffCode)
        {
            List<FoodstuffMasterVO> masters = GetFoodstuffs(shopCode);

            foreach (var m in masters)
            {
                if (m.GetCode() == foodstuffCode)
                {
                    return m;
                }
            }

            return null;
        }
        /// <summary>
        /// Lookup by article code. The bonus filters on food upgrades use it to reach the foodstuff
        /// behind an upgrade.
        /// </summary>
        public FoodstuffMasterVO GetFoodstuffOfArticleCode(int shopCode, int articleCode)
        {
            List<FoodstuffMasterVO> masters = GetFoodstuffMasters(shopCode);
            if (masters == null) return null;

            return masters.Find((a) => { return a.GetArticleCode() == articleCode;} );
        }
        /// <summary>
        /// Returns the first foodstuff at foodLevel whose required clear level equals shopLevel
        /// exactly. With shopLevel 7 that is the foodstuff unlocked by clearing level 7; a level
        /// that unlocks nothing gives null.
        /// </summary>
        public FoodstuffMasterVO GetNewReleaseFoodstuff(int shopCode, int shopLevel ,int foodLevel = 0) {
            var masters = GetFoodstuffs(shopCode);
            foreach(var m in masters){
                if(m.GetLevel() != foodLevel){continue;}
                if(m.GetRequireClearLevel() != shopLevel){continue;}
                return m;
            }
            return null;
        }
        /// <summary>
        /// Alias of GetFoodstuffs that returns the cached list itself, so any change a caller makes
        /// to it alters the cache.
        /// </summary>
        public List<FoodstuffMasterVO> GetFoodstuffMasters(int shopCode)
        {
            List<FoodstuffMasterVO> masters = GetFoodstuffs(shopCode);
            return masters;
        }
        /// <summary>
        /// Maps type codes to level-0 foodstuffs in input order, skipping -1 and types that have no
        /// such foodstuff. Types [2, -1, 5] give the foodstuffs for 2 and 5, or only 2 if type 5
        /// has none, so the result can be shorter than the input.
        /// </summary>
        public List<FoodstuffMasterVO> GetFoodstuffMasters(int shopCode, List<int> types)
        {
            List<FoodstuffMasterVO> masters = new List<FoodstuffMasterVO>();
            foreach (var type in types)
            {
                if (type == -1) continue;
                FoodstuffMasterVO master = GetFoodstuffTheType(shopCode, type, 0);
                if (master == null) continue;
                masters.Add(master);
            }
            return masters;
        }
        /// <summary>
        /// Cached per shop. Each upgrade is given the shop master found in m_shops at build time,
        /// so it has the same dependency on LoadShopsWithThread as GetFoodstuffs.
        /// </summary>
        public List<UpgradeMasterVO> GetUpgrades(int shopCode)
        {
            List<UpgradeMasterVO> list = null;
            if(m_upgrades.TryGetValue(shopCode, out list) == false)
            {
                list = new List<UpgradeMasterVO>();
                UpgradeMasterVO.Data[] datas = m_masterBuilder.BuildMasters<UpgradeMasterVO.Data>(string.Format("shop_code = {0}", shopCode));
                foreach(UpgradeMasterVO.Data data in datas)
                {
                    UpgradeMasterVO master = new UpgradeMasterVO(data);
                    master.SetShopMaster(GetShopMaster(shopCode));
                    list.Add(master);
                }
                m_upgrades[shopCode] = list;
            }
            return list;
        }

        /// <summary>
        /// These cooking Create methods only forward rows to CreateTableAndRecords, which writes
        /// them into the builder's tables during a download. They build no VOs and fill no cache;
        /// the lazy Get methods read the written rows later.
        /// </summary>
        public void CreateStageTutorials(StageTutorialMasterVO.Data[] datas)
        {
            CreateTableAndRecords(datas);
        }
        void CreateInteriors(InteriorMasterVO.Data[] datas)
        {
            CreateTableAndRecords(datas);
        }

        void CreateCookwares(CookwareMasterVO.Data[] datas)
        {
            CreateTableAndRecords(datas);
        }

        void CreateShopLevel(ShopLevelMasterVO.Data[] datas)
        {
            CreateTableAndRecords(datas);
        }
        void CreateShopLevelReward(ShopLevelRewardMasterVO.Data[] datas)
        {
            CreateTableAndRecords(datas);
        } 

        void CreateShopExtraLevel(ShopExtraLevelMasterVO.Data[] datas)
        {
            CreateTableAndRecords(datas);
        }

        void CreateUpgrades(UpgradeMasterVO.Data[] datas)
        {
            CreateTableAndRecords(datas);
        }

        void CreateFoods(FoodstuffMasterVO.Data[] datas)
        {
            CreateTableAndRecords(datas);
        }

        void CreateRecipes(RecipeMasterVO.Data[] datas)
        {
            CreateTableAndRecords(datas);
        }

        void CreatePersons(PersonMasterVO.Data[] datas)
        {
            CreateTableAndRecords(datas);
        }
        void CreateCustomers(CustomerMasterVO.Data[] datas)
        {
            CreateTableAndRecords(datas);
        }
        void CreateExtraCustomers(ExtraCustomerMasterVO.Data[] datas)
        {
            CreateTableAndRecords(datas);
        }


        /// <summary>
        /// Links each tutorial to every entry whose code equals its next code, comparing all pairs,
        /// so n entries cost n*n comparisons. With codes 1, 2, 3 and next codes 2, 3, 0, the
        /// entries chain 1 to 2 to 3. Entry 3 gets no successor unless some entry has code 0.
        /// </summary>
        void AttachNextStageTutorial(List<StageTutorialMasterVO> list)
        {
            foreach (StageTutorialMasterVO pre in list)
            {
                foreach (StageTutorialMasterVO next in list)
                {
                    if (pre.GetNextCode() == next.GetCode())
                    {
                        pre.SetNext(next);
                        next.SetPre(pre);
                    }
                }
            }
        }
        /// <summary>
        /// For each customer, attaches the person, then one commodity per order code. A customer
        /// whose person is missing is skipped entirely and gets no orders either. Order codes whose
        /// shop level or recipe cannot be resolved are skipped one at a time. The shop level is
        /// resolved inside the order loop, once per order.
        /// </summary>
        void AttachCustomersParam(List<ICustomerMasterVO> shopCustomers)
        {
            foreach (ICustomerMasterVO customer in shopCustomers)
            {
                PersonMasterVO person = GetPerson(customer.GetPersonCode());
                if (person == null) continue;
                customer.SetPersonMaster(person);
                foreach (int order in customer.GetOrderCodes())
                {
                    ShopLevelMasterVO shop = GetShopLevel(customer.GetShopLevelCode());
                    if (shop == null) continue;
                    CommodityVO commodity = null;
                    RecipeMasterVO recipe = GetRecipe(shop.GetShopCode(), order);
                    if (recipe == null) continue;
                    FoodstuffMasterVO baseFood = recipe.GetBaseFood();
                    // The recipe's base food decides the commodity class: a drink becomes a
                    // DrinkVO, anything else a FoodVO. GetBaseFood must return a foodstuff here,
                    // since IsDrink is called on it without a check.
                    if (baseFood.IsDrink())
                    {
                        commodity = new DrinkVO();
                    }
                    else
                    {
                        commodity = new FoodVO();
                    }
                    // Recipe and PICK_OUT state are set inside this loop, so they are applied only
                    // when the recipe has at least one foodstuff. Every foodstuff of the recipe is
                    // added to the commodity.
                    foreach (var foodstuff in recipe.GetFoodstuffs())
                    {
                        commodity.SetRecipeMaster(recipe);
                        commodity.SetState(CommodityVO.EState.PICK_OUT);
                        commodity.AddFoodMaster(foodstuff);
                    }
                    customer.SetOrder(commodity);
                }
            }
        }
        /// <summary>
        /// Builds each recipe's foodstuff list with the base type first, followed by the option
        /// types. Base 1 with options [3, 4] asks for types 1, 3, 4. Insert works on the list
        /// GetOptionFoodTypes returned. Types of -1, or types with no level-0 foodstuff, are
        /// dropped by GetFoodstuffMasters.
        /// </summary>
        void AttachFoodstuffsOfRecipe(List<RecipeMasterVO> recipes)
        {
            foreach (RecipeMasterVO recipe in recipes)
            {
                List<int> types = recipe.GetOptionFoodTypes();
                types.Insert(0, recipe.GetBaseType());
                recipe.SetFoodstuffs(GetFoodstuffMasters(recipe.GetShopCode(), types));
                recipe.SetShopMaster(GetShopMaster(recipe.GetShopCode()));
            }
        }
        /// <summary>
        /// Gives a kitchen VO the first upgrade of its shop whose IsFoodstuff flag equals the VO's
        /// and whose type code equals the VO's code. Later matches are ignored, a VO with no match
        /// keeps no upgrade, and a null VO is ignored.
        /// </summary>
        void AttachUpgradeMaster(KitchenMasterVO kitchen)
        {
            if (kitchen == null) return;

            List<UpgradeMasterVO> masters = GetUpgrades(kitchen.GetShopCode());
            foreach (UpgradeMasterVO master in masters)
            {
                if (kitchen.IsFoodstuff() != master.IsFoodstuff()) continue;
                if (kitchen.GetCode() == master.GetTypeCode())
                {
                    kitchen.SetUpgradeMaster(master);
                    break;
                }
            }
        }
        /// <summary>
        /// Interior variant: only upgrades flagged IsInterior are considered, matched on type code
        /// against the interior's code in the same way.
        /// </summary>
        void AttachUpgradeMaster(InteriorMasterVO interior)
        {
            if (interior == null) return;

            List<UpgradeMasterVO> masters = GetUpgrades(interior.GetShopCode());
            foreach (UpgradeMasterVO master in masters)
            {
                if (master.IsInterior() == false) continue;
                if (interior.GetCode() == master.GetTypeCode())
                {
                    interior.SetUpgradeMaster(master);
                    break;
                }
            }
        }
        
        

        /// <summary>
        /// Reports only whether m_masterBuilder exists, and LoadOriginMasters is where it is
        /// created. It says nothing about whether any table has been loaded or a download has
        /// finished.
        /// </summary>
        public bool IsLoadedMasters()
        {
            if(m_masterBuilder == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Signature of the CSV loader coroutines that LoadOriginMasters passes to LoadMasters.
        /// </summary>
        public delegate IEnumerator MasterLoader();
        public int GetTotalProcessNum()
        {
            return m_totalProcessNum;
        }
        /// <summary>
        /// Counts coroutine loaders confirmed finished by LoadMasters. It is separate from the
        /// download progress counter read by GetMasterLoadProgress.
        /// </summary>
        public int GetFinishedProcessNum()
        {
            return m_finishedProcessNum;
        }
        /// <summary>
        /// Does the work once per proxy: after the first completion, later calls only invoke the
        /// callback through SafePerform. Creates and sets up the builder if it is absent, then runs
        /// the eight CSV loaders concurrently. m_loadedOriginMaster is set after the callback has
        /// run.
        /// </summary>
        public IEnumerator LoadOriginMasters(Callback callback)
        {
            if(m_loadedOriginMaster == true) {
                SafePerform(callback);
                yield break;
            }
            if (m_masterBuilder == null)
            {
                m_masterBuilder = new MasterBuilder();
                m_masterBuilder.Setup();
            }
            MasterLoader[] loaders = new MasterLoader[]
            {
                LoadBundleLanguageMasters
                ,LoadCountryCodes
                ,LoadLocationCodes
                ,LoadBloodTypeCodes
                ,LoadConstellationCodes
                ,LoadFavoriteAnimalCodes
                ,LoadFavoriteFoodCodes
                ,LoadTips
            };

            // LoadMasters starts every loader before waiting on any of them, so the eight CSV
            // reads overlap.
            yield return StartCoroutine(LoadMasters(loaders));

            SafePerform(callback);
            m_loadedOriginMaster = true;
        }
        /// <summary>
        /// Turns on download mode, which makes CreateTableAndRecords write rows into the builder.
        /// It clears the home and cooking loaded flags, so IsLoadedHomeMasters reports false until
        /// the update's LoadedHomeMasters step. Waits one frame before downloading.
        /// s_downloadMasters is only cleared by DisposeUpdateMasterData.
        /// </summary>
        public IEnumerator UpdateAllMasters(Callback downloadFailed)
        {
            s_downloadMasters = true;
            ResetLoadMasterInfo();
            yield return null;
            yield return StartCoroutine( LoadMasterData(downloadFailed));
        }

        /// <summary>
        /// The URL is the CDN host followed by /masters/masters_ and the next master version from
        /// BaseProxy.
        /// </summary>
        string GetLoadMasterUrl()
        {
			string host = RootProxy.CdnServerHost;
			string path = "/masters/masters_" + BaseProxy.GetNextMasterVersion();
			return host + path;
        }

        /// <summary>
        /// Downloads the master file with a 120-second budget counted in frame time: each frame
        /// subtracts Time.deltaTime, so at 60 frames per second the budget lasts about 7200 frames.
        /// The using block disposes the request on every exit, including the timeout's yield break.
        /// On success, progress goes from 0 to 1 and the bytes go to the threaded pipeline. This
        /// coroutine does not wait for that pipeline to finish.
        /// </summary>
        IEnumerator LoadMasterData(Callback downloadFailed)
        {
            ResetMasterProgress();
            using (UnityWebRequest www = UnityWebRequest.Get(GetLoadMasterUrl()))
            {
                www.Send();
                float timeout = 120f;
                while (www.isDone == false)
                {
                    timeout -= Time.deltaTime;
                    if(timeout < 0)
                    {
                        SafePerform(downloadFailed);
                        yield break;
                    }
                    yield return null;
                }

                // Only a completed response with a success status and a body is accepted here.
                if (www != null && www.isDone && www.responseCode >= 200 && www.responseCode < 300 && www.downloadHandler.data.Length > 0)
                {
                    IncrementMasterProgress();
                    RunLoadedMasterDataSaveProcess(www.downloadHandler.data);
                }
                else
                {
                    SafePerform(downloadFailed);
                }
            }

        }
        /// <summary>
        /// Stores the bytes in a field for ParseLoadedMasterData, clears the cooking caches, then
        /// queues five steps on a new ThreadManager: parse, bump progress, rebuild the home
        /// masters, re-attach user masters, dispose. Each step reads what an earlier one produced,
        /// so the list order matters.
        /// </summary>
        void RunLoadedMasterDataSaveProcess(byte[] bytes)
        {
            m_loadedMasterBytes = bytes;

            
            RemoveCookingMasterCaches();
            ThreadManager threadManager = ThreadManager.Create();
            List<System.Action> threadCallbacks = new List<System.Action>()
            {
                ParseLoadedMasterData
                ,IncrementMasterProgress
                ,SaveAndLoadMasterData
                ,AttachUpdatedMasters
                ,DisposeUpdateMasterData
            };
            threadManager.AddCallbacks(threadCallbacks);
        }       

        /// <summary>
        /// Final pipeline step. Lets the user proxy recover its data when it reports a repair, and
        /// pins progress at LOAD_MASTER_LENGTH. It replaces m_loadMasterData with an unloaded
        /// instance, so GetMasterData goes back to reading the builder. Then it leaves download
        /// mode and forces a garbage collection once the downloaded buffers have been dropped.
        /// </summary>
        void DisposeUpdateMasterData()
        {
            UserProxy proxy = RootProxy.GetInstance.GetUserProxy();
            if(proxy.IsRepaired() == true)
            {
                proxy.RecoveryDataAfterLoadMaster();
            }
            m_masterLoadProgress = LOAD_MASTER_LENGTH;
            m_loadMasterData = new MasterDataVO.Data();      
            m_loadMasterData.loaded = false;      
            s_downloadMasters = false;
            System.GC.Collect();
        }
        /// <summary>
        /// Static, so it reports download mode for whichever proxy set it: true from
        /// UpdateAllMasters until DisposeUpdateMasterData.
        /// </summary>
        public static bool IsDownloadMasters()
        {
            return s_downloadMasters;
        }
        /// <summary>
        /// Decrypts the stored download and replaces the builder's data with it through
        /// UpdateMaster, then drops both byte arrays so the later GC.Collect can reclaim them. It
        /// must run before any step that reads masters of the new version.
        /// </summary>
        void ParseLoadedMasterData()
        {
            long version = Utils.GetNowUnixTime();
            byte[] decodedBytes = Decrypt(m_loadedMasterBytes);
            m_masterBuilder.UpdateMaster(decodedBytes);
            m_loadedMasterBytes = null;
            decodedBytes = null;

            
        }

        /// <summary>
        /// The progress counter is written by the download coroutine and the worker callbacks and
        /// read by GetMasterLoadProgress, so these methods take m_progressLock around every access.
        /// </summary>
        void ResetMasterProgress()
        {
            lock (m_progressLock)
            {
                m_masterLoadProgress = 0;
            }
        }

        void IncrementMasterProgress()
        {
            lock (m_progressLock)
            {
                m_masterLoadProgress++;
            }
        }

        public int GetMasterLoadProgress()
        {
            lock (m_progressLock)
            {
                return m_masterLoadProgress;
            }
        }

        /// <summary>
        /// Runs 29 steps in list order and bumps progress after each: 27 table loaders, then
        /// AttachHomeMasters and LoadedHomeMasters. Shops load before events and collabos, which
        /// look up shop masters while they are being built. Achievements, cats, shop icons, medals,
        /// events, collect tables, foods and bingo seats all load before AttachHomeMasters links
        /// them.
        /// </summary>
        void SaveAndLoadMasterData()
        {
            long version = Utils.GetNowUnixTime();
            long end = Utils.GetNowUnixTime();
            int countManage = 0;

            List<System.Action> processes = new List<System.Action>()
            {
                LoadLanguagesWithThread
                ,LoadRankupsWithThread
                ,LoadAchievementsWithThread
                ,LoadShopsWithThread
                ,LoadReviewMastersWithThread
                ,LoadStoreMastersWithThread
                ,LoadCampaignMastersWithThread
                ,LoadCampaignStoreMastersWithThread
                ,LoadTutorialsWithThread
                ,LoadBingoMastersWithThread
                ,LoadBingoSeatMastersWithThread
                ,LoadFoodMastersWithThread
                ,LoadBannerMastersWithThread
                ,LoadCollaboMastersWithThread
                ,LoadCollaboRewardMastersWithThread
                ,LoadTipsMastersWithThread
                ,LoadAdvertisementMastersWithThread
                ,LoadEventMastersWithThread
                ,LoadCatsWithThread
                ,LoadShopIconsWithThread
                ,LoadMedalMastersWithThread
                ,LoadRankingRewardMastersWithThread
                ,LoadCollectItemMastersWithThread
                ,LoadCollectRewardMastersWithThread
                ,LoadSpecialLoginBonusMastersWithThread
                ,LoadSpecialLoginRewardMastersWithThread
                ,LoadRankingMastersWithThread
                ,AttachHomeMasters
                ,LoadedHomeMasters
            };

            foreach (var process in processes)
            {
                // A null entry is skipped without a progress increment.
                if (process == null) continue;
                process();
                IncrementMasterProgress();
                countManage++;
                end = Utils.GetNowUnixTime();
            }
        }

        /// <summary>
        /// Writes the twelve cooking tables from the downloaded file into the builder, with one
        /// progress increment per table. Rows only reach the builder while download mode is on and
        /// m_loadMasterData is loaded. Otherwise each Create call does nothing, but progress still
        /// advances.
        /// </summary>
        void SaveCookingMasterData()
        {
            int countManage = 0;
            long version = Utils.GetNowUnixTime();
            long end = Utils.GetNowUnixTime();
            CreateStageTutorials(GetMasterDataFromDownloadFile<StageTutorialMasterVO.Data>());
                IncrementMasterProgress();
                countManage++;
                end = Utils.GetNowUnixTime();
            CreateInteriors(GetMasterDataFromDownloadFile<InteriorMasterVO.Data>());
            IncrementMasterProgress();
                countManage++;
                end = Utils.GetNowUnixTime();
            CreateCookwares(GetMasterDataFromDownloadFile<CookwareMasterVO.Data>());
            IncrementMasterProgress();
                countManage++;
                end = Utils.GetNowUnixTime();
            CreateShopLevel(GetMasterDataFromDownloadFile<ShopLevelMasterVO.Data>());
            IncrementMasterProgress();
                countManage++;
                end = Utils.GetNowUnixTime();
            CreateShopLevelReward(GetMasterDataFromDownloadFile<ShopLevelRewardMasterVO.Data>());
            IncrementMasterProgress();
                countManage++;
                end = Utils.GetNowUnixTime();
            CreateShopExtraLevel(GetMasterDataFromDownloadFile<ShopExtraLevelMasterVO.Data>());
            IncrementMasterProgress();
                countManage++;
                end = Utils.GetNowUnixTime();
            CreateUpgrades(GetMasterDataFromDownloadFile<UpgradeMasterVO.Data>());
            IncrementMasterProgress();
                countManage++;
                end = Utils.GetNowUnixTime();
            CreateFoods(GetMasterDataFromDownloadFile<FoodstuffMasterVO.Data>());
            IncrementMasterProgress();
                countManage++;
                end = Utils.GetNowUnixTime();
            CreateRecipes(GetMasterDataFromDownloadFile<RecipeMasterVO.Data>());
            IncrementMasterProgress();
                countManage++;
                end = Utils.GetNowUnixTime();
            CreatePersons(GetMasterDataFromDownloadFile<PersonMasterVO.Data>());
            IncrementMasterProgress();
                countManage++;
                end = Utils.GetNowUnixTime();
            CreateCustomers(GetMasterDataFromDownloadFile<CustomerMasterVO.Data>());
            IncrementMasterProgress();
                countManage++;
                end = Utils.GetNowUnixTime();
            CreateExtraCustomers(GetMasterDataFromDownloadFile<ExtraCustomerMasterVO.Data>());
            IncrementMasterProgress();
                countManage++;
                end = Utils.GetNowUnixTime();
                
        }

        /// <summary>
        /// Asks the user proxy to re-link its data to the rebuilt masters. It runs after
        /// SaveAndLoadMasterData, so the new VOs already exist.
        /// </summary>
        void AttachUpdatedMasters()
        {
            long version = Utils.GetNowUnixTime(); long end = Utils.GetNowUnixTime();

            RootProxy.GetInstance.GetUserProxy().AttachUserMasters();
            end = Utils.GetNowUnixTime();
        }

        
        /// <summary>
        /// UpdateAllMasters calls this before a download, so readiness checks wait for the rebuilt
        /// masters.
        /// </summary>
        public void ResetLoadMasterInfo()
        {
            m_loadedHomeMaster = false;
            m_loadedCookingMaster = false;
        }
        /// <summary>
        /// Last step of both home-loading lists, so IsLoadedHomeMasters turns true only after every
        /// earlier step has run.
        /// </summary>
        void LoadedHomeMasters()
        {
            m_loadedHomeMaster = true;
        }
        public bool IsLoadedHomeMasters()
        {
            return m_loadedHomeMaster;
        }
        /// <summary>
        /// Cross-links home collections after they are loaded: cats and shop icons to achievements,
        /// events to collect items and rewards, medals to medal-type collect rewards, foods to
        /// bingo seats. Each step reads lists the loaders filled. On empty lists it links nothing.
        /// </summary>
        public void AttachHomeMasters()
        {
            long version = Utils.GetNowUnixTime(); long end = Utils.GetNowUnixTime();
            AttachShopsOfTrophy();
            end =  Utils.GetNowUnixTime();
            AttachEventMasterOfCollectItemMasters();
            end = Utils.GetNowUnixTime();
            AttachEventMasterOfCollectRewardMasters();
            end = Utils.GetNowUnixTime();
            AttachMedalMasterOfCollectRewardMasters();
            end = Utils.GetNowUnixTime();
            AttachFoodMasterOfBingoSeatMasters();
            end = Utils.GetNowUnixTime();
        }
        /// <summary>
        /// Returns the same load-and-attach steps as SaveAndLoadMasterData for a caller to run,
        /// with no progress increments. Achievements come before rank-ups here, and the special
        /// login tables come earlier. None of those loaders reads another's collection, so this
        /// reordering does not change the result.
        /// </summary>
        public List<System.Action> GetHomeMasters(){
            var pro = new List<System.Action>()
            {
                LoadLanguagesWithThread
                ,LoadAchievementsWithThread
                ,LoadRankupsWithThread
                ,LoadShopsWithThread
                ,LoadReviewMastersWithThread
                ,LoadStoreMastersWithThread
                ,LoadCampaignMastersWithThread
                ,LoadCampaignStoreMastersWithThread
                ,LoadTutorialsWithThread
                ,LoadBingoMastersWithThread
                ,LoadBingoSeatMastersWithThread
                ,LoadFoodMastersWithThread
                ,LoadBannerMastersWithThread
                ,LoadCollaboMastersWithThread
                ,LoadCollaboRewardMastersWithThread
                ,LoadSpecialLoginBonusMastersWithThread
                ,LoadSpecialLoginRewardMastersWithThread
                ,LoadTipsMastersWithThread
                ,LoadAdvertisementMastersWithThread
                ,LoadEventMastersWithThread
                ,LoadCatsWithThread
                ,LoadShopIconsWithThread
                ,LoadMedalMastersWithThread
                ,LoadRankingRewardMastersWithThread
                ,LoadCollectItemMastersWithThread
                ,LoadCollectRewardMastersWithThread
                ,LoadRankingMastersWithThread
                ,AttachHomeMasters
                ,LoadedHomeMasters
            };
            return pro;
        }

        /// <summary>
        /// Returns null for unknown codes, and for every code before LoadShopsWithThread has run.
        /// The cooking caches and the event and collabo VOs keep whatever this returned when they
        /// were built.
        /// </summary>
        public ShopMasterVO GetShopMaster(int code)
        {
            ShopMasterVO master;
            m_shops.TryGetValue(code, out master);
            return master;
        }

        /// <summary>
        /// Returns a new list of the dictionary's values, so callers can change it without
        /// affecting m_shops.
        /// </summary>
        public List<ShopMasterVO> GetShopMasters()
        {
            if (m_shops == null) return null;
            return new List<ShopMasterVO>(m_shops.Values);
        }
        /// <summary>
        /// Returns the first shop whose required player level equals the argument exactly, or null
        /// if none does.
        /// </summary>
        public ShopMasterVO GetShopMasterRequirePlayerLevel(int requirePlayerLevel)
        {
            List<ShopMasterVO> shops = GetShopMasters();
            return shops.Find((a) => { return a.GetRequirePlayerLevel() == requirePlayerLevel; } );
        }
        /// <summary>
        /// Keeps only foodstuff upgrades at grade 0 that need a clear level above 0. The other
        /// food-upgrade lookups build on this list.
        /// </summary>
        public List<UpgradeMasterVO> GetFoodUpgradeMasters(int shopCode)
        {
            List<UpgradeMasterVO> list = GetUpgrades(shopCode);
            return list.FindAll((master) => { return master.IsFoodstuff() && master.GetGrade() == 0 && master.GetRequireClearLevel() > 0; });
        }
        /// <summary>
        /// Returns the first upgrade of the shop in master order without any filter, or null when
        /// the shop has none.
        /// </summary>
        public UpgradeMasterVO GetFoodUpgradeMasterFirst(int shopCode)
        {
            List<UpgradeMasterVO> list = GetUpgrades(shopCode);
            if(list == null) return null;
            if (list.Count == 0) return null;
            return list[0];
        }

        /// <summary>
        /// Drops upgrades whose foodstuff, found by article code, is a bonus. Every upgrade in the
        /// filtered list must resolve to a foodstuff, since IsBonus is called directly on the
        /// lookup result.
        /// </summary>
        public List<UpgradeMasterVO> GetFoodUpgradeMastersWithoutBonus(int shopCode)
        {
            List<UpgradeMasterVO> list = GetFoodUpgradeMasters(shopCode);
            return list.FindAll((a)=> {return !GetFoodstuffOfArticleCode(a.GetShopCode(), a.GetArticleCode()).IsBonus(); });
            
        }
         /// <summary>
         /// Filters like GetFoodUpgradeMastersWithoutBonus, then appends GetFoodUpgradeMasterFirst
         /// whenever the shop has any upgrade. The appended entry comes from the unfiltered upgrade
         /// list.
         /// </summary>
         public List<UpgradeMasterVO> GetFoodUpgradeMastersWithoutBonusCollabo(int shopCode)
        {
            List<UpgradeMasterVO> list = GetFoodUpgradeMasters(shopCode);
            var list2 = list.FindAll((a)=> {return !GetFoodstuffOfArticleCode(a.GetShopCode(), a.GetArticleCode()).IsBonus(); });
            //最初の料理コラボのために1料理開放を足している
            if(GetFoodUpgradeMasterFirst(shopCode) == null)
            {
                return list2;
            }
            else
            {
                list2.Add(GetFoodUpgradeMasterFirst(shopCode));
                return list2;
            }
            
            
        }

        /// <summary>
        /// Returns the first food upgrade unlocked exactly at shopLevel, such as the one with
        /// required clear level 4 for shopLevel 4, or null. The list overload below returns every
        /// such upgrade.
        /// </summary>
        public UpgradeMasterVO GetFoodUpgradeMaster(int shopCode, int shopLevel)
        {
            List<UpgradeMasterVO> list = GetFoodUpgradeMasters(shopCode);
            if (list == null) return null;
            return list.Find((a)=> {return a.GetRequireClearLevel() == shopLevel;});
        }
        public List<UpgradeMasterVO> GetFoodUpgradeMasters(int shopCode, int shopLevel)
        {
            List<UpgradeMasterVO> list = GetFoodUpgradeMasters(shopCode);
            if (list == null) return null;
            return list.FindAll((a) => { return a.GetRequireClearLevel() == shopLevel; });
        }

        /// <summary>
        /// Compares upgradeCode with GetTypeCode, the same field AttachUpgradeMaster matches
        /// against VO codes. The first match wins; null if none.
        /// </summary>
        public UpgradeMasterVO GetUpgrade(int shopCode, int upgradeCode)
        {
            List<UpgradeMasterVO> list = GetUpgrades(shopCode);
            foreach(var item in list)
            {
                if(item.GetTypeCode() == upgradeCode)
                {
                    return item;
                }
            }
            return null;
        }
        /// <summary>
        /// Returns null for an unknown code. The dictionary is filled by LoadCountryCodes during
        /// LoadOriginMasters.
        /// </summary>
        public CountryMasterVO GetCountryMaster(int code)
        {
            var countryList = GetCountryMasters();

            if (countryList == null) return null;

            CountryMasterVO result = null;

            countryList.TryGetValue(code, out result);

            return result;
        }
        /// <summary>
        /// This getter and the similar profile getters below return the live dictionary, which its
        /// CSV loader clears and refills.
        /// </summary>
        public Dictionary<int, CountryMasterVO> GetCountryMasters() { return m_countryMasters; }

        public List<CountryMasterVO> GetCountryMastersToList()
        {
            return new List<CountryMasterVO>(m_countryMasters.Values);
        }
        public Dictionary<int, LocationCodeMasterVO> GetLocationCodeMasters() { return m_locationCodeMasters; }
        /// <summary>
        /// Copies the values into a new list in the dictionary's enumeration order. The other
        /// profile ToList methods below work the same way.
        /// </summary>
        public List<LocationCodeMasterVO> GetLocationCodeMastersToList()
        {
            List<LocationCodeMasterVO> list = new List<LocationCodeMasterVO>();

            foreach (KeyValuePair<int, LocationCodeMasterVO> val in GetLocationCodeMasters())
            {
                list.Add(val.Value);
            }

            return list;
        }
        public LocationCodeMasterVO GetLocationCodeMaster(int code)
        {
            var masterList = GetLocationCodeMasters();

            LocationCodeMasterVO bloodTypeMaster;
            masterList.TryGetValue(code, out bloodTypeMaster);

            return bloodTypeMaster;
        }

        public Dictionary<int, BloodTypeMasterVO> GetBloodTypeMasters() { return m_bloodTypeMasters; }
        public List<BloodTypeMasterVO> GetBloodTypeMastersToList()
        {
            List<BloodTypeMasterVO> list = new List<BloodTypeMasterVO>();

            foreach (KeyValuePair<int, BloodTypeMasterVO> val in m_bloodTypeMasters)
            {
                list.Add(val.Value);
            }

            return list;
        }
        public BloodTypeMasterVO GetBloodTypeMaster(int code)
        {
            var bloodTypeMasterList = GetBloodTypeMasters();

            BloodTypeMasterVO bloodTypeMaster;
            bloodTypeMasterList.TryGetValue(code, out bloodTypeMaster);

            return bloodTypeMaster;
        }

        public Dictionary<int, ConstellationMasterVO> GetConstellationMasters() { return m_constellationMasters; }
        public List<ConstellationMasterVO> GetConstellationMastersToList()
        {
            List<ConstellationMasterVO> list = new List<ConstellationMasterVO>();

            foreach (KeyValuePair<int, ConstellationMasterVO> val in m_constellationMasters)
            {
                list.Add(val.Value);
            }

            return list;
        }
        public ConstellationMasterVO GetConstellationMaster(int code)
        {
            var constellationMasterList = GetConstellationMasters();

            ConstellationMasterVO constellationMaster;
            constellationMasterList.TryGetValue(code, out constellationMaster);

            return constellationMaster;
        }

        public Dictionary<int, FavoriteAnimalMasterVO> GetFavoriteAnimalMasters() { return m_favoriteAnimalMasters; }
        public List<FavoriteAnimalMasterVO> GetFavoriteAnimalMastersToList()
        {
            List<FavoriteAnimalMasterVO> list = new List<FavoriteAnimalMasterVO>();

            foreach (KeyValuePair<int, FavoriteAnimalMasterVO> val in m_favoriteAnimalMasters)
            {
                list.Add(val.Value);
            }

            return list;
        }
        public FavoriteAnimalMasterVO GetFavoriteAnimalMaster(int code)
        {
            var favoriteAnimalMasterList = GetFavoriteAnimalMasters();

            FavoriteAnimalMasterVO favoriteAnimalMaster;
            favoriteAnimalMasterList.TryGetValue(code, out favoriteAnimalMaster);

            return favoriteAnimalMaster;
        }

        public Dictionary<int, FavoriteFoodMasterVO> GetFavoriteFoodMasters() { return m_favoriteFoodMasters; }
        public List<FavoriteFoodMasterVO> GetFavoriteFoodMastersToList()
        {
            List<FavoriteFoodMasterVO> list = new List<FavoriteFoodMasterVO>();

            foreach (KeyValuePair<int, FavoriteFoodMasterVO> val in m_favoriteFoodMasters)
            {
                list.Add(val.Value);
            }

            return list;
        }
        public FavoriteFoodMasterVO GetFavoriteFoodMaster(int code)
        {
            var favoriteFoodMasterList = GetFavoriteFoodMasters();

            FavoriteFoodMasterVO favoriteFoodMaster;
            favoriteFoodMasterList.TryGetValue(code, out favoriteFoodMaster);

            return favoriteFoodMaster;
        }

        /// <summary>
        /// Keyed by rank as built in CreateRankups; null when the rank is absent.
        /// </summary>
        public RankupMasterVO GetRankupMaster(int level)
        {
            RankupMasterVO master;
            m_rankupMasters.TryGetValue(level, out master);
            return master;
        }
        public List<TutorialMasterVO> GetTutorialMasters() { return m_tutorialMasters; }

        /// <summary>
        /// Linear search of the live cat list by code.
        /// </summary>
        public CatMasterVO GetCatMaster(int catCode)
        {
            var codes = GetCatMasters();
            if (codes == null) return null;

            var result = codes.Find((a) => { return a.GetCode() == catCode; });

            return result;
        }

        public List<CatMasterVO> GetCatMasters() { return m_catMasters; }

        /// <summary>
        /// Builds a new filtered list of one shop's icons on every call.
        /// </summary>
        public List<ShopIconMasterVO> GetShopIconMasters(int shopCode)
        {
            if (m_shopIconMasters == null) return null;

            List<ShopIconMasterVO> masters = m_shopIconMasters.FindAll((a) => { return a.GetShopCode() == shopCode; });

            return masters;
        }

        /// <summary>
        /// Returns the first icon of the shop at the given level, or null.
        /// </summary>
        public ShopIconMasterVO GetShopIconMaster(int shopCode, int level)
        {
            List<ShopIconMasterVO> masters = GetShopIconMasters(shopCode);

            if (masters == null) return null;

            ShopIconMasterVO master = masters.Find((a) => { return a.GetLevel() == level; });

            return master;
        }

        public ShopIconMasterVO GetShopIconMaster(int shopIconCode)
        {
            var master = m_shopIconMasters.Find(a => a.GetCode() == shopIconCode);

            return master;
        }

        /// <summary>
        /// Trophy types map to lists: 1 cats, 2 shop icons, 3 medals; any other type returns null.
        /// ConvertAll builds a new upcast list on every call, so each GetTrophyMaster call
        /// allocates and then scans linearly.
        /// </summary>
        public List<TrophyMasterVO> GetTrophyMasters(int trophyType)
        {
            if (trophyType == 1) return m_catMasters.ConvertAll<TrophyMasterVO>((x) => { return x; });
            if (trophyType == 2) return m_shopIconMasters.ConvertAll<TrophyMasterVO>((x) => { return x; });
            if (trophyType == 3) return m_medalMasters.ConvertAll<TrophyMasterVO>((x) => { return x; });
            return null;
        }
        public TrophyMasterVO GetTrophyMaster(int trophyType, int trophyCode)
        {
            var list = GetTrophyMasters(trophyType);
            if (list == null) return null;

            foreach (var master in list)
            {
                if (master.GetCode() == trophyCode)
                {
                    return master;
                }
            }

            return null;
        }

        public MedalMasterVO GetMedalMaster(int code) { return m_medalMasters.Find((a) => { return a.GetCode() == code; }); }

        /// <summary>
        /// Resolves an achievement to its trophy through the achievement's trophy type and code.
        /// Returns null if either the achievement or the trophy is unknown.
        /// </summary>
        public TrophyMasterVO GetTrophyMaster(int achievementCode)
        {
            var achievement = GetAchievementMaster(achievementCode);
            if (achievement == null) return null;
            return GetTrophyMaster(achievement.GetTrophyType(), achievement.GetTrophyCode());
        }
        public List<AchievementMasterVO> GetAchievementMasters() { return m_achievementMasters; }
        public AchievementMasterVO GetAchievementMaster(int code)
        {
            if (m_achievementMasters == null) return null;

            AchievementMasterVO master = m_achievementMasters.Find((a) => { return a.GetCode() == code; });
            return master;
        }
        public List<ReviewMasterVO> GetReviewMasters() { return m_reviewMasters; }
        /// <summary>
        /// Builds a new list of reviews with the given flag type on each call.
        /// </summary>
        public List<ReviewMasterVO> GetReviewMasters(int flagType)
        {
            if (m_reviewMasters == null)
            {
                return null;
            }
            else
            {
                return m_reviewMasters.FindAll((a) => { return a.GetFlagType() == flagType; });
            }

        }
        /// <summary>
        /// Narrows the flag-type list to one shop. Both filters produce new lists.
        /// </summary>
        public List<ReviewMasterVO> GetReviewMasters(int flagType, int shopCode)
        {
            List<ReviewMasterVO> reviews = GetReviewMasters(flagType);
            if (reviews == null) return null;
            return reviews.FindAll((a) => { return a.GetShopCode() == shopCode; });
        }
        public List<RankingEventMasterVO> GetRankingEventMasters() { return m_eventMasters; }
        public RankingEventMasterVO GetRankingEventMaster(int code)
        {
            var masters = GetRankingEventMasters();
            if (masters == null) return null;

            return masters.Find((a) => { return a.GetCode() == code; });
        }

        /// <summary>
        /// Flattens every event's list into one new list. The grouping by event comes from
        /// CreateCollectItemMasters.
        /// </summary>
        public List<CollectItemMasterVO> GetCollectItemMasters()
        {
            if (m_collectItemMasters == null) return null;
            List<CollectItemMasterVO> list = new List<CollectItemMasterVO>();
            foreach (var masters in m_collectItemMasters.Values)
            {
                list.AddRange(masters);
            }
            return list;
        }

        /// <summary>
        /// Returns the live list for the event, or null when the event has no items.
        /// </summary>
        public List<CollectItemMasterVO> GetCollectItemMasters(int eventCode)
        {
            if (m_collectItemMasters == null) return null;

            List<CollectItemMasterVO> masters = null;

            m_collectItemMasters.TryGetValue(eventCode, out masters);

            return masters;
        }

        public CollectItemMasterVO GetCollectItemMaster(int collectItemCode)
        {
            var masters = GetCollectItemMasters();
            if (masters == null) return null;
            return masters.Find((a) => { return a.GetCode() == collectItemCode; });
        }

        public List<CollectRewardMasterVO> GetCollectRewardMasters()
        {
            if (m_collectRewardMasters == null) return null;
            List<CollectRewardMasterVO> list = new List<CollectRewardMasterVO>();
            foreach (var masters in m_collectRewardMasters.Values)
            {
                list.AddRange(masters);
            }
            return list;
        }

        public List<CollectRewardMasterVO> GetCollectRewardMasters(int eventCode)
        {
            if (m_collectRewardMasters == null) return null;

            List<CollectRewardMasterVO> masters = null;
            m_collectRewardMasters.TryGetValue(eventCode, out masters);

            return masters;
        }

        /// <summary>
        /// Returns the rewards of one event that belong to one collect item, in a new list.
        /// </summary>
        public List<CollectRewardMasterVO> GetCollectRewardMasters(int eventCode, int collectItemCode)
        {
            var masters = GetCollectRewardMasters(eventCode);

            if (masters == null) return null;

            return masters.FindAll((a) => { return a.GetCollectItemCode() == collectItemCode; });
        }

        public CollectRewardMasterVO GetCollectRewardMaster(int eventCode, int rewardMasterCode)
        {
            var masters = GetCollectRewardMasters(eventCode);

            if (masters == null) return null;

            return masters.Find((a) => { return a.GetCode() == rewardMasterCode; });
        }

        /// <summary>
        /// Private; returns the live list that the reward lookups scan.
        /// </summary>
        List<RankingRewardMasterVO> GetRankingRewardMasters()
        {
            return m_rankingRewardMasters;
        }

        /// <summary>
        /// Linear search by code. For a medal reward it also attaches the medal master on first
        /// access and keeps it on the VO, so later calls skip the trophy lookup. A code the loop
        /// does not find is also absent for the closing Find, which then returns null.
        /// </summary>
        public RankingRewardMasterVO GetRankingRewardMaster(int code)
        {
            var rewards = GetRankingRewardMasters();

            if (rewards == null) return null;

            foreach (RankingRewardMasterVO reward in rewards)
            {
                if (reward.GetCode() == code)
                {
                    if (reward.IsMedal() && reward.GetMedalMaster() == null)
                    {
                        reward.SetMedalMaster((MedalMasterVO)GetTrophyMaster(3, reward.GetRewardCode()));
                    }
                    return reward;
                }
            }

            return rewards.Find((a) => { return a.GetCode() == code; });
        }

        /// <summary>
        /// Builds a new list flattened across all events.
        /// </summary>
        public List<RankingMasterVO> GetRankingMasters()
        {
            List<RankingMasterVO> list = new List<RankingMasterVO>();

            foreach (var masters in m_rankingMasters.Values)
            {
                list.AddRange(masters);
            }

            return list;
        }
        /// <summary>
        /// TryGetValue overwrites the preallocated list, so an unknown event returns null rather
        /// than an empty list. GetRankingMasters(eventCode, groupType) checks for that null.
        /// </summary>
        List<RankingMasterVO> GetRankingMasters(int eventCode)
        {
            List<RankingMasterVO> masters = new List<RankingMasterVO>();

            m_rankingMasters.TryGetValue(eventCode, out masters);

            return masters;
        }
        /// <summary>
        /// Finds the master by code in the flattened list and completes it through
        /// RankingMasterSettings before returning it.
        /// </summary>
        public RankingMasterVO GetRankingMaster(int code)
        {
            var rankingMasters = GetRankingMasters();

            if (rankingMasters == null) return null;

            return RankingMasterSettings(rankingMasters.Find((a) => { return a.GetCode() == code; }));
        }

        public List<RankingMasterVO> GetRankingMasters(int eventCode, int groupType)
        {
            var masters = GetRankingMasters(eventCode);

            if (masters == null) return null;

            return masters.FindAll((a) => { return a.GetGroupType() == groupType; });
        }

        /// <summary>
        /// Lazily attaches the event master and the reward list, once per VO, guarded by the
        /// IsAttached checks. Reward codes are strings run through int.Parse on each comparison, so
        /// a non-numeric code throws FormatException. For codes "7" and "9" the list holds every
        /// reward coded 7, then every reward coded 9, with medal masters resolved.
        /// </summary>
        RankingMasterVO RankingMasterSettings(RankingMasterVO rankingMaster)
        {
            if (rankingMaster == null) return null;
            if (rankingMaster.IsAttachedEventMaster() == false)
            {
                rankingMaster.SetEventMaster(GetRankingEventMaster(rankingMaster.GetEventCode()));
            }
            if (rankingMaster.IsAttachedReward() == false)
            {
                List<RankingRewardMasterVO> tempMasterVO = new List<RankingRewardMasterVO>();
                foreach (string value in rankingMaster.GetRankingRewordCodes())
                {
                    foreach (RankingRewardMasterVO reward in GetRankingRewardMasters())
                    {
                        if (int.Parse(value) == reward.GetCode())
                        {
                            if (reward.IsMedal() && reward.GetMedalMaster() == null)
                            {
                                reward.SetMedalMaster((MedalMasterVO)GetTrophyMaster(3, reward.GetRewardCode()));
                            }
                            tempMasterVO.Add(reward);
                        }
                    }
                }
                rankingMaster.SetRankingRewords(tempMasterVO);
            }
            return rankingMaster;
        }

        public List<BingoMasterVO> GetBingoMasters() { return m_bingoMasters; }
        public BingoMasterVO GetBingoMaster(int code)
        {
            return m_bingoMasters.Find((a) => { return a.GetCode() == code; });
        }

        public List<BingoSeatMasterVO> GetBingoSeatMasters() { return m_bingoSeatMasters; }
        public BingoSeatMasterVO GetBingoSeatMaster(int code)
        {
            if (m_bingoSeatMasters == null) return null;
            return m_bingoSeatMasters.Find((a) => { return a.GetCode() == code; });
        }

        public FoodMasterVO GetFoodMaster(int code)
        {
            if (m_foodMasters == null) return null;

            return m_foodMasters.Find((a) => { return a.GetCode() == code; });
        }

        public BannerMasterVO GetBannerMaster(int code)
        {
            if (m_bannerMasters == null) return null;
            return m_bannerMasters.Find((a) => { return a.GetCode() == code; });
        }
        /// <summary>
        /// Considers only collab banners and returns the first whose type code equals collaboCode,
        /// after filling its info with the matching collab master. Returns null if there is no such
        /// banner.
        /// </summary>
        public BannerMasterVO GetBannerMasterForCollabo(int collaboCode)
        {
            if (m_bannerMasters == null) return null;
            BannerMasterVO tempBanner = m_bannerMasters.Where((a) => { return a.GetBannerType() == BannerMasterVO.BannerType.Collabo; })
                                                        .FirstOrDefault((a) => { return a.GetTypeCode() == collaboCode; });
            if (tempBanner != null)
            {
                SetBannerMasterInfo(tempBanner);
            }
            return tempBanner;
        }
        /// <summary>
        /// Collects banners whose code appears in bunnerCodes, fills each one's event or collab
        /// info, and sorts the result by ascending display order. A code listed twice adds the
        /// banner twice. Codes with no banner are simply absent from the result.
        /// </summary>
        public List<BannerMasterVO> GetBannerMasters(int[] bunnerCodes)
        {
            List<BannerMasterVO> masters = new List<BannerMasterVO>();

            foreach (BannerMasterVO master in m_bannerMasters)
            {
                if (master == null) continue;
                foreach (int bunnerCode in bunnerCodes)
                {
                    if (master.GetCode() == bunnerCode)
                    {
                        SetBannerMasterInfo(master);
                        masters.Add(master);
                    }
                }
            }

            masters.Sort((a, b) => { return a.GetDisplayOrder() - b.GetDisplayOrder(); });

            return masters;
        }

        /// <summary>
        /// Event banners receive the ranking event for their type code and collab banners the
        /// collab master. Other banner types are left untouched, and the info passed can be null
        /// when no master matches.
        /// </summary>
        void SetBannerMasterInfo(BannerMasterVO banner)
        {
            if (banner.GetBannerType() == BannerMasterVO.BannerType.Event)
                banner.SetBannerMasterInfo(GetRankingEventMaster(banner.GetTypeCode()));
            else if (banner.GetBannerType() == BannerMasterVO.BannerType.Collabo)
                banner.SetBannerMasterInfo(GetCollaboMaster(banner.GetTypeCode()));

        }
        public CollaboMasterVO GetCollaboMaster(int code)
        {
            if (m_collaboMasters == null) return null;

            return m_collaboMasters.Find((a) => { return a.GetCode() == code; });
        }

        public CollaboRewardMasterVO GetCollaboRewardMaster(int code)
        {
            if (m_collaboRewardMasters == null) return null;

            return m_collaboRewardMasters.Find((a) => { return a.GetCode() == code; });
        }

        public List<CollaboRewardMasterVO> GetCollaboRewardMasters(int collaboCode)
        {
            if (m_collaboRewardMasters == null) return null;

            return m_collaboRewardMasters.FindAll((a) => { return a.GetCollaboCode() == collaboCode; });
        }



        public AdvertisementMasterVO GetAdvertisementMaster(int code)
        {
            if (m_advertisementMasters == null) return null;

            return m_advertisementMasters.Find((a) => { return a.GetCode() == code; });
        }

        /// <summary>
        /// Gives each cat and shop icon the first achievement of the matching kind whose trophy
        /// code equals the item's code. Items with no such achievement keep none. The cost is items
        /// times achievements.
        /// </summary>
        void AttachShopsOfTrophy()
        {
            foreach (CatMasterVO cat in m_catMasters)
            {
                foreach (AchievementMasterVO achievement in m_achievementMasters)
                {
                    if (achievement.IsCat() && achievement.GetTrophyCode() == cat.GetCode())
                    {
                        cat.SetAchievementMaster(achievement);
                        break;
                    }
                }
            }

            foreach (ShopIconMasterVO shopIcon in m_shopIconMasters)
            {
                foreach (AchievementMasterVO achievement in m_achievementMasters)
                {
                    if (achievement.IsShopIcon() && achievement.GetTrophyCode() == shopIcon.GetCode())
                    {
                        shopIcon.SetAchievementMaster(achievement);
                        break;
                    }
                }
            }
        }

        public List<StoreMasterVO> GetStoreMasters() { return m_storeMasters; }
        public List<CampaignMasterVO> GetCampaignMasters() { return m_campaignMasters; }

        public CampaignMasterVO GetCampaignMaster(int code)
        {
            var masters = GetCampaignMasters();
            if (masters == null) return null;
            return masters.Find((a) => { return a.GetCode() == code; });
        }

        public List<CampaignStoreMasterVO> GetCampaignStoreMasters() { return m_campaignStoreMasters; }
        /// <summary>
        /// The null check looks at the getter's result, but the search then runs on the field,
        /// which holds the same list.
        /// </summary>
        public CampaignStoreMasterVO GetCampaignStoreMaster(int code)
        {
            var masters = GetCampaignStoreMasters();
            if (masters == null) return null;
            return m_campaignStoreMasters.Find((a) => { return a.GetCode() == code; });
        }

        public List<TipsMasterVO> GetTips()
        {
            return m_tipsMasters;
        }

        public SpecialLoginBonusMastersVO GetSpecialLoginBonusMaster(int code)
        {
            if (m_SpecialLoginBonusMasters == null) return null;
            return m_SpecialLoginBonusMasters.Find((vo) => { return vo.GetCode() == code; });
        }

        /// <summary>
        /// Returns null when the bonus code itself is unknown, even if some reward rows carry that
        /// code. Otherwise it returns every reward row pointing at the bonus, in a new list.
        /// </summary>
        public List<SpecialLoginRewardMastersVO> GetSpecialLoginRewardMasters(int specialBonusCode)
        {
            var specialLoginBonus = GetSpecialLoginBonusMaster(specialBonusCode);
            if (specialLoginBonus == null) return null;
            if (m_SpecialLoginRewardMasters == null) return null;
            return m_SpecialLoginRewardMasters.FindAll((vo) => { return vo.GetSpecialLoginBonusCode() == specialBonusCode; });
        }
        /// <summary>
        /// Finds the column name for the language in COMPARISON_TABLE and returns without changing
        /// anything if there is none. Otherwise it switches LocalizeText to that language. For each
        /// row it reads the field of that name from the Data struct by reflection and registers the
        /// text, with the row's font size, under the row's code.
        /// </summary>
        void ExtractionOwnLocalizations(LanguageMasterVO.LANGUAGE languageType, LanguageMasterVO.Data[] datas)
        {

            string languageName;
            if (LanguageMasterVO.COMPARISON_TABLE.TryGetValue(languageType, out languageName) == false) return;


            LocalizeText.ChangeLanguage(languageType);
            foreach (var data in datas)
            {
                Utils.LocalizationStruct localText;
                var text = (string)Core.Utils.GetStructField(data, languageName);

                localText.text = text;
                localText.fontSize = data.font_size;
                Utils.SetLocalizationString(data.code, localText);
            }
        }
        /// <summary>
        /// Starts every loader before yielding on any, then waits on them in array order, adding
        /// one to m_finishedProcessNum as each is confirmed. A loader that finishes early is
        /// counted when its turn in the wait loop comes. The method ends with one extra frame.
        /// </summary>
        IEnumerator LoadMasters(MasterLoader[] loaders)
        {
            Coroutine[] coroutines = new Coroutine[loaders.Length];
            int index = 0;
            foreach (var loader in loaders)
            {
                coroutines[index] = StartCoroutine(loader());
                index++;
            }
            foreach (Coroutine coroutine in coroutines)
            {
                yield return coroutine;
                m_finishedProcessNum += 1;
            }
            yield return null;
        }

        /// <summary>
        /// Downloads a table through LoadMaster only when the server's version list names this row
        /// type. Otherwise it hands the locally available rows to useLocal. Both callbacks may be
        /// null.
        /// </summary>
        IEnumerator GenericMasterLoader<T>(string url, System.Action<byte[]> loaded, System.Action<T[]> useLocal)
        {
            if (IsNecessaryLoad<T>())
            {
                Coroutine load = StartCoroutine(LoadMaster(url, (byte[] data) => { if (loaded != null) loaded(data); }));
                yield return load;
            }
            else
            {
                if (useLocal != null) useLocal(GetMasterData<T>());
            }
        }

        /// <summary>
        /// Writes the rows to the builder first, then constructs one T per row by reflection, using
        /// T's constructor that accepts the row, and appends it to the existing list. If T has no
        /// such constructor, InvokeMember throws. The ref parameter means the caller's list
        /// instance is filled in place.
        /// </summary>
        void CreateMasterList<T, U>(ref List<T> list, ref U[] datas)
        {
            CreateTableAndRecords(datas);

            System.Type Clazz = typeof(T);
            foreach (var data in datas)
            {
                var vo = Clazz.InvokeMember("", BindingFlags.CreateInstance, null, null, new object[] { data });
                list.Add((T)vo);
            }
        }

        delegate int GetMasterDicKey(object master);
        /// <summary>
        /// Dictionary variant: getKey receives each new VO as object and returns its key.
        /// Dictionary.Add throws on a repeated key.
        /// </summary>
        void CreateMasterDictionary<T, U>(ref Dictionary<int, T> dictionary, ref U[] datas, GetMasterDicKey getKey)
        {
            CreateTableAndRecords(datas);

            System.Type Clazz = typeof(T);
            foreach (var data in datas)
            {
                var vo = Clazz.InvokeMember("", BindingFlags.CreateInstance, null, null, new object[] { data });
                dictionary.Add(getKey((T)vo), (T)vo);
            }
        }

        /// <summary>
        /// Wraps LoadWithCoroutine for one API path, with LoadMasterError as the error handler. The
        /// success callback receives the response bytes.
        /// </summary>
        IEnumerator LoadMaster(string api, onComplete success)
        {
            Coroutine load = StartCoroutine(LoadWithCoroutine(api, null, success, new onError(LoadMasterError)));
            yield return load;
        }

        void LoadMasterError(UnityWebRequest www)
        {
        }

        /// <summary>
        /// In download mode, fetches the list of master names the server reports. Otherwise it
        /// resets m_masterVersions to its default value, and IsNecessaryLoad consults that value.
        /// </summary>
        private IEnumerator LoadMasterVersions()
        {
            if (s_downloadMasters)
            {
                Coroutine load = StartCoroutine(LoadMaster("/api/masters", (bytes) =>
                {
                    MasterVersions tempVersionData = ParseVO<MasterVersions>(bytes);
                    m_masterVersions = tempVersionData;
                }));
                yield return load;
            }
            else
            {
                // Local Masterを使うので、Versionを空にする
                m_masterVersions = default(MasterVersions);
            }
        }

        /// <summary>
        /// Maps the row type to its master name through MASTER_DATA_TYPES and reports whether that
        /// name appears in the version list. Returns false when no version list is loaded or the
        /// type has no name.
        /// </summary>
        bool IsNecessaryLoad<T>()
        {
            if (m_masterVersions.masters == null) return false;
            System.Type T0 = typeof(T);
            string TN, code;
            MasterBuilder.MASTER_DATA_TYPES.TryGetValue(T0, out TN);
            if (string.IsNullOrEmpty(TN)) return false;
            foreach (string code2 in m_masterVersions.masters)
            {
                code = code2;
                if (TN == code) return true;
            }

            return false;
        }

        /// <summary>
        /// When a downloaded file is loaded, rows come from its field of type T[] and columns is
        /// ignored. Otherwise they come from the builder: all columns, or only the comma-separated
        /// list given, such as "code,text_ja".
        /// </summary>
        public T[] GetMasterData<T>(string columns = "")
        {
            if (m_loadMasterData.loaded)
            {
                return GetMasterDataFromDownloadFile<T>();
            }
            else
            {
                if (string.IsNullOrEmpty(columns))
                {
                    return m_masterBuilder.BuildMasters<T>();
                }
                else
                {
                    return m_masterBuilder.BuildMastersWithDesignatedColumn<T>(columns);
                }
            }
        }
        /// <summary>
        /// Returns the value of the first public field of MasterDataVO.Data whose type is exactly
        /// T[], or null when no field has that type. For T = ShopMasterVO.Data it returns the field
        /// declared as ShopMasterVO.Data[].
        /// </summary>
        T[] GetMasterDataFromDownloadFile<T>()
        {
            System.Type T0 = m_loadMasterData.GetType();
            System.Type T1 = typeof(T[]);

            FieldInfo[] fields = T0.GetFields();
            foreach (var info in fields)
            {
                System.Type fieldType = info.FieldType;
                if (fieldType == T1)
                {
                    T[] datas = (T[])T0.InvokeMember(info.Name, BindingFlags.GetField, null, m_loadMasterData, new object[] { });
                    return datas;
                }
            }

            return null;
        }

        /// <summary>
        /// Reads only the code column plus the user's language column, mapped through
        /// COMPARISON_TABLE. Without a user proxy or without a mapping, it reads the text_ja column
        /// instead. CreateLanguages then writes the rows and extracts the texts for
        /// GetOwnLanguage's language.
        /// </summary>
        public void LoadLanguagesWithThread()
        {
            UserProxy userProxy = RootProxy.GetInstance.GetUserProxy();

            if (userProxy == null)
            {
                CreateLanguages(GetMasterData<LanguageMasterVO.Data>("code,text_ja"));
            }
            else
            {

                LanguageMasterVO.LANGUAGE langType = (LanguageMasterVO.LANGUAGE)userProxy.GetUser().GetLanguage();

                string langChar;

                if (LanguageMasterVO.COMPARISON_TABLE.TryGetValue(langType, out langChar) == false)
                {
                    CreateLanguages(GetMasterData<LanguageMasterVO.Data>("code,text_ja"));
                }
                else
                {
                    CreateLanguages(GetMasterData<LanguageMasterVO.Data>("code," + langChar));
                }
            }
        }

        /// <summary>
        /// Each loader of this shape clears its collection and rebuilds it in place from
        /// GetMasterData. A reader on another thread can therefore see a partly filled collection
        /// until the loader finishes.
        /// </summary>
        public void LoadRankupsWithThread()
        {
            m_rankupMasters.Clear();
            RankupMasterVO.Data[] datas = GetMasterData<RankupMasterVO.Data>();
            CreateRankups(datas);

        }

        public void LoadTutorialsWithThread()
        {
            m_tutorialMasters.Clear();
            TutorialMasterVO.Data[] datas = GetMasterData<TutorialMasterVO.Data>();
            CreateTutorials(datas);

        }

        public void LoadShopsWithThread()
        {
            m_shops.Clear();
            ShopMasterVO.Data[] datas = GetMasterData<ShopMasterVO.Data>();
            CreateShops(datas);
        }

        public void LoadAchievementsWithThread()
        {
            m_achievementMasters.Clear();
            AchievementMasterVO.Data[] datas = GetMasterData<AchievementMasterVO.Data>();
            CreateAchievements(datas);
        }

        public void LoadShopIconsWithThread()
        {
            m_shopIconMasters.Clear();
            ShopIconMasterVO.Data[] datas = GetMasterData<ShopIconMasterVO.Data>();
            CreateShopIcons(datas);
        }

        public void LoadCatsWithThread()
        {
            m_catMasters.Clear();
            CatMasterVO.Data[] datas = GetMasterData<CatMasterVO.Data>();
            CreateCats(datas);
        }

        public void LoadMedalMastersWithThread()
        {
            m_medalMasters.Clear();
            MedalMasterVO.Data[] datas = GetMasterData<MedalMasterVO.Data>();
            CreateMedalMasters(datas);
        }

        public void LoadReviewMastersWithThread()
        {
            m_reviewMasters.Clear();
            ReviewMasterVO.Data[] datas = GetMasterData<ReviewMasterVO.Data>();
            CreateReviewMasters(datas);
        }

        public void LoadStoreMastersWithThread()
        {
            m_storeMasters.Clear();
            StoreMasterVO.Data[] datas = GetMasterData<StoreMasterVO.Data>();
            CreateStoreMasters(datas);
        }

        public void LoadCampaignMastersWithThread()
        {
            m_campaignMasters.Clear();
            CampaignMasterVO.Data[] datas = GetMasterData<CampaignMasterVO.Data>();
            CreateCampaignMasters(datas);
        }

        public void LoadCampaignStoreMastersWithThread()
        {
            m_campaignStoreMasters.Clear();
            CampaignStoreMasterVO.Data[] datas = GetMasterData<CampaignStoreMasterVO.Data>();
            CreateCampaignStoreMasters(datas);
        }

        public void LoadEventMastersWithThread()
        {
            m_eventMasters.Clear();
            RankingEventMasterVO.Data[] datas = GetMasterData<RankingEventMasterVO.Data>();
            CreateEventMasters(datas);
        }

        public void LoadRankingRewardMastersWithThread()
        {
            m_rankingRewardMasters.Clear();
            RankingRewardMasterVO.Data[] datas = GetMasterData<RankingRewardMasterVO.Data>();
            CreateRankingRewardMasters(datas);
        }

        public void LoadRankingMastersWithThread()
        {
            m_rankingMasters.Clear();
            RankingMasterVO.Data[] datas = GetMasterData<RankingMasterVO.Data>();
            CreateRankingMasters(datas);
        }

        public void LoadCollectItemMastersWithThread()
        {
            m_collectItemMasters.Clear();
            CollectItemMasterVO.Data[] datas = GetMasterData<CollectItemMasterVO.Data>();
            CreateCollectItemMasters(datas);
        }

        public void LoadCollectRewardMastersWithThread()
        {
            m_collectRewardMasters.Clear();
            CollectRewardMasterVO.Data[] datas = GetMasterData<CollectRewardMasterVO.Data>();
            CreateCollectRewardMasters(datas);
        }

        public void LoadBingoMastersWithThread()
        {
            m_bingoMasters.Clear();
            BingoMasterVO.Data[] datas = GetMasterData<BingoMasterVO.Data>();
            CreateBingoMasters(datas);
        }

        public void LoadBingoSeatMastersWithThread()
        {
            m_bingoSeatMasters.Clear();
            BingoSeatMasterVO.Data[] datas = GetMasterData<BingoSeatMasterVO.Data>();
            CreateBingoSeatMasters(datas);
        }

        public void LoadFoodMastersWithThread()
        {
            m_foodMasters.Clear();
            FoodMasterVO.Data[] datas = GetMasterData<FoodMasterVO.Data>();
            CreateFoodMasters(datas);
        }

        public void LoadBannerMastersWithThread()
        {
            m_bannerMasters.Clear();
            BannerMasterVO.Data[] datas = GetMasterData<BannerMasterVO.Data>();
            CreateBannerMasters(datas);

        }

        public void LoadCollaboMastersWithThread()
        {
            m_collaboMasters.Clear();
            CollaboMasterVO.Data[] datas = GetMasterData<CollaboMasterVO.Data>();
            CreateCollaboMasters(datas);
        }

        public void LoadCollaboRewardMastersWithThread()
        {
            m_collaboRewardMasters.Clear();
            CollaboRewardMasterVO.Data[] datas = GetMasterData<CollaboRewardMasterVO.Data>();
            CreateCollaboRewardMasters(datas);
        }

        public void LoadSpecialLoginBonusMastersWithThread()
        {
            m_SpecialLoginBonusMasters.Clear();
            SpecialLoginBonusMastersVO.Data[] datas = GetMasterData<SpecialLoginBonusMastersVO.Data>();
            CreateSpecialLoginBonusMasters(datas);
        }
        public void LoadSpecialLoginRewardMastersWithThread()
        {
            m_SpecialLoginRewardMasters.Clear();
            SpecialLoginRewardMastersVO.Data[] datas = GetMasterData<SpecialLoginRewardMastersVO.Data>();
            CreateSpecialLoginRewardMasters(datas);
        }

        /// <summary>
        /// Unlike the other loaders, it does not clear first and returns early on a null or empty
        /// table. In that case the tips read from the CSV in LoadOriginMasters remain.
        /// CreateTipsMasters clears the list only when replacement rows exist.
        /// </summary>
        public void LoadTipsMastersWithThread()
        {
            TipsMasterVO.Data[] datas = GetMasterData<TipsMasterVO.Data>();
            if (datas == null || datas.Length == 0) return;
            CreateTipsMasters(datas);
        }

        public void LoadAdvertisementMastersWithThread()
        {
            m_advertisementMasters.Clear();
            AdvertisementMasterVO.Data[] datas = GetMasterData<AdvertisementMasterVO.Data>();
            CreateAdvertisementMasters(datas);
        }

        void CreateLanguages(LanguageMasterVO.Data[] datas)
        {
            CreateTableAndRecords(datas);
            CreateOwnLanguages(datas);
        }
        /// <summary>
        /// Extracts texts for the language from GetOwnLanguage, which falls back to ENGLISH when
        /// there is no user proxy.
        /// </summary>
        void CreateOwnLanguages(LanguageMasterVO.Data[] datas) {
            ExtractionOwnLocalizations(GetOwnLanguage()
                                        ,datas);
        }
        /// <summary>
        /// Reads the full language table with every column, then extracts the texts for the given
        /// language.
        /// </summary>
        public void CreateOwnLanguages(LanguageMasterVO.LANGUAGE ownLanguage) {
            LanguageMasterVO.Data[] datas = GetMasterData<LanguageMasterVO.Data>();
            ExtractionOwnLocalizations(ownLanguage, datas);
        }

        public IEnumerator CreateBundleLanguageMasters()
        {
            yield return StartCoroutine(LoadBundleLanguageMasters());
        }

        /// <summary>
        /// Reads the bundled localization CSV with isComma set to false. It registers texts for the
        /// user's language without writing any builder table.
        /// </summary>
        IEnumerator LoadBundleLanguageMasters()
        {
            yield return StartCoroutine(m_masterBuilder.ReadCsv<LanguageMasterVO.Data>(
                 BUNDLE_LANGUAGE_MASTER_CSV
                ,(List<LanguageMasterVO.Data> datas) =>
                {
                    ExtractionOwnLocalizations(GetOwnLanguage()
                                                , datas.ToArray());
                }
                ,isComma: false
            ));
        }

        /// <summary>
        /// Returns ENGLISH when no user proxy exists yet, as during the early CSV loads.
        /// </summary>
        LanguageMasterVO.LANGUAGE GetOwnLanguage()
        {
            UserProxy userProxy = RootProxy.GetInstance.GetUserProxy();

            if (userProxy == null)
            {
                return LanguageMasterVO.LANGUAGE.ENGLISH;
            }

            return userProxy.GetOwnLanguage();
        }

        /// <summary>
        /// Fills the tutorial list in place, then links the next and previous tutorials.
        /// </summary>
        public void CreateTutorials(TutorialMasterVO.Data[] datas)
        {
            CreateMasterList(ref m_tutorialMasters, ref datas);
            AttachNextTutorial();
        }

        /// <summary>
        /// Pairs tutorials by next code across the whole list, with the same all-pairs matching as
        /// AttachNextStageTutorial.
        /// </summary>
        void AttachNextTutorial()
        {
            foreach (TutorialMasterVO pre in m_tutorialMasters)
            {
                foreach (TutorialMasterVO next in m_tutorialMasters)
                {
                    if (pre.GetNextCode() == next.GetCode())
                    {
                        pre.SetNext(next);
                        next.SetPre(pre);
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the first row for each rank and skips later duplicates, then links neighbours and
        /// bonus ranks.
        /// </summary>
        void CreateRankups(RankupMasterVO.Data[] datas)
        {
            CreateTableAndRecords(datas);

            foreach (RankupMasterVO.Data data in datas)
            {
                RankupMasterVO master = new RankupMasterVO(data);
                RankupMasterVO tempMasterVO;
                if (m_rankupMasters.TryGetValue(master.GetRank(), out tempMasterVO)) continue;
                m_rankupMasters.Add(master.GetRank(), master);
            }
            AttachNextRankupMaster();
        }

        /// <summary>
        /// Links each rank to rank + 1 and rank - 1 when those exist. A gap in the ranks leaves the
        /// links next to it empty.
        /// </summary>
        void AttachNextRankupMaster()
        {
            foreach (KeyValuePair<int, RankupMasterVO> masters in m_rankupMasters)
            {
                var master = masters.Value;
                if (master == null) continue;
                RankupMasterVO nextRankupMasterVO;
                RankupMasterVO preRankupMasterVO;
                if (m_rankupMasters.TryGetValue(master.GetRank() + 1, out nextRankupMasterVO))
                {
                    master.SetNextRankupMaster(nextRankupMasterVO);
                }
                if (m_rankupMasters.TryGetValue(master.GetRank() - 1, out preRankupMasterVO))
                {
                    master.SetPreRankupMaster(preRankupMasterVO);
                }
                master.SetNextBonusRankupNumber(GetNextRankupNumber(master.GetRank()));
            }
        }

        /// <summary>
        /// Scans upward from rank + 1 while the rank is below the number of loaded ranks, and
        /// returns the first rank with a non-zero bonus gem, or 0. With ranks 1 to 10 loaded and
        /// bonus gems at ranks 5 and 8, rank 3 yields 5 and rank 5 yields 8.
        /// </summary>
        int GetNextRankupNumber(int rank)
        {
            int value = 0;
            RankupMasterVO tempMaster;
            for (int i = rank + 1; i < m_rankupMasters.Count; i++)
            {
                if (m_rankupMasters.TryGetValue(i, out tempMaster))
                {
                    if (tempMaster.GetAddBonusGem() != 0)
                    {
                        value = i;
                        break;
                    }
                }
            }
            return value;
        }

        /// <summary>
        /// Keyed by shop code. A repeated code makes Dictionary.Add throw, leaving only the shops
        /// added before it.
        /// </summary>
        public void CreateShops(ShopMasterVO.Data[] datas)
        {
            CreateTableAndRecords(datas);
            foreach (ShopMasterVO.Data data in datas)
            {
                ShopMasterVO master = new ShopMasterVO(data);
                m_shops.Add(master.GetCode(), master);
            }
        }

        /// <summary>
        /// Achievements, cats and shop icons are built through CreateMasterList, filling the live
        /// lists in place.
        /// </summary>
        void CreateAchievements(AchievementMasterVO.Data[] datas)
        {
            CreateMasterList(ref m_achievementMasters, ref datas);
        }

        void CreateCats(CatMasterVO.Data[] datas)
        {
            CreateMasterList(ref m_catMasters, ref datas);
        }

        void CreateShopIcons(ShopIconMasterVO.Data[] datas)
        {
            CreateMasterList(ref m_shopIconMasters, ref datas);
        }

        /// <summary>
        /// Writes the rows to the builder, then appends one medal VO per row to the live list.
        /// </summary>
        void CreateMedalMasters(MedalMasterVO.Data[] datas)
        {
            CreateTableAndRecords(datas);
            foreach (MedalMasterVO.Data data in datas)
            {
                MedalMasterVO master = new MedalMasterVO(data);
                m_medalMasters.Add(master);
            }
        }


        /// <summary>
        /// Runs as a coroutine inside LoadOriginMasters. The callback replaces the dictionary's
        /// contents with the CSV rows keyed by code, and a repeated code makes Add throw. The
        /// location, blood type, constellation and favourite loaders below follow the same pattern.
        /// </summary>
        IEnumerator LoadCountryCodes()
        {
            yield return StartCoroutine(m_masterBuilder.ReadCsv<CountryMasterVO.Data>(
                COUNTRY_CODE_CSV,
                (List<CountryMasterVO.Data> datas) =>
                {
                    m_countryMasters.Clear();

                    foreach (CountryMasterVO.Data data in datas)
                    {
                        CountryMasterVO master = new CountryMasterVO(data);
                        m_countryMasters.Add(master.GetCode(), master);
                    }
                }));
        }

        IEnumerator LoadLocationCodes()
        {
            yield return StartCoroutine(m_masterBuilder.ReadCsv<LocationCodeMasterVO.Data>(
                JP_LOCATION_CODE_CSV,
                (List<LocationCodeMasterVO.Data> datas) =>
                {
                    m_locationCodeMasters.Clear();

                    foreach (LocationCodeMasterVO.Data data in datas)
                    {
                        LocationCodeMasterVO master = new LocationCodeMasterVO(data);
                        m_locationCodeMasters.Add(master.GetCode(), master);
                    }
                }));
        }
		
        IEnumerator LoadBloodTypeCodes()
        {
            yield return StartCoroutine(m_masterBuilder.ReadCsv<BloodTypeMasterVO.Data>(
                BLOOD_TYPE_CODE_CSV,
                (List<BloodTypeMasterVO.Data> datas) =>
                {
                    m_bloodTypeMasters.Clear();

                    foreach (BloodTypeMasterVO.Data data in datas)
                    {
                        BloodTypeMasterVO master = new BloodTypeMasterVO(data);
                        m_bloodTypeMasters.Add(master.GetCode(), master);
                    }
                }));
        }
		
        IEnumerator LoadConstellationCodes()
        {
            yield return StartCoroutine(m_masterBuilder.ReadCsv<ConstellationMasterVO.Data>(
                CONSTELLATION_CODE_CSV,
                (List<ConstellationMasterVO.Data> datas) =>
                {
                    m_constellationMasters.Clear();

                    foreach (ConstellationMasterVO.Data data in datas)
                    {
                        ConstellationMasterVO master = new ConstellationMasterVO(data);
                        m_constellationMasters.Add(master.GetCode(), master);
                    }
                }));
        }

        IEnumerator LoadFavoriteAnimalCodes()
        {
            yield return StartCoroutine(m_masterBuilder.ReadCsv<FavoriteAnimalMasterVO.Data>(
                FAVORITE_ANIMAL_CODE_CSV,
                (List<FavoriteAnimalMasterVO.Data> datas) =>
                {
                    m_favoriteAnimalMasters.Clear();

                    foreach (FavoriteAnimalMasterVO.Data data in datas)
                    {
                        FavoriteAnimalMasterVO master = new FavoriteAnimalMasterVO(data);
                        m_favoriteAnimalMasters.Add(master.GetCode(), master);
                    }
                }));
        }

        IEnumerator LoadFavoriteFoodCodes()
        {
            yield return StartCoroutine(m_masterBuilder.ReadCsv<FavoriteFoodMasterVO.Data>(
                FAVORITE_FOOD_CODE_CSV,
                (List<FavoriteFoodMasterVO.Data> datas) =>
                {
                    m_favoriteFoodMasters.Clear();

                    foreach (FavoriteFoodMasterVO.Data data in datas)
                    {
                        FavoriteFoodMasterVO master = new FavoriteFoodMasterVO(data);
                        m_favoriteFoodMasters.Add(master.GetCode(), master);
                    }
                }));
        }

        /// <summary>
        /// Clears and refills the tips from the bundled CSV. A later download replaces them only if
        /// its tips table has rows.
        /// </summary>
        IEnumerator LoadTips()
        {
            yield return StartCoroutine(m_masterBuilder.ReadCsv<TipsMasterVO.Data>(TIPS_MASTERS_CSV, (datas) =>
            {
                m_tipsMasters.Clear();
                foreach (TipsMasterVO.Data data in datas)
                {
                    TipsMasterVO master = new TipsMasterVO(data);
                    m_tipsMasters.Add(master);
                }
            }));
        }

        /// <summary>
        /// Writes the rows to the builder and appends one VO per row. Store, campaign and
        /// campaign-store masters below are built the same way.
        /// </summary>
        void CreateReviewMasters(ReviewMasterVO.Data[] datas)
        {
            CreateTableAndRecords(datas);

            foreach (ReviewMasterVO.Data data in datas)
            {
                ReviewMasterVO master = new ReviewMasterVO(data);
                m_reviewMasters.Add(master);
            }
        }

        public void CreateStoreMasters(StoreMasterVO.Data[] datas)
        {
            CreateTableAndRecords(datas);

            foreach (StoreMasterVO.Data data in datas)
            {
                StoreMasterVO master = new StoreMasterVO(data);
                m_storeMasters.Add(master);
            }
        }

        public void CreateCampaignMasters(CampaignMasterVO.Data[] datas)
        {
            CreateTableAndRecords(datas);

            foreach (CampaignMasterVO.Data data in datas)
            {
                CampaignMasterVO master = new CampaignMasterVO(data);
                m_campaignMasters.Add(master);
            }
        }

        public void CreateCampaignStoreMasters(CampaignStoreMasterVO.Data[] datas)
        {
            CreateTableAndRecords(datas);

            foreach (CampaignStoreMasterVO.Data data in datas)
            {
                CampaignStoreMasterVO master = new CampaignStoreMasterVO(data);
                m_campaignStoreMasters.Add(master);
            }
        }

        /// <summary>
        /// Attaches each event's shop master while building it, so m_shops must be loaded first; a
        /// missing shop leaves null.
        /// </summary>
        void CreateEventMasters(RankingEventMasterVO.Data[] datas)
        {
            CreateTableAndRecords(datas);

            foreach (RankingEventMasterVO.Data data in datas)
            {
                RankingEventMasterVO master = new RankingEventMasterVO(data);
                master.SetShopMaster(GetShopMaster(master.GetShopCode()));
                m_eventMasters.Add(master);
            }
        }

        void CreateRankingRewardMasters(RankingRewardMasterVO.Data[] datas)
        {
            CreateTableAndRecords(datas);

            foreach (RankingRewardMasterVO.Data data in datas)
            {
                RankingRewardMasterVO master = new RankingRewardMasterVO(data);
                m_rankingRewardMasters.Add(master);
            }
        }

        /// <summary>
        /// Groups rows by event code, creating an event's list the first time that code appears.
        /// Rows keep their table order within each event.
        /// </summary>
        void CreateRankingMasters(RankingMasterVO.Data[] datas)
        {
            CreateTableAndRecords(datas);

            foreach (RankingMasterVO.Data data in datas)
            {
                RankingMasterVO master = new RankingMasterVO(data);
                List<RankingMasterVO> list = null;
                m_rankingMasters.TryGetValue(master.GetEventCode(), out list);
                if (list == null)
                {
                    list = new List<RankingMasterVO>();
                    m_rankingMasters.Add(master.GetEventCode(), list);
                }
                list.Add(master);
            }
        }

        /// <summary>
        /// Groups collect items by event code in the same way as CreateRankingMasters.
        /// </summary>
        void CreateCollectItemMasters(CollectItemMasterVO.Data[] datas)
        {
            CreateTableAndRecords(datas);

            foreach (CollectItemMasterVO.Data data in datas)
            {
                CollectItemMasterVO master = new CollectItemMasterVO(data);
                List<CollectItemMasterVO> list = null;
                m_collectItemMasters.TryGetValue(master.GetEventCode(), out list);
                if (list == null)
                {
                    list = new List<CollectItemMasterVO>();
                    m_collectItemMasters.Add(master.GetEventCode(), list);
                }
                list.Add(master);
            }
        }

        /// <summary>
        /// For every event, sets the event on each collect item grouped under its code. Items under
        /// an event code that has no event master get none.
        /// </summary>
        void AttachEventMasterOfCollectItemMasters()
        {
            var eventMasters = GetRankingEventMasters();
            foreach (RankingEventMasterVO eventMaster in eventMasters)
            {
                var collectItemMasters = GetCollectItemMasters(eventMaster.GetCode());
                if (collectItemMasters == null) continue;
                foreach (CollectItemMasterVO collectItemMaster in collectItemMasters)
                {
                    collectItemMaster.SetEventMaster(eventMaster);
                }
            }
        }

        /// <summary>
        /// Groups collect rewards by event code in the same way as the collect items.
        /// </summary>
        void CreateCollectRewardMasters(CollectRewardMasterVO.Data[] datas)
        {
            CreateTableAndRecords(datas);

            foreach (CollectRewardMasterVO.Data data in datas)
            {
                CollectRewardMasterVO master = new CollectRewardMasterVO(data);
                List<CollectRewardMasterVO> list = null;
                m_collectRewardMasters.TryGetValue(master.GetEventCode(), out list);
                if (list == null)
                {
                    list = new List<CollectRewardMasterVO>();
                    m_collectRewardMasters.Add(master.GetEventCode(), list);
                }
                list.Add(master);
            }
        }

        void CreateBingoMasters(BingoMasterVO.Data[] datas)
        {
            CreateTableAndRecords(datas);

            foreach (BingoMasterVO.Data data in datas)
            {
                BingoMasterVO master = new BingoMasterVO(data);
                m_bingoMasters.Add(master);
            }
        }

        void CreateBingoSeatMasters(BingoSeatMasterVO.Data[] datas)
        {
            CreateTableAndRecords(datas);

            foreach (BingoSeatMasterVO.Data data in datas)
            {
                BingoSeatMasterVO master = new BingoSeatMasterVO(data);
                m_bingoSeatMasters.Add(master);
            }
        }

        void CreateFoodMasters(FoodMasterVO.Data[] datas)
        {
            CreateTableAndRecords(datas);

            foreach (FoodMasterVO.Data data in datas)
            {
                FoodMasterVO master = new FoodMasterVO(data);
                m_foodMasters.Add(master);
            }
        }

        void CreateBannerMasters(BannerMasterVO.Data[] datas)
        {
            CreateTableAndRecords(datas);

            foreach (BannerMasterVO.Data data in datas)
            {
                BannerMasterVO master = new BannerMasterVO(data);
                m_bannerMasters.Add(master);
            }

        }

        /// <summary>
        /// Like CreateEventMasters, attaches the shop master at build time, so shops must be loaded
        /// first.
        /// </summary>
        void CreateCollaboMasters(CollaboMasterVO.Data[] datas)
        {
            CreateTableAndRecords(datas);

            foreach (CollaboMasterVO.Data data in datas)
            {
                CollaboMasterVO master = new CollaboMasterVO(data);
                master.SetShopMaster(GetShopMaster(master.GetShopCode()));
                m_collaboMasters.Add(master);
            }
        }

        void CreateCollaboRewardMasters(CollaboRewardMasterVO.Data[] datas)
        {
            CreateTableAndRecords(datas);

            foreach (CollaboRewardMasterVO.Data data in datas)
            {
                CollaboRewardMasterVO master = new CollaboRewardMasterVO(data);
                m_collaboRewardMasters.Add(master);
            }
        }

        /// <summary>
        /// A null table leaves the list empty, because the loader has already cleared it.
        /// </summary>
        void CreateSpecialLoginBonusMasters(SpecialLoginBonusMastersVO.Data[] datas)
        {
            if (datas == null) return;

            CreateTableAndRecords(datas);

            foreach (SpecialLoginBonusMastersVO.Data data in datas)
            {
                SpecialLoginBonusMastersVO master = new SpecialLoginBonusMastersVO(data);
                m_SpecialLoginBonusMasters.Add(master);
            }
        }

        void CreateSpecialLoginRewardMasters(SpecialLoginRewardMastersVO.Data[] datas)
        {
            if (datas == null) return;

            CreateTableAndRecords(datas);

            foreach (SpecialLoginRewardMastersVO.Data data in datas)
            {
                SpecialLoginRewardMastersVO master = new SpecialLoginRewardMastersVO(data);
                m_SpecialLoginRewardMasters.Add(master);

            }
        }

        /// <summary>
        /// Clears the list here rather than in its loader, so the CSV tips are replaced only once
        /// rows exist.
        /// </summary>
        void CreateTipsMasters(TipsMasterVO.Data[] datas)
        {
            if (datas == null) return;

            CreateTableAndRecords(datas);

            m_tipsMasters.Clear();

            foreach (TipsMasterVO.Data data in datas)
            {
                TipsMasterVO master = new TipsMasterVO(data);
                m_tipsMasters.Add(master);
            }
        }

        void CreateAdvertisementMasters(AdvertisementMasterVO.Data[] datas)
        {
            if (datas == null) return;

            CreateTableAndRecords(datas);

            foreach (AdvertisementMasterVO.Data data in datas)
            {
                AdvertisementMasterVO master = new AdvertisementMasterVO(data);
                m_advertisementMasters.Add(master);
            }
        }

        /// <summary>
        /// Sets each event on the collect rewards grouped under its code. Rewards under an
        /// unmatched event code get none.
        /// </summary>
        void AttachEventMasterOfCollectRewardMasters()
        {
            var eventMasters = GetRankingEventMasters();
            foreach (RankingEventMasterVO eventMaster in eventMasters)
            {
                var collectRewardMasters = GetCollectRewardMasters(eventMaster.GetCode());
                if (collectRewardMasters == null) continue;
                foreach (CollectRewardMasterVO collectRewardMaster in collectRewardMasters)
                {
                    collectRewardMaster.SetEventMaster(eventMaster);
                }
            }
        }

        /// <summary>
        /// Flattens all events' rewards, keeps the medal ones, and resolves each medal master
        /// through trophy type 3. The cast holds because type 3 yields medal masters; an unknown
        /// medal gives null.
        /// </summary>
        void AttachMedalMasterOfCollectRewardMasters()
        {
            var collectRewardMasters = GetCollectRewardMasters();
            if (collectRewardMasters == null) return;

            collectRewardMasters = collectRewardMasters.FindAll((a) => { return a.IsMedal(); });

            foreach (CollectRewardMasterVO collectRewardMaster in collectRewardMasters)
            {
                collectRewardMaster.SetMedalMaster((MedalMasterVO)GetTrophyMaster(3, collectRewardMaster.GetRewardCode()));
            }
        }

        /// <summary>
        /// Replaces each seat's food list with masters for its food codes, in the same order. An
        /// unknown code adds a null entry, keeping positions aligned with the codes.
        /// </summary>
        void AttachFoodMasterOfBingoSeatMasters()
        {
            var seatMasters = GetBingoSeatMasters();
            if (seatMasters == null) return;

            foreach (BingoSeatMasterVO seatMaster in seatMasters)
            {
                List<FoodMasterVO> foods = new List<FoodMasterVO>();
                foreach (int foodCode in seatMaster.GetFoodCodes())
                {
                    foods.Add(GetFoodMaster(foodCode));
                }
                seatMaster.SetFoodMasters(foods);
            }
        }

        /// <summary>
        /// Writes rows into the builder's tables only in download mode, and only while
        /// m_loadMasterData is loaded. In every other case it does nothing, so the Create methods
        /// just build VOs during local loading.
        /// </summary>
        void CreateTableAndRecords<T>(T[] list)
        {
            if (s_downloadMasters)
            {
                if (m_loadMasterData.loaded)
                {
                    m_masterBuilder.CreateTableAndRecords<T>(list);
                }
            }

        }


        /// <summary>
        /// Static download-mode flag. It is set by UpdateAllMasters, read by CreateTableAndRecords
        /// and LoadMasterVersions, and cleared by DisposeUpdateMasterData.
        /// </summary>
        private static bool s_downloadMasters = false;

        //キャッシュ
        Dictionary<int, List<CustomerMasterVO>> m_customers;
        Dictionary<int, List<ExtraCustomerMasterVO>> m_extraCustomers;

        Dictionary<int, PersonMasterVO> m_persons;
        Dictionary<int, List<RecipeMasterVO>> m_recipes;
        Dictionary<int, List<FoodstuffMasterVO>> m_foodStuffs;
        Dictionary<int, List<UpgradeMasterVO>> m_upgrades;
        Dictionary<int, Dictionary<int, ShopLevelMasterVO>> m_shopLevels;
        Dictionary<int, Dictionary<int, ShopExtraLevelMasterVO>> m_shopExtraLevels;
        Dictionary<int, List<CookwareMasterVO>> m_cookwares;
        Dictionary<int, List<InteriorMasterVO>> m_interiors;
        Dictionary<int, List<StageTutorialMasterVO>> m_stageTutorials;
        Dictionary<int, Dictionary<int, ShopLevelRewardMasterVO>> m_shopLevelReward;


        /// <summary>
        /// Created in LoadOriginMasters. Every lazy cooking query and every download parse goes
        /// through it, so it must exist before either runs.
        /// </summary>
        MasterBuilder m_masterBuilder;

        Dictionary<int, ShopMasterVO> m_shops;
        Dictionary<int, RankupMasterVO> m_rankupMasters;
        List<AchievementMasterVO> m_achievementMasters;
        List<CatMasterVO> m_catMasters;
        List<ShopIconMasterVO> m_shopIconMasters;
        List<MedalMasterVO> m_medalMasters;
        List<TutorialMasterVO> m_tutorialMasters;
        List<TipsMasterVO> m_tipsMasters;

        Dictionary<int, LocationCodeMasterVO> m_locationCodeMasters;
        Dictionary<int, BloodTypeMasterVO> m_bloodTypeMasters;
        Dictionary<int, ConstellationMasterVO> m_constellationMasters;
        Dictionary<int, FavoriteAnimalMasterVO> m_favoriteAnimalMasters;
        Dictionary<int, FavoriteFoodMasterVO> m_favoriteFoodMasters;
        Dictionary<int, CountryMasterVO> m_countryMasters;
        List<ReviewMasterVO> m_reviewMasters;
        List<StoreMasterVO> m_storeMasters;
        List<CampaignMasterVO> m_campaignMasters;
        List<CampaignStoreMasterVO> m_campaignStoreMasters;
        List<RankingEventMasterVO> m_eventMasters;
        Dictionary<int, List<CollectItemMasterVO>> m_collectItemMasters;
        Dictionary<int, List<CollectRewardMasterVO>> m_collectRewardMasters;
        List<RankingRewardMasterVO> m_rankingRewardMasters;
        Dictionary<int, List<RankingMasterVO>> m_rankingMasters;
        /// <summary>
        /// Names of the masters the server reported, filled by LoadMasterVersions and read by
        /// IsNecessaryLoad.
        /// </summary>
        MasterVersions m_masterVersions;

        List<BingoMasterVO> m_bingoMasters;
        List<BingoSeatMasterVO> m_bingoSeatMasters;

        List<FoodMasterVO> m_foodMasters;

        List<BannerMasterVO> m_bannerMasters;
        List<CollaboMasterVO> m_collaboMasters;
        List<CollaboRewardMasterVO> m_collaboRewardMasters;

        List<SpecialLoginBonusMastersVO> m_SpecialLoginBonusMasters;
        List<SpecialLoginRewardMastersVO> m_SpecialLoginRewardMasters;
        List<AdvertisementMasterVO> m_advertisementMasters;


        /// <summary>
        /// Downloaded rows by table. Its loaded flag selects the source in GetMasterData and gates
        /// CreateTableAndRecords. DisposeUpdateMasterData replaces it with an unloaded instance.
        /// </summary>
        MasterDataVO.Data m_loadMasterData;
        /// <summary>
        /// Holds the download between RunLoadedMasterDataSaveProcess and ParseLoadedMasterData,
        /// which sets it back to null.
        /// </summary>
        byte[] m_loadedMasterBytes;
        /// <summary>
        /// Download progress: reset to 0, raised once per completed step, and pinned at
        /// LOAD_MASTER_LENGTH at the end of an update.
        /// </summary>
        int m_masterLoadProgress = 0;
        object m_progressLock;

        int m_totalProcessNum = 0;
        int m_finishedProcessNum = 0;

        /// <summary>
        /// Set after LoadOriginMasters finishes, so later calls skip straight to the callback.
        /// </summary>
        bool m_loadedOriginMaster = false;
        bool m_loadedHomeMaster = false;
        bool m_loadedCookingMaster = false;
    }
}
