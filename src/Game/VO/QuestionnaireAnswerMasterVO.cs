using UnityEngine;
using Core;

namespace Game.VO
{
	/// <summary>
	/// 選択肢VOクラス
	/// </summary>
	public class QuestionnaireAnswerMasterVO
	{
		/// <summary>
		/// 選択肢マスタデータ
		/// </summary>
		public struct Data
		{
			/// <summary>
			/// 選択肢の表示の並び
			/// </summary>
			public int answer_index;

			/// <summary>
			/// 選択肢の文字
			/// </summary>
			public string answer_name;

			/// <summary>
			/// 選択肢の画像URL
			/// </summary>
			public string answer_image;

			/// <summary>
			/// 選択肢のリンク先URL
			/// </summary>
			public string answer_link;

			/// <summary>
			/// 選択肢リンク先のメッセージ
			/// </summary>
			public string answer_link_name;
		}

		/// <summary>
		/// アンケートマスターデータ
		/// </summary>
		private Data            m_data;
		/// <summary>
		/// Only set via SetParent; GetCode throws NullReferenceException until a parent is
		/// attached.
		/// </summary>
		private QuestionnaireMasterVO m_parent;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public QuestionnaireAnswerMasterVO(Data data)
		{
			m_data = data;
		}

		public void SetParent(QuestionnaireMasterVO parent)
		{
			m_parent = parent;
		}

		public string GetName()
		{
			return m_data.answer_name;
		}

		/// <summary>
		/// Answers have no code of their own and report the code of their questionnaire.
		/// </summary>
		public string GetCode()
		{
			return m_parent.GetCode();
		}


		public string GetImageUrl()
		{
			return m_data.answer_image;
		}

		public string GetLink()
		{
			return m_data.answer_link;
		}

		public string GetLinkTitle()
		{
			return m_data.answer_link_name;
		}

		public int GetAnswerIndex()
		{
			return m_data.answer_index;
		}

		public bool IsHaveLink()
		{
			// A null or empty link both count as no link.
			return !string.IsNullOrEmpty(GetLink());
		}
	}
}
