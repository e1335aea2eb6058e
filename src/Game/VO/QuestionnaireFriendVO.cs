/*
 * Wraps one friend's entry from a questionnaire response, exposing the friend id and the raw
 * integer answer cast to QuestionnaireMasterVO.EAnswerType.
 */
namespace Game.VO
{
	public class QuestionnaireFriendVO
	{
		public struct ResponseData
		{
			public string code;
			public Data[] friends;
		}

		public struct Data
		{
			public int friend_id;
			public int answer;
		}
		
		private Data m_data;

		public QuestionnaireFriendVO( Data data )
		{
			m_data = data;
		}

		public int GetFriendId()
		{
			return m_data.friend_id;
		}

		public QuestionnaireMasterVO.EAnswerType GetAnswer()
		{
			// The cast is unchecked, so an integer with no matching enum member passes through as
			// is.
			return ( QuestionnaireMasterVO.EAnswerType )m_data.answer;
		}
	}
}
