using UnityEngine;

/// <summary>
/// Values run 0 to 7 in listed order; ALL_COMPLETE is 7.
/// </summary>
public enum LocalNotificationType
{
	ALL_FARM_COMPLETE,				//全作物完了
	LAST_ANIMAL_COMPLETE,			//全動物完了
	LAST_TREE_COMPLETE,				//最後の樹木が完了した
	FACILITY_BUILDING_COMPLETE,		//施設建設完了
	LAST_FACILITY_COMPLETE,			//最後の施設が完了した
	CREATE_STAR_METEORITE,			//星の隕石ができた
	NO_ACCESS_SOME_DAY,				//7日間インストール再起動無し
	ALL_COMPLETE,					//すべて完了
}
