/*
 * Shows a popup when a stage starts, with the shop level and its one-star earnings target. Build
 * chooses the endless or the normal prefab. When the open animation finishes, the window animation
 * is stopped and disabled. Update re-enables it only after SetFinishedPrepared(true) and
 * m_animationTime seconds have passed. When the close animation finishes, OnClose invokes Close
 * with the callback given to SetOnClose. SetParams needs a non-null progress.
 */
using UnityEngine;
using UnityEngine.UI;
using Game.Common;
using Game.VO;

namespace Game.View.CookingParts
{
	/**
	 * ステージ開始時　アニメーション.
	 */
	public class StageStartAnimation : BasePopup
	{
		// 終了までの時間.
		[SerializeField] private float m_animationTime;
		
		// レベル.
		[SerializeField] private Text m_level;
		// 目標スコア.
		[SerializeField] private Text m_targetScoreText;
		
		// 時間.
		private float m_time = 0f;
		// 終了時のコールバック.
		private Callback m_onClose;
		// ショップレベル進捗.
		private ShopLevelProgressVO m_progress;
		
		// 閉じる状態かどうか.
		private bool m_close = false;
		// 終了準備が出来た.
		private bool m_finishedPrepared = false;

		// 生成する.
		public static GameObject	Build ( bool isEndless )
		{
			if ( isEndless )
			{
				return	Build( "Prefab/Stage/Common/Particle/ExtraStagestart", new Param ( false, true, false ) );
			}
			return	Build( "Prefab/Stage/Common/Particle/Stagestart", new Param ( false, true, false ) );
		}
		
		/**
		 * 初期化.
		 */
		protected	override void Initialize()
		{
			// Restarts the timer that Update compares against m_animationTime.
			m_time = 0;
		}
		
		/**
		 * 終了時のコールバック.
		 */
		public	void	SetOnClose(Callback onClose) {
			m_onClose = onClose;
		}
		
		/**
		 * パラメータセット.
		 */
		public	void	SetParams(ShopLevelProgressVO progress) {
			m_progress = progress;
			SetTexts();
		}
		
		/**
		 * 文字をセットする.
		 */
		private	void	SetTexts() {
			SetText(m_level, m_progress.GetLevel());
			// The target score shown is the one-star earnings value.
			SetText(m_targetScoreText, m_progress.GetEarningsStar1());
		}
		
		/**
		 * 終了準備が出来たかセット.
		 */
		public	void	SetFinishedPrepared(bool value) {
			m_finishedPrepared = value;
		}
		
		/**
		 * アニメーションが終了した時の処理.
		 */
		protected	override	void	FinishedOpenAnimation()
		{
			if (m_windowAnimation == null) {
				return;
			}
			
			// Stopping and disabling here holds the window open until Update enables the animation
			// again.
			m_windowAnimation.Stop();
			m_windowAnimation.enabled = false;
		}
		
		/**
		 * 更新.
		 */
		private	void	Update()
		{
			m_time += Time.deltaTime;
			// For example, with m_animationTime 2, the animation is enabled on the first frame
			// after 2 s on which preparation is done; m_close stops this once closing has begun.
			if (m_finishedPrepared && m_close == false && m_time > m_animationTime) {
				m_windowAnimation.enabled = true;
			}
		}
		
		/**
		 * アニメーションが於終了した時の処理.
		 */
		protected	override	void	FinishedCloseAnimation()
		{
			OnClose();
		}
		
		/**
		 * 終了時の処理.
		 */
		private void OnClose() {
			m_close = true;
			Close(m_onClose); 
		}
	}
}
