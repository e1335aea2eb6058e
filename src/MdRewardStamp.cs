/*
 * Shows one reward marker on the stamp gauge: its required stamp level, its reward amount, and a
 * coin, gem or lottery-ticket icon. The marker switches to a cleared marker once the stamp count
 * reaches the level. The reward and the stamp count must be set before Initialize, which does
 * nothing if no reward is set.
 */
using UnityEngine;
using UnityEngine.UI;
using Game.Common;
using Game.VO;
using Core;
using Game.Assets;

public class MdRewardStamp : MyMonoBehaviour
{
    [SerializeField]
	private Text m_stampNumber = null;

	[SerializeField]
	private Text m_rewardNumber = null;

	[SerializeField]
	private GameObject m_coin = null;

	[SerializeField]
	private GameObject m_gem = null;

	[SerializeField]
	private GameObject m_present = null;

	[SerializeField]
	private GameObject m_cleared = null;

	private CollaboRewardMasterVO m_collaboReward = null;

	private bool m_isCleared = false;

	private int m_stampCount = 0;

	public void SetCollaboRewardMaster(CollaboRewardMasterVO master)
	{
		m_collaboReward = master;
	}

	public void SetStampCount(int count)
	{
		m_stampCount = count;
	}

	private void SetIsCleared()
	{
		// Cleared once the count equals or passes the level, for example level 30 with 30 stamps.
		if(m_stampCount >= m_collaboReward.GetLevel())
		{
			m_isCleared = true;
			
			SetClearedRewardStamp();
		}
	}

	public void Initialize()
	{
		if(m_collaboReward == null)
		{
			return;
		}

		SetText(m_stampNumber, m_collaboReward.GetLevel());
		SetText(m_rewardNumber, m_collaboReward.GetRewardQuantity());
		SetActive(m_coin, m_collaboReward.IsRewardTypeCoin());
		SetActive(m_gem, m_collaboReward.IsRewardTypeGem());

		// A lottery ticket reward shows only the present icon and hides the amount and the other
		// icons.
		if(m_collaboReward.IsRewardTypeLotteryTicket())
		{
			SetActive(m_present, true);
			SetActive(m_coin, false);
			SetActive(m_gem, false);
			SetActive(m_rewardNumber, false);
		}

		SetIsCleared();
	}

	/// <summary>
	/// Runs only after m_isCleared is set to true, so it hides every reward visual and shows
	/// m_cleared.
	/// </summary>
	private void SetClearedRewardStamp()
	{
		SetActive(m_rewardNumber, !m_isCleared);
		SetActive(m_coin, !m_isCleared);
		SetActive(m_gem, !m_isCleared);
		SetActive(m_present, !m_isCleared);
		SetActive(m_cleared, m_isCleared);
	}
}
