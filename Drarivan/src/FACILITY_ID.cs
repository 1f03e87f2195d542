// IDの指定に使う
// EL_FACILITY_MAP_DATA の facilities の順番に依存
public enum FACILITY_ID {
	/// <summary>
	/// Each later member's value is its position in the facilities list, so a new facility goes
	/// just before MAX and the list must be kept in the same order.
	/// </summary>
	NONE	= 0,

	BAKERY			, // ベーカリー
	DAIRY			, // 乳製品工房
	FRYER			, // フライヤー
	SMOKING			, // 燻製小屋
	GRILL			, // グリル
	BLENDER			, // ブレンダー
	POT				, // 鍋
	ICECREAMMAKER	, // アイスクリームメーカー
	KITCHEN			, // キッチン
	CAKEOVEN		, // ケーキオーブン
	TOFUFACTORY		, // 豆腐工房
	STEAMER			, // 蒸し器
	HAMBURGERSHOP	, // ハンバーガーショップ
	PANCAKESHOP		, // パンケーキショップ
	SMOOTHIE		, // スムージー
	FISHBAITFACTORY	, // 釣り餌工房
	BREADFACTORY	, // パン工場
	BBQGRILL		, // バーベキューグリル
	SUSHISHOP		, // すし
	SANDWICHFACTORY	, // サンドイッチ工場
	ODENSTAND		, // おでん台
	CHOCOLATEFACTORY, // チョコレート工場
	FLORIST			, // 花屋
	SCOOPFACTORY	,
	JEWELRYSTUDIO	, // ジュエリーショップ
	RYOTEI			, // 旅亭
	FLOURSHOP		, // 製粉所
	CANDYMAKER		, // 飴工房
	DONUTSHOP		, // ドーナツショップ
	SOUPSHOP		, // スープショップ
	CREPESHOP		, // クレープショップ
	RAMENSHOP		, // ラーメンショップ
	DRESSMAKER		, // ドレスショップ
	BENTOLUNCHER	, // 弁当ショップ
	PASTASHOP		, // パスタショップ
	GELATOSHOP		, // ジェラート工房
	MUSHROOMSHOP	, // きのこ工房
	WOODWORKNEW		, // 木工房
	CAFESHOP		, // カフェ
	/// <summary>
	/// MAX equals the number of real facilities plus one, because NONE takes 0.
	/// </summary>
	MAX				,
}
