/*
 * Turns a questionnaire reward's coin, gem and experience amounts into display text, one line per
 * non-zero amount, and only when the reward was accepted.
 */
namespace Game.VO
{
	public class QuestionnaireRewardVO
	{
		public struct Data
		{
			public int coin;
			public int free_gem;
			public int paid_gem;
			public int exp;
			public bool accept;

			/// <summary>
			/// A struct constructor must assign every field, so all amounts start at zero and only
			/// the accept flag is configurable.
			/// </summary>
			public Data( bool _accept = false )
			{
				coin = 0;
				free_gem = 0;
				paid_gem = 0;
				exp = 0;
				accept = _accept;
			}
		}

		private Data m_data;

		public QuestionnaireRewardVO( Data data )
		{
			m_data = data;
		}

		public string GetRewardText()
		{
			if( !m_data.accept ) { return string.Empty; }
			// Zero amounts contribute empty strings; for example coin 100, free_gem 5, paid_gem 3,
			// exp 0 yields a coin line for 100 and a gem line for 8, each ending in a newline.
			return GetCoin() + GetGem() + GetExp();
		}

		private string GetCoin()
		{
			if( m_data.coin == 0 ) { return string.Empty; }
			return "コイン × " + m_data.coin + "\n";
		}

		private string GetGem()
		{
			// Free and paid gems are summed into a single figure, so the text never shows which
			// kind was granted.
			if( ( m_data.free_gem + m_data.paid_gem ) == 0 ) { return string.Empty; }
			return "ジェム × " + ( m_data.free_gem + m_data.paid_gem ) + "\n";
		}

		private string GetExp()
		{
			if( m_data.exp == 0 ) { return string.Empty; }
			// The experience line is last, so it carries no trailing newline.
			return "経験値 × " + m_data.exp;
		}

		public bool IsAccept()
		{
			return m_data.accept;
		}
	}
}
