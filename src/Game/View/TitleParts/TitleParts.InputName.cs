/*
 * Two profile popups for the title screen. InputLanguage fills one dropdown from the language
 * table and tracks the chosen code; when the close animation ends it hands that code to the
 * selection callback, which OnClose clears beforehand. InputName edits a name plus country,
 * constellation, language, favourite animal and favourite food. Master lists arrive via SetMasters
 * or PreBuild, and defaults via SetDefaultParams. Open builds the dropdowns if needed, then
 * replays the five dropdown handlers so m_userInfo and the icons match the shown options; every
 * handler writes one field and re-evaluates whether OK may be pressed.
 */
using Game.Assets;
using Game.Common;
using Game.Model;
using Game.VO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Core;

namespace Game.View.TitleParts
{
	/// <summary>
	/// 言語選択画面
	/// </summary>
	public class InputLanguage : BasePopup
	{
		[SerializeField]
		private Dropdown m_languages = null;
		
		/// <summary>
		/// Parallel to the dropdown options: entry i holds the language code of option i, so a
		/// dropdown index maps directly to a code.
		/// </summary>
		private List<int> m_languageCodes = new List<int>();
		private int m_defaultLanguage = -1;
		/// <summary>
		/// Code handed to m_onSelected; it starts equal to the default and then follows the
		/// dropdown through OnValueChangedLanguage.
		/// </summary>
		private int m_selectLanguage = -1;
		private System.Action<int> m_onSelected = null;

		public static GameObject Build()
		{
			return BasePopup.Build ( "Prefab/Common/Window/Profile/LanguageChangeWindow" , new BasePopup.Param ( true , false , false ) );
		}


		public void SetDefaultLanguage( int v )
		{
			// Setting both fields means a confirm without touching the dropdown reports the
			// default back unchanged.
			m_defaultLanguage = m_selectLanguage = v;
		}

		public void SetOnSelected( System.Action<int> v )
		{
			m_onSelected = v;
		}

		/// <summary>
		/// Call after SetDefaultLanguage, because the list build reads m_defaultLanguage to pick
		/// the initial option.
		/// </summary>
		public void Open()
		{
			CreateLanguageList();
		}


		/// <summary>
		/// 言語リストを作成
		/// </summary>
		private void CreateLanguageList()
		{
			if ( m_languages == null ) {
				return;
			}

			m_languageCodes.Clear();

			foreach ( var nameAndCode in LanguageMasterVO.LANGUAGE_NAME ) {
				// Options and codes are appended in the same iteration so their indices stay
				// aligned.
				var option = new UnityEngine.UI.Dropdown.OptionData( nameAndCode.Value );
				m_languages.options.Add( option );
				m_languageCodes.Add( ( int )nameAndCode.Key );
			}

			// A default of zero or below leaves the first option selected; otherwise FindIndex
			// returns the code's position, or -1 when the table lacks it.
			int	idx = 0;
			if ( m_defaultLanguage > 0 ) {
				idx = m_languageCodes.FindIndex ( a => a == m_defaultLanguage );
			}

			m_languages.value = idx;
			m_languages.RefreshShownValue();
		}

		/// <summary>
		/// 言語が変わったとき
		/// </summary>
		public void OnValueChangedLanguage( int value )
		{
			// Ignores indices outside the code list, for example -1 from an empty dropdown.
			if ( value >= m_languageCodes.Count || value < 0 ) {
				return ;
			}

			m_selectLanguage = m_languageCodes [ value ] ;
		}

		protected override void FinishedOpenAnimation()
		{
			// Once opening finishes, the animation is stopped and disabled; both close handlers
			// enable it again.
			if ( m_windowAnimation == null ) {
				return ;
			}
			m_windowAnimation.Stop();
		m_windowAnimation.enabled = false;
		}

		public void OnSelectedButton()
		{
			PlaySe( Core.SoundManager.Se.Cancel );
			// Without an animation component, it goes straight to FinishedCloseAnimation so the
			// selection is still delivered.
			if( m_windowAnimation == null )
			{
				FinishedCloseAnimation();
				return;
			}
			m_windowAnimation.enabled = true;
		}

		public void OnClose()
		{
			// The callback is dropped first, so this cancel path does not hand a language on even
			// if FinishedCloseAnimation runs later.
			m_onSelected = null;
			PlaySe( Core.SoundManager.Se.Cancel );
			if ( m_windowAnimation == null )
			{
				Close( true, true );
				return;
			}
			m_windowAnimation.enabled = true;
		}

		protected override void FinishedCloseAnimation()
		{
			SafePerform( m_onSelected, m_selectLanguage );
			Close( true, true );
		}
	}

	/// <summary>
	/// 名前入力画面
	/// </summary>
	public class InputName : BasePopup
	{
		[SerializeField]
		private Button m_okButton = null;

		[SerializeField]
		private Dropdown m_countrys = null;
		[SerializeField]
		private GameObject m_countryDropdownIcon = null;
		[SerializeField]
		private Transform m_flagParent = null;
		[SerializeField]
		private Transform m_flagSecretParent = null;

		[SerializeField]
		private Transform m_constellationParent = null;
		[SerializeField]
		private Transform m_foodParent = null;
		[SerializeField]
		private Transform m_animalParent = null;

		[SerializeField]
		private Dropdown m_constellations = null;
		[SerializeField]
		private GameObject m_constellationDropdownIcon = null;

		[SerializeField]
		private Dropdown m_languages = null;

		[SerializeField]
		private Dropdown m_animals = null;
		[SerializeField]
		private GameObject m_animalDropdownIcon = null;

		[SerializeField]
		private Dropdown m_foods = null;
		[SerializeField]
		private GameObject m_foodDropdownIcon = null;

		[SerializeField]
		private InputField m_nameInputField = null;

		[SerializeField]
		private GameObject m_language = null;

		[SerializeField]
		private LocalizeText m_noticeText = null;

		/// <summary>
		/// Receives m_userInfo when OK is pressed; it is registered through SetOnPushOkButton.
		/// </summary>
		private System.Action<Game.VO.UserVO.Info> m_onPushOkButton = null;

		/// <summary>
		/// True once SetDefaultParams has run; it switches CheckAndEnabledButton from "name
		/// present" to "something differs from the defaults".
		/// </summary>
		private bool m_existDefaultValue = false;

		/// <summary>
		/// Masters whose icons were last requested; the load callbacks read these to rebuild the
		/// lookup key for the loaded prefab.
		/// </summary>
		private CountryMasterVO m_currentSelectedCountryMaster = null;
		private ConstellationMasterVO m_currentSelectedConstellationMaster = null;
		private FavoriteAnimalMasterVO m_currentSelectedAnimalMaster = null;
		private FavoriteFoodMasterVO m_currentSelectedFoodMaster = null;

		private static readonly string PREFAB_NAME = "Prefab/Common/Window/Profile/Profile";

		/// <summary>
		/// Master lists in dropdown order after sorting: element i is option i of the matching
		/// dropdown, which is how the change handlers turn an index into a master.
		/// </summary>
		private System.Collections.Generic.List<CountryMasterVO>		m_countryMasters	=	new List<CountryMasterVO>();
		private System.Collections.Generic.List<ConstellationMasterVO>	m_constellationMasters	= new List<ConstellationMasterVO>();
		private System.Collections.Generic.List<FavoriteAnimalMasterVO> m_favoriteAnimals = new List<FavoriteAnimalMasterVO>();
		private System.Collections.Generic.List<FavoriteFoodMasterVO> m_favoriteFoods = new List<FavoriteFoodMasterVO>();
		private List<int> m_languageCodes = new List<int>();

		/// <summary>
		/// Collects the current name and selections; the OK button passes it on.
		/// </summary>
		private Game.VO.UserVO.Info	m_userInfo = default( Game.VO.UserVO.Info );
		private string				m_defaultName = string.Empty;
		/// <summary>
		/// A default of -1 means none was given, so the list keeps its secret entry and preselects
		/// it.
		/// </summary>
		private int 				m_defaultCountry = -1;
		private int					m_defaultConstellations = -1;
		private int					m_defaultLanguage = -1;
		private int					m_defalutFavoriteAnimal = -1;
		private int					m_defalutFavoriteFood = -1;

		/// <summary>
		/// Mirror the user's change permissions; false makes the dropdown non-interactable and
		/// shows its icon.
		/// </summary>
		private bool				m_canCangeCountry = true;
		private bool 				m_canCangeConstellation = true;
		private bool				m_canCangeFavoriteAnimal = true;
		private bool 				m_canCangeFavoriteFood = true;


		/// <summary>
		/// Fills the component on the cached prefab with master data and builds its dropdowns;
		/// returns silently if the cache lookup or the component is missing.
		/// </summary>
		public static void PreBuild(System.Collections.Generic.List<CountryMasterVO> countryMasters, System.Collections.Generic.List<ConstellationMasterVO> constellations, System.Collections.Generic.List<FavoriteAnimalMasterVO> favoriteAnimals, System.Collections.Generic.List<FavoriteFoodMasterVO> favoriteFoods )
		{
			GameObject gameObject = BasePopup.Cache ( PREFAB_NAME );
			if( gameObject == null )
			{
				return ;
			}
			InputName inputName = gameObject.GetComponent<InputName>();
			if( inputName == null )
			{
				return ;
			}
			inputName.SetMasters ( countryMasters, constellations, favoriteAnimals, favoriteFoods );
			inputName.SetLists();
		}

		public static GameObject Build()
		{
			return BasePopup.Build ( PREFAB_NAME , new BasePopup.Param ( true , false , false ) );
		}

		public void SetMasters(System.Collections.Generic.List<CountryMasterVO> countryMasters, System.Collections.Generic.List<ConstellationMasterVO> constellations, System.Collections.Generic.List<FavoriteAnimalMasterVO> favoriteAnimals, System.Collections.Generic.List<FavoriteFoodMasterVO> favoriteFoods)
		{
			// Copies are taken so the later RemoveAll and Sort calls do not alter the caller's
			// lists.
			m_countryMasters = new List<CountryMasterVO> ( countryMasters );
			m_constellationMasters = new List<ConstellationMasterVO> ( constellations );
			m_favoriteAnimals = new List<FavoriteAnimalMasterVO> ( favoriteAnimals );
			m_favoriteFoods = new List<FavoriteFoodMasterVO> ( favoriteFoods );
		}

		/// <summary>
		/// Call before Open so the rebuilt dropdowns preselect these values and lock the ones the
		/// user may not change.
		/// </summary>
		public void SetDefaultParams(UserVO user)
		{
			m_defaultName = user.GetName();
			m_defaultCountry = user.GetCountry();
			m_defaultConstellations = user.GetConstellationCode();
			m_defaultLanguage = user.GetLanguage();
			m_defalutFavoriteAnimal = user.GetFavoriteAnimal();
			m_defalutFavoriteFood = user.GetFavoriteFood();
			m_existDefaultValue = true;

			m_canCangeCountry = user.CanChangeCountry();
			m_canCangeConstellation = user.CanChangeConstellation();
			m_canCangeFavoriteAnimal = user.CanChangeFavoriteAnimal();
			m_canCangeFavoriteFood = user.CanChangeFavoriteFood();
			// リスト再作成
			m_createdList = false;
		}

		public void SetDefaultLanguage( int v )
		{
			m_defaultLanguage = v;
			// Moves the dropdown only when the code list already exists and v is positive;
			// otherwise SetLanguage applies the value on the next list build.
			if ( m_languages != null && m_defaultLanguage > 0 && m_languageCodes.Count>0 ) {
				m_languages.value = m_languageCodes.FindIndex( a => a == m_defaultLanguage );
			}
		}

		/// <summary>
		/// Set by SetLists and cleared by SetDefaultParams; Open rebuilds the lists only while it
		/// is false.
		/// </summary>
		private bool	m_createdList = false;
		public void Open()
		{
			if ( m_createdList == false ) {
				SetLists();
			}
			PlayOpenAnimation();
			// Replaying each handler with the dropdown's current index fills m_userInfo and
			// requests the icons for the preselected entries.
			if ( m_countrys != null ) {
				OnValueChangedCountry( m_countrys.value );
			}
			if ( m_animals != null ) {
				OnValueChangedFavoriteAnimal( m_animals.value );
			}
			if ( m_foods != null ) {
				OnValueChangedFavoriteFood ( m_foods.value );
			}
			if ( m_languages != null ) {
				OnValueChangedLanguage ( m_languages.value );
			}
			if ( m_constellations != null ) {
				OnValueChangedConstellation ( m_constellations.value );
			}
			// Applied last so the stored name and the disabled OK state override what the
			// handlers' CheckAndEnabledButton calls just set.
			SetDefaultName();
		}
		
		protected override void FinishedOpenAnimation()
		{
			if ( m_windowAnimation == null ) {
				return ;
			}
			m_windowAnimation.Stop();
		m_windowAnimation.enabled = false;
		}

		protected override void FinishedCloseAnimation()
		{
			// Closes without a callback; the profile data leaves only through OnPushOkButton.
			Close( true, false );
		}

		private void HideLanguage()
		{
			SetActive ( m_language, false );
		}

		public void OnClose()
		{
			PlaySe( Core.SoundManager.Se.Cancel );
			StartCloseAnimation();
		}

		private void SetLists()
		{
			// Secret entries removed while building stay removed on a later rebuild until
			// SetMasters supplies fresh lists.
			m_createdList = true;
			SetCountryList();
			SetConstellationList();
			SetLanguage();
			SetDefaultName();
			SetAnimalList();
			SetFoodList();
		}

		public void ReloadList()
		{
			SetLists();
		}

		public void SetDefaultName()
		{
			// An empty default leaves the field and OK state untouched; a stored name disables OK
			// because nothing differs from the defaults yet.
			if ( string.IsNullOrEmpty ( m_defaultName ) == false ) {
				m_userInfo.name = m_defaultName;
				m_nameInputField.text = m_defaultName;
				m_okButton.interactable = false;
			}
		}

		private void SetCountryList()
		{
			if ( m_countryMasters == null ) return ;
			if ( m_countrys == null ) return ;

			// シークレット除外するとする
			if ( m_defaultCountry >= 0 && m_defaultCountry != CountryMasterVO.SECRET_CODE) {
				m_countryMasters.RemoveAll( a => a.IsSecret() );
			}
			
			// Sorting happens before options are added, so dropdown order and list order match.
			m_countryMasters.Sort( CountryMasterVO.Comparison );
	
			m_countrys.ClearOptions();
			foreach ( CountryMasterVO master in m_countryMasters) {
				var	option = new Dropdown.OptionData( Utils.GetLocalizationString( master.GetName() ) );
				m_countrys.options.Add( option );
			}

			// With m_defaultCountry at -1 the secret entry is preselected; with a default such as
			// 5, secrets were removed above and the entry with code 5 is chosen. FindIndex yields
			// -1 when no entry matches.
			int index = m_countryMasters.FindIndex( a => a.IsSecret() );
			if ( m_defaultCountry >= 0 ) {
				index = m_countryMasters.FindIndex( a => a.GetCode() == m_defaultCountry );
			}
			m_countrys.value = index;
			m_countrys.RefreshShownValue();
			// A locked dropdown cannot be changed and shows its icon instead.
			SetInteractable ( m_countrys, m_canCangeCountry );
			SetActive ( m_countryDropdownIcon, ! m_canCangeCountry );
		}

		private void SetAnimalList()
		{
			if ( m_animals == null ) return ;
			if ( m_favoriteAnimals == null ) return ;

			// シークレット除外するとする
			if ( m_defalutFavoriteAnimal >= 0 && m_defalutFavoriteAnimal != FavoriteAnimalMasterVO.SECRET_CODE) {
				m_favoriteAnimals.RemoveAll( a => a.IsSecret() );
			}

			m_animals.ClearOptions();
			m_favoriteAnimals.Sort( FavoriteAnimalMasterVO.Comparison );
			foreach ( var master in m_favoriteAnimals ) {
				var option = new Dropdown.OptionData( Utils.GetLocalizationString( master.GetName() ) );
				m_animals.options.Add( option );
			}
			
			// Same preselection rule as the country list, keyed on the favourite animal default.
			int index = m_favoriteAnimals.FindIndex( a => a.IsSecret() );
			if ( m_defalutFavoriteAnimal >= 0 ) {
				index = m_favoriteAnimals.FindIndex( a => a.GetCode() == m_defalutFavoriteAnimal );
			}
			m_animals.value = index;
			m_animals.RefreshShownValue();
			SetInteractable ( m_animals, m_canCangeFavoriteAnimal );
			SetActive ( m_animalDropdownIcon, ! m_canCangeFavoriteAnimal );
		}

		private void SetFoodList()
		{
			if ( m_foods == null ) return ;
			if ( m_favoriteFoods == null ) return;

			// シークレット除外するとする
			if ( m_defalutFavoriteFood >= 0 && m_defalutFavoriteFood != FavoriteFoodMasterVO.SECRET_CODE) {
				m_favoriteFoods.RemoveAll( a => a.IsSecret() );
			}

			m_foods.ClearOptions();
			m_favoriteFoods.Sort( FavoriteFoodMasterVO.Comparison );


			// The index is taken from the sorted list before options are added, which works
			// because options are then added in that same list order.
			int index = m_favoriteFoods.FindIndex( a => a.IsSecret() );
			if ( m_defalutFavoriteFood >= 0 ) {
				index = m_favoriteFoods.FindIndex( a => a.GetCode() == m_defalutFavoriteFood );
			}

			foreach ( var master in m_favoriteFoods ) {
				var option = new Dropdown.OptionData( Utils.GetLocalizationString( master.GetName() ) );
				m_foods.options.Add( option );
			}
			m_foods.value = index;
			m_foods.RefreshShownValue();
			SetInteractable ( m_foods, m_canCangeFavoriteFood );
			SetActive ( m_foodDropdownIcon, ! m_canCangeFavoriteFood );
		}

		private void SetConstellationList()
		{
			if ( m_constellations == null ) return;
			if ( m_constellationMasters == null ) return;

			// Same secret filtering, sorting and preselection as the country list, keyed on the
			// constellation default.
			if ( m_defaultConstellations >= 0 && m_defaultConstellations != ConstellationMasterVO.SECRET_CODE) {
				m_constellationMasters.RemoveAll( a => a.IsSecret() );
			}
			m_constellationMasters.Sort( ConstellationMasterVO.Comparison );
			
			m_constellations.ClearOptions();
			foreach ( ConstellationMasterVO master in m_constellationMasters) {
				var	option = new Dropdown.OptionData( Utils.GetLocalizationString ( master.GetName() ) );
				m_constellations.options.Add( option );
			}

			int index = m_constellationMasters.FindIndex( a => a.IsSecret() );
			if ( m_defaultConstellations >= 0 ) {
				index = m_constellationMasters.FindIndex( a => a.GetCode() == m_defaultConstellations );
			}
			m_constellations.value = index;
			m_constellations.RefreshShownValue();
			SetInteractable ( m_constellations, m_canCangeConstellation );
			SetActive ( m_constellationDropdownIcon, ! m_canCangeConstellation );
		}

		private void SetLanguage()
		{
			if ( m_languages == null ) return ;

			// 言語
			m_languages.ClearOptions();
			// Codes are rebuilt together with the options so the index-to-code mapping stays
			// aligned; a default of 0 or below selects the first language.
			m_languageCodes.Clear();
			foreach ( var nameAndCode in LanguageMasterVO.LANGUAGE_NAME ) {
				var option = new UnityEngine.UI.Dropdown.OptionData( nameAndCode.Value );
				m_languages.options.Add( option );
				m_languageCodes.Add ( ( int )nameAndCode.Key );
			}
			int	idx = 0;
			if ( m_defaultLanguage > 0 ) {
				idx = m_languageCodes.FindIndex ( a => a == m_defaultLanguage );
			}
			m_languages.value = idx;
			m_languages.RefreshShownValue();
		}

		public void OnPushOkButton()
		{
			PlaySe( Core.SoundManager.Se.Tap );
			// Passes the collected profile to the registered callback.
			this.SafePerformButton<Game.VO.UserVO.Info>( m_onPushOkButton, m_userInfo );
		}

		/// <summary>
		/// Strips every UTF-16 surrogate code unit while typing, so characters outside the Basic
		/// Multilingual Plane, such as many emoji, vanish from the field.
		/// </summary>
		public void OnNameValueChanging( string text )
		{
			string validName = string.Empty;
			char[] chars = text.ToCharArray();
			foreach(char c in chars)
			{
				if(char.IsSurrogate(c))
				{
					continue;
				}
				validName += c;
			}
			m_nameInputField.text = validName;
		}

		public void OnNameValueChanged( string text )
		{
			string validName = string.Empty;
			char[] chars = text.ToCharArray();
			int nameLength = 0;
			foreach(char c in chars)
			{
				if(char.IsSurrogate(c))
				{
					continue;
				}
				// Each remaining code unit is weighted by its numeric value; the running total
				// caps the name.
				int value = System.Convert.ToInt32(c);
				if (value > 8192) {
					// サロゲートペアで囲まれていない２バイト文字は 2文字分カウント
					nameLength += 2;
				}
				else
				{
					// デフォルトはただの文字数カウント
					nameLength++;
				}
				// Twenty code units at or below 8192 total 20 and all stay; nineteen followed by
				// one above 8192 reach 21, so that last one is cut and the loop stops.
				if(nameLength > 20)
				{
					break;
				}
				validName += c;
			}
			m_nameInputField.text = validName;
			// The trimmed text is both written back to the field and stored, then OK is
			// re-evaluated.
			m_userInfo.name = validName;

			CheckAndEnabledButton();
		}

		/// <summary>
		/// Maps the country dropdown index to its master, starts loading its flag, records its code
		/// and re-evaluates OK.
		/// </summary>
		public void OnValueChangedCountry( int value )
		{
			if( value >= m_countryMasters.Count )
			{
				return ;
			}

			CountryMasterVO master = m_countryMasters[value];
			if ( master == null ) {
				return;
			}
			SetCountryFlag( master );

			m_userInfo.country = master.GetCode(); ;
			CheckAndEnabledButton();
		}

		private void SetCountryFlag( CountryMasterVO countryMaster )
		{
			if ( countryMaster == null ) {
				return ;
			}

			// 消しましょう
			UnityUtils.RemoveAllChildren ( m_flagParent );
			// Both parents are emptied because the previous flag may sit under either, depending
			// on whether it was secret.
			UnityUtils.RemoveAllChildren ( m_flagSecretParent );

			// Stored before loading because LoadedCountoryIcon reads it to rebuild the lookup key.
			m_currentSelectedCountryMaster = countryMaster;
			AssetBundlesStorehouse.AsyncLoad asyncLoad = new AssetBundlesStorehouse.AsyncLoad();
			asyncLoad.callback = LoadedCountoryIcon;
			asyncLoad.assetBundleName = m_currentSelectedCountryMaster.GetAssetBundleName(true);
			asyncLoad.SetPrefabName = m_currentSelectedCountryMaster.GetPrefabPath(true);
			asyncLoad.originalPosition = true;
			// Secret countries load under their own parent transform.
			if ( m_currentSelectedCountryMaster.IsSecret() == false ) {
				asyncLoad.parent = m_flagParent;
			} else {
				asyncLoad.parent = m_flagSecretParent;
			}
			AssetBundlesStorehouse.GetInstance.LoadAndGetGameObjectAsync( asyncLoad, true );
		}
		/// <summary>
		/// Looks up the loaded object by the prefab path of the master selected most recently, then
		/// zeroes its local position and sets unit scale; TryGetValue leaves the object null when
		/// the key is absent.
		/// </summary>
		private void LoadedCountoryIcon(Dictionary<string, GameObject> gameObjects)
		{
			GameObject countoryIconGameObject;
			string key = m_currentSelectedCountryMaster.GetPrefabPath(true);
			gameObjects.TryGetValue(key, out countoryIconGameObject);
			SetLocalPosition ( countoryIconGameObject, Vector3.zero );
			SetLocalScale( countoryIconGameObject, Vector3.one );			
		}

		/// <summary>
		/// Unlike the country handler, it records the code and re-evaluates OK before requesting
		/// the icon.
		/// </summary>
		public void OnValueChangedConstellation( int value )
		{
			if( value >= m_constellationMasters.Count || value < 0 )
			{
				return ;
			}

			ConstellationMasterVO master = m_constellationMasters[value];
			if ( master == null ) {
				return;
			}
			m_userInfo.constellation = master.GetCode();
			CheckAndEnabledButton();
			SetConstellationIcon( master );
		}

		/// <summary>
		/// Clears the previous icon, remembers the master for the load callback, and loads the
		/// prefab under the constellation parent.
		/// </summary>
		private void SetConstellationIcon( ConstellationMasterVO master )
		{
			// 一旦消しましょう
			UnityUtils.RemoveAllChildren ( m_constellationParent );
			
			m_currentSelectedConstellationMaster = master;
			AssetBundlesStorehouse.AsyncLoad asyncLoad = new AssetBundlesStorehouse.AsyncLoad();
			asyncLoad.callback = LoadedConstellationIcon;
			asyncLoad.assetBundleName = m_currentSelectedConstellationMaster.GetAssetBundleName(true);
			asyncLoad.SetPrefabName = m_currentSelectedConstellationMaster.GetPrefabPath(true);
			asyncLoad.originalPosition = true;
			asyncLoad.parent = m_constellationParent;
			AssetBundlesStorehouse.GetInstance.LoadAndGetGameObjectAsync( asyncLoad, true );
		}
		/// <summary>
		/// Same key lookup as the flag callback, but only the local position is reset.
		/// </summary>
		private void LoadedConstellationIcon(Dictionary<string, GameObject> gameObjects)
		{
			GameObject constellationIconGameObject;
			string key = m_currentSelectedConstellationMaster.GetPrefabPath(true);
			gameObjects.TryGetValue(key, out constellationIconGameObject);		
			SetLocalPosition ( constellationIconGameObject, Vector3.zero );	
		}

		/// <summary>
		/// Maps the animal dropdown index to its master, records its code, re-evaluates OK and
		/// reloads the icon.
		/// </summary>
		public void OnValueChangedFavoriteAnimal( int value )
		{
			if( value >= m_favoriteAnimals.Count || value < 0 )
			{
				return ;
			}

			FavoriteAnimalMasterVO master = m_favoriteAnimals[value];
			if ( master == null ) {
				return;
			}
			m_userInfo.favorite_animal = master.GetCode();
			CheckAndEnabledButton();
			SetAnimalIcon( master );
		}

		/// <summary>
		/// Same load pattern as the constellation icon, under the animal parent.
		/// </summary>
		private void SetAnimalIcon( FavoriteAnimalMasterVO master )
		{
			UnityUtils.RemoveAllChildren ( m_animalParent );
			
			m_currentSelectedAnimalMaster = master;
			AssetBundlesStorehouse.AsyncLoad asyncLoad = new AssetBundlesStorehouse.AsyncLoad();
			asyncLoad.callback = LoadedAnimalIcon;
			asyncLoad.assetBundleName = m_currentSelectedAnimalMaster.GetAssetBundleName(true);
			asyncLoad.SetPrefabName = m_currentSelectedAnimalMaster.GetPrefabPath(true);
			asyncLoad.originalPosition = true;
			asyncLoad.parent = m_animalParent;
			AssetBundlesStorehouse.GetInstance.LoadAndGetGameObjectAsync( asyncLoad, true );
		}
		private void LoadedAnimalIcon(Dictionary<string, GameObject> gameObjects)
		{
			GameObject animalIconGameObject;
			string key = m_currentSelectedAnimalMaster.GetPrefabPath(true);
			gameObjects.TryGetValue(key, out animalIconGameObject);		
			SetLocalPosition ( animalIconGameObject, Vector3.zero );	
		}

		/// <summary>
		/// Maps the food dropdown index to its master, records its code, re-evaluates OK and
		/// reloads the icon.
		/// </summary>
		public void OnValueChangedFavoriteFood( int value )
		{
			if( value >= m_favoriteFoods.Count || value < 0 )
			{
				return ;
			}

			FavoriteFoodMasterVO master = m_favoriteFoods[value];
			if ( master == null ) {
				return;
			}
			m_userInfo.favorite_food = master.GetCode();
			CheckAndEnabledButton();
			SetFoodIcon( master );
		}


		/// <summary>
		/// Same load pattern as the constellation icon, under the food parent.
		/// </summary>
		private void SetFoodIcon( FavoriteFoodMasterVO master )
		{
			UnityUtils.RemoveAllChildren ( m_foodParent );
			
			m_currentSelectedFoodMaster = master;
			AssetBundlesStorehouse.AsyncLoad asyncLoad = new AssetBundlesStorehouse.AsyncLoad();
			asyncLoad.callback = LoadedFoodIcon;
			asyncLoad.assetBundleName = m_currentSelectedFoodMaster.GetAssetBundleName(true);
			asyncLoad.SetPrefabName = m_currentSelectedFoodMaster.GetPrefabPath(true);
			asyncLoad.originalPosition = true;
			asyncLoad.parent = m_foodParent;
			AssetBundlesStorehouse.GetInstance.LoadAndGetGameObjectAsync( asyncLoad, true );
		}
		private void LoadedFoodIcon(Dictionary<string, GameObject> gameObjects)
		{
			GameObject foodIconGameObject;
			string key = m_currentSelectedFoodMaster.GetPrefabPath(true);
			gameObjects.TryGetValue(key, out foodIconGameObject);		
			SetLocalPosition ( foodIconGameObject, Vector3.zero );	
		}


		/// <summary>
		/// Language has no icon; the index maps to a code through m_languageCodes.
		/// </summary>
		public void OnValueChangedLanguage( int value )
		{
			if( value >= m_languageCodes.Count || value < 0 )
			{
				return ;
			}

			m_userInfo.language = m_languageCodes[ value ] ;
			CheckAndEnabledButton();
		}

		public void SetOnPushOkButton( System.Action<Game.VO.UserVO.Info> callback )
		{
			m_onPushOkButton = callback;
		}

		/// <summary>
		/// Without defaults, OK depends only on a non-empty name. With defaults, an empty name
		/// disables OK; otherwise OK is enabled as soon as any field differs from its default. For
		/// example, changing only the food from 3 to 4 enables it.
		/// </summary>
		private void CheckAndEnabledButton()
		{
			if( m_existDefaultValue == false )
			{
				m_okButton.interactable = !string.IsNullOrEmpty( m_userInfo.name );
				return ;
			}

			if( string.IsNullOrEmpty( m_userInfo.name ) )
			{
				SetInteractable ( m_okButton, false );
				return ;
			}

			if( m_userInfo.name != m_defaultName )
			{
				SetInteractable ( m_okButton, true );
				return ;
			}

			if( m_userInfo.country != m_defaultCountry )
			{
				SetInteractable ( m_okButton, true );
				return ;
			}

			if ( m_userInfo.language != m_defaultLanguage )
			{
				SetInteractable ( m_okButton, true );
				return ;
			}

			if ( m_userInfo.constellation != m_defaultConstellations )
			{
				SetInteractable ( m_okButton, true );
				return ;
			}

			if ( m_userInfo.favorite_animal != m_defalutFavoriteAnimal )
			{
				SetInteractable ( m_okButton, true );
				return ;
			}

			if ( m_userInfo.favorite_food != m_defalutFavoriteFood )
			{
				SetInteractable ( m_okButton, true );
				return ;
			}

			// Every field equals its default, so there is nothing to submit.
			SetInteractable ( m_okButton, false );

		}
	}
}
