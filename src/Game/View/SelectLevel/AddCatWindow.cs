/*
 * Shows the popup for a cat joining the player, with its name and condition text. When online it
 * also loads the cat's icon asynchronously under m_iconParent, showing a loading icon meanwhile.
 * SetCatMaster must come before Open, or the window is left unfilled. The OK button closes with
 * OK_HANDLE.
 */
using Core;
using Game.Assets;
using Game.Common;
using Game.VO;
using System.Collections.Generic;
using UnityEngine;

namespace Game.View.SelectLevel
{
	/// <summary>
	/// 合流する仲間達を表示するウインドウ
	/// </summary>
	public class AddCatWindow : BasePopup
	{
		public static readonly string OK_HANDLE = "OK_HANDLE";

		// 猫のアイコン
		[SerializeField] private GameObject m_iconParent = null;
		// 猫の名前
		[SerializeField] private LocalizeText m_nameText = null;
		// 旅立つ条件
		[SerializeField] private LocalizeText m_conditionText = null;
		// はいボタン
		[SerializeField] private UnityEngine.UI.Button m_okButton = null;
		// ロード中アイコン
		[SerializeField] private GameObject m_loadingIcon = null;
		
		// 猫データ
		private CatMasterVO m_catMaster;
		// オンラインかどうか
		private bool m_isOnline;

		public static GameObject Build()
		{
			return BasePopup.Build("Prefab/SelectLevel/AddCatWindow", new Param(true, false, false));
		}

		public void SetCatMaster(CatMasterVO value)
		{
			m_catMaster = value;
		}

		protected override void OnSetListeners()
		{
			SetButtonListener(m_okButton, OnOk);
		}

		/// <summary>
		/// はいボタン
		/// </summary>
		public void OnOk()
		{
			PlaySe(SoundManager.Se.Tap);
			
			// Without a window animation the popup closes at once with OK_HANDLE. Otherwise the
			// window animation is played again, and the close with OK_HANDLE is done in
			// FinishedCloseAnimation.
			if (GetWindowAnimation() == null)
			{
				Close(OK_HANDLE, true, true);
				return;
			}
			PlayOpenAnimation();
		}

		/// <summary>
		/// ウインドウを開く
		/// </summary>
		/// <param name="isOnline">オンラインかどうか</param>
		public void Open(bool isOnline)
		{
			m_isOnline = isOnline;
			UpdateWindow();
			PlayOpenAnimation();
		}

		/// <summary>
		/// ウインドウを更新
		/// </summary>
		private void UpdateWindow()
		{
			if (m_catMaster == null)
				return;
			// The icon is loaded only when online. The name and condition texts are set in both
			// cases.
			if (m_isOnline)
			{
				LoadIcon();
			}

			SetText(m_nameText, m_catMaster.GetName());
			SetText(m_conditionText, m_catMaster.GetAchievementDescription());
		}

		/// <summary>
		/// 仲間達のアイコンをロード
		/// </summary>
		private void LoadIcon()
		{
			// The loading icon stays visible until LoadedIcon runs and hides it.
			SetActive(m_loadingIcon, true);
			AssetBundlesStorehouse.AsyncLoad asyncLoad = new AssetBundlesStorehouse.AsyncLoad();
			asyncLoad.callback = LoadedIcon;
			asyncLoad.assetBundleName = m_catMaster.GetSelectLevelAssetBundleName();
			asyncLoad.SetPrefabName = m_catMaster.GetSelectLevelPrefabPath();
			asyncLoad.originalPosition = true;
			asyncLoad.parent = m_iconParent.transform;
			AssetBundlesStorehouse.GetInstance.LoadAndGetGameObjectAsync(asyncLoad);
		}

		/// <summary>
		/// 仲間達のアイコンをロードした時の処理
		/// </summary>
		/// <param name="gameObjects">ロードしてきたアイコン</param>
		private void LoadedIcon(Dictionary<string, GameObject> gameObjects)
		{
			GameObject go;
			// The loaded object is looked up by the same prefab path used to request it. It is
			// then placed at the parent's origin and moved to the "Popup" sorting layer with 210
			// added to its sorting orders.
			gameObjects.TryGetValue(m_catMaster.GetSelectLevelPrefabPath(), out go);
			SetLocalPosition(go, Vector3.zero);
			Core.UnityUtils.ChangeSortingLayers(go, "Popup");
			Core.UnityUtils.AddSortingOrders(go, 210);
			SetActive(m_loadingIcon, false);
		}

		/// <summary>
		/// ウインドウオープン完了
		/// </summary>
		protected override void FinishedOpenAnimation()
		{
			base.FinishedOpenAnimation();
			PlaySe(SoundManager.Se.Result_se_003);
		}

		protected override void FinishedCloseAnimation()
		{
			this.Close(OK_HANDLE, true, true);
		}
	}
}
