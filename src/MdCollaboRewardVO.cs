/*
 * Represents one collaboration reward. Server data gives its code and its coin and free gem
 * amounts. A reward master with the same code supplies its use type, reward type, quantity and
 * level. The classification checks combine the master's use type (stage clear or stamp save) with
 * its reward type (lottery ticket, coin or free gem).
 */
using UnityEngine;
using Game.VO;

public class MdCollaboRewardVO {
	//
	// Structs
	//
	public struct Data
	{
		public int code;
		public int coin;
		public int free_gem;
	}


	//=========================================================================


	//
	// Member Variables
	//
	private Data				m_data;
	private CollaboRewardMasterVO m_collaboRewardMaster;


	//
	// Constructor
	//
	public MdCollaboRewardVO( Data data )
	{
		m_data = data;
	}



	/**
	 * コード取得
	 */

	public int GetCode()
	{
		return m_data.code;
	}

	// コイン取得
	public int GetCoin()
	{
		return m_data.coin;
	}

	// ジェム取得
	public int GetFreeGem()
	{
		return m_data.free_gem;
	}

	/**
	 * マスターデーターセット
	 * 
	 * code がマスターの code なら、が入る
	 */
	public void SetCollaboRewardMaster( CollaboRewardMasterVO master )
	{
		if ( master == null ) return ;
		// A master for another code is ignored, and any earlier master stays in place.
		if ( master.GetCode() != this.GetCode() ) return ;

		m_collaboRewardMaster = master ;
	}
	public CollaboRewardMasterVO GetCollaboRewardMaster()
	{
		return m_collaboRewardMaster ;
	}



	/**
	 * 判別系
	 */

	// ステージクリア報酬かを判別
	public bool IsStageReward()
	{
		// Reads the master directly, so SetCollaboRewardMaster must have accepted a master before
		// any classification or master property getter is called.
		return ( m_collaboRewardMaster.GetUseType() == CollaboRewardMasterVO.UseType.Stage ) ;
	}

	// スタンプ保存かを判別
	public bool IsStampReward()
	{
		return ( m_collaboRewardMaster.GetUseType() == CollaboRewardMasterVO.UseType.Stamp ) ;
	}

	// くじ券かどうか判別
	public bool IsLotteryTicket()
	{
		return ( m_collaboRewardMaster.GetRewardType() == CollaboRewardMasterVO.RewardType.LotteryTicket ) ;
	}

	// コインかを判別
	public bool IsCoin()
	{
		return ( m_collaboRewardMaster.GetRewardType() == CollaboRewardMasterVO.RewardType.Coin ) ;
	}

	// ジェムかどうか判別
	public bool IsFreeGem()
	{
		return ( m_collaboRewardMaster.GetRewardType() == CollaboRewardMasterVO.RewardType.FreeGem ) ;
	}

	// ステージ時の くじ券にいるか判別
	public bool IsStageLotteryTicketReward()
	{
		// True only when both hold, that is a stage use type paired with a lottery ticket reward
		// type.
		return ( this.IsStageReward() && this.IsLotteryTicket() ) ;
	}
	// ステージ時の コインがいるか判別
	public bool IsStageCoinReward()
	{
		return ( this.IsStageReward() && this.IsCoin() ) ;
	}
	// ステージ時の ジェムがいるか判別
	public bool IsStageFreeGemReward()
	{
		return ( this.IsStageReward() && this.IsFreeGem() ) ;
	}

	// スタンプ保存時の くじ券にいるか判別
	public bool IsStampLotteryTicketReward()
	{
		return ( this.IsStampReward() && this.IsLotteryTicket() ) ;
	}
	// スタンプ保存時の コインがいるか判別
	public bool IsStampCoinReward()
	{
		return ( this.IsStampReward() && this.IsCoin() ) ;
	}
	// スタンプ保存時の ジェムがいるか判別
	public bool IsStampFreeGemReward()
	{
		return ( this.IsStampReward() && this.IsFreeGem() ) ;
	}





	/**
	 * マスターのプロパティ参照
	 */

	// 獲得数量取得
	public int GetRewardQuantity()
	{
		// Comes from the master and is separate from the coin and free_gem amounts in the server
		// data.
		return m_collaboRewardMaster.GetRewardQuantity() ;
	}

	// レベル
	public int GetLevel()
	{
		return this.GetCollaboRewardMaster().GetLevel();
	}
}
