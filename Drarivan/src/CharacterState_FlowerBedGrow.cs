/*
 * Drives a character that waters growing flower beds of one item type. It repeatedly picks the
 * nearest bed still in the growing state, walks or runs to it and waters it. When every bed has
 * been visited, it starts over with the full set. It stops once no growing bed remains, and the
 * interrupt from the constructor then runs the glad-and-quit routine. m_FieldSet holds every
 * growing bed. nonWateredField is the shrinking list of beds still to visit in the current round.
 * When only one bed is left, the character also walks over the top of it and waters from the other
 * side.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_FlowerBedGrow : CharacterStateBase
{
	private ItemList m_TargetItem;

	private FlowerBedManager m_CurrentTargetField;

	private HashSet<FlowerBedManager> m_FieldSet;

	public CharacterState_FlowerBedGrow(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.FlowerBedGrow, CharacterStateType.Work)
	{
		// _IsCompleted stays false until Routine has fetched m_FieldSet, so this interrupt cannot
		// fire before the routine starts.
		RegisterInterrupt(_IsCompleted, GladAndQuitRoutine);
	}

	/// <summary>
	/// Two grid offsets from the target bed object, handed to both GotoRunning and GotoWalk.
	/// </summary>
	private static readonly Vector2Int[] moveOffset = new Vector2Int[2]
	{
		new Vector2Int(0, 0),
		new Vector2Int(1, 1)
	};

	public override IEnumerator Routine(object param, bool resumed)
	{
		// The item id arrives boxed as an int and is cast back to ItemList.
		m_TargetItem = (ItemList)(int)param;
		m_CurrentTargetField = null;
		m_FieldSet = FlowerBedManager.GetGrowingField(m_TargetItem);
		// Working copy: beds are removed from it as they are chosen or stop growing, while
		// m_FieldSet stays the full set used for refills.
		List<FlowerBedManager> nonWateredField = new List<FlowerBedManager>(m_FieldSet);
		// On resume the character is placed beside a random growing bed at one of four offsets (x
		// of -1 or 1, y of 0.5 or 1.5), or at grid cell (14, 6) when none is growing.
		if (resumed)
		{
			if (m_FieldSet.Count > 0)
			{
				FlowerBedManager[] fields = new FlowerBedManager[m_FieldSet.Count];
				m_FieldSet.CopyTo(fields);
				Vector3 pos = fields[Random.Range(0, fields.Length)].transform.localPosition;
				float[] x = new float[4] { -1f, 1f, 1f, -1f };
				float[] y = new float[4] { 1.5f, 1.5f, 0.5f, 0.5f };
				int j = Random.Range(0, x.Length);
				SetNormalizePosition(pos + new Vector3(x[j], y[j]));
			}
			else
			{
				SetPosition(MapController.sInstance.GetPositionByCoord(14, 6));
			}
		}
		while (true)
		{
			m_CurrentTargetField = null;
			float nearFieldDistance = float.MaxValue;
			Vector3 pos = GetPosition();
			int nearFieldIndex = -1;
			for (int i = 0; i < nonWateredField.Count; i++)
			{
				FlowerBedManager field = nonWateredField[i];
				if (field.m_GrowState != FlowerBedManager.GrowState.GROWING)
				{
					// Beds that are no longer growing are dropped, and i-- keeps the index on the
					// element that shifted into this slot.
					nonWateredField.RemoveAt(i);
					i--;
					continue;
				}
				// Distance is taken from two points 2 units left and right of the character and 1
				// unit up, keeping the smaller squared value. For example, a character at (0,0)
				// and a bed at (3,1) give 25 on the left and 1 on the right, so 1 is used.
				Vector3 d = pos + new Vector3(-2f, 1f) - field.transform.localPosition;
				float distance = Mathf.Min(d.sqrMagnitude, (pos + new Vector3(2f, 1f) - field.transform.localPosition).sqrMagnitude);
				if (nearFieldDistance > distance)
				{
					nearFieldIndex = i;
					nearFieldDistance = distance;
					m_CurrentTargetField = field;
				}
			}
			if (nearFieldIndex >= 0)
			{
				// Removing the chosen bed now makes the next pass pick a different one.
				nonWateredField.RemoveAt(nearFieldIndex);
			}
			// With no candidate left, the loop ends if nothing is growing at all. Otherwise the
			// list is refilled with every growing bed and the routine waits a frame before
			// starting a new round.
			if (m_CurrentTargetField == null)
			{
				if (m_FieldSet.Count == 0)
				{
					break;
				}
				nonWateredField.Clear();
				nonWateredField.AddRange(m_FieldSet);
				yield return null;
				continue;
			}
			ObjectManager objManager = m_CurrentTargetField.GetComponent<ObjectManager>();
			RegisterMoveTarget(objManager);
			// The distance is squared, so 100 means more than 10 units away, which makes the
			// character run instead of walk.
			if (nearFieldDistance > 100f)
			{
				GotoRunning(objManager, moveOffset);
			}
			else
			{
				GotoWalk(objManager, moveOffset);
			}
			yield return null;
			// Checked again because the bed may have stopped growing during the move.
			if (m_CurrentTargetField.m_GrowState == FlowerBedManager.GrowState.GROWING)
			{
				RunAsyncAndBlockedResume(Watering(m_CurrentTargetField));
				yield return null;
			}
			UnregisterMoveTarget();
			// The extra lap is made only when this bed is still growing and is the only one in the
			// set.
			if (m_CurrentTargetField.m_GrowState != FlowerBedManager.GrowState.GROWING || m_FieldSet.Count != 1)
			{
				continue;
			}
			Vector3 basePosition = m_CurrentTargetField.transform.localPosition;
			Vector3 up = basePosition + new Vector3(0f, 2f);
			// The target is the side away from the character: if the bed's x is smaller than the
			// character's, the path goes over the top to the bed's left side (-2, 1); otherwise it
			// goes to the right side.
			Vector3 opposite = ((!(basePosition.x < GetPosition().x)) ? new Vector3(2f, 1f) : new Vector3(-2f, 1f));
			GotoWalkLiner(new Vector3[2]
			{
				up,
				basePosition + opposite
			});
			yield return null;
			RunAsyncAndBlockedResume(Watering(m_CurrentTargetField));
			yield return null;
			// Mirroring x sends the character back over the top to the side it started from.
			opposite.x = 0f - opposite.x;
			GotoWalkLiner(new Vector3[2]
			{
				up,
				basePosition + opposite
			});
			yield return null;
		}
	}

	private bool _IsCompleted()
	{
		if (m_FieldSet != null)
		{
			return m_FieldSet.Count <= 0;
		}
		return false;
	}
}
