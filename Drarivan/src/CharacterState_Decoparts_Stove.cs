/*
 * Moves a character through one of four stove spots chosen by the routine parameter's action type:
 * two front spots and two back spots, each with a left or right side. The character runs to the
 * entry point and along the stove's path, then faces a direction set by its side and by whether
 * the stove is turned. It loops one animation for 15 to 20 seconds, then walks back to the
 * second-to-last path point. On finish the shadow is restored and the stove slot is handed back
 * through Finish.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_Stove : CharacterState_DecopartsBase
{
	/// <summary>
	/// Assigned in DecopartsRoutine and read by FrontRoutine and BackRoutine for IsTurned, so it
	/// must be set before either routine starts.
	/// </summary>
	Stove nyankoDeco = null;
	private Stove.RoutineParam routineParam = null;
	private Stove.RouteParam routeParam = null;
	Stove.ActionType actionType = Stove.ActionType.NUM;
	
	public CharacterState_Decoparts_Stove( Character chara, CharacterAnimeManager anime, object param, bool resume )
		: base( chara, anime, CharacterState.Decoparts_Stove )
	{
	}

	public override void OnFinished()
	{
		this.RestoreShadow();
		
		// routineParam stays null until DecopartsRoutine has run, so a state finished before that
		// point skips Finish; the base finish runs last.
		if( this.decoparts != null && this.routineParam != null )
		{
			( (Stove)this.decoparts ).Finish( this.routineParam.useFlag, this.character, this.routineParam.index );
		}

		base.OnFinished();
	}
	
	protected override IEnumerator OnDecopartsMoving()
	{
		this.RestoreShadow();
		
	    if( this.decoparts != null )
	    {
	        // The stove's scale is reset to one and its rotation to zero before the base moving
	        // routine runs.
	        this.decoparts.transform.localScale = Vector3.one;
	        this.decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
	    }
	    
	    this.RunAsyncAndBlockedResume( base.OnDecopartsMoving() );
	    yield return null;	// 終了を待つ
	}
	
	protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
	{
		// The cast throws if param_ is not a Stove.RoutineParam.
		this.routineParam = (Stove.RoutineParam)param_;
		
		nyankoDeco = this.decoparts.GetComponent<Stove>();
		
		// Any action type outside the four cases, such as NUM, matches no case, so the routine
		// ends at once.
		switch(routineParam.actionType)
		{
		case Stove.ActionType.FRONT_LEFT:
			this.RunAsyncAndBlockedResume( FrontRoutine(routineParam, true) );	// 実行終了を待つ
			yield return null;
			break;
		case Stove.ActionType.FRONT_RIGHT:
			this.RunAsyncAndBlockedResume( FrontRoutine(routineParam, false) );	// 実行終了を待つ
			yield return null;
			break;
		case Stove.ActionType.BACK_LEFT:
			this.RunAsyncAndBlockedResume( BackRoutine(routineParam, true) );	// 実行終了を待つ
			yield return null;
			break;
		case Stove.ActionType.BACK_RIGHT:
			this.RunAsyncAndBlockedResume( BackRoutine(routineParam, false) );	// 実行終了を待つ
			yield return null;
			break;

		}
		yield break;
	}
	
	private IEnumerator FrontRoutine(Stove.RoutineParam param, bool side)
	{
		GotoRunningLinerNoNormalize(param.entryPoint, false);
		yield return null;
		GotoRunningLinerNoNormalize(TransformPoint(param.param.path));
		yield return null;

		// A turned stove mirrors the facing. Side true gives Left when not turned and Right when
		// turned; side false gives the reverse.
		if( side == true )
		{
			if( nyankoDeco.IsTurned() == false )
			{
				this.character.Direction = Character.DIRECTION.Left;
			}
			else
			{
				this.character.Direction = Character.DIRECTION.Right;
			}
		}
		else
		{
			if( nyankoDeco.IsTurned() == true )
			{
				this.character.Direction = Character.DIRECTION.Left;
			}
			else
			{
				this.character.Direction = Character.DIRECTION.Right;
			}
		}

		this.PlayLoop(CharaAnime.StarCake_Low_Front_01);

		// The float range runs from 15 to 20 seconds and drains by one frame's deltaTime per step;
		// for example, 17.3 seconds at 60 fps is about 1038 frames.
		float time = UnityEngine.Random.Range(15.0f, 20.0f);
		while(time > 0.0f)
		{
			time -= Time.deltaTime;
			yield return null;
		}

		// Indexing with Length - 2 needs a path of at least two points. The exit is a walk, unlike
		// the running approach.
		GotoWalkLinerNoNormalize(TransformPoint(param.param.path[param.param.path.Length - 2]));
		yield return null;

		yield break;
	}
	
	private IEnumerator BackRoutine(Stove.RoutineParam param, bool side)
	{
		GotoRunningLinerNoNormalize(param.entryPoint, false);
		yield return null;
		GotoRunningLinerNoNormalize(TransformPoint(param.param.path));
		yield return null;
		
		// Side true faces BackRight when the stove is not turned and Back when it is; side false
		// swaps the two.
		if( side == true )
		{
			if( nyankoDeco.IsTurned() == false )
			{
				this.character.Direction = Character.DIRECTION.BackRight;
			}
			else
			{
				this.character.Direction = Character.DIRECTION.Back;
			}
		}
		else
		{
			if( nyankoDeco.IsTurned() == true )
			{
				this.character.Direction = Character.DIRECTION.BackRight;
			}
			else
			{
				this.character.Direction = Character.DIRECTION.Back;
			}
		}

		this.PlayLoop(CharaAnime.StarCake_Low_Back_02);
		float time = UnityEngine.Random.Range(15.0f, 20.0f);
		while(time > 0.0f)
		{
			time -= Time.deltaTime;
			yield return null;
		}

		GotoWalkLinerNoNormalize(TransformPoint(param.param.path[param.param.path.Length - 2]));
		yield return null;

		yield break;
	}
}
