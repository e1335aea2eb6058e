using UnityEngine;

namespace Game.VO
{
	/// <summary>
	/// 場所番号マスタVO
	/// </summary>
	public class LocationCodeMasterVO
	{
		/// <summary>
		/// 場所番号定義
		/// </summary>
		public struct Data
		{
			/// <summary>
			/// 番号
			/// </summary>
			public int code;

			/// <summary>
			/// 名称
			/// </summary>
			public string name;
		}

		/// <summary>
		/// Data情報
		/// </summary>
		private LocationCodeMasterVO.Data m_data;


		/// <summary>
		/// コンストラクタ
		/// </summary>
		public LocationCodeMasterVO(LocationCodeMasterVO.Data data)
		{
			// Stores a copy of the struct; the VO stays read-only after construction.
			m_data = data;
		}

		/// <summary>
		/// 番号の取得
		/// </summary>
		public int GetCode()
		{
			return m_data.code;
		}

		/// <summary>
		/// 名称取得
		/// </summary>
		public string GetName()
		{
			return m_data.name;
		}
	}
}
