using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The puzzles the dictionary shows: the master rows (GameController's PuzzleParam) of those unlocked in the save.
/// </summary>
public class PuzzleManager : MonoBehaviour
{
	private Dictionary<int, PuzzleParam.Param> m_PuzzleData = new Dictionary<int, PuzzleParam.Param>();

	public void Init()
	{
		m_PuzzleData.Clear();
		foreach (PuzzleParam.Param param in GameController.sInstance.GetPuzzleParam().Params)
		{
			m_PuzzleData[param.id] = param;
		}
	}

	public PuzzleParam.Param GetPuzzleData(int id)
	{
		PuzzleParam.Param param;
		m_PuzzleData.TryGetValue(id, out param);
		return param;
	}

	/// <summary>
	/// Unlocked puzzle ids, in master order.
	/// </summary>
	public List<int> GetUnlockedPuzzle()
	{
		SaveDataModel_2 saveData = SaveDataManager.GetSaveData();
		if (saveData == null || saveData.m_commonData == null || saveData.m_commonData.puzzleData == null || saveData.m_commonData.puzzleData.unlockPuzzle == null)
		{
			return new List<int>();
		}
		List<int> unlocked = saveData.m_commonData.puzzleData.unlockPuzzle;
		return m_PuzzleData.Keys.Where(x => unlocked.Contains(x)).ToList();
	}

	/// <summary>
	/// Ids of the puzzles whose event runs now; null when the server sent none.
	/// </summary>
	public List<int> GetCurrentEventIDs()
	{
		PuzzleEventModel puzzleEvent = EL_Singleton<EventController>.I.GetPuzzleEvent();
		return puzzleEvent != null ? puzzleEvent.nowEventIDs : null;
	}
}
