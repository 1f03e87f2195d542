/*
 * Moves a character to a decoration object and tries to use it. Routine checks the object,
 * reserves it with AquireGotoDecoparts, which OnFinished releases, and then loops. Each pass takes
 * the given offset or the nearest free entry point and runs there. It retries if that point became
 * busy and breaks once the character is adjusted onto it. An abort request runs _AbortRoutine. The
 * immediate actions reset the move if the chosen entry turns busy while the character is on its
 * last linear leg, or at any moment for queue-based objects.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_GotoDecoparts : CharacterStateBase
{
	public class Param
	{
		public ObjectManager Obj;

		/// <summary>
		/// Optional explicit target, used for the first trip only and then cleared.
		/// </summary>
		public Vector3? Offset;

		public Param(ObjectManager obj, Vector3? offset = null)
		{
			Obj = obj;
			Offset = offset;
		}
	}

	private DecopartsManager decoparts;

	/// <summary>
	/// Stored relative to the object's localPosition; the character's target is that position plus
	/// entryPoint.
	/// </summary>
	private Vector3 entryPoint = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);

	/// <summary>
	/// -1 means no entry point is chosen, which makes _IsBusy return false.
	/// </summary>
	private int entryPointIndex = -1;

	public CharacterState_GotoDecoparts(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.GotoDecoparts, CharacterStateType.Free)
	{
		RoutineTraits = Character.ROUTINE_TRAITS.DelayMovedState;
		RegisterInterrupt(RequestingAbort, _AbortRoutine);
		RegisterInterruptImmediateAction(_IsBusyAndVisiable, _FaildUse);
	}

	private bool _IsBusy()
	{
		if (decoparts == null || entryPointIndex == -1)
		{
			return false;
		}
		return decoparts.IsAllBusy() || decoparts.IsBusyByEntryPoint(entryPointIndex);
	}

	private bool _GetNearEntryPoint(out Vector3 entryPoint)
	{
		entryPoint = Vector3.zero;
		if (decoparts == null || decoparts.IsAllBusy())
		{
			return false;
		}
		if (!decoparts.IsReady())
		{
			return false;
		}
		Vector3[] epList = decoparts.GetEntryPoints();
		// The character's position is made relative to the object so it can be compared with the
		// entry points.
		Vector3 pos = GetPosition() - decoparts.transform.localPosition;
		float distance = float.MaxValue;
		Vector3 _entryPoint = Vector3.zero;
		int index = -1;
		for (int i = 0; i < epList.Length; i++)
		{
			if (!decoparts.IsBusyByEntryPoint(i))
			{
				Vector3 ep = epList[i];
				float _distance = (pos - ep).sqrMagnitude;
				// With <=, ties go to the later index. Queue-based objects instead take the first
				// free point and stop searching.
				if (_distance <= distance)
				{
					_entryPoint = ep;
					distance = _distance;
					index = i;
					if (decoparts.UsedQueueSystem())
					{
						break;
					}
				}
			}
		}
		// If the distance is still MaxValue, every entry point was busy.
		if (distance == float.MaxValue)
		{
			return false;
		}
		entryPoint = _entryPoint;
		entryPointIndex = index;
		return true;
	}

	public override IEnumerator Routine(object param_, bool resumed)
	{
		Param param = (Param)param_;
		if (param.Obj == null)
		{
			QuitCurrentState();
			yield return null;
		}
		decoparts = param.Obj.GetComponent<DecopartsManager>();
		if (decoparts == null)
		{
			QuitCurrentState();
			yield return null;
		}
		decoparts.AquireGotoDecoparts();
		if (!decoparts.CanUsing())
		{
			QuitCurrentState();
			yield return null;
		}
		if (!decoparts.IsWearingEnable() && character.m_AccessoryManager.CanUnset())
		{
			QuitCurrentState();
			yield return null;
		}
		if (decoparts.UsedQueueSystem())
		{
			// Queue-based objects also reset the move whenever the chosen entry becomes busy, not
			// only on the last leg.
			RegisterInterruptImmediateAction(_IsBusy, ResetMove);
		}
		RegisterMoveTarget(param.Obj);
		while (true)
		{
			entryPointIndex = -1;
			if (param.Offset.HasValue)
			{
				entryPoint = param.Offset.Value;
				param.Offset = null;
			}
			else if (!_GetNearEntryPoint(out entryPoint))
			{
				UnregisterMoveTarget();
				RunAsyncAndBlockedResume(_NoUseRoutine());
				yield return null;
			}
			GotoRunning(param.Obj, entryPoint);
			yield return null;
			if (IsObjectDestroyed())
			{
				PlayAnimeAsync(CharaAnime.Angry);
				QuitCurrentState();
				yield return null;
			}
			// If another character took this entry point during the run, the loop picks again.
			if (entryPointIndex != -1 && decoparts.IsBusyByEntryPoint(entryPointIndex))
			{
				continue;
			}
			if (IsAdjusted(decoparts.transform.localPosition + entryPoint))
			{
				break;
			}
		}
		character.Escaping = false;
		UnregisterMoveTarget();
		ResetUseDecoparsTime();
		// The object is used only if no abort was requested during the approach.
		if (!RequestingAbort())
		{
			TryUseDecoparts();
		}
		QuitCurrentState();
	}

	public IEnumerator _AbortRoutine()
	{
		if (IsNextStateWorking())
		{
			PlayAnimeAsync(CharaAnime.Angry);
			yield return null;
		}
		QuitCurrentState();
	}

	public bool _IsBusyAndVisiable()
	{
		if (!MoveOnLastLinear)
		{
			return false;
		}
		return _IsBusy();
	}

	private void _FaildUse()
	{
		ResetMove();
		entryPointIndex = -1;
	}

	public IEnumerator _NoUseRoutine()
	{
		// A null object always makes the character angry; otherwise anger comes with the
		// configured percentage chance.
		if (decoparts == null || Random.Range(0, 100) < base.Param.AngryInNouseDecoparts)
		{
			PlayAnimeAsync(CharaAnime.Angry);
			yield return null;
		}
		// The character falls asleep with the configured percentage chance if sleeping is
		// possible; otherwise it quits the state.
		if (Random.Range(0, 100) < base.Param.SleepInNouseDecoparts && DoesPossiableSleep())
		{
			ChangeState(CharacterState.Sleep);
		}
		else
		{
			QuitCurrentState();
		}
	}

	/// <summary>
	/// Releases the reservation made in Routine however the state finishes.
	/// </summary>
	public override void OnFinished()
	{
		if (decoparts != null)
		{
			decoparts.ReleaseGotoDecoparts();
		}
		base.OnFinished();
	}
}
