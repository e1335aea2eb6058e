/*
 * Holds one player's profile, currency and rank state as a value-type Data record, along with the
 * master entries that match the player's profile codes and current rank. Server responses, locally
 * built Data, or the individual setters overwrite fields. Getters then derive totals, payment
 * checks, experience progress and icon asset paths from those fields. The master entries only
 * attach when their code matches the current Data field, so masters must be set after the codes
 * they describe. Rank progress depends on a linked chain of rank masters walked through
 * GetNextRankupMaster.
 */
namespace Game.VO
{
	public class UserVO
	{
		/// <summary>
		/// Data is copied in first, then every Changeable flag except blood_type starts true;
		/// blood_type is also set true here.
		/// </summary>
		public UserVO(Data data)
		{
			Update(data);
			m_changeable = CreateDefaultChangeable();
		}

		/// <summary>
		/// Data is a struct, so this returns a copy, and edits to it do not reach this object until
		/// passed back through Update(Data).
		/// </summary>
		public Data GetData()
		{
			return m_data;
		}

		/// <summary>
		/// Copies only the listed response fields; constellation, language, id and review flags
		/// keep their previous values.
		/// </summary>
		public void Update(ResponseUser data)
		{
			m_data.exp = data.user_exp;
			m_data.coin = data.coin;
			m_data.free_gem = data.free_gem;
			m_data.paid_gem = data.paid_gem;
			m_data.country = data.country;
			m_data.level = data.user_rank;
			m_data.favorite_animal = data.favorite_animal;
			m_data.favorite_food = data.favorite_food;
			m_data.name = data.name;
			m_data.fb_profile_image = data.facebook_profile_image;
			m_data.fb_id = data.facebook_id;

			// A missing Facebook id also clears the stored Facebook name so no stale name survives
			// an unlink.
			if (string.IsNullOrEmpty(m_data.fb_id))
			{
				m_data.fb_name = string.Empty;
			}
		}

		/// <summary>
		/// line_state 1 is ON_LINE and language 1 makes IsJapanese true, unlike Data(Info), which
		/// starts offline with the caller's language.
		/// </summary>
		public static Data CreateDefaultUserData()
		{
			var data = new Data();
			data.coin = 0;
			data.free_gem = 0;
			data.paid_gem = 0;
			data.level = 1;
			data.exp = 0L;
			data.country = 1;
			data.id = 0;
			data.uuid = string.Empty;
			data.fb_id = "0";
			data.name = string.Empty;
			data.fb_name = string.Empty;
			data.fb_profile_image = string.Empty;
			data.language = 1;
			data.user_token = string.Empty;
			data.constellation = 0;
			data.line_state = 1;
			return data;
		}

		private Changeable CreateDefaultChangeable()
		{
			return new Changeable()
			{
				blood_type = true,
				constellation = true,
				country = true,
				favorite_animal = true,
				favorite_food = true,
			};
		}

		public void Update(Data data)
		{
			m_data = data;
		}

		public void Update(Changeable changeable)
		{
			m_changeable = changeable;
		}

		/// <summary>
		/// Ignores null and any master whose code differs from the stored constellation code,
		/// keeping the previous master; the same pattern follows for country, animal, food and
		/// rank.
		/// </summary>
		public void SetConstellationMaster(ConstellationMasterVO value)
		{
			if (value == null)
				return;

			if (value.GetCode() != GetConstellationCode())
				return;

			m_myConstellation = value;
		}

		public void SetCountryMaster(CountryMasterVO value)
		{
			if (value == null)
				return;

			if (value.GetCode() != GetCountry())
				return;

			m_myCountry = value;
		}

		public void SetFavoriteAnimalMaster(FavoriteAnimalMasterVO value)
		{
			if (value == null)
				return;

			if (value.GetCode() != GetFavoriteAnimal())
				return;

			m_myFavoriteAnimal = value;
		}

		public void SetFavoriteFoodMaster(FavoriteFoodMasterVO value)
		{
			if (value == null)
				return;

			if (value.GetCode() != GetFavoriteFood())
				return;

			m_myFavoriteFood = value;
		}

		public void SetRankupMaster(RankupMasterVO value)
		{
			if (value == null)
				return;

			if (value.GetRank() != GetLevel())
				return;

			m_rankMaster = value;
		}

		public RankupMasterVO GetRankupMaster()
		{
			return m_rankMaster;
		}

		/// <summary>
		/// Advances one rank per call, so a large experience gain needs repeated calls until
		/// IsOverCurrentRankExp turns false. Example: exp 150, next threshold 100, so level goes up
		/// by 1 and exp becomes 50.
		/// </summary>
		public void RankUp()
		{
			if (!IsOverCurrentRankExp())
			{
				return;
			}

			m_data.level++;
			// The master must advance before the subtraction so the threshold removed is the one
			// IsOverCurrentRankExp just checked.
			m_rankMaster = m_rankMaster.GetNextRankupMaster();
			m_data.exp -= m_rankMaster.GetExp();

			// At the top rank the leftover experience is discarded.
			if (m_rankMaster.GetNextRankupMaster() == null)
			{
				m_data.exp = 0L;
			}
		}

		public string GetConstellation()
		{
			if (m_myConstellation == null)
				return string.Empty;

			return m_myConstellation.GetName();
		}

		public void SetName(string name)
		{
			m_data.name = name;
		}
		
		public void SetCountry(int country)
		{
			m_data.country = country;
		}

		public void SetRank(int value)
		{
			m_data.level = value;
		}

		public void SetExp(long value)
		{
			m_data.exp = value;
		}

		public void SetCoin(int value)
		{
			m_data.coin = value;
		}

		public void AddCoin(int value)
		{
			m_data.coin += value;
		}

		public void AddFreeGem(int value)
		{
			m_data.free_gem += value;
		}

		public void AddGem(int freeGem, int paidGem)
		{
			m_data.free_gem += freeGem;
			m_data.paid_gem += paidGem;
		}

		public void SetGem(int freeGem, int paidGem)
		{
			m_data.free_gem = freeGem;
			m_data.paid_gem = paidGem;
		}

		public void SetFreeGem(int value)
		{
			m_data.free_gem = value;
		}

		public void AddExp(int value)
		{
			m_data.exp += value;
		}
		
		/// <summary>
		/// Besides answering, this zeroes exp when no next rank exists, so calling it has a side
		/// effect at max rank.
		/// </summary>
		public bool IsOverCurrentRankExp()
		{
			// Without a rank master the result is false, so RankUp does nothing until
			// SetRankupMaster has matched the current level.
			if (m_rankMaster == null)
			{
				return false;
			}

			RankupMasterVO nextRankMaster = m_rankMaster.GetNextRankupMaster();
			if (nextRankMaster == null)
			{
				m_data.exp = 0L;
				return false;
			}
			else
			{
				return m_data.exp >= nextRankMaster.GetExp();
			}
		}

		public int GetLevel()
		{
			return m_data.level;
		}

		public bool IsMaxLevel()
		{
			if (m_rankMaster == null)
			{
				return false;
			}

			return m_rankMaster.GetNextRankupMaster() == null;
		}

		public int GetCoin()
		{
			return m_data.coin;
		}

		public int GetGem()
		{
			return GetFreeGem() + GetPaidGem();
		}

		public int GetFreeGem()
		{
			return m_data.free_gem;
		}

		public int GetPaidGem()
		{
			return m_data.paid_gem;
		}

		public long GetExp()
		{
			return m_data.exp;
		}

		/// <summary>
		/// Returns -1 as a marker when no rank master is attached; the two methods after this one
		/// do the same.
		/// </summary>
		public long GetNextExp()
		{
			if (m_rankMaster == null)
			{
				return -1L;
			}

			return m_rankMaster.GetNextExp();
		}

		public long GetPreNextExp()
		{
			if (m_rankMaster == null)
			{
				return -1L;
			}

			return m_rankMaster.GetPreNextExp();
		}
		
		/// <summary>
		/// Reads the threshold one rank beyond the next, or -1 at max rank.
		/// </summary>
		public long GetAfterNextExp()
		{
			if (m_rankMaster == null)
			{
				return -1L;
			}

			if (m_rankMaster.GetNextRankupMaster() == null)
			{
				return -1L;
			}

			return m_rankMaster.GetNextRankupMaster().GetNextExp();
		}

		/// <summary>
		/// Example: next 120, exp 30 gives 90; with no rank master it becomes -1 minus exp.
		/// </summary>
		public long GetNextLevelExp()
		{
			return GetNextExp() - GetExp();
		}

		/// <summary>
		/// Example: exp 30 over next 120 gives 0.25; a non-positive next value, including the -1
		/// marker, reports a full bar of 1.0.
		/// </summary>
		public float GetNextLevelExpRate()
		{
			var nextExp = GetNextExp();
			if (nextExp <= 0L)
			{
				return 1.0f;
			}

			return (float)GetExp() / (float)GetNextExp();
		}
		
		public int GetId()
		{
			return m_data.id;
		}

		public void SetId(int id)
		{
			m_data.id = id;
		}

		public string GetUUID()
		{
			return m_data.uuid;
		}

		public void SetUUID(string value)
		{
			m_data.uuid = value;
		}

		public string GetName()
		{
			return m_data.name;
		}

		public string GetTagName()
		{
			return m_data.tag_name;
		}

		public int GetCountry()
		{
			return m_data.country;
		}

		public string GetFacebookId()
		{
			return m_data.fb_id;
		}

		public bool IsRegistered()
		{
			//id が 0 だったらゲストユーザー
			return m_data.id != 0;
		}

		public int GetConstellationCode()
		{
			return m_data.constellation;
		}

		public string GetFacebookProfileImage()
		{
			return m_data.fb_profile_image;
		}

		/// <summary>
		/// Stored as the enum's integer value, so IsOnLine compares against the same cast.
		/// </summary>
		public void SetLineState(LineState state)
		{
			m_data.line_state = (int)state;
		}

		//オンラインかどうか
		public bool IsOnLine()
		{
			return m_data.line_state == (int)LineState.ON_LINE;
		}
		
		//コインが支払えるかどうかを返す
		public bool CanPayCoin(int value)
		{
			return GetCoin() >= value;
		}

		// ジェムが支払えるかどうかを返す
		public bool CanPayGem(int value)
		{
			// Free and paid gems are pooled, so a cost can be covered by either kind.
			return GetGem() >= value;
		}

		 // コインとジェムが支払えるかどうかを返す
		public bool CanPay(int coin, int gem)
		{
			// Both checks must pass. With coin 100 and gems 5, CanPay(50, 10) is false because of
			// the gems.
			return CanPayCoin(coin) && CanPayGem(gem);
		}

		public bool IsReviewed()
		{
			// The flag is stored as an int, where 1 means true and any other value means false.
			return m_data.reviewed == 1;
		}

		public void SetIsReviewed(bool value)
		{
			m_data.reviewed = value ? 1 : 0;
		}

		public bool IsReviewAvailable()
		{
			return m_data.review_available == 1;
		}

		public void SetIsReviewAvailable(bool value)
		{
			m_data.review_available = value ? 1 : 0;
		}
		
		public bool IsLinkedFacebook()
		{
			// Any non-empty id counts as linked.
			return !string.IsNullOrEmpty(GetFacebookId());
		}
		
		public void SetFacebookName(string value)
		{
			m_data.fb_name = value;
		}

		public void SetFacebookId(string value)
		{
			m_data.fb_id = value;
		}

		public void SetFacebookProfileImage(string value)
		{
			m_data.fb_profile_image = value;
		}

		public string GetFacebookName()
		{
			return m_data.fb_name;
		}

		/// <summary>
		/// A stored 0 is reported as -1 to callers.
		/// </summary>
		public int GetLanguage()
		{
			if (m_data.language == 0)
			{
				return -1;
			}
			return m_data.language;
		}

		public void SetLanguage(int v)
		{
			m_data.language = v;
		}

		public bool IsJapanese()
		{
			return GetLanguage() == 1;
		}

		public int GetFavoriteAnimal()
		{
			return m_data.favorite_animal;
		}

		public int GetFavoriteFood()
		{
			return m_data.favorite_food;
		}

		public bool CanChangeConstellation()
		{
			return m_changeable.constellation;
		}

		public bool CanChangeCountry()
		{
			return m_changeable.country;
		}

		public bool CanChangeFavoriteAnimal()
		{
			return m_changeable.favorite_animal;
		}

		public bool CanChangeFavoriteFood()
		{
			return m_changeable.favorite_food;
		}

		/// <summary>
		/// The case used must have its master already attached, since the field is read without a
		/// null check; the next three methods rely on the same precondition.
		/// </summary>
		public bool IsSecret(RankingVO.CATEGORY category)
		{
			switch (category)
			{
				case RankingVO.CATEGORY.COUNTRY:
					return m_myCountry.IsSecret();
				case RankingVO.CATEGORY.CONSTELLATION:
					return m_myConstellation.IsSecret();
				case RankingVO.CATEGORY.FAVORITE_ANIMAL:
					return m_myFavoriteAnimal.IsSecret();
				case RankingVO.CATEGORY.FAVORITE_FOOD:
					return m_myFavoriteFood.IsSecret();
				default:
					return false;
			}
		}

		public int GetProfileCode(RankingVO.CATEGORY category)
		{
			switch (category)
			{
				case RankingVO.CATEGORY.COUNTRY:
					return m_myCountry.GetCode();
				case RankingVO.CATEGORY.CONSTELLATION:
					return m_myConstellation.GetCode();
				case RankingVO.CATEGORY.FAVORITE_ANIMAL:
					return m_myFavoriteAnimal.GetCode();
				case RankingVO.CATEGORY.FAVORITE_FOOD:
					return m_myFavoriteFood.GetCode();
				default:
					// Categories without a profile master fall back to code 1.
					return 1;
			}
		}

		public string GetProfilePrefabPath(RankingVO.CATEGORY category)
		{
			switch (category)
			{
				// WORLD and FRIEND map to fixed paths; the profile categories delegate to their
				// master so the icon follows the user's chosen code.
				case RankingVO.CATEGORY.WORLD:
					return "Prefab/UserProfileIcon/All";
				case RankingVO.CATEGORY.COUNTRY:
					return GetCountryFlagPrefabName();
				case RankingVO.CATEGORY.CONSTELLATION:
					return GetConstellationPrefabPath();
				case RankingVO.CATEGORY.FAVORITE_ANIMAL:
					return GetFavoriteAnimalPrefabPath();
				case RankingVO.CATEGORY.FAVORITE_FOOD:
					return GetFavoriteFoodPrefabPath();
				case RankingVO.CATEGORY.FRIEND:
					return "Prefab/UserProfileIcon/Friend";
				default:
					return string.Empty;
			}
		}

		public string GetProfileAssetBundleName(RankingVO.CATEGORY category)
		{
			switch (category)
			{
				case RankingVO.CATEGORY.WORLD:
					return "userprofileicon/all";
				case RankingVO.CATEGORY.COUNTRY:
					return GetCountryFlagAssetBundleName();
				case RankingVO.CATEGORY.CONSTELLATION:
					return GetConstellationAssetBundleName();
				case RankingVO.CATEGORY.FAVORITE_ANIMAL:
					return GetFavoriteAnimalAssetBundleName();
				case RankingVO.CATEGORY.FAVORITE_FOOD:
					return GetFavoriteFoodAssetBundleName();
				case RankingVO.CATEGORY.FRIEND:
					return "userprofileicon/friend";
				default:
					return string.Empty;
			}
		}

		public CountryMasterVO GetCountryMaster()
		{
			return m_myCountry;
		}

		public string GetCountryFlagAssetBundleName(bool isCommon = false)
		{
			return m_myCountry.GetAssetBundleName(isCommon);
		}

		public string GetCountryFlagPrefabName(bool isCommon = false)
		{
			return m_myCountry.GetPrefabPath(isCommon);
		}

		public string GetConstellationPrefabPath(bool isCommon = false)
		{
			return m_myConstellation.GetPrefabPath(isCommon);
		}

		public string GetConstellationAssetBundleName(bool isCommon = false)
		{
			return m_myConstellation.GetAssetBundleName(isCommon);
		}

		public string GetFavoriteAnimalPrefabPath(bool isCommon = false)
		{
			return m_myFavoriteAnimal.GetPrefabPath(isCommon);
		}

		public string GetFavoriteAnimalAssetBundleName(bool isCommon = false)
		{
			return m_myFavoriteAnimal.GetAssetBundleName(isCommon);
		}

		public string GetFavoriteFoodPrefabPath(bool isCommon = false)
		{
			return m_myFavoriteFood.GetPrefabPath(isCommon);
		}

		public string GetFavoriteFoodAssetBundleName(bool isCommon = false)
		{
			return m_myFavoriteFood.GetAssetBundleName(isCommon);
		}
		
		/// <summary>
		/// Data and Changeable are value copies owned by this object, while the master references
		/// below stay null until a matching Set call succeeds.
		/// </summary>
		UserVO.Data m_data;
		UserVO.Changeable m_changeable;
		ConstellationMasterVO m_myConstellation;
		FavoriteAnimalMasterVO m_myFavoriteAnimal;
		FavoriteFoodMasterVO m_myFavoriteFood;
		RankupMasterVO m_rankMaster;
		CountryMasterVO m_myCountry;
		
		public enum LineState
		{
			OFF_LINE = 0,
			ON_LINE = 1,
		}

		/// <summary>
		/// Flat player record in server field naming; reviewed and review_available hold 0 or 1
		/// rather than bool.
		/// </summary>
		public struct Data
		{
			public int coin;
			public int free_gem;
			public int paid_gem;
			public int level;
			public long exp;
			public int country;
			public int id;
			public string uuid;
			public string fb_id;
			public string name;
			public string fb_name;
			public string tag_name;
			public string fb_profile_image;
			public int language;
			public string user_token;
			public int constellation;
			public int favorite_animal;
			public int favorite_food;
			public int line_state;
			public int reviewed;
			public int review_available;

			/// <summary>
			/// Takes the profile choices from Info and resets every other field to a fresh guest
			/// state with id 0, level 1 and offline status.
			/// </summary>
			public Data(Info info)
			{
				name = info.name;
				country = info.country;
				constellation = info.constellation;
				favorite_animal = info.favorite_animal;
				favorite_food = info.favorite_food;
				language = info.language;

				coin = 0;
				free_gem = 0;
				paid_gem = 0;
				level = 1;
				exp = 0L;
				id = 0;
				uuid = string.Empty;
				fb_id = string.Empty;
				fb_name = string.Empty;
				tag_name = string.Empty;
				fb_profile_image = string.Empty;
				user_token = string.Empty;
				line_state = 0;
				reviewed = 0;
				review_available = 0;
			}
		}

		/// <summary>
		/// Each flag tells whether the matching profile choice may still be edited; the CanChange
		/// methods read them directly.
		/// </summary>
		public struct Changeable
		{
			public bool country;
			public bool blood_type;
			public bool constellation;
			public bool favorite_animal;
			public bool favorite_food;
		}

		public struct Info
		{
			public string name;
			public int country;
			public int constellation;
			public int language;
			public int favorite_animal;
			public int favorite_food;
		}

		public struct Response
		{
			public int id;
			public string tag_name;
		}

		/// <summary>
		/// Server-side user shape; Update reads user_rank into level and user_exp into the long exp
		/// field.
		/// </summary>
		public struct ResponseUser
		{
			public string name;
			public int country;
			public int free_gem;
			public int paid_gem;
			public int coin;
			public int user_rank;
			public int user_exp;
			public int blood_type;
			public int constellation;
			public int favorite_animal;
			public int favorite_food;
			public bool review_available;
			public string facebook_id;
			public string facebook_profile_image;
			public string font_name;
		}

		public struct ResponseUserResource
		{
			public ResponseUser user;
		}
	}
}
