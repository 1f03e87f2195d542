/*
 * Maps each background music key to its array position. Values run upward from 0 in declared
 * order, and ERROR sits at -1, outside that range.
 */
using UnityEngine;

public enum BGMClips//BGMキーと配列位置
{
	ERROR = -1,
		BGM_Game = 0,
	BGM_Opening,
	BGM_MainTitle,
	BGM_FriendIsland,
	BGM_Dummy,
	BGM_Fishing,
	BGM_FishFight,
	BGM_FishDictionary,
	BGM_Fishing_DL,
	BGM_FishFight_DL,
	BGM_FishDictionary_DL,
	BGM_FriendIsland_DL,
	BGM_Game_DL,
	BGM_AccessoryShop,
	BGM_AccessoryShop_DL,
	BGM_FlowerDictionary,
	BGM_FlowerDictionary_DL,
	BGM_Game_Island2,
	BGM_Game_Island2_DL,
	BGM_Opening_Island2,
	BGM_Opening_Island2_DL,
	BGM_CustomerDictionary,
	BGM_CustomerDictionary_DL,
	BGM_MissionBoard,
	BGM_MissionBoard_DL,
	BGM_FacilityEnhance,
	BGM_FacilityEnhance_DL,
	BGM_TravelerDictionary,
	BGM_TravelerDictionary_DL,
	BGM_Puzzle,
	BGM_Puzzle_DL,
	BGM_Exchange,
	BGM_Exchange_DL,
	/// <summary>
	/// MAX_NUM comes out as 33, one past BGM_Exchange_DL, so it equals the number of clips.
	/// </summary>
	MAX_NUM
}
