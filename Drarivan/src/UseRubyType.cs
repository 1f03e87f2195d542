/*
 * Ruby-spending cases numbered implicitly from 0 after NONE (-1), up to 34.
 */
using UnityEngine;

/// <summary>
/// ルビーで解決を分ける
/// スキップの項目とニャンココインで交換の項目は別物なので混同しない
/// </summary>
public enum UseRubyType
{
	/// <summary>
	/// Minus one leaves 0 for skiptime_crops, the first real case.
	/// </summary>
	NONE = -1,

	skiptime_crops,
	skiptime_fruit,
	skiptime_animal,
	skiptime_goods,
	skiptime_building,
	skiptime_visitor,
	skiptime_extendfield,
	skiptime_fishingrod,
	skiptime_fishingbait,
	shortage_material,
	shortage_orderitem,

	/// <summary>
	/// Values continue without gaps: shortage_tools is 11, following shortage_orderitem at 10.
	/// </summary>
	shortage_tools,
	shortage_explorertools,
	shortage_material_boat_repair,
	shopitem_decoparts,
	buy_money,
	
	extend_facilitybox,
	extend_animalbox,
	buy_animal,
	buy_fishingrod,
	skiptime_flowers,

	skiptime_explorer,
	skiptime_visitor_event,
	skiptime_fishery,
	skiptime_repair_boat,
	buy_accessory,

	shortage_event_order,
	skiptime_event_order, // @ダイヤスキップ対応
	skiptime_event_breed,  // @ダイヤスキップ対応
	shortage_event_breed, // @ダイヤスキップ対応

	skiptime_upgrade_event,		// アップグレードイベント
	skiptime_facility_deco,		// デコパーツ完了まで
	skiptime_repair_traveler,	// とりかえばや旅人の建設まで
	skiptime_traveler,			// とりかえばや旅人の作成まで

	/// <summary>
	/// Last member takes 34; inserting any member above it renumbers all that follow.
	/// </summary>
	buy_doubleup_ticket			// 生産ダブルアップ
}
