/// <summary>
/// お客ちゃんのゲーム記録
/// </summary>
/// 
using System.Collections.Generic;

namespace Game.VO
{
	/// <summary>
	/// Record of a finished customer; every value is captured in the constructor, and there are no
	/// setters.
	/// </summary>
	public class CustomerRecordVO
	{
		private ICustomerMasterVO				m_customerMaster;
		private List<CommodityVO>				m_orders;
		private CustomerVO.Evaluation			m_evalution								= CustomerVO.Evaluation.NONE;
		
		private bool							m_isUsedBonus;
		private bool							m_isMiss;
		private int								m_coin;
		private int								m_tip;

		/// <summary>
		/// Copies the completed orders into a new list, so later changes to the customer's list do
		/// not reach this record. A null customer leaves every field at its default and m_orders
		/// null.
		/// </summary>
		public CustomerRecordVO(CustomerVO customer)
		{
			if(customer == null) { return; }
			m_customerMaster		= customer.GetMaster();
			m_coin				= customer.GetCoin();
			m_tip				= customer.GetTip();
			m_orders				= new List<CommodityVO>(customer.GetCompleteOrders());
			m_isUsedBonus			= customer.IsRecievedBonus();
			m_evalution				= customer.GetEvaluation();
			m_isMiss			= customer.IsTimeUp();
		}


		public int GetPersonCode()
		{
			// The person code is 0 when no customer master was captured.
			if (m_customerMaster == null) { return 0; }
			return m_customerMaster.GetPersonCode();
		}

		public List<int> GetRecipeCodes()
		{
			var recipeCodes = new List<int>();
			foreach (var order in m_orders)
			{
				recipeCodes.Add(order.GetRecipeCode());
			}
			return recipeCodes;
		}

		public int GetCoin() { return m_coin; }
		public int GetTip() { return m_tip; }
		/// <summary>
		/// Profit is the coin plus the tip.
		/// </summary>
		public int GetProfit() { return GetCoin() + m_tip; }

		/// <summary>
		/// These checks are false for a missed customer, whatever evaluation was stored.
		/// </summary>
		public bool IsPerfect()		{ return (m_evalution == CustomerVO.Evaluation.PERFECT) && !IsMiss(); }
		public bool IsExcellent()	{ return (m_evalution == CustomerVO.Evaluation.EXCELENT) && !IsMiss(); }
		public bool IsGreat()		{ return (m_evalution == CustomerVO.Evaluation.GREAT) && !IsMiss(); }
		public bool IsNone()		{ return (m_evalution == CustomerVO.Evaluation.NONE) && !IsMiss(); }
		public bool IsMiss() { return m_isMiss; }
		public bool IsUsedBonus() { return m_isUsedBonus; }
	}
}
