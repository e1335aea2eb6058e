namespace Game.Model
{
//Game Server の HTTPステータス
public static class ApiStatus{


//Game Server 独自エラー
	public enum EApplicationStatus{
		/// <summary>
		/// 1192 and 1193 equal ErrorCode's Request_ForceMaintenanceMode and
		/// Request_ForbiddenClientError.
		/// </summary>
		FORCE_MAINTENANCE = 1192, 	///< 強制メンテ中
		FORCE_BINARY_UPDATE = 1193,	///< 強制バイナリ更新が必要
		CLOSED_APPLICATION = 1196,  ///< 強制終了
	}

	public enum EHttpStatus
	{
		/// <summary>
		/// Negative values cannot be HTTP codes; they mark client-side states.
		/// </summary>
		CAN_NOT_CONNECT_SERVER = -2,///< サーバに接続できない

		OFFLINE = -1,		///< オフライン中
		SUCCESS = 200,      ///< 成功
		BAD_REQUEST = 400,  ///< リクエストに問題あり
		FORBIDDEN = 403, ///< リクエストを拒否された
		NOT_FOUND = 404, ///< データが見つからない
		INTERNAL_ERROR = 500, ///< サーバー内部エラー
		MAINTENANCE = 503, ///< サーバー メンテナンス中
	}

}

}
