/*
 * Shows one mission reward. SetCollectRewardMaster stores the reward, writes the collect-item
 * count into m_numberText and starts an asynchronous load of the medal prefab under m_icon. When
 * the load finishes, LoadedMedalIcon finds the instance and resets its local position to zero.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Game.VO;
using Game.Assets;
using Core;

namespace Game.View.EventParts
{
	/// <summary>
	/// 新ランキングイベント ミッション報酬
	/// </summary>
	public class RankingEventMissionReward : Game.Common.MyMonoBehaviour
	{

		[SerializeField] private Text m_numberText;
		[SerializeField] private GameObject m_icon;

		private CollectRewardMasterVO m_collectRewardMaster;


		/// <summary>
		/// 新ランキングイベント ミッション報酬
		/// </summary>
		public void SetCollectRewardMaster(CollectRewardMasterVO value)
		{
			m_collectRewardMaster = value;

			UpdateUI();
		}
		private void UpdateUI()
		{
			if(m_collectRewardMaster == null) return;

			SetText(m_numberText, m_collectRewardMaster.GetCollectItemCount());

			LoadMedalIcon();
		}
		private void LoadMedalIcon()
		{
			AssetBundlesStorehouse.AsyncLoad param = new AssetBundlesStorehouse.AsyncLoad();
			param.callback = LoadedMedalIcon;
			param.assetBundleName = m_collectRewardMaster.GetMedalAssetBundleName();
			param.SetPrefabName = m_collectRewardMaster.GetMedalPrefabPath();
			param.originalPosition = true;
			// Parent指定する方法が不明なので
			param.parent = m_icon.transform;
			AssetBundlesStorehouse.GetInstance.LoadAndGetGameObjectAsync(param, false);
		}
		private void LoadedMedalIcon(Dictionary<string, GameObject> gameObjects)
		{
			GameObject medalIcon;
			string path = m_collectRewardMaster.GetMedalPrefabPath();
			// The loaded objects are keyed by prefab path, so the lookup must use the same path
			// that was given as SetPrefabName. A missing entry leaves medalIcon null.
			gameObjects.TryGetValue(path, out medalIcon);
			SetLocalPosition(medalIcon, Vector3.zero);
		}
	}
}
