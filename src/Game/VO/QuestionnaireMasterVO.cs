using System.Collections.Generic;
using UnityEngine;
using Core;

namespace Game.VO
{
	/// <summary>
	/// アンケートVOクラス
	/// </summary>
	public class QuestionnaireMasterVO
	{
		/// <summary>
		/// アンケートマスタデータ
		/// </summary>
		public struct Data
		{
			/// <summary>
			/// アンケートデータのコード
			/// </summary>
			public string code;

			/// <summary>
			/// アンケート表示開始日
			/// </summary>
			public string start_time;

			/// <summary>
			/// アンケート表示国
			/// </summary>
			public int country;

			/// <summary>
			/// アンケートの種類
			/// </summary>
			public int question_type;

			/// <summary>
			/// イベントID
			/// </summary>
			public string event_code;

			/// <summary>
			/// バナー画像URL
			/// </summary>
			public string banner_image;

			/// <summary>
			/// アンケートのタイトル文章
			/// </summary>
			public string title;

			/// <summary>
			/// アンケートの本文
			/// </summary>
			public string body;

			/// <summary>
			/// アンケート答え
			/// </summary>
			public QuestionnaireAnswerMasterVO.Data[] answers;
		}

		/// <summary>
		/// アンケート回答者
		/// </summary>
		public enum EAnswerType
		{
			/// <summary>
			/// NONE has no answer; GetAnswer returns null for it.
			/// </summary>
			NONE = 0,
			LEFT = 1,
			RIGHT = 2,
		} 

		/// <summary>
		/// アンケート種類
		/// </summary>
		public enum EQuestionType
		{
			/// <summary>
			/// 未指定
			/// </summary>
			NON = 0,

			/// <summary>
			/// 通常のアンケート
			/// </summary>
			NORMAL = 1,

			/// <summary>
			/// コラボのアンケート
			/// </summary>
			COLLABO = 2,
		}

		/// <summary>
		/// アンケートマスターデータ
		/// </summary>
		private Data			m_data;

		/// <summary>
		/// アンケート選択肢
		/// </summary>
		private List<QuestionnaireAnswerMasterVO> m_answers;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public QuestionnaireMasterVO(Data data, QuestionnaireAnswerMasterVO[] answers)
		{
			m_data = data;
			// Copies the array into a new list, whereas the List overload below keeps the caller's
			// list itself.
			m_answers = new List<QuestionnaireAnswerMasterVO>(answers);
		}

		public QuestionnaireMasterVO(Data data, List<QuestionnaireAnswerMasterVO> answers)
		{
			m_data = data;
			m_answers = answers;
		}
		public QuestionnaireMasterVO(Data data, QuestionnaireAnswerMasterVO left, QuestionnaireAnswerMasterVO right)
		{
			m_data = data;
			m_answers = new List<QuestionnaireAnswerMasterVO>();
			m_answers.Add(left);
			m_answers.Add(right);
		}

		/// <summary>
		/// コードの取得
		/// </summary>
		public string GetCode()
		{
			return m_data.code;
		}

		/// <summary>
		/// コラボアイコン画像
		/// </summary>
		public string GetCollaboIconUrl()
		{
			return m_data.banner_image;
		}

		/// <summary>
		/// 題名
		/// </summary>
		public string GetTitle()
		{
			return m_data.title;
		}

		/// <summary>
		/// アンケート本分
		/// </summary>
		public string GetBody()
		{
			return m_data.body;
		}

		/// <summary>
		/// アンケート種類を取得する
		/// </summary>
		public QuestionnaireMasterVO.EQuestionType GetQuestionType()
		{
			// Cast is unchecked, so an unknown question_type yields an unnamed enum value that is
			// neither NORMAL nor COLLABO.
			return (QuestionnaireMasterVO.EQuestionType)m_data.question_type;
		}

		/// <summary>
		/// コラボである確認
		/// </summary>
		public bool IsCollabo()
		{
			return GetQuestionType() == EQuestionType.COLLABO;
		}

		/// <summary>
		/// アンケートの答えを取得
		/// </summary>
		/// <param name="type"> 左か右の答え</param>
		public QuestionnaireAnswerMasterVO GetAnswer(EAnswerType type)
		{
			QuestionnaireAnswerMasterVO answer = null;
			switch (type)
			{
				// LEFT and RIGHT are the first two answers in list order; fewer than two answers
				// throws ArgumentOutOfRangeException.
				case EAnswerType.LEFT: answer = m_answers[0]; break;
				case EAnswerType.RIGHT: answer = m_answers[1]; break;
				default: break;
			}
			return answer;
		}
	}
}
