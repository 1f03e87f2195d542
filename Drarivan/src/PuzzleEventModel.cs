/*
 * Holds the puzzle event state as serialized lists: ids of puzzles running now, bonus-drop
 * settings per puzzle and released puzzle ids. PuzzleDictionaryDetail checks nowEventIDs to mark a
 * puzzle as being in an event.
 */
using Drarivan;
using System.Collections.Generic;

public class PuzzleEventModel
{
	[SerializableField("activeIds", "アクティブなパズルID")] protected List<int> m_nowEventIDs;
	[SerializableField("puzzles", "パズルイベントに紐付いたドロップアイテム")] protected List<BonusItemModel> m_bonusItemList;
	[SerializableField("released", "開放済みパズルID")] protected List<int> m_puzzleUnlockList;

	public List<int> nowEventIDs => m_nowEventIDs;
	public List<BonusItemModel> bonusItemList => m_bonusItemList;
	public List<int> puzzleUnlockList => m_puzzleUnlockList;
}
