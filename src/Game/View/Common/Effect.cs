/*
 * A timed effect object. Start resets the timer and, if set, plays m_se, looping when m_loopSe is
 * true. Update adds frame time and calls Finish once m_effectTime is reached. Finish stops a
 * looping sound, runs the completion callback, and destroys the GameObject unless DontDestroy was
 * called; ResetTime lets a kept effect run again.
 */
using Core;
using Game.Common;
using UnityEngine;

namespace Game.View.Common
{
	//エフェクトクラス
	public class Effect : MyMonoBehaviour
	{
		#region Inspector

		//エフェクトの効果期間
		[SerializeField]
		private float m_effectTime;
		//効果音を鳴らす場合はtrue
		[SerializeField]
		private bool m_existSe;
		//効果音をループさせる場合はtrue
		[SerializeField]
		private bool m_loopSe;
		//使用する効果音
		[SerializeField]
		private SoundManager.Se m_se;		

		#endregion

		#region Variable
		//経過時間
		private float m_time;

		//効果が終ったら呼びたいメソット
		private Callback m_onComplete;

		//終了時にDestroyしない場合はtrue
		private bool m_isDontDestroy;

		//終了したらtrue
		private bool m_isFinished;

		//鳴らした効果音のインデックス
		private int m_seIndex = -1;

		#endregion

		#region Function

		//Effectの有効期間を設定
		public void SetEffectTime (float value)
		{
			m_effectTime = value;	
		}

		//初期化
		private void Start()
		{
			m_time = 0f;
			m_isFinished = false;
			if (m_existSe) {
				m_seIndex = PlaySe (m_se, null, m_loopSe);
			}
		}

		//終了時に呼びたいメソットの設定
		public void SetCallback(Callback value)
		{
			m_onComplete = value;
		}

		//更新
		private void Update()
		{
			//もし終了していたら、何もしないで返す
			if (m_isFinished) {
				return;
			}
			m_time += Time.deltaTime;
			// A zero or negative m_effectTime finishes on the first Update.
			if (m_effectTime <= m_time) {
				Finish ();
			}
		}

		//終了時にDestroyしない
		public void DontDestroy()
		{
			m_isDontDestroy = true;
		}

		//経過時間をリセットして最初から再生できるようにする
		public void ResetTime()
		{
			m_time = 0f;
			m_isFinished = false;
		}

		//強制的に終了
		public void ForceFinish()
		{
			Finish ();
		}

		//終了時に呼ばれる
		private void Finish()
		{
			//効果音ループしていたら止める
			if (m_loopSe && m_seIndex != -1) {
				// Only a looping sound is stopped; a one-shot sound plays out.
				StopSe (m_seIndex);
				m_seIndex = -1;
			}
			//登録されているメソットを読んでくれる
			SafePerform (m_onComplete);
			if (!m_isDontDestroy) {
				Destroy (this.gameObject);
			}
			// Stops Update from calling Finish again on a kept effect until ResetTime.
			m_isFinished = true;
		}

		private void OnDestroy ()
		{
			//EffectがDestroyされたらループ音も停止させる
			if (m_loopSe && m_seIndex != -1) {
				// Covers destruction before Finish runs, so an effect removed early does not leave
				// its loop playing.
				StopSe (m_seIndex);
				m_seIndex = -1;
			}			
		}

		#endregion
	}
}
