/// <summary>
/// Codes are grouped by thousands, one block per server area, and each value must match the number
/// the server sends.
/// </summary>
public enum ErrorCode
{
	NON_ERROR = 0,	//正常

	ERR_UNKNOWN = 1001,//不明なエラー

	ERR_BAN_USER			= 2001,	// 利用停止
	ERR_RESIGNED_USER		= 2002, // 退会
	ERR_INVALID_USER		= 2003, // 無効なユーザー

	ERR_USER_EMPTY_DEVICE_ID	= 3001, // DeviceIdが未送信
	ERR_USER_ALREADY_REGISTRY	= 3004, // 既に登録完了

	ERR_SAVE_EMPTY_USERID			= 4001,	// 未送信 userid
	ERR_SAVE_EMPTY_LEVEL			= 4002,	// 未送信 level
	ERR_SAVE_EMPTY_EXP				= 4003,	// 未送信 exp
	ERR_SAVE_EMPTY_MONEY                    = 4004,	// 未送信 money
	ERR_SAVE_EMPTY_FIELD                    = 4005,	// 未送信 field
	ERR_SAVE_NO_USER_RECORD                 = 4006,	// レコードが存在しない。
	ERR_SAVE_NO_USERFIELD_RECORD            = 4007,	// レコードが存在しない。

	ERR_USERAGE_EMPTY_BIRTH		= 5001,// 未送信 birth
	ERR_USERAGE_INVALID_BIRTH		= 5002,// 不正な日時フォーマット
	ERR_USERAGE_ALREADY_SET_BIRTH    = 5003,// 誕生日登録済

	ERR_GOLD_INVALID_TYPE	= 6001,	// 未送信 type
	ERR_GOLD_LACK_GOLD		= 6002,	// ゴールドが足りない

	ERR_ROCKSTAR_TIME = 7001,		// ストーリー時間外

	/// <summary>
	/// These codes jump straight from the 7000s to 14000, and each keeps the server's own number
	/// within its block.
	/// </summary>
	ERR_USERSETTING_EMPTY_PASSWORD          = 14001,// 未送信 password
	ERR_USERSETTING_ALREADY_SET_PASSWORD    = 14002,// 既にパスワード登録済
	ERR_USERSETTING_INPUT_CURRENT_PASSWORD  = 14003,// 現在のパスワードが入力されていない
	ERR_USERSETTING_INVALID_PASSWORD        = 14004,// 不正なパスワードフォーマット
	ERR_USERSETTING_NOT_SAME_CURRENT_PASSWORD = 14005,// 現在のパスワードが違う

	ERR_FRIEND_ALREADY_FOLLOW			= 18014, //既に申請済み
	ERR_FRIEND_CAN_NOT_APPLY_OVER_MY_FOLLOW_MAX_COUNT	= 18015, //申請主数が申請可能数を超えています

	ERR_FRIENDISLAND_ALREADY_REGISTERED     = 20004,		// 既に登録済
	ERR_FRIENDISLAND_LACK_GOLD              = 20009,		// ゴールドが足りない。
	ERR_FRIENDISLAND_ALREADY_LIKE           = 20013,		// 既にいいね済

	ERR_SNS_TWITTER_ALREADY_DEPOSIT 	    = 25002,//既に付与済み
	ERR_SNS_TWITTER_OUT_OF_TERM				= 25003,//期間外

	ERR_MISSION_ALREADY_COMPLETED			= 27001, //既にミッションは達成済み
	ERR_MISSION_ABNORMAL_EXECUTION			= 27002, //異常な実行
}
