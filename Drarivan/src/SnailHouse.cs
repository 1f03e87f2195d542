/*
 * Lets one character per entry point go into the house, keeping each entry as a bit in used so
 * several entries can be busy at once. IsUsable claims the first free entry the character is near
 * and passes the entry index, the entry point, the in-house route and the exit point to the
 * Decoparts_SnailHouse state. Finish with an index frees one entry. Finish without arguments frees
 * every entry and plays the close animation for both doors.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// かたつむりの家: pets walk in through the door, up the inside and sit a while (some go out to the
/// deck), then come back out the same way.
/// </summary>
public class SnailHouse : DecopartsManager
{
	public enum ActionType
	{
		IN_HOUSE,			// 家の中で座る
		IN_HOUSE_TO_DECK,	// 家の中からデッキへ
		DECK,				// デッキで過ごす
		END,
	}

	public class RoutineParam
	{
		/// <summary>
		/// This is the entry's position in entryPoints rather than its bit, and it is what
		/// Finish(int) expects.
		/// </summary>
		public int entryIndex;
		public Vector3 entryPoint;				// 部品からの相対位置
		public List<Vector3> actionPoint;		// 部品からの相対位置 (呼ぶ側が書き換える)
		public Vector3 exitPoint;
	}

	[SerializeField] private Vector3[] entryPoints;
	[SerializeField] private List<Vector3> actionPoints = new List<Vector3>();	// 家の中の経路
	[SerializeField] private Vector3 exitPoint;
	[SerializeField] private Animation m_DoorAnimation;
	[SerializeField] private Animation m_DeckDoorAnimation;

	/// <summary>
	/// Bit i is set while entry i is taken.
	/// </summary>
	private int used;

	public override Vector3[] GetEntryPoints() { return RevisionTurn(entryPoints); }
	public override bool IsBusy() { return used != 0; }
	/// <summary>
	/// This is true only with every entry bit set. Three entries, for example, need used == (1
	/// &lt;&lt; 3) - 1 = 7.
	/// </summary>
	public override bool IsAllBusy() { return used == (1 << entryPoints.Length) - 1; }
	public override bool IsBusyByEntryPoint(int entryPointIndex) { return (used & (1 << entryPointIndex)) != 0; }

	public void Finish(int entryIndex)
	{
		used &= ~(1 << entryIndex);
	}

	/// <summary>
	/// 全員分を解放する (部品が動かされた時)
	/// </summary>
	public void Finish()
	{
		used = 0;
		CloseDoor();
		CloseDeckDoor();
	}

	public void OpenDoor() { m_DoorAnimation.Play("SnailHouse_DoorOpen"); }
	public void CloseDoor() { m_DoorAnimation.Play("SnailHouse_DoorClose"); }
	public void OpenDeckDoor() { m_DeckDoorAnimation.Play("SnailHouse_DeckDoorOpen"); }
	public void CloseDeckDoor() { m_DeckDoorAnimation.Play("SnailHouse_DeckDoorClose"); }

	protected override Param IsUsable(Character chara)
	{
		Vector3 v = chara.transform.localPosition - transform.localPosition;
		for (int i = 0; i < entryPoints.Length; ++i)
		{
			int flag = 1 << i;
			Vector3 entry = RevisionTurn(entryPoints[i]);
			// An entry is skipped if its bit is already set or the character is farther from it
			// than ENTRY_DISTANCE_LIMIT_SQR allows, so the first free, near entry wins.
			if ((used & flag) != 0 || (entry - v).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}
			// The entry is claimed before the param is built, so a second call in the same frame
			// moves on to another entry.
			used |= flag;
			RoutineParam param = new RoutineParam();
			param.entryIndex = i;
			param.entryPoint = entry;
			param.actionPoint = RevisionTurn(actionPoints);
			param.exitPoint = RevisionTurn(exitPoint);
			return CreateParam(CharacterState.Decoparts_SnailHouse, param);
		}
		return null;
	}
}
