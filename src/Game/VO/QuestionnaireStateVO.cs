/*
 * Holds a questionnaire's aggregated answer counts, the user's own answer and an optional
 * recommendation, and derives left and right answer percentages from the two counts.
 */
namespace Game.VO
{
	public class QuestionnaireStateVO
	{
		public struct Data
		{
			public string code;
			public int answer1;
			public int answer2;
			public int user_answer;
			/// <summary>
			/// Only the raw recommendation fields arrive here; a QuestionnaireRecommendItemVO must
			/// be attached separately through SetRecommend.
			/// </summary>
			public QuestionnaireRecommendItemVO.Data event_result;
		}
		
		private Data m_data;
		private QuestionnaireRecommendItemVO m_recommend;

		public QuestionnaireStateVO( Data data )
		{
			m_data = data;
		}

		public void SetRecommend( QuestionnaireRecommendItemVO value )
		{
			m_recommend = value;
		}

		public QuestionnaireRecommendItemVO GetRecommend()
		{
			return m_recommend;
		}

		public bool HaveRecommend()
		{
			// False both when no recommendation was attached and when the attached one has an
			// empty event code.
			return m_recommend != null && m_recommend.HaveRecommend();
		}

		public string GetCode()
		{
			return m_data.code;
		}

		public int GetLeftAnswerNum()
		{
			return m_data.answer1;
		}

		public int GetRightAnswerNum()
		{
			return m_data.answer2;
		}

		public int GetLeftAnswerRate()
		{
			// Both rates divide by the same total of answer1 plus answer2; for example 30 and 70
			// give a total of 100.
			return Core.Utils.GetPercent( GetLeftAnswerNum() , GetTotalAnswerNum() );
		}

		public int GetRightAnswerRate()
		{
			return Core.Utils.GetPercent( GetRightAnswerNum() , GetTotalAnswerNum() );
		}

		private int GetTotalAnswerNum()
		{
			return m_data.answer1 + m_data.answer2;		
		}

		public QuestionnaireMasterVO.EAnswerType GetMyAnswer()
		{
			return ( QuestionnaireMasterVO.EAnswerType )m_data.user_answer;
		}

		public void SetMyAnswer( QuestionnaireMasterVO.EAnswerType type )
		{
			SetMyAnswer( ( int )type );
		}

		public void SetMyAnswer( int type )
		{
			// Writes into this object's own copy of the Data struct, so the change is visible
			// through GetMyAnswer.
			m_data.user_answer = type;
		}
	}
}
