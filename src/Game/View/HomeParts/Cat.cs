/*
 * Loads a cat model from an asset bundle, keeps it hidden until it is loaded, and for a cat marked
 * new, holds it back until Appear is called. SetCat starts the asynchronous load. LoadedGameObject
 * stores the body, hides it, and either shows it at once or builds hidden appear effects. Update
 * waits until both loading and Appear have happened, then turns the effects on and reveals the
 * body a moment later. Update does this only once; m_isLoaded, m_isAppear and m_isAppeared are the
 * flags that set the order.
 */
using Core;
using Game.Assets;
using Game.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Game.View.HomeParts
{
	/// <summary>
	/// 猫.
	/// </summary>
	public class Cat : MyMonoBehaviour
	{
	#region Properties

		private VO.CatVO m_cat;
		private GameObject m_catPrefab;
		
		/// <summary>
		/// Set by Appear. Update checks it only after loading has finished, so Appear may be called
		/// either before or after the asynchronous load completes.
		/// </summary>
		private bool m_isAppear = false;

		// 出現済み.
		private bool m_isAppeared = false;

		// 読み込み済み.
		private bool m_isLoaded = false;

		// 出現エフェクトの親.
		private List<Transform> m_effectParents = new List<Transform>();

		// 出現エフェクトのプレハブ.
		private List<GameObject> m_effectPrefabs = new List<GameObject>();

	#endregion	// Properties

	#region Methods

		// Update.
		private void Update()
		{
			if ( ! m_isLoaded )
			{
				return;
			}

			if ( m_isAppeared )
			{
				return;
			}

			if ( m_isAppear )
			{
				foreach ( var e in m_effectPrefabs )
				{
					SetActive( e, true );
				}

				// The effects switch on at once and the body follows 0.2 seconds later. Setting
				// m_isAppeared just after this makes the branch run only once.
				DelayAndRun( 0.2f, OnShowCat );

				m_isAppeared = true;
			}
		}

		/// <summary>
		/// 猫をセット.
		/// </summary>
		public void SetCat( VO.CatVO value )
		{
			// A null value returns here, so nothing is loaded. m_isLoaded then stays false and
			// Update never shows anything.
			m_cat = value; if ( m_cat == null ) { return; }

			// アセットバンドルから読み込み、表示.
			AssetBundlesStorehouse.AsyncLoad asyncLoad = new AssetBundlesStorehouse.AsyncLoad( LoadedGameObject, m_cat.GetAssetBundleName(), m_cat.GetPrefabPath() );
			asyncLoad.originalPosition = true;
			asyncLoad.SetParent( gameObject );
			AssetBundlesStorehouse.GetInstance.LoadAndGetGameObjectAsync( asyncLoad, m_cat.IsStreaming() );
		}

		/// <summary>
		/// GameObjectが読み込まれた.
		/// </summary>
		private void LoadedGameObject( Dictionary<string, GameObject> gameObjects )
		{
			// 本体を記録したら、一時非表示にする.
			gameObjects.TryGetValue( m_cat.GetPrefabPath(), out m_catPrefab );
			// The body is hidden first. A new cat stays hidden until Update reveals it after
			// Appear; any other cat is shown again straight away.
			SetActive( m_catPrefab, false );

			if ( m_cat.IsNew() )
			{
				SetAppearEffect();
			}
			else
			{
				SetActive( m_catPrefab, true );
			}

			m_isLoaded = true;
		}

		/// <summary>
		/// 出現.
		/// </summary>
		public void Appear( Callback callback )
		{
			if ( m_isAppear )
			{
				return;
			}

			m_isAppear = true;

			// The callback runs at once, before Update has shown the cat.
			MyMonoBehaviour.SafePerform( callback );
		}

		/// <summary>
		/// 出現エフェクトのセット.
		/// </summary>
		private void SetAppearEffect()
		{
			if ( m_catPrefab == null ) { return; }

			// 親要素にObjectが指定された場合は、その子要素にエフェクトを配置.
			int cnt = 1;
			// Collects children named Effect_ followed by the zero-padded counter, counting up
			// from 1. The search stops at the first number with no matching child, so a gap ends
			// it.
			while ( true )
			{
				Transform findPrefab = m_catPrefab.transform.FindChild( "Effect_" + Utils.ZeroPadding( cnt, 2 ) );
				if ( findPrefab == null )
				{
					break;
				}
				m_effectParents.Add( findPrefab );
				cnt++;
			}

			// 親要素が無い場合は、元からキャラクターの座標にエフェクトを出す.
			if ( m_effectParents.Count <= 0 )
			{
				// With no Effect_ children, a single effect is placed at the cat body's local
				// position.
				GameObject prefab = CreatePrefab( "Prefab/Home/Effect/GetCatEffect", false );
				if ( prefab == null ) { return; }

				prefab.transform.localPosition = m_catPrefab.transform.localPosition;
				m_effectPrefabs.Add( prefab );
				SetActive( prefab, false );
			}
			// 親要素からエフェクトを作成.
			else
			{
				foreach ( Transform t in m_effectParents )
				{
					GameObject prefab = SetPrefab( "Prefab/Home/Effect/GetCatEffect", t, false );
					// If one effect fails to create, the method returns and keeps only the effects
					// built before it.
					if ( prefab == null ) { return; }

					m_effectPrefabs.Add( prefab );
					SetActive( prefab, false );
				}
			}
		}

		/// <summary>
		/// 猫の表示.
		/// </summary>
		private void OnShowCat()
		{
			SetActive( m_catPrefab, true );
		}

	#endregion	// Methods
	}
}
