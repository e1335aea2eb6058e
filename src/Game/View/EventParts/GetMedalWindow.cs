/*
 * Shows earned reward medals one at a time from a list of reward masters. Open calls Reset, which
 * takes the first master, loads its medal icon asynchronously and sets the description. OK enables
 * the window animation. When the close animation finishes, the next reward is shown through Reset,
 * or the window closes once the list is empty. SetRewordMasters must be called before Open, and
 * the list it receives is consumed.
 */
using UnityEngine;
using System.Collections.Generic;
using Core;
using UnityEngine.UI;
using Game.Common;
using Game.Assets;
using Game.VO;

namespace Game.View.EventParts
{
	/**
	 * 報酬獲得完了画面.
	 */
	public class GetMedalWindow : BasePopup
	{
		// メダルの親.
		[SerializeField] private Transform m_medalParent;
		// 説明.
		[SerializeField] private LocalizeText m_description;

		// 報酬のマスターデータ.
		private List<CollectRewardMasterVO> m_rewordMasters;
		// 現在の対象.
		private CollectRewardMasterVO m_currentTarget;
		
		// 生成.
		public static GameObject Build()
		{
			return Build ( "Prefab/RankingEvent/GetMedalWindow" );
		}

		/**
		 * 報酬のマスターデータをセットする.
		 */
		public	void	SetRewordMasters(List<CollectRewardMasterVO> v) { m_rewordMasters = v; }
		
		/**
		 * 開く.
		 */
		public	void	Open()
		{
			Reset();
		}
		
		/**
		 * リセットする.
		 */
		private	void	Reset()
		{
			// The object is deactivated and reactivated around enabling the window animation;
			// Reset runs for the first open and again for each remaining reward.
			SetActive(gameObject, false);
			m_windowAnimation.enabled = true;
			SetActive(gameObject, true);
			
			// 現在の対象を取得する.
			SetCurrentRewordMaster();
			
			// メダルのアイコンをセットする.
			LoadMedalIcon();
			
			// テキストをセットする.
			SetTexts();
		}
		
		/**
		 * 現在の報酬を取得する.
		 */
		private	void	SetCurrentRewordMaster()
		{
			// An empty list destroys the window.
			if (m_rewordMasters.Count <= 0) {
				Destroy(gameObject);
				return;
			}
			
			// Takes the head of the list passed to SetRewordMasters, which removes it from the
			// caller's list as well.
			m_currentTarget = m_rewordMasters[0];
			m_rewordMasters.RemoveAt(0);
		}
		
		/**
		 * OKボタンを押した時の処理.
		 */
		public void OnOk()
		{
			PlaySe ( SoundManager.Se.Cancel );
			
			// Without a window animation, the window moves straight to the next reward or closes.
			if (m_windowAnimation == null) {
				OnClose();
				return;
			}
			
			m_windowAnimation.enabled = true;
		}
		
		/**
		 * メダルのアイコンをセットする.
		 */
		private	void	LoadMedalIcon()
		{
			UnityUtils.RemoveAllChildren(m_medalParent);
			
			AssetBundlesStorehouse.AsyncLoad  loadParam = new AssetBundlesStorehouse.AsyncLoad();
			loadParam.callback  		= LoadedMedalIcon;
			loadParam.assetBundleName	= m_currentTarget.GetMedalAssetBundleName();
			loadParam.SetPrefabName		= m_currentTarget.GetMedalPrefabPath();
			loadParam.originalPosition  = true;
			loadParam.parent 			= m_medalParent;
			
			// The icon is placed later, in LoadedMedalIcon, once loading completes.
			AssetBundlesStorehouse.GetInstance.LoadAndGetGameObjectAsync(loadParam);
		}
		
		/**
		 * メダルのアイコンを読み込んだ時の処理.
		 */
		private	void	LoadedMedalIcon(Dictionary<string, GameObject> gameObjects)
		{
			GameObject tmpGameObject;
			string prefabName = m_currentTarget.GetMedalPrefabPath();
			// Results are keyed by prefab path; a missing key leaves null to be passed on.
			gameObjects.TryGetValue(prefabName, out tmpGameObject);
			SetLocalPosition(tmpGameObject, Vector3.zero);
			SetLocalScale(tmpGameObject, Vector3.one);
		}
		
		/**
		 * テキストをセットする.
		 */
		private	void	SetTexts()
		{
			SetText(m_description, "EVENT_31_TASSEIHOSHUOKAKUTOKUSHIMASHITA");
		}
		
		
		
		/**
		 * アニメーションが終了した時の処理.
		 */
		protected	override	void	FinishedOpenAnimation()
		{
			if (m_windowAnimation == null) {
				return;
			}
			
			m_windowAnimation.Stop();
			m_windowAnimation.enabled = false;
		}
		
		/**
		 * アニメーションが於終了した時の処理.
		 */
		protected	override	void	FinishedCloseAnimation()
		{
			OnClose();
		}
		
		/**
		 * すべて終了した時の処理.
		 */
		private	void OnClose()
		{
			// Example: with three rewards, Open shows the first and leaves 2, each close shows the
			// next, and after the third close the count is 0 and the window closes.
			if (m_rewordMasters.Count <= 0) {
				Close(true);
			} else {
				Reset();
			}
		}
	}
}
