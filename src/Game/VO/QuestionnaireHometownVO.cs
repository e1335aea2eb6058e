/*
 * Holds one hometown row's left and right answer counts plus an optional location master, which
 * decides whether the row is a named hometown or not.
 */
namespace Game.VO
{
	public class QuestionnaireHometownVO
	{
		public struct Data
		{
			public string code;
			public int answer1;
			public int answer2;
			public int hometown;
		}

		private Data m_data;
		private LocationCodeMasterVO m_locationMaster;

		public QuestionnaireHometownVO( Data data, LocationCodeMasterVO master )
		{
			m_data = data;
			m_locationMaster = master;
		}

		public int GetLeftAnswer()
		{
			return m_data.answer1;
		}

		public int GetRightAnswer()
		{
			return m_data.answer2;
		}

		public string GetLocationName()
		{
			// Without a location master the name falls back to an empty string instead of
			// throwing.
			if( m_locationMaster == null ) { return string.Empty; }
			return m_locationMaster.GetName();
		}

		public bool HaveLocation()
		{
			// QuestionnaireVO treats the row without a location as the overall total and rows with
			// one as per-hometown entries.
			return m_locationMaster != null;
		}
	}
}
