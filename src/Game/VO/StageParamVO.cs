/*
 * Holds one stage flag, whether player operation is disabled, in a private struct read and written
 * through IStageParamVO accessors.
 */
using UnityEngine;

namespace Game.VO
{
	public class StageParamVO : IStageParamVO
	{
		public StageParamVO()
		{
		}

		public void SetIsOperationDisable(bool value)
		{
			m_data.isOperationDisable = value;
		}

		public bool IsOperationDisable()
		{
			return m_data.isOperationDisable;
		}

		private struct Data
		{
			public bool isOperationDisable;
		}

		private Data m_data;
	}
}
