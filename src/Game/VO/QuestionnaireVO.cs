/*
 * Combines a questionnaire master with its two answer masters and the separately set state,
 * reward, hometown and friend data into a single view for display. The constructor caches the left
 * and right answer masters from the master, and UpdateMaster must be called again whenever the
 * master changes. Count and rate getters tolerate a missing state by returning 0, while the reward
 * and my-answer getters require SetReward and SetState to have run first. Hometown and friend
 * lists are filtered and sorted on each call rather than cached.
 */
using System.Collections.Generic;

namespace Game.VO
{
	public class QuestionnaireVO
	{
		private QuestionnaireMasterVO m_master;
		private QuestionnaireAnswerMasterVO m_leftAnswer;
		private QuestionnaireAnswerMasterVO m_rightAnswer;
		private QuestionnaireStateVO m_state;
		private QuestionnaireRewardVO m_reward;
		/// <summary>
		/// Starts empty so the filtering methods work before any setter runs; the setters store the
		/// caller's list itself rather than a copy.
		/// </summary>
		private List<QuestionnaireHometownVO> m_hometowns = new List<QuestionnaireHometownVO>();
		private List<QuestionnaireFriendVO> m_friends = new List<QuestionnaireFriendVO>();

		public QuestionnaireVO( QuestionnaireMasterVO master )
		{
			UpdateMaster( master );
		}

		public void UpdateMaster( QuestionnaireMasterVO master )
		{
			m_master = master;
			// Both answer masters are looked up once here, so the side-specific getters below read
			// these cached references instead of querying the master each time.
			m_leftAnswer = m_master.GetAnswer( QuestionnaireMasterVO.EAnswerType.LEFT );
			m_rightAnswer = m_master.GetAnswer( QuestionnaireMasterVO.EAnswerType.RIGHT );
		}

		public void SetState( QuestionnaireStateVO state )
		{
			m_state = state;
		}

		public QuestionnaireStateVO GetState()
		{
			return m_state;
		}

		public void SetReward( QuestionnaireRewardVO reward )
		{
			m_reward = reward;
		}

		public void SetHometowns( List<QuestionnaireHometownVO> hometowns )
		{
			m_hometowns = hometowns;
		}

		public void SetFriends( List<QuestionnaireFriendVO> friends )
		{
			m_friends = friends;
		}

		public string GetCode()
		{
			return m_master.GetCode();
		}

		public string GetCollaboIconUrl()
		{
			return m_master.GetCollaboIconUrl();
		}

		public string GetTitle()
		{
			return m_master.GetTitle();
		}

		public string GetBody()
		{
			return m_master.GetBody();
		}

		public bool IsCollabo()
		{
			return m_master.IsCollabo();
		}

		public string GetLeftAnswerName()
		{
			return m_leftAnswer.GetName();
		}

		public string GetLeftImageUrl()
		{
			return m_leftAnswer.GetImageUrl();
		}

		public string GetLeftLink()
		{
			return m_leftAnswer.GetLink();
		}

		public int GetLeftAnswerIndex()
		{
			return m_leftAnswer.GetAnswerIndex();
		}

		public string GetRightAnswerName()
		{
			return m_rightAnswer.GetName();
		}

		public string GetRightImageUrl()
		{
			return m_rightAnswer.GetImageUrl();
		}

		public string GetRightLink()
		{
			return m_rightAnswer.GetLink();
		}

		public string GetResultTime()
		{
			// Fixed display text, independent of the master or any state.
			return "結果は毎日24時に発表！";
		}

		public bool IsAcceptReward()
		{
			// Requires SetReward to have been called; there is no null fallback here, unlike the
			// count getters.
			return m_reward.IsAccept();
		}

		public string GetRewardName()
		{
			return m_reward.GetRewardText();
		}

		public int GetRightAnswerIndex()
		{
			return m_rightAnswer.GetAnswerIndex();
		}

		public QuestionnaireMasterVO.EAnswerType GetMyAnswer()
		{
			// Requires SetState to have been called, whereas the count and rate getters below
			// return 0 without a state.
			return m_state.GetMyAnswer();
		}

		public int GetLeftAnswerNum()
		{
			if( m_state == null ) { return 0; }
			return m_state.GetLeftAnswerNum();
		}

		public int GetRightAnswerNum()
		{
			if( m_state == null ) { return 0; }
			return m_state.GetRightAnswerNum();
		}

		public int GetLeftAnswerRate()
		{
			if( m_state == null ) { return 0; }
			return m_state.GetLeftAnswerRate();
		}

		public int GetRightAnswerRate()
		{
			if( m_state == null ) { return 0; }
			return m_state.GetRightAnswerRate();
		}

		public QuestionnaireAnswerMasterVO GetAnswerMaster( QuestionnaireMasterVO.EAnswerType type )
		{
			return m_master.GetAnswer( type );
		}

		public int GetTotalLeftAnswerNum()
		{
			// The row without a location holds the overall totals; Find returns null when no such
			// row exists, so the list must contain one.
			return m_hometowns.Find( a => !a.HaveLocation() ).GetLeftAnswer();
		}

		public int GetTotalRightAnswerNum()
		{
			return m_hometowns.Find( a => !a.HaveLocation() ).GetRightAnswer();
		}

		public List<QuestionnaireHometownVO> GetLeftHometowns()
		{
			List<QuestionnaireHometownVO> list = m_hometowns.FindAll( a => a.HaveLocation() );
			// Sorting ascending and then reversing gives descending order by left answers; for
			// example counts 5, 20, 12 come out as 20, 12, 5.
			list.Sort( ( a , b ) => a.GetLeftAnswer() - b.GetLeftAnswer() );
			list.Reverse();
			return list;
		}

		public List<QuestionnaireHometownVO> GetRightHometowns()
		{
			List<QuestionnaireHometownVO> list = m_hometowns.FindAll( a => a.HaveLocation() );
			// Same descending ordering as the left list, but keyed on the right answer count.
			list.Sort( ( a , b ) => a.GetRightAnswer() - b.GetRightAnswer() );
			list.Reverse();
			return list;
		}

		public List<QuestionnaireFriendVO> GetLeftFriends()
		{
			// Friends whose answer matches neither LEFT nor RIGHT appear in neither list.
			List<QuestionnaireFriendVO> list = m_friends.FindAll( friend => friend.GetAnswer() == QuestionnaireMasterVO.EAnswerType.LEFT );
			return list;
		}

		public List<QuestionnaireFriendVO> GetRightFriends()
		{
			List<QuestionnaireFriendVO> list = m_friends.FindAll( friend => friend.GetAnswer() == QuestionnaireMasterVO.EAnswerType.RIGHT );
			return list;

		}
	}
}
