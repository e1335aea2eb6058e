/*
 * Animates a gauge bar and its number from a start value up to an end value. Callers set start,
 * end and max and the callbacks, then call StartAnimation. Update then advances the value through
 * CountUp and redraws through UpdateUI while a looping sound plays until StopAnimation. On
 * reaching the end, the over-max callback fires if the end is at or above max; otherwise the end
 * callback fires.
 */
using Game.Common;
using Core;
using UnityEngine;
using UnityEngine.UI;

namespace Game.View.Common
{
	public class AutoGauge : MyMonoBehaviour
	{
		#region Inspector
		[SerializeField]
		private RectTransform m_gauge;
		[SerializeField]
		private Text m_numText;
		#endregion

		#region Variable

		//最大値
		private int m_maxValue;

		//現在値
		private int m_currentValue;

		//1周した時に呼ばれる
		private Callback m_onOverMaxValue;

		//Animationが終了した時に呼ばれる
		private Callback m_onOverEndValue;

		//動いたらtrue
		private bool m_isPlay;

		//開始位置
		private int m_startValue;

		//終了位置
		private int m_endValue;

		//効果音
		private int m_seIndex = -1;

		#endregion

		#region Function
		//初期値の設定
		public void SetStartValue (int value)
		{
			// Also resets the current value, so setting the start again before StartAnimation
			// restarts the count from it.
			m_startValue = value;
			//初期短を設定
			m_currentValue = m_startValue;
		}

		//最終値の設定
		public void SetEndValue (int value)
		{
			m_endValue = value;
		}

		//最大値の設定
		public void SetMaxValue (int value)
		{
			m_maxValue = value;
		}

		//最大値を超えた時に呼ばれる
		public void SetOnOverMaxValue (Callback value)
		{
			m_onOverMaxValue = value;
		}

		//終了値を超えたら呼ばれる
		public void SetOnOverEndValue (Callback value)
		{
			m_onOverEndValue = value;
		}

		//Animationの再生
		public void StartAnimation ()
		{
			if (m_startValue > m_endValue) {
				DebugAssert ("m_startValue > m_endValue");
				return;
			}

			if (m_endValue > m_maxValue) {
				DebugAssert ("m_endValue > m_maxValue");
				return;
			}

			// Equal start and end redraw once and fire only the end callback, even when that value
			// equals max.
			if (m_startValue == m_endValue) {
				UpdateUI ();
				SafePerform (m_onOverEndValue);
				//ここでreturnさせないと何度も呼ばれてしまう
				return;
			}

			//効果音
			m_isPlay = true;

			// The sound index is kept so StopAnimation can stop this looping sound.
			m_seIndex = PlaySe (SoundManager.Se.General_se_014, null, true);
		}

		//Animation終了
		public void StopAnimation ()
		{
			m_isPlay = false;
			//効果音の終了
			StopSe (m_seIndex);
			m_seIndex = -1;
		}

		//更新
		private void Update ()
		{
			if (!m_isPlay) {
				return;
			}
			//カウントアップ
			CountUp ();
			UpdateUI ();
		}
		#endregion

		#region Helper
		//UIの更新
		public void UpdateUI ()
		{
			float rate = 0f;
			//もし最大値が0なら計算できないからrateを0にする
			if (m_maxValue != 0) {
				// Example: current 30 and max 120 give rate 0.25 for the bar's x scale; values
				// above max still draw a full bar.
				rate = Mathf.Clamp (m_currentValue / (float)m_maxValue, 0f, 1f);
			}
			SetLocalScaleX (m_gauge, rate);
			SetText (m_numText, m_currentValue);
		}

		//カウントアップ
		private void CountUp ()
		{
			//一秒で終了するように値を設定
			var current = (int)((m_endValue - m_startValue) * Time.deltaTime);
			//下限
			current = Mathf.Max (1, current);
			// Truncation can give 0 on short frames, hence the minimum of 1. Example: a span of
			// 100 at deltaTime 0.016 gives 1.6, truncated to 1 per frame, so the count takes about
			// 1.6 s instead of one.
			m_currentValue += current;
			//もし最終値を超えたら
			if (m_currentValue >= m_endValue) {
				m_currentValue = m_endValue;
				//Animation終了
				StopAnimation ();
				//最大値を超えたら
				if (m_currentValue >= m_maxValue) {
					SafePerform (m_onOverMaxValue);
				} else {
					SafePerform (m_onOverEndValue);
				}
			}
		}
		#endregion
	}
}
