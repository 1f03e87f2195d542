/// <summary>
/// Pairs each background-music clip with a clip to use in its place and marks whether the pair is
/// built in, with one static table of 33 such pairs. Every built-in row names the same clip twice.
/// Every row whose main clip ends in _DL is not built in and falls back to the clip of the same
/// name without the suffix; for example, BGM_Puzzle_DL falls back to BGM_Puzzle. The version field
/// starts at 0 for every row, and nothing here changes it.
/// </summary>
public class BGMClipPair
{
	public BGMClips main;

	/// <summary>
	/// Clip named as the substitute for main; in built-in rows it equals main, so falling back
	/// there gives the same clip.
	/// </summary>
	public BGMClips fall_back;

	/// <summary>
	/// True exactly for the rows whose main clip has no _DL suffix, which are also the rows whose
	/// fall_back equals main.
	/// </summary>
	public bool is_builtin;

	public int version;

	public BGMClipPair(BGMClips _main, BGMClips _fallback, bool builtin)
	{
		main = _main;
		fall_back = _fallback;
		is_builtin = builtin;
		// Every pair starts at version 0 whatever its row, since the constructor takes no version
		// argument.
		version = 0;
	}

	/// <summary>
	/// The declared length of 33 must match the number of initializer rows or C# rejects the array.
	/// Built-in and _DL rows are interleaved rather than grouped, so a row's position cannot be
	/// worked out from is_builtin alone.
	/// </summary>
	public static BGMClipPair[] TABLE = new BGMClipPair[33]
	{
		new BGMClipPair(BGMClips.BGM_Game, BGMClips.BGM_Game, true),
		new BGMClipPair(BGMClips.BGM_Opening, BGMClips.BGM_Opening, true),
		new BGMClipPair(BGMClips.BGM_MainTitle, BGMClips.BGM_MainTitle, true),
		new BGMClipPair(BGMClips.BGM_FriendIsland, BGMClips.BGM_FriendIsland, true),
		new BGMClipPair(BGMClips.BGM_Dummy, BGMClips.BGM_Dummy, true),
		new BGMClipPair(BGMClips.BGM_Fishing, BGMClips.BGM_Fishing, true),
		new BGMClipPair(BGMClips.BGM_FishFight, BGMClips.BGM_FishFight, true),
		new BGMClipPair(BGMClips.BGM_FishDictionary, BGMClips.BGM_FishDictionary, true),
		new BGMClipPair(BGMClips.BGM_Fishing_DL, BGMClips.BGM_Fishing, false),
		new BGMClipPair(BGMClips.BGM_FishFight_DL, BGMClips.BGM_FishFight, false),
		new BGMClipPair(BGMClips.BGM_FishDictionary_DL, BGMClips.BGM_FishDictionary, false),
		new BGMClipPair(BGMClips.BGM_FriendIsland_DL, BGMClips.BGM_FriendIsland, false),
		new BGMClipPair(BGMClips.BGM_Game_DL, BGMClips.BGM_Game, false),
		new BGMClipPair(BGMClips.BGM_AccessoryShop, BGMClips.BGM_AccessoryShop, true),
		new BGMClipPair(BGMClips.BGM_AccessoryShop_DL, BGMClips.BGM_AccessoryShop, false),
		new BGMClipPair(BGMClips.BGM_FlowerDictionary, BGMClips.BGM_FlowerDictionary, true),
		new BGMClipPair(BGMClips.BGM_FlowerDictionary_DL, BGMClips.BGM_FlowerDictionary, false),
		new BGMClipPair(BGMClips.BGM_Game_Island2, BGMClips.BGM_Game_Island2, true),
		new BGMClipPair(BGMClips.BGM_Game_Island2_DL, BGMClips.BGM_Game_Island2, false),
		new BGMClipPair(BGMClips.BGM_Opening_Island2, BGMClips.BGM_Opening_Island2, true),
		new BGMClipPair(BGMClips.BGM_Opening_Island2_DL, BGMClips.BGM_Opening_Island2, false),
		new BGMClipPair(BGMClips.BGM_CustomerDictionary, BGMClips.BGM_CustomerDictionary, true),
		new BGMClipPair(BGMClips.BGM_CustomerDictionary_DL, BGMClips.BGM_CustomerDictionary, false),
		new BGMClipPair(BGMClips.BGM_MissionBoard, BGMClips.BGM_MissionBoard, true),
		new BGMClipPair(BGMClips.BGM_MissionBoard_DL, BGMClips.BGM_MissionBoard, false),
		new BGMClipPair(BGMClips.BGM_FacilityEnhance, BGMClips.BGM_FacilityEnhance, true),
		new BGMClipPair(BGMClips.BGM_FacilityEnhance_DL, BGMClips.BGM_FacilityEnhance, false),
		new BGMClipPair(BGMClips.BGM_TravelerDictionary, BGMClips.BGM_TravelerDictionary, true),
		new BGMClipPair(BGMClips.BGM_TravelerDictionary_DL, BGMClips.BGM_TravelerDictionary, false),
		new BGMClipPair(BGMClips.BGM_Puzzle, BGMClips.BGM_Puzzle, true),
		new BGMClipPair(BGMClips.BGM_Puzzle_DL, BGMClips.BGM_Puzzle, false),
		new BGMClipPair(BGMClips.BGM_Exchange, BGMClips.BGM_Exchange, true),
		new BGMClipPair(BGMClips.BGM_Exchange_DL, BGMClips.BGM_Exchange, false)
	};
}
