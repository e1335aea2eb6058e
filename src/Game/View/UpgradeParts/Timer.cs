/*
 * Counts down the remaining time of an InteriorVO each frame and shows it as
 * hours:minutes:seconds. When the time goes negative, it shows zeros, runs the finish callback and
 * stops updating until SetOnInteriorVO is called again.
 */
using UnityEngine;
using Core;
using UnityEngine.UI;
using Game.Common;
using Game.VO;

namespace Game.View.UpgradeParts
{
	public class Timer : MyMonoBehaviour 
	{
		/// <summary>
		/// 残り時間表示用
		/// </summary>
		[SerializeField]
		private Text m_timer; 

		/// <summary>
		/// 時間切れ監視対象の VO
		/// </summary>
		private InteriorVO m_interiorVO;

		/// <summary>
		/// 時間切れになったら呼び出すコールバック関数
		/// </summary>
		private MyMonoBehaviour.Callback m_finish;

		private bool m_isFinish;

		/// <summary>
		/// 監視対象の VO をセットする
		/// </summary>
		public void SetOnInteriorVO(InteriorVO value)
		{
			m_interiorVO = value;
			// Clearing the flag lets a timer that has already finished count again for a new VO.
			m_isFinish = false;
		}

		/// <summary>
		/// タイマーが時間切れの時に呼び出される処理
		/// </summary>
		public void SetFinish(MyMonoBehaviour.Callback value)
		{
			m_finish = value;
		}

		/// <summary>
		/// メインループ処理
		/// フレーム毎に呼ぶ
		/// </summary>
		private void Update()
		{
			if (m_isFinish)
			{
				return;
			}
			UpdateTime();
		}

		/// <summary>
		/// 残り時間を表示する
		/// 時間になったら指定の処理を呼ぶ
		/// </summary>
		private void UpdateTime()
		{
			if (m_interiorVO == null)
			{
				return;
			}

			long remainTime = m_interiorVO.GetNowRemainTime();

			if (remainTime < 0)
			{
				// The flag is set before the callback, so Update skips every later frame and the
				// callback runs once per VO.
				m_isFinish = true;
				remainTime = 0;
				MyMonoBehaviour.SafePerform(m_finish);
			}

			// Example: 3725 seconds gives 01:02:05. Hours are not wrapped, so 90000 seconds shows
			// as 25:00:00.
			int hour = (int)(remainTime / 60 / 60);
			int minute = (int)(remainTime / 60 % 60);
			int second = (int)(remainTime % 60);

			m_timer.text = Core.Utils.ZeroPadding(hour,2) + ":" + Core.Utils.ZeroPadding(minute,2) + ":" + Core.Utils.ZeroPadding(second,2);
		}
	}
}
