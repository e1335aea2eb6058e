/// <summary>
/// 設定ＶＯ.
/// </summary>
public class SettingsVO 
{ 
	/* enum */

	/* const */

	/* params */

	/// <summary>
	/// 内容データ
	/// </summary>
	private Data m_data;

	/// <summary>
	/// 内容データ型
	/// </summary>
	public struct Data
	{
		// アセットバージョン
		public string asset_versions;
		// アセットバージョン番号
		public string asset_version_num;
	}

	/* property */

	/* function */

	/**
	* コンストラクタ
	*/
	public SettingsVO( Data data )
	{
		// Both values are kept as strings exactly as received and are not parsed here.
		m_data = data;
	}

	/**
	* アセットバージョンの取得
	*/
	public string GetAssetVersions()
	{
		return m_data.asset_versions;
	}

	/// <summary>
	/// アセットバージョン番号を取得する
	/// </summary>
	/// <returns></returns>
	public string GetAssetVersionNum()
	{
		return m_data.asset_version_num;
	}
}
