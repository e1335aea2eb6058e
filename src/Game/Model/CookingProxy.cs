/*
 * Holds the state of one cooking stage as a persistent singleton component and connects the
 * gameplay screen to user, master and ranking data. The stage is chosen with SetShopCode,
 * SetLevel, SetEndlessMode and SetAddCustomerCount, and then CreateDatas or LoadStageMasters loads
 * the shop, level and customer masters in a fixed order. CreateCookingRecordVO starts a record,
 * and the delivery, combo, repair and bonus methods add to it during play. At the end,
 * SaveCookingRecord writes the record into the user data, and SendResult, SendExtraResult or
 * SendCollaboResult post it to the server. When the user is offline or a request fails, the record
 * is kept as a local play log instead.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;
using Game.VO;
using static Game.VO.ResponseDataElements;
using Game.Common;
using Game.Lib;
using LitJson;
using Core;

namespace Game.Model
{
    /// <summary>
    /// Implements CookingDataStorage, so other code can reach this stage data through that
    /// interface as well as through the static GetInstance accessor.
    /// </summary>
    public class CookingProxy : MyMonoBehaviour, CookingDataStorage
    {
        /// <summary>
        /// Set by GetInstance once the component has been added to its GameObject; until then it is
        /// null.
        /// </summary>
        public static CookingProxy s_instance;

		/** 調理記録 */
		private CookingRecordVO m_cookingRecordVO;

		/** ルートプロキシ */
		private RootProxy m_rootProxy;
		/** マスタプロキシ */
		private MasterProxy m_masterProxy;
		/** ユーザプロキシ */
		private UserProxy m_userProxy;
        /** ローダー */
        private ApiLoader m_loader;
		/** ランキングイベントプロキシ */
		private RankingEventProxy m_rankingEventProxy;

		/** 店マスタ */
		private ShopMasterVO m_shop;
		/** 店レベルマスタ */
		private IShopLevelMasterVO m_shopLevelMaster;
		/** 前回のコンボ発生したタイム */
		private float m_preComboTime;
		/** コンボ継続時間 */
		private static readonly float COMBO_CONTINUATION_TIME = 1000f;
		/** 客のおまけ付き注文の発生率 */
        private static readonly float CUSTOMER_BONUS_FOOD_RATE = 0.25f;

		/** 店コード */
		private int m_shopCode = 2;
		/** 店レベル */
		private int m_level = 1;
		/** 調理器具VO */
		private List<UpgradeVO> m_kitchens;
		/** 当ステージの客マスタ */
		private List<ICustomerMasterVO> m_customerMasters = new List<ICustomerMasterVO>();

	   /// <summary>
	   /// Caches the root, master, user, ranking event and loader proxies only while no instance is
	   /// registered. Because GetInstance assigns s_instance after AddComponent returns, the first
	   /// component built through it receives these references.
	   /// </summary>
	   protected CookingProxy()
		{
			if (s_instance == null)
			{
				this.m_rootProxy = RootProxy.GetInstance;
				this.m_masterProxy = m_rootProxy.GetMasterProxy();
				this.m_userProxy = m_rootProxy.GetUserProxy();
				this.m_loader = ApiLoader.GetInstance();
				this.m_rankingEventProxy = m_rootProxy.GetRankingEventProxy();
			}
		}

		~CookingProxy()
		{
		}

		/// <summary>
		/// Creates the hosting GameObject on first access and marks it DontDestroyOnLoad, so the
		/// same record and stage settings survive scene changes until the application exits.
		/// </summary>
		public static CookingProxy GetInstance
		{
			get
			{
				if (s_instance == null)
				{
		            GameObject go = new GameObject("CookingProxy");
		            s_instance = go.AddComponent<CookingProxy>();
	                Object.DontDestroyOnLoad(go);
				}

				return s_instance;
			}
		}

		/// <summary>
		/// 料理開始時間設定
		/// </summary>
		public void StartCooking()
		{
			// The start time is stored as whole Unix seconds. CreateCookingRecordVO must run
			// first, because the record is null before it.
			m_cookingRecordVO.SetStartTime((int)Core.Utils.GetNowUnixTime());
		}

		/// <summary>
		/// 料理終了時間設定
		/// </summary>
		public void FinishCooking()
		{
			m_cookingRecordVO.SetFinishTime((int)Core.Utils.GetNowUnixTime());
		}

		/// <summary>
		/// 店レベルの進行度を取得
		/// </summary>
		/// <returns>店レベルの進行度情報</returns>
		public ShopLevelProgressVO GetShopLevelProgress()
		{
			// Endless play reads the progress entry at the level offset by 40, while normal play
			// reads the entry at m_level itself; both use the current m_shopCode.
			return (this.GetShopLevelProgress(m_isEndless ? m_level + 40 : m_level));
		}

		public List<ShopLevelProgressVO> GetShopLevelProgresses()
        {
			return this.m_userProxy.GetShopLevelProgresses(m_shopCode);
		}

		/// <summary>
		/// 指定店舗の店レベルの進行度を取得
		/// </summary>
		/// <returns>店レベルの進行度情報</returns>
		public ShopLevelProgressVO GetShopLevelProgress(int shopCode, int level)
		{
			return (this.m_userProxy.GetShopLevelProgress(shopCode, level));
		}

		/// <summary>
		/// 店レベルの進行度を指定店舗コードで取得
		/// </summary>
		/// <returns>店レベルの進行度情報</returns>
		public ShopLevelProgressVO GetShopLevelProgress(int level)
		{
			return this.GetShopLevelProgress(m_shopCode, level);
		}

		/// <summary>
		/// 売上確定処理
		/// </summary>
        public void SaveCookingRecord()
		{
            // 獲得経験値を更新するより先に、使用したおまけの個数を保存しておく必要がある
            m_userProxy.SaveUseBonusItemNum(m_shopCode, m_cookingRecordVO.GetUseBonusCount());

            // プレイヤー・店舗の経験値取得する
            m_cookingRecordVO.SetIsLevelUp(m_userProxy.AddExpAndCheckLevelUp(m_isEndless ? 0 : m_cookingRecordVO.GetGainExp()));

            // 店舗クリア状況更新
            m_userProxy.UpdateShopClearData(m_cookingRecordVO, m_isEndless);
            // コイン加算更新
            m_userProxy.AddCoinNum(m_cookingRecordVO.GetCoin());

            // 新作オープン
            if (!m_isEndless && m_cookingRecordVO.IsClear())
            {
				// New items are released only when a normal, non-endless stage is cleared, and
				// they are keyed by the shop and level that were just played.
				m_userProxy.CreateReleaseUsebles(m_shopCode, m_level);
			}

			// The ranking is updated only for a clear or for any endless run. The rank is then
			// read back from the ranking cache in every case, so the result screen can show it.
			RankingProxy rankingProxy = RootProxy.GetInstance.GetRankingProxy();
            if (m_cookingRecordVO.IsClear() || m_isEndless)
            {
			    // スコア更新
                int value = m_cookingRecordVO.GetResultScore();
                // Endless runs are ranked by the extra score instead of the normal result score.
                if (m_isEndless) value = m_cookingRecordVO.GetExtraResultScore();
			    rankingProxy.UpdateShopLevelFriendRanking(
                            value
                            , m_cookingRecordVO.GetProfit()
                            , m_cookingRecordVO.GetPerfectCount()
                            , m_cookingRecordVO.GetMaxCombo()
                            , m_cookingRecordVO.IsEventInSession()
                            , m_cookingRecordVO.GetPlayTime());
            }

		    // フレンド店舗別ランキング情報をキャッシュから取得
		    RankingVO rankingVO = rankingProxy.GetMyShopLevelFriendRanking(m_cookingRecordVO.IsEventInSession());
			// A rank of -1 means that no friend ranking entry exists for this shop level.
			m_cookingRecordVO.SetRankingRank(rankingVO == null ? -1 : rankingVO.GetRank());

            // プレイ回数更新
            m_userProxy.UpdatePlayCount();
		}

		/// <summary>
		/// ムービーURLの保存
		/// </summary>
		private void SaveMovieUrl()
		{
			// Takes the shop code and level from the record rather than from the current fields,
			// so the URL is filed under the stage that was actually played.
			int shopCode = m_cookingRecordVO.GetShopCode();
			int shopLevel = m_cookingRecordVO.GetLevel();
			string shopMovieUrl = m_cookingRecordVO.GetMovieUrl();
			m_userProxy.UpdateShopLevelMovieUrl(shopCode, shopLevel, shopMovieUrl);

		    RankingProxy rankingProxy = RootProxy.GetInstance.GetRankingProxy();
		    rankingProxy.UpdateShopLevelFriendRankingMovie(shopMovieUrl, m_cookingRecordVO.IsEventInSession());
		}

		/// <summary>
		/// 店コードを設定
		/// </summary>
        public void SetShopCode(int shopCode)
		{
			// Changing the shop reloads m_shop at once, so code that reads the shop master
			// afterwards sees the new shop. Level masters and customers are not reloaded until
			// CreateDatas or LoadStageMasters runs.
			m_shopCode = shopCode;
			this.CreateShop();
		}

		/// <summary>
		/// 店コードを取得
		/// </summary>
        public int GetShopCode()
		{
			return this.m_shopCode;
		}

		/// <summary>
		/// 設定できる一番先のmaster取得
		/// </summary>
		public ShopLevelMasterVO GetHighestShopProgressMaster()
		{
			// Returns null when the user has no progress for the current shop.
			ShopProgressVO vo = this.m_userProxy.GetShopProgress(m_shopCode);

			if(vo == null)
			{
				return null;
			}

			// Picks the level after the highest cleared one, capped at the highest level in the
			// master. For example, with level 7 cleared and levels up to 10, it asks for level 8;
			// with level 10 cleared, it stays at 10. It reads m_shop, so the shop master must
			// already be loaded.
			return m_masterProxy.GetShopLevel(this.m_shop.GetCode(), Mathf.Min(vo.GetHighestCleardLevel() + 1, GetHighenstShopLevel(this.m_shop.GetCode())));
		}

		/// <summary>
		/// Scans every level master of the shop and keeps the largest level number. It returns 0
		/// when the master list is null or empty.
		/// </summary>
		private int GetHighenstShopLevel(int shopCode)
		{
			List<ShopLevelMasterVO> masters = this.m_masterProxy.GetShopLevelMasters(shopCode);

			if(masters == null)
			{
				return 0;
			}

			int maxLevel = 0;

			foreach(ShopLevelMasterVO master in masters)
			{
				maxLevel = Mathf.Max(maxLevel, master.GetLevel());
			}

			return maxLevel;
		}

		/// <summary>
		/// 店のエンドレスモードを設定
		/// </summary>
        public void SetEndlessMode(bool flg)
		{
			// This flag decides which level and customer masters CreateShopLevel and
			// CreateCustomers load, so it must be set before those run.
			this.m_isEndless = flg;
		}

		/// <summary>
		/// 店のエンドレスモードを取得
		/// </summary>
        public bool IsEndless()
		{
			return (this.m_isEndless);
		}

		/// <summary>
		/// 店レベルを設定
		/// </summary>
        public void SetLevel(int level)
		{
			this.m_level = level;
		}

		/// <summary>
		/// 店レベルを取得
		/// </summary>
        public int GetLevel()
		{
			return (this.m_level);
		}

		#region 調理記録の操作

		/// <summary>
		/// 調理記録を取得
		/// </summary>
		/// <returns>調理記録</returns>
		public CookingRecordVO GetCookingRecordVO()
		{
			// Null before CreateCookingRecordVO and after ResetCookingRecordVO.
			return (this.m_cookingRecordVO);
		}

		/// <summary>
		/// 調理記録を作成
		/// </summary>
        public void CreateCookingRecordVO()
        {
            // 調理記録を作成
            m_cookingRecordVO = new CookingRecordVO();
            // GetTotalCustomerCount includes the added customers, so m_customerMasters and
            // m_addCustomerCount must already be set when the record is created.
            m_cookingRecordVO.SetTotalCustomerCount(GetTotalCustomerCount());
            // Saves the progress as it was at the start of play, so the result can be compared
            // with the state before the stage.
            m_cookingRecordVO.SetShopProgress(GetShopProgress());
            m_cookingRecordVO.SetShopLevelProgress(GetShopLevelProgress());
            m_cookingRecordVO.SetMasterVersion(BaseProxy.GetMasterVersion());
            m_cookingRecordVO.SetUser(m_userProxy.GetUser());
            // プレイ冒頭時点のユーザーランキング情報を設定
            RankingEventVO prm = m_rankingEventProxy.GetRankingEvent();
            // An active ranking event is attached only when it belongs to the current shop.
            // Otherwise the record counts as outside the event, which affects ranking lookups and
            // result handling later.
            if (prm != null && prm.GetShopCode() == m_shopCode)
			{
                m_cookingRecordVO.SetEventInSession(m_rankingEventProxy.GetRankingEvent());
			    m_cookingRecordVO.SetCollectItemMasters(this.m_masterProxy.GetCollectItemMasters(prm.GetCode()));
			}

			// Saves the rank from before play; SaveCookingRecord later stores the rank after play
			// for comparison. A missing entry is stored as -1.
			RankingVO rankingVO = RootProxy.GetInstance.GetRankingProxy().GetMyShopLevelFriendRanking(m_cookingRecordVO.IsEventInSession());

			if(rankingVO == null)
			{
				m_cookingRecordVO.SetPreRankingRank(-1);
			}
			else
			{
				m_cookingRecordVO.SetPreRankingRank(rankingVO.GetRank());
			}

			// Collaboration data is attached only for shops that the collaboration proxies report
			// as taking part.
			if(RootProxy.GetInstance.GetMdCollaboProxy().ExistMdCollabo(m_shopCode))
			{
				m_cookingRecordVO.SetMdCollabo(RootProxy.GetInstance.GetMdCollaboProxy().GetMdCollabo());
			}

			if(RootProxy.GetInstance.GetCollaboProxy().IsCollabo(m_shopCode))
			{
				m_cookingRecordVO.SetCollabo(RootProxy.GetInstance.GetCollaboProxy().CollaboVO);
			}
		}

		/// <summary>
		/// クッキングウェアの修理
		/// </summary>
        public void RepairCookware(KitchenVO value)
		{
			if (!CanPayRepairCost(value))
			{
				return;
			}
			// The repair cost is only added to the record here. No coins are taken now, and
			// GetUserCoin subtracts the total repair cost from the user's coins to show the
			// balance during play.
			m_cookingRecordVO.AddRepairCost(value.GetRepairCost());

			// Clearing the cook count happens only after the cost check passes, so a repair that
			// cannot be paid leaves the cookware unchanged.
			value.ClearCookCount();
		}

		/// <summary>
		/// 修理是否可能か
		/// </summary>
		/// <param name="value">クッキングウェアVO</param>
        public bool CanPayRepairCost(KitchenVO value)
		{
			if (value == null)
			{
				return false;
			}

            // A null cookware returns false before this point, so RepairCookware also does nothing
            // when given null.
            return m_userProxy.CanPayCoin(value.GetRepairCost());
		}

		#endregion

		#region サーバ送信系
		/// <summary>
		/// 現在の店舗のボーナス機能がロックされているかどうか
		/// </summary>
		public bool IsLockedBonusCurrentShop()
		{
            return m_userProxy.IsLockedBonus(m_shopCode);
		}

		/// <summary>
		/// ボーナスのアンロックが可能かどうか
		/// </summary>
		/// <returns>true:可能, false:不可能</returns>
		public bool CanUnlockBonus()
		{
			return m_userProxy.CanUnlockBonus(m_shopCode);
		}

		/// <summary>
		/// ボーナスの強制アンロック
		/// </summary>
        public void ForceUnlockBonus(System.Action<UnlockBonus> callback, System.Action<ErrorCode> error)
		{
            m_userProxy.ForceUnlockBonus(m_shopCode, callback, error);
        }
		#endregion


		/// <summary>
		/// 店舗開放進行度を取得
		/// </summary>
		/// <returns>店舗開放進行度情報</returns>
		public ShopProgressVO GetShopProgress()
		{
			return this.GetShopProgress(m_shopCode);
		}

		/// <summary>
		/// 指定店舗の開放進行度を取得
		/// </summary>
		/// <returns>店舗開放進行度情報</returns>
		public ShopProgressVO GetShopProgress(int shopCode)
		{
			// Does a linear search over the user's progress list and returns the first entry whose
			// shop code matches, or null if none does.
			List<ShopProgressVO> shopProgresses = GetShopProgresses();

			foreach(ShopProgressVO vo in shopProgresses)
			{
				if(vo.GetShopCode() == shopCode)
				{
					return vo;
				}
			}
			return null;
		}
		/// <summary>
		/// 獲得する星の個数を計算
		/// </summary>
		/// <param name="value">評価値</param>
		/// <returns>星の個数</returns>
        public int CalculateStarNum(int value)
		{
			// Returns 0 stars when the current level has no progress entry; otherwise the progress
			// entry computes the count from the value.
			ShopLevelProgressVO shopLevelProgressVO = this.GetShopLevelProgress();

			if (shopLevelProgressVO == null)
			{
				return (0);
            }
            return shopLevelProgressVO.CalculateStarNum(value);
		}

		/// <summary>
		/// 店舗開放進行度リストの取得
		/// </summary>
		public List<ShopProgressVO> GetShopProgresses()
        {
			return this.m_userProxy.GetShopProgresses();
		}

		/// <summary>
		/// 料理記録をリセット
		/// </summary>
		public void ResetCookingRecordVO()
		{
			this.m_cookingRecordVO = null;
		}

		/// <summary>
		/// 店マスタを取得
		/// </summary>
		/// <returns>店マスタ</returns>
		public ShopMasterVO GetShopMaster()
		{
			// Loads the shop master lazily on first use, so callers such as GetBgmEnum work before
			// LoadStageMasters runs.
			if(m_shop == null)
			{
				CreateShop();
			}
			return this.m_shop;
		}

		public SoundManager.Bgm GetBgmEnum()
		{
			ShopMasterVO masterVO = GetShopMaster();
			if(masterVO == null)
			{
				return SoundManager.Bgm.None;
			}

			// The shop's BGM code is cast straight to the Bgm enum, so the numbers in the shop
			// master must match the enum values.
			return (SoundManager.Bgm)masterVO.GetBgmCode();
		}

		/// <summary>
		/// 店レベルマスタを取得
		/// </summary>
		public IShopLevelMasterVO GetShopLevelMaster()
		{
			return this.m_shopLevelMaster;
		}

		/// <summary>
		/// 客マスタのVOリストを取得
		/// </summary>
		public List<ICustomerMasterVO> GetCustomerMasters()
		{
			return this.m_customerMasters;
		}

		/// <summary>
		/// 指定の料理タイプの料理情報を取得
		/// </summary>
		/// <param name="foodType">料理タイプ</param>
		/// <returns>指定タイプの料理VO</returns>
        public RecipeMasterVO GetRecipe(int code)
		{
            // Each GetRecipe overload looks up the recipe in the current shop and then passes it
            // through AttachRecipeMaster, so the returned recipe carries foodstuffs at the
            // player's current kitchen levels. They all read m_shop, which must not be null.
            return this.AttachRecipeMaster(this.m_masterProxy.GetRecipe(m_shop.GetCode(), code));
        }

		/// <summary>
		/// 指定の料理タイプの料理情報を取得
		/// </summary>
		/// <param name="foodType">料理タイプ</param>
		/// <returns>指定タイプの料理VO</returns>
        public RecipeMasterVO GetRecipe(int baseType, List<int> optionTypes)
		{
            return this.AttachRecipeMaster(m_masterProxy.GetRecipe(m_shop.GetCode(), baseType, optionTypes));
        }


		/// <summary>
		/// 指定の料理情報を取得
		/// </summary>
		/// <param name="foodstuffTypes">料理タイプ群</param>
		/// <returns>指定の料理マスタ</returns>
        public RecipeMasterVO GetRecipe(List<int> foodstuffTypes)
		{
            return AttachRecipeMaster(m_masterProxy.GetRecipe(m_shop.GetCode(), foodstuffTypes));
        }

		/// <summary>
		/// 指定の料理情報を取得
		/// </summary>
		/// <param name="foodstuffs">料理群</param>
		/// <returns>指定の料理マスタ</returns>
        public RecipeMasterVO GetRecipe(List<FoodstuffMasterVO> foodstuffs)
		{
            return AttachRecipeMaster(m_masterProxy.GetRecipe(m_shop.GetCode(), foodstuffs));
        }

        /// <summary>
        /// Replaces the recipe's foodstuffs, in the same order, with the versions for the user's
        /// current kitchen level of each base type. It changes the passed recipe object in place,
        /// returns that object, and returns null for a null recipe.
        /// </summary>
        private RecipeMasterVO AttachRecipeMaster(RecipeMasterVO value)
        {
            List<FoodstuffMasterVO> foodstuffs = new List<FoodstuffMasterVO>();
            
            if (value == null)
            {
                return null;
            }

            foreach (FoodstuffMasterVO foodstuff in value.GetFoodstuffs())
            {
                foodstuffs.Add(this.GetCurrentFoodstuff(foodstuff.GetBaseType()));
            }

            value.SetFoodstuffs(foodstuffs);

            return value;
        }


        /// <summary>
		/// 指定のレシピ内にある料理タイプのマスタをチェック
		/// </summary>
		/// <param name="foodstuffs">料理素材群</param>
		/// <returns>タイプの入っている数</returns>
        private bool IsUseResourcessInRecipe(RecipeMasterVO recipe, List<int> resourceTypes)
        {
            // Returns true only when every requested type appears in the recipe, so an empty type
            // list returns true.
            foreach (int foodType in resourceTypes) {
                if (!this.IsUseResourceInRecipe(recipe, foodType))
                {
                    return false;
                }
            }

            return true;
        }


        /// <summary>
        /// 指定のレシピ内にある料理タイプのマスタをチェック
        /// </summary>
        /// <param name="foodstuffs">料理素材群</param>
        /// <returns>タイプの入っている数</returns>
        private bool IsUseResourceInRecipe(RecipeMasterVO recipe, int foodType)
        {
            // Null entries in the recipe's foodstuff list are skipped instead of compared.
            foreach (FoodstuffMasterVO recipeFoodstuff in recipe.GetFoodstuffs())
            {
                if (recipeFoodstuff == null)
                {
                    continue;
                }

                if (recipeFoodstuff.GetBaseType() == foodType)
                {
                    return true;
                }

            }
            return false;
        }

		/// <summary>
		/// 料理素材マスタを取得
		/// </summary>
		/// <param name="type">料理素材タイプ</param>
		public FoodstuffMasterVO GetFoodstuff(int type)
		{
			// Always asks for food level 0, the base version, whatever the user's kitchen upgrades
			// are.
			return m_masterProxy.GetFoodstuffTheType(m_shop.GetCode(), type, 0);
		}

		/// <summary>
		/// Finds the level of the first enabled foodstuff kitchen with the given base type and
		/// loads the foodstuff at that level. If no such kitchen exists, the level stays 0.
		/// </summary>
		public FoodstuffMasterVO GetCurrentFoodstuff(int type)
		{
			int foodLevel = 0;

			//調理器具データを取得 
			if (m_kitchens == null) {
				// The kitchen list is built once on demand from the highest stage the user can
				// set. CreateCustomers rebuilds it at the start of each stage.
				UpgradeProxy proxy = new UpgradeProxy();
				m_kitchens = proxy.GetKitchens(this.GetHighestShopProgressMaster());

			}
			//調理器具データをだして開放済みのものを検索する。
			foreach (KitchenVO vo in m_kitchens ) {

				if (!vo.IsEnable() || !vo.IsFoodstuff() || (vo.GetBaseType() != type))
				{
					continue;
				}

				foodLevel = vo.GetLevel();
				break;
			}

			return m_masterProxy.GetFoodstuffTheType(m_shop.GetCode(), type, foodLevel);
		}

		/// <summary>
		/// 料理素材マスタを取得
		/// </summary>
		/// <param name="shopLevel">店舗別レベル</param>
		/// <param name="foodLevel">料理素材レベル</param>
		public FoodstuffMasterVO GetFoodstuffMaster(int shopCode, int shopLevel)
		{
			// The lookup uses the current m_shopCode and food level 0.
			return m_masterProxy.GetNewReleaseFoodstuff(m_shopCode, shopLevel, 0);
		}

		/// <summary>
		/// 指定の文字列のボーナス料理マスタを取得
		/// </summary>
		/// <param name="shopLevel">店舗レベル</param>
		public BonusFoodVO GetCurrentBonusFood()
		{
			// GetCurrentShopMaster returns m_shop without loading it, so the shop must already be
			// loaded. The bonus food is the shop's recharge food type at the user's current
			// kitchen level.
			ShopMasterVO shopMaster = this.GetCurrentShopMaster();
			FoodstuffMasterVO foodMaster = GetCurrentFoodstuff(shopMaster.GetRechargeFoodType());

			BonusFoodVO bonusFood = new BonusFoodVO();
			bonusFood.AddFoodMaster(foodMaster);
			bonusFood.SetShopMaster(shopMaster);
			return bonusFood;
		}

		public int GetCurrentBonusCount()
		{
			ShopProgressVO vo = GetShopProgress();
			if (vo == null) return 0;
			if (m_cookingRecordVO == null) return vo.GetBonusItemNum();
			// The stored stock minus the bonus items used in the current record. For example, a
			// stock of 5 with 2 used gives 3. Before a record exists, it returns the stored stock.
			return vo.GetBonusItemNum() - m_cookingRecordVO.GetUseBonusCount();
		}

		/// <summary>
		/// 客VOのインスタンスを生成し、VOリストを返す
		/// </summary>
		/// <param name="length">キッチン配列の数</param>
		public List<CustomerVO> CreateCustomers(int addTipValue, float addWaitTime, float addEvalutionTime)
        {
            List<CustomerVO> customers = new List<CustomerVO>();

			UpgradeProxy proxy = new UpgradeProxy();

			//マスターの新作を開放したものに差し替える。

			if (m_kitchens != null) {
				// The kitchen list is rebuilt here so that orders use the newest released
				// foodstuff levels.
				m_kitchens.Clear();
			}

			m_kitchens = proxy.GetKitchens( GetHighestShopProgressMaster());

            foreach (ICustomerMasterVO customerMaster in m_customerMasters) {
				// The base customers all get an extra appear time of 0; null masters are skipped.
				CustomerVO customer = this.CreateCustomer(customerMaster, addTipValue, addWaitTime, 0f, addEvalutionTime);
                if (customer == null)
                {
                    continue;
                }

                customers.Add(customer);
            }

            if (!m_isEndless)
            {
            int count = customers.Count;
            // The last base customer's appear time is used as the step size. Each full pass
            // through the base list shifts the added customers by one more step.
            float addAppearTime = customers[count - 1].GetAppearTime();

            float appearTime = 0;
            for (int i = 0; i < m_addCustomerCount; i++)
            {
                // The added customers cycle through the base list. For example, with 3 base
                // customers and 5 added: i=0..2 use customers 0..2 at one step, and i=3..4 use
                // customers 0..1 at two steps. Endless mode adds none.
                int index = i % count;
                if (index == 0) appearTime += addAppearTime;
                ICustomerMasterVO master = customers[index].GetMaster();
                CustomerVO customer = this.CreateCustomer(master, addTipValue, addWaitTime, appearTime, addEvalutionTime);
                customers.Add(customer);
            }
            }

			// Bonus orders are handed out only when the current shop's bonus feature is unlocked.
			// GetShopProgress must not return null here.
			if(this.GetShopProgress().IsLockedBonus() == false)
			{
				//おまけ料理
				BonusFoodVO foodVO = this.GetCurrentBonusFood();
				this.CreateBonusFoodCustomer(customers, foodVO);
			}

			return customers;
		}

		/// <summary>
		/// 客VOのインスタンスを生成し、VOを返す
		/// </summary>
		/// <param name="customerMaster">customerMaster</param>
		/// <param name="addTipValue">boostTipRate</param>
		/// <param name="addWaitTime">addWaitingTimeSec</param>
		/// <param name="addAppearTime">アピールタイム</param>
		/// <returns>客VO</returns>
		private CustomerVO CreateCustomer(ICustomerMasterVO customerMaster, int addTipValue, float addWaitTime, float addAppearTime = 0, float addEvalutionTime = 0)
		{
			if(customerMaster == null)
			{
				return null;
			}

			CustomerVO customer = new CustomerVO();

			List<CommodityVO> orders = new List<CommodityVO>();
			// Builds a new drink or food order for each order in the master, so that state changes
			// during play do not touch the master objects.
			foreach (CommodityVO tempOrder in customerMaster.GetOrders())
			{
				CommodityVO order = null;

				if (tempOrder.IsDrink())
				{
					order = new DrinkVO();
				}
				else
				{
					order = new FoodVO();
				}
                    
				foreach (FoodstuffMasterVO foodstuff in tempOrder.GetAddedFoods())
				{
					// The master's added foods are swapped for the versions at the user's current
					// kitchen level of each base type.
					order.AddFoodMaster(this.GetCurrentFoodstuff(foodstuff.GetBaseType()));
				}
				// New orders start in the PICK_OUT state.
				order.SetState(CommodityVO.EState.PICK_OUT);
				order.SetRecipeMaster(this.AttachRecipeMaster(tempOrder.GetRecipeMaster()));
				orders.Add(order);
			}
			customer.SetOrders(orders);
			customer.SetMaster(customerMaster);
			customer.SetInteriorEffects(addTipValue, addWaitTime, addEvalutionTime);
			customer.SetAddAppearTime(addAppearTime);

			return customer;
		}

		/// <summary>
		/// おまけ料理注文の客を生成する
		/// </summary>
		/// <param name="customers">すべての客</param>
		/// <param name="bonusFood">ボーナスカウンター</param>
		private void CreateBonusFoodCustomer(List<CustomerVO> customers, BonusFoodVO bonusFood)
		{
			// Every customer, including the added ones, gets an independent roll. Random.value is
			// in [0,1], so about a quarter of customers receive the same shared BonusFoodVO
			// instance.
			foreach (CustomerVO customer in customers)
			{
				// 各客に対して、それぞれ25%の確率でおまけ料理を注文する
				if (Random.value <= CUSTOMER_BONUS_FOOD_RATE)
				{
					this.AddBonusFoodCustomer(customer, bonusFood);
				}
			}
		}

		/// <summary>
		/// おまけ料理頼まないか調査
		/// </summary>
		/// <param name="customer">お客</param>
		/// <param name="bonus">おまけ料理マスタ</param>
		/// <returns>料理情報を追加したかどうか</returns>
		private bool AddBonusFoodCustomer(CustomerVO customer ,BonusFoodVO bonus)
		{
			// A customer that already has a bonus food is left unchanged, so one customer never
			// gets two bonus orders.
			if (customer == null || customer.GetBonusFood() != null)
			{
				return false;
			}
			if (bonus == null)
			{
				return false;
			}

			//客控えてたらセットする
			customer.SetBonusFood(bonus);
			return true;
		}

		/// <summary>
		/// 指定の料理タイプの料理情報を取得
		/// </summary>
		/// <param name="type">料理素材タイプ</param>
		private List<FoodstuffMasterVO> GetResources(List<int> types)
		{
			return this.m_masterProxy.GetFoodstuffMasters(m_shop.GetCode(), types);
		}

		/// <summary>
		/// ユーザデータをロードする
		/// </summary>
		public void LoadUserData(System.Action callback)
		{
			this.m_userProxy.LoadUser();
			// The callback is passed only to the shop progress load, so it runs once that load
			// finishes.
			this.m_userProxy.LoadShopProgressDatas(callback);
		}

		/// <summary>
		/// ユーザ情報を取得
		/// </summary>
		/// <returns>ユーザ情報</returns>
		public UserVO GetUser()
		{
			return GetUserProxy().GetUser();
		}

		/// <summary>
		/// 次回解放される店舗情報を取得
		/// </summary>
		/// <returns>次回開放店舗</returns>
		public ShopMasterVO GetNextOpenStage()
		{
			// Looks for the shop that unlocks at the player level one above the level before play.
			// The record must exist.
			int preUserLevel = m_cookingRecordVO.GetPreUserLevel();
			ShopMasterVO masterVO = this.m_masterProxy.GetShopMasterRequirePlayerLevel(preUserLevel + 1);

			if (masterVO != null)
			{
				// Returns null while an opening event exists for that shop, when the shop is
				// already open, or when it is not yet released. It returns the shop when the user
				// has no progress entry for it, or when it is released and not yet open.
				if(m_rankingEventProxy.ExistOpening(masterVO.GetCode()))
				{
					return null;
				}

				ShopProgressVO releaseCheck = this.m_userProxy.GetShopProgress(masterVO.GetCode());
				if(releaseCheck == null)
				{
					return masterVO;
				}
				else
				{
					if (releaseCheck.IsOpen())
					{
						return null;
					}

					if (!releaseCheck.IsRelease())
					{
						return null;
					}
				}
			}

			return masterVO;
		}

		private RootProxy GetRootProxy()
		{
			return RootProxy.GetInstance;
		}

		private UserProxy GetUserProxy()
		{
			// Returns the cached user proxy if one exists; otherwise it fetches one through the
			// root proxy, creating the root reference first if needed.
			if (m_userProxy != null)
			{
                return m_userProxy;
            }
			if (this.m_rootProxy == null)
			{
				this.m_rootProxy = this.GetRootProxy();
			}
            m_userProxy = m_rootProxy.GetUserProxy();
            return m_userProxy;
		}

        /// <summary>
        /// 店舗、店舗ランク、客、料理素材のマスタを読み込む
        /// </summary>
		public void LoadStageMasters()
		{
			//Create~を内包しているので、ステージマスターほとんど取得できます。

			this.CreateShop();

			// The order matters: CreateShopLevel reads m_shop, and CreateCustomers reads
			// m_shopLevelMaster, so each step needs the one before it. The endless flag and level
			// must already be set.
			int shopCode = GetShopCode();
			this.CreateShopLevel();
			this.CreateCustomers();

			// The return values are discarded; the calls only make the master proxy load the
			// tutorial, interior and cookware masters for the shop.
			m_masterProxy.GetStageTutorialMasters(shopCode);
			m_masterProxy.GetInteriors(shopCode);
			m_masterProxy.GetCookwares(shopCode);
		}

		/// <summary>
		/// マスタを取ってくる
		/// </summary>
		public void CreateDatas(System.Action callback)
		{
			this.CreateShop();
			// Runs the same loading order as LoadStageMasters, and also resets the shop's cookware
			// and loads user data. The callback runs once the shop progress has loaded.
			this.DebugAssert(this.m_shop != null, "not found shop master!");
			this.CreateShopLevel();
			this.CreateCustomers();

			m_userProxy.ResetCookwareVO(m_shopCode);

            // ユーザ情報、店舗の進行度を取得
            LoadUserData(callback);
		}

		public void ResetCookwareVO()
		{
			m_userProxy.ResetCookwareVO(m_shopCode);
		}

		/// <summary>
		/// 現在の店依存データをリセットする
		/// </summary>
		public void CreateShop()
		{
			m_shop = m_masterProxy.GetShopMaster(m_shopCode);
		}

		/// <summary>
		/// マスタ情報から店レベルのVOを生成
		/// </summary>
		private void CreateShopLevel()
		{
			if(m_isEndless)
			{
				// Endless mode reads the extra level master; normal mode reads the regular level
				// master. Both use the current m_level.
				m_shopLevelMaster = m_masterProxy.GetShopExtraLevel(m_shop.GetCode(), m_level);
			}
			else
			{
				m_shopLevelMaster = m_masterProxy.GetShopLevel(m_shop.GetCode(), m_level);
			}
			
		}

		/// <summary>
		/// マスタ情報から客のVOリストを生成
		/// </summary>
		private void CreateCustomers()
		{
			if(m_isEndless)
			{
				// The master list is converted to the interface type, which replaces the previous
				// m_customerMasters list.
				m_customerMasters = m_masterProxy.GetExtraCustomers(m_shopLevelMaster.GetCode())
					.ConvertAll<ICustomerMasterVO>(master => master);
			}
			else
			{
				m_customerMasters = m_masterProxy.GetCustomers(m_shopLevelMaster.GetCode())
					.ConvertAll<ICustomerMasterVO>(master => master);
			}
		} 

        /// <summary>
		/// スコアの計算.
		/// </summary>
		/// <param name="customerVO">客間VO</param>
		private void CalcScore(CustomerVO customerVO)
		{
			// Only the completed customer count increases; the customer argument is not read.
			this.m_cookingRecordVO.AddCompleteCustomerCount();
		}

		/// <summary>
		/// 利益の計算
		/// </summary>
		/// <param name="customerVO">客間VO</param>
		public void CalcProfit(CustomerVO customerVO)
		{
			this.m_cookingRecordVO.AddProfit(customerVO.GetProfit());
		}

		/// <summary>
		/// 廃棄の計算
		/// </summary>
		public void CalcDisposed(int coin)
		{
			// Each call counts one disposal and records the coin value given.
			this.m_cookingRecordVO.AddDisposedCount(1);
			this.m_cookingRecordVO.DisposedCoin(coin);
		}

		/// <summary>
		/// 料理提供時の演出を行う
		/// </summary>
		public void DeliveryCommodity(CommodityVO commodity)
        {
			if (commodity == null)
			{
				return ;
			}

			// Bonus items used here are counted, so SaveCookingRecord and GetCurrentBonusCount can
			// subtract them from the stock.
			if (commodity.IsBonus())
            {
                this.m_cookingRecordVO.AddUseBonusCount(1);
            }
            this.m_cookingRecordVO.AddGainExp(commodity.GetGainExp());
            // Every delivery that is not null advances the combo.
            CalcCombo();
        }

		/// <summary>
		/// 料理提供完了時の処理を行う
		/// </summary>
		public void DeliveryComplete(CustomerVO customer)
		{
			this.CalcScore(customer);
			this.m_cookingRecordVO.AddEvaluation(customer.GetEvaluation());
			this.m_cookingRecordVO.AddCustomerRecord(new CustomerRecordVO(customer));
		}

		/// <summary>
		/// 料理提供失敗時の演出を行う
		/// </summary>
		public void DeliveryFail(CustomerVO customer)
		{
		}

		/// <summary>
		/// 廃棄演出を行う
		/// </summary>
		public void DisposeCommodity(CommodityVO commodity)
        {

        }

		/// <summary>
		/// コンボ数を算出
		/// </summary>
        private void CalcCombo()
		{
			// The combo restarts from the current delivery when more than COMBO_CONTINUATION_TIME
			// has passed on Time.time since the last one. For example, deliveries at 10 and 12
			// give a gap of 2, so the count goes on. m_preComboTime starts at 0.
			float time = Time.time;
			if (time - m_preComboTime > COMBO_CONTINUATION_TIME)
			{
				this.m_cookingRecordVO.ResetComboCount();
			}
			this.m_cookingRecordVO.AddComboCount();
			m_preComboTime = time;
		}

		public void CalcGainExp(int value)
		{
			this.m_cookingRecordVO.AddGainExp(value);
		}

		/// <summary>
		/// 料理作成失敗時の演出を行う
		/// </summary>
		public void DeliveryFaild()
		{
			// A failed dish breaks the combo, so the next delivery counts from a new combo.
			this.m_cookingRecordVO.ResetComboCount();
		}

		/// <summary>
		/// 現在の店舗マスタのVOを取得
		/// </summary>
		/// <returns></returns>
		public ShopMasterVO GetCurrentShopMaster()
		{
			return this.m_shop;
		}

		/// <summary>
		/// プレイ結果送信
		/// </summary>
		/// <param name="callback">通信成功後に実行するコールバック</param>
        public void SendResult(Callback callback, System.Action<AlertBox.ALERTBOX_TYPE, Callback, string, string> showResultError)
        {
            // エンドレス
            if (m_isEndless)
            {
                // Endless runs are sent to a separate endpoint with the extra result and a
                // different failure handler.
                SendExtraResult(callback, showResultError);
                return;
            }

            CookingRecordVO.Results result = m_cookingRecordVO.CreateCurrentResult();

			System.Collections.Hashtable postData = new System.Collections.Hashtable();
            // The result is sent as MessagePack under the "data" key.
            postData["data"] = BaseProxy.ComposeMessagePack(result);

            ApiLoader.onComplete onComplete = delegate (byte[] bytes) 
            {
                // Free gems from the clear reward are added locally before any event check.
                ClearResponse response = BaseProxy.ParseVO<ClearResponse>(bytes);
                
                // フリージェムを保存
                m_userProxy.AddGemNum(response.clear_reward.free_gem);

                // イベント情報更新
                if (m_cookingRecordVO.IsEventInSession())
                {
                    if (response.event_status == 0)
                    {
                        // An event status of 0 means the event has ended. The error handler is
                        // given the callback, and the normal callback is not called here.
                        MyMonoBehaviour.SafePerform(showResultError, AlertBox.ALERTBOX_TYPE.NO, callback, GameUtils.GetCommonErrorTitle(), "ERROR_9_KONOIBENTOHASUDENISHURYOSHITEIMASU");
						return;
                    }
					//メダルのみ、データを取得する用の判定を足す。取得済みが入ってないことも考慮する
					//メダルチェックして、期間中限定で持ってる場合、なければ足す


					if (response.collect_item != null)
					{
						int eventCode = response.event_code;

						// Medal reward codes are merged into the list stored in preferences. The
						// list is deduplicated and written back only when this response added at
						// least one medal.
						List<int> acquiredMedalCodes = new List<int>(GamePrefs.GetIntArray("MedalMasterVO.ACQUIRED_MEDAL_CODES"));
						bool acquiredMedalFlg = false;
						foreach (CollectItem collectItem in response.collect_item)
						{
							foreach (int rewardCode in collectItem.reward_codes)
							{
								CollectRewardMasterVO collectRewardMaster = m_masterProxy.GetCollectRewardMaster(eventCode, rewardCode);

								// Only rewards whose master exists and is a medal are stored.
								if(collectRewardMaster == null || !collectRewardMaster.IsMedal())
								{
									continue;
								}

								acquiredMedalCodes.Add(collectRewardMaster.GetRewardCode());
								acquiredMedalFlg = true;
							}
						}

						if (acquiredMedalFlg)
						{
							acquiredMedalCodes = Core.Utils.Unique(acquiredMedalCodes);
							GamePrefs.SetIntArray("MedalMasterVO.ACQUIRED_MEDAL_CODES", acquiredMedalCodes.ToArray());
						}

						// Event missions are updated from the collected items even when none of
						// them were medals.
						m_rankingEventProxy.UpdateRankingEventMissions(response.collect_item);
					}
					
                    MyMonoBehaviour.SafePerform(callback);
                }
                else
                {
                    MyMonoBehaviour.SafePerform(callback);
                }
            };

            ApiLoader.onError onError = delegate (UnityWebRequest www)
            {
                // ミッション情報はバッチで更新されるので、結果通信失敗時に画面遷移させない
                if (m_cookingRecordVO.IsEventInSession())
                {
                    // During an event the player sees a connection error and no local play log is
                    // saved. Outside an event the result is saved as a play log and play goes on.
                    MyMonoBehaviour.SafePerform(showResultError, AlertBox.ALERTBOX_TYPE.NO, callback, GameUtils.GetCommonConnectionErrorTitle(), GameUtils.GetTitleErrorMessage());
                }
                else
                {
                    SavePlayLog();
                    MyMonoBehaviour.SafePerform(callback);
                }
            };

            // オフラインならこの先の通知は実行しない
            UserVO user = this.m_userProxy.GetUser();
            // Offline users take the same path as a failed request, through onError with a null
            // request.
            if (user != null && !user.IsOnLine())
            {
                DebugLog("offline mode.");
                onError(null);
                return;
            }

            // APIローダを通して送信
            m_loader.Load("/api/stages/cleared", postData, onComplete, onError);
        }

        /// <summary>
        /// プレイ結果送信
        /// </summary>
        /// <param name="callback">通信成功後に実行するコールバック</param>
        public void SendCollaboResult(MyMonoBehaviour.Callback complete, System.Action<ErrorCode> error)
        {
			CookingRecordVO.CollaboResults result = m_cookingRecordVO.CreateCurrentCollaboResult();

			System.Collections.Hashtable postData = new System.Collections.Hashtable();
			postData["data"] = BaseProxy.ComposeMessagePack(result);

			ApiLoader.onComplete onComplete = delegate (byte[] bytes) 
			{
				CollaboResultResponse response = BaseProxy.ParseVO<CollaboResultResponse>(bytes);
                // A collabo status of 0 is reported as Collabo_CollaboUnavailable through the
                // error callback. Network failures pass on the loader's error code.
                if (response.collabo_status == 0)
				{
					MyMonoBehaviour.SafePerform(error, ErrorCode.Collabo_CollaboUnavailable);
				}
				else
				{
					MyMonoBehaviour.SafePerform(complete);
				}
			};

			ApiLoader.onError onError = delegate (UnityWebRequest www)
			{
				MyMonoBehaviour.SafePerform(error, ApiLoader.GetErrorCode(www));
			};

			// APIローダを通して送信
			m_loader.Load("/api/collabos/cleared", postData, onComplete, onError);
        }


        /// <summary>
        /// プレイ結果送信
        /// </summary>
        /// <param name="callback">通信成功後に実行するコールバック</param>
        private void SendExtraResult(Callback callback, System.Action<AlertBox.ALERTBOX_TYPE, Callback, string, string> showResultError)
        {
            CookingRecordVO.ExtraResults result = m_cookingRecordVO.CreateCurrentExtraResult();

			System.Collections.Hashtable postData = new System.Collections.Hashtable();
            postData["data"] = BaseProxy.ComposeMessagePack(result);

            ApiLoader.onComplete onComplete = delegate (byte[] bytes) 
            {
                // Any response counts as success; the body is not parsed.
                MyMonoBehaviour.SafePerform(callback);
            };

            ApiLoader.onError onError = delegate (UnityWebRequest www)
            {
                // On failure, and when offline, the endless result is saved as a play log and the
                // callback still runs, so the screen always moves on.
                SaveEndlessPlayLog();
                MyMonoBehaviour.SafePerform(callback);
            };

            // オフラインならこの先の通知は実行しない
            UserVO user = this.m_userProxy.GetUser();
            if (user != null && !user.IsOnLine())
            {
                onError(null);
                return;
            }

            // APIローダを通して送信
            m_loader.Load("/api/stages/extra/cleared", postData, onComplete, onError);
        }

		/// <summary>
		/// クリアしたステージでクリアしてないチュートリアルのマスタを取得して、客送信
		/// </summary>
		public void SendClearedStageTutorials()
        {
			TutorialProxy tutorialProxy = m_rootProxy.GetTutorialProxy();

			if (tutorialProxy == null)
			{
				return;
			}

			tutorialProxy.SendClearedStageTutorials();

		}
		
		#region ムービー関係

		/// <summary>
		/// プレイ結果保存処理
		/// </summary>
        public void SavePlayLog()
		{
			// The result is built from the current record as it is, so the play log holds the same
			// payload that SendResult posts.
			CookingRecordVO.Results result = m_cookingRecordVO.CreateCurrentResult();
            CookingRecordVO.PlayLog playLog = new CookingRecordVO.PlayLog();
            playLog.isEndless = false;
            playLog.results = result;

            // The second argument matches playLog.isEndless, which is false here and true in
            // SaveEndlessPlayLog.
            m_userProxy.SavePlayLog(playLog, false);
		}

		/// <summary>
		/// プレイ結果保存処理
		/// </summary>
		public void SaveEndlessPlayLog()
		{
			CookingRecordVO.ExtraResults result = m_cookingRecordVO.CreateCurrentExtraResult();
            CookingRecordVO.PlayLog playLog = new CookingRecordVO.PlayLog();
            playLog.isEndless = true;
            playLog.extraResults = result;

			m_userProxy.SavePlayLog(playLog, true);
		}

		/// <summary>
		/// プレイ動画のURLをサーバーに送る
		/// </summary>
		public void SendMovieUrl(int value, Callback complete)
		{
			// The URL value is stored in the record before any branch, so the collabo, offline and
			// online paths all see it.
			m_cookingRecordVO.SetMovieUrl(value);

            // コラボの場合
            if (m_cookingRecordVO.IsCollabo())
            {
                SendCollaboMovieUrl(complete);
                return;
            }

            // オフラインの場合
			UserVO user = this.m_userProxy.GetUser();
			// When offline, the play log is saved under the current mode and the method returns
			// without calling complete.
			if (user != null && !user.IsOnLine())
			{
                if (m_isEndless)
                {
				    SaveEndlessPlayLog();
                }
                else
                {
				    SavePlayLog();
                }
                return;
			}

			// The normal movie data is built first and replaced by the extra movie data in endless
			// mode. Unlike the result posts, the body is JSON.
			CookingRecordVO.MovieData apiData = m_cookingRecordVO.CreateMovieData();

            if (m_isEndless)
            {
				apiData = m_cookingRecordVO.CreateExtraMovieData();
			}

			string json = LitJson.JsonMapper.ToJson(apiData);

			System.Collections.Hashtable postData = new System.Collections.Hashtable();
			postData.Add("data", json);

			ApiLoader.onComplete onComplete = delegate (byte[] bytes)
			{
                var response = BaseProxy.ParseVO<ShareMovie>(bytes);
                //保存通知だった場合にはURLを保存
                if (response.stored)
                {
					// The URL is saved to the user data and the ranking only when the server
					// reports it as stored. complete runs in both cases.
					SaveMovieUrl();
                }
				MyMonoBehaviour.SafePerform(complete);
			};
            ApiLoader.onError onError = delegate (UnityWebRequest www)
            {
				MyMonoBehaviour.SafePerform(complete);
			};

			// APIローダを通して送信
			string url = m_isEndless ? "/api/stages/extra/movie_posted" : "/api/stages/movie_posted";
			m_loader.Load(url, postData, onComplete, onError);
		}

        /// <summary>
        /// プレイ動画のURLをサーバーに送る
        /// </summary>
        private void SendCollaboMovieUrl(Callback complete)
        {
            CookingRecordVO.CollaboMovieData apiData = m_cookingRecordVO.CreateCollaboMovieData();

            string json = LitJson.JsonMapper.ToJson(apiData);

            System.Collections.Hashtable postData = new System.Collections.Hashtable();
            postData.Add("data", json);

            ApiLoader.onComplete onComplete = delegate (byte[] bytes)
            {
                // Success and failure both just call complete, so this request never stops the
                // flow.
                MyMonoBehaviour.SafePerform(complete);
            };
            ApiLoader.onError onError = delegate (UnityWebRequest www)
            {
                MyMonoBehaviour.SafePerform(complete);
            };

            // APIローダを通して送信
            string url = "/api/collabos/movie_posted";
            m_loader.Load(url, postData, onComplete, onError);
        }
		#endregion

        /// <summary>
        /// フレンド一覧を取得
        /// </summary>
		public List<FriendVO> GetFriends()
		{
			return m_userProxy.GetFriends();
                }

        /// <summary>
        /// キッチン（調理器具・料理素材）の状態を更新する
        /// </summary>
		public void UpdateKitchenRecord(KitchenVO vo)
		{
			if (vo == null)
			{
				return;
			}

			// Food kitchens and cookware are sent to separate user proxy updates.
			if(vo.IsFood())
			{
				m_userProxy.UpdateFoodState(vo);
			}
			else
			{
				m_userProxy.UpdateCookwareState(vo);
			}
		}

		public Dictionary<int, CountryMasterVO> GetCountryMasters()
		{
			return m_userProxy.GetCountryMasters();
		}

		/// <summary>
		/// 調理器具の修理費用を引いた所持金
		/// </summary>
		/// <returns></returns>
		public int GetUserCoin()
		{
			UserVO user = m_userProxy.GetUser();
			// Subtracts the repair cost so far from the user's coins. For example, 500 coins with
			// 120 of repairs gives 380. It needs both a user and a record.
			return user.GetCoin() - m_cookingRecordVO.GetTotalRepairCost();
		}

		/// <summary>
		/// ボーナス料理の補充
		/// </summary>
        public void ChargeBonusItem(int pack, System.Action<ChargeBonus> complete, System.Action<ErrorCode> error)
		{
            // The bonus item is charged through the user proxy for the current shop with the given
            // pack.
            m_userProxy.ChargeBonusItem(m_shopCode, pack, complete, error);
		}

		/// <summary>
		/// ボーナス機能の残り補充回数を返す
		/// </summary>
		public bool CanChargeBonusItem(int pack)
		{
			return m_userProxy.CanChargeBonusItem(m_shopCode, pack);
		}

        public int GetTotalCustomerCount()
        {
            if (m_customerMasters == null) { return 0; }
            // Base customers plus added customers; the count is 0 when the master list is null.
            return m_customerMasters.Count + m_addCustomerCount;
        }
		/// <summary>
		/// Changes the level offset in GetShopLevelProgress, which masters load, whether experience
		/// is gained, and which endpoints are used.
		/// </summary>
		private bool m_isEndless = false;
        /// <summary>
        /// The number of extra customers CreateCustomers adds in normal mode; it also counts in
        /// GetTotalCustomerCount.
        /// </summary>
        private int m_addCustomerCount = 0;
        public void SetAddCustomerCount(int value) { m_addCustomerCount = value; }

		/// <summary>
		/// 今日開放される店舗のVOを返す
		/// </summary>
		/// <returns>今日開放される店舗のVO</returns>
		public ShopMasterVO GetReleaseShopMaster()
		{
			List<ShopMasterVO> masterVOs = m_userProxy.GetShopMasters();
			if (masterVOs == null) return null;

			UserVO user = m_userProxy.GetUser();
			// Returns the first shop whose required player level equals the user's current level,
			// or null if none matches.
			ShopMasterVO releaseMaster = masterVOs.Find(a => a.GetRequirePlayerLevel() == user.GetLevel());

			return releaseMaster;
		}


		public ShopIconMasterVO GetShopIconMaster()
		{
			return m_masterProxy.GetShopIconMaster(m_shopCode, GetShopIconLevel());
		}

		private int GetShopIconLevel()
		{
			// Integer division groups levels by ten: levels 1 to 9 give icon level 1, 10 to 19
			// give 2, and so on.
			return (m_level / 10) + 1;
		}

		public bool IsEnabledCurrentShopLevel(int foodstuffType)
		{
			//指定した料理素材は現在の店舗レベルの許容範囲内かどうか
			FoodstuffMasterVO foodstuffMaster = GetFoodstuff(foodstuffType);

			if (foodstuffMaster == null)
			{
				DebugLog("foodstuffMaster == null." + "foodstuff type is " + foodstuffType);
				return false;
			}

			// The comparison is strict: at level 5, a foodstuff whose required clear level is 4 is
			// enabled, and one that requires 5 is not.
			return m_level > foodstuffMaster.GetRequireClearLevel();
		}
    }
}
