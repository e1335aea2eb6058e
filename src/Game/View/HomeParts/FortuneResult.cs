/*
 * Shows the fortune result popup. Open fills the lucky food text, loads the lucky food image,
 * places one rank icon per rank level and places full or half icons for the love, money and health
 * rates. It then starts coroutines that make the icon parents visible. SetFortune must be called
 * before Open. The share button saves a screenshot and hands it to the listener registered under
 * SHARE_HANDLE. The login bonus button closes the popup and passes on the stored callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Common = Game.Common;
using Core;
using Game.Assets;
using Game.Common;
using Game.Lib;
using Game.Model;
using Game.View.HomeParts;
using UnityEngine.UI;

namespace Game.View.HomeParts
{
	public class FortuneResult : BasePopup
	{
	#region Properties

		private static readonly string PREFAB_NAME = "Prefab/Fortune/FortuneResult";

		/// <summary>
		/// 共有.
		/// </summary>
		public static readonly string SHARE_HANDLE = "share";

		[SerializeField]
		private Text m_userInfo;

		[SerializeField]
		private WWWImage m_itemImage;

		[SerializeField]
		private Text m_foodText;

		[SerializeField]
		private Text m_buttonText;

		[SerializeField]
		private Transform[] m_rankIcons;

		[SerializeField]
		private Transform[] m_loveFortuneIcons;

		[SerializeField]
		private Transform[] m_moneyFortuneIcons;

		[SerializeField]
		private Transform[] m_healthFortuneIcons;

		[SerializeField]
		private Button m_shareButton;

		private VO.FortuneVO m_fortuneVO;

		private VO.UserVO m_userVO;

		private Callback m_onLoginBonus;

		/// <summary>
		/// アイコンの係数.
		/// </summary>
		private static readonly int ICON_RATE = 2;

		/// <summary>
		/// 半分のアイコンの係数.
		/// </summary>
		private static readonly int HALF_ICON_RATE = (int)(ICON_RATE * 0.5f);

	#endregion	// Properties

	#region Methods

		/// <summary>
		/// Prefabからインスタンス化.
		/// </summary>
		public static GameObject Build()
		{
			return BasePopup.Build( FortuneResult.PREFAB_NAME );
		}

		/// <summary>
		/// プレハブをキャッシュ化.
		/// </summary>
		public static void PreBuild()
		{
			BasePopup.Cache( FortuneResult.PREFAB_NAME );
		}

		/// <summary>
		/// Initialize.
		/// </summary>
		protected override void Initialize()
		{
			
		}

		/// <summary>
		/// リスナーのセット.
		/// </summary>
		protected override void OnSetListeners()
		{
			// クリックイベント.
			SetButtonListener( m_shareButton, OnShare );
		}

		/// <summary>
		/// 共有クリック処理.
		/// </summary>
		private void OnShare()
		{
			SoundManager.getInstance.PlaySe( SoundManager.Se.Tap );
			// The screenshot is saved to the game's screenshot path, and the share listener is
			// passed as the follow-up.
			CaptureScreenshot( GameUtils.GetScreenShotPath(), GetListener( SHARE_HANDLE ) );
		}

		/// <summary>
		/// 占いデータをセット.
		/// </summary>
		public void SetFortune( VO.FortuneVO value )
		{
			m_fortuneVO = value;
		}

		/// <summary>
		/// ユーザー情報をセット.
		/// </summary>
		public void SetUser( VO.UserVO user )
		{
			m_userVO = user;
		}

		public void SetOnLoginBonus( Callback value )
		{
			m_onLoginBonus = value;
		}

		/// <summary>
		/// おみくじ結果画面を開く.
		/// </summary>
		public void Open()
		{
			SetTexts();
			SetImages();
			StartAnimations();
		}

		/// <summary>
		/// Text情報の設定.
		/// </summary>
		private void SetTexts()
		{
			// Only the texts are guarded. SetImages has no null check, so a fortune VO must be set
			// before Open.
			if ( m_fortuneVO == null || m_userVO == null ) { return; }

			SetText( m_foodText, m_fortuneVO.GetLuckyFoodName() );
		}

		/// <summary>
		/// image情報の設定.
		/// </summary>
		private void SetImages()
		{
			m_itemImage.SetImageUrl( m_fortuneVO.GetLuckyFoodImage() );

			// A single rank icon prefab, chosen by the rank number, is reused for every filled
			// slot.
			GameObject prefab = AssetBundlesStorehouse.GetInstance.GetPrefab( GetFortunePrefabPath( m_fortuneVO.GetFortuneRank() ) );

			int i = 1;
			foreach ( Transform transform in m_rankIcons )
			{
				bool isActive = false;
				// The first rank parents each get one icon and the rest are skipped. For example,
				// rank 3 with five parents fills parents 1 to 3.
				if ( i <= m_fortuneVO.GetFortuneRank() )
				{
					isActive = true;
				}

				if ( ! isActive )
				{
					continue;
				}

				GameObject instantiatePrefab = GameObject.Instantiate( prefab, Vector3.zero, Quaternion.identity ) as GameObject;
				instantiatePrefab.transform.SetParent( transform, false );
				i++;
			}

			SetLoveFortuneImage();
			SetMoneyFortuneImage();
			SetHealthFortuneImage();
			// These coroutines start here, before Open calls StartAnimations.
			StartAnimation();
		}

		private void SetFortuneImage()
		{
			GameObject prefab = AssetBundlesStorehouse.GetInstance.GetPrefab( GetFortunePrefabPath( m_fortuneVO.GetFortuneRank() ) );

			int i = 1;
			foreach ( Transform transform in m_rankIcons )
			{
				if ( i > m_fortuneVO.GetFortuneRank() )
				{
					continue;
				}

				GameObject instantiatePrefab = GameObject.Instantiate( prefab, Vector3.zero, Quaternion.identity ) as GameObject;
				instantiatePrefab.transform.SetParent( transform, false );
				transform.gameObject.SetActive( false );
				i++;
			}
		}

		private void SetLoveFortuneImage()
		{
			GameObject prefab = AssetBundlesStorehouse.GetInstance.GetPrefab( GetLoveFortunePrefabPath( 0 ) );
			GameObject prefabHalf = AssetBundlesStorehouse.GetInstance.GetPrefab( GetLoveFortunePrefabPath( 1 ) );
			SetFortuneImages( m_fortuneVO.GetLoveFortuneRate(), m_loveFortuneIcons, prefab, prefabHalf );
		}

		private void SetMoneyFortuneImage()
		{
			GameObject prefab = AssetBundlesStorehouse.GetInstance.GetPrefab( GetMoneyFortunePrefabPath( 0 ) );
			GameObject prefabHalf = AssetBundlesStorehouse.GetInstance.GetPrefab( GetMoneyFortunePrefabPath( 1 ) );
			SetFortuneImages( m_fortuneVO.GetMoneyFortuneRate(), m_moneyFortuneIcons, prefab, prefabHalf );
		}

		private void SetHealthFortuneImage()
		{
			GameObject prefab = AssetBundlesStorehouse.GetInstance.GetPrefab( GetHealthFortunePrefabPath( 0 ) );
			GameObject prefabHalf = AssetBundlesStorehouse.GetInstance.GetPrefab( GetHealthFortunePrefabPath( 1 ) );
			SetFortuneImages( m_fortuneVO.GetHealthFortuneRate(), m_healthFortuneIcons, prefab, prefabHalf );
		}

		private void SetFortuneImages( int rate, Transform[] parents, GameObject prefab, GameObject prefabHalf )
		{
			// A missing parent array or either missing prefab skips that category entirely.
			if ( parents == null ) { return; }

			if ( prefab == null )
			{
				return;
			}

			if ( prefabHalf == null )
			{
				return;
			}

			int i = 0;
			foreach ( Transform transform in parents )
			{
				// Icons are filled while rate is greater than 2*i. For example, rate 5 gives full
				// icons at i=0 and i=1, and a half icon at i=2 (5 <= 4+1). Rate 0 gives no
				// icon, since 0 <= 0.
				if ( rate <= FortuneResult.ICON_RATE * i )
				{
					break;
				}

				GameObject instantiatePrefab = null;
				// A slot gets the half icon when the rate falls in the range (2i, 2i+1]; otherwise
				// it gets the full icon.
				if ( rate <= FortuneResult.ICON_RATE * i + FortuneResult.HALF_ICON_RATE )
				{
					instantiatePrefab = GameObject.Instantiate( prefabHalf, Vector3.zero, Quaternion.identity ) as GameObject;
				}
				else
				{
					instantiatePrefab = GameObject.Instantiate( prefab, Vector3.zero, Quaternion.identity ) as GameObject;
				}
				instantiatePrefab.transform.SetParent( transform, false );
				// Filled parents are hidden so that UpdateAnimation can reveal them afterwards.
				transform.gameObject.SetActive( false );
				i++;
			}
		}

		private void StartAnimation()
		{
			StartCoroutine( UpdateAnimation( m_rankIcons ) );
			StartCoroutine( UpdateAnimation( m_loveFortuneIcons ) );
			StartCoroutine( UpdateAnimation( m_moneyFortuneIcons ) );
			StartCoroutine( UpdateAnimation( m_healthFortuneIcons ) );
			
		}

		private IEnumerator UpdateAnimation( Transform[] parents, float delay = 0f )
		{
			// With the default delay of 0, every parent is activated in the same frame. This
			// includes parents that were never filled or hidden.
			foreach ( Transform parent in parents )
			{
				parent.gameObject.SetActive( true );

				if ( delay > 0f )
				{
					yield return new WaitForSeconds( delay );
				}
			}
		}

		/// <summary>
		/// ログインボーナスをタップした時.
		/// </summary>
		public void OnLoginBonus()
		{
			// The login bonus callback is handed to Close, and the tap sound plays after Close is
			// requested.
			Close( m_onLoginBonus, false, false );
			SoundManager.getInstance.PlaySe( SoundManager.Se.Tap );
		}

		public void OnSNS()
		{
		}

		public void SetButtonText( string str )
		{
			// A null or empty string keeps the current button label.
			if ( string.IsNullOrEmpty( str ) )
			{
				return;
			}

			Utils.SetText( m_buttonText, str );
		}

		private string GetFortunePrefabPath( int fortuneRank )
		{
			return "Prefab/Fortune/Fortune_Icon_" + Utils.ZeroPadding( fortuneRank, 2 );
		}

		private string GetLoveFortunePrefabPath( int type )
		{
			// Type 0 is the full icon and type 1 the half icon, as the Set...FortuneImage methods
			// use them.
			return "Prefab/Fortune/Love_Fortune_Icon_" + Utils.ZeroPadding( type, 2 );
		}

		private string GetMoneyFortunePrefabPath( int type )
		{
			return "Prefab/Fortune/Money_Fortune_Icon_" + Utils.ZeroPadding( type, 2 );
		}

		private string GetHealthFortunePrefabPath( int type )
		{
			return "Prefab/Fortune/Health_Fortune_Icon_" + Utils.ZeroPadding( type, 2 );
		}

	#endregion	// Methods
	}
}
