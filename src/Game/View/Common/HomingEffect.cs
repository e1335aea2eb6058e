/*
 * Moves the object in a straight line from where it is at Play to the goal, over m_animationTime
 * seconds. Play records the start point, the 2D distance and the direction angle. Update then
 * places the object at the start plus the direction times distance times elapsed over total time,
 * with z always 0. Set the goal and time before calling Play.
 */
using UnityEngine;
using Core;
using Game.Common;
using Game.Lib;

namespace Game.View.Common
{
	//追尾するアニメーションのクラス
	public class HomingEffect : MonoBehaviour
	{
		#region Varible

		//移動完了までの時間
		private float m_animationTime;

		//移動目標地点までの距離
		private float m_distance;

		//移動目標地点に向かうための角度
		private float m_currentAngle;

		//ラジアン
		private float m_currentRadian;

		//経過時間
		private float m_totalElapsedTime;

		//目標位置
		private Vector3 m_goalPosition = Vector3.zero;

		//追尾完了したらtrue
		private bool m_isFinish = true;

		//移動前位置
		private Vector3 m_startPos = Vector3.zero;
		#endregion

		#region Function

		//目標位置の設定
		public void SetGoalPosition (Vector3 position)
		{
			m_goalPosition = position;
		}

		//完了までの時間を設定
		public void SetAnimationTime (float time)
		{
			m_animationTime = time;
		}

		//再生
		public void Play ()
		{
			//再生開始
			m_isFinish = false;
			//経過時間初期化
			m_totalElapsedTime = 0;
			//開始時の位置
			m_startPos = transform.position;
			//位置を計測し、移動目標地点までの距離を計算する
			m_distance = UnityUtils.Distance2D (m_startPos, m_goalPosition);
			//移動目標地点に向かうための角度を計算する
			var currentX = m_goalPosition.x - m_startPos.x;
			var currentY = m_goalPosition.y - m_startPos.y;
			//角度
			m_currentAngle = Mathf.Atan2 (currentY, currentX) * Mathf.Rad2Deg;
			//ラジアンを取る
			m_currentRadian = m_currentAngle * Mathf.PI / 180f;
		}

		//更新
		private void Update ()
		{
			// m_isFinish starts true, so nothing moves until Play is called.
			if (m_isFinish) {
				return;
			}
			//経過時間を計算
			m_totalElapsedTime += Time.deltaTime;
			//経過時間が移動完了時間を超えたら終了
			if (m_totalElapsedTime > m_animationTime) {
				m_isFinish = true;
				// Clamping elapsed time to the total makes the last frame land on rate 1, the goal
				// itself.
				m_totalElapsedTime = m_animationTime;
			}
			//完了までの割合を出す
			var rate = m_totalElapsedTime / m_animationTime;
			//移動後の位置を計算
			float x = Mathf.Cos (m_currentRadian) * (m_distance * rate);
			// Example: a direction with cos 0.6 and sin 0.8, distance 5 and rate 0.5 give x = 0.6
			// * 2.5 = 1.5 and y = 0.8 * 2.5 = 2.
			float y = Mathf.Sin (m_currentRadian) * (m_distance * rate);
			//移動処理
			transform.position = new Vector3 (m_startPos.x + x, m_startPos.y + y, 0);
		}
		#endregion
	}
}
