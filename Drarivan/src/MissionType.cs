using UnityEngine;

/// <summary>
/// Values are implicit from NONE = 0, so default(MissionType) is NONE; inserting a member shifts
/// every later value.
/// </summary>
public enum MissionType
{
	NONE,
	ORDER,				//注文（自分で作る）
	ORDERITEM,						//注文と同じ
	FACILITY,						//施設使用
	FLOWER,							//花
	FISHING,						//魚
	CAVE,							//探索船
	HARVEST,						//収穫（商品）
	ANIMAL,							//同種動物
	TREE,							//樹木収穫
	COIN,							//コイン発生
	NYANKO,							//ゲートニャンコ
	EXTEND,							//畑拡張
	EXTENDBRIDGE,					//橋増築
	EXTENDSLOPE,					//斜面増築
	EXTENDTRAM,						//トラム増築
	BOAT,							//改造度
	MISSION,						//達成ミッション数
	EVENTMISSION,					//イベントミッション達成数
	EXTENDBEACH,					//砂浜増築
	BREEDEVENT,						//ブリードイベント
	ITEM,							//アイテム作成
	FIREWORKS,						//花火（星の隕石）
	EXTEND_TRAVELER,				//本棚増築ミッション
	TRAVELER,						//トラベラーの本設置ミッション
	TRAVELER_ACC_CHANGE,			//トラベラー衣装変更ミッション
	TRAVELER_COLOR_CHANGE,			//トラベラー髪色変更ミッション
	HIDESEEK,						//かくれんぼ
	TOTAL_ITEM,						//累計アイテム作成数
	SET_FACILITY,					//施設を設置
	SET_ANIMAL,						//動物を設置
	ORDER_CANCEL,					//注文のキャンセル
	REMOTE,							//遠隔ミッション
	AGGREGATE,						//まとめミッション
	BREEDEVENT_POINT,				//ブリードイベントポイント
	/// <summary>
	/// UPGRADE is 35; new kinds appended after it leave earlier values unchanged.
	/// </summary>
	UPGRADE, //加工
}
