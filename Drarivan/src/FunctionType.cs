/// <summary>
/// 実績でおまけした機能
/// </summary>
using UnityEngine;

/// <summary>
/// Values are explicit; a new feature takes the next unused number and none is reused.
/// </summary>
public enum FunctionType{
	NONE = 0,
	EXPLORER		= 1, //孤島探索
	FISHERY			= 2, //釣り
	RYOTEI			= 3, //旅亭
	SUSHI			= 4, //すし
	SNS_TWITTER		= 5, //ツイッター
	FLOURSHOP		= 6,
	FLOWER			= 7,
	CANDYMAKER		= 8, //飴工房
	PUMPKIN			= 9, //カボチャのおばけ
	AUTUMN_FLOWER	= 10, //秋の花
	FLOWERBOOK		= 11, //花の図鑑
	SECOND_ISLAND   = 12, //第二島ストーリー
	MISSION         = 13, //ミッション
	SECOND_ANNIVERSARY = 14, //2周年記念イベント
	DRESSMAKER 		= 15, //ドレス工房
	BENTO 			= 16, //お弁当屋
	PASTASHOP 		= 17, //パスタ工房
 	FACILITY_ENHANCE = 18, //施設のレベルが上がった
	GELATOSHOP 		= 19, //ジェラート工房
	TRAVELER 		= 20, //レアな旅行者がきました
	MUSHROOMSHOP 	= 21, //きのこ工房
	PUZZLE_EVENT 	= 22, //パズルイベント
	/// <summary>
	/// These numbers are fixed and not tied to their position, so gaps or reordering leave existing
	/// values unchanged.
	/// </summary>
	FISHBAIT14 		= 23,
	RESTAURANT 		= 24,//カフェのレストラン
	ANNIV3RD        = 25, //3周年ログイン
	FISHBAIT15      = 26,
	WOODWORK 		= 27, //木工房
	PUTAWAY 		= 28, //PUT AWAY実績
	CAFESHOP 		= 29, //カフェ
}
