/*
 * Read-only wrapper over the recommendation result fields carried in a questionnaire state's
 * event_result; every getter returns its raw field unchanged, so any of them may be null when the
 * server omitted it.
 */
namespace Game.VO
{
	public class QuestionnaireRecommendItemVO
	{
		public struct Data
		{
			public string event_code;
			public string result_title;
			public string result_body;
			public string result_name;
			public string result_url;
			public string result_link;
			public string result_url_name;
		}
		
		private Data m_data;

		public QuestionnaireRecommendItemVO( Data data )
		{
			m_data = data;
		}

		public bool HaveRecommend()
		{
			// A recommendation exists only when event_code is neither null nor empty;
			// QuestionnaireStateVO.HaveRecommend depends on this check, so the other fields are
			// not inspected at all.
			return !string.IsNullOrEmpty( GetEventCode() );
		}

		public string GetEventCode()
		{
			return m_data.event_code;
		}

		public string GetTitle()
		{
			return m_data.result_title;
		}

		public string GetBody()
		{
			return m_data.result_body;
		}

		public string GetName()
		{
			return m_data.result_name;
		}

		public string GetImageUrl()
		{
			return m_data.result_url;
		}

		public string GetLink()
		{
			return m_data.result_link;
		}

		public string GetLinkName()
		{
			return m_data.result_url_name;
		}
	}
}
