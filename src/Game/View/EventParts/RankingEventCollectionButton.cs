/*
 * Shows progress in collecting one event item toward tiered medal rewards: a count text, up to
 * three stars, and the medal icon for the current tier. Open displays the baseline, which is the
 * mission's collected count minus the items counted in the cooking record. PlayAnimation then
 * counts up from that baseline one item per frame. During the count, m_onGetMedal fires at each
 * tier threshold, and m_finishedGetMedalAnimation fires at the end. The mission and the callbacks
 * must be set before Open and PlayAnimation.
 */
using UnityEngine;
using Core;
using Game.Common;
using System;
using UnityEngine.UI;
using System.Collections.Generic;
using Game.Assets;
using System.Collections;
using Game.VO;

namespace Game.View.EventParts
{
	/**
	 *ランキングイベントのメーダルコレクションボタン.
	 */
	public class RankingEventCollectionButton : MyMonoBehaviour
	{
		// 昇進のアニメーション.
		[SerializeField] private GameObject m_upAnimation;
		// コンプリートした時のアイコン.
		[SerializeField] private GameObject m_completeIcon;
		// 収集数の文字.
		[SerializeField] private Text m_numText;
		// 星.
		[SerializeField] private GameObject[] m_stars;
		// アイコンの親.
		[SerializeField] private Transform m_iconParent;
		// 情報.
		private RankingEventMissionVO m_mission;
		// 現在の報酬マスター情報.
		private CollectRewardMasterVO m_currentRewordMaster;
		// クッキングレコード情報.
		private CookingRecordVO m_cookingRecord;
		// メダルを取得した時のコールバック.
		private Action<CollectRewardMasterVO> m_onGetMedal;
		// メダル取得アニメーションが終了した時のコールバック.
		private Callback m_finishedGetMedalAnimation;

		/**
		 * 情報をセットする.
		 */
		public	void	SetMissionVO(RankingEventMissionVO v) { m_mission = v; }

		/**
		 * クッキングレコードをセットする.
		 */
		public	void	SetCookingRecord(CookingRecordVO v) { m_cookingRecord = v; }
		
		/**
		 * メダルを取得した時のコールバック.
		 */
		public	void	SetOnGetMedal(Action<CollectRewardMasterVO> v) { m_onGetMedal = v;}
		
		/**
		 * メダル取得アニメーション終了時のコールバック.
		 */
		public	void	SetFinishedGetMedalAnimation(Callback v) { m_finishedGetMedalAnimation = v;}
		
		/**
		 * 開く.
		 */
		public	void	Open()
		{
			// 収集数を計算する.
			int collectNum = 0;
			// Without a record, the full mission count is shown and no count-up takes place.
			if (m_cookingRecord == null) {
				m_currentRewordMaster = m_mission.GetCurrentCollectRewardMasterVO();
			} else {
				collectNum = m_cookingRecord.GetItemCount(m_mission.GetCollectItemMaster());
				// Example: a mission count of 12 and 5 recorded items give a baseline of 7, and
				// the reward master is taken for 7.
				m_currentRewordMaster = m_mission.GetCurrentCollectRewardMasterVO(m_mission.GetCollectItemCount() - collectNum);
			}
			
			// テキストをセットする.
			SetTexts();
			
			// スターの数をセットする.
			SetStarts(m_mission.GetCollectItemCount() - collectNum);

			// メダルのアイコンをセットする.
			LoadMedalIcon();
		}
		
		/**
		 * テキストをセットする.
		 */
		private	void	SetTexts()
		{
			// 収集数を計算する.
			int collectNum = 0;
			// Recomputes the same baseline as Open, so the text matches the stars.
			if (m_cookingRecord != null) {
				collectNum = m_cookingRecord.GetItemCount(m_mission.GetCollectItemMaster());
			}
			
			// テキストをセットする.
			SetText(m_numText, (m_mission.GetCollectItemCount() - collectNum) + "/" + m_mission.GetCurrentCollectRewardMasterVO(m_mission.GetCollectItemCount() - collectNum).GetCollectItemCount());
		}
		
		/**
		 * アニメーションを再生する.
		 */
		public	void	PlayAnimation()
		{
			if (m_cookingRecord == null) {
				return;
			}
			// Waits 0.5 s before starting the count-up coroutine.
			DelayAndRun(0.5f, () => StartCoroutine(CountupAnimation()));
		}
		
		/**
		 * カウントアップアニメーションの準備.
		 */
		private	IEnumerator	CountupAnimation()
		{
			// 追加分.
			int addCount = m_cookingRecord.GetItemCount(m_mission.GetCollectItemMaster());
			
			// すでにコンプリートしていたら飛ばす.
			if (m_mission.GetStarNum(m_mission.GetCollectItemCount() - addCount) >= 3) {
				// If the baseline already has three or more stars, there is no count-up, but the
				// finished callback still fires.
				SafePerform(m_finishedGetMedalAnimation);
				yield break;
			}
		
			// 追加数が0だったら追加アニメーションはできない.
			if (addCount <= 0) {
				SafePerform(m_finishedGetMedalAnimation);
				yield break;
			}
			
			// 昇進のアニメーションを再生する.
			SetActive(m_upAnimation, true);
			
			while (true) {
				// The decrement comes first, so the first frame shows baseline + 1. Example: 12 in
				// total with 5 added shows 8, 9, 10, 11, 12.
				addCount--;
				
				// 表示用の数.
				int viewNum = m_mission.GetCollectItemCount() - addCount;
				
				// 表示用のマスター.
				CollectRewardMasterVO master = m_mission.GetCurrentCollectRewardMasterVO(viewNum);
				
				// 文字数の変更.
				SetText(m_numText, viewNum + "/" + master.GetCollectItemCount());
				
				// 完了したかチェック.
				if (viewNum >= m_currentRewordMaster.GetCollectItemCount()) {
					// Example: a tier needing 10 fires when 10 is shown, then the next tier is
					// fetched; a null tier ends the loop even if items remain.
					SafePerform(m_onGetMedal, m_currentRewordMaster);
					
					// 次の報酬マスターを取得.
					m_currentRewordMaster = m_mission.GetCurrentCollectRewardMasterVO(viewNum, false);
					if (m_currentRewordMaster == null) {
						// アニメーションを消す.
						SetActive(m_upAnimation, false);
						
						// 星をセットする.
						SetStarts(viewNum, true);
						
						break;
					} else {
						LoadMedalIcon();
						
						// スターの数をセットする.
						SetStarts(viewNum, true);

						// Pauses 0.2 s after a new tier's icon and stars are shown.
						yield return new WaitForSeconds(0.2f);
					}
				}
				
				// 終了.
				if (addCount <= 0) {
					break;
				}
				
				// Advances one item per frame.
				yield return null;
			}
			
			SafePerform(m_finishedGetMedalAnimation);
		}
		
		/**
		 * スターの数をセットする.
		 */
		private	void	SetStarts(int collectNum, bool isAnimation = false)
		{
			// スターの数を取得する.
			int starNum = m_mission.GetStarNum(collectNum);
			
			int count = 0;
			foreach (GameObject s in m_stars) {
				// Activates the first starNum stars and never deactivates any; with isAnimation,
				// only stars that were inactive get their Animation enabled, so only newly lit
				// stars animate.
				if (starNum <= count) {
					break;
				}
				
				if (isAnimation) {
					if (s.activeSelf == false) {
						Animation ani = s.GetComponent<Animation>();
						if (ani != null) {
							ani.enabled = true;
						}
					}
				}
				
				SetActive(s, true);
				count++;
			}
			
			// At three or more stars, the count text is hidden and the complete icon is shown.
			if (starNum >= 3) {
				// 数を非表示.
				SetEnable(m_numText, false);
				// コンプリートアイコンを表示する.
				SetActive(m_completeIcon, true);
			}
		}
		
		/**
		 * メダルのアイコンをセットする.
		 */
		private	void	LoadMedalIcon()
		{
			UnityUtils.RemoveAllChildren(m_iconParent);

			// With no current tier, the icon area is left empty.
			if (m_currentRewordMaster == null) {
				return;
			}
			
			AssetBundlesStorehouse.AsyncLoad  loadParam = new AssetBundlesStorehouse.AsyncLoad();
			loadParam.callback  		= LoadedMedalIcon;
			loadParam.assetBundleName	= m_currentRewordMaster.GetMedalAssetBundleName();
			loadParam.SetPrefabName		= m_currentRewordMaster.GetMedalPrefabPath();
			loadParam.originalPosition  = true;
			loadParam.parent 			= m_iconParent;
			
			AssetBundlesStorehouse.GetInstance.LoadAndGetGameObjectAsync(loadParam);
		}
		
		/**
		 * メダルのアイコンを読み込んだ時の処理.
		 */
		private	void	LoadedMedalIcon(Dictionary<string, GameObject> gameObjects)
		{
			// The tier can become null during the count-up, so the callback checks again before
			// placing the icon.
			if (m_currentRewordMaster == null) {
				return;
			}
			GameObject tmpGameObject;
			string prefabName = m_currentRewordMaster.GetMedalPrefabPath();
			gameObjects.TryGetValue(prefabName, out tmpGameObject);
			SetLocalPosition(tmpGameObject, Vector3.zero);
		}
	}
}
