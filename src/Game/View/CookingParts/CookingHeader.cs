/*
 * Drives the cooking screen's header: a countdown clock, a remaining-customer count, an animated
 * score with a star score bar, and an online/offline mark. Callers feed it a shop level master and
 * a record VO, and then drive it through StartCooking, AppearedCustomer and FinishCooking.
 * SetShopLevelMaster must come before SetRecordVO, or the score bar is never built. Each frame,
 * Update advances the scaled timer and steps the displayed score toward the record's score. When
 * the time limit is reached it calls the finish callback once.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using Core;

using Game.Common;
using Game.Assets;
using Game.Lib;
using Game.Scene;
using Game.VO;

namespace Game.View.CookingParts
{
	public class CookingHeader : ICookingHeader
	{
		[SerializeField] private GameObject m_clock = null;
		[SerializeField] private Game.View.Common.RadialProgress m_timeProgress = null;
		[SerializeField] private Text m_timeText = null;
		[SerializeField] private Text m_customerCountText = null;
		[SerializeField] private Text m_scoreText = null;
		[SerializeField] private GameObject m_scoreBarParent = null;
		[SerializeField] private Transform m_coinEffectArrivalPoint = null;
		[SerializeField] private Transform m_comboEffectArrivalPoint = null;
		[SerializeField] private Transform m_perfectEffectArrivalPoint = null;
		[SerializeField] private GameObject m_onlineMark = null;
		[SerializeField] private GameObject m_offlineMark = null;

		private bool m_isStart = false;
		private float m_totalTime = 0;
		/// <summary>
		/// Only alpha is non-zero, so adding this to a colour changes only its alpha, by 0.1 per
		/// frame; the sign flips at the bounds to make it pulse.
		/// </summary>
		private Color m_addColor = new Color( 0, 0, 0, 0.1f );
		private MyMonoBehaviour.Callback m_onMenu = null;
		private MyMonoBehaviour.Callback m_onFinish = null;
		private int m_appearedCustomerCount = 0;
		private IShopLevelMasterVO m_shopLevelMaster = null;
		private CookingRecordVO m_recordVO = null;
		private bool m_isTimeUp = false;
		private int m_maxCombo = 0;
		private int m_currentScore = 0;
		/// <summary>
		/// Score currently shown; it moves toward m_currentScore a step per frame, and m_diffScore
		/// holds the gap at the moment the target last changed.
		/// </summary>
		private int m_dispScore = 0;
		private int m_diffScore = 0;
		private float m_preRealTime = 0;
		private ScoreBar m_scoreBar = null;

		/// <summary>
		/// Does nothing more than store the value until a shop level master exists, since the star
		/// thresholds come from it. Collabo records get a bar with one threshold; others get three.
		/// </summary>
		public override void SetRecordVO( CookingRecordVO value )
		{
			m_recordVO = value;
			if( m_recordVO == null ){ return; }
			if( m_shopLevelMaster == null ){ return; }

			if( m_recordVO.IsCollabo() ){
				GameObject starParent = SetPrefab( "Prefab/Common/Header/ScoreBar_01", m_scoreBarParent, false );
				m_scoreBar = MyMonoBehaviour.GetComponent<ScoreBar>( starParent, false );
				if( m_scoreBar != null ){
					m_scoreBar.SetStarScores( new List<int>(){ m_shopLevelMaster.GetEarningsStar1() } );
				}
			}else{
				GameObject starParent = SetPrefab( "Prefab/Common/Header/ScoreBar_03", m_scoreBarParent, false );
				m_scoreBar = MyMonoBehaviour.GetComponent<ScoreBar>( starParent, false );
				if( m_scoreBar != null ){
					m_scoreBar.SetStarScores( new List<int>(){ m_shopLevelMaster.GetEarningsStar1(), m_shopLevelMaster.GetEarningsStar2(), m_shopLevelMaster.GetEarningsStar3() } );
				}
			}
			UpdateCustomerCount();
			SetScore( 0 );
		}

		public override void SetIsOnline( bool value )
		{
			SetActive( m_onlineMark, value );
			SetActive( m_offlineMark, !value );
		}

		public override void SetOnMenu( MyMonoBehaviour.Callback onMenu )
		{
			m_onMenu = onMenu;
		}

		public override void SetOnFinish( MyMonoBehaviour.Callback onFinish )
		{
			m_onFinish = onFinish;
		}

		public override void SetShopLevelMaster( IShopLevelMasterVO master )
		{
			m_shopLevelMaster = master;
			// Shows the full limit before the clock starts running.
			SetTimeText( m_shopLevelMaster.GetTimeLimit() );
		}

		public override void AppearedCustomer()
		{
			m_appearedCustomerCount++;
			UpdateCustomerCount();
		}

		public override void AddPerfect()
		{}

		public override void AddCombo()
		{
			int maxCombo = m_recordVO.GetMaxCombo();
			if( m_maxCombo >= maxCombo ){ return; }

			m_maxCombo = maxCombo;
		}

		public override Vector3 GetComboPosition()
		{
			if( m_comboEffectArrivalPoint != null ){
				return m_comboEffectArrivalPoint.position;
			}
			return Vector3.zero;
		}

		public override Vector3 GetCoinIconPosition()
		{
			if( m_coinEffectArrivalPoint != null ){
				return m_coinEffectArrivalPoint.position;
			}
			return Vector3.zero;
		}

		public override Vector3 GetPerfectPosition()
		{
			if( m_perfectEffectArrivalPoint != null ){
				return m_perfectEffectArrivalPoint.position;
			}
			return Vector3.zero;
		}

		public override void AddCoin()
		{
		}

		private void UpdateCustomerCount()
		{
			// Shows customers still to come, e.g. total 10 with 3 appeared shows 7.
			SetText( m_customerCountText, m_recordVO.GetTotalCustomerCount() - m_appearedCustomerCount );
		}

		public override void OnMenu()
		{
			// Menu taps are ignored until cooking starts and after it ends.
			if( !m_isStart ){ return; }
			SoundManager.getInstance.PauseAllSe();
			PlaySe( SoundManager.Se.Tap );
			MyMonoBehaviour.SafePerform( m_onMenu );
		}

		public override void StartCooking()
		{
			m_totalTime = 0;
			// Resetting the baseline keeps time that passed before the start out of the first
			// frame's delta.
			m_preRealTime = Time.realtimeSinceStartup;
			m_isStart = true;
		}

		public override void FinishCooking()
		{
			m_isStart = false;
		}

		private void Start()
		{}

		private void Update()
		{
			UpdateTime();
			UpdateScore();
		}

		private void UpdateTime()
		{
			if( m_shopLevelMaster == null ){ return; }
			if( !m_isStart ){ return; }

			// Real time is used, so the clock ignores Time.timeScale; only the cooking time scale
			// speeds it up or slows it down.
			float realTime = Time.realtimeSinceStartup;
			float diffTime = realTime - m_preRealTime;
			m_preRealTime = realTime;

			m_totalTime += diffTime * GameUtils.GetCookingTimeScale();
			float rate = Mathf.Clamp( m_totalTime / m_shopLevelMaster.GetTimeLimit(), 0, 1 );
			// Truncates the elapsed time, e.g. limit 90 and 30.7 elapsed shows 60 as 1'00".
			SetTimeText( m_shopLevelMaster.GetTimeLimit() - (int)m_totalTime );
			m_timeProgress.UpdateAmount( 1 - rate );
			// Negative angle turns the clock hand clockwise, one full turn over the limit.
			m_clock.transform.rotation = Quaternion.Euler( 0, 0, -rate * 360 );

			TimeUpEffect( rate );

			// 制限時間経過
			if( m_totalTime >= m_shopLevelMaster.GetTimeLimit() )
			{
				// Clearing m_isStart stops further updates, so m_onFinish fires only once.
				m_isStart = false;
				m_isTimeUp = true;
				MyMonoBehaviour.SafePerform( m_onFinish );
			}
		}

		private void SetTimeText( int time )
		{
			// E.g. 75 gives min 1 and sec 15, shown as 1'15".
			int sec = time % 60;
			int min = time / 60;
			SetText( m_timeText, min + "'" + Utils.ZeroPadding( sec, 2 ) + "\"" );
		}

		private void TimeUpEffect( float rate )
		{
			// エフェクト
			if( m_timeProgress == null ){ return; }
			// Pulsing begins only in the last 20% of the time limit.
			if( rate < 0.8f ){ return; }
			Color timeColor = m_timeProgress.GetColor();
			timeColor += m_addColor;
			if( timeColor.a >= 1 ){
				m_addColor *= -1;
				timeColor.a = 1;
			}
			if( timeColor.a <= 0 ){
				m_addColor *= -1;
				timeColor.a = 0;
			}
			m_timeProgress.SetColor( timeColor );
		}

		public override float GetClearTime()
		{
			// Elapsed time after the cooking time scale is applied, not wall-clock time.
			return m_totalTime;
		}

		public override bool IsTimeUp()
		{
			return m_isTimeUp;
		}

		private void UpdateScore()
		{
			if( m_currentScore != m_recordVO.GetCurrentScore() ){
				m_currentScore = m_recordVO.GetCurrentScore();
				m_diffScore = m_currentScore - m_dispScore;
			}

			if( m_dispScore != m_currentScore ){
				int addScore = m_currentScore - m_dispScore;
				// Step is ceil(3% of the gap), capped so it never overshoots; e.g. 0 to 100 moves
				// 3 per frame, about 34 frames. Decreases mirror this with negative steps.
				addScore = ( addScore > 0 )? Mathf.Min( addScore, Mathf.CeilToInt( m_diffScore * 0.03f ) ): Mathf.Max( addScore, - Mathf.CeilToInt( Mathf.Abs( m_diffScore ) * 0.03f ) );
				m_dispScore += addScore;
				SetScore( m_dispScore );
			}
		}

		private void SetScore( int value )
		{
			m_dispScore = value;
			SetText( m_scoreText, m_dispScore );
			if( m_scoreBar != null ){
				m_scoreBar.SetScore( value );
			}
		}
	}
}
