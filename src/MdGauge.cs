/*
 * Draws a stamp progress bar split into equal segments, one per stamp-type reward, and places
 * reward stamps and a count balloon along it. After SetMdCollabo, Init measures the bar between
 * the start and finish anchors and builds per-reward lists of level, fill rate and balloon
 * distance. CreateRewardStamps lays out the reward icons. SetGaugeBarPosition, also reached
 * through UpdateGauge, turns the stamp count into a fill amount and a balloon x position, using
 * the segment chosen in Init.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Game;

using Game.Common;
using Core;
using Game.Assets;
using Game.VO;

public class MdGauge : MyMonoBehaviour
{
	[SerializeField]
	private Image m_gauge = null;

	[SerializeField]
	private GameObject m_startStampParent = null;

	[SerializeField]
	private GameObject m_FinishStampParent = null;

	[SerializeField]
	private GameObject m_balloon = null;

	[SerializeField]
	private Text m_balloonText = null;

	[SerializeField]
	private GameObject m_stampParent;

	private MdCollaboVO m_mdCollabo = null;

	private float m_rate = 0.0f;

	/// <summary>
	/// A quarter of the bar length, set in Init; intermediate reward stamps are spaced by this
	/// amount.
	/// </summary>
	private float m_rewardBetweenDistance;

	private List<GameObject> m_rewardStamps = new List<GameObject>();

	private float m_maxStamp = 100;

	/// <summary>
	/// Parallel lists built by Init with one entry per reward: the reward level, the fill rate at
	/// that level, and the balloon x distance at that level.
	/// </summary>
	private List<int> m_stampBetweenCount = new List<int>();
	private List<float> m_stampBetweenRate = new List<float>();
	private List<float> m_stampBalloonDistance = new List<float>();
	/// <summary>
	/// Number of reward levels strictly below the stamp count at Init, which picks the segment used
	/// for the fill. It is not recomputed when the count changes later.
	/// </summary>
	private int stampIndex = 0;

	public void SetMdCollabo(MdCollaboVO collabo)
	{
		m_mdCollabo = collabo;
	}

	public void SetGaugeBarPosition()
	{
		int stampCount = m_mdCollabo.GetStampCount();

		// The first segment runs from zero stamps and zero fill up to the first reward; later
		// segments run between consecutive reward levels and rates. Example: levels 10, 30, 60 and
		// 100 with 35 stamps give stampIndex 2, so Utils.ConvertValue gets 30..60 and 0.5..0.75.
		if(stampIndex == 0)
		{
			m_rate = Utils.ConvertValue(stampCount, 0, m_stampBetweenCount[stampIndex], 0, m_stampBetweenRate[stampIndex]);		
		}
		else
		{
			m_rate = Utils.ConvertValue(stampCount, m_stampBetweenCount[stampIndex - 1], m_stampBetweenCount[stampIndex], m_stampBetweenRate[stampIndex - 1], m_stampBetweenRate[stampIndex]);		
		}

		m_gauge.fillAmount = m_rate;

		UpdateStampNumber();
	}

	private void SetStampBetweenCount()
	{
		int stampCount = m_mdCollabo.GetStampCount();
		List<CollaboRewardMasterVO> rewards = m_mdCollabo.GetCollaboRewardMastersTypeStamp();

		if(rewards == null)
		{
			return;
		}
		foreach(CollaboRewardMasterVO reward in rewards)
		{
			m_stampBetweenCount.Add(reward.GetLevel());
			if(stampCount > reward.GetLevel())
			{
				stampIndex++;
			}
		}
	}

	private void SetStampBetweenRate()
	{
		// Rewards are spaced evenly, whatever their levels. Four rewards give rates 0.25, 0.5,
		// 0.75 and 1.0, and balloon distances of those fractions of the bar length.
		float collaboRewardCount = (m_mdCollabo.GetCollaboRewardMastersTypeStamp()).Count;
		float stampCount = 1.0f / collaboRewardCount;

		for(int i = 1;i <= collaboRewardCount;i++)
		{
			m_stampBetweenRate.Add(stampCount * i);
			m_stampBalloonDistance.Add((GetGaugeDistance()) * stampCount * i);
			Debug.Log(GetGaugeDistance() * stampCount * i);
		}
	} 

	/// <summary>
	/// Must follow SetMdCollabo and precede any gauge update, since the updates read the lists
	/// filled here. The lists are only ever appended to.
	/// </summary>
	public void Init()
	{
		m_rewardBetweenDistance = GetGaugeDistance() / 4.0f;

		SetStampBetweenCount();
		SetStampBetweenRate();
	}

	private float GetPreGaugePosiiton()
	{
		return (m_mdCollabo.GetStampCount() - 1) / m_maxStamp;
	}

	public void CreateRewardStamps()
	{
		List<CollaboRewardMasterVO> rewards = m_mdCollabo.GetCollaboRewardMastersTypeStamp();

		if(rewards == null)
		{
			return;
		}

		// Every reward but the last becomes a gauge stamp; the last goes on the finish anchor.
		for(int i = 0 ; i < rewards.Count - 1 ; i++)
		{
			CreateStamp(rewards[i]);
		}
		CreateLastStamp(rewards[rewards.Count - 1]);
	}

	private void CreateStamp(CollaboRewardMasterVO reward)
	{
		GameObject stamp = SetPrefab("Prefab/EvdeViaUI/MdGaugeRewardStamp", m_stampParent, false);

		if(stamp == null)
		{
			return;
		}

		Vector3 position = m_startStampParent.transform.position;
		// Each placed stamp sits one more quarter of the bar from the start anchor: a quarter, a
		// half, then three quarters. A stamp that fails to load is not counted, so the next one
		// takes its spot.
		position.x += m_rewardBetweenDistance * (m_rewardStamps.Count + 1);

		stamp.transform.position = position;

		MdRewardStamp mdRewardStamp = stamp.GetComponent<MdRewardStamp>();

		if(mdRewardStamp == null)
		{
			return;
		}

		mdRewardStamp.SetCollaboRewardMaster(reward);
		mdRewardStamp.SetStampCount(m_mdCollabo.GetStampCount());
		mdRewardStamp.Initialize();

		m_rewardStamps.Add(stamp);
	}

	private void CreateLastStamp(CollaboRewardMasterVO reward)
	{
		GameObject lastStamp = SetPrefab("Prefab/EvdeViaUI/MdFinishStamp", m_FinishStampParent, false);

		if(lastStamp == null)
		{
			return;
		}

		MdRewardStamp mdRewardStamp = lastStamp.GetComponent<MdRewardStamp>();

		if(mdRewardStamp == null)
		{
			return;
		}

		mdRewardStamp.SetCollaboRewardMaster(reward);
		mdRewardStamp.SetStampCount(m_mdCollabo.GetStampCount());
		mdRewardStamp.Initialize();
	}

	private float GetGaugeDistance()
	{
		// Only the horizontal gap between the anchors counts, taken as absolute so that either
		// anchor order works.
		float distance = m_FinishStampParent.transform.position.x - m_startStampParent.transform.position.x;

		return System.Math.Abs(distance);
	}

	public void UpdateGauge()
	{
		SetGaugeBarPosition();
	}

	private void UpdateStampNumber()
	{
		if(m_mdCollabo == null)
		{
			return;
		}

		// At exactly 100 stamps the balloon is hidden and not moved.
		if(m_mdCollabo.GetStampCount() == 100)
		{
			SetActive(m_balloon, false);
			return;
		}

		SetText(m_balloonText, m_mdCollabo.GetStampCount());

		if(m_balloon == null)
		{
			return;			
		}

		float stampCount = m_mdCollabo.GetStampCount();
		float temp = 0;

		// Uses the same segment as the fill, but with balloon distances, and writes the result to
		// the balloon's local x.
		if(stampIndex == 0)
		{
			 temp = Utils.ConvertValue(stampCount, 0, m_stampBetweenCount[stampIndex], 0, m_stampBalloonDistance[stampIndex]);	
			 
		}
		else
		{
			 temp = Utils.ConvertValue(stampCount, m_stampBetweenCount[stampIndex - 1], m_stampBetweenCount[stampIndex], m_stampBalloonDistance[stampIndex - 1], m_stampBalloonDistance[stampIndex]);	 
		}

		Debug.Log(temp);
		Vector3 vec = m_balloon.transform.localPosition;

		vec.x = temp;

		m_balloon.transform.localPosition = vec;
	}

	public Vector3 GetBalloonPosition()
	{
		return m_balloon.transform.position;
	}
}
