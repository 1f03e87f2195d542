using UnityEngine;

/// <summary>
/// Values are explicit, so reordering leaves them fixed; default(ShopType) is CROP (0), not NONE.
/// </summary>
public enum ShopType
{
	NONE		= -1,		//返値なしの場合
	
	CROP		= 0,		//作物
	BUILDING	= 1,		//施設
	ANIMAL		= 2,		//動物
	DECORATION	= 3,		//装飾
	
	SEASON		= 4,		//季節アイテム
	NONSEASON	= 5,		//季節なしアイテム
	NYANKO		= 6,		//ゲートニャンコ
	TREE		= 7,		//樹木	ここまではelementに設置可能アイテム
	
	BOX			= 8,		//BOX入れ	
	TOOL		= 9,		//道具
	
	FISHINGBAIT = 10,		//釣り餌
	FISHINGROD	= 11,		//釣り竿
	FISH		= 12,		//釣った魚　ここまではWindowFishing_shopItemsに登録不可能

	ACCESSORIESSET  = 13,	//アクセサリーセットor福袋
	ACCESSORIES		= 14,	//アクセサリー

	FLOWER		= 15,		//花
	FLOWERSEED	= 16,		//花の種

	JEWELLERY	= 17,		//宝石　ここまでは建物の中にあるINFOから取れるショップ
	MINERAL		= 18,		//鉱石
	EXPLORERTOOL= 19,		//探索船用上位道具
	
	MATERIAL	= 20,		//素材
	FISHERYBOAT	= 21,		//プレゼント漁船ドック
	ACCESSORIES_BUYABLE	= 22,		//アクセサリー購入可能他UIカテゴリ
	ACCESSORIES_NONBUYABLE	= 23,		//アクセサリー購入非可能他UIカテゴリ
	CATSHOP		= 24,		//猫ショップ

	CRUISESHIP	= 25,		//探索船ボートNPCのお店
	EVENTBREED	= 26,		//子猫ブリードイベント用
	ITEMPACK	= 27,		//期間限定アイテムパックイベント用

	ANIMAL_FRUIT= 28,		// 外部施設に動物を預けて、果実を作る

	BLUEPRINT	= 29,		// アップグレード用設計図

	UPGRADEEVENT= 30,		// アップグレードイベント用

	PRODUCT_MAIN= 31,		// デコパーツ作成
	PRODUCT_SUB	= 32,		// デコパーツ作成なんか

	EASEL		= 33,		// イーゼル風景画アイテム

	PUZZLE_PIECE= 34,		//パズルピース

	CDP_MAIN	= 35,		// CDP関連のメインパネル
	CDP_SUB		= 36,		// CDP関連のサブパネル

	EVENT_FACILITY		= 37,		// 期間限定アイテムパックイベント用(CREAM複数生産時)
	EVENT_FACILITY_ITEM	= 38,
	EVENT_FACILITY_TICKET	= 39,
	EVENT_FACILITY_POINT	= 40,

	ITEMPACK_COIN	= 41,

	DEFAULT		= 42,		// スロット枠(レベルアップ報酬、ショップに並ばない)
	FUNCTION	= 43,		// 機能解放(収穫など)
	STAFF		= 44,		// 外部から増やせないアイテム

	/// <summary>
	/// MAX takes 45, one above STAFF; new types added before it push it up with them.
	/// </summary>
	MAX
}
