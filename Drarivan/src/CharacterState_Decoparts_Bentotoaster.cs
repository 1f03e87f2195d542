/*
 * Puts a character into a bento toaster part: records where it stood, jumps to the sit point, lets
 * the part insert, crouches for a random time, then has the part shoot and jumps back to the entry
 * point before walking out. The shared flag playing stays true from the start until the jump out
 * returns. The character's shadow is hidden for the stay and shown again when the part moves or
 * the state ends.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_Bentotoaster : CharacterState_DecopartsBase
{
	private Bentotoaster cup;
	private Bentotoaster.RoutineParam routineParam;

	/// <summary>
	/// Local positions from the part's local position plus parameter offsets; the jump helpers read
	/// them, so they must be set before _JumpTo runs.
	/// </summary>
	private Vector3 entryPosition;
	private Vector3 sitPosition;
	/// <summary>
	/// Position at routine start; OnFinished walks the character back here.
	/// </summary>
	private Vector3 defaultPosition = Vector3.zero;
	
	public CharacterState_Decoparts_Bentotoaster(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_Bentotoaster)
	{
		
	}
	
	public override void OnFinished()
	{
		GotoWalkLiner(defaultPosition);
		animeManager.SetActiveShadow(true);
		RestoreShadow();
		base.OnFinished();
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());

		playing = false;
		animeManager.SetActiveShadow(true);
		RestoreShadow();

		if (decoparts != null && routineParam != null)
		{
			((Bentotoaster)decoparts).Finish(routineParam.useMask);
		}
		return base.OnDecopartsMoving();
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{	
		routineParam = (Bentotoaster.RoutineParam)param_;
		cup = (Bentotoaster)decoparts;
		defaultPosition = GetPosition();
		
		entryPosition = decoparts.transform.localPosition + routineParam.entryPoint;
		sitPosition = decoparts.transform.localPosition + routineParam.sitPoint;

		float sitMinTime = routineParam.actionMinTime;
		float sitMaxTime = routineParam.actionMaxTime;

		playing = true;

		animeManager.SetActiveShadow(false);

		cup.ReqVisibleBread();

		RunAsyncAndBlockedResume(_JumpTo());
		yield return null;

		cup.ReqInsert(2f);
		yield return null;

		// Crouch facing follows the part's orientation: Left when turned, otherwise Right.
		if(cup.IsTurned())
		{
			character.Direction = Character.DIRECTION.Left;
		}
		else
		{
			character.Direction = Character.DIRECTION.Right;
		}

		SetPosition(sitPosition);
		animeManager.PlayLoop(CharaAnime.Crouch);
		yield return null;

		// Float Random.Range is inclusive of both bounds, so the crouch lasts between
		// actionMinTime and actionMaxTime.
		float sitTime = Random.Range(sitMinTime, sitMaxTime);
		WaitForSecondWithRequestingAbort(sitTime);
		yield return null;

		RunAsyncAndBlockedResume(_JumpFrom());
		yield return null;

		playing = false;

		if (decoparts != null)
		{
			((Bentotoaster)decoparts).Finish(routineParam.useMask);
		}

		GotoWalkLinerNoNormalize(entryPosition);
		yield return null;
	}

	private IEnumerator _JumpTo()
	{
		//出現位置の方向向くだけ
		if(cup.IsTurned())
		{
			// 向きが逆になっている
			character.Direction = Character.DIRECTION.Back | ((entryPosition.x > sitPosition.x) ? Character.DIRECTION.Right : Character.DIRECTION.Left);
		}
		else
		{
			// Both branches give Left when the entry point is left of the sit point and Right when
			// it is right; they differ only when the x values are equal, where the turned case
			// picks Left.
			character.Direction = Character.DIRECTION.Back | ((entryPosition.x < sitPosition.x) ? Character.DIRECTION.Left : Character.DIRECTION.Right);
		}

		PlayJumpMotionAsync(sitPosition, 10f);

		yield return null;

		animeManager.PlayLoop(CharaAnime.HalfSitting);

		yield return null;
	}

	private IEnumerator _JumpFrom()
	{
		// Faces the opposite way from the crouch before the shot: Right when turned, Left
		// otherwise.
		if(cup.IsTurned())
		{
			character.Direction = Character.DIRECTION.Right;
		}
		else
		{
			character.Direction = Character.DIRECTION.Left;
		}
		cup.ReqShot();

		PlayJumpMotionAsync(entryPosition, 10f);
	
		yield return null;

		animeManager.Play(CharaAnime.Jump3);

		yield return null;
	}
}
