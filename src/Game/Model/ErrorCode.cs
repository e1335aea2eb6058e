namespace Game.Model
{
	/// <summary>
	/// エラーコード
	/// APIリファレンスとの整合性はとる
	/// </summary>
	public enum ErrorCode
	{
		//リクエスト共通
		Request_InvalidParamsError = 1101,  ///< パラメータエラー
		/// <summary>
		/// Values follow the server's numbering, so keep them unchanged; the hundreds mark the
		/// group: 11xx request, 12xx user, 13xx-14xx play, 15xx event, 16xx collabo, 2xxx DALTALOR.
		/// </summary>
		Request_UserNotFound = 1102,
		Request_InvalidRequestError = 1103,
		Request_ResponseSizeLarge = 1104,
		Request_DecodeError = 1105,
		Request_NoTokenError = 1106,
		Request_ForbiddenFormatError = 1107,
		Request_UnknownClientError = 1108,
		Request_InvalidJsonRequestError = 1109,
		Request_NeedEncryptError = 1110,
		/// <summary>
		/// 1191-1193 sit apart from 1101-1110; 1192 and 1193 equal EApplicationStatus
		/// FORCE_MAINTENANCE and FORCE_BINARY_UPDATE.
		/// </summary>
		Request_MaintenanceMode = 1191,
		Request_ForceMaintenanceMode = 1192,
		Request_ForbiddenClientError = 1193,

		//ユーザー
		User_InvalidUUIDError = 1201,
		User_UUIDAlreadyUsed = 1202,
		/// <summary>
		/// Listed ahead of 1203-1207, but only the explicit numbers count, not the order here.
		/// </summary>
		User_NotEnoughCoinError   = 1208,      ///< コインが足りない
		User_NotEnoughGemError    = 1209,      ///< ジェムが足りない
		User_UnknownDeviceError = 1203,  ///< 不正な端末情報
		User_InvalidNameError = 1204, ///< 不正なユーザー名
		User_UnknownProfileError = 1205,
		User_AccountLocked = 1206,
		User_AccountPurged = 1207,
		User_ResourceOverflowError = 1210,      ///< リソースの保有数超過
		User_UnknownCountryError = 1211,
		User_TransferIntervalError = 1212,  ///< 前回の引き継ぎ作業から24hたっていない
		User_UnknownLanguageError = 1213,
		User_CurrentVersionReviewed = 1214,
		/// <summary>
		/// Numbering skips from 1214 to 1219; no codes are defined for 1215-1218.
		/// </summary>
		User_BingoExtendMonth = 1219,
		User_AllBingoAlreadyOpened = 1220,
		User_BingoExtendDay = 1221,

		//ゲーム進行
		Play_UnknownMasterError = 1301, ///< 使用しているマスターが古い

		Play_StageLockedError = 1302,       ///< ステージがロック中
		///ステージのロックを解除するには1つ前のステージをクリアしていなければならない

		Play_InvalidStageResultError = 1303,///< リザルトデータが不正
		Play_StageUnlockFailedError = 1304,///< ステージのロック解除に失敗した
		Play_StageUpgradeFailedError = 1305,///< ステージの昇格に失敗した
		Play_InvalidPlayLogError = 1306,
		Play_AreaLockedError = 1307,
		Play_MailNotFoundError = 1311,
		Play_InvalidQuestionError = 1321,
		Play_AchievementNotFoundError = 1331, ///< 実績(称号)データが見つからない
		Play_AchievementNotAchieved = 1332, ///< 実績(称号)を獲得できていない
		Play_AchievementAlreadyReceived = 1333, ///< 実績(称号)を既に獲得済み
		Play_InvalidParamsError = 1334,
		Play_InvalidParamsAlertError = 1335,
		Play_StageAlreadyUpgradeError = 1336,
		Play_StageUpgradingError = 1337,

		Play_ExpiredCampaignError = 1401, ///< 0:00をまたいだ状態でプレイログを送信した

		//イベント
		Event_EventUnavailable = 1501, ///< 期限切れ等で利用できないイベント
		Event_ExistAvailableEvent = 1502,  ///< 使用できるイベントが無い

		//コラボ
		Collabo_StampSystemUnavailable = 1601,
		Collabo_AlreadyStamped = 1602,
		Collabo_CollaboUnavailable = 1603,
		Collabo_CannotStamp = 1604,

		/// <summary>
		/// 2101-2114 are failures of single operations; 2901-2999 below cover maintenance, timeout
		/// and unknown failures.
		/// </summary>
		DALTALOR_UserCreateFailed = 2101, ///< ユーザー登録に失敗
		DALTALOR_UserUpdateFailed = 2102, ///< ユーザー情報の更新に失敗
		DALTALOR_UserNotRegistered = 2103, ///< ユーザー未登録
		DALTALOR_UserNotFound = 2104,
		DALTALOR_UserInfoGetFailed = 2105, ///< ユーザー情報取得に失敗
		DALTALOR_LoginCreateFailed = 2106,

		DALTALOR_DepositCreateFailed = 2107, ///< デポジット情報の登録に失敗
		DALTALOR_DepositUpdateFailed = 2108, ///< デポジット情報の更新に失敗
		DALTALOR_UUIDNotFoundError = 2109,
		DALTALOR_CESAAgeError = 2110,
		DALTALOR_DuplicateReceipt = 2111,
		DALTALOR_InvalidReceipt = 2112,
		DALTALOR_DepositAppleStoreError = 2113,
		DALTALOR_DepositAppleStoreServerError = 2114,

		DALTALOR_MaintenanceError = 2901,
		DALTALOR_TimeoutError = 2902, ///< サーバとの通信がタイムアウトした
		DALTALOR_UnknownError = 2999,

		/// <summary>
		/// -1 falls outside every server range, so it cannot equal a real code.
		/// </summary>
		Unknown = -1,                ///< 不明なエラー
	}
}
