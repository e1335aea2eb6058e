/*
 * Counts a Text from m_defaultNum up to m_maxNum over m_animationTime seconds. After the setters,
 * StartCountUp resets the elapsed time and arms Update. Each frame Update interpolates linearly by
 * elapsed over total time and shows the truncated value. When the ratio passes 1 it is clamped,
 * counting stops, m_finished fires and the final value is shown.
 */
using UnityEngine;
using Game.Common;
using Core;
using UnityEngine.UI;

namespace Game.View.Common
{
	//カウントアップ時に使うクラス
	public class CountUp : MyMonoBehaviour
	{
		#region Inspector

		[SerializeField]
		private Text m_text;

		#endregion
		#region Variable
		//Animationを起動させる
		private bool m_isStart;

		//表示させたい数値
		private int m_maxNum;

		//デフォルトのナンバー
		private int m_defaultNum;

		//Animationしたい時間
		private float m_animationTime;

		//Animation開始してからの経過時間
		private float m_currentAnimationTime;

		//終了したら呼ぶコールバック
		private Callback m_finished;

		//効果音
		private int m_seIndex = -1;

		#endregion

		#region Function

		//値の設定
		public void SetNum (int v)
		{
			m_maxNum = v;
		}

		public void SetDefaultNum (int v)
		{
			m_defaultNum = v;
		}

		//Animation時間
		public void SetAnimationTime (float v)
		{
			m_animationTime = v;
		}

		//終了したら呼ぶコールバック
		public void SetFinished (Callback v)
		{
			m_finished = v;
		}

		//値の取得
		public int GetNum ()
		{
			return m_maxNum;
		}

		//初期化
		private void Start ()
		{
			// Shows 0 rather than m_defaultNum until counting starts.
			SetText (m_text, 0);
		}

		//更新
		private void Update ()
		{
			CountUpAnimation ();
		}

		//カウントアップAnimation
		private void CountUpAnimation ()
		{
			if (!m_isStart) {
				return;
			}
			var num = 0;
			m_currentAnimationTime += Time.deltaTime;
			//経過時間を元にパーセンテージ計算
			var addRate = m_currentAnimationTime / m_animationTime;
			//1以上にならないように調整
			if (addRate > 1) {
				// A zero animation time makes the ratio infinite on the first frame, so the count
				// finishes at once.
				addRate = 1;
				StopCountUp ();
				SafePerform (m_finished);
			}
			//増やす値を計算
			num = (int)((m_maxNum - m_defaultNum) * addRate + m_defaultNum);

			//表示
			SetText (m_text, num);
		}

		//カウントアップ開始
		public void StartCountUp ()
		{
			m_isStart = true;
			m_currentAnimationTime = 0;
			//値が変化した時だけ効果音を鳴らす
			if (m_defaultNum < m_maxNum) {
				m_seIndex = PlaySe (SoundManager.Se.Result_se_006, null, true);
			}
		}

		//カウントアップ終了
		public void StopCountUp ()
		{
			m_isStart = false;
			// An index of -1 means no loop sound was started, so a count with no change ends
			// without the closing sound.
			if (m_seIndex != -1) {
				PlaySe (SoundManager.Se.Result_se_007);
				StopSe (m_seIndex);
				m_seIndex = -1;
			}
		}

		#endregion
	}
}
