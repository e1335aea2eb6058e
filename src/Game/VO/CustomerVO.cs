/*
 * Models one customer during play. It holds the orders and an optional bonus dish, tracks elapsed
 * waiting time, and turns that time into an evaluation tier that drives face parts, voice lines,
 * tips and the time limit. Timing comes from the master's wait time, split into excellent, normal
 * and anger bands that are stretched by interior-effect values and the endless rate, with a
 * perfect band in front. Delivered dishes go through AddCommodity, which marks orders as received
 * and rewinds the clock through RecoverTime. The master must be set before most timing, tip and
 * prefab-part calls, because they read it directly.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game.VO
{
	public class CustomerVO
	{
		/// <summary>
		/// Tiers run from best to worst, and GetEvaluation returns NONE for any time past the great
		/// band.
		/// </summary>
		public enum Evaluation
		{
			PERFECT = 0,
			EXCELENT = 1,
			GREAT = 2,
			NONE = 4
		}

		/// <summary>
		/// Source of this customer's timings, tips, voices and prefab parts; only the appear-time,
		/// prefab-name and voice methods handle it being null.
		/// </summary>
		private ICustomerMasterVO m_master;
		/// <summary>
		/// Elapsed waiting time: AddCurrentWaitTime raises it, RecoverTime pulls it back, and every
		/// tier check compares it against cumulative band ends.
		/// </summary>
		private float m_waitTime;
		/// <summary>
		/// Time counted for the bonus order, including the fixed appear delay that
		/// GetCurrentBonusWaitTime subtracts.
		/// </summary>
		private float m_bonusWaitTime;
		private int m_addTipValue;
		private float m_addWaitTime;
		private float m_addEvalutionTime;
		private float m_addAppearTime;
		/// <summary>
		/// Indices into m_orders that have been delivered; IsCompletedOrder compares its count with
		/// the order count.
		/// </summary>
		private List<int> m_receivedOrders = new List<int>();
		private List<CommodityVO> m_orders;
		private CommodityVO m_bonusFood;
		private bool m_receivedBonus;
		private int m_arrivalNumber;
		/// <summary>
		/// Multiplier on the excellent, normal and anger band lengths but not the perfect band; it
		/// defaults to 1.
		/// </summary>
		private float m_endlessRate = 1.0f;

		private static readonly float APPEAR_BONUS_TIME = 1.0f;//ボーナス注文の出現時間

		//-----------------------------------
		// ■ 顧客情報 ■
		//-----------------------------------
		public void SetMaster( ICustomerMasterVO master )
		{
			m_master = master;
		}

		public ICustomerMasterVO GetMaster()
		{
			return m_master;
		}

		//-----------------------------------
		// ■ 顧客依存の処理 ■
		//-----------------------------------
		
		//初期化
		public void Reset()
		{
			m_waitTime = 0;
			m_receivedBonus = false;
			m_receivedOrders.Clear();
		}

		/// <summary>
		/// Builds a fresh customer from the same master, interior effects and appear offset, then
		/// Reset clears its progress. The orders list is shared by reference rather than copied,
		/// and bonus food, arrival number and endless rate are not carried over, so the clone's
		/// endless rate is 1.
		/// </summary>
		public CustomerVO Clone()
		{
			CustomerVO vo = new CustomerVO();
			vo.SetOrders(m_orders);
			vo.SetMaster(m_master);
			vo.SetInteriorEffects(m_addTipValue, m_addWaitTime, m_addEvalutionTime);
			vo.SetAddAppearTime(m_addAppearTime);
			vo.Reset();
			return vo;
		}

		public void SetArrivalNumber(int value)
		{
			m_arrivalNumber = value;
		}

		public int GetArrivalNumber()
		{
			return m_arrivalNumber;
		}

		//インテリアエフェクトの設定
		public void SetInteriorEffects(int tip, float time, float evalutionTime)
		{
			m_addTipValue = tip;
			m_addWaitTime = time;
			m_addEvalutionTime = evalutionTime;
		}

		//インテリアエフェクト依存
		public int GetAddTipValue()
		{
			return m_addTipValue;
		}

		public float GetAddWaitTime()
		{
			return m_addWaitTime;
		}

		public float GetAddEvalutionTime()
		{
			return m_addEvalutionTime;
		}
		
		//エンドレスレートの設定
		public void SetEndlessRate( float value )
		{
			m_endlessRate = value;
		}

		//インテリアエフェクト依存
		public void SetAddAppearTime(float value)
		{
			m_addAppearTime = value;
		}

		//出現時間
		public float GetAppearTime()
		{
			// Without a master only the interior-effect offset remains, so PassAppearTime turns
			// true once time reaches that offset.
			if( m_master == null ){ return m_addAppearTime; }

			return m_master.GetAppearTime() + m_addAppearTime;
		}

		//出現を超えてるか
		public bool PassAppearTime( float time )
		{
			return GetAppearTime() <= time;
		}

		//プレハブ名の取得(立ち絵)
		public string GetPrefabName()
		{
			// Every customer with a master gets the same standing-figure prefab; the variation
			// comes from GetPrefabPartNames.
			if( m_master == null ){ return string.Empty; }
			return "Prefab/Stage/" + "Customer" + "/" + "front";
		}

		//顔パーツのプレハブ名の取得
		public List<string> GetPrefabPartNames()
		{
			// PERFECT and EXCELENT both use smiling parts, GREAT uses the normal ones, and NONE
			// uses the angry ones.
			switch( GetEvaluation() )
			{
			case CustomerVO.Evaluation.PERFECT:		return m_master.GetSmilePrefabPartNames();
			case CustomerVO.Evaluation.EXCELENT:	return m_master.GetSmilePrefabPartNames();
			case CustomerVO.Evaluation.GREAT:		return m_master.GetNormalPrefabPartNames();
            default:								return m_master.GetAngreePrefabPartNames();
			}
		}

		//立ち絵の中心座標が左寄りかどうか
		public bool GeneratePositionIsLeft()
		{
			return m_master.GeneratePositionIsLeft();
		}

		//料理を取得
		public List<CommodityVO> GetOrders()
		{
			return m_orders;
		}

		//ボーナス料理を取得
		public CommodityVO GetBonusFood()
		{
			return m_bonusFood;
		}

		//料理をセット
		public void SetOrders( List<CommodityVO> orders )
		{
			m_orders = orders;
		}
		
		//ボーナス料理をセット
		public void SetBonusFood( CommodityVO value )
		{
			m_bonusFood = value;
		}

		//チップを入手
		public int GetTip()
		{
			int tip = 0;

			//未完全は0円
			if( !IsCompletedOrder() ){ return 0; }

			// The tier comes from the current elapsed time, so a slower delivery gives a smaller
			// tip, and NONE leaves the tip at 0.
			if( IsPerfect() )		{ tip = m_master.GetPerfectTip(); }
			else if( IsExelent() )	{ tip = m_master.GetSmileTip(); }
			else if( IsGreat() )	{ tip = m_master.GetNormalTip(); }

			// The interior bonus is added only to a positive tier tip: a smile tip of 50 with a
			// bonus of 10 gives 60, but an angry customer stays at 0.
			if( tip > 0 )
			{
				tip += m_addTipValue;
			}

			return tip;
		}

		//食べ物の取得
		public int GetCoin()
		{
			int cost = 0;

			//未完全は0円
			if( !IsCompletedOrder() ){ return 0; }

			// Only received orders count, taken from GetCompleteOrders.
			foreach( CommodityVO commodity in GetCompleteOrders() )
			{
				cost += commodity.GetCost();
			}

			//ボーナス料理は別途追加
			if( m_receivedBonus )
			{
				cost += m_bonusFood.GetCost();
			}

			return cost;
		}

		//合計所持金
		public int GetProfit()
		{
			return this.GetCoin() +
				this.GetTip();
		}

		//完璧待ち時間
		public float GetPerfectTime()
		{
			return m_master.GetPerfectTime();
		}
		
		//嬉しい顔で食べる時間
		private float GetExelentTime()
		{
			// The three bands split the master wait time: excellent takes the share above the
			// normal percentage, normal the share between normal and anger, and anger the rest.
			// Half the interior evaluation time goes to each of the first two bands and is taken
			// back from the anger band, so the extras always sum to m_addWaitTime. Example with
			// wait 30, converted rates 0.6 normal and 0.2 anger, evaluation 4, add wait 10 and
			// endless rate 1: excellent 12+2=14, normal 12+2=14, anger 6+6=12, a total of 40.
			float rate		= 1.0f - Core.Utils.ToRateFromPercent( m_master.GetNormalTime() );
			float waitTime	= m_master.GetWaitTime() * rate;
			float extraTime = m_addEvalutionTime * 0.5f; //加算評価時間が全て加算されると段階が2段階上がってしまう為
			
			return ( waitTime + extraTime ) * m_endlessRate;
		}

		//普通顔で食べる時間
		private float GetNormalTime()
		{
			// The percentages are subtracted before conversion, so this rate covers the part
			// between the normal and anger percentages.
			float rate		= Core.Utils.ToRateFromPercent( m_master.GetNormalTime() - m_master.GetAngerTime() );
			float waitTime	= m_master.GetWaitTime() * rate;
			float extraTime = m_addEvalutionTime * 0.5f; //加算評価時間が全て加算されると段階が2段階上がってしまう為
			
			return ( waitTime + extraTime ) * m_endlessRate;
		}

		//怒り顔で食べる時間
		private float GetAngerTime()
		{
			float rate		= Core.Utils.ToRateFromPercent( m_master.GetAngerTime() );
			float waitTime	= m_master.GetWaitTime() * rate;
			// The evaluation time handed to the upper bands is subtracted here, so a larger
			// evaluation bonus shortens the anger band instead of lengthening the total limit.
			float extraTime = m_addWaitTime - m_addEvalutionTime;
			
			return ( waitTime + extraTime ) * m_endlessRate;
		}

		//完璧取得時の回復時間
		public float GetRecoverTime()
		{
			// Recovery is a share of the wait time without the perfect band: with a wait time of
			// 40 and a converted recover rate of 0.25, each recovery takes 10 off the elapsed
			// time.
			return GetWaitTime() * Core.Utils.ToRateFromPercent( m_master.GetRecoverTime() );
		}

		//加算
		public void AddCurrentWaitTime( float value )
		{
			m_waitTime += value;
		}
		
		//設定
		public void SetCurrentWaitTime( float value )
		{
			m_waitTime = value;
		}

		//時間切れ
		public bool IsTimeUp()
		{
			return this.IsTimeUp( GetCurrentWaitTime() );
		}

		public bool IsTimeUp( float value )
		{
			// The limit includes the perfect band, so with a perfect time of 5 and a wait time of
			// 40 the customer times out once elapsed time reaches 45.
			return value >= GetTotalWaitTime();
		}
		
		//加算
		public void AddCurrentBonusWaitTime( float value )
		{
			m_bonusWaitTime += value;
		}
		
		//設定
		public void SetCurrentBonusWaitTime( float value )
		{
			m_bonusWaitTime = value;
		}

		//制限時間(回復分含まず)
		public float GetWaitTime()
		{
			return this.GetExelentTime() +
				this.GetNormalTime() +
				this.GetAngerTime();
		}

		//制限時間(回復分含む)
		public float GetTotalWaitTime()
		{
			return this.GetWaitTime() + GetPerfectTime();
		}

		//現在の待ち時間
		public float GetCurrentWaitTime()
		{
			return m_waitTime;
		}

		//現在のボーナス待ち時間
		public float GetCurrentBonusWaitTime()
		{
			// Bonus time counts only after the fixed appear delay, so a bonus timer of 9 reads as
			// 8 here.
			return m_bonusWaitTime - GetBonusAppearTime();
		}
		
		//制限時間
		public float GetBonusWaitTime()
		{
			// The bonus window is a fifth of the wait time: a wait time of 40 allows 8 after the
			// bonus appears, so IsBonusTimeUp turns true at a bonus timer of 9.
			return GetWaitTime() * 0.2f;
		}

		//ボーナスが届くまでの時間(おまけ扱いのため固定値)
		public float GetBonusAppearTime()
		{
			return APPEAR_BONUS_TIME;
		}

		//出現時間を超えたか
		public bool PassBonusAppearTime()
		{
			return PassBonusAppearTime( m_bonusWaitTime );
		}

		//出現時間を超えたか
		public bool PassBonusAppearTime( float time )
		{
			return time >= GetBonusAppearTime();
		}

		//時間切れ
		public bool IsBonusTimeUp()
		{
			return GetCurrentBonusWaitTime() >= GetBonusWaitTime();
		}
		
		//評価の取得
		public Evaluation GetEvaluation()
		{
			return GetEvaluation( GetCurrentWaitTime() );
		}

		//評価の取得
		public Evaluation GetEvaluation( float time )
		{
			// Bands are tested from best to worst and each later test excludes the earlier ones,
			// so band ends are inclusive: with a perfect time of 5, elapsed time 5 is still
			// PERFECT.
			if	   ( IsPerfect( time ) ) { return Evaluation.PERFECT; }
			else if( IsExelent( time ) ) { return Evaluation.EXCELENT; }
			else if( IsGreat( time ) )	 { return Evaluation.GREAT; }

			return Evaluation.NONE;
		}

		//現在の表情率
		public float GetEvalutionRate()
		{
			return GetEvalutionRate( GetCurrentWaitTime() );
		}

		//表情待ち時間の取得
		public float GetEvalutionRate( float time )
		{
			// Returns how far the given time has gone through its current band, where each band
			// starts at the cumulative end of the ones before it. With perfect 5 and excellent 14,
			// time 12 gives (12-5)/14 = 0.5. In the anger band the value reaches 1 at the total
			// limit and goes higher after it.
			if		( IsPerfect( time ) )	{ return time / GetPerfectTime(); }
			else if	( IsExelent( time ) )	{ return ( time - GetPerfectTime() ) / GetExelentTime(); }
			else if	( IsGreat( time ) )		{ return ( time - GetPerfectTime() - GetExelentTime() ) / GetNormalTime(); }

			return ( time - GetPerfectTime() - GetExelentTime() - GetNormalTime() ) / GetAngerTime();
		}

		//完璧待ち時間中か
		public bool IsPerfect()
		{
			return IsPerfect( GetCurrentWaitTime() );
		}

		//完璧待ち時間中か
		public bool IsPerfect( float time )
		{
			return time <= GetPerfectTime();
		}

		//嬉しい待ち時間中か
		public bool IsExelent()
		{
			return IsExelent( GetCurrentWaitTime() );
		}

		//嬉しい待ち時間中か
		public bool IsExelent( float time )
		{
			return !IsPerfect( time ) &&
				time <= GetPerfectTime() + GetExelentTime();
		}
		
		//普通の待ち時間中か
		public bool IsGreat()
		{
			return IsGreat( GetCurrentWaitTime() );
		}
		
		//普通の待ち時間中か
		public bool IsGreat( float time )
		{
			return !IsPerfect( time ) &&
				!IsExelent( time ) &&
				time <= GetPerfectTime() + GetExelentTime() + GetNormalTime();
		}

		//怒り待ち時間中か
		public bool IsNone()
		{
			return IsNone( GetCurrentWaitTime() );
		}
		
		//怒り待ち時間中か
		public bool IsNone( float time )
		{
			return !IsPerfect( time ) &&
				!IsExelent( time ) &&
				!IsGreat( time );
		}
		
		//客タイプ(通常, レア)
		public int GetGroupType()
		{
			return m_master.GetGroupType();
		}

		//料理の追加
		public bool AddCommodity( CommodityVO commodity )
		{
			if( commodity == null ){ return false; }
			// Bonus dishes go to AddBonus, which checks them against m_bonusFood rather than the
			// order list.
			if( commodity.IsBonus() ){ return AddBonus( commodity ); }

			// Takes the first unreceived order with a matching recipe, so duplicate dishes in one
			// order fill their slots in list order.
			int index = GetOrderIndex( commodity );

			//未受取なら受け取った注文として覚えておく
			if( !IsRecievedOrder( index ) )
			{
				m_receivedOrders.Add( index );

				// Only a delivery that leaves orders outstanding rewinds the clock; the final dish
				// does not, so the evaluation used for the tip and the voice reflects the time at
				// completion.
				if( !IsCompletedOrder() )
				{
					RecoverTime();
				}
				return true;
			}

			return false;
		}

		//時間の回復
		private void RecoverTime()
		{
			// Example: with a recovery of 10, elapsed time 25 becomes 15 and stays there, while
			// elapsed time 12 drops to 2, which falls inside a perfect band of 5 and is set to 0.
			m_waitTime = m_waitTime - GetRecoverTime();
			
			//完璧時間以下なら強制で0にする
			if( m_waitTime <= GetPerfectTime() )
			{
				m_waitTime = 0;
			}
		}

		//ボーナスの追加
		private bool AddBonus( CommodityVO commodity )
		{
			CommodityVO food = GetBonusFood();

			//ボーナス料理で無いなら即終了
			if( !commodity.IsBonus() ){ return false; }

			//ボーナスが存在しない
			if( food == null ){ return false; }

			//ボーナス未受取なら
			if( !m_receivedBonus )
			{
				// The first bonus delivery rewinds the clock like a regular order and is marked
				// received, so GetCoin adds its cost and later bonus deliveries return false.
				this.RecoverTime();
				m_receivedBonus = true;
				return true;
			}

			return false;
		}

		//インデックスに見合った料理を渡す
		public CommodityVO GetOrder( int index )
		{
			//範囲外ならnullを渡す
			if( index >= m_orders.Count )
			{
				return null;
			}

			return m_orders[index];
		}

		//料理のインデックスを渡す
		//nullの場合は、料理の数＋１を渡す。
		public int GetOrderIndex( CommodityVO commodity )
		{
			if( commodity == null )
			{
				return this.GetOrderCount() + 1;
			}

			return GetOrderIndex( commodity.GetRecipeMaster() );
		}

		//未受取の料理のインデックスを渡す
		//リストに存在しない場合は、料理の数を渡す。
		public int GetOrderIndex( RecipeMasterVO recipeMaster )
		{
			// Counts up until a match is found; when nothing matches, the loop runs out and the
			// order count is returned.
			int index = 0;
			foreach( CommodityVO order in m_orders )
			{
				if( recipeMaster.IsMatch( order.GetRecipeMaster() ) && !IsRecievedOrder( index ) )
				{
					break;
				}

				index++;
			}
			return index;
		}

		//指定した料理か判定
		public bool IsMatchCommodity( CommodityVO commodity )
		{
			if( commodity == null ){ return false; }

			//ボーナスなら
			if( commodity.IsBonus() )
			{
				// Any bonus dish matches while the bonus is outstanding; with no bonus food
				// IsCompletedBonusOrder is true, so this returns false.
				return !this.IsCompletedBonusOrder();
			}
			
			return IsMatchRecipe( commodity.GetRecipeMaster() );
		}

		//指定した料理か判定
		private bool IsMatchRecipe( RecipeMasterVO recipeMaster )
		{
			if( recipeMaster == null ){ return false; }

			int index = 0;
			foreach( CommodityVO order in GetOrders() )
			{
				//受け取り済みなら無視
				if( IsRecievedOrder( index ) )
				{
					index++;
					continue;
				}

				// Compares recipe codes against unreceived orders only, so a duplicate that has
				// already been delivered does not match again.
				if( recipeMaster.GetCode() == order.GetRecipeCode() ){ return true; }
				index++;
			}

			return false;
		}

		//料理を受け取ったか
		public bool IsRecievedOrder( int index )
		{
			return m_receivedOrders.Contains( index );
		}

		//料理を受け取ったか
		public bool IsRecievedBonus()
		{
			return m_receivedBonus;
		}
		
		//料理の数の取得
		public int GetOrderCount()
		{
			return m_orders.Count;
		}

		//料理を全部受け取ったか
		public bool IsCompletedOrder()
		{
			return m_orders.Count == m_receivedOrders.Count;
		}

		//受け取った料理の取得
		public List<int> GetReceivedOrders()
		{
			return m_receivedOrders;
		}

		//受け取った料理の取得
		public List<CommodityVO> GetCompleteOrders()
		{
			List<CommodityVO> orders = new List<CommodityVO>();
			foreach( int index in m_receivedOrders )
			{
				// Recorded indices at or beyond the order count are skipped instead of being read.
				if( index >= m_orders.Count ){ continue; }
				orders.Add( m_orders[index] );
			}
			return orders;
		}
		
		//ボーナスオーダーが存在するか
		public bool ExistBonus()
		{
			return m_bonusFood != null;
		}

		//料理を全部受け取ったか
		public bool IsCompletedBonusOrder()
		{
			// A customer without a bonus counts as having completed it, so IsFinishedBonusOrder
			// and IsFinished do not wait on a bonus.
			if( !ExistBonus() ){ return true; }

			return m_receivedBonus;
		}
		
		//料理のオーダーを始めたか
		public bool IsStartedOrder()
		{
			return false;
		}
		
		//ボーナスオーダーを始めたか
		public bool IsStartedBonusOrder()
		{
			return false;
		}

		//料理のオーダーが終わったか
		public bool IsFinishedOrder()
		{
			// Finishes on either full delivery or the time limit, which includes the perfect band.
			return IsCompletedOrder() || this.IsTimeUp();
		}

		//ボーナスオーダーが終わったか
		public bool IsFinishedBonusOrder()
		{
			return IsCompletedBonusOrder() || this.IsBonusTimeUp();
		}
		
		//もろもろ終わったか
		public bool IsFinished()
		{
			// Regular and bonus orders must both be done, each one either by delivery or by its
			// own time limit.
			return IsFinishedOrder() && this.IsFinishedBonusOrder();
		}

		//客から指定した発言の獲得
		public Core.SoundManager.Se GetVoice( PersonMasterVO.Voice voice )
		{
			if( m_master == null ){ return Core.SoundManager.Se.None; }
			return m_master.GetVoice( voice );
		}

		//料理をもらった際のリアクション
		public Core.SoundManager.Se GetCompleteVoice()
		{
			if( m_master == null ){ return Core.SoundManager.Se.None; }

			//時間切れ
			if( IsTimeUp() )
			{
				// Time-up is checked before the tier, so a customer past the limit gives the miss
				// line rather than the angry one.
				return GetVoice( PersonMasterVO.Voice.MISS );
			}

			//評価別
			switch( GetEvaluation() )
			{
			case CustomerVO.Evaluation.PERFECT:		return GetVoice( PersonMasterVO.Voice.PERFECT );
			case CustomerVO.Evaluation.EXCELENT:	return GetVoice( PersonMasterVO.Voice.EXCELLENT );
			case CustomerVO.Evaluation.GREAT:		return GetVoice( PersonMasterVO.Voice.GREAT );
			case CustomerVO.Evaluation.NONE:		return GetVoice( PersonMasterVO.Voice.ANGREE );
			default:								return GetVoice( PersonMasterVO.Voice.MISS );
			}
		}

		//評価が変わった際のリアクション
		public Core.SoundManager.Se GetChangeEvaluationVoice()
		{
			if( m_master == null ){ return Core.SoundManager.Se.None; }

			//評価別
			switch( GetEvaluation() )
			{
			// PERFECT falls to the default, so no voice is returned while the customer is in the
			// perfect band.
			case CustomerVO.Evaluation.EXCELENT:	return GetVoice( PersonMasterVO.Voice.CHANGE_EXCELLENT );
			case CustomerVO.Evaluation.GREAT:		return GetVoice( PersonMasterVO.Voice.CHANGE_GREAT );
			case CustomerVO.Evaluation.NONE:		return GetVoice( PersonMasterVO.Voice.CHANGE_ANGREE );
			default:								return Core.SoundManager.Se.None;
			}
		}

		//受け取っていない料理を渡す
		private List<CommodityVO> GetCurrentOrders()
		{
			int index = 0;
			List<CommodityVO> orders = new List<CommodityVO>();
			foreach( CommodityVO order in this.GetOrders() )
			{
				//未受取の料理のみ
				if( !m_receivedOrders.Exists( (int a) => a == index ) )
				{
					// Orders are matched by list position, so duplicate recipes are told apart by
					// their index.
					orders.Add( order );
				}
				index ++;
			}
			return orders;
		}

		//表示中の料理内に、foodstuffが指定の素材判定
		public bool ExistFoodstuffOfCurrentOrder( int foodstuffType )
		{
			// True when any order still waiting for delivery contains the given foodstuff type;
			// delivered orders are left out.
			List<CommodityVO> orders = this.GetCurrentOrders();
			if( orders == null ){ return false; }

			foreach( CommodityVO order in orders )
			{
				if( order.ContainFoodstuff( foodstuffType ) )
				{
					return true;
				}
			}

			return false;
		}
	}
}
