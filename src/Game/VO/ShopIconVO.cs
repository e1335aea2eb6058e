namespace Game.VO
{
	/// <summary>
	/// ショップアイコンＶＯ.
	/// </summary>
	public class ShopIconVO : TrophyVO
	{
		/* enum */

		/* const */

		/* params */

		/// <summary>
		/// ショップアイコンマスタ
		/// </summary>
		private ShopIconMasterVO m_shopIconMaster;

		/* property */

		/* function */

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="data"></param>
		public ShopIconVO(TrophyVO.Data data)
			: base(data)
		{
		}

		/// <summary>
		/// トロフィーマスタ取得
		/// </summary>
		/// <returns></returns>
		protected override TrophyMasterVO GetTrophyMaster()
		{
			// Returns null until SetShopIconMaster is called, which is what the TrophyVO base then
			// receives.
			return m_shopIconMaster;
		}

		/// <summary>
		/// ショップアイコンマスタセット
		/// </summary>
		/// <param name="value"></param>
		public void SetShopIconMaster(ShopIconMasterVO value)
		{
			// This master supplies the trophy data for the base class through GetTrophyMaster.
			m_shopIconMaster = value;
		}

	}
}
