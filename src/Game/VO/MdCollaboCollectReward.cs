namespace Game.VO
{
	/// <summary>
	/// コラボ用 報酬獲得時のレスポンス
	/// </summary>
	public struct MdCollaboCollectReward
	{
		/// <summary>
		/// One element per reward granted in this response.
		/// </summary>
		public MdCollaboReward[] collect_rewards;
	}

	public struct MdCollaboReward
	{
		public int code;
		public int coin;
		public int free_gem;

		/// コラボ 報酬マスタ
		public CollaboRewardMasterVO master;
	}
}
