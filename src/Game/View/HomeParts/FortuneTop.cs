/*
 * Shows the fortune top screen. SetUser stores the user and starts the screen's animations, and a
 * tap closes the popup, passing on the stored touch callback and playing the cancel sound.
 */
using UnityEngine;
using UnityEngine.UI;
using Common = Game.Common;
using Game.Model;
using Game.Common;

namespace Game.View.HomeParts
{
	/// <summary>
	/// おみくじトップ画面.
	/// </summary>
	public class FortuneTop : BasePopup
	{
	#region Properties

		private static readonly string PREFAB_NAME = "Prefab/Fortune/FortuneTop";

		[SerializeField]
		private Text m_userInfo;

		private VO.UserVO m_user;

		private Callback m_onTouch;

	#endregion	// Properties

	#region Methods

		/// <summary>
		/// Prefabからインスタンス化.
		/// </summary>
		public static GameObject Build() { return BasePopup.Build( FortuneTop.PREFAB_NAME ); }

		/// <summary>
		/// プレハブをキャッシュ化.
		/// </summary>
		public static void PreBuild()
		{
			BasePopup.Cache( FortuneTop.PREFAB_NAME );
		}

		/// <summary>
		/// Initialize.
		/// </summary>
		protected override void Initialize()
		{

		}

		/// <summary>
		/// タップ時の実行セット.
		/// </summary>
		public void SetOnTouch( Callback value )
		{
			m_onTouch = value;
		}

		/// <summary>
		/// ユーザー情報をセット.
		/// </summary>
		public void SetUser( VO.UserVO value )
		{
			m_user = value;
			// SetUser also starts the animations, so the popup must already be built when it is
			// called.
			SetTexts();
			StartAnimations();
		}

		/// <summary>
		/// Text情報の設定.
		/// </summary>
		private void SetTexts()
		{
		}

		/// <summary>
		/// タップした時.
		/// </summary>
		public void OnTouch()
		{
			// The touch callback is handed to Close, and the cancel sound plays after Close is
			// requested.
			Close( m_onTouch, false, false );
			Core.SoundManager.getInstance.PlaySe( Core.SoundManager.Se.Cancel );
		}

	#endregion	// Methods
	}
}
