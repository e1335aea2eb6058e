namespace Game.VO
{
	/// <summary>
	/// コラボ レベル毎のスコア
	/// </summary>
	public struct MdCollaboStageStatusLevel
	{
		/// <summary>
		/// レベル
		/// </summary>
		public int level;

		/// <summary>
		/// スコア
		/// </summary>
		public int score;

		/// <summary>
		/// 最大売上
		/// </summary>
		public int max_earnings;

		/// <summary>
		/// スコアによる評価
		/// </summary>
		public int earnings_stars;

		/// <summary>
		/// スタンプ設置済み・未設置
		/// </summary>
		public bool stamped;
	}

	/// <summary>
	/// コラボ ステージ状態（レスポンス用）
	/// </summary>
	public struct MdCollaboStageStatus
	{
		/// <summary>
		/// アンロック済み・未アンロック
		/// </summary>
		public bool unlocked;

		/// <summary>
		/// レベル毎の情報
		/// </summary>
		public MdCollaboStageStatusLevel[] levels;

        /// <summary>
        /// スタンプ枚数
        /// </summary>
        public int stamp_count;

        /// <summary>
        /// スタンプ更新
        /// </summary>
        public bool stamp_updated;
    }
}
