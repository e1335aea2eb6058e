namespace Game.VO
{
	/// <summary>
	/// コラボ アンロック報酬
	/// </summary>
	public struct MdCollaboUnlockStageRewards
	{
		public int coin;
		public int free_gem;
	}

	/// <summary>
	/// コラボ ホール情報
	/// </summary>
	public struct MdCollaboUnlockStageCollabo
	{
		public bool unlocked;
		public MdCollaboUnlockStageRewards rewards;
	}

	/// <summary>
	/// コラボ ホールアンロック レスポンス情報
	/// </summary>
	public struct MdCollaboUnlockStage
	{
		/// <summary>
		/// The response nests collabo.unlocked and collabo.rewards, so these names mirror the JSON
		/// shape.
		/// </summary>
		public MdCollaboUnlockStageCollabo collabo;
	}
}
