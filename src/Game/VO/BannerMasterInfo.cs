namespace Game.VO
{
/// <summary>
/// Periods are given as separate month, day and time strings with no year, so callers must parse
/// them before comparing.
/// </summary>
public interface BannerMasterInfo
{
	/// <summary>
	/// バナー画像の名前を取得
	/// </summary>
	/// <returns>The data name.</returns>
	string GetDataName();
	/// <summary>
	/// バナー画像のダウンロード場所を取得
	/// 
	/// 開催期間外の場合は、このURLは用いられないため、無い場合は空文字列でOK
	/// </summary>
	/// <returns>The data URL.</returns>
	string GetDataUrl();
	/// <summary>
	/// 開始の月
	/// </summary>
	/// <returns>The start event month.</returns>
	string GetStartEventMonth();
	/// <summary>
	/// 開始の日
	/// </summary>
	/// <returns>The start event day.</returns>
	string GetStartEventDay();
	/// <summary>
	/// 終了の月
	/// </summary>
	/// <returns>The end event month.</returns>
	string GetEndEventMonth();
	/// <summary>
	/// 終了の日
	/// </summary>
	/// <returns>The end event day.</returns>
	string GetEndEventDay();
 	/// <summary>
 	/// 開始の時刻
 	/// </summary>
 	/// <returns>The start event time.</returns>
	string GetStartEventTime();
	/// <summary>
	/// 終了の時刻
	/// </summary>
	/// <returns>The end event time.</returns>
	string GetEndEventTime();

    string GetEventShopName();
}
}
