/*
 * Gathers all master tables into one Data struct, with one array field per master plus a loaded
 * flag. ParseMasters wraps that struct under the name masters. Each array field uses a specific
 * master VO's Data as its element type. Several field names match those masters' own Response
 * fields, such as language_masters, login_bonus_masters, medal_masters and person_masters.
 */
using UnityEngine;

namespace Game.VO
{
    /// <summary>
    /// The class keeps no state of its own and only nests the Data and ParseMasters structs.
    /// </summary>
    public class MasterDataVO
    {
        /// <summary>
        /// マスタデータ定義
        /// </summary>
        public struct Data
        {
            /// <summary>
            /// Every array field is null in a default Data until it is assigned.
            /// </summary>
            public AchievementMasterVO.Data[]           achievement_masters;
            public BannerMasterVO.Data[]                banner_masters;
            public BingoMasterVO.Data[]                 bingo_masters;
            public BingoSeatMasterVO.Data[]             bingo_seat_masters;
            public BloodTypeMasterVO.Data[]             blood_type_masters;
            public CampaignMasterVO.Data[]              campaign_masters;
            public CampaignStoreMasterVO.Data[]            campaign_store_masters;
            public CatMasterVO.Data[]                   cat_masters;
            public CollectItemMasterVO.Data[]           collect_item_masters;
            public CollectRewardMasterVO.Data[]         collect_reward_masters;
            public ConstellationMasterVO.Data[]         constellation_masters;
            public CookwareMasterVO.Data[]              cookware_masters;
            public CountryMasterVO.Data[]               country_masters;
            public CustomerMasterVO.Data[]              customer_masters;
            /// <summary>
            /// Named event_masters but typed as RankingEventMasterVO.Data, unlike the fields around
            /// it, whose names follow their VO type.
            /// </summary>
            public RankingEventMasterVO.Data[]          event_masters;
            public ExtraCustomerMasterVO.Data[]         extra_customer_masters;
            public FavoriteAnimalMasterVO.Data[]        favorite_animal_masters;
            public FavoriteFoodMasterVO.Data[]          favorite_food_masters;
            public FoodstuffMasterVO.Data[]             foodstuff_masters;
            public FoodMasterVO.Data[]                  food_masters;
            public InteriorMasterVO.Data[]              interior_masters;
            /// <summary>
            /// Same element type as LanguageMasterVO.Response.language_masters, so each row can be
            /// passed to the LanguageMasterVO constructor.
            /// </summary>
            public LanguageMasterVO.Data[]              language_masters;
            /// <summary>
            /// Kept as one array because the LoginBonusMasterVO constructor takes the whole array
            /// and groups it by login_count itself.
            /// </summary>
            public LoginBonusMasterVO.Data[]            login_bonus_masters;
            public MedalMasterVO.Data[]                 medal_masters;
            /// <summary>
            /// Each row can be passed to the PersonMasterVO constructor, which builds its voice
            /// table from it.
            /// </summary>
            public PersonMasterVO.Data[]                person_masters;
            public RankingMasterVO.Data[]               ranking_masters;
            public RankingRewardMasterVO.Data[]         ranking_reward_masters;
            public RankupMasterVO.Data[]                rankup_masters;
            public RecipeMasterVO.Data[]                recipe_masters;
            public ReviewMasterVO.Data[]                review_masters;
            public ShopExtraLevelMasterVO.Data[]        shop_extra_level_masters;
            public ShopIconMasterVO.Data[]              shop_icon_masters;
            public ShopLevelMasterVO.Data[]             shop_level_masters;
            public ShopMasterVO.Data[]                  shop_masters;
            public StageTutorialMasterVO.Data[]         stage_tutorial_masters;
            public StoreMasterVO.Data[]                 store_masters;
            public TutorialMasterVO.Data[]              tutorial_masters;
            public UpgradeMasterVO.Data[]               upgrade_masters;
            public CollaboMasterVO.Data[]               collabo_masters;
            public CollaboRewardMasterVO.Data[]         collabo_reward_masters;
            /// <summary>
            /// These two types end in MastersVO rather than MasterVO, and the field types here must
            /// use those names as declared.
            /// </summary>
            public SpecialLoginBonusMastersVO.Data[]    special_login_bonus_masters;
            public SpecialLoginRewardMastersVO.Data[]   special_login_reward_masters;
            public TipsMasterVO.Data[]                  tips_masters;
            public ShopLevelRewardMasterVO.Data[]       shop_level_reward_masters;
            public AdvertisementMasterVO.Data[]         advertisement_masters;

            /// <summary>
            /// マスタデータ読み込み済み
            /// </summary>
            public bool loaded;
        }

        /// <summary>
        /// マスタ生成
        /// </summary>
        public struct ParseMasters
        {
            /// <summary>
            /// マスタ情報
            /// </summary>
            public MasterDataVO.Data masters;
        }
    }
}
