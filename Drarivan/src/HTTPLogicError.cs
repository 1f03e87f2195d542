/// <summary>
/// Each member name holds a server error number while its value is a 0-based index, so the index
/// and the code inside the name are separate values.
/// </summary>
public enum HTTPLogicError
{
	ERROR_001001	= 0, //	不明なエラー
	ERROR_002001	= 1, //	BAN
	ERROR_002002	= 2, //	退会
	ERROR_003001	= 3, //	大量ログイン
	ERROR_003002	= 4, //	外部BOT
	ERROR_003003	= 5, //	クリティカル累積
	ERROR_003004	= 6, //	ミッション領域へアクセス
	ERROR_003005	= 7, //	DB記録ミスマッチ
	ERROR_003006	= 8, //	カウンター不正
	ERROR_003007	= 9, //	不正リクエスト
	ERROR_003008	= 10, //	いまだけ期間外
	ERROR_004001	= 11, //	誕生日データがすでにある
	ERROR_004002	= 12, //	2020年まで未来
	ERROR_004003	= 13, //	1970年まで過去
	ERROR_004004	= 14, //	なめてる
	ERROR_004005	= 15, //	アイテム不正
	ERROR_004006	= 16, //	協会アイテムが不正
	ERROR_004007	= 17, //	不正アイテム名
	ERROR_004008	= 18, //	tableがデータベースオブジェクトにない
	ERROR_004009	= 19, //	該当IDデータがない
	ERROR_004010	= 20, //	ストーリー時間外
}
