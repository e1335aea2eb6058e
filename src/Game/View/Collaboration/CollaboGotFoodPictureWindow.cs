/*
 * Popup that explains how a food picture is obtained. It is built from a prefab and holds a
 * foodstuff master record set by the caller. It plays a sound once its open animation ends, and
 * closes with OK_HANDLE when the OK button is tapped. GetPrefabPath turns the stored record into a
 * resource path.
 */
using UnityEngine;
using UnityEngine.UI;
using Game.Common;

namespace Game.View.Collaboration
{
	/// <summary>
	/// 画像が手に入る説明画面
	/// </summary>
	public class CollaboGotFoodPictureWindow : BasePopup
	{
		/// <summary>OKボタン押下</summary>
		public static readonly string OK_HANDLE = "OK_HANDLE";
		/// <summary>name</summary>
		[SerializeField] private LocalizeText m_nameText;
		/// <summary>手に入る条件</summary>
		[SerializeField] private LocalizeText m_conditionText;
		/// <summary>説明</summary>
		[SerializeField] private LocalizeText m_descriptionText;
		/// <summary>画像の置き場</summary>
		[SerializeField] private GameObject m_imageParent;
		/// <summary>OKボタン</summary>
		[SerializeField] private Button m_okButton;

		/// <summary>食べ物マスタ</summary>
		private Game.VO.FoodstuffMasterVO m_foodstuffMaster;

		#region initialize

		/// <summary>
		/// Prefabからインスタンスを生成する
		/// </summary>
		/// <returns>生成したインスタンス</returns>
		public static GameObject Build()
		{
			return BasePopup.Build("Prefab/Collaboration/CollaboGotFoodPictureWindow", new BasePopup.Param(true, false, false));
		}

		/// <summary>
		/// イベントリスナー設定
		/// </summary>
		protected override void OnSetListeners() {
			//クローズボタン
			SetButtonListener(this.m_okButton,
				new Game.Common.MyMonoBehaviour.Callback(this.OnClose));
		}

		#endregion

		#region IPopup

		/// <summary>
		/// 食べ物マスタを設定します
		/// </summary>
		/// <param name="value">食べ物マスタVO</param>
		public void SetFoodstuffMaster(Game.VO.FoodstuffMasterVO value) {
			// Only the reference is kept; GetPrefabPath reads it later, and passing null makes
			// that path empty.
			this.m_foodstuffMaster = value;
		}

		/// <summary>
		/// 画面を閉じます
		/// </summary>
		public void OnClose()
		{
			PlaySe(Core.SoundManager.Se.Tap);
			// Closing with OK_HANDLE tells the opener which action closed the window.
			base.Close(OK_HANDLE, true, true);
		}

		#endregion

		#region method

		/// <summary>
		/// 選んだ食べ物のプレハブ名取得
		/// </summary>
		/// <returns>プレハブパス</returns>
		string GetPrefabPath()
		{
			// With no record set, an empty path is returned instead of throwing.
			if(this.m_foodstuffMaster == null)
			{
				return string.Empty;
			}
			int typeCode = this.m_foodstuffMaster.GetTypeCode();
			string className = this.m_foodstuffMaster.GetShopType();
			
			// For shop type "Bakery" and type code 3, this gives
			// "Prefab/SelectLevel/Bakery/EmergeFood_3_01", with the code written unpadded.
			return "Prefab/SelectLevel/"+className+"/EmergeFood_"+typeCode+"_01";
		}

		#endregion

		/// <summary>開きおわる</summary>
		protected override void FinishedOpenAnimation() {
			// The base handling runs first, and the opening sound follows it.
			base.FinishedOpenAnimation();

			//開く音再生
			PlaySe(Core.SoundManager.Se.General_se_019);
		}
	}
}
